/*
 * Builds a grid of terrain chunks from seeded noise on a background thread, giving each cell a
 * height, temperature, base terrain, biome and overlay. Begin stores the size and starts Generate,
 * Stop aborts it, and the owner polls Update, which hands the generator to
 * World.FinishedGenerating once the thread has ended without being cancelled. Generate runs fixed
 * passes: raw heights, normalisation, percentile thresholds, temperature, forest and barren maps,
 * per-cell classification, an ocean flood fill, river walks, and then neighbourhood passes that
 * tidy water and shorelines. The worker writes Message and Progress while the polling side reads
 * them, and the public GetHeight reuses the noise and scaling fields that a finished run leaves
 * behind.
 */
using System.Collections.Generic;
using System.Linq;
using Shards.Environment;
using System.Threading;
using Brivizo;
using System;

namespace Shards.Generator
{
	/// <summary>
	/// Implements IGenerationProgress by exposing Done, Message and Progress, which the worker
	/// thread updates as it moves through its passes.
	/// </summary>
	public class WorldGen : IGenerationProgress
	{
		/// <summary>
		/// Terrain that a new ocean cell may convert in its 3x3 block; FloodFillOcean passes this
		/// list to CreateWater.
		/// </summary>
		private static readonly List<BaseTerrain> beachTerrain = new List<BaseTerrain> {
			BaseTerrain.Stone, BaseTerrain.Grass 
		};
		
		/// <summary>
		/// Terrain next to fresh water that CreateWater replaces with grass during the lakeside
		/// pass.
		/// </summary>
		private static readonly List<BaseTerrain> lakeSideTerrain = new List<BaseTerrain> {
			BaseTerrain.Sand 
		};
		
        public WorldGen(World world)
        {
			this.world = world;
        }

        /// <summary>
        /// Must run before Update or Stop, because both read the thread created here; width and
        /// height are stored before the thread starts so that Generate sees them.
        /// </summary>
        public void Begin(int width, int height)
        {			
            this.width = width;
            this.height = height;

            thread = new Thread(Generate);
            threadStarted = true;
            thread.Start();
        }

        /// <summary>
        /// Blocks until the worker has exited. The abort arrives in Generate as
        /// ThreadAbortException, which sets cancelled, so Update afterwards keeps Done false and
        /// does not hand the world over.
        /// </summary>
        public void Stop()
        {
            thread.Abort();

            while (thread.IsAlive)
                Thread.Sleep(0);
        }

        public void Update()
        {
            // Completion is detected by polling. A cancelled or failed run never reports done, and
            // the finished world is handed over only if generation was not cancelled.
            if (!thread.IsAlive && threadStarted)
            {
                done = !cancelled;

                if (!cancelled)
                    world.FinishedGenerating(this);
            }
        }

