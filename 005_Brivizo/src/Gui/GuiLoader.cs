using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brivizo.Gui.FlowLang;
using WidgetGenerator;

namespace Brivizo.Gui
{
	/// <summary>
	/// Builds a GUI at run time from the .ui layouts, .flow scripts and .cs files of a folder,
	/// compiled in memory through WidgetGenerator's GuiCompiler against Assemblies, with Namespaces
	/// imported by the generated code and the classes in guiNamespace. The generated widgets cast
	/// the context to its own class. Reload builds the GUI anew when a source has changed.
	/// </summary>
	public class GuiLoader<T> : IDisposable where T : class
	{
		private readonly IGuiContext context;
		private readonly string folder;
		private readonly string guiNamespace;
		private Dictionary<string, DateTime> sources;

		public GuiLoader(IGuiContext context, string folder, string guiNamespace)
		{
			this.context = context;
			this.folder = folder;
			this.guiNamespace = guiNamespace;
			this.Assemblies = new List<string>();
			this.Namespaces = new List<string>();
		}

		public List<string> Assemblies { get; set; }
		public List<string> Namespaces { get; set; }

		/// <summary>
		/// The GUI built by the last load that succeeded; null before one.
		/// </summary>
		public T Observer { get; private set; }

		/// <summary>
		/// Compiles the folder and takes the GUI from the assembly (see CreateGui). The new GUI
		/// replaces the one before, which is disposed; on any error (a GuiCompilationException for
		/// code that does not compile) the one before stays. The assembly becomes the one flows and
		/// widgets are looked up in.
		/// </summary>
		public void LoadGui()
		{
			sources = ReadSources();
			var assembly = GuiCompiler.FromFiles(context.GetType().FullName.Replace('+', '.'), guiNamespace, Assemblies, new List<string>(Namespaces), sources.Keys.ToList());
			var gui = CreateGui(assembly, context);
			FlowState.Assembly = assembly;

			var old = Observer as IDisposable;
			Observer = gui;
			if (old != null)
			{
				old.Dispose();
			}
		}

		/// <summary>
		/// Loads the GUI again when a source of the folder was added, removed or written since the
		/// last load. A failed load is reported on the console and keeps the GUI before; it is not
		/// tried again until a source changes.
		/// </summary>
		public void Reload()
		{
			var now = ReadSources();
			if (sources != null && now.Count == sources.Count && now.All(s => sources.ContainsKey(s.Key) && sources[s.Key] == s.Value))
			{
				return;
			}
			try
			{
				LoadGui();
			}
			catch (Exception e)
			{
				Console.WriteLine("GUI not reloaded: " + e.Message);
			}
		}

		private Dictionary<string, DateTime> ReadSources()
		{
			return GuiCompiler.SourcesIn(folder).ToDictionary(file => file, file => System.IO.File.GetLastWriteTimeUtc(file));
		}

		/// <summary>
		/// The GUI of an assembly: the public static Main of a class marked [GuiEntryPoint], called
		/// with the context, or else the only public class that is a T, made with the context.
		/// </summary>
		public static T CreateGui(Assembly assembly, IGuiContext context)
		{
			var types = assembly.GetExportedTypes();
			foreach (var type in types.Where(t => t.IsDefined(typeof(GuiEntryPointAttribute), false)))
			{
				var main = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Main" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(context));
				if (main != null)
				{
					var result = main.Invoke(null, new object[] { context }) as T;
					if (result == null)
					{
						throw new TypeReflectionException(type.FullName + ".Main did not return a " + typeof(T).Name);
					}
					return result;
				}
			}

			var guis = types.Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).ToList();
			if (guis.Count != 1)
			{
				throw new TypeReflectionException((guis.Count == 0 ? "No " : "Multiple ") + typeof(T).Name + " classes and no [GuiEntryPoint] Main in " + assembly.GetName().Name);
			}
			return (T)Activator.CreateInstance(guis[0], context);
		}

		/// <summary>
		/// Disposes the GUI.
		/// </summary>
		public void Dispose()
		{
			var old = Observer as IDisposable;
			Observer = null;
			if (old != null)
			{
				old.Dispose();
			}
		}
	}
}
