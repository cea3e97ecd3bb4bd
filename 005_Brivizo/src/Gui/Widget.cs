using System;
using System.Collections.Generic;
using Brivizo.Gui.FlowLang;

namespace Brivizo.Gui
{
	/// <summary>
	/// The base of every widget. Layout runs LayoutSelf, then the layout callbacks that set the
	/// widget's properties, then the children's Layout, then PostLayout. Render runs RenderSelf and
	/// the render callbacks, then each visible child's ConfirmZone, BeginRender, Render and
	/// PostRender; a hidden widget hides its children. Positions are relative to the parent.
	/// </summary>
	public class Widget : IWidget, ICodeGeneratedWidget
	{
		private readonly IWidget parent;
		private IWidgetManager manager;
		private readonly ChildCollection children = new ChildCollection();
		private readonly List<DelegateWrapper<Action<IGuiContext>>> layoutCallbacks = new List<DelegateWrapper<Action<IGuiContext>>>();
		private readonly List<DelegateWrapper<Action<IGuiContext>>> renderCallbacks = new List<DelegateWrapper<Action<IGuiContext>>>();
		private bool renderedByParent;
		private IGuiContext layoutContext;

		/// <summary>
		/// parent is null for a widget at the top of a tree.
		/// </summary>
		public Widget(IWidget parent)
		{
			this.parent = parent;
			this.Visible = true;
			this.HasID = true;
			this.Color = Color.White;
			this.Zone = new InputZone(this);
		}

		/// <summary>
		/// Makes a widget of the named class with the given parent: the class is looked up in the
		/// assembly of the running flows first, then in every loaded assembly.
		/// </summary>
		public static IWidget Create(string typeName, IWidget parent)
		{
			Type type = FlowState.Assembly != null ? FlowState.Assembly.GetType(typeName) : null;
			if (type == null)
			{
				foreach (var assembly in Platform.GetAssemblies())
				{
					type = assembly.GetType(typeName);
					if (type != null)
					{
						break;
					}
				}
			}
			if (type == null)
			{
				throw new TypeReflectionException("Couldn't create widget: type " + typeName + " not found");
			}
			return (IWidget)Activator.CreateInstance(type, new object[] { parent });
		}

		public IWidget Parent
		{
			get { return parent; }
		}

		public IWidgetManager Manager
		{
			get { return manager ?? (parent != null ? parent.Manager : null); }
			set { manager = value; }
		}

		public ChildCollection Children
		{
			get { return children; }
		}

		public void AddChild(string name, IWidget child)
		{
			children.Add(name, child);
		}

		public void AddLayoutCallback(DelegateWrapper<Action<IGuiContext>> callback)
		{
			layoutCallbacks.Add(callback);
		}

		public void AddRenderCallback(DelegateWrapper<Action<IGuiContext>> callback)
		{
			renderCallbacks.Add(callback);
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }

		public double Right
		{
			get { return X + Width; }
		}

		public double Bottom
		{
			get { return Y + Height; }
		}

		public Vector2 ScreenPos
		{
			get
			{
				return parent != null ? new Vector2(parent.ScreenPos.X + X, parent.ScreenPos.Y + Y) : new Vector2(X, Y);
			}
		}

		/// <summary>
		/// The widget's area on screen.
		/// </summary>
		public RectangleF DrawBounds
		{
			get
			{
				var pos = ScreenPos;
				return new RectangleF(pos.X, pos.Y, Width, Height);
			}
		}

		public bool Visible { get; set; }

		/// <summary>
		/// Whether the widget takes input in an area of its own; one without takes none and leaves
		/// it to the widgets under it.
		/// </summary>
		public bool HasID { get; set; }

		/// <summary>
		/// Multiplies the colours the widget draws with.
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Where the widget took input in the frame last rendered; ConfirmZone sets it.
		/// </summary>
		public InputZone Zone { get; private set; }

		public bool CanFocus { get; set; }
		public bool CanCaptureKeys { get; set; }
		public bool HasFocus { get; private set; }

		public FlowState State { get; set; }

