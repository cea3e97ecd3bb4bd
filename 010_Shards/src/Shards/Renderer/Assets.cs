/*
 * Builds every renderer graphic once, during construction: the constructor creates three lookup
 * tables and then calls LoadContent. LoadContent cuts terrain.png and entities.png into
 * SubTextures and fills those tables, using LoadTerrain to turn each strip and fringe block into a
 * TerrainTileset. The getters only read the tables and return null for missing keys. Assigning
 * Content later does not reload anything.
 */
using System;
using System.Collections.Generic;
using Shards.Renderer.Tilesets;
using Shards.Environment;
using Brivizo;

namespace Shards.Renderer {
    public class Assets {
        /// <summary>
        /// Tile edge in pixels. Each terrain row in terrain.png is 4 * 32 = 128 px wide and 32 px
        /// tall.
        /// </summary>
        public const int TileSize = 32;

        private Dictionary<BaseTerrain, TerrainTileset> baseTerrainGraphics;
        private Dictionary<OverlaidTerrain, TerrainTileset> overlayTerrainGraphics;
        /// <summary>
        /// Keyed by the int value of an entity type, as LoadContent casts it.
        /// </summary>
        private Dictionary<int, Sprite> sprites;

        #region Public methods

        public Assets(ContentManager content) {
            // Content must be set before LoadContent runs, because LoadContent and LoadTerrain
            // both read it.
            this.Content = content;

            baseTerrainGraphics = new Dictionary<BaseTerrain, TerrainTileset>();
            overlayTerrainGraphics = new Dictionary<OverlaidTerrain, TerrainTileset>();
            sprites = new Dictionary<int, Sprite>();

            LoadContent();
        }

        /// <summary>
        /// Retrieves the tileset graphics for a base terrain.
        /// </summary>
        /// <param name="terrain">Base terrain to retrieve graphics for.</param>
        /// <returns>Graphics for terrain, or null if no such graphics exist.</returns>
        public TerrainTileset GetTileset(BaseTerrain terrain) {
            TerrainTileset tileset;
            // TryGetValue turns a missing key into null instead of a KeyNotFoundException.
            if (baseTerrainGraphics.TryGetValue(terrain, out tileset))
                return tileset;
            return null;
        }

        /// <summary>
        /// Retrieves the tileset graphics for an overlay terrain.
        /// </summary>
        /// <param name="terrain">Overlaid terrain to retrieve graphics for.</param>
        /// <returns>Graphics for terrain, or null if no such graphics exist.</returns>
        public TerrainTileset GetTileset(OverlaidTerrain terrain) {
            TerrainTileset tileset;
            if (overlayTerrainGraphics.TryGetValue(terrain, out tileset))
                return tileset;
            return null;
        }

        /// <summary>
        /// Retrieves the sprite for a given entity type.
        /// </summary>
        /// <param name="entityType">Type of entity to retrieve.</param>
        /// <returns>The sprite, or null if no such sprite exists.</returns>
        public Sprite GetSprite(int entityType) {
            Sprite sprite;
            // A missing entity type gives null here, while Sprite.GetAnimation handles missing
            // animations.
            if (sprites.TryGetValue(entityType, out sprite))
                return sprite;
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter is public, but the tables keep whatever was loaded through the ContentManager
        /// given to the constructor.
        /// </summary>
        public ContentManager Content { get; set; }

        #endregion

        #region Private methods

        private void LoadContent() {
            // Terrain
            {
                var terrain = Content.LoadTexture("terrain.png", true, false, true);
                // Fringe blocks are 224 px squares.
                int fringeWidth = 224, fringeHeight = fringeWidth;
                // The fringe region starts at x = 224 and spans 448 by 672 px, a grid of two
                // columns and three rows of blocks.
                var fringe = new SubTexture(terrain, new Rectangle(fringeWidth, 0, 2 * fringeWidth, 3 * fringeHeight));

                // Base terrains
                baseTerrainGraphics[BaseTerrain.Blank] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 0, 4 * TileSize, TileSize)), 4, null, TerrainType.Flat, TileSize, null);

