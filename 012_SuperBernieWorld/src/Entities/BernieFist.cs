/*
 * Fist power-up entity that pops out of a block through AIFist; picking it up calls the player's
 * BernieFist and marks the fist dead.
 */
using System;
using Brivizo;

namespace SuperBernieWorld.Entities
{
	public class BernieFist : PowerUp
	{
		public BernieFist(String data, Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}
		
		public BernieFist(String data, Vector2 pos)
			: base(Assets.Get<Sprites.Sprite>(AssetType.FistSprite), data, pos)
		{
		}
		
		public override void PickedUp(Bernie player)
		{
			player.BernieFist();
			Dead = true;
		}
		
		protected override BaseAI CreateAI()
		{
			return new AIFist(this);
		}
		
		/// <summary>
		/// The clone is built from the original data at the current position.
		/// </summary>
		public override Entity Clone()
		{
			return new BernieFist(data, new Vector2(X, Y));
		}
	}
}
