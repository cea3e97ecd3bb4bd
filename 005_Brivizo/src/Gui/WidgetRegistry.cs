/*
 * Creates widgets by type name and builds Lua layout scripts from layout tables. On first use it
 * scans the loaded assemblies for public types tagged with WidgetAttribute. A requested type with
 * a match is built from its .NET type, and any other type is loaded from a Lua file under the
 * engine's GUI path. For layout generation, AddWidget turns nested Lua tables into a UiWidget
 * tree, and the Gen methods write a script with load, layout and render entry points plus one
 * layout_ and one render_ function per widget. Attaching to the engine routes its widget events to
 * these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Brivizo.Gui.Generation;
using Luna;

namespace Brivizo.Gui
{
	public class WidgetRegistry
	{
		#region Variables
		private Scripting.LunaEngine luna;

		/// <summary>
		/// Shared by all registries, so the assembly scan runs at most once per process.
		/// </summary>
		private static bool namespacesReflected;

		private static Dictionary<string, Type> builtinTypes;
		#endregion

		#region Constructors
		public WidgetRegistry(Scripting.LunaEngine luna)
		{
			this.luna = luna;
			ReflectNamespaces();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Call DetachFromLuna before dropping the registry so the engine stops calling these
		/// handlers.
		/// </summary>
		public void AttachToLuna()
		{
			this.luna.OnGenerateWidget += GenerateWidget;
			this.luna.OnNewWidget += NewWidget;
		}

		public void DetachFromLuna()
		{
			this.luna.OnGenerateWidget -= GenerateWidget;
			this.luna.OnNewWidget -= NewWidget;
		}

		public void NewWidget(Scripting.LunaEngine luna, string type, IWidget parent, ref IWidget widget)
		{
			widget = NewWidget(type, parent);
		}

		/// <summary>
		/// A built-in type must have a constructor that takes the parent. Any other name becomes a
		/// scripted widget, so "Button" with GuiPath "gui/" loads "gui/Button.lua".
		/// </summary>
		public IWidget NewWidget(string type, IWidget parent)
		{
			Type t;
			if (builtinTypes.TryGetValue(type, out t))
				return Activator.CreateInstance(t, parent) as IWidget;

			var widget = new ScriptedWidget(this.luna, (this.luna.GuiPath ?? "") + type + ".lua", parent);
			return widget;
		}

		/// <summary>
		/// Only table entries of the layout become top-level widgets, and each is chained to the
		/// one before it as prev; other entries are ignored. A property with a parent or previous
		/// reference on a widget that lacks one throws UiLayoutException.
		/// </summary>
		public void GenerateWidget(Scripting.LunaEngine luna, LuaTable layout, string file, string ns, ref string script)
		{
			var widgets = new List<UiWidget>();
			UiWidget prev = null;
			foreach (var kvp in layout)
			{
				// Add widgets
				if (kvp.Value.Type == LuaInterop.LuaType.Table)
				{
					prev = AddWidget((LuaTable)kvp.Value.Value, widgets, null, prev);
				}
			}
			{
				var str = new StringBuilder();
				str.AppendLine("local script = namespace(\"" + ns + "\")");
				str.AppendLine("using(\"Brivizo.Gui\")");
				// The main layout and render functions are written before the per-widget functions
				// they call; each pair of loops writes every widget's layout_ functions first,
				// then its render_ functions.
				GenLoadFunction(str, widgets);
				GenMainLayoutFunction(str, widgets);
				GenMainRenderFunction(str, widgets);
				foreach (var widget in widgets)
				{
					GenLayoutFunction(str, widget);
				}
				foreach (var widget in widgets)
				{
					GenRenderFunction(str, widget);
				}
				str.AppendLine("return script");
				script = str.ToString();
			}
		}

		private void GenRenderFunction(StringBuilder str, UiWidget widget)
		{
			// Names are joined with underscores, so widget box inside panel gets render_panel_box.
			str.AppendLine("function script:render_" + widget.GetFullName("_") + "(this, context)");
			var self = "this";
			if (!widget.SkipRender)
			{
				str.AppendLine("\t" + self + ":render(context)");
			}
			str.AppendLine("end");

			foreach (var w in widget.Children)
			{
				GenRenderFunction(str, w);
			}
		}

		private void GenLayoutFunction(StringBuilder str, UiWidget widget)
		{
			// Emits, in order, the widget's own layout call, its property assignments, and the
			// screen-position update, so properties are set after the widget's layout call runs.
			str.AppendLine("function script:layout_" + widget.GetFullName("_") + "(this, context)");
			var self = "this";

			if (!widget.SkipLayout)
			{
				str.AppendLine("\t" + self + ":layout(context)");
			}

			foreach (var prop in widget.Properties)
			{
				GenProperty(str, widget, self, prop);
			}

			// setPosition is called only when the position, size or parent's screen position has
			// changed since the last layout. The screen position builds on the parent's _screenx and _screeny, so a
			// parent must be laid out before its children.
			str.AppendLine("\tif this._lastx ~= this._x or this._lasty ~= this._y or this._lastwidth ~= this._width or this._lastheight ~= this._height or this._screenx ~= this.parent._screenx + this._x or this._screeny ~= this.parent._screeny + this._y then");
			str.AppendLine("\t\tthis._screenx = this.parent._screenx + this._x");
			str.AppendLine("\t\tthis._screeny = this.parent._screeny + this._y");

			str.AppendLine("\t\tthis:setPosition(this._x, this._y, this._width, this._height, this._screenx, this._screeny)");
			str.AppendLine("\tend");
			// The last values are recorded on every call, so the next layout compares against the
			// current position and size.
			str.AppendLine("\tthis._lastx = this._x");
			str.AppendLine("\tthis._lasty = this._y");
			str.AppendLine("\tthis._lastwidth = this._width");
			str.AppendLine("\tthis._lastheight = this._height");
			str.AppendLine("end");

			foreach (var w in widget.Children)
			{
				GenLayoutFunction(str, w);
			}
		}

		private void GenProperty(StringBuilder str, UiWidget widget, string selfStr, UiProperty prop)
		{
			var funcPrefix = "";
			// Position and size write the underscored fields that the change check in the layout
			// function compares, so "width" becomes this._width.
			if (prop.Name == "x" || prop.Name == "y" || prop.Name == "width" || prop.Name == "height")
			{
				funcPrefix += "_";
			}
			// Parent only properties
			if (prop.Value.Type == UiTokenType.ParentWidth
				|| prop.Value.Type == UiTokenType.ParentHeight
				|| prop.Value.Type == UiTokenType.ParentX
				|| prop.Value.Type == UiTokenType.ParentY
				|| prop.Value.Type == UiTokenType.ParentRight
				|| prop.Value.Type == UiTokenType.ParentBottom)
			{
				// A top-level widget has no UiWidget parent, so parent references on it are
				// rejected at generation time.
				if (widget.Parent == null)
				{
					throw new UiLayoutException(widget, prop, "widget has no parent element");
				}
				str.AppendLine(string.Format("\t{0}.{3}{1} = {2}", selfStr, prop.Name, prop.Value, funcPrefix));
			}
			// Previous only properties
			else if (prop.Value.Type == UiTokenType.PrevWidth
				|| prop.Value.Type == UiTokenType.PrevHeight
				|| prop.Value.Type == UiTokenType.PrevX
				|| prop.Value.Type == UiTokenType.PrevY
				|| prop.Value.Type == UiTokenType.PrevRight
				|| prop.Value.Type == UiTokenType.PrevBottom)
			{
				// The first widget at each nesting level has no previous widget, so prev
				// references on it are rejected.
				if (widget.Prev == null)
				{
					throw new UiLayoutException(widget, prop, "widget has no previous element");
				}
				str.AppendLine(string.Format("\t{0}.{3}{1} = {2}", selfStr, prop.Name, prop.Value, funcPrefix));
			}
			else
			{
				str.AppendLine(string.Format("\t{0}.{3}{1} = {2}", selfStr, prop.Name, prop.Value, funcPrefix));
			}
		}

		private void GenMainRenderFunction(StringBuilder str, List<UiWidget> widgets)
		{
			str.AppendLine("function script:render(context)");
			foreach (var widget in widgets)
			{
				GenMainRenderWidget(str, widget);
			}
			str.AppendLine("end");
		}

		private void GenMainRenderWidget(StringBuilder str, UiWidget widget)
		{
			// Writes parents before their children, giving lines such as
			// self:render_panel_box(self.panel.box, context).
			str.AppendLine("\tself:render_" + widget.GetFullName("_") + "(self." + widget.GetFullName(".") + ", context)");

			foreach (var w in widget.Children)
			{
				GenMainRenderWidget(str, w);
			}
		}

		private void GenMainLayoutFunction(StringBuilder str, List<UiWidget> widgets)
		{
			str.AppendLine("function script:layout(context)");
			foreach (var widget in widgets)
			{
				GenMainLayoutWidget(str, widget);
			}
			str.AppendLine("end");
		}

		private void GenMainLayoutWidget(StringBuilder str, UiWidget widget)
		{
			// The same parent-first order is what the layout functions rely on, since a child's
			// screen position reads its parent's _screenx and _screeny.
			str.AppendLine("\tself:layout_" + widget.GetFullName("_") + "(self." + widget.GetFullName(".") + ", context)");

			foreach (var w in widget.Children)
			{
				GenMainLayoutWidget(str, w);
			}
		}

		private void GenLoadFunction(StringBuilder str, List<UiWidget> widgets)
		{
			str.AppendLine("function script:load(isReload, this)");
			// Widgets are stored on self, while this is the derived host whose zeroed fields give
			// top-level widgets a parent origin of 0,0.
			str.AppendLine("\tthis = derive(this)");
			str.AppendLine("\tthis._x = 0");
			str.AppendLine("\tthis._y = 0");
			str.AppendLine("\tthis._width = 0");
			str.AppendLine("\tthis._height = 0");
			str.AppendLine("\tthis._screenx = 0");
			str.AppendLine("\tthis._screeny = 0");

			foreach (var widget in widgets)
			{
				GenLoadWidget(str, widget);
			}

			str.AppendLine("end");
		}

		private void GenLoadWidget(StringBuilder str, UiWidget widget)
		{
			var name = widget.GetFullName(".");
			// Parents are written before children, so self.<parent>.userdata already exists when a
			// child is created under it.
			str.AppendLine("\tself." + name + " = derive(gui.new(\"" + widget.Type + "\", " + (widget.Parent == null ? "this.userdata" : "self." + widget.Parent.GetFullName(".") + ".userdata") + "))");
			str.AppendLine("\tself." + name + "._x = 0");
			str.AppendLine("\tself." + name + "._y = 0");
			str.AppendLine("\tself." + name + "._width = 0");
			str.AppendLine("\tself." + name + "._height = 0");
			str.AppendLine("\tself." + name + "._screenx = 0");
			str.AppendLine("\tself." + name + "._screeny = 0");
			if (widget.Parent != null)
			{
				// rawset stores parent directly on the derived table, and generated layout code
				// reads it as this.parent.
				str.AppendLine("\trawset(self." + name + ", \"parent\", self." + widget.Parent.GetFullName(".") + ")");
			}
			else
			{
				str.AppendLine("\trawset(self." + name + ", \"parent\", this)");
			}

			foreach (var w in widget.Children)
			{
				GenLoadWidget(str, w);
			}
		}

		/// <summary>
		/// Key "1" holds the widget type, key "name" sets the name, nested tables become children
		/// chained by their own prev, and every other key becomes a property. The widget is
		/// returned so the caller can pass it on as the next prev.
		/// </summary>
		private UiWidget AddWidget(LuaTable table, List<UiWidget> widgets, UiWidget parent, UiWidget prev)
		{
			UiWidget widget;
			{
				LuaValue v = table["1"];
				widget = new UiWidget(v.ToString(true), parent, prev);
				Type t;
				// If a built-in type's public Layout or Render carries EmptyMethodAttribute, the
				// generated call to it is skipped.
				if (builtinTypes.ContainsKey(widget.Type))
				{
					t = builtinTypes[widget.Type];
					var method = t.GetMethod("Layout", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
					var attr = method.GetCustomAttributes<EmptyMethodAttribute>(false).FirstOrDefault();
					if (attr != null) widget.SkipLayout = true;
					method = t.GetMethod("Render", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
					attr = method.GetCustomAttributes<EmptyMethodAttribute>(false).FirstOrDefault();
					if (attr != null) widget.SkipRender = true;
				}
			}

			UiWidget innerPrev = null;

			foreach (var kvp in table)
			{
				LuaValue k = kvp.Key;
				var key = k.ToString(true);
				// Add child widgets
				if (kvp.Value.Type == LuaInterop.LuaType.Table)
				{
					// innerPrev starts at null for each widget, so prev links only connect
					// siblings at the same level.
					innerPrev = AddWidget((LuaTable)kvp.Value.Value, widget.Children, widget, innerPrev);
				}
				else
				{
					// Add property
					if (key == "name")
					{
						widget.Name = kvp.Value.ToString(true);
					}
					else if (key != "1")
					{
						widget.Properties.Add(new UiProperty(key, kvp.Value.ToString(true)));
					}
				}
			}

			// The widget is added only after all its children are built, and the caller's list
			// receives just this widget, not its children.
			widgets.Add(widget);
			return widget;
		}
		#endregion

		#region Static Methods
		public static void ReflectNamespaces()
		{
			// Only assemblies loaded by the time of the first call are scanned.
			if (namespacesReflected)
				return;

			builtinTypes = new Dictionary<string, Type>();

			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var asm in assemblies)
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					// When some types fail to load, the ones that did load are still scanned.
					types = ex.Types.Where(x => x != null).ToArray();
				}
				foreach (var t in types)
				{
					if (t.IsPublic)
					{
						var attrs = t.GetCustomAttributes<WidgetAttribute>(false);
						foreach (var attr in attrs)
						{
							// A type with no name in its attribute is registered under its class
							// name, and a later type registered under the same name replaces the
							// earlier one.
							var name = attr.Name ?? t.Name;
							builtinTypes[name] = t;
						}
					}
				}
			}

			namespacesReflected = true;
		}
		#endregion

		#region Properties
		public static Dictionary<string, Type> BuiltinTypes
		{
			get { return builtinTypes; }
		}
		#endregion
	}
}