                // Base terrain n takes the 128 by 32 strip at y = n * 32. Dirt uses fringe block
                // (0,0), grass (224,0), sand (0,224) and snow (224,224).
                baseTerrainGraphics[BaseTerrain.Dirt] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, TileSize, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(0, 0, fringeWidth, fringeHeight)), TerrainType.Flat, TileSize, "dirt.json");
                baseTerrainGraphics[BaseTerrain.Grass] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 2 * TileSize, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(fringeWidth, 0, fringeWidth, fringeHeight)), TerrainType.Flat, TileSize, "grass.json");
                baseTerrainGraphics[BaseTerrain.Sand] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 3 * TileSize, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(0, fringeHeight, fringeWidth, fringeHeight)), TerrainType.Flat, TileSize, "sand.json");
                baseTerrainGraphics[BaseTerrain.Snow] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 4 * TileSize, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(fringeWidth, fringeHeight, fringeWidth, fringeHeight)), TerrainType.Flat, TileSize, "snow.json");

                // Overlays
                overlayTerrainGraphics[OverlaidTerrain.Hills] = LoadTerrain(null, 0,
                    new SubTexture(fringe, new Rectangle(fringeWidth * 2, 0, fringeWidth, fringeHeight)), TerrainType.Hill, TileSize, "hills.json");
                // Hills, above, passes null tiles and a count of 0, so it gets only its fringe
                // from column 2 of row 0. Mountains reuses the row 0 strip that Blank uses.
                overlayTerrainGraphics[OverlaidTerrain.Mountains] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 0, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(0, fringeHeight * 2, fringeWidth, fringeHeight)), TerrainType.Hill, TileSize, "mountain.json");
                overlayTerrainGraphics[OverlaidTerrain.Water] = LoadTerrain(new SubTexture(terrain, new Rectangle(0, 5 * TileSize, 4 * TileSize, TileSize)), 4,
                    new SubTexture(fringe, new Rectangle(fringeWidth, fringeHeight * 2, fringeWidth, fringeHeight)), TerrainType.Hill, TileSize, "water.json");
            }

            // Sprites
            Sprite sprite;
            {
                // Sprite sheets are loaded with the same LoadTexture flags as terrain.png.
                var spr = Content.LoadTexture("entities.png", true, false, true);
                // The 2 is stored as the sprite's TileSize, matching the 64 by 64 px standing
                // frame cut below.
                sprite = new Sprite(2);
                sprite[(int)Animations.Stand] = new SubTexture(spr, new Rectangle(0, 0, 2 * TileSize, 2 * TileSize));
            }
            // Warrior is the only entity type registered, so GetSprite returns null for every
            // other type.
            sprites[(int)Shards.Entities.EntityType.Warrior] = sprite;
        }

        private TerrainTileset LoadTerrain(SubTexture fullTiles, int tileCount, SubTexture fringe, TerrainType type, int size, string jsonPath) {
            // Split fullTiles into individual tiles
            SubTexture[] rawTiles = null;
            // If there is no strip or the count is zero or less, rawTiles stays null and is passed
            // on as null.
            if (fullTiles != null && tileCount > 0) {
                rawTiles = new SubTexture[tileCount];
                // Tiles are read left to right, wrapping down one row once x reaches the strip
                // width. For example, with width 128 and size 32, tiles 0 to 3 sit at x 0, 32, 64
                // and 96, and x = 128 then moves y to 32.
                int x = 0, y = 0;
                for (int i = 0; i < tileCount; i++) {
                    rawTiles[i] = new SubTexture(fullTiles, new Rectangle() { X = x, Y = y, Width = size, Height = size });

                    x += size;
                    if (x >= fullTiles.Width) {
                        x = 0;
                        y += size;
                    }
                }
            }

            // Create TerrainTileset
            TerrainTileset tileset;
            // The JSON-driven constructor needs both a fringe and a path; if either is missing,
            // the fringe is dropped. The path is ContentRoot, then the platform separator, then
            // jsonPath.
            if (fringe != null && !string.IsNullOrEmpty(jsonPath))
                tileset = new TerrainTileset(Content.ContentRoot + Platform.PathSeparator + jsonPath, fringe, rawTiles);
            else
                tileset = new TerrainTileset(rawTiles);
            // Type is set after construction, so both constructor branches get it.
            tileset.Type = type;
            return tileset;
        }

        #endregion
    }
}
