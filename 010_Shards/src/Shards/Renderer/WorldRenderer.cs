/*
 * Draws the world one 32 pixel tile at a time and draws entities as sprites anchored to a tile.
 * Each DrawTile call first copies the tile and its eight neighbours into a shared 3 by 3 buffer.
 * It then paints every base terrain in a set order, either as a whole tile or as a fringe toward
 * matching neighbours, and then paints the overlays on top. A Variation table built with a fixed
 * seed gives each coordinate a stable number that picks whole-tile variants and decides whether an
 * entity sprite is mirrored.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Shards.Environment;
using Shards.Entities;
using Shards.Display;
using Shards.Renderer.Tilesets;

namespace Shards.Renderer
{
    public enum Animations
    {
        /// <summary>
        /// Default shares the value 0 with Stand.
        /// </summary>
        Default = Stand,
        Stand = 0,
        Walk1 = 1,
        Walk2 = 2,
        Sit = 3,
        Dead = 4,
    }

    public class WorldRenderer : IRenderer
    {
        private IWorldGenerator world;
        private Assets assets;
        /// <summary>
        /// Indexed [column, row] with the drawn tile at [1, 1]; GetTiles overwrites it on every
        /// DrawTile call.
        /// </summary>
        private Tile[,] tiles = new Tile[3, 3];
        private Variation variation = new Variation(new RNG(2389457));

        /// <summary>
        /// Sets the draw order: each later type is painted over the earlier ones, so a Grass fringe
        /// lies on top of Sand.
        /// </summary>
        private List<BaseTerrain> baseOrder = new List<BaseTerrain> { BaseTerrain.Blank, BaseTerrain.Dirt, BaseTerrain.Sand, BaseTerrain.Grass, BaseTerrain.Snow };
        /// <summary>
        /// FULL is drawn for every tile from height differences, while Mountains and Water are
        /// drawn only where the centre tile has that overlay.
        /// </summary>
        private List<OverlaidTerrain> overlayOrder = new List<OverlaidTerrain> { OverlaidTerrain.FULL, OverlaidTerrain.Mountains, OverlaidTerrain.Water };

        public WorldRenderer(IWorldGenerator world, ContentManager content)
        {
            this.world = world;
            assets = new Assets(content);
        }
        
        public void DrawEntity(SpriteBatch batch, Entity entity, Vector2 position, Color color)
        {
            var spr = assets.GetSprite(entity.Type);
            if (spr == null) return;
            // The sprite is TileSize * 32 pixels square and is shifted up and left so that its
            // bottom-right 32 pixel cell sits at position; for example, TileSize 2 gives a 64 by
            // 64 rectangle starting 32 pixels up and left.
            DrawEntity(batch, entity, new RectangleF(position.X - (spr.TileSize * 32 - 32), 
                position.Y - (spr.TileSize * 32 - 32), spr.TileSize * 32, spr.TileSize * 32), color);
        }
        public void DrawEntity(SpriteBatch batch, Entity entity, Vector2 position, double scale, Color color)
        {
            var spr = assets.GetSprite(entity.Type);
            if (spr == null) return;
            // Uses the same anchoring, scaled and rounded: TileSize 2 at scale 0.5 gives a 32 by
            // 32 rectangle shifted 16 pixels.
            DrawEntity(batch, entity, new RectangleF(position.X - Calc.Round((spr.TileSize * 32 - 32) * scale), 
                position.Y - Calc.Round((spr.TileSize * 32 - 32) * scale), 
                Calc.Round(spr.TileSize * 32 * scale), Calc.Round(spr.TileSize * 32 * scale)), color);
        }
        public void DrawEntity(SpriteBatch batch, Entity entity, RectangleF destination, Color color)
        {
            var spr = assets.GetSprite(entity.Type);
            if (spr == null) return;
            DrawEntity(batch, entity, spr, destination, color);
        }
        public void DrawEntity(SpriteBatch batch, Entity entity, Sprite sprite, RectangleF destination, Color color)
        {
            // Mirroring is keyed to the entity's tile, so an entity keeps its facing while it
            // stays put; bytes 128 to 254 flip the sprite and bytes 0 to 127 do not.
            DrawEntity(batch, entity, sprite, destination, color, (variation[entity.X, entity.Y] > 127));
        }
        /// <summary>
        /// Only the Stand frame is drawn, whatever the entity is doing.
        /// </summary>
        private void DrawEntity(SpriteBatch batch, Entity entity, Sprite sprite, RectangleF destination, Color color, bool flipped)
        {
            // Flipping horizontally gives a sprite mirrored left to right.
            if (flipped) batch.Draw(sprite[(int)Animations.Stand], destination, color, SpriteEffects.FlipHorizontally, 0);
            else batch.Draw(sprite[(int)Animations.Stand], destination, color, SpriteEffects.None, 0);
        }

        public void DrawTile(SpriteBatch batch, int x, int y, Vector2 position, HdrColor color)
        {
            DrawTile(batch, x, y, new RectangleF(position.X, position.Y, 32, 32), color);
        }
        public void DrawTile(SpriteBatch batch, int x, int y, Vector2 position, double scale, HdrColor color)
        {
            // Rounds the scaled edge length; for example, scale 1.5 gives 48 pixels.
            DrawTile(batch, x, y, new RectangleF(position.X, position.Y,
                Calc.Round(32 * scale), Calc.Round(32 * scale)), color);
        }
        public void DrawTile(SpriteBatch batch, int x, int y, RectangleF destination, HdrColor color)
        {
            // This call must come first, because every test below reads the neighbourhood it
            // loads.
            GetTiles(x, y);
            TerrainTileset tileset;
            SubTexture tile;
            foreach (var type in baseOrder)
            {
                // A centre of this type gets a whole tile picked by variation; otherwise the
                // neighbour flags go clockwise from top-left: [0,0], [1,0], [2,0], [2,1], [2,2],
                // [1,2], [0,2], [0,1].
                tileset = assets.GetTileset(type);
                // Every type in the base order has a tileset in Assets; a null tile is skipped.
                if (tiles[1, 1].BaseType == type) tile = tileset.GetFullTile(variation[x, y]);
                else tile = tileset.GetTile(tiles[0, 0].BaseType == type,
                    tiles[1, 0].BaseType == type, tiles[2, 0].BaseType == type, tiles[2, 1].BaseType == type,
                    tiles[2, 2].BaseType == type, tiles[1, 2].BaseType == type, tiles[0, 2].BaseType == type, tiles[0, 1].BaseType == type);
                if (tile != null) DrawTile(tile, batch, x, y, destination, color);
            }
            TerrainTileset item;

            int minimumHeight;
            int height;
            SubTexture texture;
            foreach (var type in overlayOrder)
            {
                item = assets.GetTileset(type);
                if (type == OverlaidTerrain.FULL)
                {
                    minimumHeight = 24;
                    // Heights are multiplied by 24 and truncated, and a neighbour counts when its
                    // level is at least the centre's: a centre at 0.5 gives 12, a neighbour at
                    // 0.52 also gives 12 and counts, and one at 0.45 gives 10 and does not.
                    height = (int)(tiles[1, 1].Height * minimumHeight);
                    texture = item.GetTile((int)variation[x, y],
                        (int)(tiles[0, 0].Height * minimumHeight) >= height, (int)(tiles[1, 0].Height * minimumHeight) >= height, (int)(tiles[2, 0].Height * minimumHeight) >= height, (int)(tiles[2, 1].Height * minimumHeight) >= height,
                        (int)(tiles[2, 2].Height * minimumHeight) >= height, (int)(tiles[1, 2].Height * minimumHeight) >= height, (int)(tiles[0, 2].Height * minimumHeight) >= height, (int)(tiles[0, 1].Height * minimumHeight) >= height);
                    if (texture != null) DrawTile(texture, batch, x, y, destination, color);
                }
                else if (tiles[1, 1].OverlayType == type)
                {
                    texture = item.GetTile((int)variation[x, y],
                        tiles[0, 0].OverlayType == type, tiles[1, 0].OverlayType == type, tiles[2, 0].OverlayType == type, tiles[2, 1].OverlayType == type,
                        tiles[2, 2].OverlayType == type, tiles[1, 2].OverlayType == type, tiles[0, 2].OverlayType == type, tiles[0, 1].OverlayType == type);
                    if (texture != null) DrawTile(texture, batch, x, y, destination, color);
                }
            }
        }
        private void DrawTile(SubTexture texture, SpriteBatch batch, int x, int y, RectangleF destination, HdrColor color)
        {
            batch.Draw(texture, destination, color, SpriteEffects.None, 0);
        }

        private void GetTiles(int x, int y)
        {
            // Fills the buffer row by row, where the second index is the row matching y - 1, y and
            // y + 1.
            tiles[0, 0] = world[x - 1, y - 1];
            tiles[1, 0] = world[x, y - 1];
            tiles[2, 0] = world[x + 1, y - 1];
            tiles[0, 1] = world[x - 1, y];
            tiles[1, 1] = world[x, y];
            tiles[2, 1] = world[x + 1, y];
            tiles[0, 2] = world[x - 1, y + 1];
            tiles[1, 2] = world[x, y + 1];
            tiles[2, 2] = world[x + 1, y + 1];
        }
    }
}
