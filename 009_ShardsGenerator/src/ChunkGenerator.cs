/*
 * Generates one chunk in place: its height map, its base and overlaid tiles, and its trees. Start
 * is a lazy iterator. It fills heights without pausing, then yields a counter once per tile for
 * the base pass and again for the overlay pass, and then places trees in one go. Terrain and tree
 * chance are blended from this chunk toward TopRight, BottomLeft and BottomRight through 2x2
 * corner grids. For terrain, those grids are compared against the shared cached noise.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Shards.Environment;
using Shards.Entities;

namespace Shards.Generator
{
    public class ChunkGenerator : IResumable
    {
        public readonly Chunk Chunk;
        public readonly Chunk TopRight;
        public readonly Chunk BottomLeft;
        public readonly Chunk BottomRight;
        public readonly WorldGen WorldGen;

        public ChunkGenerator(Chunk chunk, Chunk topRight, Chunk bottomLeft, Chunk bottomRight, WorldGen worldGen)
        {
            Chunk = chunk;
            TopRight = topRight;
            BottomLeft = bottomLeft;
            BottomRight = bottomRight;
            WorldGen = worldGen;
        }

        /// <summary>
        /// Draining the iterator performs the work, and the yielded counters are thrown away.
        /// </summary>
        public void Generate()
        {
            foreach (var n in Start())
            { }
        }

        /// <summary>
        /// A tile takes the first neighbouring terrain whose bilinear weight exceeds the noise at
        /// that tile. Otherwise it keeps the chunk's own type.
        /// </summary>
        protected IEnumerable<Int32> FillTiles(bool overlaid, int size, List<int> terrainTypes,
          List<double[,]> values)
        {
            // The noise is read at world coordinates, so a given world tile always gets the same
            // noise value, whichever chunk generates it.
            var noise = overlaid ? CachedNoise.OverlaidNoise : CachedNoise.TerrainNoise;

            var cxoffset = Chunk.X * Chunk.Size;
            var cyoffset = Chunk.Y * Chunk.Size;

            var c = 0;
            for (int hy = 0; hy < size; ++hy)
            {
                for (int hx = 0; hx < size; ++hx)
                {
                    // The default is reset for every tile, because the previous tile may have been
                    // switched to a neighbour's type.
                    int termod = overlaid ? (int)Chunk.Overlay : (int)Chunk.Terrain;
                    for (int i = 0; i < terrainTypes.Count; ++i)
                    {
                        // For example, noise 0.45 and an interpolated weight of 0.7 give td =
                        // -0.25, so the tile takes terrainTypes[i]. At the chunk's own corner the
                        // weight is 0 and the noise is never negative, so that tile keeps the
                        // chunk's type.
                        var td = noise[cxoffset + hx, cyoffset + hy] -
                          Calc.Bilinear(new Vector2(hx / (double)size, hy / (double)size), values[i]);

                        if (td < 0)
                        {
                            // Where several candidates qualify, list order decides: TopRight, then
                            // BottomLeft, then BottomRight.
                            termod = terrainTypes[i];
                            break;
                        }
                    }

                    if (overlaid)
                        Chunk.OverlaidTiles[hx, hy] = (OverlaidTerrain)termod;
                    else
                        Chunk.BaseTiles[hx, hy] = (BaseTerrain)termod;

                    // The counter restarts at 0 on each call, so the base and overlay passes
                    // report the same sequence.
                    yield return c++;
                }
            }
        }

        protected IEnumerable<int> FillHeights(int size)
        {
            Chunk.Heights = new double[size, size];

            var offsetx = Chunk.X * Chunk.Size;
            var offsety = Chunk.Y * Chunk.Size;

            var c = 0;
            for (int hy = 0; hy < size; ++hy)
            {
                for (int hx = 0; hx < size; ++hx)
                {
                    // Heights are looked up at world coordinates: chunk X and Y times Chunk.Size,
                    // plus the tile offset.
                    Chunk.Heights[hx, hy] = WorldGen.GetHeight(offsetx + hx, offsety + hy, size);

                    yield return c++;
                }
            }
        }

        public IEnumerable<int> Start()
        {
            // These allocations happen only on the first MoveNext, because the method is an
            // iterator.
            Chunk.BaseTiles = new BaseTerrain[Chunk.Size, Chunk.Size];
            Chunk.OverlaidTiles = new OverlaidTerrain[Chunk.Size, Chunk.Size];

            var size = Chunk.Size;
            // Heights are filled completely here and contribute no progress values.
            foreach (var n in FillHeights(size)) { };

            // Gradient calculation
            List<double[,]> values = new List<double[,]>();
            List<int> terrainTypes = new List<int>();
            // Only neighbours whose type differs from this chunk become candidates, and each type
            // is listed once. With TopRight and BottomRight both type 2 and BottomLeft equal to
            // the chunk, the list is just [2].
            if (TopRight.Terrain != Chunk.Terrain)
                terrainTypes.Add((int)TopRight.Terrain);
            if (BottomLeft.Terrain != Chunk.Terrain && !terrainTypes.Contains((int)BottomLeft.Terrain))
                terrainTypes.Add((int)BottomLeft.Terrain);
            if (BottomRight.Terrain != Chunk.Terrain && !terrainTypes.Contains((int)BottomRight.Terrain))
                terrainTypes.Add((int)BottomRight.Terrain);

            foreach (int i in terrainTypes)
            {
                // Each candidate gets one 2x2 weight grid. The chunk's own corner is 0, and a
                // neighbour's corner is 1 when it has this type, so type 2 in that example gets
                // {{0,0},{1,1}}.
                values.Add(new double[,] {
          { 0, (int)BottomLeft.Terrain == i ? 1 : 0 },
          { (int)TopRight.Terrain == i ? 1 : 0, (int)BottomRight.Terrain == i ? 1 : 0 },
        });
            }

            foreach (var n in FillTiles(false, size, terrainTypes, values))
                yield return n;

            #region Overlaid
            // Same thing here.
            values = new List<double[,]>();
            terrainTypes = new List<int>();
            if (TopRight.Overlay != Chunk.Overlay)
                terrainTypes.Add((int)TopRight.Overlay);
            if (BottomLeft.Overlay != Chunk.Overlay && !terrainTypes.Contains((int)BottomLeft.Overlay))
                terrainTypes.Add((int)BottomLeft.Overlay);
            if (BottomRight.Overlay != Chunk.Overlay && !terrainTypes.Contains((int)BottomRight.Overlay))
                terrainTypes.Add((int)BottomRight.Overlay);

            foreach (int i in terrainTypes)
            {
                values.Add(new double[,] {
          { 0, (int)BottomLeft.Overlay == i ? 1 : 0 },
          { (int)TopRight.Overlay == i ? 1 : 0, (int)BottomRight.Overlay == i ? 1 : 0 },
        });
            }

            foreach (var n in FillTiles(true, size, terrainTypes, values))
                yield return n;

            #endregion

            // Tree chance per corner uses the same layout as the terrain grids, but is taken from
            // biomes, with the chunk's own biome at the first corner instead of 0.
            var trees = new double[,] {
        { GetTreeChance(Chunk.Biome), GetTreeChance(BottomLeft.Biome) },
        { GetTreeChance(TopRight.Biome), GetTreeChance(BottomRight.Biome) },
      };

            Chunk.Entities = new List<Entity>();

            var offsetx = Chunk.X * Chunk.Size;
            var offsety = Chunk.Y * Chunk.Size;
            for (int y = 0; y < size; ++y)
            {
                for (int x = 0; x < size; ++x)
                {
                    var td = Calc.Bilinear(new Vector2(x / (double)size, y / (double)size), trees);
                    var tr = CachedNoise.RandomNoise[offsetx + x, offsety + y];
                    // The shared random table is XORed with the world seed so that different seeds
                    // give different tree layouts, and the result is rescaled back into 0..1.
                    tr = (uint)((uint)(tr * uint.MaxValue) ^ WorldGen.Seed) / (double)uint.MaxValue;

                    // A tree needs a roll below the interpolated chance, an overlaid tile of value
                    // 0 and a Grass base. In an all-Temperate area, only rolls under 0.15 pass.
                    if (tr < td && Chunk.OverlaidTiles[x, y] == 0 && Chunk.BaseTiles[x, y] == BaseTerrain.Grass)
                    {
                        Chunk.Entities.Add(new Entity((ushort)EntityType.Tree, x, y));
                    }
                }
            }
        }

        /// <summary>
        /// Biomes not listed fall through to the default and get no trees.
        /// </summary>
        public static double GetTreeChance(Biome biome)
        {
            switch (biome)
            {
                case Biome.Temperate:
                    // Tilled Loam soil - Alkaline, high nutrients, rocky, high tree life.
                    return 0.15;
                case Biome.Cold:
                case Biome.Boggy:
                case Biome.Arid:
                case Biome.Warm:
                  // Non-fertile grassland soil - Rocky, saturated, low tree life.
                    return 0.01;
                case Biome.Hot:
                    // Parched end-of-days dirt - Poison, rocky, no tree life.
                    return 0.005;
                case Biome.None:
                default:
                    return 0;
            }
        }
    }
}
