using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brivizo.Gui;
using Brivizo.OpenGL.WebGL;
using Brivizo.Tests.Engine;
using Shards;
using Shards.Environment;
using Shards.Renderer;
using Xunit;

namespace Brivizo.Tests.ShardsGame
{
	/// <summary>
	/// The program as it starts: from its output folder, with its plug-ins, content and GUI.
	/// </summary>
	[Collection("Window")]
	public class ShardsProgramTests
	{
		static readonly string TestFolder = Path.GetDirectoryName(typeof(ShardsProgramTests).Assembly.Location);
		static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(TestFolder, "..", "..", "..", "011_Shards", "bin", Path.GetFileName(TestFolder)));

		/// <summary>
		/// Starts the program from its output folder, as the README says, waits until its world is
		/// generated, stops it and gives its log.
		/// </summary>
		static string RunProgram(string arguments)
		{
			var log = Path.Combine(ProgramFolder, "shards.log");
			if (System.IO.File.Exists(log))
				System.IO.File.Delete(log);
			var info = new ProcessStartInfo("mono", "ShardsOfImmortality.exe " + arguments)
			{
				WorkingDirectory = ProgramFolder,
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			using (var program = Process.Start(info))
			{
				var text = "";
				var timeout = DateTime.Now.AddMinutes(2);
				while (!program.HasExited && DateTime.Now < timeout && !text.Contains("100%: Done"))
				{
					Thread.Sleep(200);
					if (System.IO.File.Exists(log))
						using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
							text = reader.ReadToEnd();
				}
				if (!program.HasExited)
					program.Kill();
				program.WaitForExit();
				// The console shows what shards.log holds.
				Assert.Equal(System.IO.File.ReadAllText(log), program.StandardOutput.ReadToEnd());
				return text;
			}
		}

		[Fact]
		public void ProgramReadsItsOptionsAndGeneratesAWorld()
		{
			var log = RunProgram("-unsafe -chunksize 16");
			Assert.Contains("-unsafe: skipping assembly file loading security checks", log);
			Assert.Contains("-chunksize 16", log);
			Assert.Contains("100%: Done", log);

			// An invalid size is skipped with its value; the options after it still count.
			log = RunProgram("-chunksize big -debug");
			Assert.DoesNotContain("-chunksize", log);
			Assert.Contains("-debug: not catching exceptions", log);
			Assert.Contains("100%: Done", log);
		}

		/// <summary>
		/// The program's container, stopped once the world map has been drawn.
		/// </summary>
		class ShardsRun : Container
		{
			public Color MapPixel;
			public object Gui;
			int frames;

			/// <summary>
			/// The content root is relative to the program's folder, which under the test runner is
			/// not the application's.
			/// </summary>
			public override void Init()
			{
				base.Init();
				Content = new ContentManager(GraphicsDevice, Path.Combine(ProgramFolder, "Content"));
			}

			public override void Render(TimeSpan gameTime, TimeSpan elapsed)
			{
				base.Render(gameTime, elapsed);
				frames++;
				if (WorldPreview.Texture != null || frames > 3000)
				{
					var pixel = new byte[4];
					// The middle of the map, counted from the bottom of the window.
					GL.ReadPixels(16 + 256, Height - 1 - (40 + 256), 1, 1, GL.RGBA, GL.UNSIGNED_BYTE, pixel);
					MapPixel = new Color(pixel[0], pixel[1], pixel[2], pixel[3]);
					var loader = typeof(Container).GetField("guiLoader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
					Gui = loader.GetType().GetProperty("Observer").GetValue(loader);
					Close();
				}
			}
		}

		[Fact]
		public void ContainerRunsTheGuiCompiledFromItsFolder()
		{
			var folder = Environment.CurrentDirectory;
			var size = Chunk.Size;
			Environment.CurrentDirectory = ProgramFolder;
			try
			{
				var run = new ShardsRun();
				using (run)
					run.Run();
				Assert.IsAssignableFrom<IShardsGui>(run.Gui);
				Assert.Equal("ShardsGui", run.Gui.GetType().Name);
				Assert.NotNull(run.Renderer);
				Assert.True(run.WorldPreview.Progress.Done);
				// The GUI drew the world map: ocean, land or ice, not the empty view.
				Assert.NotEqual(Color.Black, run.MapPixel);
			}
			finally
			{
				Environment.CurrentDirectory = folder;
				Chunk.Size = size;
			}
		}

		/// <summary>
		/// Loads the renderer's content, then draws two tiles in one frame.
		/// </summary>
		class RenderTiles : GameContainer
		{
			readonly string contentRoot;
			readonly IWorldGenerator world;
			readonly int[] tiles;
			ContentManager content;
			WorldRenderer renderer;
			public byte[] Pixels;
			public Shards.Entities.Entity Warrior;

			public RenderTiles(string contentRoot, IWorldGenerator world, params int[] tiles) : base(64, 64)
			{
				this.contentRoot = contentRoot;
				this.world = world;
				this.tiles = tiles;
			}

			public override void LoadContent()
			{
				base.LoadContent();
				content = new ContentManager(GraphicsDevice, contentRoot);
				renderer = new WorldRenderer(world, content);
			}

			public override void Render(TimeSpan gameTime, TimeSpan elapsed)
			{
				// The textures load in the background; the renderer's manager is not the container's.
				content.FinalizeContent();
				if (!content.IsContentReady)
					return;
				var target = new RenderTarget(64, 32, false);
				var batch = new SpriteBatch(GraphicsDevice);
				using (GraphicsDevice.SetRenderTarget(target, true))
				{
					batch.Begin(BatchSortMode.None, TextureFilter.Nearest);
					for (int i = 0; i < tiles.Length; i += 2)
						renderer.DrawTile(batch, tiles[i], tiles[i + 1], new RectangleF(i * 16, 0, 32, 32), HdrColor.White);
					if (Warrior != null)
						renderer.DrawEntity(batch, Warrior, new RectangleF(16, 0, 32, 32), Color.White);
					batch.End();
					Pixels = OneFrame.ReadPixels(target);
				}
				Close();
			}
		}

		[Fact]
		public void RendererDrawsATileWithTheBordersOfItsNeighbours()
		{
			// The test art: full tiles red, the borders the terrains spill onto their neighbours green; the
			// warrior red on its left half, green on its right.
			var content = Path.Combine(Path.GetTempPath(), "shards-content-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(content);
			foreach (var file in Directory.GetFiles(Path.Combine(TestFolder, "Content")))
				System.IO.File.Copy(file, Path.Combine(content, Path.GetFileName(file)));
			System.IO.File.Copy(Path.Combine(TestFolder, "Data", "Shards", "terrain.png"), Path.Combine(content, "terrain.png"), true);
			System.IO.File.Copy(Path.Combine(TestFolder, "Data", "Shards", "entities.png"), Path.Combine(content, "entities.png"), true);

			var world = Generator.FromAssembly(typeof(Shards.Generator.World).Assembly.Location);
			var progress = world.BeginGenerate(64, 64);
			while (!progress.Done)
			{
				progress.Update();
				Thread.Sleep(5);
			}

			// An inner tile of one land terrain all round, and one with an edge neighbour of a terrain
			// drawn after its own, in the renderer's order.
			var drawn = new[] { BaseTerrain.Dirt, BaseTerrain.Sand, BaseTerrain.Grass, BaseTerrain.Snow };
			int[] plain = null, border = null;
			int size = Chunk.Size;
			foreach (var chunk in world.Chunks.Cast<Chunk>().Where(c => drawn.Contains(c.Terrain)).Take(400))
			{
				var work = world.GenerateChunk(chunk.X, chunk.Y);
				while (work.Resume()) { }
				for (int y = chunk.Y * size + 1; y < (chunk.Y + 1) * size - 1; y++)
					for (int x = chunk.X * size + 1; x < (chunk.X + 1) * size - 1; x++)
					{
						var centre = world[x, y].BaseType;
						if (!drawn.Contains(centre))
							continue;
						var around = new[] { world[x - 1, y - 1], world[x, y - 1], world[x + 1, y - 1], world[x - 1, y], world[x + 1, y], world[x - 1, y + 1], world[x, y + 1], world[x + 1, y + 1] };
						var edges = new[] { around[1], around[3], around[4], around[6] };
						if (around.All(t => t.BaseType == centre))
							plain = plain ?? new[] { x, y };
						// A terrain on all eight sides draws its full tile over the centre instead.
						else if (edges.Any(t => Array.IndexOf(drawn, t.BaseType) > Array.IndexOf(drawn, centre) && !around.All(a => a.BaseType == t.BaseType)))
							border = border ?? new[] { x, y };
					}
				if (plain != null && border != null)
					break;
			}
			Assert.NotNull(plain);
			Assert.NotNull(border);

			var run = new RenderTiles(content, world, plain[0], plain[1], border[0], border[1]);
			using (run)
				run.Run();
			Assert.Equal(Color.Red, OneFrame.Pixel(run.Pixels, 64, 16, 16));
			Assert.Equal(Color.Lime, OneFrame.Pixel(run.Pixels, 64, 48, 16));

			// A warrior on a tile whose variation draws it mirrored is turned left to right.
			var variation = new Variation(new RNG(2389457));
			var mirrored = Enumerable.Range(0, 150).First(i => variation[i, 0] > 127);
			run = new RenderTiles(content, world) { Warrior = new Shards.Entities.Entity((int)Shards.Entities.EntityType.Warrior, mirrored, 0) };
			using (run)
				run.Run();
			Directory.Delete(content, true);
			Assert.Equal(new[] { Color.Lime, Color.Red }, new[] { OneFrame.Pixel(run.Pixels, 64, 20, 8), OneFrame.Pixel(run.Pixels, 64, 44, 8) });
		}
	}
}
