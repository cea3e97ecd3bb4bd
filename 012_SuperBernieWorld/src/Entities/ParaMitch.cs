/*
 * Winged Mitch. It starts with AIFlyer and the winged sprite. The first stomp grounds it: it turns
 * physics on, installs Mitch's meander AI and switches to the plain sprite.
 */
using Brivizo;

using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class ParaMitch : Mitch
	{
		public ParaMitch(Mitch.Color color, string data, Rectangle area)
			: this(color, data, PositionFromArea(area))
		{
		}
		public ParaMitch(Mitch.Color color, string data, Vector2 pos)
			: base(color, data, pos)
		{
			SetSprite(Assets.Get<Sprite>(AssetType.GreenParaMitchSprite + (int)color));
		}

		public override bool Stomped()
		{
			if(!stomped)
			{
				ApplyPhysics = true;
				// This is Mitch's CreateAI, which also multiplies SpeedScalar by the colour factor
				// once more.
				SetAI(base.CreateAI());

                SetSprite(Assets.Get<Sprite>(AssetType.GreenMitchSprite + (int)color));
            }
			stomped = true;
			
			// Every stomp, including the first, also goes to Mitch, so the first stomp shells it
			// as well.
			return base.Stomped();
		}

		public override void TickAI()
		{
			base.TickAI();
		}

		protected override BaseAI CreateAI()
		{
			var ai = new AIFlyer(this);
			// Red flies 1.33 times faster. The ground speed is half the flight scalar: 0.5 for
			// green and 0.665 for red.
			ai.FlightSpeedScalar = ai.FlightSpeedScalar * (1 + ((int)color * 0.33));
			SpeedScalar = ai.FlightSpeedScalar / 2;
			return ai;
		}
		public override Entity Clone()
		{
			return new ParaMitch(color, data, new Vector2(X, Y));
		}

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}
		public override int Points
		{
			get { return 1 * 250; }
		}

		private bool stomped;
	}
}
