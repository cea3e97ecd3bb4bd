/*
 * Builds an assembly from widget sources. Each .ui file is turned into a same-named .cs file by
 * CodeGenerator, and each .flow file by FlowScript. All resulting sources are then compiled with
 * the CodeDom C# provider. Compiler errors are collected, with paths made relative to the entry
 * assembly's directory where possible, and raised together in a GuiCompilationException. All
 * FromFiles overloads funnel into the last one, with no output file and isJs false where those are
 * not given.
 */
using System;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brivizo.Gui.FlowLang;
using Brivizo.Gui;

namespace WidgetGenerator
{
    public static class GuiCompiler
    {
        public static Assembly FromFiles(string contextType, string guiNamespace, List<string> assemblies, List<string> namespaces, List<string> files)
        {
            return FromFiles(contextType, guiNamespace, assemblies.ToArray(), namespaces, files.ToArray());
        }

        public static Assembly FromFiles(string contextType, string guiNamespace, List<string> assemblies, List<string> namespaces, string outFile, bool isJs, List<string> files)
        {
            return FromFiles(contextType, guiNamespace, assemblies.ToArray(), namespaces, outFile, isJs, files.ToArray());
        }

        public static Assembly FromFiles(string contextType, string guiNamespace, List<string> assemblies, List<string> namespaces, params string[] files)
        {
            return FromFiles(contextType, guiNamespace, assemblies.ToArray(), namespaces, null, false, files);
        }

        public static Assembly FromFiles(string contextType, string guiNamespace, List<string> assemblies, List<string> namespaces, string outFile, bool isJs, params string[] files)
        {
            return FromFiles(contextType, guiNamespace, assemblies.ToArray(), namespaces, outFile, isJs, files);
        }

        public static Assembly FromFiles(string contextType, string guiNamespace, string[] assemblies, List<string> namespaces, params string[] files)
        {
            return FromFiles(contextType, guiNamespace, assemblies, namespaces, null, false, files);
        }

        /// <summary>
        /// The .ui, .flow and .cs files under dir. A .cs file beside a .ui or .flow file of the same
        /// name is that file's output, written anew, so it is left out.
        /// </summary>
        public static IEnumerable<string> SourcesIn(string dir)
        {
            var extensions = new[] { ".ui", ".flow", ".cs" };
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                // The extension is lowercased, so ".UI" and ".Cs" are also picked up.
                if (extensions.Contains(ext) && !(ext == ".cs" && (File.Exists(Path.ChangeExtension(file, ".ui")) || File.Exists(Path.ChangeExtension(file, ".flow")))))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Each source's output .cs is written or overwritten before compiling, and that .cs path
        /// replaces the source in the list. For example, "menu.ui" becomes "menu.cs". Files with
        /// other extensions are compiled as given.
        /// </summary>
        public static Assembly FromFiles(string contextType, string guiNamespace, string[] assemblies, List<string> namespaces, string outFile, bool isJs, params string[] files)
        {
            string[] sources = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".ui")
                {
                    string file2 = file;
                    file = file.Substring(0, file.Length - ext.Length) + ".cs";
                    File.WriteAllText(file, CodeGenerator.CodeFromFile(file2, contextType, guiNamespace, namespaces));
                }
                else if (ext == ".flow")
                {
                    string file2 = file;
                    file = file.Substring(0, file.Length - ext.Length) + ".cs";
                    FlowScript.CompileScript(file2, file, contextType);
                }
                sources[i] = file;
            }

            var args = new CompilerParameters(assemblies);
            args.IncludeDebugInformation = false;
            args.GenerateExecutable = false;
            // With a null or empty outFile the assembly is built in memory. Otherwise it is
            // written to outFile.
            args.GenerateInMemory = String.IsNullOrEmpty(outFile);
            args.OutputAssembly = outFile;

            CodeDomProvider provider;
            if (isJs)
            {
                provider = CodeDomProvider.CreateProvider(
                    "CSharp",
                    new Dictionary<string, string>
                {
                    { "CompilerVersion", "v2.0" }
                }
                );
                // /nostdlib stops the compiler from referencing mscorlib automatically, so the
                // assemblies list must supply the core library.
                args.CompilerOptions = "/nostdlib";
            }
            else
            {
                provider = CodeDomProvider.CreateProvider("CSharp");
            }

            var result = provider.CompileAssemblyFromFile(
                args,
                sources
            );

            var errors = new List<Brivizo.Gui.GuiCompilationException.CompilerError>();

            StringWriter s = new StringWriter();
            // Both sides are normalized and lowercased, so the prefix test ignores case and
            // separator style.
            string rootDir = Brivizo.Platform.NormalizePath(Brivizo.Platform.GetDirectory(Assembly.GetEntryAssembly().Location)).ToLowerInvariant();
            foreach (CompilerError error in result.Errors)
            {
                string fileName = error.FileName;
                try
                {
                    if (Brivizo.Platform.NormalizePath(fileName).ToLowerInvariant().StartsWith(rootDir))
                    {
                        // A path that cannot be normalized throws, and the catch keeps the
                        // original name.
                        fileName = fileName.Substring(rootDir.Length);
                    }
                } catch {}

                errors.Add(new Brivizo.Gui.GuiCompilationException.CompilerError(error.IsWarning, error.ErrorNumber, error.ErrorText, fileName, error.Line, error.Column));
                // Warnings are recorded in the list but left out of the message text.
                if (!error.IsWarning)
                {
                    s.WriteLine("{0} (line {1}, col {2}): error {3}: {4}", fileName, error.Line, error.Column, error.ErrorNumber, error.ErrorText);
                }
            }

            string errorText = s.ToString();
            // Only errors produce text, so warnings alone never cause the exception and the
            // compiled assembly is returned.
            if (errorText.Length > 0)
            {
                throw new Brivizo.Gui.GuiCompilationException(errorText, errors);
            }

            return result.CompiledAssembly;
        }
    }
}
