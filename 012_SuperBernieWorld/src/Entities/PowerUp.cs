/*
 * Base for collectibles: a power-up is snapped to a tile, drawn under sprites, without physics and
 * not auto-activated until a block releases it; subclasses define PickedUp.
 */
using SuperBernieWorld.Sprites;
using System;
using System.Collections.Generic;
using Brivizo;

namespace SuperBernieWorld.Entities
{
	public abstract class PowerUp : Entity
	{
		public PowerUp(Sprite sprite, string data, Vector2 pos)
			: base(sprite, data, SnapPositionToTile(pos))
		{
			DrawUnder = true;
			RenderOffset = Vector2.Zero;
			ApplyPhysics = false;
			DoNotAutoActivate = true;
		}

		public abstract void PickedUp(Bernie player);

		public override bool ApplyMovementPhysics { get { return false; } }

		public override bool IsEnemy { get { return false; } }

		/// <summary>
		/// Raises ent one tile over 0.3 s, yielding each iteration (0.5 up after 0.15 s), then
		/// draws it on top and enables physics.
		/// </summary>
		public static IEnumerable<int> PopOutOfBlock(Entity ent)
		{
			Audio.PlaySound(AssetType.SfxReveal, 1, 1);

			var startTime = Time.Game;
			var diff = TimeSpan.Zero;

			double startY = ent.Y;
			double duration = 0.3;

			while ((diff = Time.Game - startTime) < TimeSpan.FromSeconds(duration))
			{
				ent.Y = startY - Calc.Clamp((diff.TotalSeconds / duration), 0, 1);
				yield return 1;
			}

			ent.DrawUnder = false;
			ent.ApplyPhysics = true;
		}
	}
}
