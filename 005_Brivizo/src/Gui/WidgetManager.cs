/*
 * The root widget, which holds the top-level widgets and the registry that creates widgets by type
 * name. Its constructor sets up the sprite batch that widgets draw with. Layout and Render each
 * run the base step first and then pass the same context to every child.
 */
using System;
using System.Runtime.CompilerServices;
using Luna;

namespace Brivizo.Gui
{
	[LuaClass(true)]
	[DefaultMemberReflectability(MemberReflectability.Internal)]
	public class WidgetManager : Widget, IWidgetManager
	{
		private WidgetRegistry registry;
		private ChildCollection children;
		private GameContainer game;
		/// <summary>
		/// Each thread has its own value; the constructor sets it only for the constructing thread,
		/// and a later manager built on that same thread replaces it.
		/// </summary>
		[ThreadStatic]
		private static SpriteBatch spriteBatch;
		public static SpriteBatch SpriteBatch
		{
			get
			{
				return spriteBatch;
			}

			set
			{
				spriteBatch = value;
			}
		}

		public WidgetManager(GameContainer game, Scripting.LunaEngine luna) : base(null)
		{
			this.game = game;
			spriteBatch = new SpriteBatch(game.GraphicsDevice);
			this.registry = new WidgetRegistry(luna);

			this.children = new ChildCollection();
		}

		public IWidget NewWidget(string type, IWidget parent = null)
		{
			return registry.NewWidget(type, parent);
		}

		[LuaExport("add")]
		public void AddChild(IWidget widget)
		{
			// Adding a widget points its Manager at this manager, and removing it clears Manager
			// again.
			this.children.Add(widget);
			widget.Manager = this;
		}

		[LuaExport("remove")]
		public void RemoveChild(IWidget widget)
		{
			this.children.Remove(widget);
			widget.Manager = null;
		}

		public override void Layout(object context)
		{
			base.Layout(context);
			foreach (var c in this.children)
			{
				c.Layout(context);
			}
		}

		public override void Render(object context)
		{
			base.Render(context);
			foreach (var c in this.children)
			{
				c.Render(context);
			}
		}

		public WidgetRegistry Registry
		{
			get
			{
				return registry;
			}
		}

		public ChildCollection Children
		{
			get
			{
				return children;
			}
		}
	}
}
