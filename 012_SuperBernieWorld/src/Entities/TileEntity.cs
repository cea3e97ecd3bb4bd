/*
 * Represents a bumpable map block as an entity at its tile, inactive until bonked. Bonk activates
 * it and any power-up at the same position, and is ignored while its AI is unfinished or once
 * spent, so each block releases once. SetAnim picks GetTex's frame set: jumping for Bonked, moving
 * for Spent, standing otherwise.
 */
using Brivizo;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class TileEntity : Entity
	{
		private bool spent;
		private TileEntity.Animation anim = TileEntity.Animation.Normal;

		public TileEntity(MapInstance map, int x, int y, Sprite sprite)
			: base(sprite, null,
				SnapPositionToTile(new Vector2(x + .5, y + 1)))
		{
			this.map = map;
			this.mapX = x;
			this.mapY = y;
			this.ApplyPhysics = false;
			this.RenderOffset = Vector2.Zero;
			this.DoNotAutoActivate = true;
		}

		protected override Brivizo.SubTexture GetTex()
		{
			switch (this.anim)
			{
				case Animation.Bonked: return Sprite.GetJumping(frame);
				case Animation.Spent: return Sprite.GetMoving(frame);
				default: return Sprite.GetStanding(frame);
			}
		}

		/// <summary>
		/// Called from Physics when the player rises into the tile. Power-ups match by exact X and
		/// Y equality, so they must share this block's snapped position.
		/// </summary>
		public virtual void Bonk(MapInstance map, int tileX, int tileY)
		{
			if ((AI != null && !AI.Done) || spent)
				return;

			for (int i = 0; i < map.Entities.Count; ++i)
			{
				var powerup = map.Entities[i] as PowerUp;
				if (powerup != null)
				{
					if (powerup.X == X && powerup.Y == Y)
						powerup.Activate();
				}
			}
			// AI and Activated are cleared first so Activate starts from an inactive state.
			AI = null;
			Activated = false;
			Activate();
			spent = true;
		}

		protected override BaseAI CreateAI()
		{
			return new AITileEntity(this);
		}

		public override Entity Clone()
		{
			return new TileEntity(map, mapX, mapY, Sprite);
		}

		public override bool ApplyMovementPhysics { get { return false; } }

		public enum Animation
		{
			Normal = 0,
			Bonked,
			Spent,
		}

		public void SetAnim(Animation anim)
		{
			this.anim = anim;
		}
		public override bool IsEnemy { get { return false; } }

		private MapInstance map;
		private int mapX, mapY;
	}
}
