using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using System.IO;
using Exception = System.Exception;
using Ui = WidgetGenerator.Parsing.UiWidget;


namespace WidgetGenerator
{
    /// <summary>
    /// Which list the following command-line words belong to.
    /// </summary>
    enum ArgumentState
    {
        None,
        Assemblies,
        Using
    }

    enum CompilerArgumentState
    {
        None,
        Refs,
        Using,
        Files,
        Directory
    }

    /// <summary>
    /// The command line. "generate" writes the C# of each .ui and .flow file next to it and checks
    /// the result by compiling it in memory with the other files; "compile" builds an assembly.
    /// A word "-name" naming a member of ArgumentState or CompilerArgumentState switches the list
    /// the following words go to. Errors are printed and give exit code 1.
    /// </summary>
    public static class Program
    {
        private const string usage =
@"WidgetGenerator.exe generate <contextType> <namespace> <file> ... [-assemblies <assembly> ...] [-using <namespace> ...]
WidgetGenerator.exe compile <contextType> <namespace> <out.dll> [-refs <assembly> ...] [-using <namespace> ...] [-files <file> ...] [-directory <dir> ...]";

        public static int Main(string[] args)
        {
            try
            {
                if (args.Length > 0 && args[0] == "generate")
                {
                    var lists = ParseArguments<ArgumentState>(args);
                    var words = lists[ArgumentState.None];
                    if (words.Count > 2)
                    {
                        GuiCompiler.FromFiles(words[0], words[1], lists[ArgumentState.Assemblies], lists[ArgumentState.Using], words.Skip(2).ToList());
                        return 0;
                    }
                }
                else if (args.Length > 0 && args[0] == "compile")
                {
                    var lists = ParseArguments<CompilerArgumentState>(args);
                    var words = lists[CompilerArgumentState.None];
                    if (words.Count == 3)
                    {
                        var files = lists[CompilerArgumentState.Files];
                        foreach (var dir in lists[CompilerArgumentState.Directory])
                        {
                            files.AddRange(GuiCompiler.SourcesIn(dir));
                        }
                        GuiCompiler.FromFiles(words[0], words[1], lists[CompilerArgumentState.Refs], lists[CompilerArgumentState.Using], Path.GetFullPath(words[2]), false, files);
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Console.Error.WriteLine(usage);
            return 1;
        }

        /// <summary>
        /// The words after the mode, by state; words before the first switch are under None.
        /// </summary>
        private static Dictionary<T, List<string>> ParseArguments<T>(string[] args) where T : struct
        {
            var lists = Enum.GetValues(typeof(T)).Cast<T>().ToDictionary(s => s, s => new List<string>());
            var state = default(T);
            foreach (var arg in args.Skip(1))
            {
                T next;
                if (arg.Length > 1 && arg[0] == '-' && char.IsLetter(arg[1]) && Enum.TryParse(arg.Substring(1), true, out next))
                {
                    state = next;
                }
                else
                {
                    lists[state].Add(arg);
                }
            }
            return lists;
        }
    }

}
