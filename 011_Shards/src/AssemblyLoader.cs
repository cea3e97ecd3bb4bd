/*
 * Loads a plugin assembly from a file and creates an instance of its one exported class that
 * implements the requested interface. Loaded assemblies are cached by path, so later calls for the
 * same file reuse the assembly but construct a new instance each time. TrustAll picks between
 * LoadFrom and UnsafeLoadFrom for files not yet cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Shards
{
    public static class AssemblyLoader
    {
        static AssemblyLoader()
        {
            loadedAssemblies = new Dictionary<string, Assembly>();
        }

        public static TInterface FromAssembly<TInterface>(string file, params object[] args) where TInterface : class
        {
            Assembly assembly;

            // The key is the path string exactly as passed, so two spellings of one file load
            // twice. A cached assembly keeps the load mode it first got.
            if (!loadedAssemblies.TryGetValue(file, out assembly))
            {
                if (!AssemblyLoader.TrustAll)
                {
                    try
                    {
                        assembly = Assembly.LoadFrom(file);
                    }
                    catch (FileLoadException)
                    {
                        // Only a FileLoadException gets this guidance; any other load error
                        // propagates unchanged.
                        throw new FileLoadException("Unable to load assembly from file '" + file + "'. This may be because it was downloaded from the internet. Unblock the file or run the game with -unsafe to bypass security checks. For information on how to unblock files see https://blogs.msdn.microsoft.com/delay/p/unblockingdownloadedfile/");
                    }
                }
                else
                {
                    assembly = Assembly.UnsafeLoadFrom(file);
                }

                loadedAssemblies[file] = assembly;
            }

            Type type = null;

            foreach (var loadedType in assembly.ExportedTypes)
            {
                if (loadedType.IsClass && typeof(TInterface).IsAssignableFrom(loadedType))
                {
                    // A second match is an error, not a choice, so each plugin must export exactly
                    // one implementing class.
                    if (type != null)
                    {
                        throw new Exception("Multiple " + typeof(TInterface).Name + " classes detected in assembly " + file);
                    }

                    type = loadedType;
                }
            }

            if (type == null)
            {
                throw new Exception("No " + typeof(TInterface).Name + " class found in assembly " + file);
            }

            try
            {
                // Activator picks the constructor matching args; with no args that is the
                // parameterless one. Any failure is rewrapped, keeping the inner exception.
                return (TInterface)Activator.CreateInstance(type, args);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not instantiate " + typeof(TInterface).Name + " instance from class " + type.Name + " in assembly " + file + ": " + ex.Message, ex);
            }
        }

        public static bool TrustAll { get; set; }

        private static Dictionary<string, Assembly> loadedAssemblies;
    }
}
