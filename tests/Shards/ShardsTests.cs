/*
 * Checks the Shards world generator, the plug-in loader that finds it in an assembly, and the blob
 * tilesets that pick an image region from a tile's neighbours. Generate loads the generator from
 * the game assembly, starts generation and polls progress until it is done or a minute passes.
 * Finish resumes a per-chunk job until it ends. The chunk tests first generate a whole 128 by 128
 * world and then fill in the tiles of single chunks on demand. The three ITwicePlugin types give
 * the loader two implementations of one interface in this test assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Blobator.Tileset;
using Shards;
using Shards.Entities;
using Shards.Environment;
using Shards.Generator;
using Xunit;

namespace Brivizo.Tests.ShardsGame
{
	public interface ITwicePlugin { }
	public class FirstPlugin : ITwicePlugin { }
	public class SecondPlugin : ITwicePlugin { }

	public class ShardsTests
	{
		static IWorldGenerator Generate(int size)
		{
			var world = Generator.FromAssembly(typeof(World).Assembly.Location);
			// The second start stops the first run.
			world.BeginGenerate(size, size);
			var progress = world.BeginGenerate(size, size);
			// Progress is advanced by calling Update every 5 ms; after a minute the loop gives up
			// and the assert fails with the generator's last message.
			var timeout = DateTime.Now.AddMinutes(1);
			while (!progress.Done && DateTime.Now < timeout)
			{
				progress.Update();
				Thread.Sleep(5);
			}
			Assert.True(progress.Done, progress.Message);
			return world;
		}

		static void Finish(Resumable work)
		{
			// Resume returns true while work remains, so this empty loop runs the job to its end
			// on this thread.
			while (work.Resume()) { }
		}

		[Fact]
		public void GeneratesAWorldOfLandWaterAndBiomes()
		{
			var world = Generate(128);
			var chunks = world.Chunks.Cast<Chunk>().ToList();
			// There is one chunk per cell, so a 128 by 128 world gives 16384.
			Assert.Equal(128 * 128, chunks.Count);
			Assert.Contains(chunks, c => c.Biome == Biome.Ocean);
			Assert.Contains(chunks, c => c.FreshWater);
			Assert.Contains(chunks, c => c.Biome == Biome.Forest);
			Assert.Contains(chunks, c => c.Biome == Biome.Plains);
			Assert.Contains(chunks, c => c.Height > world.WaterHeight && c.Terrain == BaseTerrain.Grass);
			// Every ocean or fresh-water chunk must be overlaid with water.
			Assert.All(chunks.Where(c => c.Biome == Biome.Ocean || c.FreshWater), c => Assert.Equal(OverlaidTerrain.Water, c.Overlay));
			Assert.True(world.LowTemperature < world.HighTemperature);
		}

		[Fact]
		public void FailedGenerationIsNeverDone()
		{
			// One chunk is too few to take a water height from.
			var world = new World();
			var progress = world.BeginGenerate(1, 1);
			// Fifty updates 10 ms apart give the failing run time to end; it must neither report
			// done nor leave chunks behind.
			for (int i = 0; i < 50; i++)
			{
				progress.Update();
				Thread.Sleep(10);
			}
			Assert.False(progress.Done);
			Assert.Null(world.Chunks);
		}

		[Fact]
		public void ChunkDetailBlendsIntoItsNeighboursAndGrowsTreesOnGrass()
		{
			var world = Generate(128);
			var chunks = world.Chunks.Cast<Chunk>().ToList();
			int size = Chunk.Size;
			// A land chunk whose terrain differs from its diagonal neighbour, so blending has
			// something to show; its first tile must still be empty before GenerateChunk runs.
			var chunk = chunks.First(c => c.Height > world.WaterHeight && c.Terrain != world.GetChunk(c.X + 1, c.Y + 1).Terrain);
			Assert.Equal(default(Tile), world[chunk.X * size, chunk.Y * size]);

			var work = world.GenerateChunk(chunk.X, chunk.Y);
			// Asking again for the same chunk before the job ends returns the same job, not a
			// second one.
			Assert.Same(work, world.GenerateChunk(chunk.X, chunk.Y));
			Finish(work);
			Assert.True(work.Done);
			// Blending may draw only on the chunk itself and on its neighbours to the right, below
			// and below-right.
			var allowed = new[] { chunk, world.GetChunk(chunk.X + 1, chunk.Y), world.GetChunk(chunk.X, chunk.Y + 1), world.GetChunk(chunk.X + 1, chunk.Y + 1) }
				.Select(c => c.Terrain).ToList();
			// Tile i sits at x offset i % size and y offset i / size, so the last tile, i = size *
			// size - 1, lies on row size - 1.
			var tiles = Enumerable.Range(0, size * size).Select(i => world[chunk.X * size + i % size, chunk.Y * size + i / size]).ToList();
			Assert.Equal(chunk.Terrain, tiles[0].BaseType);
			Assert.Contains(tiles, t => t.BaseType != chunk.Terrain);
			Assert.All(tiles, t => Assert.Contains(t.BaseType, allowed));
			// Detail heights must stay between the water height and 1.
			Assert.All(tiles, t => Assert.InRange(t.Height, world.WaterHeight, 1.0));
			Assert.Equal(chunk.Y * size + size - 1, tiles.Last().Y);

			var forests = chunks.Where(c => c.Biome == Biome.Forest).ToList();
			// Every forest chunk is filled in so that its entities can be checked.
			foreach (var c in forests)
				Finish(world.GenerateChunk(c.X, c.Y));
			var trees = forests.SelectMany(c => c.Entities.Select(e => new { Chunk = c, Entity = e })).ToList();
			Assert.NotEmpty(trees);
			Assert.All(trees, t =>
			{
				Assert.Equal((int)EntityType.Tree, t.Entity.Type);
				// An entity's X and Y index the chunk's own tile arrays, and every tree must stand
				// on grass with no overlay.
				Assert.Equal(BaseTerrain.Grass, t.Chunk.BaseTiles[t.Entity.X, t.Entity.Y]);
				Assert.Equal(OverlaidTerrain.None, t.Chunk.OverlaidTiles[t.Entity.X, t.Entity.Y]);
			});
		}

		[Fact]
		public void PluginFileNeedsExactlyOneImplementation()
		{
			// The RNG assembly has no IWorldGenerator, this test assembly has two ITwicePlugin
			// classes, and with the extra argument 1 World cannot be created. Each case must give
			// its own message.
			var e = Assert.Throws<Exception>(() => AssemblyLoader.FromAssembly<IWorldGenerator>(typeof(RNG).Assembly.Location));
			Assert.StartsWith("No IWorldGenerator class found", e.Message);
			e = Assert.Throws<Exception>(() => AssemblyLoader.FromAssembly<ITwicePlugin>(typeof(ShardsTests).Assembly.Location));
			Assert.StartsWith("Multiple ITwicePlugin classes", e.Message);
			e = Assert.Throws<Exception>(() => AssemblyLoader.FromAssembly<IWorldGenerator>(typeof(World).Assembly.Location, 1));
			Assert.StartsWith("Could not instantiate IWorldGenerator instance from class World", e.Message);
		}

		/// <summary>
		/// Keeps the image as its path and each region as a rectangle, so tile lookups can be
		/// compared without loading any pictures.
		/// </summary>
		class RegionTileset : BlobTileset<string, Rectangle>
		{
			public RegionTileset(string path)
			{
				var json = FromFile(path);
				ImageFromJson(json);
				BitsFromJson(json);
				TilesFromJson(json);
			}

			protected override string LoadImage(string path) { return path; }
			protected override Rectangle LoadRegion(string image, int x, int y, int width, int height) { return new Rectangle(x, y, width, height); }
		}

		[Fact]
		public void TilesetsGiveOneRegionPerNeighbourShape()
		{
			foreach (var name in new[] { "dirt", "grass", "sand", "snow", "hills", "mountain", "water" })
			{
				var tileset = new RegionTileset(Path.Combine("Content", name + ".json"));
				// The eight flags describe the neighbours; with only the second flag set, every
				// terrain set must give the region at (32, 0).
				Assert.Equal(new Rectangle(32, 0, 32, 32), tileset.GetTile(false, true, false, false, false, false, false, false));
				// A corner counts only beside both of its edges.
				Assert.Equal(new Rectangle(32, 0, 32, 32), tileset.GetTile(true, true, false, false, false, false, false, false));
				// The second, third and fourth flags together give (128, 0). A lone first flag, a
				// corner, counts as no neighbours, and the sets have no region for that shape or
				// for the full mask 255, so both give default.
				Assert.Equal(new Rectangle(128, 0, 32, 32), tileset.GetTile(false, true, true, true, false, false, false, false));
				Assert.Equal(default(Rectangle), tileset.GetTile(true, false, false, false, false, false, false, false));
				Assert.Equal(default(Rectangle), tileset.GetTile(255));
			}

			var file = Path.GetTempFileName();
			try
			{
				// With top as bit 1 and the single tile listed at index 1, the second flag alone
				// maps to this tile's source (4, 5, 6, 7).
				System.IO.File.WriteAllText(file, "{ \"image\": \"a.png\", \"bits\": { \"top\": 1, \"topLeft\": 2 }, \"tiles\": [ { \"source\": { \"x\": 4, \"y\": 5, \"width\": 6, \"height\": 7 }, \"indices\": [1] } ] }");
				Assert.Equal(new Rectangle(4, 5, 6, 7), new RegionTileset(file).GetTile(false, true, false, false, false, false, false, false));
				// Each bad file breaks one rule: a root that is not an object, no tiles, an image
				// that is not a string, a source without height, and an index of 256, which eight
				// neighbour bits cannot reach.
				foreach (var bad in new[] { "[1]", "{ \"image\": \"a.png\" }", "{ \"image\": 1, \"tiles\": [] }",
					"{ \"image\": \"a.png\", \"tiles\": [ { \"source\": { \"x\": 0, \"y\": 0, \"width\": 32 }, \"indices\": [1] } ] }",
					"{ \"image\": \"a.png\", \"tiles\": [ { \"source\": { \"x\": 0, \"y\": 0, \"width\": 32, \"height\": 32 }, \"indices\": [256] } ] }" })
				{
					System.IO.File.WriteAllText(file, bad);
					Assert.Throws<TilesetJsonException>(() => new RegionTileset(file));
				}
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}
	}
}
