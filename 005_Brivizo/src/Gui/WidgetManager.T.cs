using System;

namespace Brivizo.Gui
{
	/// <summary>
	/// The root of a GUI: it holds the top-level widgets and lays out and renders them with its
	/// context, drawing into one batch on the context's graphics device. As a game component it
	/// lays out in Update and renders in Render; as an IGui its Render does both.
	/// </summary>
	public class WidgetManager<TContext> : Widget, IWidgetManager, IGui, IGameComponent, IDisposable where TContext : IGuiContext
	{
		private readonly TContext context;
		private SpriteBatch spriteBatch;

		public WidgetManager(TContext context) : base(null)
		{
			this.context = context;
		}

		public TContext Context
		{
			get { return context; }
		}

		/// <summary>
		/// Made on the first render.
		/// </summary>
		public new SpriteBatch SpriteBatch
		{
			get { return spriteBatch; }
		}

		/// <summary>
		/// Adding also sets the widget's Manager; removing clears it.
		/// </summary>
		public void AddChild(IWidget widget)
		{
			Children.Add(widget);
			widget.Manager = this;
		}

		public void RemoveChild(IWidget widget)
		{
			Children.Remove(widget);
			widget.Manager = null;
		}

		public override void Render(IGuiContext context)
		{
			if (spriteBatch == null)
			{
				spriteBatch = new SpriteBatch(this.context.GraphicsDevice);
			}
			spriteBatch.Begin();
			base.Render(context);
			spriteBatch.End();
		}

		public void Render()
		{
			Layout(context);
			Render(context);
		}

		public void Update(TimeSpan gameTime, TimeSpan elapsed)
		{
			Layout(context);
		}

		public void Render(TimeSpan gameTime, TimeSpan elapsed)
		{
			Render(context);
		}

		public void Dispose()
		{
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
				spriteBatch = null;
			}
		}
	}
}
