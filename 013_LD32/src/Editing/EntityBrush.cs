/*
 * Brushes that place entities rather than tiles. Draw rejects cells without an allowed floor,
 * grows the map, builds the entity, and places nothing if an entity of the same type already sits
 * on that tile. Otherwise, other entities on the tile are removed and the new one is added with a
 * fresh ID. GuestBrush derives the skin and possession from a type number, and PlayerBrush keeps a
 * single player.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using LD32.Entities;

namespace LD32.Editing
{
	public abstract class EntityBrush : Brush
	{
		public abstract Entity CreateEntity(LevelScene scene, int x, int y);
		
		public override EditLayer GetDataLayer(LayerData data)
		{
			return null;
		}
		
		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			// Entities can only go on carpet, tile, grass, either kind of stairs, or any floor
			// with the Drain flag.
			if (data.FloorType[x, y] != FloorType.Carpet &&
				!data.FloorType[x, y].HasFlag(FloorType.Drain) &&
				data.FloorType[x, y] != FloorType.Grass &&
				data.FloorType[x, y] != FloorType.StairsLR &&
				data.FloorType[x, y] != FloorType.StairsUD &&
				data.FloorType[x, y] != FloorType.Tile)
			{
				return;
			}

			base.Draw(data, theme, level, scene, x, y);

			// The entity is built before the occupancy check, and it is simply dropped if a
			// same-type entity is found.
			Entity ent = CreateEntity(scene, x, y);
			
			List<Entity> removeList = new List<Entity>();
			foreach (var ent2 in scene.Entities)
			{
				if (ent2.TileX == ent.TileX && ent2.TileY == ent.TileY)
				{
					if (ent2.GetType() == ent.GetType())
						return;
					else
						removeList.Add(ent2);
				}
			}
			
			AddEntity(ent, removeList, data, theme, level, scene, x, y);
		}
		
		protected virtual void AddEntity(Entity ent, List<Entity> removeList, LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			// Replaces the −1 ID passed to the constructors. Update runs before the entity is
			// added to the scene.
			var id = Brushes.IDGen.GetID();
			ent.OverwriteID(id);
			ent.Update();
			foreach (var r in removeList)
				scene.RemoveEntity(r);
			scene.AddEntity(ent);
		}

		public override int Layer
		{
			get { return 4; }
		}
		
		public override bool VerticallyArranged
		{
			get { return false; }
		}
		
		protected EntityBrush()
		{
		}
	}

	public class GuestBrush : EntityBrush
	{
		int type;
		
		public override Entity CreateEntity(LevelScene scene, int x, int y)
		{
			// Example: type 6 gives skin 2 and a possessed guest; types 0–3 give plain guests.
			int skin = type % 4;
			var g = new Guest(scene, -1, skin, x, y);
			if (type >= 4)
				g.Possessed = true;
			return g;
		}
		
		public void SetType(int t)
		{
			// Wraps the value into 0–7; for example, 9 becomes 1.
			this.type = t % 8;
		}
		
		public int Type
		{
			get { return type; }
		}
	}

	public class PlayerBrush : EntityBrush
	{
		public override Entity CreateEntity(LevelScene scene, int x, int y)
		{
			return new Player(scene, -1, x, y);
		}

		protected override void AddEntity(Entity ent, List<Entity> removeList, LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			foreach (var ent2 in scene.Entities)
			{
				if (ent2 is Player)
					removeList.Add(ent2);
			}
			base.AddEntity(ent, removeList, data, theme, level, scene, x, y);
			// Runs only after the new player has been added to the scene.
			scene.SetPlayer();
		}
	}
}
