using System;
using System.IO;
using System.Reflection;
using Brivizo;
using Brivizo.Gui;
using LoreFinderInterface;

namespace LoreFinder.Gui
{
	/// <summary>
	/// Hosts the HUD plug-in, LoreFinderGui.dll beside the program: the GUI that the Main of its
	/// [GuiEntryPoint] class builds for the game's context. Update handles the game's input, so a
	/// key held down moves the player again after the scene's stop of each frame.
	/// </summary>
	public class GuiInterface : IDisposable
	{
		public const string PlugIn = "LoreFinderGui.dll";

		private GameContext context;
		private IGui gui;
		private SpriteBatch batch;

		public GuiInterface(GameContext context)
		{
			this.context = context;
			gui = GuiLoader<IGui>.CreateGui(Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(GuiInterface).Assembly.Location), PlugIn)), context);
			batch = new SpriteBatch(context.GraphicsDevice);
		}

		public IGui Gui
		{
			get { return gui; }
		}

		public void Update()
		{
			context.Input.ProcessInput(Time.Game);

			var component = gui as IGameComponent;
			if (component != null)
				component.Update(Time.Game, Time.GameElapsed);
		}

		/// <summary>
		/// Draws the frame so far over the whole target, then the HUD over it.
		/// </summary>
		public void Render(Texture source)
		{
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear);
			batch.Draw(source, new Rectangle(0, 0, context.GraphicsDevice.Viewport.Width, context.GraphicsDevice.Viewport.Height));
			batch.End();

			gui.Render();
		}

		public void Dispose()
		{
			var disposable = gui as IDisposable;
			if (disposable != null)
				disposable.Dispose();
			batch.Dispose();
		}
	}
}
