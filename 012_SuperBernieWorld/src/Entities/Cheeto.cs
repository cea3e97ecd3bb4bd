/*
 * Boss entity with its own sprite, no AI and no movement physics; it faces mirrored with gravity
 * disabled and is worth 25000 points.
 */
using System;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;
using SuperBernieWorld.Entities;
using Brivizo;

namespace SuperBernieWorld.Entities
{
	public class Cheeto : Entity, IBoss
	{
		public Func<SubTexture> TextureOverride { get; set; } // Null for regular sprites
		
		/// <summary>
		/// When set, the override delegate supplies the texture on each call, and a null result
		/// falls back to the normal sprite frame.
		/// </summary>
		protected override SubTexture GetTex()
		{
			if (TextureOverride != null)
				return TextureOverride() ?? base.GetTex();
			return base.GetTex();
		}
		
		public override bool ApplyMovementPhysics
		{
			get { return false; }
 		}
		
		public override int Points {
			get { return 25000; }
		}
		
		public bool IsFlamingHotCheeto { get { return true; } }
		
		public Cheeto(string data, Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}
		
		public Cheeto(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.CheetoSprite), data, pos)
		{
			Mirror = true;
			SpeedScalar = 0.5;
			CanMirror = false;

			GravityScalar = 0;
		}
		
		protected override BaseAI CreateAI()
		{
			return null;
		}
		
		/// <summary>
		/// The clone is built from the original data at the current position.
		/// </summary>
		public override Entity Clone()
		{
			return new Cheeto(data, new Vector2(X, Y));
		}

		public void SetDifficulty(int n)
		{
		}
	}
}
