/*
 * Entry point. It creates the per-user data, content and temp folders, copies console output into
 * run.log, writes a header and starts the framework. The framework calls back into BrivizoRun,
 * which reads command-line switches into static fields other code reads, then runs the game
 * window. Unless debugging, a crash is written to crash.log and then rethrown.
 */
using System;
using System.Diagnostics;

namespace LD32 {
	public static class Program {
		public static string MapArgument;
		public static string SkipArgument;
		public static bool UnlockAll;
		public static bool IsVirtualized; 
		public static readonly string RoamingPath = Brivizo.Platform.GetStoragePath("Ultra Hat Dimension") + Brivizo.Platform.PathSeparator;
		public static string OutputPath;
		public static string TempPath;
		private static ConsoleWriter consoleWriter;

		private static void Main() {
			OutputPath = RoamingPath;
			IsVirtualized = true;

			// Folders are created parent first: data folder, then Content inside it, then Temp
			// inside that; each failure is rethrown with the path in the message.
			var OutputPathContent = OutputPath + "Content";
			TempPath = OutputPathContent + Brivizo.Platform.PathSeparator + "Temp";

			// Try to create the data directory if it doesn't exist
			if (!System.IO.Directory.Exists(OutputPath)) {
				try {
					System.IO.Directory.CreateDirectory(OutputPath);
				} catch (Exception ex) {
					throw new Exception(string.Format("Couldn't create data directory '{0}': {1}", OutputPath, ex.Message));
				}
			}

			// Try to create the content directory if it doesn't exist
			if (!System.IO.Directory.Exists(OutputPathContent)) {
				try {
					System.IO.Directory.CreateDirectory(OutputPathContent);
				} catch (Exception ex) {
					throw new Exception(string.Format("Couldn't create content directory '{0}': {1}", OutputPathContent, ex.Message));
				}
			}

			// Try to create the temp directory if it doesn't exist
			if (!System.IO.Directory.Exists(TempPath)) {
				try {
					System.IO.Directory.CreateDirectory(TempPath);
				} catch (Exception ex) {
					throw new Exception(string.Format("Couldn't create temp directory '{0}': {1}", TempPath, ex.Message));
				}
			}
			
			// Redirect std out
			var runLog = OutputPath + "run.log";
			try {
				// FileMode.Create empties run.log each start. The writer gets both the file and
				// the original console output, and the synchronized wrapper lets several threads
				// write at once.
				consoleWriter = new ConsoleWriter(new System.IO.FileStream(runLog, System.IO.FileMode.Create, System.IO.FileAccess.Write), Console.Out);
				Console.SetOut(System.IO.TextWriter.Synchronized(consoleWriter));
			} catch (Exception ex) {
				throw new Exception(string.Format("Could not redirect std out to '{0}': {1}", runLog, ex.Message));
			}

			// Passing the console writer sends the header through the same writer as later output.
			WriteLogHeader(consoleWriter);
			Console.WriteLine("Ultra Hat Dimension 1.4.0");
			Console.WriteLine("Type: Ultra Edition");
			Console.WriteLine("IsVirtualized: " + IsVirtualized);
			// An empty output path is shown as the current folder.
			Console.WriteLine("OutputPath: " + (OutputPath == "" ? "." + Brivizo.Platform.PathSeparator : OutputPath));

			// Start framework
			Brivizo.BrivizoFramework.Init(BrivizoRun);
		}
		
		private static void BrivizoRun() {
			// Go through the command line arguments here
			var args = Brivizo.CommandLineArguments.Parse();
			Console.WriteLine("Command line arguments: " + string.Join(" ", args));

			string map_param = null;
			string skip_param = null;
			bool user_dbg = false;

			// Switches match in any case, and a later duplicate overrides an earlier one. A -map
			// or -skip switch with no value after it leaves its value unset.
			for (int i = 0; i < args.Count; i++) {
				switch (args[i].ToLowerInvariant()) {
				case "-map":
					// Has a parameter, look for it
					if (i + 1 < args.Count) {
						map_param = args[i + 1];
					}
					break;
				case "-skip":
					if (i + 1 < args.Count) {
						skip_param = args[i + 1];
					}
					break;
				case "-debug":
					user_dbg = true;
					break;
				case "-unlockall":
					UnlockAll = true;
					break;
				}
			}

			// Check for map params
			if (map_param != null && map_param != "") {
				// "-map level1" becomes Content\level1.json, always with a backslash separator.
				MapArgument = "Content\\" + map_param + ".json";
			}

			if (skip_param != null && skip_param != "") {
				SkipArgument = skip_param;
			}

			Console.WriteLine("Starting game...");
			var game = new Container("main", 1024, 600);

			// With -debug or an attached debugger, exceptions are left uncaught so the debugger
			// stops where they are thrown.
			if (user_dbg || Debugger.IsAttached) {
				// Let the debugger handle the error, if there is one
				game.Run();
			} else {
				try {
					game.Run();
				} catch (Exception ex) {
					using (var fs = System.IO.File.OpenWrite(OutputPath + "crash.log")) {
						using (var sw = new System.IO.StreamWriter(fs)) {
							try {
								// A failing header must not keep the crash details from being
								// written.
								WriteLogHeader(sw);
							} catch {
							}
							string contents = "[" + DateTime.Now + "]" + Environment.NewLine +
								ex.ToStringInvariant();
							sw.WriteLine(contents);
							Console.WriteLine(contents);
						}
					}

					// Flush console
					try {
						Console.Out.Flush();
					} catch {
					}
					// Rethrows the same exception after logging, so the process still ends with
					// the original error and stack.
					throw;
				}
			}
			// Flush console
			try {
				Console.Out.Flush();
			} catch {
			}
			try {
				consoleWriter.Dispose();
			} catch {
			}
		}

		/// <summary>
		/// Writes to the given writer, or to the console when none is passed. The version falls
		/// back to "unknown" if it cannot be read.
		/// </summary>
		private static void WriteLogHeader(System.IO.StreamWriter stream = null) {
			var func = stream != null ? new Action<string>(stream.WriteLine) : new Action<string>(Console.WriteLine);
			func(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss UTC", System.Globalization.CultureInfo.InvariantCulture));

			string version = "unknown";
			try {
				version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToStringInvariant();
			} catch {
			}
			func("Internal version: " + version);

			// Try to get various stuff like 32-bit mode, 64-bit mode
			func("Any CPU 32-bit preferred mode");
			func("Is64BitOperatingSystem: " + Environment.Is64BitOperatingSystem);
			func("Is64BitProcess: " + Environment.Is64BitProcess);
		}
	}
}
