using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brivizo.Gui;
using WidgetGenerator;
using Xunit;

namespace Brivizo.Tests.WidgetGeneratorTests
{
	public class WidgetGeneratorTests
	{
		// The engine's GUI types are not built yet: this stands in for them, for the generated code to compile against.
		const string Runtime = @"using System; using System.Collections.Generic;
namespace Brivizo.Gui {
	public interface IGuiContext { }
	public interface IWidget { void AddChild(string name, IWidget child); Dictionary<string, IWidget> Children { get; } void Layout(IGuiContext context); }
	public interface ICodeGeneratedWidget { void AddLayoutCallback(DelegateWrapper<Action<IGuiContext>> d); void AddRenderCallback(DelegateWrapper<Action<IGuiContext>> d); }
	public class DelegateWrapper<T> { public T Del; public DelegateWrapper(T del, object owner) { Del = del; } }
	public static class Screen { public static double X = 0, Y = 0, Width = 640, Height = 480, Right = 640, Bottom = 480; }
	public class Widget : IWidget, ICodeGeneratedWidget {
		List<Action<IGuiContext>> layouts = new List<Action<IGuiContext>>();
		Dictionary<string, IWidget> children = new Dictionary<string, IWidget>();
		public double X, Y, Width, Height;
		public double Right { get { return X + Width; } }
		public Widget(IWidget parent) { }
		public Dictionary<string, IWidget> Children { get { return children; } }
		public void AddChild(string name, IWidget child) { children[name] = child; }
		public void AddLayoutCallback(DelegateWrapper<Action<IGuiContext>> d) { layouts.Add(d.Del); }
		public void AddRenderCallback(DelegateWrapper<Action<IGuiContext>> d) { }
		public virtual void Layout(IGuiContext context) { foreach (var l in layouts) l(context); foreach (var c in children.Values) c.Layout(context); }
		public virtual void Render(IGuiContext context) { }
		public static Widget Create(string type, IWidget parent) { return null; }
	}
}
namespace Brivizo.Gui.FlowLang {
	public class FlowState { public void Push(FlowItem view) { } }
	public class FlowAction { public FlowAction(Type view, bool dialog) { } public FlowAction(Action<FlowState, object> func) { } public FlowItem CreateView(FlowState s, object c) { return null; } }
	public class FlowItem { public Dictionary<string, FlowAction> Actions = new Dictionary<string, FlowAction>(); public FlowItem(string name, Widget widget) { } }
}
namespace Game { public class Ctx : Brivizo.Gui.IGuiContext { public int Count; } }
";

		const string Layout = @"{""class"": ""Panel"", ""properties"": {""width"": ""sw:0.5"", ""children"": [
	{""name"": ""a"", ""x"": 8, ""width"": ""pw:0.5"", ""children"": [{""name"": ""b"", ""children"": [{""name"": ""c"", ""x"": 3, ""children"": [{""name"": ""d"", ""x"": ""px:+2""}]}]}]},
	{""name"": ""e"", ""x"": ""cs:$prev.Right + 1""}]}}";

		const string Flow = "flow Menu\nnamespace Game.Gui\nMain : Panel {\n  actions: {\n    Count: func(context.Count++;)\n  }\n}\n";

		static string Folder(string layout)
		{
			var dir = Path.Combine(Path.GetTempPath(), "wgen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), layout);
			System.IO.File.WriteAllText(Path.Combine(dir, "Menu.flow"), Flow);
			System.IO.File.WriteAllText(Path.Combine(dir, "Runtime.cs"), Runtime);
			return dir;
		}

		static int Run(out string errors, params string[] args)
		{
			var old = Console.Error;
			var writer = new StringWriter();
			Console.SetError(writer);
			try { return Program.Main(args); }
			finally { Console.SetError(old); errors = writer.ToString(); }
		}

		[Fact]
		public void GenerateWritesTheWidgetClassOfALayout()
		{
			var dir = Folder(Layout);
			string errors;
			Assert.Equal(0, Run(out errors, "generate", "Game.Ctx", "Game.Gui", Path.Combine(dir, "Panel.ui"), Path.Combine(dir, "Runtime.cs"), "-using", "Brivizo.Gui"));
			var code = System.IO.File.ReadAllText(Path.Combine(dir, "Panel.cs"));
			Assert.Contains("using Brivizo.Gui;", code);
			Assert.Contains("public class Panel : Widget {", code);
			Assert.Contains("this.Width = Screen.Width * 0.5;", code);
			Assert.Contains("@a.Width = this.Width * 0.5;", code);
			Assert.Contains("@e.X = @a.Right + 1;", code);
			// The parent path of a widget four levels down runs from the outermost ancestor.
			Assert.Contains("this.Children[\"a\"].Children[\"b\"].Children[\"c\"].AddChild(\"d\", new Widget(@b_a_c));", code);
		}

		[Fact]
		public void CompileBuildsAFolderIntoAnAssembly()
		{
			var dir = Folder(Layout);
			// Left over from an earlier run: written anew from Panel.ui, not compiled as it is.
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.cs"), "stale");
			var dll = Path.Combine(dir, "Gui.dll");
			string errors;
			Assert.Equal(0, Run(out errors, "compile", "Game.Ctx", "Game.Gui", dll, "-using", "Brivizo.Gui", "-directory", dir));

			var assembly = Assembly.LoadFrom(dll);
			Assert.NotNull(assembly.GetType("FlowLang.Generated.Menu"));
			dynamic panel = Activator.CreateInstance(assembly.GetType("Game.Gui.Panel"), new object[] { null });
			panel.Layout((dynamic)Activator.CreateInstance(assembly.GetType("Game.Ctx")));
			Assert.Equal(320.0, (double)panel.Width);
			Assert.Equal(160.0, (double)panel.Children["a"].Width);
			Assert.Equal(169.0, (double)panel.Children["e"].X);
			Assert.Equal(5.0, (double)panel.Children["a"].Children["b"].Children["c"].Children["d"].X);
		}

		[Fact]
		public void ErrorsAreReportedAsCompilationErrors()
		{
			var dir = Folder(Layout.Replace("\"x\": 8", "\"colour\": 8"));
			var files = new[] { "Panel.ui", "Runtime.cs" }.Select(f => Path.Combine(dir, f)).ToArray();
			var e = Assert.Throws<GuiCompilationException>(() => GuiCompiler.FromFiles("Game.Ctx", "Game.Gui", new string[0], new System.Collections.Generic.List<string> { "Brivizo.Gui" }, files));
			var error = e.Errors.Single(x => !x.IsWarning);
			Assert.EndsWith("Panel.cs", error.FileName);
			Assert.Contains("Colour", error.ErrorText);

			string errors;
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), "{\"class\": \"Panel\", \"properties\": {\"text\": {\"type\": \"lua\"}}}");
			Assert.Equal(1, Run(out errors, "generate", "Game.Ctx", "Game.Gui", files[0]));
			Assert.Contains("unrecognized 'type' property: 'lua'", errors);
			Assert.Equal(1, Run(out errors, "compile", "Game.Ctx"));
			Assert.Contains("WidgetGenerator.exe compile <contextType>", errors);
		}
	}
}
