using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld {
	/// <summary>
	/// Draws a level into the 256x240 frame: the background map, the tile layers, the entities,
	/// particles, coins and flag, then the foreground layers and the HUD panel. Scroll is the
	/// left edge in pixels; with a player it follows him, keeping him in the middle where the map
	/// allows, unless ScrollOverride is set.
	/// </summary>
	public class GameRenderer {

		private const int hudHeight = 32;

		public MapInstance Map { get; set; }
		public Map Background { get; set; }
		public int Scroll { get; set; }
		public bool ScrollOverride { get; set; }

		/// <summary>
		/// The map alone, as the title and credits show it: Scroll runs on past the end and wraps.
		/// </summary>
		public void Render(SpriteBatch batch) {
			var width = GetClampWidth(Map) * Core.TileSize - Core.ScreenWidth;
			var scroll = width > 0 ? Calc.Mod(Scroll, width) : 0;
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp, null);
			DrawBackground(batch, scroll);
			DrawLayers(batch, scroll, false);
			DrawEntities(batch, scroll, null, false);
			DrawLayers(batch, scroll, true);
			batch.End();
		}

		/// <summary>
		/// A level in play. drawHitboxes outlines each entity's hitbox; renderUI draws the HUD's
		/// text over the panel; a picked-up Bernie is on the bus and not drawn.
		/// </summary>
		public void Render(SpriteBatch batch, Bernie player, List<Particle> particles, bool drawHitboxes, Action<SpriteBatch> renderUI, bool busPickedUp) {
			if (!ScrollOverride)
				Scroll = GetUnclampedScroll(player);
			var scroll = ClampScroll(Scroll, GetClampWidth(Map));

			batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp, null);
			DrawBackground(batch, scroll);
			DrawLayers(batch, scroll, false);
			DrawEntities(batch, scroll, busPickedUp ? player : null, drawHitboxes);
			foreach (var p in particles)
				p.Render(batch, new Vector2(p.Position.X * Core.TileSize - scroll, p.Position.Y * Core.TileSize));
			particles.RemoveAll(p => p.Dead);
			DrawLayers(batch, scroll, true);
			batch.Draw(Assets.Get<Texture>(AssetType.TopPanel), Vector2.Zero);
			batch.End();

			if (renderUI != null)
				renderUI(batch);
		}

		/// <summary>
		/// The visible tile columns, left inclusive, right exclusive, with a column to spare.
		/// </summary>
		public void GetScreenTiles(out int left, out int right) {
			left = Calc.Floor(ClampScroll(Scroll, GetClampWidth(Map)) / (double)Core.TileSize);
			right = left + Core.DrawTilesX;
		}

		public int ClampScroll(int scroll, int widthInTiles) {
			return Calc.Clamp(scroll, 0, Math.Max(0, widthInTiles * Core.TileSize - Core.ScreenWidth));
		}

		public int GetClampWidth(MapInstance map) {
			return map.Width;
		}

		/// <summary>
		/// The scroll that centres the player.
		/// </summary>
		public int GetUnclampedScroll(Bernie player) {
			return Calc.Floor(player.X * Core.TileSize) - Core.ScreenWidth / 2;
		}

		/// <summary>
		/// The colour an entity is drawn in, for palette 0 to 9 of the palette texture. The palette
		/// swap itself is the palette effect's work, which isn't applied: every palette draws as
		/// the sprite is.
		/// </summary>
		public static Color GetPaletteColor(int palette, int paletteColumnWidth, int paletteHeight, double alpha) {
			return Color.White * alpha;
		}

		/// <summary>
		/// The background's layers move at their speed times the scroll and repeat across the
		/// screen.
		/// </summary>
		private void DrawBackground(SpriteBatch batch, int scroll) {
			if (Background == null)
				return;
			var width = Background.Width * Core.TileSize;
			foreach (var layer in Background.Layers) {
				var offset = Calc.Mod(Calc.Floor(scroll * layer.ScrollSpeed), width);
				for (int x = -offset; x < Core.ScreenWidth; x += width)
					DrawLayer(batch, Background.Tilesets, layer, -x, 0, Background.Width);
			}
		}

		private void DrawLayers(SpriteBatch batch, int scroll, bool foreground) {
			foreach (var layer in Map.Layers) {
				if (layer.Foreground != foreground)
					continue;
				if (layer.IsCoinLayer)
					DrawCoins(batch, layer, scroll);
				else
					DrawLayer(batch, Map.Tilesets, layer, scroll, Calc.Floor(scroll / (double)Core.TileSize), Core.DrawTilesX);
			}
			if (!foreground && Map.FlagSprite != null) {
				var flag = Map.FlagSprite.GetStanding(0);
				batch.Draw(flag, new Vector2((Calc.Floor(Map.FlagX) - 1) * Core.TileSize - scroll, Map.FlagY * Core.TileSize - flag.Height).Floor());
			}
		}

		private static void DrawLayer(SpriteBatch batch, List<TilesetInfo> tilesets, MapLayer layer, int scroll, int firstColumn, int columns) {
			for (int x = Math.Max(firstColumn, layer.Area.Left); x < Math.Min(firstColumn + columns, layer.Area.Right); x++) {
				for (int y = layer.Area.Top; y < layer.Area.Bottom; y++) {
					var id = layer.Tiles[x - layer.Area.Left, y - layer.Area.Top];
					if (id == default(TileID))
						continue;
					var tileset = tilesets[id.Tileset].Tileset;
					var tile = tileset[id.Tile];
					if (tile == null)
						continue;
					var texture = tileset.Texture;
					var src = tile.Source;
					batch.DrawSrc(texture.BaseTexture, new RectangleF(texture.Source.Left + src.Left, texture.Source.Top + src.Top, src.Width, src.Height),
						new Vector2(x * Core.TileSize - scroll, y * Core.TileSize), Color.White);
				}
			}
		}

		private static void DrawCoins(SpriteBatch batch, MapLayer layer, int scroll) {
			var coin = Assets.Get<Sprites.Sprite>(AssetType.CoinSprite).GetStanding(Time.Game.TotalSeconds * 8);
			var first = Calc.Floor(scroll / (double)Core.TileSize);
			for (int x = Math.Max(first, layer.Area.Left); x < Math.Min(first + Core.DrawTilesX, layer.Area.Right); x++)
				for (int y = layer.Area.Top; y < layer.Area.Bottom; y++)
					if (layer.Tiles[x - layer.Area.Left, y - layer.Area.Top] != default(TileID))
						batch.Draw(coin, new Vector2(x * Core.TileSize - scroll, y * Core.TileSize), Color.White);
		}

		/// <summary>
		/// Entities that draw under the others (power-ups in their block) go first, then blocks,
		/// then the rest, Bernie last.
		/// </summary>
		private void DrawEntities(SpriteBatch batch, int scroll, Entity hidden, bool drawHitboxes) {
			var order = Map.Entities.OrderBy(e => e.DrawUnder ? 0 : e is TileEntity ? 1 : e is Bernie ? 3 : 2).ToList();
			foreach (var entity in order) {
				if (entity == hidden || entity.Dead)
					continue;
				entity.Render(batch, new Vector2(entity.X * Core.TileSize - scroll, entity.Y * Core.TileSize).Floor());
				if (drawHitboxes) {
					var box = entity.GetHitbox();
					batch.DrawRectangle(new RectangleF(box.Left - scroll, box.Top, box.Width, box.Height), Color.White * 0.5);
				}
			}
		}
	}
}
