/*
 * Checks FlowScript.CompileScript by writing flow source to a temporary file, compiling it to a
 * second file and searching the C# it produced for expected fragments. Also expects a parse
 * exception for one malformed script and FileNotFoundException for a missing input path.
 */
using System.IO;
using Brivizo.Gui.FlowLang;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class FlowScriptTests
	{
		static string Compile(string source)
		{
			// GetTempFileName creates both files empty; the compiler reads the first and writes
			// the second, which is then read back.
			var from = Path.GetTempFileName();
			var to = Path.GetTempFileName();
			System.IO.File.WriteAllText(from, source);
			FlowScript.CompileScript(from, to, "MyGame.Context");
			return System.IO.File.ReadAllText(to);
		}

		[Fact]
		public void FlowScriptCompilesViewsAndActionsToCSharp()
		{
			var code = Compile("flow Menu\nnamespace MyGame.Gui\n\nMain : MainWidget {\n  actions: {\n    Start: view(Options, title = \"x\")\n    Quit: func(context.Quit();)\n  }\n}\n\nOptions {\n  actions: {\n    Home: view(Main)\n  }\n}\n");
			Assert.Contains("namespace FlowLang.Generated", code);
			Assert.Contains("public static class Menu", code);
			// A view with a base widget after the colon becomes a Widget.Create call, with the
			// widget name qualified by the script's namespace line.
			Assert.Contains("Brivizo.Gui.Widget.Create(\"MyGame.Gui.MainWidget\", null)", code);
			// Code inside func(...) is expected to be copied through unchanged.
			Assert.Contains("context.Quit();", code);
			// A string may end in an escaped backslash, as a folder's path does.
			code = Compile("flow Menu\nnamespace MyGame.Gui\n\nMain : MainWidget {\n  actions: {\n    Start: view(Options, title = \"C:\\\\\")\n    Quit: func(context.Quit();)\n  }\n}\n\nOptions {\n  actions: {\n    Home: view(Main)\n  }\n}\n");
			Assert.Contains("\"C:\\\\\"", code);
			Assert.Contains("context.Quit();", code);
		}

		[Fact]
		public void FlowScriptRejectsAnUnclosedView()
		{
			Assert.Throws<Brivizo.Gui.FlowLang.Parsing.FlowParseException>(() => Compile("flow Menu\nMain {\n  actions: {\n    Back: view(Main)\n  }\n}\n"));
			// A missing input path is expected to surface as FileNotFoundException.
			Assert.Throws<FileNotFoundException>(() => FlowScript.CompileScript("/nonexistent.flow", "x.cs", "C"));
		}
	}
}
