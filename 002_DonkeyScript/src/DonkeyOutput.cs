/*
 * Writes script values to the console or debug output, turning the first argument into text
 * through ToStringJS; with several arguments that text becomes a String.Format pattern and the
 * rest fill its placeholders.
 */
using System;

namespace DonkeyScript
{
    public static class DonkeyOutput
    {
        public static void writeLine(params object[] args) {
            // An empty call still prints a blank line.
            if (args.Length == 0) {
                System.Console.WriteLine("");
                return;
            }
            if (args.Length == 1) {
                System.Console.WriteLine(args[0].ToStringJS());
                return;
            }

            // Shifts the remaining arguments down by one so args2[0] fills {0}; for example
            // writeLine("{0}-{1}", 1, 2) prints 1-2.
            var args2 = new object[args.Length - 1];
            for(int i = 1; i < args.Length; ++i) {
                args2[i - 1] = args[i];
            }
            System.Console.WriteLine(String.Format(args[0].ToStringJS(), args2));
        }

        /// <summary>
        /// Like writeLine, to the debug output; a call without arguments writes nothing.
        /// </summary>
        public static void debugWriteLine(params object[] args) {
            if (args.Length == 0)
                return;
            if (args.Length == 1) {
                System.Diagnostics.Debug.WriteLine(args[0].ToStringJS());
                return;
            }

            var args2 = new object[args.Length - 1];
            for(int i = 1; i < args.Length; ++i) {
                args2[i - 1] = args[i];
            }
            System.Diagnostics.Debug.WriteLine(String.Format(args[0].ToStringJS(), args2));
        }
    }
}
