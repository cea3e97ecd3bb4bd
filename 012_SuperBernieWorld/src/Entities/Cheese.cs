/*
 * A power-up that powers up the player and then removes itself. It uses AIShroom. If BernieState
 * is already above Small, it stays still and shows the rose sprite instead.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Cheese : PowerUp
	{
		public Cheese(string data, Rectangle area)
			: this(data, PositionFromArea(area))
		{
		}
		public Cheese(string data, Vector2 pos)
			: base(Assets.Get<Sprite>(AssetType.CheeseSprite), data, pos)
		{
		}

        public override void PickedUp(Bernie player)
        {
            player.PowerUp();
            Dead = true;
        }
		
		protected override BaseAI CreateAI()
		{
			var ai = new AIShroom(this);
			// BernieState is checked when the AI is created, not when the item is picked up.
			if(Core.BernieState > BernieState.Small)
			{
				ai.Moves = false;
                SetSprite(Assets.Get<Sprite>(AssetType.RoseSprite));
			}

			return ai;
		}
		public override Entity Clone()
		{
			return new Cheese(data, new Vector2(X, Y));
		}
    }
}
