/*
 * Holds one playable map: the constructor copies the given map definition, cuts every tileset
 * image into numbered tiles, finds the object and impassable layers and reads optional map
 * properties. The map copy is what SwitchTile and SwitchTiles change, so the definition passed in
 * stays as given. Tile-behaviour queries turn a cell's tile ids into definitions from
 * Maps.CurrentTileDefs, which the constructor resets. SetOffset fixes the scroll position, and
 * Render derives the on-screen offset from it. Render then draws tile layers and entity layers
 * into one depth-sorted batch, with particles in a single band of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LD32.Json;
using LD32.Entities;
using Brivizo;

namespace LD32 {
	/// <summary>
	/// Positions handled here are in tiles, and the render methods turn them into pixels by
	/// multiplying by the map's tile size.
	/// </summary>
	public class Level {
		/// <summary>
		/// The layer named "things" holds object data; it stays null if the map has no such layer.
		/// </summary>
		public LayerJson ObjectLayer { get; protected set; }
		/// <summary>
		/// The layer named "canttouchthis" that CanPass reads; any nonzero cell blocks movement.
		/// </summary>
		public LayerJson Impassable { get; protected set; }
		
		private Brivizo.ContentManager content;

		/// <summary>
		/// Maps global tile id (tileset FirstGID based, so 0 is never a tile) to its region of a
		/// tileset texture.
		/// </summary>
		private Dictionary<int, SubTexture> tiles;
		
		private MapJson defaultMap;
		private MapJson map;
		
		private ReflectableDict<IncrementalID, IEntity> entities;
		private ReflectableDict<IncrementalID, Particle> particles;
		
		/// <summary>
		/// Drawn in place of an entity that has no texture of its own.
		/// </summary>
		private SubTexture dummy;
		
		/// <summary>
		/// Scroll position in pixels, set by SetOffset.
		/// </summary>
		private Vector2 offset;
		/// <summary>
		/// Pixel amount subtracted from world positions when drawing, recomputed each Render.
		/// </summary>
		private Vector2 renderOffset;

		public List<Point> VisibleIcons { get; set; }
		
		public string UnlockName { get; set; }

		public Level(Brivizo.ContentManager content, MapJson map, string unlockName = null) {
			UnlockName = unlockName;
			this.content = content;
			defaultMap = map;
			this.map = defaultMap.Clone();
			
			LoadTiles();
			
			entities = new ReflectableDict<IncrementalID, IEntity>();
			particles = new ReflectableDict<IncrementalID, Particle>();
			
			dummy = new SubTexture(content.LoadTexture("player.png"), new Brivizo.Rectangle(0, 0, 32, 32));
			
			foreach (var layer in this.map.Layers) {
				if (layer.Name == "things") {
					ObjectLayer = layer;
				} else if (layer.Name == "canttouchthis") {
					Impassable = layer;
				}
			}

			// Override this score thing here
			if (this.map.Properties.ContainsKey("visible_icons")) {
				// Each comma-separated entry must be exactly digit, dash, digit, so "1-2, 3-4"
				// yields (1,2) and (3,4); an entry like "10-2" has length 4 and is skipped without
				// a message.
				VisibleIcons = new List<Point>();
				var obj = this.map.Properties["visible_icons"] as string;
				if (obj != null) {
					var parts = obj.Split(',');
					foreach (var part in parts) {
						// Trim and check each part
						var newPart = part.Trim();
						if (newPart.Length == 3 && newPart.Substring(1, 1) == "-") {
							try {
								var x = int.Parse(newPart[0].ToStringInvariant());
								var y = int.Parse(newPart[2].ToStringInvariant());
								VisibleIcons.Add(new Point(x, y));
							} catch (Exception ex) {
								// Failed. Ignore it I guess
								Console.WriteLine("Failed to convert visible icon value '" + newPart + "': " + ex.Message);
							}
						}
					}
				} else {
					Console.WriteLine("Map property 'visible_icons' could not be converted to a string");
				}
			}

			// Reset this map's tile defs
			Maps.CurrentTileDefs.Reset();
		}

		// Careful. This is a virtual position!
		public PointF GetThumbnailPosition() {
			// The property is read as "x,y" in tiles, for example "3.5,2" gives (3.5, 2); anything
			// unparsable falls back to the map centre.
			if (map.Properties.ContainsKey("thumbnail") && map.Properties["thumbnail"] != null) {
				// Parse it
				var str = map.Properties["thumbnail"].ToStringInvariant().Split(',');
				if (str.Length >= 2) {
					double x, y;
					if (Brivizo.Calc.TryParseNumber(str[0], out x) && Brivizo.Calc.TryParseNumber(str[1], out y)) {
						return new PointF(x, y);
					}
				}
			}
			return GetCenter();
		}

		// Careful. This is a virtual position!
		public PointF GetCenter() {
			// Special code to get the position in the center of the map
			bool has = false;
			// Bounds cover every layer with tile data. For example, layers spanning X 0..20 and
			// 5..35 give a centre X of 17.5. Object layers have no data and are ignored.
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = 0;
			int maxY = 0;
			foreach (var layer in map.Layers) {
				if (layer.Data != null) {
					has = true;
					minX = Math.Min(layer.X, minX);
					minY = Math.Min(layer.Y, minY);
					maxX = Math.Max(layer.X + layer.Width, maxX);
					maxY = Math.Max(layer.Y + layer.Height, maxY);
				}
			}
			// A map with no tile layers has no extent, so the origin is returned.
			if (!has) {
				return PointF.Zero;
			}
			return new PointF(
				minX + (maxX - minX) / 2.0,
				minY + (maxY - minY) / 2.0
			);
		}

		/// <summary>
		/// Converts map cell coordinates to an index into the impassable layer's row-major data; an
		/// index outside the data counts as passable.
		/// </summary>
		public bool CanPass(int x, int y) {
			// Get the data over there
			x -= Impassable.X;
			y -= Impassable.Y;
			var off = y * Impassable.Width + x;
			if (off < 0 || off >= Impassable.Data.Count) {
				return true;
			}
			return Impassable.Data[off] == 0;
		}

		public ReflectableList<ObjectJson> GetObjects() {
			// Return all the objects from "things" layer
			return ObjectLayer.Objects;
		}

		public void SetOffset(double x, double y) {
			// Tile coordinates become whole pixels, for example x = 2.5 with 16-pixel tiles gives
			// 40.
			offset = new Vector2(x * map.TileWidth, y * map.TileHeight).Floor();
		}
		
		public void AddEntity(Entity entity) {
			entities.Add(entity.ID, entity);
		}

		public void RemoveEntity(Entity entity) {
			entities.Remove(entity.ID);
		}

		public void AddParticle(Particle particle) {
			particles.Add(particle.ID, particle);
		}

		public void RemoveParticle(Particle particle) {
			particles.Remove(particle.ID);
		}

		private void LoadTiles() {
			tiles = new Dictionary<int, SubTexture>();
			
			foreach (var set in map.Tilesets) {
				LoadSet(set);
			}
		}
		
		/// <summary>
		/// Tile ids start at FirstGID and run row by row across the image, stepping by tile size
		/// plus spacing inside the margin. A 64-pixel-wide image of 16-pixel tiles with no margin
		/// or spacing gives four ids per row. A later tileset with overlapping ids overwrites
		/// earlier entries.
		/// </summary>
		private void LoadSet(TilesetJson set) {
			// Load its texture
			var tex = content.LoadTexture(set.Image);
			
			int id = set.FirstGID;
			for (int y = set.Margin; y + set.TileHeight <= set.ImageHeight - set.Margin; y += set.TileHeight + set.Spacing) {
				for (int x = set.Margin; x + set.TileWidth <= set.ImageWidth - set.Margin; x += set.TileWidth + set.Spacing) {
					// Add the tile
					tiles[id] = new SubTexture(tex, new Rectangle(x, y, set.TileWidth, set.TileHeight));
					
					id++;
				}
			}
		}
		
		public void Render(SpriteBatch batch, TimeSpan time) {
			// Update the tile defs of the map first
			Maps.CurrentTileDefs.Update(time);
			
			// Calculate the offset
			var windowSize = batch.GraphicsDevice.Viewport;
			// Moves the scroll position so the tile at the offset sits centred in the viewport;
			// integer division drops any odd pixel.
			var cameraOff = new Vector2((windowSize.Width - map.TileWidth) / 2, (batch.GraphicsDevice.Viewport.Height - map.TileHeight) / 2).Floor();
			renderOffset = offset - cameraOff;
			
			// Each layer gets a depth band of this size, two more slots than there are layers;
			// with 3 layers a band is 0.2.
			float curDepth = 1.0f / (map.Layers.Count + 2);
			
			// Backbuffer size rounded down to whole tiles plus two, for example 1024 / 16 = 64, so
			// (64 + 2) * 16 = 1056. Dividing the band by this keeps per-pixel depth steps inside
			// one band.
			int virtualWidth = (batch.GraphicsDevice.BackbufferWidth / map.TileWidth + 2) * map.TileWidth;
			int virtualHeight = (batch.GraphicsDevice.BackbufferHeight / map.TileHeight + 2) * map.TileHeight;
			
			float zDepth = curDepth / virtualHeight;
			// x gets a much smaller weight than y, so within a band vertical position decides
			// ordering and horizontal position only breaks ties.
			float xDepth = zDepth / virtualWidth;
			
			// Start at deepest
			float layerDepth = 1.0f;
			
			// Depth values alone decide draw order, so layers, entities and particles can be
			// submitted in any order.
			batch.Begin(BatchSortMode.FrontToBack);
			
			// *** RENDER ***
			
			// Render each layer
			foreach (var layer in map.Layers) {
				// Passed by reference because an entity layer lowers the depth by an extra band
				// for its non-floor entities.
				RenderLayer(layer, batch, ref layerDepth, xDepth, zDepth, curDepth);
				
				layerDepth -= curDepth;
			}
			
			// Render particles
			RenderParticles(batch, curDepth, xDepth, zDepth);
			
			batch.End();
		}
		
		/// <summary>
		/// Particles are anchored at the bottom centre of their tile. FX bit 1 flips horizontally
		/// and bit 2 flips vertically; a vertically flipped sprite is raised by 20 pixels instead
		/// of its height minus 4.
		/// </summary>
		protected void RenderParticles(SpriteBatch batch, float layerDepth, float xDepth, float yDepth) {
			foreach (var particle in particles.Values) {
				double x = particle.X * map.TileWidth + map.TileWidth / 2;
				double y = (particle.Y + 1) * map.TileHeight;
				
				var tex = particle.Texture;
				if (tex != null) {
					var t = (SubTexture)tex;
					int fx = particle.FX;
					var sp = ((fx & 1) != 0 ? SpriteEffects.FlipHorizontal : SpriteEffects.None) |
						((fx & 2) != 0 ? SpriteEffects.FlipVertical : SpriteEffects.None);
					var off = sp.HasFlag(SpriteEffects.FlipVertical) ? 20 : t.Height - 4;
					batch.Draw(t, new Vector2(x - tex.Width / 2.0, y - off).Floor() - renderOffset, Color.White, sp, layerDepth - (float)(x - renderOffset.X) * xDepth - (float)(y - renderOffset.Y) * yDepth);
				}
			}
		}
		
		/// <summary>
		/// The sprite is anchored at the bottom centre of the entity's tile plus its fractional
		/// offset, and its bottom edge hangs 4 pixels below that point. In water, 7 rows are cut
		/// from the bottom and the sprite sits 5 pixels lower, so the visible part ends 2 pixels
		/// above the anchor, where a 14-pixel water line is drawn.
		/// </summary>
		public void RenderEntity(IEntity entity, SpriteBatch batch, float layerDepth, float xDepth, float yDepth, int offsetX = 0, int offsetY = 0) {
			double x = entity.TileX + entity.OffsetX;
			double y = entity.TileY + entity.OffsetY;
			
			double virtualX = x * map.TileWidth + map.TileWidth / 2;
			double virtualY = (y + 1) * map.TileHeight;

			var tex = entity.Texture;
			
			if (tex == null) {
				tex = dummy;
			}
			
			var t = tex;
			
			// Uses the same depth formula as tiles, so entities lower on screen sort differently
			// from those above them within the band.
			float depth = layerDepth - (float)(virtualX - renderOffset.X) * xDepth - (float)(virtualY - renderOffset.Y) * yDepth;
			
			var source = new RectangleF(0, 0, t.Width, entity.InWater ? (t.Height - 7) : t.Height);
			// Scaling keeps the sprite centred horizontally and grows it upward from the same
			// bottom anchor.
			if (entity.CanScale) {
				var dest = new RectangleF(new Vector2(
					virtualX - (t.Width * entity.Scale.X) / 2 + offsetX,
					virtualY - ((entity.InWater ? (t.Height - 5) : (t.Height - 4)) * entity.Scale.Y) + offsetY
				).Floor() - renderOffset, new SizeF(
					source.Width * entity.Scale.X,
					source.Height * entity.Scale.Y
				));
				batch.DrawSrc(t, source, dest, entity.Color, SpriteEffects.None, depth);
			} else {
				batch.DrawSrc(t, source, new RectangleF(new Vector2(
						virtualX - t.Width / 2.0 + offsetX,
						virtualY - (entity.InWater ? (t.Height - 5) : (t.Height - 4)) + offsetY
					).Floor() - renderOffset, new SizeF(
					source.Width, source.Height
				)), entity.Color, SpriteEffects.None, depth);
			}

			// Decal and hat use the full texture height, so they are not cropped in water.
			var dec = entity.DecalTexture;
			if (dec != null) {
				batch.Draw(dec, new Vector2(
					virtualX - dec.Width / 2.0 + offsetX,
					virtualY - (entity.InWater ? (dec.Height - 5) : (dec.Height - 4)) + offsetY
				).Floor() - renderOffset, entity.Color, SpriteEffects.None, depth);
			}

			var hat = entity.HatTexture;
			if (hat != null) {
				batch.Draw(hat, new Vector2(
					virtualX - hat.Width / 2.0 + offsetX,
					virtualY - (entity.InWater ? (hat.Height - 5) : (hat.Height - 4)) + offsetY
				).Floor() - renderOffset, entity.HatColor, SpriteEffects.None, depth);
			}

			if (entity.InWater) {
				// Half a row step nearer than the entity so the line sorts ahead of the sprite it
				// overlays.
				batch.DrawRectangle(new RectangleF(
					new Vector2(
						virtualX - 7 + offsetX,
						virtualY - 2 + offsetY
					).Floor() - renderOffset, new SizeF(14, 1)), entity.WaterColor, depth - yDepth / 2);
			}
		}
		
		protected void RenderEntities(IEnumerable<IEntity> ents, SpriteBatch batch, float layerDepth, float xDepth, float yDepth) {
			foreach (var entity in ents) {
				RenderEntity(entity, batch, layerDepth, xDepth, yDepth);
			}
		}
		
		/// <summary>
		/// Tile layers draw their cells. A layer without data is treated as an entity layer: floor
		/// entities go in the current band, then the band drops and the other entities follow.
		/// </summary>
		protected void RenderLayer(LayerJson layer, SpriteBatch batch, ref float layerDepth, float xDepth, float yDepth, float depthPerLayer) {
			if (layer.Data != null) {
				int tileW = map.TileWidth;
				int tileH = map.TileHeight;
				
				// Render it
				int i = 0;
				// Loops walk map cell coordinates while i walks the layer's row-major data in
				// step.
				for (int y = layer.Y; y < layer.Y + layer.Height; y++) {
					for (int x = layer.X; x < layer.X + layer.Width; x++) {
						var origPos = new Vector2(x * tileW, y * tileH);
						var pos = origPos - renderOffset;
						
						int id = layer.Data[i];
						
						if (id > 0) {
							// Override with map data
							int replace = id;
							// Tile definitions are indexed from 0, one below the tile id. A
							// definition's current frame replaces the drawn tile, with the frame
							// id shifted back up by one.
							var tileDef = Maps.CurrentTileDefs.GetTileDef(id - 1);
							if (tileDef != null) {
								// Use this tile def's replacement instead
								replace = tileDef.Frame.ID + 1;
							}

							SubTexture subTex;
							if (tiles.TryGetValue(replace, out subTex)) {
								// Depth comes from screen position, clamped to the valid 0 to 1
								// range; ids with no loaded tile are skipped.
								batch.Draw(subTex, pos, Color.White, SpriteEffects.None, Calc.Clamp(layerDepth - (float)pos.X * xDepth - (float)pos.Y * yDepth, 0, 1));
							}
						}
						
						i++;
					}
				}
			} else {
				// Render entities on this layer
				RenderEntities(entities.Values.Where(e => e.IsFloorEntity), batch, layerDepth, xDepth, yDepth);
				layerDepth -= depthPerLayer;
				RenderEntities(entities.Values.Where(e => !e.IsFloorEntity), batch, layerDepth, xDepth, yDepth);
			}
		}

		/// <summary>
		/// On every layer where the cell's tile definition names a linked tile, the cell is
		/// replaced by that tile's id, which is the linked index plus one.
		/// </summary>
		public void SwitchTile(Point pos, bool on) {
			foreach (var layer in map.Layers) {
				var tile = GetTileDef(layer, pos.X, pos.Y);
				if (tile != null) {
					if (tile.LinkedTile > -1) {
						layer.Data[pos.Y * layer.Width + pos.X] = tile.LinkedTile + 1;
					}
				}
			}
		}
		
		/// <summary>
		/// Determines if this tile will push the player, giving back the direction.
		/// Note: Bridges have a higher priority than pushers.
		/// </summary>
		/// <returns>The push tile def.</returns>
		public TileDefTile GetPushTileDef(int x, int y) {
			// The first match in layer order wins, and a bridge on any layer of the same cell
			// cancels the push.
			var all = TileDefs(x, y);
			var push = all.Where(d => d.PushDirection != Direction.DirNone).FirstOrDefault();
			if (push != null) {
				// Check for bridge
				var bridge = all.Where(d => d.Bridge).FirstOrDefault();
				if (bridge != null) {
					if (bridge.Bridge) {
						return null;
					}
				}
				return push;
			}
			return null;
		}
		
		/// <summary>
		/// Like the push lookup, a bridge anywhere in the cell overrides a blocking tile.
		/// </summary>
		public TileDefTile GetBlockTileDef(int x, int y) {
			var all = TileDefs(x, y);
			var block = all.Where(d => d.Blocks).FirstOrDefault();
			if (block != null) {
				// Check for bridge
				var bridge = all.Where(d => d.Bridge).FirstOrDefault();
				if (bridge != null) {
					if (bridge.Bridge) {
						return null;
					}
				}
				return block;
			}
			return null;
		}
		
		public TileDefTile GetSoundTileDef(int x, int y) {
			var all = TileDefs(x, y);
			return all.Where(d => d.PlaySound != null).FirstOrDefault();
		}
		
		public TileDefTile GetMusicTileDef(int x, int y) {
			var all = TileDefs(x, y);
			return all.Where(d => d.PlayMusic != null).FirstOrDefault();
		}
		
		/// <summary>
		/// Bridge overrides reset as well.
		/// </summary>
		public TileDefTile GetResetTileDef(int x, int y) {
			var all = TileDefs(x, y);
			var block = all.Where(d => d.Resets).FirstOrDefault();
			if (block != null) {
				// Check for bridge
				var bridge = all.Where(d => d.Bridge).FirstOrDefault();
				if (bridge != null) {
					if (bridge.Bridge) {
						return null;
					}
				}
				return block;
			}
			return null;
		}

		/// <summary>
		/// Bridge overrides water.
		/// </summary>
		public TileDefTile GetWaterTileDef(int x, int y) {
			var all = TileDefs(x, y);
			var block = all.Where(d => d.Water).FirstOrDefault();
			if (block != null) {
				// Check for bridge
				var bridge = all.Where(d => d.Bridge).FirstOrDefault();
				if (bridge != null) {
					if (bridge.Bridge) {
						return null;
					}
				}
				return block;
			}
			return null;
		}
		
		/// <summary>
		/// The rectangle is in cell coordinates of the first tileset's grid, with size being tiles
		/// per image row. For size 8 and a rectangle at (2,1) of 3 by 2, the id ranges are 11 to 13
		/// and 19 to 21, and every matching cell on every tile layer is shifted by change.
		/// </summary>
		public void SwitchTiles(Rectangle rect, int change) {
			// This is a terrible algorithm but I don't care
			var size = map.Tilesets[0].ImageWidth / map.Tilesets[0].TileWidth;
			var start = rect.Top * size + rect.Left + 1;
			
			foreach (var layer in map.Layers) {
				if (layer.Data == null) {
					continue;
				}
				int i = 0;
				for (int y = layer.Y; y < layer.Y + layer.Height; y++) {
					for (int x = layer.X; x < layer.X + layer.Width; x++) {
						for (int k = 0; k < rect.Height; k++) {
							int sn = start + k * size;
							if (layer.Data[i] >= sn && layer.Data[i] < sn + rect.Width) {
								// This one is in the middle
								layer.Data[i] += change;
								break;
							}
						}

						i++;
					}
				}
			}
		}
		
		/// <summary>
		/// Lists definitions in layer order, one at most per layer, and these are what the
		/// Get*TileDef lookups search.
		/// </summary>
		public List<TileDefTile> TileDefs(int x, int y) {
			var ret = new List<TileDefTile>();
			foreach (var layer in map.Layers) {
				var d = GetTileDef(layer, x, y);
				if (d != null) {
					ret.Add(d);
				}
			}
			return ret;
		}
		
		public TileDefTile GetTileDef(LayerJson layer, int x, int y) {
			if (layer.Data != null) {
				// Layer-local row-major offset; only the flat offset is range-checked.
				int off = x - layer.X + layer.Width * (y - layer.Y);
				if (off >= 0 && off < layer.Data.Count) {
					int id = layer.Data[off];
					var tileDef = Maps.CurrentTileDefs.GetTileDef(id - 1);
					if (tileDef != null) {
						return tileDef;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Null when the property is missing or not a string.
		/// </summary>
		public string Music {
			get {
				object val;
				if (!map.Properties.TryGetValue("music", out val)) {
					return null;
				}

				// Convert to string if possible
				var obj = val as string;
				if (obj == null) {
					return null;
				}
				return obj;
			}
		}

		public string Name {
			get {
				object val;
				if (!map.Properties.TryGetValue("name", out val)) {
					return null;
				}
				return val as string;
			}
		}

		public int TileWidth {
			get {
				return map.TileWidth;
			}
		}

		public int TileHeight {
			get {
				return map.TileHeight;
			}
		}

		public MapJson Map {
			get {
				return map;
			}
		}

		public Brivizo.Vector2 RenderOffset {
			get {
				return renderOffset;
			}
		}
	}
}
