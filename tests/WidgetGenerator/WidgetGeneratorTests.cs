/*
 * Drives the widget generator on a throwaway temp folder that holds a layout file and a flow file,
 * both through its command-line entry and through its compiler directly. The tests check the
 * generated C# text, the laid-out sizes of the compiled widgets, and how failures are reported.
 * Folder writes the inputs and Run calls Main with standard error captured, giving back the exit
 * code.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brivizo.Gui;
using Brivizo.Tests.Engine;
using WidgetGenerator;
using Xunit;

namespace Brivizo.Tests.WidgetGeneratorTests
{
	[Collection("Window")]
	public class WidgetGeneratorTests
	{
		// The generated widgets compile against the engine's GUI types; the context is the GUI tests' own.
		static readonly string[] References = { typeof(Widget).Assembly.Location, typeof(Color).Assembly.Location, typeof(Brivizo.Tests.Gui.GuiTestContext).Assembly.Location };
		const string Context = "Brivizo.Tests.Gui.GuiTestContext";

		/// <summary>
		/// Worked numbers for the 64x64 test window: the panel's width is 64 * 0.5 = 32, and a is
		/// 32 * 0.5 = 16 wide at x 8. So e sits at a.Right + 1 = 24 + 1 = 25, and d's "px:+2" adds
		/// 2 to its parent c's x of 3, giving 5.
		/// </summary>
		const string Layout = @"{""class"": ""Panel"", ""properties"": {""width"": ""sw:0.5"", ""children"": [
	{""name"": ""a"", ""x"": 8, ""width"": ""pw:0.5"", ""children"": [{""name"": ""b"", ""children"": [{""name"": ""c"", ""x"": 3, ""children"": [{""name"": ""d"", ""x"": ""px:+2""}]}]}]},
	{""name"": ""e"", ""x"": ""cs:$prev.Right + 1""}]}}";

		/// <summary>
		/// Compiled alongside Panel.ui, this flow becomes the FlowLang.Generated.Menu type that the
		/// compile test looks up.
		/// </summary>
		const string Flow = "flow Menu\nnamespace Game.Gui\nMain : Panel {\n  actions: {\n    Count: func(context.Count++;)\n  }\n}\n";

		static string Folder(string layout)
		{
			var dir = Path.Combine(Path.GetTempPath(), "wgen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), layout);
			System.IO.File.WriteAllText(Path.Combine(dir, "Menu.flow"), Flow);
			return dir;
		}

		/// <summary>
		/// Standard error goes to a StringWriter so usage and parse messages can be asserted. The
		/// finally block puts the old writer back even when Main throws.
		/// </summary>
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
			// After "-assemblies" comes each reference path, then "-using" adds the namespace. The
			// generated Panel.cs is written next to Panel.ui.
			Assert.Equal(0, Run(out errors, new[] { "generate", Context, "Game.Gui", Path.Combine(dir, "Panel.ui"), "-assemblies" }.Concat(References).Concat(new[] { "-using", "Brivizo.Gui" }).ToArray()));
			var code = System.IO.File.ReadAllText(Path.Combine(dir, "Panel.cs"));
			Assert.Contains("using Brivizo.Gui;", code);
			Assert.Contains("public class Panel : Widget {", code);
			Assert.Contains("this.Width = Screen.Width * 0.5;", code);
			Assert.Contains("@a.Width = this.Width * 0.5;", code);
			Assert.Contains("@e.X = @a.Right + 1;", code);
			// The parent path of a widget four levels down, and the member names, run from the outermost ancestor.
			Assert.Contains("this.Children[\"a\"].Children[\"b\"].Children[\"c\"].AddChild(\"d\", new Widget(@a_b_c));", code);
		}

		[Fact]
		public void CompileBuildsAFolderIntoAnAssembly()
		{
			var dir = Folder(Layout);
			// Left over from an earlier run: written anew from Panel.ui, not compiled as it is.
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.cs"), "stale");
			var dll = Path.Combine(dir, "Gui.dll");
			string errors;
			Assert.Equal(0, Run(out errors, new[] { "compile", Context, "Game.Gui", dll, "-refs" }.Concat(References).Concat(new[] { "-using", "Brivizo.Gui", "-directory", dir }).ToArray()));

			var assembly = Assembly.LoadFrom(dll);
			Assert.NotNull(assembly.GetType("FlowLang.Generated.Menu"));
			// The generated class is built with a single constructor argument, passed as null
			// here.
			dynamic panel = Activator.CreateInstance(assembly.GetType("Game.Gui.Panel"), new object[] { null });
			// Laid out in the 64x64 window of the test game, which the screen's size comes from.
			OneFrame.Run(device => panel.Layout(new Brivizo.Tests.Gui.GuiTestContext { GraphicsDevice = device }));
			Assert.Equal(32.0, (double)panel.Width);
			Assert.Equal(16.0, (double)panel.Children["a"].Width);
			Assert.Equal(25.0, (double)panel.Children["e"].X);
			Assert.Equal(5.0, (double)panel.Children["a"].Children["b"].Children["c"].Children["d"].X);
		}

		[Fact]
		public void ErrorsAreReportedAsCompilationErrors()
		{
			// Renaming x to colour makes the generated code fail to compile. The one non-warning
			// error is expected in Panel.cs and mentions Colour.
			var dir = Folder(Layout.Replace("\"x\": 8", "\"colour\": 8"));
			var files = new[] { Path.Combine(dir, "Panel.ui") };
			var e = Assert.Throws<GuiCompilationException>(() => GuiCompiler.FromFiles(Context, "Game.Gui", References, new System.Collections.Generic.List<string> { "Brivizo.Gui" }, files));
			var error = e.Errors.Single(x => !x.IsWarning);
			Assert.EndsWith("Panel.cs", error.FileName);
			Assert.Contains("Colour", error.ErrorText);

			string errors;
			System.IO.File.WriteAllText(Path.Combine(dir, "Panel.ui"), "{\"class\": \"Panel\", \"properties\": {\"text\": {\"type\": \"lua\"}}}");
			// An unknown property type makes generate return 1 with its message on standard error.
			Assert.Equal(1, Run(out errors, "generate", Context, "Game.Gui", files[0]));
			Assert.Contains("unrecognized 'type' property: 'lua'", errors);
			// Compile given only a context, with too few arguments, prints its usage line and
			// returns 1.
			Assert.Equal(1, Run(out errors, "compile", Context));
			Assert.Contains("WidgetGenerator.exe compile <contextType>", errors);
		}
	}
}
