/*
 * Tests that a folder of GUI sources, written to a temporary directory and compiled by GuiLoader
 * at run time, draws the right pixels, moves between flow views and survives reloads and errors.
 * The folder holds a .ui layout in JSON, a .flow script and C# code. Folder writes the three
 * sources, and Loader gives the compiler the assemblies and namespaces the generated classes need.
 * Each test calls LoadGui or Reload and then reads loader.Observer, which holds the GUI that is
 * running; a load that fails leaves the last good Observer in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brivizo.Gui;
using Brivizo.Gui.FlowLang;
using Brivizo.Tests.Engine;
using Xunit;

namespace Brivizo.Tests.Gui
{
	/// <summary>
	/// Marker type that the compiled Root class implements, so that Loader&lt;ITestGui&gt; has a
	/// type to look for in the generated assembly.
	/// </summary>
	public interface ITestGui
	{
	}

	/// <summary>
	/// Passed to every widget; the layout's "cs:context.Texture" expression reads Texture, and the
	/// flow's Count function increments Count.
	/// </summary>
	public class GuiTestContext : IGuiContext
	{
		public GraphicsDevice GraphicsDevice { get; set; }
		public ContentManager Content { get; set; }
		public SubTexture Texture;
		public int Count;
	}

	/// <summary>
	/// GUI folders compiled at run time; in the window collection, as flows and widgets are looked up
	/// in the assembly loaded last.
	/// </summary>
	[Collection("Window")]
	public class GuiTests
	{
		/// <summary>
		/// Red panel of half the screen width and full height. Its image at (4,4), 3 wide, shows
		/// context.Texture unscaled and clipped; the blue bar starts one pixel right of the image,
		/// is 2 wide and a quarter of the parent high. Tests edit "sw:0.5" and "clipContents" with
		/// Replace, so these substrings must stay as they are.
		/// </summary>
		const string Panel = @"{""class"": ""Panel"", ""base"": ""RectWidget"", ""properties"": {""width"": ""sw:0.5"", ""height"": ""sh:1"", ""colors"": ""color:#ff0000"", ""children"": [
	{""type"": ""Image"", ""name"": ""picture"", ""x"": 4, ""y"": 4, ""width"": 3, ""texture"": ""cs:context.Texture"", ""fit"": ""cs:ImageFit.none"", ""clipContents"": true},
	{""type"": ""RectWidget"", ""x"": ""cs:$prev.Right + 1"", ""y"": 4, ""width"": 2, ""height"": ""ph:0.25"", ""colors"": ""color:#0000ff""}]}}";

		/// <summary>
		/// Main can open Options as a view with a title attribute, open it as a dialog, or run code
		/// against the context; Options can only go back to Main.
		/// </summary>
		const string Flow = "flow Menu\nnamespace TestGui\nMain : Panel {\n  actions: {\n    Open: view(Options, title = \"x\")\n    Ask: dialog(Options)\n    Count: func(context.Count++;)\n  }\n}\nOptions : Panel {\n  actions: {\n    Home: view(Main)\n  }\n}\n";

		// Old is written as the older generated classes are: it lays out and renders its child
		// itself after the base class did.
		const string Root = @"using Brivizo; using Brivizo.Gui; using Brivizo.Tests.Gui;
namespace TestGui {
	public class Root : WidgetManager<GuiTestContext>, ITestGui {
		public Root(GuiTestContext context) : base(context) { AddChild(new Panel(null)); AddChild(new Old(null)); }
	}
	public class Old : RectWidget {
		RectWidget fill;
		public Old(IWidget parent) : base(parent) { AddChild(""fill"", new RectWidget(this)); fill = (RectWidget)Children[""fill""]; }
		public override void Layout(IGuiContext context) {
			base.Layout(context); X = 20; Y = 20;
			fill.Layout(context); fill.Width = 4; fill.Height = 4; fill.Colors = new Color(0, 0, 128, 128); fill.PostLayout(context);
			base.PostLayout(context);
		}
		public override void Render(IGuiContext context) {
			ConfirmZone(context); BeginRender(context); base.Render(context);
			fill.ConfirmZone(context); fill.BeginRender(context); fill.Render(context); fill.PostRender(context);
			PostRender(context);
		}
	}
}";

		/// <summary>
		/// Its entry point returns an empty WidgetManager, so the flow test starts with no children
		/// until FlowState adds them.
		/// </summary>
		const string EntryPoint = "using Brivizo; using Brivizo.Gui; using Brivizo.Tests.Gui;\nnamespace TestGui {\n\t[GuiEntryPoint]\n\tpublic static class Gui {\n\t\tpublic static IGui Main(GuiTestContext context) { return new WidgetManager<GuiTestContext>(context); }\n\t}\n}\n";

		/// <summary>
		/// Each call makes a new, uniquely named folder, so tests never share sources.
		/// </summary>
		static string Folder(string panel, string code)
		{
			var dir = Path.Combine(Path.GetTempPath(), "gui-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), panel);
			System.IO.File.WriteAllText(Path.Combine(dir, "Menu.flow"), Flow);
			System.IO.File.WriteAllText(Path.Combine(dir, "Gui.cs"), code);
			return dir;
		}

		static GuiLoader<T> Loader<T>(GuiTestContext context, string dir) where T : class
		{
			var loader = new GuiLoader<T>(context, dir, "TestGui");
			// The generated code is compiled against the assemblies that hold Widget, Colors and
			// GuiTestContext, so it can use the GUI types and this test's context.
			loader.Assemblies = new[] { typeof(Widget), typeof(Colors), typeof(GuiTestContext) }.Select(t => t.Assembly.Location).ToList();
			loader.Namespaces = new List<string> { "Brivizo", "Brivizo.Gui", "Brivizo.GuiLibrary" };
			return loader;
		}

		static Widget PanelOf(ITestGui gui)
		{
			// Root's constructor adds Panel first and Old second, so the first child is the Panel.
			return (Widget)((WidgetManager<GuiTestContext>)gui).Children.First();
		}

		[Fact]
		public void AFolderCompiledAtRunTimeLaysOutAndRendersItsWidgets()
		{
			byte[] pixels = null;
			// Each texel of the 4x4 texture is coloured by its position: red is 40 times the
			// column, green is 40 times the row, blue is 200, alpha is 255. A pixel's colour
			// therefore tells which texel was drawn there.
			OneFrame.Run(device =>
			{
				var canvas = new Canvas(4, 4);
				var data = new CanvasPixelData(4, 4);
				for (int y = 0; y < 4; y++)
					for (int x = 0; x < 4; x++)
					{
						data[x, y, 0] = (byte)(40 * x);
						data[x, y, 1] = (byte)(40 * y);
						data[x, y, 2] = 200;
						data[x, y, 3] = 255;
					}
				canvas.SetPixelData(data);
				var context = new GuiTestContext { GraphicsDevice = device, Texture = new SubTexture(new Texture(canvas), new Rectangle(0, 0, 4, 4)) };

				using (var loader = Loader<ITestGui>(context, Folder(Panel, Root)))
				{
					loader.LoadGui();
					var target = new RenderTarget(32, 32, false);
					using (device.SetRenderTarget(target, true))
					{
						var gui = (IGameComponent)loader.Observer;
						// Update comes before Render so that widgets are laid out before they are
						// drawn.
						gui.Update(TimeSpan.Zero, TimeSpan.Zero);
						gui.Render(TimeSpan.Zero, TimeSpan.Zero);
						pixels = OneFrame.ReadPixels(target);
					}
				}
			});

			// The panel takes half the width and all the height; the picture shows three of the
			// texture's four columns, and the bar starts a pixel after it and is a quarter of the
			// panel high.
			Assert.Equal(Color.Red, OneFrame.Pixel(pixels, 32, 15, 31));
			// The panel is 32 * 0.5 = 16 pixels wide and covers columns 0 to 15, so column 16 is
			// left clear.
			Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(pixels, 32, 16, 0));
			// The image's top-left pixel is texel (0,0): red 0, green 0, blue 200.
			Assert.Equal(new Color(0, 0, 200, 255), OneFrame.Pixel(pixels, 32, 4, 4));
			// Pixel (6,7) is texel (2,3): red 80, green 120. The image is 3 wide, and since row 7
			// still shows a texel, the height is not cut to 3.
			Assert.Equal(new Color(80, 120, 200, 255), OneFrame.Pixel(pixels, 32, 6, 7));
			// The image covers columns 4 to 6, so its Right is 7; column 7 shows the panel's red
			// because the bar starts at 7 + 1.
			Assert.Equal(Color.Red, OneFrame.Pixel(pixels, 32, 7, 4));
			Assert.Equal(Color.Blue, OneFrame.Pixel(pixels, 32, 8, 4));
			// The bar is 32 * 0.25 = 8 rows high from y = 4, so it covers rows 4 to 11 and row 12
			// is red again.
			Assert.Equal(Color.Blue, OneFrame.Pixel(pixels, 32, 9, 11));
			Assert.Equal(Color.Red, OneFrame.Pixel(pixels, 32, 9, 12));
			// Old sits at (20,20); its half-transparent fill is laid out and drawn by Old's own
			// overrides after the base class's steps.
			Assert.Equal(new Color(0, 0, 128, 128), OneFrame.Pixel(pixels, 32, 23, 23));
		}

		[Fact]
		public void AFlowMovesBetweenItsViews()
		{
			var context = new GuiTestContext();
			var loader = Loader<IGui>(context, Folder(Panel, EntryPoint));
			loader.LoadGui();
			var gui = (WidgetManager<GuiTestContext>)loader.Observer;
			// The flow starts at its first view, Main, and makes that widget the manager's only
			// child, with the flow as its State.
			var flow = FlowState.Create(gui, context, "Menu");
			var main = flow.Current.Widget;
			Assert.Equal("Main", flow.Current.Name);
			Assert.Equal(new[] { main }, gui.Children);
			Assert.Same(flow, main.State);
			Assert.Same(gui, main.Manager);

			// A view takes the place of the one before; a dialog shows over it.
			flow.Action("Open");
			Assert.Equal("Options", flow.Current.Name);
			Assert.Equal("x", flow.Attr<string>("title"));
			Assert.Equal(new[] { flow.Current.Widget }, gui.Children);
			Assert.Null(main.Manager);
			// Both "back" and "Back" return to the previous view, as the two calls below show.
			flow.Action("back");
			Assert.Equal(new[] { main }, gui.Children);
			flow.Action("Ask");
			// A dialog is added over Main instead of replacing it, so both are children.
			Assert.True(flow.Current.IsDialog);
			Assert.Equal(new[] { main, flow.Current.Widget }, gui.Children);
			flow.Action("Back");
			Assert.Equal(new[] { main }, gui.Children);

			// A function runs with the context and ends the flow.
			flow.Action("Count");
			// The func action ran once against the shared context and then ended the flow: no
			// views remain and the manager is empty.
			Assert.Equal(1, context.Count);
			Assert.Equal(0, flow.Count);
			Assert.Empty(gui.Children);
		}

		[Fact]
		public void ReloadBuildsTheGuiAnewWhenASourceChanges()
		{
			// A fixed width of 10 gives the panel a source value that can later be changed to 20.
			var dir = Folder(Panel.Replace("sw:0.5", "10"), Root);
			var loader = Loader<ITestGui>(new GuiTestContext(), dir);
			loader.LoadGui();
			var first = loader.Observer;
			loader.Reload();
			// Reload with unchanged sources keeps the same Observer object.
			Assert.Same(first, loader.Observer);

			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), Panel.Replace("sw:0.5", "20"));
			loader.Reload();
			// Changing Panel.ui makes Reload build a new Observer.
			Assert.NotSame(first, loader.Observer);
			((IGameComponent)loader.Observer).Update(TimeSpan.Zero, TimeSpan.Zero);
			// Width is known only after Update has laid the panel out.
			Assert.Equal(20, PanelOf(loader.Observer).Width);
		}

		[Fact]
		public void ErrorsKeepTheGuiThatRuns()
		{
			var dir = Folder(Panel, Root);
			var loader = Loader<ITestGui>(new GuiTestContext(), dir);
			loader.LoadGui();
			var first = loader.Observer;

			// Code that does not compile is reported, and Reload keeps the GUI.
			System.IO.File.WriteAllText(Path.Combine(dir, "Gui.cs"), Root.Replace("AddChild(", "AddChlid("));
			// Reload swallows the compile error, but LoadGui below throws it.
			loader.Reload();
			Assert.Same(first, loader.Observer);
			var e = Assert.Throws<GuiCompilationException>(() => loader.LoadGui());
			Assert.Contains("AddChlid", e.Message);
			Assert.Same(first, loader.Observer);

			// So is a layout property the widget does not have.
			System.IO.File.WriteAllText(Path.Combine(dir, "Gui.cs"), Root);
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), Panel.Replace("clipContents", "clipContent"));
			// The misspelled property is caught when the C# generated from Panel.ui is compiled,
			// so the error points at Panel.cs and names the property capitalised.
			e = Assert.Throws<GuiCompilationException>(() => loader.LoadGui());
			var error = e.Errors.Single(x => !x.IsWarning);
			Assert.EndsWith("Panel.cs", error.FileName);
			Assert.Contains("ClipContent", error.ErrorText);

			// A folder with no GUI class in it.
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), Panel);
			System.IO.File.WriteAllText(Path.Combine(dir, "Gui.cs"), "");
			// An empty Gui.cs compiles but holds no GUI class, which is a reflection failure
			// rather than a compile error.
			Assert.Throws<TypeReflectionException>(() => loader.LoadGui());
			Assert.Same(first, loader.Observer);
		}
	}
}
