/*
 * Walking enemy driven by AIMeander.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class Magamba : Entity
	{
		public Magamba(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public Magamba(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.MagambaSprite), data, pos)
		{
		}

		protected override SubTexture GetTex()
		{
			// Crouching frames are drawn only when the entity is dying from a stomp.
			if(Dying && flattened)
				return Sprite.GetCrouching(frame);
			return base.GetTex();
		}
		/// <summary>
		/// A stomp starts the flatten coroutine, marks the enemy dying and flattened, and adds 75
		/// points.
		/// </summary>
		public override bool Stomped()
		{
			deathCo = Coroutines.Coroutine.Create<int>(Flattened(), false);
			Dying = true;
			flattened = true;

			Score.Value += Points;

			return true;
		}
		/// <summary>
		/// Ends after flattenDuration (1.5 s) of game time.
		/// </summary>
		private IEnumerable<int> Flattened()
		{
			var time = Time.Game;

			while((Time.Game - time) < TimeSpan.FromSeconds(flattenDuration))
				yield return 1;
		}
		
		protected override BaseAI CreateAI()
		{
			return new AIMeander(this);
		}
		public override Entity Clone()
		{
			return new Magamba(data, new Vector2(X, Y));
		}

		public override bool ApplyMovementPhysics
		{
			get { return false; }
		}
		public override int Points
		{
			get { return 3 * 25; }
		}

		private bool flattened;
		private const double flattenDuration = 1.5;
	}
}
