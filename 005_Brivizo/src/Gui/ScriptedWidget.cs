using System;
using System.Runtime.CompilerServices;
using Luna;

namespace Brivizo.Gui
{
	/**
	 * A widget which has its behaviour defned in a vm script file.
	 * 
	 * The script file implements the widget functions using syntax as follows:
	 * <code>
	 * function load(isReload, widget) end
	 * function unload(isReload, widget) end
	 * function layout(context) end
	 * function render(context) end
	 * </code>
	 */
	[DefaultMemberReflectability(MemberReflectability.Visible)]
	[LuaClass(true)]
	public class ScriptedWidget : Luna.LunaScript, IWidget
	{
		private double x, y, width, height, screenx, screeny;
		private IWidget parent;
		private bool alwaysOnTop;
		private IWidgetManager manager;
		
		public ScriptedWidget (Luna.LunaVM luna, String file, IWidget parent) : base (luna, file, null)
		{
			// The parent is set only here. Parent has no setter, so the script can read it but not
			// change it.
			this.parent = parent;
		}
		
		public override void Load (bool isReload)
		{
			// The script's load function is only called while IsLoaded is true; otherwise Load
			// does nothing.
			if (!IsLoaded) {
				return;
			}
			Call("load", true, isReload, this);
		}

		public override void Unload (bool isReload)
		{
			Call ("unload", false, isReload, this);
		}
		
		[LuaExport("layout")]
		public virtual void Layout(object context)
		{
			Call ("layout", false, context);
		}

		[LuaExport("render")]
		public virtual void Render (object context)
		{
			Call ("render", false, context);
		}

		[LuaExport("setPosition")]
		public virtual void SetPosition (
			double x, double y, double width, double height,
			double screenx, double screeny
		)
		{
			// All six values are replaced together without checks, so zero or negative sizes are
			// stored as given.
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.screenx = screenx;
			this.screeny = screeny;
		}

		[LuaExport("x")]
		public double X { get { return x; } set { x = value; } }
		[LuaExport("y")]
		public double Y { get { return y; } set { y = value; } }
		
		[LuaExport("width")]
		public double Width { get { return width; } set { width = value; } }
		
		[LuaExport("height")]
		public double Height { get { return height; } set { height = value; } }
		
		[LuaExport("screenx")]
		public double ScreenX { get { return screenx; } set { screenx = value; } }
		
		[LuaExport("screeny")]
		public double ScreenY { get { return screeny; } set { screeny = value; } }
		
		[LuaExport("parent")]
		public IWidget Parent { get { return parent; }}
		
		// The widget always is on top layer if true.
		public bool AlwaysOnTop {
			get {
				return alwaysOnTop;
			}
			set {
				alwaysOnTop = value;
			}
		}
      
      	// Returns the owner of the widget if any.
		public IWidgetManager Manager {
			get {
				return manager;
			}
			set {
				manager = value;
			}
		}
		
		[LuaExport ("right")]
       	public double Right {
          get { return x + width; }
          // Setting Right moves the widget and keeps its width: with width 50, setting Right to
          // 200 puts x at 150.
          set { x = value - Width; }
       	}
       
		[LuaExport ("bottom")]
       	public double Bottom {
          get { return y + height; }
          // Likewise, setting Bottom keeps the height and moves y: with height 30, setting Bottom
          // to 100 gives y = 70.
          set { y = value - height; }
       	}
	}
}
