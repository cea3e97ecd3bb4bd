/*
 * Turns a FlowLang source string into a flat list of tokens, one character-driven step at a time.
 * ReadTokens repeatedly marks the start of a token and calls ReadToken, which consumes at least
 * one character and dispatches to String, Word or ReadComment. Every token's text is cut from
 * Source between start and current, so those two cursors, the line counter and the startOfLine
 * flag are state shared by all the methods. Whitespace and linebreaks are kept as tokens, a
 * carriage return and whole-line comments are dropped, and the list ends with an EOF token.
 */
using System;
using System.Collections.Generic;
using Brivizo.Gui.FlowLang.Parsing;

namespace Brivizo.Gui.FlowLang.Lexing
{
    public class Lexer
    {
        public readonly string Source;

        /// <summary>
        /// Index of the first character of the token being read; AddToken slices from here to
        /// current.
        /// </summary>
        private int start = 0;
        private int current = 0;
        private int line = 0;
        /// <summary>
        /// True while only spaces, tabs or carriage returns have been read on the current line;
        /// this decides whether "//" opens a comment.
        /// </summary>
        private bool startOfLine;

        /// <summary>
        /// Filled by AddToken in source order and returned as-is by ReadTokens.
        /// </summary>
        private List<Token> tokens = new List<Token>();

        public static readonly Dictionary<string, KeywordType> Keywords = new Dictionary<string, KeywordType> {
            { "flow", KeywordType.FLOW },
            { "namespace", KeywordType.NAMESPACE },
            { "actions", KeywordType.ACTIONS },
            { "view", KeywordType.VIEW },
            { "func", KeywordType.FUNC },
            { "dialog", KeywordType.DIALOG },
        };

        public Lexer(string source)
        {
            Source = source;
            line = 1;
        }

        public List<Token> ReadTokens()
        {
            // Set before the loop so a comment on the very first line is recognised.
            startOfLine = true;
            while (!EndOfFile)
            {
                start = current;
                ReadToken();
            }

            tokens.Add(new Token(TokenType.EOF, "", null, line, false, KeywordType.IDENT));
            return tokens;
        }

        public void ReadToken()
        {
            bool wasStartOfLine = startOfLine;
            startOfLine = false;

            var c = Advance();
            switch (c)
            {
                case '(': AddToken(TokenType.LEFT_PAREN); break;
                case ')': AddToken(TokenType.RIGHT_PAREN); break;
                case '{': AddToken(TokenType.LEFT_BRACE); break;
                case '}': AddToken(TokenType.RIGHT_BRACE); break;

                case ',': AddToken(TokenType.COMMA); break;
                case ':': AddToken(TokenType.COLON); break;
                case '=': AddToken(TokenType.EQUALS); break;
                case '.': AddToken(TokenType.PERIOD); break;

                // Produces no token, and keeps the start-of-line state so "\r\n" line endings
                // behave like "\n".
                case '\r':
                    startOfLine = wasStartOfLine;
                    break;

                case '\t':
                case ' ':
                    startOfLine = wasStartOfLine;
                    AddToken(TokenType.WHITESPACE, c.ToStringInvariant());
                    break;

                case '\n': 
                    AddToken(TokenType.LINEBREAK, null);
                    startOfLine = true;
                    line++;
                    break;

                // A slash is a comment only when it is the first non-blank character on its line;
                // otherwise it falls through to Word, so "a//b" yields the words "a" and "/".
                case '/': 
                    if (wasStartOfLine && Peek() == '/')
                    {
                        ReadComment();
                        break;
                    }
                    goto default;

                case '@': // Verbatim string or named word
                    var next = Peek();
                    if (next == '\"')
                    {
                        String(c);
                        break;
                    }
                    else if (IsAlphaNumeric(next))
                    {
                        Word(c);
                        break;
                    }
                    else
                        throw new FlowParseException("Expected string or keyword after verbatim specifier '@'");

                case '\"':
                    String(c);
                    break;

                // Any other character starts a word, e.g. "+abc" becomes one WORD token whose text
                // is "+abc".
                default: Word(c); break;
            }
        }

