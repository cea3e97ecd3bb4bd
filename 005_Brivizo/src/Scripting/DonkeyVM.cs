/*
 * Runs a DonkeyScript engine that loads JavaScript modules from ScriptPath and lets scripts reach
 * them through External.import and External.md5Hash. Sources are read into a dictionary that is
 * shared with a JSScriptCollection, either by PreloadScripts or by LoadScript. Each queued name
 * stays in loadingScripts until its asynchronous load returns. When that set empties, the global
 * support scripts run once and OnLoad fires; Initialize does the same at once when nothing is
 * queued.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DonkeyScript;
using Microsoft.ClearScript;
using Brivizo.Scripting;
using Brivizo;
using Brivizo.Serialization;
using Brivizo.Text;

namespace Brivizo.Scripting
{
	public class DonkeyVM : DonkeyEngine
	{
		bool preloadScripts;
		JSScriptCollection scriptCollection;

		Dictionary<string, string> scripts;
		/// <summary>
		/// Names whose load has started but not yet returned; loaded becomes true again only when
		/// this set is empty.
		/// </summary>
		HashSet<string> loadingScripts;

		bool globalLoaded;

		dynamic donkeyGlobal;

		public event DonkeyLoadDelegate OnLoad;

		bool loaded = true;

		public DonkeyVM (string scriptPath = "JS", string guiPath = "gui", bool readOnly = false)
		{
			base.ScriptPath = scriptPath;

			engine.Execute ("var External = {};");

			engine.Script.External.import = new Func<string, object[]> (import);
			engine.Script.External.md5Hash = new Func<string, object[]>(md5hash);
						
			scripts = new Dictionary<string, string> ();
			// The collection wraps this same dictionary, so loaded scripts show through it and
			// edits made through it are seen by import.
			scriptCollection = new JSScriptCollection (scripts, readOnly);
			loadingScripts = new HashSet<string>();
		}

		public void ReloadScripts()
		{
			// donkeyGlobal is set only by LoadGlobal, so Initialize or a finished preload must run
			// before this.
			if (loaded)
			{

				donkeyGlobal.reloadModules ();
			}
		}

		public void Initialize()
		{
			LoadGlobal ();
			EndLoading ();
		}

		public void PreloadScripts()
		{
			PreloadScripts(true);
		}

		public void PreloadScripts(bool recursive)
		{
			preloadScripts = true;
			string[] files = Directory.GetFiles (ScriptPath, "*.js", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
			foreach(string f in files)
			{
				// Keys stay relative to ScriptPath: with ScriptPath "JS" and found file
				// "JS/ui/main.js", the key is "/ui/main.js", and the load reads "JS" +
				// "/ui/main.js".
				string file = f.Substring (ScriptPath.Length);
				_LoadScript (file);
			}
		}

		public void PreloadScripts(string manifestFile)
		{
			preloadScripts = true;
			File.Load<JsonFile> (ScriptPath + manifestFile, ManifestLoaded, null);
		}

		void ManifestLoaded(FileResult result)
		{
			FileResult<JsonFile> res = result as FileResult<JsonFile>;
			if(res == null)
				throw new Exception ("Script file manifest could not be cast to JsonFile file result type");

			ScriptManifest manifest = res.Value.Deserialize<ScriptManifest> ();
			foreach (string file in manifest.Files)
				_LoadScript (file);
		}

		public void LoadScript(string file)
		{
			if (scriptCollection.IsReadOnly)
				throw JSScriptCollection.ReadOnlyException ();

			_LoadScript (file);
		}

		void _LoadScript(string file)
		{
			loaded = false;
			loadingScripts.Add (file);
			File.Load<TextFile> (ScriptPath + file, FileLoaded, file);
		}

		void FileLoaded(FileResult result)
		{
			FileResult<TextFile> res = result as FileResult<TextFile>;
			if(res == null)
				throw new Exception ("Script file result '" + result.Name + "' could not be cast to TextFile file result type");
			// Counts on res.Name matching the key added in _LoadScript; otherwise the set never
			// empties and OnLoad never fires.
			loadingScripts.Remove (res.Name);
			// Written straight into the dictionary, so it skips the collection's read-only check
			// and name conversion.
			scripts [res.Name] = res.Value.Contents;
			Console.WriteLine ("Script " + res.Name + " loaded");
			loaded = loadingScripts.Count == 0;
			if(loaded)
			{
				LoadGlobal ();
				EndLoading ();
			}
		}

		void LoadGlobal()
		{
			// Both Initialize and FileLoaded call this. A failure leaves globalLoaded false, so a
			// later call runs the scripts again.
			if (globalLoaded)
				return;

			try
			{
				base.Execute(System.IO.File.ReadAllText (ScriptPath + "linq.js"));
				base.Execute(System.IO.File.ReadAllText (ScriptPath + "Class.js"));
				base.Execute(System.IO.File.ReadAllText (ScriptPath + "Collections.js"));
				base.Execute(System.IO.File.ReadAllText (ScriptPath + "DonkeyGlobal.js"));
				donkeyGlobal = engine.Script.DonkeyGlobal;
			}
			catch(Exception ex) {
				throw new Exception ("Failed to load global scripts: " + ex.Message);
			}
			globalLoaded = true;
		}

		void EndLoading()
		{
			if (loaded && OnLoad != null)
				OnLoad (this);
		}

		/// <summary>
		/// Returns [function, md5 of raw source] on success or [false, message] on any failure, so
		/// errors never throw into the script.
		/// </summary>
		object[] import(string file)
		{
			try
			{
				string source;
				// While preloading, only the cache is searched; otherwise a file on disk wins over
				// a cached copy.
				if (preloadScripts)
				{
					if (!scripts.ContainsKey (file))
						throw new Exception ("File " + file + " not found");
					source = scripts [file];
				}
				else
				{
					if (System.IO.File.Exists (ScriptPath + file))
						source = System.IO.File.ReadAllText (ScriptPath + file);
					else
					{
						if (!scripts.ContainsKey (file))
							throw new Exception ("File " + file + " not found");
						source = scripts [file];
					}
				}
				string md5 = MD5.Hash (source);

				// The module becomes a function body that returns its source. Backslashes are
				// escaped first so the ones added for tabs, line ends and quotes are not doubled;
				// a tab becomes \t inside the literal.
				source = "\"use strict\";return " + source;
				source = source.Replace("\\", "\\\\");
				source = source.Replace("\t", "\\t");
				source = source.Replace("\r", "\\r");
				source = source.Replace("\n", "\\n");
				source = source.Replace("\"", "\\\"");
				source = "new Function (\"" + source + "\");";
				object o = engine.Evaluate (file, source);
				return new object[] {o, md5};
			}
			catch(Exception err) {
				return new object[] { false, err.Message };
			}
		}

		/// <summary>
		/// Same lookup order as import, but it returns [true, hash] instead of a function.
		/// </summary>
		object[] md5hash(string file)
		{
			try
			{
				string source;
				if (preloadScripts)
				{
					if (!scripts.ContainsKey (file))
						throw new Exception ("File " + file + " not found");
					source = scripts [file];
				}
				else if(System.IO.File.Exists(ScriptPath + file))
					source = System.IO.File.ReadAllText (ScriptPath + file);
				else
				{
					if (!scripts.ContainsKey (file))
						throw new Exception ("File " + file + " not found");
					source = scripts [file];
				}

				return new object[] { true, MD5.Hash (source) };
			}
			catch(Exception err) {
				return new object[] { false, err.Message };
			}
		}

		public bool Loaded
		{
			get { return loaded; }
		}

		public JSScriptCollection Scripts
		{
			get
			{
				return scriptCollection;
			}
		}
	}
}
