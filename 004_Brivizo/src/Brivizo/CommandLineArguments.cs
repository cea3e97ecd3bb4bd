using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brivizo
{
    /// <summary>
    /// Parser code that does an excellent job of parsing a string into a list of arguments following
    /// all of the Windows rules. http://www.windowsdevcenter.com/pub/a/oreilly/windows/news/crynwr_0801.html
    /// Also supports *nix & MacOSX: List&lt;String&gt; args = CommandLineArguments.Parse(tbCommand.Text);
    /// </summary>
    public static class CommandLineArguments
    {
        /// <summary>
        /// Parses the specified arguments. Also supports *nix & MacOSX:
        /// List&lt;String&gt; args = CommandLineArguments.Parse(tbCommand.Text);
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns></returns>
        public static List<String> Parse(String arguments = null)
        {
            return Parse(false, arguments);
        }

        /// <summary>
        /// Parses the specified arguments.
        /// </summary>
        /// <param name="allowEscapedDoubleQuotes">if set to <c>true</c> [allow escaped double quotes].
        /// Setting this to false will parse the Microsoft C/C++ (and Windows API) way.
        /// Setting this to true will parse the Unix way. We should always set this to false.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns></returns>
        public static List<String> Parse(Boolean allowEscapedDoubleQuotes, String arguments = null)
        {
            // When no text is given, the process command line is used and its first entry, the
            // executable, is dropped.
            Boolean usingEnvCmdLine = false;
            if (arguments == null)
            {
                arguments = Environment.CommandLine;
                usingEnvCmdLine = true; // We want to strip off the command line exe name.
            }
            List<String> res = new List<string>();
            // The trailing "+ allows doubled closing quotes to match. With escaping on, \" inside
            // quotes stays part of the argument.
            const string Quotes = "\"((\\\\\"|[^\"])*)\"+|[^\\s]+";
            const string NoQuotes = "\"([^\"]*)\"+|[^\\s]+";
            Regex re = new Regex(allowEscapedDoubleQuotes ? Quotes : NoQuotes);
            foreach (Match m in re.Matches(arguments))
            {
                if (m.Success)
                {
                    String val; // If the arg is quoted...
                    if (m.Groups[1].Success)
                    {
                        // ...strip off the surrounding quotes.
                        if (allowEscapedDoubleQuotes)
                        {
                            val = m.Groups[1].Value.Replace(@"\" + '"', "\"");
                        }
                        else
                        {
                            val = m.Groups[1].Value;
                        }
                    }
                    else
                    {
                        // Unquoted arguments run up to whitespace, so quotes in the middle of a
                        // token are kept literally.
                        val = m.Groups[0].Value.Trim();
                    }
                    res.Add(val);
                }
            }
            // .NET 2.0-3.0 doesn't have the fix for http://support.microsoft.com/kb/891067, so we do it ourselves.
            if (usingEnvCmdLine)
            {
                res.RemoveAt(0);
            }
            return res;
        }
    }
}