		[EmptyMethod]
		public virtual void StateViewChange(FlowEvent e)
		{
		}

		[EmptyMethod]
		public virtual void StateViewEnter(FlowEvent e)
		{
		}

		/// <summary>
		/// The batch of the widget's manager, begun while the tree renders; null outside a tree
		/// with a manager.
		/// </summary>
		protected SpriteBatch SpriteBatch
		{
			get
			{
				var m = Manager;
				return m != null ? m.SpriteBatch : null;
			}
		}

		/// <summary>
		/// The game's content manager: that of the context the widget was last laid out with, or
		/// else of the nearest widget above it (or its manager) that was; null before any layout.
		/// </summary>
		protected ContentManager Content
		{
			get
			{
				if (layoutContext != null)
				{
					return layoutContext.Content;
				}
				var above = parent as Widget ?? Manager as Widget;
				return above != null ? above.Content : null;
			}
		}

		public virtual void Layout(IGuiContext context)
		{
			layoutContext = context;
			LayoutSelf(context);
			foreach (var callback in layoutCallbacks)
			{
				callback.Delegate(context);
			}
			foreach (var child in children)
			{
				child.Layout(context);
			}
			PostLayout(context);
		}

		/// <summary>
		/// Lays out what the widget itself shows, before its properties are set for this layout.
		/// </summary>
		[EmptyMethod]
		public virtual void LayoutSelf(IGuiContext context)
		{
		}

		/// <summary>
		/// Runs after the widget's properties are set and its children laid out.
		/// </summary>
		[EmptyMethod]
		public virtual void PostLayout(IGuiContext context)
		{
		}

		/// <summary>
		/// A child drawn in its parent's Render is not drawn again in that frame when a class
		/// generated by an older template renders it itself after calling the base Render.
		/// </summary>
		public virtual void Render(IGuiContext context)
		{
			if (renderedByParent || !IsShown(this))
			{
				return;
			}
			RenderSelf(context);
			foreach (var callback in renderCallbacks)
			{
				callback.Delegate(context);
			}
			foreach (var child in children)
			{
				var widget = child as Widget;
				if (widget != null)
				{
					widget.renderedByParent = false;
				}
				child.ConfirmZone(context);
				child.BeginRender(context);
				child.Render(context);
				child.PostRender(context);
				if (widget != null)
				{
					widget.renderedByParent = true;
				}
			}
		}

		private static bool IsShown(IWidget widget)
		{
			for (; widget != null; widget = widget.Parent)
			{
				if (!widget.Visible)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Draws what the widget itself shows, under its children.
		/// </summary>
		[EmptyMethod]
		public virtual void RenderSelf(IGuiContext context)
		{
		}

		/// <summary>
		/// Sets the input zone to the area the widget is drawn in this frame, or to none when it
		/// has no ID or is hidden.
		/// </summary>
		public virtual void ConfirmZone(IGuiContext context)
		{
			Zone.Area = HasID && IsShown(this) ? DrawBounds : RectangleF.Empty;
		}

		[EmptyMethod]
		public virtual void BeginRender(IGuiContext context)
		{
		}

		[EmptyMethod]
		public virtual void PostRender(IGuiContext context)
		{
		}

		/// <summary>
		/// Whether a focused widget keeps the key; the handler decides unless a widget overrides.
		/// </summary>
		protected virtual bool CaptureKey(KeyCaptureEvent e, CaptureKeyHandler handler)
		{
			return handler != null && handler(this, e);
		}

		protected virtual void KeyDown(GuiEvent e, KeyEventHandler handler)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The text to copy, or null for none.
		/// </summary>
		protected virtual string Copy(bool cut, CopyHandler handler)
		{
			return handler != null ? handler(this, cut) : null;
		}

		protected virtual void MouseDown(GuiEvent e, MouseButtonHandler handler)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void MouseHoldDown(GuiEvent e, MouseButtonHandler handler)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void MouseUp(GuiEvent e, MouseButtonHandler handler)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void Focus(bool value, FocusChangeHandler handler)
		{
			HasFocus = value;
			if (handler != null)
			{
				handler(this, value);
			}
		}
	}
}
