/*
 * Wraps the .NET regular expression engine behind an interface with lastIndex and global-flag
 * behaviour. It returns its own Match objects, which hold the matched text, its position and the
 * group values as plain strings. Exec and Test advance LastIndex only for a global pattern, Match
 * enumerates every match, and Replace and Remove rebuild the input around those matches.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Brivizo.Text
{
    public class Match
    {
        public readonly bool Success;
        public readonly string Value;
        public readonly string[] Groups;
        public readonly int Index;
        public readonly int Length;

        public static implicit operator string(Match match) { return match.Value; }

        /// <summary>
        /// A failed or null match leaves Value null, Index -1 and Groups empty; Groups[0] holds the
        /// whole matched text.
        /// </summary>
        public Match(System.Text.RegularExpressions.Match match)
        {
            if ( match == null || !match.Success )
            {
                Success = false;
                Groups = new string[0];
                Index = -1;
                Length = 0;
                return;
            }

            Value = match.Value;
            Index = match.Index;
            Length = Value.Length;

            Groups = new string[match.Groups.Count];
            for ( int i = 0; i < Groups.Length; i++ )
                Groups[i] = match.Groups[i].Value;

            Success = true;
        }

        /// <summary>
        /// results[0] is taken as the matched text, and the whole array as the groups.
        /// </summary>
        public Match(int index, string[] results)
        {
            if ( results == null || results.Length == 0 )
            {
                Success = false;
                Groups = new string[0];
                Index = -1;
                Length = 0;
                return;
            }

            Value = results[0];
            Index = index;
            Length = Value.Length;
            Groups = results;

            Success = true;
        }
    }

    public class Regex
    {
        private System.Text.RegularExpressions.Regex regex;
        private bool global;
        public string Source { get { return regex.ToStringInvariant(); } }
        public int LastIndex { get; set; }

        public Regex(string pattern, RegexFlags flags = RegexFlags.None)
        {
            // CultureInvariant is always set; Global is not a .NET option and is only kept for
            // Exec.
            regex = new System.Text.RegularExpressions.Regex( pattern, System.Text.RegularExpressions.RegexOptions.CultureInvariant | (flags.HasFlag( RegexFlags.IgnoreCase ) ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : 0) | (flags.HasFlag( RegexFlags.Multiline ) ? System.Text.RegularExpressions.RegexOptions.Multiline : 0) | (flags.HasFlag( RegexFlags.Compiled ) ? System.Text.RegularExpressions.RegexOptions.Compiled : 0) );
            global = flags.HasFlag( RegexFlags.Global );
        }

        public void Compile()
        {
            regex = new System.Text.RegularExpressions.Regex( regex.ToStringInvariant(), regex.Options | System.Text.RegularExpressions.RegexOptions.Compiled );
        }

        public Match Exec(string input)
        {
            System.Text.RegularExpressions.Match result;

            if ( global )
            {
                // A global search resumes at LastIndex and moves it to the end of the match. A
                // failed .NET match reports Index 0 and Length 0, which returns LastIndex to 0, so
                // the next call starts over.
                result = regex.Match( input, LastIndex );
                LastIndex = result.Index + result.Length;
            }
            else
            {
                // A non-global search always starts at 0 and leaves LastIndex at 0.
                LastIndex = 0;
                result = regex.Match( input );
            }

            return result.Success ? new Match( result ) : new Match( -1, null );
        }

        public bool Test(string input)
        {
            return Exec( input ).Success;
        }

        public IEnumerable<Match> Match(string input)
        {
            // Because this is an iterator, the reset runs only when enumeration starts; all
            // matches are returned whatever the global flag.
            LastIndex = 0;

            foreach ( System.Text.RegularExpressions.Match match in regex.Matches( input ) )
                yield return new Match( match );
        }

        public string Remove(string input)
        {
            return Replace( input, ReplaceEmpty );
        }

        private string ReplaceEmpty(Match match)
        {
            return null;
        }

        /// <summary>
        /// Text between matches is copied unchanged, and each match is swapped for the replacer's
        /// result; a null or empty result deletes the match, so removing \d+ from "a1b22c" gives
        /// "abc".
        /// </summary>
        public string Replace(string input, Func<Match,string> replacer)
        {
            var copy = new System.Text.StringBuilder();
            var last = 0;
            foreach ( var match in Match( input ) )
            {
                if ( match.Index > last )
                    copy.Append( input.Substring( last, match.Index - last ) );
                last = match.Index + match.Length;

                var replace = replacer( match );
                if ( !string.IsNullOrEmpty( replace ) )
                    copy.Append( replace );
            }
            if ( input.Length - last > 0 )
                copy.Append( input.Substring( last, input.Length - last ) );
            return copy.ToStringInvariant();
        }
    }
}