        public void ReadComment()
        {
            // Stops before the '\n', so the following ReadToken still emits the LINEBREAK and
            // advances the line counter.
            while (!EndOfFile && Peek() != '\n')
            {
                Advance();
            }
        }

        public void String(char c)
        {
            // The token text keeps the '@', both quotes and escape sequences exactly as written;
            // nothing is unescaped here.
            var isVerbatim = c == '@';
            System.Text.StringBuilder word = new System.Text.StringBuilder();
            word.Append(c);
            if (isVerbatim)
            {
                // ReadToken has already peeked a quote after '@', so this Advance cannot run past
                // the end.
                c = Advance();
                if (c != '\"')
                {
                    throw new FlowParseException("Expected string after verbatim specifier '@'");
                }
                word.Append(c);
            }

            while (!EndOfFile)
            {
                c = Advance();
                word.Append(c);

                // Escaped quote?
                if (isVerbatim)
                {
                    // In a verbatim string a doubled quote is an escaped quote: both are appended
                    // and scanning continues.
                    if (c == '\"' && Peek() == '\"')
                    {
                        word.Append(Advance());
                        continue;
                    }
                }
                else
                {
                    // A backslash swallows the next character, so \" does not end the string.
                    if (c == '\\' && !EndOfFile)
                    {
                        word.Append(Advance());
                        continue;
                    }
                }

                // Actual close string?
                if (c == '\"') break;
            }

            // If the source ends before a closing quote, the token holds whatever was read.
            AddToken(TokenType.STRING, word.ToString());
        }

        public void Word(char c)
        {
            // True for words starting with a letter, underscore or '@', false for digits and other
            // characters; e.g. "x1" gives true, "5" gives false.
            bool isVerbatim = IsAlpha(c) || c == '@';

            while (IsAlphaNumeric(Peek())) Advance();
            var value = Source.Substring(start, current - start);

            // Check if it is a keyword
            KeywordType keywordType;
            if (!Keywords.TryGetValue(value, out keywordType))
            {
                keywordType = KeywordType.IDENT;
            }

            AddToken(TokenType.WORD, value, isVerbatim, keywordType);
        }

        public bool IsAlpha(char c)
        {
            return 
                (c >= 'A' && c <= 'Z') ||
                (c >= 'a' && c <= 'z') ||
                c == '_';
        }

        public bool IsAlphaNumeric(char c)
        {
            return IsDigit(c) || IsAlpha(c);
        }

        public bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        public bool Match(char expected)
        {
            if (EndOfFile) return false;
            if (Source[current] != expected) return false;

            current++;
            return true;
        }

        public char Peek()
        {
            if (EndOfFile) return '\0';
            return Source[current];
        }

        public char PeekNext()
        {
            if (current + 1 >= Source.Length) return '\0';
            return Source[current + 1];
        }

        /// <summary>
        /// No bounds check; every caller tests EndOfFile or peeks first.
        /// </summary>
        public char Advance()
        {
            return Source[current++];
        }

        public void AddToken(TokenType type)
        {
            AddToken(type, null, false, KeywordType.IDENT);
        }

        public void AddToken(TokenType type, object literal)
        {
            AddToken(type, literal, false, KeywordType.IDENT);
        }

        public void AddToken(TokenType type, object literal, bool isKeyword, KeywordType keywordType)
        {
            // Because ReadTokens resets start before each token, the text covers exactly the
            // characters this token consumed.
            var text = Source.Substring(start, current - start);
            if (text == "\n") text = null; // no need to preserve linebreaks in text
            tokens.Add(new Token(type, text, literal, line, isKeyword, keywordType));
        }

        public bool EndOfFile { get { return current >= Source.Length; } }
    }
}
