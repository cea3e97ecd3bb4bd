/*
 * Loads the script folder through a manifest, then runs code with a host type, imports modules,
 * reloads a changed module and routes debug output. A second test checks the errors raised by
 * missing files, a read-only VM and an argument whose type is not scriptable. Script files load
 * through File's queue, and only Pump advances that queue, so loading finishes only while Pump
 * runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Brivizo.Scripting;
using DonkeyScript;
using Microsoft.ClearScript;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// DonkeyVM over Data/Scripts, which holds the shipped base scripts, the module twice.js and
	/// the manifest naming it. Script files load through File, which these tests pump.
	/// </summary>
	[Collection("Window")]
	public class ScriptTests
	{
		static readonly string scripts = Path.Combine(Path.GetDirectoryName(typeof(ScriptTests).Assembly.Location), "Data", "Scripts");

		/// <summary>
		/// Each turn empties File's queue and updates it; if the condition still fails after 10
		/// seconds, the test fails.
		/// </summary>
		static void Pump(Func<bool> until)
		{
			var timeout = Stopwatch.StartNew();
			while (!until())
			{
				Assert.True(timeout.Elapsed.TotalSeconds < 10, "The scripts did not load.");
				File.EmptyQueue();
				File.Update();
			}
		}

		class DebugLines : TraceListener
		{
			public string Text = "";
			public override void Write(string message) { Text += message; }
			public override void WriteLine(string message) { Text += message + "\n"; }
		}

		[Fact]
		public void RunsEvaluatesAndImportsScriptsWithAHostType()
		{
			var vm = new DonkeyVM(scripts);
			DonkeyVM loaded = null;
			vm.OnLoad += v => loaded = v;
			vm.PreloadScripts("manifest.json");
			Pump(() => loaded != null);
			Assert.Same(vm, loaded);
			Assert.Contains("run", vm.Scripts["twice.js"]);

			vm.AddHostType(typeof(Calc));
			vm.Execute("var x = Calc.Clamp(7, 0, 5);");
			// Clamp(7, 0, 5) is 5.
			Assert.Equal(5, Convert.ToInt32(vm.Evaluate("x")));
			dynamic twice = vm.Import("twice.js");
			Assert.Equal(10, Convert.ToInt32(twice.run(4)));
			// importScript returns the cached module unless its second argument is true.
			Assert.Equal(true, vm.Evaluate("importScript('twice.js') === importScript('twice.js')"));
			Assert.Equal(false, vm.Evaluate("importScript('twice.js', true) === importScript('twice.js')"));

			// A changed source is evaluated again by reloadModules.
			vm.Scripts["twice.js"] = "{ run: function (x) { return x * 3; } }";
			vm.ReloadScripts();
			// The reloaded source triples its input: 4 × 3 = 12.
			Assert.Equal(12, Convert.ToInt32(((dynamic)vm.Import("twice.js")).run(4)));

			// Script objects print with their own toString; debug.writeLine reaches the debug output.
			Assert.Equal("js", vm.Evaluate("({ toString: function () { return 'js'; } })").ToStringJS());
			var lines = new DebugLines();
			Trace.Listeners.Add(lines);
			try
			{
				vm.Execute("debug.writeLine('x is {0}', x); debug.writeLine('done');");
			}
			finally
			{
				// The listener is removed even when Execute throws, so it cannot collect output
				// from later tests.
				Trace.Listeners.Remove(lines);
			}
			// '{0}' is filled with x, which is 5.
			Assert.Equal("x is 5\ndone\n", lines.Text);
			vm.Close();
		}

		[Fact]
		public void ImportsAndArgumentsFailWhereTheyMust()
		{
			var vm = new DonkeyVM(scripts, readOnly: true);
			vm.Initialize();
			var error = Assert.ThrowsAny<ScriptEngineException>(() => vm.Import("none.js"));
			Assert.Contains("File none.js not found", error.Message);
			Assert.Throws<InvalidOperationException>(() => vm.LoadScript("twice.js"));
			Assert.Throws<FileLoadException>(() => vm.PreloadScripts("none.json"));

			var args = new object[] { 1, "a", Color.White };
			// Arguments that are all scriptable come back as the same array instance.
			Assert.Same(args, DonkeyEngine.TransformArguments(args));
			var notScriptable = Assert.Throws<Exception>(() => DonkeyEngine.TransformArguments(1, new Version()));
			Assert.Contains("Version is not marked with DonkeyTypeAttribute", notScriptable.Message);
			vm.Close();
		}
	}
}
