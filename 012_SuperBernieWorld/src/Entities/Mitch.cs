/*
 * Shelled enemy in green or red. It meanders without walking off ledges and hands stomps, drawing
 * and shell-time updates to a ShellState. The colour's integer value offsets both the body and the
 * shell AssetType, so each red asset must directly follow its green one.
 */
using Brivizo;
using SuperBernieWorld.Sprites;
using SuperBernieWorld;

namespace SuperBernieWorld.Entities
{
	public class Mitch : Entity, IShellEntity
	{
        public enum Color
        {
            Green,
            Red,
        }

		public Mitch(Mitch.Color color, string data, Rectangle area)
			: this(color, data, PositionFromArea(area))
		{
		}
		public Mitch(Mitch.Color color, string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.GreenMitchSprite + (int)color), data, pos)
		{
			this.color = color;
			shell = new ShellState(this, AssetType.GreenShellSprite + (int)this.color);
		}

		protected override SubTexture GetTex()
		{
			// ShellState advances the frame through a ref parameter, so a local copy is passed and
			// then written back.
			double currentFrame = frame;
			var tex = shell.GetTex(base.GetTex, ref currentFrame);
			frame = currentFrame;
			return tex;
		}

		public override bool Stomped()
		{
			shell.Stomped();
			return true;
		}

		/// <summary>
		/// While in the shell, the normal update is skipped and only the shell's timer coroutine
		/// runs.
		/// </summary>
		public override void Update()
		{
			if(!shell.InShell)
				base.Update();
			else
				shell.Update();
		}
		public override void TickAI()
		{
			// The AI runs only for a live entity that is out of its shell or bouncing. Bouncing
			// swaps in the shell's own meander AI.
			if(!Dead && !Dying && (!shell.InShell || shell.Bouncing))
				base.TickAI();
		}
		protected override BaseAI CreateAI()
		{
			var ai = new AIMeander(this);
			ai.WalkOffLedges = false;
            // Green (0) keeps its speed; red (1) gets 1 + 0.33 = 1.33 times as much.
            SpeedScalar = SpeedScalar * (1 + ((int)color * 0.33));
            return ai;
		}
		public override Entity Clone()
		{
			return new Mitch(color, data, new Vector2(X, Y));
		}

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}

		public ShellState ShellState
		{
			get { return shell; }
		}
		public override int Points
		{
			get { return 125; }
		}

        protected Color color;
		protected ShellState shell;
	}
}
