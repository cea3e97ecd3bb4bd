/*
 * Hosts a Lua VM that loads script source into an in-memory cache and exposes host functions to
 * Lua for importing, hashing and widget creation. Scripts are read either synchronously from disk
 * or through File.Load callbacks; each pending name sits in loadingScripts until its callback
 * stores the text in scripts, and OnLoad fires when that set becomes empty. The preloadScripts
 * flag decides whether extern_import and extern_hashFile read only the cache or try disk first.
 * The GUI functions forward to the OnNewWidget and OnGenerateWidget handlers, and generated code
 * lands in the same cache that imports read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Brivizo.Gui;
using Brivizo.Scripting;
using Brivizo.Serialization;
using Brivizo.Text;
using Luna;
using Luna.LuaInterop;
using Luna.Native;

namespace Brivizo.Scripting
{
	public class LunaEngine : LunaVM
	{
		/// <summary>
		/// Starts true so Initialize can raise OnLoad when nothing is queued; _LoadScript clears it
		/// and FileLoaded sets it again once no load is pending.
		/// </summary>
		private Boolean loaded = true;
		private Boolean preloadScripts;
		private String scriptPath;
		private String guiPath;
		private LuaScriptCollection scriptCollection;
		/// <summary>
		/// Maps a script name relative to scriptPath to its source text; it is filled by file loads
		/// and by generateWidget.
		/// </summary>
		private Dictionary<String, String> scripts;
		private HashSet<String> loadingScripts;
		private Boolean globalLoaded;
		private WidgetManager guiManager;

		public event LunaLoadDelegate OnLoad;
		public event GenerateWidgetDelegate OnGenerateWidget;
		public event NewWidgetDelegate OnNewWidget;

		/// <summary>
		/// A non-empty path without a trailing separator gets one, so "lua" becomes "lua" plus
		/// Platform.PathSeparator and later concatenations like scriptPath + file form valid paths;
		/// an empty path is left empty.
		/// </summary>
		public LunaEngine(String scriptPath = "lua", String guiPath = "gui", Boolean readOnly = false)
		{
			this.scriptPath = !scriptPath.IsEmpty() && !scriptPath.EndsWith(Platform.PathSeparator) ? scriptPath += Platform.PathSeparator : scriptPath;
			this.guiPath = !guiPath.IsEmpty() && !guiPath.EndsWith(Platform.PathSeparator) ? guiPath += Platform.PathSeparator : guiPath;
			scripts = new Dictionary<String, String>();
			scriptCollection = new LuaScriptCollection(scripts, readOnly);
			loadingScripts = new HashSet<String>();

			ClassRegistry.ReflectNamespaces();

			Lua.PushGlobalFunction(extern_import, "extern_import");
			Lua.PushGlobalFunction(extern_hashFile, "extern_hashFile");
			Lua.PushGlobalFunction(generateWidget, "generateWidget");
			Lua.PushGlobalFunction(newWidget, "newWidget");

			Lua.PushString(Environment.NewLine);
			Lua.SetGlobal("newLine");
		}

		public void Initialize()
		{
			// Reads global.lua synchronously from disk, bypassing the cache, then raises OnLoad if
			// no asynchronous load is pending.
			LoadGlobal(System.IO.File.ReadAllText(scriptPath + "global.lua"));
			EndLoading();
		}

		public void PreloadScripts()
		{
			PreloadScripts(true);
		}

		public void PreloadScripts(Boolean recursive)
		{
			preloadScripts = true;
			String[] files = Directory.GetFiles(scriptPath, "*.lua", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
			foreach (String file in files)
			{
				// Strips the scriptPath prefix so cache keys are relative names, matching the
				// names Lua passes to extern_import.
				String f = file.Substring(scriptPath.Length);
				_LoadScript(f);
			}
		}

		public void PreloadScripts(String manifestFile)
		{
			preloadScripts = true;
			File.Load<JsonFile>(scriptPath + manifestFile, ManifestLoaded);
		}

		private void ManifestLoaded(FileResult result)
		{
			FileResult<JsonFile> jsonResult = result as FileResult<JsonFile>;
			if (jsonResult == null)
			{
				throw new Exception("Script file manifest could not be cast to JsonFile file result type");
			}
			ScriptManifest manifest = jsonResult.Value.Deserialize<ScriptManifest>();
			foreach (String file in manifest.Files)
			{
				_LoadScript(file);
			}
		}

		public void LoadScript(String file)
		{
			if (scriptCollection.IsReadOnly)
			{
				throw LuaScriptCollection.ReadOnlyException();
			}
			_LoadScript(file);
		}

		/// <summary>
		/// The file name is passed as the load's name so FileLoaded can use result.Name both to
		/// clear the pending entry and as the cache key.
		/// </summary>
		private void _LoadScript(String file)
		{
			loaded = false;
			loadingScripts.Add(file);
			File.Load<TextFile>(scriptPath + file, FileLoaded, file);
		}

		private void FileLoaded(FileResult result)
		{
			FileResult<TextFile> textResult = result as FileResult<TextFile>;
			if (textResult == null)
			{
				throw new Exception("Script file result '" + result.Name + "' could not be cast to TextFile file result type");
			}
			// OnLoad is raised each time the pending set drains to empty, so loads queued after it
			// has fired raise it again.
			loadingScripts.Remove(textResult.Name);
			scripts[textResult.Name] = textResult.Value.Contents;
			Console.WriteLine("Script " + textResult.Name + " loaded");
			// The global module is executed as soon as its text arrives, but LoadGlobal runs it at
			// most once.
			if (textResult.Name == "global.lua")
			{
				LoadGlobal(scripts["global.lua"]);
			}
			loaded = loadingScripts.Count == 0;
			if (loaded)
			{
				EndLoading();
			}
		}

		private void LoadGlobal(String code)
		{
			if (globalLoaded)
				return;
			if (!Lua.DoString(code))
			{
				LuaException ex = Lua.ToException();
				throw new LuaException("Could not load global module: " + ex.Message, ex.Traceback, ex);
			}
			globalLoaded = true;
		}

		private void EndLoading()
		{
			if (loaded)
			{
				LunaLoadDelegate loadEvent = OnLoad;
				if (loadEvent != null)
					loadEvent(this);
			}
		}

		/// <summary>
		/// Returns two values to Lua: whatever LoadString pushes for the source and the MD5 hash of
		/// the source without the file-marker prefix.
		/// </summary>
		private Int32 extern_import(LunaVM luna)
		{
			Object[] obj = luna.CheckMethodSignature(new LuaArg("filename", typeof(String)), 1, "extern_import");
			String filename = (String)obj[0];

			String code;
			// After preloading, only cached scripts are visible; otherwise a file on disk wins and
			// the cache is the fallback, which lets scripts produced by generateWidget be
			// imported.
			if (preloadScripts)
			{
				if (!scripts.ContainsKey(filename))
				{
					throw new LuaException(LuaException.ArgumentException(1, "filename", "extern_import", "file '" + filename + "' not found"));
				}
				code = scripts[filename];
			}
			else
			{
				if (System.IO.File.Exists(scriptPath + filename))
				{
					code = System.IO.File.ReadAllText(scriptPath + filename);
				}
				else
				{
					if (!scripts.ContainsKey(filename))
					{
						throw new LuaException(LuaException.ArgumentException(1, "filename", "extern_import", "file '" + filename + "' not found"));
					}
					code = scripts[filename];
				}
			}

			// Precompiled Lua chunks begin with the ESC byte (27), so any source starting with it
			// is refused.
			if (code.Length > 0 && code[0] == 27)
			{
				throw new LuaException(LuaException.ArgumentException(1, "filename", "extern_import", "cannot load binary bytecode"));
			}

			// The "--[[FILE:name]]" comment is prepended to the loaded text, so the hash pushed
			// next is computed over the unmodified code.
			luna.Lua.LoadString("--[[FILE:" + filename + "]]" + code);
			luna.Lua.PushString(Text.MD5.Hash(code));
			return 2;
		}

		/// <summary>
		/// Uses the same lookup as extern_import but returns only the hash and does not reject
		/// bytecode.
		/// </summary>
		private Int32 extern_hashFile(LunaVM luna)
		{
			Object[] obj = luna.CheckMethodSignature(new LuaArg("filename", typeof(String)), 1, "extern_hashFile");
			String filename = (String)obj[0];

			String code;
			if (preloadScripts)
			{
				if (!scripts.ContainsKey(filename))
				{
					throw new LuaException(LuaException.ArgumentException(1, "filename", "extern_hashFile", "file '" + filename + "' not found"));
				}
				code = scripts[filename];
			}
			else
			{
				if (System.IO.File.Exists(scriptPath + filename))
				{
					code = System.IO.File.ReadAllText(scriptPath + filename);
				}
				else
				{
					if (!scripts.ContainsKey(filename))
					{
						throw new LuaException(LuaException.ArgumentException(1, "filename", "extern_hashFile", "file '" + filename + "' not found"));
					}
					code = scripts[filename];
				}
			}

			luna.Lua.PushString(Text.MD5.Hash(code));
			return 1;
		}

		/// <summary>
		/// Lua arguments are a type name and an optional parent that must be nil or a userdata
		/// wrapping an IWidget; Lua receives the widget, or no value if the handler produced none.
		/// </summary>
		private Int32 newWidget(LunaVM luna)
		{
			NewWidgetDelegate widgetEvent = OnNewWidget;
			if (widgetEvent == null)
			{
				throw new LuaException("Widget instancing disabled");
			}

			LuaType t;

			t = Lua.Type(1);
			if (t != LuaType.String)
			{
				throw new LuaException(LuaException.ArgumentException(1, "type", "gui.new", "String", t.GetName()));
			}
			String type = Lua.ToString(1);

			Object @object = null;
			if (StackSize > 1)
			{
				t = Lua.Type(2);
				if (t != LuaType.Userdata && t != LuaType.Nil)
				{
					throw new LuaException(LuaException.ArgumentException(1, "type", "gui.new", "Userdata or nil", t.GetName()));
				}
				if (t != LuaType.Nil)
				{
					@object = Lua.ToInstance(2);
				}
			}
			IWidget parent = null;
			if (@object != null)
			{
				parent = @object as IWidget;
				if (parent == null)
				{
					throw new LuaException(LuaException.ArgumentException(1, "type", "gui.new", typeof(IWidget).Name, @object.GetType()));
				}
			}

			// Errors are rewrapped with the widget type in the message; fatal errors stay fatal
			// and Lua errors keep their traceback.
			try
			{
				IWidget widget = null;
				widgetEvent(this, type, parent, out widget);
				if (widget != null)
				{
					PushValue(new LuaValue(widget), 0);
					return 1;
				}
				return 0;
			}
			catch (FatalLuaException ex)
			{
				throw new FatalLuaException("Failed to instance widget of type '" + type + "': " + ex.Message, ex.Traceback, ex);
			}
			catch (LuaException ex)
			{
				throw new LuaException("Failed to instance widget of type '" + type + "': " + ex.Message, ex.Traceback, ex);
			}
			catch (Exception ex)
			{
				throw new LuaException("Failed to instance widget of type '" + type + "': " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Takes a layout table, a target filename and a namespace; the handler's generated code is
		/// cached under that filename and nothing is returned to Lua.
		/// </summary>
		private Int32 generateWidget(LunaVM luna)
		{
			GenerateWidgetDelegate widgetEvent = OnGenerateWidget;
			if (widgetEvent == null)
			{
				throw new LuaException("Widget generation disabled");
			}

			LuaType t;

			t = Lua.Type(1);
			if (t != LuaType.Table)
			{
				throw new LuaException(LuaException.ArgumentException(1, "layout", "gui.generate", "Table", t.GetName()));
			}

			t = Lua.Type(2);
			if (t != LuaType.String)
			{
				throw new LuaException(LuaException.ArgumentException(2, "filename", "gui.generate", "String", t.GetName()));
			}

			t = Lua.Type(3);
			if (t != LuaType.String)
			{
				throw new LuaException(LuaException.ArgumentException(3, "namespace", "gui.generate", "String", t.GetName()));
			}

			LuaTable layout = Lua.ToTable(1, true);
			String filename = Lua.ToString(2);
			String nameSpace = Lua.ToString(3);
			// Populates the converted table from the Lua value at stack index 1 before it is
			// handed to the handler.
			layout.Fill(this, 1, true);

			try
			{
				String code = null;
				widgetEvent(this, layout, filename, nameSpace, out code);

				scripts[filename] = code;
			}
			catch (FatalLuaException ex)
			{
				throw new FatalLuaException("Failed to generate widget script '" + filename + "': " + ex.Message, ex.Traceback, ex);
			}
			catch (LuaException ex)
			{
				throw new LuaException("Failed to generate widget script '" + filename + "': " + ex.Message, ex.Traceback, ex);
			}
			catch (Exception ex)
			{
				throw new LuaException("Failed to generate widget script '" + filename + "': " + ex.Message, ex);
			}
			return 0;
		}

		/// <summary>
		/// Calls the Lua global reloadNext with no arguments or results in protected mode.
		/// </summary>
		public void AutoReloadScripts()
		{
			Lua.GetGlobal("reloadNext");
			Lua.ProtectedCall(0, 0);
		}

		/// <summary>
		/// False while any script load started by _LoadScript is still pending.
		/// </summary>
		public Boolean Loaded
		{
			get { return loaded; }
		}

		public String ScriptPath
		{
			get { return scriptPath; }
		}

		public String GuiPath
		{
			get { return guiPath; }
		}

		public LuaScriptCollection Scripts
		{
			get { return scriptCollection; }
		}

		public WidgetManager GuiManager
		{
			get { return guiManager; }
			// Each assignment also publishes the manager to Lua as the global guiManager.
			set
			{
				guiManager = value;
				PushValue(new LuaValue(guiManager), 0);
				Lua.SetGlobal("guiManager");
			}
		}
	}
}