        /// <summary>
        /// Runs every pass in order on the worker thread. Later passes read the heights,
        /// temperatures and thresholds that earlier ones produce, so the passes cannot be reordered
        /// freely. Any exception, including the abort from Stop, ends the run with cancelled set.
        /// </summary>
        void Generate()
        {
            try
            {
                message = "Initializing";

                chunks = new Chunk[width, height];

                // x % width and y % height will sample every 64th coordinate in the world, which
                // gives a decent depiction of the entire plane.
                int repeatX = width / 64;
                // Integer division: a 256-wide map repeats every 4 noise units, and a map narrower
                // than 64 gets 0.
                int repeatY = height / 64;

                // Fractions of all width*height cells used below as percentile cut-offs;
                // forestPercentage sets the coolest and hottest land temperatures, while
                // forestThreshold is compared directly with the forest noise.
                double waterPercentage = .7;
                double snowPercentage = .01;
                double desertPercentage = snowPercentage * 5;
                double barrenPercentage = 0.03;
                double forestPercentage = 0.02;
                double forestThreshold = 0.425;
				// Fraction of the cell count to mark as river cells, not a number of rivers.
				double riverModifier = 0.015;

                // Don't use the game's seeded RNG for worldgen. Picking a world can then be purely
                // based on seeds.                
                seed = new RNG().Next();
                Console.WriteLine("Seed: " + seed);
                // Every later random choice draws from this generator in a fixed order, so a seed
                // reproduces the same world only while that order of draws stays the same.
                RNG rng = new RNG(seed);

                // Each noise takes its own seed from rng. They are kept in fields because the
                // public GetHeight samples them again after generation.
                perlin = new PerlinNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };
                billow = new BillowedNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };
                ridged = new RidgedNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };
                mountainModifier = new PerlinNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };
                tileHeightNoise = new PerlinNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };

                double[,] heights = new double[width, height];

                // First generate all the heights and store them. This way we can normalize them.

                // NOTE: Noise is continuous in the 0.0f to 1.0f range. 0.0f and 1.0f yield the same
                // noise output. This works in our benefit because we can start the generation at any
                // coordinate in the plane, and we can set the repeat at any time. So as long as when something
                // wraps around it's wrapping to 0.0f or 1.0f, we can seamlessly continue.

                progress = 0.05f;
                message = "Generating heightmap";

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // Generate some noise based on normal terrain octaves, bil fills the valleys
                        // of the normal [-1, 1] noise range. Ridged leaves the peaks, accentuates edges and
                        // creates ridges.
                        heights[x, y] = GetHeight(x, y, perlin, billow, ridged, mountainModifier, true);
                    }
                    // Progress moves linearly from 0.05 on the first row to 0.4 on the last.
                    progress = Calc.Lerp(0.05f, 0.4f, (float)y / (height - 1));
                }

                // Normalize the heights to the range [0, 1]. Otherwise most terrain will be pushed
                // to the negative end by the ridges.
                message = "Normalizing heights";
                // Min and Max each enumerate the sorted query again.
                var s = Flatten(heights).OrderBy(h => h);
                heightMin = s.Min();
                heightMax = s.Max();
                // The extra 0.05 keeps the top below 1. With a min of -0.3 and a max of 1.2 the
                // range is 1.55, so the highest cell normalises to 1.5/1.55, about 0.968.
                heightRange = (heightMax - heightMin) + 0.05;
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        heights[x, y] = (heights[x, y] - heightMin) / heightRange;
                    }
                }

                message = "Determining water height";
                // This is the height at the 70th percentile. On a 256x256 map Take keeps the 45875
                // lowest values and Last picks the highest of those, so about 70% of cells lie at
                // or below it. If Calc.Floor yields 0, the sequence is empty, Last throws, and the
                // run ends cancelled.
                double waterHeight = Flatten(heights).OrderBy(h => h).Take(Calc.Floor(width * height * waterPercentage)).Last();

                message = "Determining snow height";
                // Same method from the top: 1% of 65536 cells keeps 655, so roughly the highest 1%
                // reach snowHeight. desertHeight marks the highest 5%, and deserts must lie below
                // it.
                double snowHeight = Flatten(heights).OrderByDescending(h => h).Take(Calc.Floor(width * height * snowPercentage)).Last();
                message = "Determining desert height";
                double desertHeight = Flatten(heights).OrderByDescending(h => h).Take(Calc.Floor(width * height * desertPercentage)).Last();
                // Water lower than waterHeight minus this quarter seeds the ocean flood fill.
                shallowWaterRange = waterHeight * 0.25;

                progress = 0.5f;
                message = "Creating temperature map";
                PerlinNoise temperaturePerlin = new PerlinNoise(rng.Next()) { RepeatX = repeatX, RepeatY = repeatY };
                double[,] temperatures = new double[width, height];

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        double tmpNoise = Normalize(temperaturePerlin.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.5));
                        // This is 0 on the first row and rises to 0.5 at the middle row, so
                        // averaging it with the 0..1 noise warms the middle. At the middle row
                        // with noise 0.6 the temperature is 0.55; at row 0 it is 0.3.
                        double polarFactor = 0.5 - Math.Abs(0.5 - y / (double)height);

                        temperatures[x, y] = (tmpNoise + polarFactor) / 2.0;
                    }
                    progress = Calc.Lerp(0.5f, 0.6f, (float)y / (height - 1));
                }

                // Find the min/max nether of the temperatures in the landscape.
                message = "Calculating land temperatures";
                // Lazy query over land cells only; each sort below enumerates it again.
                var temps = Enumerable.Range(0, width * height)
                    .Select(index => new Point(index % width, index / width))
                    .Where(p => heights[p.X, p.Y] > waterHeight)
                    .Select(p => temperatures[p.X, p.Y]);

                message = "Calculating overland temperature extremes";
                // The count comes from all cells, not land cells, so on a 256x256 map coolest is
                // the 1310th lowest land temperature. If there are fewer land cells than that,
                // Last returns the warmest land value (and hottest the coolest). With no land at
                // all, Last throws.
                double coolest = temps.OrderBy(t => t).Take(Calc.Floor(width * height * forestPercentage)).Last();
                double hottest = temps.OrderByDescending(t => t).Take(Calc.Floor(width * height * forestPercentage)).Last();

                progress = 0.65f;
                message = "Calculating forested areas";
                // Repeats over width and height rather than repeatX and repeatY, and samples at
                // x/8, a finer scale than the height map.
                PerlinNoise forestNoise = new PerlinNoise(rng.Next()) { RepeatX = width, RepeatY = height };
                double[,] forestPerlin = new double[width, height];

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        forestPerlin[x, y] = Normalize(forestNoise.Turbulence(x / 8.0, y / 8.0, 0.5, 12, 2.0f, 0.5));
                    }
                    progress = Calc.Lerp(0.65f, 0.75f, (float)y / (height - 1));
                }
                progress = 0.75f;

                message = "Creating barren noise";
                PerlinNoise brnNoise = new PerlinNoise(rng.Next()) { RepeatX = width, RepeatY = height };
                double[,] brnPerlin = new double[width, height];

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        brnPerlin[x, y] = Normalize(brnNoise.Turbulence(x / 8.0, y / 8.0, 0.5, 12, 2.0f, 0.5));
                    }
                    progress = Calc.Lerp(0.75f, 0.85f, (float)y / (height - 1));
                }

                progress = 0.85f;
                // Find threshold.
                message = "Calculating barren threshold";
                // Threshold at the top 3% of barren noise; cells at or above it become barren.
                double addBrn = Flatten(brnPerlin).OrderByDescending(h => h).Take(Calc.Floor(width * height * barrenPercentage)).Last();

                progress = 0.9f;
                message = "Creating chunks";
                // Generate the terrain.
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        double temp = temperatures[x, y];

                        BaseTerrain terrain;
                        Biome biome;
                        OverlaidTerrain overlay = 0;

                        // The order of the tests sets precedence. Any cell at or below coolest
                        // becomes tundra, whatever its height. Next, hot cells below desertHeight
                        // become desert, then barren, and everything else is grass split into
                        // forest and plains. Water is applied later and overrides these biomes.
                        if (temp <= coolest)
                        {
                            terrain = BaseTerrain.Snow;
                            biome = Biome.Tundra;
                        }
                        else if (temp >= hottest && heights[x, y] < desertHeight)
                        {
                            terrain = BaseTerrain.Sand;
                            biome = Biome.Desert;
                        }
                        else if (brnPerlin[x, y] >= addBrn || rng.NextDouble() < 0.005)
                        {
                            biome = Biome.Barren;

                            // Cells sharing x/8 and y/8 read the same cached value, so barren
                            // ground comes in 8x8 patches of dirt or stone.
                            if (CachedNoise.OverlaidNoise[x / 8, y / 8] < 0.5)
                            {
                                terrain = BaseTerrain.Dirt;
                            }
                            else
                            {
                                terrain = BaseTerrain.Stone;
                            }
                        }
                        else
                        {
                            terrain = BaseTerrain.Grass;
                            if (forestPerlin[x, y] < forestThreshold)
                            {
                                biome = Biome.Forest;
                            }
                            else
                            {
                                biome = Biome.Plains;
                            }
                        }

                        //create_mountains
                        double ridgeNoise = Normalize(ridged.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.66f));

                        // Cubing means the ridge value must exceed the cube root of 0.5, about
                        // 0.794.
                        if (Math.Pow(ridgeNoise, 3) > 0.5)
                        {
                            double n = heights[Calc.Mod(x - 1, width), y];
                            double o = heights[Calc.Mod(x + 1, width), y];
                            double p = heights[x, Calc.Mod(y - 1, height)];
                            double q = heights[x, Calc.Mod(y + 1, height)];

                            // Uses central differences of the neighbours along x and y. After
                            // normalising, Y falls below 0.999 once the two differences have a
                            // combined magnitude above about 0.045, which marks a steep cell.
                            Vector3 normal = new Vector3(n - o, 1.0, p - q).Normalize();

                            if (normal.Y < 0.999)
                            {
                                // Every steep ridge cell gets the snow overlay, but only those at
                                // or above snowHeight also get snow as base terrain.
                                biome = Biome.Mountain;
                                overlay = OverlaidTerrain.Snow;

                                //Snow on the highest peaks
                                if (heights[x, y] >= snowHeight)
                                {
                                    terrain = BaseTerrain.Snow;
                                }
                            }
                            else
                            {
                                //Snow on the highest peaks
                                if (heights[x, y] >= snowHeight)
                                {
                                    terrain = BaseTerrain.Snow;
                                    // Gentle ridge cells above the snow line become tundra instead
                                    // of mountain.
                                    biome = Biome.Tundra;
                                }
                            }
                        }

                        //Water
                        if (heights[x, y] <= waterHeight)
                        {
                            // Comes last, so water overrides any biome chosen above while keeping
                            // the chosen base terrain.
                            biome = Biome.Fishable;
                            overlay = OverlaidTerrain.Marsh;
                        }

                        chunks[x, y] = new Chunk(x, y, heights[x, y], temp, terrain, biome, overlay);
                    }
                    progress = Calc.Lerp(0.9f, 0.98f, (float)y / (height - 1));
                }

                message = "Calculating fresh/salt water bodies";

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        var center = chunks[x, y];

                        // If this spot is a marsh
                        if (center.Biome == Biome.Fishable && center.Height < (waterHeight - shallowWaterRange))
                        {
                            // Only deep cells start a fill. Shallow Fishable cells become ocean
                            // only when a fill from a deep cell reaches them, so shallow basins
                            // with no deep cell stay Fishable.
                            FloodFillOcean(new Point(x, y));
                        }
                    }
                }

                progress = 0.985f;
                message = "Spawning rivers";

                // A 256x256 map gives 984. riverCount counts marked cells, so this is a target
                // total of cells. count1 ends the loop after 100000 attempts even if the target is
                // not met.
                int numRiversToSpawn = Calc.Ceiling(riverModifier * (width * height));
                int count1 = 0;
                while (riverCount < numRiversToSpawn && count1 < 100000)
                {
                    count1++;

                    int i = rng.Next(width);
                    int j = rng.Next(height);

                    if (chunks[i, j].Biome == Biome.Fishable || chunks[i, j].Biome == Biome.Ocean)
                        continue;

                    Chunk source = chunks[i, j];

                    // Each step marks the current cell and moves on. GetLowestNeighbor never
                    // returns a RiverLake cell and every visited cell becomes one, so a walk
                    // visits each cell at most once and must end.
                    while (source != null)
                    {
                        source.Biome = Biome.RiverLake;
                        source.Overlay = OverlaidTerrain.Marsh;
                        riverCount++;

                        // The next cell can be higher than the current one, because the current
                        // cell is already RiverLake and GetLowestNeighbor picks the lowest
                        // remaining orthogonal neighbour.
                        source = GetLowestNeighbor(source);

                        if (source != null)
                        {
                            // Reaching ocean ends the walk without marking that cell. A Fishable
                            // cell is marked on the next step unless all four of its neighbours
                            // already carry the marsh overlay.
                            if (source.Biome == Biome.Ocean || source.Biome == Biome.Fishable)
                            {
                                if (source.Biome == Biome.Ocean)
                                    source = null;
                                // If all adjacent nodes to this give lower are rivers, there is no
                                // way water could flow from here (except for diagonals, but let's fix
                                // that elsewhere).
                                else if (chunks[Calc.Mod(source.X - 1, width), source.Y].Overlay == OverlaidTerrain.Marsh &&
                                  chunks[Calc.Mod(source.X + 1, width), source.Y].Overlay == OverlaidTerrain.Marsh &&
                                  chunks[source.X, Calc.Mod(source.Y - 1, height)].Overlay == OverlaidTerrain.Marsh &&
                                  chunks[source.X, Calc.Mod(source.Y + 1, height)].Overlay == OverlaidTerrain.Marsh)
                                    source = null;
                            }
                        }
                    }
                }

                progress = 0.99f;
                message = "Mixing lakes/rivers";

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // Generated rivers are lakes. Make yo mind up.
                        var chunk = chunks[x, y];
                        if (chunk.FreshWater)
                            chunk.Biome = Biome.RiverLake;
                    }
                }

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        var chunk = chunks[x, y];
                        // A FreshWater cell whose four orthogonal neighbours are all FreshWater,
                        // with at least one FreshWater diagonal, becomes Fishable. A straight
                        // river one cell wide never passes this test.
                        if (chunk.FreshWater && chunks[Calc.Mod(x - 1, width), y].FreshWater && chunks[Calc.Mod(x + 1, width), y].FreshWater &&
                            chunks[x, Calc.Mod(y - 1, height)].FreshWater && chunks[x, Calc.Mod(y + 1, height)].FreshWater)
                        {
                            if (chunks[Calc.Mod(x - 1, width), Calc.Mod(y - 1, height)].FreshWater ||
                              chunks[Calc.Mod(x + 1, width), Calc.Mod(y - 1, height)].FreshWater ||
                              chunks[Calc.Mod(x - 1, width), Calc.Mod(y + 1, height)].FreshWater ||
                              chunks[Calc.Mod(x + 1, width), Calc.Mod(y + 1, height)].FreshWater)
                            {
                                chunk.Biome = Biome.Fishable;
                            }
                        }
                    }
                }

                // Rivers touching the ocean should be fishable.

                HashSet<Chunk> toTurnFishable = new HashSet<Chunk>();
				for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        var chunk = chunks[x, y];
                        if (chunk.FreshWater)
                        {
                            // Any of the eight neighbours qualifies, including cells made Fishable
                            // by the previous pass.
                            if (chunks[Calc.Mod(x - 1, width), y].Biome == Biome.Fishable || chunks[x, Calc.Mod(y - 1, height)].Biome == Biome.Fishable ||
                                chunks[Calc.Mod(x + 1, width), y].Biome == Biome.Fishable || chunks[x, Calc.Mod(y + 1, height)].Biome == Biome.Fishable ||
                                chunks[Calc.Mod(x + 1, width), Calc.Mod(y - 1, height)].Biome == Biome.Fishable || chunks[Calc.Mod(x - 1, width), Calc.Mod(y - 1, height)].Biome == Biome.Fishable ||
                                chunks[Calc.Mod(x + 1, width), Calc.Mod(y + 1, height)].Biome == Biome.Fishable || chunks[Calc.Mod(x - 1, width), Calc.Mod(y + 1, height)].Biome == Biome.Fishable)
                            {
                                toTurnFishable.Add(chunk);
                            }
                        }
                    }
                }

                // We need to delay setting this biome else it'll force other chunks to set it to fishable.
                foreach (var chunk in toTurnFishable)
                    chunk.Biome = Biome.Fishable;

                progress = 0.995f;
                message = "Connecting rivers/ocean";

                // Make sure rivers are connected to the ocean.
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // ConnectToRivers may add RiverLake cells that cells scanned later in this
                        // loop then see.
                        if (chunks[x, y].Biome == Biome.Ocean)
                            ConnectToRivers(x, y);
                    }
                }

                progress = 0.9975f;
                message = "Creating lakeside";
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // With these arguments, CreateWater keeps each cell's own biome and turns
                        // sand into grass. This happens on the cell and its orthogonal neighbours
                        // whenever the cached terrain noise is at most 1.0, and on diagonals when
                        // it is at most 0.67.
                        if (chunks[x, y].FreshWater)
                            CreateWater(x, y, chunks[x, y].Biome, BaseTerrain.Grass, lakeSideTerrain, 1.0, 0.67);
                    }
                }

                message = "Killing grass";
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // MakeFrosty only turns grass into stone, so it never creates snow that a
                        // later cell in this scan would spread.
                        if (chunks[x, y].Terrain == BaseTerrain.Snow)
                            MakeFrosty(x, y);
                    }
                }

                progress = 1.0f;
                message = "Done";

                // Assigned only after every pass succeeds. Until then these fields hold 0, and the
                // public GetHeight clamps against that 0.
                this.waterHeight = waterHeight;
                this.lowTemperature = coolest;
                this.highTemperature = hottest;
            }
            catch (ThreadAbortException)
            {
                // Set on abort or failure; Update then keeps Done false and skips the handover.
                cancelled = true;
            }
            catch (Exception e)
            {
                cancelled = true;
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Joins fresh water that touches an ocean cell only at a corner. A corner of the 3x3 block
        /// around (x, y) qualifies when it is FreshWater and both cells between it and the centre
        /// lack the marsh overlay. One of those two cells is then made RiverLake with marsh, chosen
        /// by CachedNoise.RandomNoise at the corner's coordinates.
        /// </summary>
        private void ConnectToRivers(int x, int y)
        {
            Chunk[,] rivers = new Chunk[3, 3];

            for (int j = -1; j <= 1; j++)
            {
                for (int i = -1; i <= 1; i++)
                {
                    // rivers[i + 1, j + 1] holds the cell at offset (i, j), so [0, 0] is at (x-1,
                    // y-1) and [1, 0] at (x, y-1).
                    rivers[i + 1, j + 1] = chunks[Calc.Mod(x + i, width), Calc.Mod(y + j, height)];
                }
            }

            if (rivers[0, 0].FreshWater && rivers[0, 1].Overlay != OverlaidTerrain.Marsh && rivers[1, 0].Overlay != OverlaidTerrain.Marsh)
            {
                Chunk toFind = CachedNoise.RandomNoise[x - 1, y - 1] > 0.5 ? rivers[0, 1] : rivers[1, 0];
                toFind.Biome = Biome.RiverLake;
                toFind.Overlay = OverlaidTerrain.Marsh;
            }

            if (rivers[2, 0].FreshWater && rivers[2, 1].Overlay != OverlaidTerrain.Marsh && rivers[1, 0].Overlay != OverlaidTerrain.Marsh)
            {
                Chunk toFind = CachedNoise.RandomNoise[x + 1, y - 1] > 0.5 ? rivers[2, 1] : rivers[1, 0];
                toFind.Biome = Biome.RiverLake;
                toFind.Overlay = OverlaidTerrain.Marsh;
            }

            if (rivers[0, 2].FreshWater && rivers[0, 1].Overlay != OverlaidTerrain.Marsh && rivers[1, 2].Overlay != OverlaidTerrain.Marsh)
            {
                Chunk toFind = CachedNoise.RandomNoise[x - 1, y + 1] > 0.5 ? rivers[0, 1] : rivers[1, 2];
                toFind.Biome = Biome.RiverLake;
                toFind.Overlay = OverlaidTerrain.Marsh;
            }

            if (rivers[2, 2].FreshWater && rivers[2, 1].Overlay != OverlaidTerrain.Marsh && rivers[1, 2].Overlay != OverlaidTerrain.Marsh)
            {
                Chunk toFind = CachedNoise.RandomNoise[x + 1, y + 1] > 0.5 ? rivers[2, 1] : rivers[1, 2];
                toFind.Biome = Biome.RiverLake;
                toFind.Overlay = OverlaidTerrain.Marsh;
            }
        }

        /// <summary>
        /// Looks at the cell itself and its four orthogonal neighbours, skips RiverLake ones, and
        /// keeps the lowest. Because the comparison is strict, a tie keeps the first cell found in
        /// the order x-1, y-1, centre, y+1, x+1. Returns null when every candidate is RiverLake or
        /// when the centre itself is lowest.
        /// </summary>
        private Chunk GetLowestNeighbor(Chunk center)
        {
            Chunk result = null;

            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    // Diagonals LIKELY won't allow water to get through without stepping a corner.
                    if (x != 0 && y != 0) continue;

                    var chunk = chunks[Calc.Mod(center.X + x, width), Calc.Mod(center.Y + y, height)];

                    if (result == null || chunk.Height < result.Height)
                    {
                        if (chunk.Biome != Biome.RiverLake)
                        {
                            result = chunk;
                        }
                    }
                }
            }

            return result != center ? result : null;
        }

        /// <summary>
        /// Iterative 4-way fill from q over Fishable cells, using an explicit stack rather than
        /// recursion. Each filled cell becomes Ocean through CreateWater, so it fails the Fishable
        /// test when reached again; this is what ends the fill.
        /// </summary>
        private void FloodFillOcean(Point q)
        {
            if (q.Y < -height || q.Y > height * 2 - 1 ||
                q.X < -width || q.X > width * 2 - 1)
                return;

            Stack<Point> ocean = new Stack<Point>();
            ocean.Push(q);

            while (ocean.Count > 0)
            {
                var p = ocean.Pop();

                var x = p.X;
                var y = p.Y;

                // Unwrapped coordinates are allowed up to one extra map width or height beyond
                // each edge. They are reduced with Calc.Mod before indexing the chunks.
                if (y < -height || y > height * 2 - 1 ||
                    x < -width || x > width * 2 - 1)
                    continue;

                var x2 = Calc.Mod(x, width);
                var y2 = Calc.Mod(y, height);

                if (chunks[x2, y2].Biome != Biome.Fishable)
                    continue;

                // Shore material is chosen per 3x3 block. Dirt shores convert neighbours more
                // readily (0.75 orthogonal, 0.375 diagonal) than sand shores (0.33 and 0.165).
                BaseTerrain terrain = CachedNoise.OverlaidNoise[x2 / 3, y2 / 3] < 0.4 ? BaseTerrain.Dirt : BaseTerrain.Sand;

                double adjacentChance;
                double diagonalChance;
                if (terrain == BaseTerrain.Sand)
                {
                    adjacentChance = 0.33;
                    diagonalChance = 0.165;
                }
                else
                {
                    adjacentChance = 0.75;
                    diagonalChance = 0.375;
                }
                CreateWater(x2, y2, Biome.Ocean, terrain, beachTerrain, adjacentChance, diagonalChance);

                //Search outwards
                ocean.Push(new Point(x + 1, y));
                ocean.Push(new Point(x - 1, y));
                ocean.Push(new Point(x, y + 1));
                ocean.Push(new Point(x, y - 1));
            }
        }

        /// <summary>
        /// Sets the centre's biome, then checks every cell of the 3x3 block, the centre included.
        /// Terrain found in transformableTerrain is replaced when the cached terrain noise there is
        /// at or below the chance for that position: 1.0 for the centre, adjacentChance
        /// orthogonally and diagonalChance on corners. With the dirt values, a stone neighbour at
        /// x+1 with noise 0.6 becomes dirt, while a stone corner with the same noise stays stone.
        /// </summary>
        private void CreateWater(int x, int y, Biome biome, BaseTerrain terrain, List<BaseTerrain> transformableTerrain, double adjacentChance, double diagonalChance)
        {
            chunks[x, y].Biome = biome;

            for (int yy = -1; yy < 2; ++yy)
            {
                for (int xx = -1; xx < 2; ++xx)
                {
                    int x2 = Calc.Wrap(x + xx, width);
                    int y2 = Calc.Wrap(y + yy, height);
                    Chunk chunk = chunks[x2, y2];
                    double c = xx == 0 && yy == 0 ? 1.0 : xx == 0 || yy == 0 ? adjacentChance : diagonalChance;

                    // Modify the terrain to look like beach terrain
                    if (transformableTerrain.Contains(chunk.Terrain) &&
                        CachedNoise.TerrainNoise[x2, y2] <= c)
                    {
                        chunk.Terrain = terrain;
                    }
                }
            }
        }

        /// <summary>
        /// Turns grass into stone in the eight cells around (x, y) when the cached terrain noise is
        /// at or below 0.85 for orthogonal neighbours or 0.66 for diagonals; the centre is skipped.
        /// </summary>
        private void MakeFrosty(int x, int y)
        {
            for (int yy = -1; yy < 2; ++yy)
            {
                for (int xx = -1; xx < 2; ++xx)
                {
                    if (xx == 0 && yy == 0)
                        continue;

                    int x2 = Calc.Wrap(x + xx, width);
                    int y2 = Calc.Wrap(y + yy, height);
                    Chunk chunk = chunks[x2, y2];

                    const double all = 1.0;
                    const double adj = 0.85;
                    const double diag = 0.66;

                    double c = xx == 0 && yy == 0 ? all : xx == 0 || yy == 0 ? adj : diag;

                    // Kill grassy terrain next to snow.
                    if (chunk.Terrain == BaseTerrain.Grass && CachedNoise.TerrainNoise[x2, y2] <= c)
                    {
                        chunk.Terrain = BaseTerrain.Stone;
                    }
                }
            }
        }

        /// <summary>
        /// Maps -1..1 onto 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
        /// </summary>
        private double Normalize(double val)
        {
            return (val / 2.0) + 0.5;
        }

        /// <summary>
        /// Dividing by chunkSize turns a finer position into chunk coordinates. The result is
        /// scaled with the minimum and range found by Generate and kept at least at WaterHeight, so
        /// it is meaningful only after a finished run.
        /// </summary>
        public double GetHeight(double x, double y, int chunkSize)
        {
            return GetHeight(x / chunkSize, y / chunkSize, perlin, billow, ridged, mountainModifier, false);
        }

        /// <summary>
        /// With isChunk true, as Generate calls it, the method sums the three terrain noises and
        /// returns the raw value, which Generate normalises afterwards. With false, it adds fine
        /// tileHeightNoise sampled at x/2, rescales with heightMin and heightRange, raises the
        /// value to at least waterHeight and clamps it to 0..1.
        /// </summary>
        private double GetHeight(double x, double y, PerlinNoise noise, PerlinNoise billow, PerlinNoise ridges, PerlinNoise modifier, bool isChunk)
        {
            double output;
            if (isChunk)
            {
                output = noise.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.6) + // Base terrain
                    billow.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.6) + // Gives valley regions
                    ridges.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.66); // Gives ridge regions
            }
            else
            {
                output = noise.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.6) + // Base terrain
                    billow.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.6) + // Gives valley regions
                    ridges.Turbulence(x / 64.0, y / 64.0, 0.5, 5, 2.0f, 0.66) + // Gives ridge regions
                    tileHeightNoise.Turbulence(x / 2.0, y / 2.0, 0.5, 9, 2.25f, 0.5) * 0.15; // Adds 1-3 minor variance in height within a chunk.
            }
            output = Normalize(output);

            // Push the edges of the world down towards 0. This gives a more natural, spread input ocean.
            output += (1.0 - Vector2.Distance(new Vector2(0.5, 0.5), new Vector2(x / width, y / height)) / 0.7071067811865476 - 0.5) / 2.0;

            if (!isChunk)
            {
                output = (output - heightMin) / heightRange;
                return Calc.Clamp(Math.Max(waterHeight, output), 0.0, 1.0);
            }
            else
                return output;
        }

        /// <summary>
        /// Lazily yields every element row by row, with x varying fastest; each query built on it
        /// walks the whole array again.
        /// </summary>
        private IEnumerable<double> Flatten(double[,] heights)
        {
            for (int y = 0; y <= heights.GetUpperBound(1); ++y)
            {
                for (int x = 0; x <= heights.GetUpperBound(0); ++x)
                    yield return heights[x, y];
            }
        }

        public bool Done
        {
            get { return done; }
        }

        public string Message
        {
            get { return message; }
        }

        public float Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// Filled by Generate; read it only once Done is true.
        /// </summary>
        public Chunk[,] Chunks
        {
            get { return chunks; }
        }

        public double ShallowWaterRange
        {
            get { return shallowWaterRange; }
        }

        public double WaterHeight
        {
            get { return waterHeight; }
        }

        public double HighTemperature
        {
            get { return highTemperature; }
        }

        public double LowTemperature
        {
            get { return lowTemperature; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public int Seed
        {
            get { return seed; }
        }

        private Thread thread;
        private Chunk[,] chunks;
        private World world;

        private int width;
        private int height;
        private double waterHeight;
        private double lowTemperature;
        private double highTemperature;
        private double shallowWaterRange;

        /// <summary>
        /// cancelled is set by Generate's catch blocks and read by Update, which derives done from
        /// it once the thread has stopped.
        /// </summary>
        private bool threadStarted;
        private bool done;
        private bool cancelled;

        /// <summary>
        /// Volatile because the worker writes these while the polling thread reads them through
        /// Message and Progress.
        /// </summary>
        private volatile string message;
        private volatile float progress = 0.0f;

        private int seed;
        /// <summary>
        /// Total river cells marked across all walks, compared against numRiversToSpawn.
        /// </summary>
        private int riverCount = 0;

        private PerlinNoise perlin;
        private PerlinNoise billow;
        private PerlinNoise ridged;
        private PerlinNoise mountainModifier;
        private PerlinNoise tileHeightNoise;

        /// <summary>
        /// Set in the normalisation pass and reused by the public GetHeight, so sampled heights are
        /// scaled the same way as the grid.
        /// </summary>
        private double heightMin;
        private double heightMax;
        private double heightRange;
    }
}
