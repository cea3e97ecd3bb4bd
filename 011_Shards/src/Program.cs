/*
 * Entry point that copies console output to shards.log, reads command-line switches into static
 * settings and starts the framework, which calls Loaded to run the game container. A fatal error
 * caught in Loaded is printed and rethrown. The unhandled-exception handler writes
 * crash_unhandled.log only when that catch has not already run.
 */
using System;
using System.IO;
using Brivizo;
using Shards.Environment;

namespace Shards
{
    internal class Program
    {
        private static bool debug;
        private static bool exceptionHandled;
        private static object exceptionLock = new object();

        private static void Main()
        {
            // Registered first, so failures during setup also reach the crash log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                // If the log file cannot be opened, the exception is swallowed and output stays on
                // the plain console.
                SetConsoleOut();
            }
            catch
            {

            }

            var args = CommandLineArguments.Parse();

            for (int i = 0; i < args.Count; i++)
            {
                string arg = args[i];

                if (string.Equals(arg, "-unsafe", StringComparison.InvariantCultureIgnoreCase))
                {
                    AssemblyLoader.TrustAll = true;

                    Console.WriteLine("-unsafe: skipping assembly file loading security checks");
                }
                else if (string.Equals(arg, "-debug", StringComparison.InvariantCultureIgnoreCase))
                {
                    debug = true;

                    Console.WriteLine("-debug: not catching exceptions");
                }
                else if (string.Equals(arg, "-chunksize", StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    // The switch always consumes the next argument. A value that does not parse
                    // leaves Chunk.Size unchanged and is still skipped.
                    if (i + 1 < args.Count && Calc.TryParseInt(args[i + 1], out value))
                    {
                        Chunk.Size = value;

                        Console.WriteLine("-chunksize " + value);
                    }

                    i++;
                }
            }

            BrivizoFramework.Init(Loaded);
        }

        private static void SetConsoleOut()
        {
            var stream = new FileStream("shards.log", FileMode.Create, FileAccess.Write);
            var writer = new ConsoleWriter(stream, Console.Out);
            // Wrapped so that writes from several threads are serialized through one writer.
            var synced = TextWriter.Synchronized(writer);

            Console.SetOut(synced);
        }

        private static void Loaded()
        {
            Action action = () =>
            {
                using (var container = new Container())
                    container.Run();
            };

            // With -debug the exception is not caught here, so it reaches the unhandled handler
            // and its crash log.
            if (debug)
            {
                action();

                return;
            }

            try
            {
                action();
            }
            catch (Exception ex)
            {
                // The flag is set under the handler's own lock, so the rethrow below does not also
                // write a crash log.
                lock (exceptionLock)
                {
                    exceptionHandled = true;
                }

                Console.WriteLine("Fatal runtime error, terminating");
                Console.WriteLine(ex);

                throw;
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            lock (exceptionLock)
            {
                if (!exceptionHandled)
                {
                    using (var file = new FileStream("crash_unhandled.log", FileMode.Create))
                    {
                        using (var stream = new StreamWriter(file))
                        {
                            stream.WriteLine("An unhandled exception occurred in AppDomain:");

                            var ex = (Exception)args.ExceptionObject;

                            stream.WriteLine(ex.ToString());
                        }
                    }
                }
            }
        }
    }
}
