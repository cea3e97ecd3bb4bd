/*
 * Turns the cloned map data into a playable level by rewriting special tiles. Init runs three
 * passes in order. First, star-block tiles in blocking layers become TileEntity objects. Second,
 * flag tiles are cleared and redrawn as a separate pole layer with a flag sprite. Third, tiles
 * with ID 38 move to a new coin layer. Afterwards Init picks the first Lever entity and points
 * every entity, including the ones just added, at this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Maps
{
	public class MapInstance
	{
		public int Width, Height;
		public List<TilesetInfo> Tilesets;
		public List<MapLayer> Layers;
		public List<Entity> Entities;
		public double FlagX;
		public double FlagY;
		public int FlagPoleBaseY;

		/// <summary>
		/// These tiles are cleared from layers in ConvertFlag; the base tile is kept and only marks
		/// where the pole stands.
		/// </summary>
		static public readonly List<int> flagTiles = new List<int> { flagPole, flagLeft, flagRight, flagTop };
		const int flagBase = 137;
		const int flagPole = 105;
		const int flagLeft = 72;
		const int flagRight = 73;
		const int flagTop = 41;

		public Lever Lever;
		public Sprite FlagSprite;

		public MapInstance()
		{
			
		}

		public void Init()
		{
			// The default flag position is the centre of the last column; ConvertFlag overrides it
			// when it finds a base tile.
			FlagX = Width - 0.5;
			ConvertStarBlocks();
			ConvertFlag();
			ConvertCoins();

			this.Lever = this.Entities.Where(e => e is Lever).FirstOrDefault() as Lever;

			foreach (var e in Entities)
				e.Map = this;
		}

		void ConvertCoins()
		{
			var layer = new MapLayer
			{
				Area = new Rectangle(0, 0, Width, Height),
				Blocks = false,
				Foreground = false,
				Tiles = new TileID[Width, Height],
				IsCoinLayer = true
			};
			// The coin layer spans the whole map, so map x and y index its cells directly; it is
			// already in Layers when the scan below runs.
			Layers.Add(layer);
			foreach (var ml in Layers)
			{
				for (int y = 0; y < Height; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						if (!ml.Area.Contains(x, y))
							continue;
						// Map coordinates become layer-local indices by subtracting the layer's
						// origin: with Area.Left 10, x 12 gives index 2.
						var tid = ml.Tiles[x - ml.Area.Left, y - ml.Area.Top];
						if (tid.Tile == 38)
						{
							ml.Tiles[x - ml.Area.Left, y - ml.Area.Top] = new TileID();
							layer.Tiles[x, y] = Core.CoinTile;
						}
					}
				}
			}
		}

        void ConvertFlag()
        {
            int firstY = -1;
            // Uses the first tileset whose file name contains "outdoor", and falls back to index 0
            // when none does.
            var t = Tilesets[0];
            int tsid = 0;
			for (int i = 0; i < Tilesets.Count; i++)
			{
				var ts = Tilesets[i];
				if (ts.Tileset != null && ts.Tileset.Filename != null && ts.Tileset.Filename.Contains("outdoor"))
				{
					t = ts;
					tsid = i;
					break;
				}
			}
			if (t.Tileset != null)
			{
				foreach (var l in Layers)
				{
					for (int y = 0; y < Height; y++)
					{
						for (int x = 0; x < Width; x++)
						{
							if (!l.Area.Contains(x, y))
								continue;
							var tid = l.Tiles[x - l.Area.Left, y - l.Area.Top];
							if (tid.Tileset != tsid)
								continue;
							if (tid.Tile == flagBase)
							{
								FlagX = (double)x + 0.5;
								// If there are several base tiles, the last one in scan order
								// (layer, then row, then column) decides the flag position.
								FlagPoleBaseY = firstY = y;
							}
							else if (flagTiles.Contains((int)tid.Tile))
							{
								l.Tiles[x - l.Area.Left, y - l.Area.Top] = new TileID();
							}
						}
					}
				}
				if (firstY > -1)
				{
					// Builds a strip two columns wide whose second column is the base column. For
					// a base at x 20, y 12, FlagX is 20.5 and the strip starts at 19. The pole
					// then fills rows 4 to 11 and the top sits at row 3.
					var area = new Rectangle(Calc.Floor(FlagX) - 1, 0, 2, Height);
					var layer = new MapLayer
					{
						Area = area,
						Blocks = false,
						Tiles = new TileID[area.Width, area.Height]
					};
					for (int i = 4; i < firstY; i++)
					{
						layer.Tiles[1, i] = new TileID(Tilesets.IndexOf(t), flagPole);
					}
					layer.Tiles[1, 3] = new TileID(Tilesets.IndexOf(t), flagTop);
					Layers.Add(layer);
					var src = t.Tileset.Texture.Source;
					// The flag image is the 2-by-1 cell block at cell offset (8, 2) in the tileset
					// texture, which is 32 by 16 pixels.
					FlagSprite = new Sprite(2, 1, new List<SubTexture> { Sprite.MakeFrame(t.Tileset.Texture.BaseTexture, src.Left, src.Top, 8, 2, 2, 1) });
					FlagY = 5;
				}
			}
        }

		void ConvertStarBlocks()
		{
			foreach (var ml in Layers)
			{
				if (!ml.Blocks)
					continue;

				// The first non-empty cell, in the array's enumeration order, decides which
				// tileset texture supplies the block frames.
				var tid = ml.Tiles.Cast<TileID>().Where(t => t != new TileID()).FirstOrDefault();

				SubTexture tex = null;
				TilesetInfo ts = default(TilesetInfo);

				foreach (var info in Tilesets)
				{
					if (info.Tileset == null)
						continue;
					foreach (var t in info.Tileset)
					{
						if (t == null)
							continue;

						if (t.ID == tid.Tile && Tilesets.IndexOf(info) == tid.Tileset)
						{
							tex = info.Tileset.Texture;
							ts = info;
							break;
						}
					}
					if (tex != null)
						break;
				}

				if (tex != null)
				{
					var baseTexture = tex.BaseTexture;
					var texSource = tex.Source;
					int fw = 1;
					int fh = 1;

					// In the standing slot, column 0 is repeated six times before columns 1 to 3,
					// so it holds for six of every nine frames.
					var coinFrames = new List<SubTexture>
					{
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 0, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 1, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 2, 1, 1, 1),
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 3, 1, 1, 1),
					};

					var confettiFrames = new List<SubTexture>
					{
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 4, 1, 1, 1),
					};
					var bumpFrames = new List<SubTexture>
					{
						Sprite.MakeFrame(baseTexture, texSource.Left, texSource.Top, 5, 1, 1, 1),
					};


					// The bump frames go in the moving slot and the confetti frames in the jumping
					// slot.
					var s = new Sprite(fw, fh, coinFrames, bumpFrames, null, confettiFrames, null, null, null, null, null);
					for (int sy = 0; sy < Height; sy++)
					{
						for (int sx = 0; sx < Width; sx++)
						{
							if (!ml.Area.Contains(sx, sy))
								continue;
							var cx = sx - ml.Area.Left;
							var cy = sy - ml.Area.Top;
							var t = ml.Tiles[cx, cy];
							// Each tile from 32 to 35 becomes a TileEntity at that cell. The cell
							// itself keeps its tileset index but gets the ID of the matched
							// tileset's last tile.
							if (t.Tile >= 32 && t.Tile <= 35)
							{
								Entities.Add(new TileEntity(this, sx, sy, s));
								ml.Tiles[cx, cy] = new TileID(ml.Tiles[cx, cy].Tileset, ts.Tileset.Last().ID);
							}
						}
					}
				}
			}
		}
	}
}
