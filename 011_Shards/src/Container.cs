/*
 * Game container that loads the world generator and renderer from plugin assemblies, starts a
 * world preview and then loads the GUI, which reaches the game through IShardsGame. Each frame it
 * advances the preview, reloads the GUI and updates the GUI observer. Rendering clears the screen,
 * draws the GUI and then the base container.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Gui;
using Shards.Display;
using Shards.Environment;

namespace Shards
{
	public class Container : GameContainer, IShardsGame, IGuiContext
	{
		public Container()
			: base(1280, 720)
		{
		}

		public override void LoadContent()
		{
			base.LoadContent();

			batch = new SpriteBatch(GraphicsDevice);

			// The generator is loaded first because the renderer's constructor receives it.
			world = Generator.FromAssembly("Generators" + Brivizo.Platform.PathSeparator + "Shards.Generator.dll");
			renderer = Shards.Display.Renderer.FromAssembly("Renderers" + Brivizo.Platform.PathSeparator + "Shards.Renderer.dll", world, Content);

			GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice, 2048, 2048);

			spriteFont = Content.LoadFont("VeraBd.ttf");

			Generate();

			// Loaded after Generate, so WorldPreview and Renderer are already non-null by then.
			guiLoader = new GuiLoader<IShardsGui>(this, "Gui", "Gui");
			guiLoader.Assemblies = new List<string>
			{
				"BrivizoDotNet.dll",
				"BrivizoCommon.dll",
				"ShardsOfImmortality.exe",
				"System.Drawing.dll",
				"System.Core.dll",
				"System.dll",
			};
			guiLoader.Namespaces = new List<string>
			{
				"Shards",
				"Brivizo",
				"Brivizo.Gui"
			};
			guiLoader.LoadGui();
		}

		public override void BindKeys()
		{
			base.BindKeys();
		}

		public void Generate()
		{
			// Any earlier preview is disposed before its replacement starts a new generation run.
			if (WorldPreview != null)
			{
				WorldPreview.Dispose();
			}

			WorldPreview = new WorldPreview(world);
		}

		public override void Update(TimeSpan gameTime, TimeSpan elapsed)
		{
			base.Update(gameTime, elapsed);

			if (WorldPreview != null)
			{
				WorldPreview.Update(gameTime, elapsed);
			}

			// Reload runs on every frame, and the observer is updated only when one exists.
			guiLoader.Reload();

			if (guiLoader.Observer != null)
			{
				((IGameComponent)guiLoader.Observer).Update(gameTime, elapsed);
			}
		}

		public override void Render(TimeSpan gameTime, TimeSpan elapsed)
		{
			GraphicsDevice.Clear();

			if (guiLoader.Observer != null)
			{
				((IGameComponent)guiLoader.Observer).Render(gameTime, elapsed);
			}

			base.Render(gameTime, elapsed);
		}

		public override void Exit()
		{
			batch.Dispose();
			guiLoader.Dispose();

			if (WorldPreview != null)
			{
				WorldPreview.Dispose();
			}

			base.Exit();
		}

		public WorldPreview WorldPreview { get; set; }
		public IRenderer Renderer { get { return renderer; } }

		private SpriteFont spriteFont;
		private IWorldGenerator world;
		private IRenderer renderer;
		private GuiLoader<IShardsGui> guiLoader;
		private SpriteBatch batch;
	}
}
