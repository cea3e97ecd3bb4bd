/*
 * Splits text into Word tokens. GetMatches scans the text and returns only token lengths. Split
 * walks those lengths in order to build Words that point back into the source string, each classed
 * as newline, whitespace or word.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Text
{
    public readonly struct Word
    {
        public readonly string Text;
        public readonly int   Index;
        public readonly int   Length;
        public readonly WordType Type;

        public Word(string text, int index, int length, WordType type)
        {
            Text   = text;
            Index  = index;
            Length = length;
            Type   = type;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// The substring is built on each access; Text keeps the whole source string.
        /// </summary>
        public string Value { get { return Text.Substring( Index, Length ); } }
    }

    public static class Words
    {
        public static List<Word> Split(string text, bool allowMarkup = true)
        {
            var result = new List<Word>();
            if ( text == null )
                return result;

            var i = 0;
            foreach ( var length in GetMatches( text, allowMarkup ) )
            {
                // Tokens come out back to back from position 0, so i is always the first character
                // of the current token.
                if ( text[i] == '\n' || text[i] == '\r' )
                    result.Add( new Word( text, i, length, WordType.Newline ) );
                else if ( text[i] == ' ' || text[i] == '\t' )
                    result.Add( new Word( text, i, 1, WordType.Whitespace ) );
                else
                    result.Add( new Word( text, i, length, WordType.Word ) );
                i += length;
            }

            return result;
        }

        private static List<int> GetMatches(string text, bool allowMarkup)
        {
            var result = new List<int>();
            int last = 0;
            for ( int i = 0; i < text.Length; i++ )
            {
                var c = text[i];
                if ( allowMarkup && c == '\x06' )
                {
                    var markup = Markup.Read( text, i );
                    if ( markup != null )
                    {
                        i += markup.Length - 1;
                        continue;
                    }
                }

                switch ( c )
                {
                    default: continue;
                    // Vertical tab and form feed stay inside tokens like ordinary characters.
                    case '\v': continue;
                    case '\f': continue;
                    case '\r':
                        if ( i - last > 0 )
                            result.Add( i - last );
                        // "\r\n" becomes one token of length 2, and a lone '\r' one of length 1.
                        if ( i + 1 < text.Length )
                            if ( text[ i + 1 ] == '\n' )
                            {
                                result.Add( 2 );
                                i++;
                            }
                            else
                                result.Add( 1 );
                        else
                            result.Add( 1 );
                        last = i + 1;
                        break;

                    case '\t':
                    case '\n':
                    case ' ':
                    // Each separator, including '-', ends the pending run and becomes its own
                    // 1-character token: "ab-cd ef" yields lengths 2, 1, 2, 1, 2, so the hyphen is
                    // a Word and the space a Whitespace.
                    case '-':
                        if ( i - last > 0 )
                            result.Add( i - last );
                        result.Add( 1 );
                        last = i + 1;
                        break;
                }
            }
            if ( text.Length - last > 0 )
                result.Add( text.Length - last );
            return result;
        }
    }
}
