/*
 * Recursive-descent parser that turns the lexer's token list into a FlowScript. Parse loops over
 * top-level statements, sending the flow keyword to Name, the namespace keyword to Namespace and a
 * bare identifier to View. View reads an actions block and hands each entry to Action, which picks
 * ActionView or ActionFunc by keyword. Every method moves one shared cursor, current, through
 * Match, Check, Advance and Consume, and all write into Script, which exists only once Parse has
 * started. CurrentNamespace persists, so a namespace statement applies to every view after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brivizo.Gui.FlowLang.Lexing;

namespace Brivizo.Gui.FlowLang.Parsing {
    /// <summary>
    /// Parse error; the token overloads append the token's line number to the message.
    /// </summary>
    public class FlowParseException : Exception {
        public FlowParseException(string message)
            : base(message) {
        }

        public FlowParseException(Token token)
            : base(string.Format("Invalid syntax, line {0}", token.Line)) {
        }

        public FlowParseException(Token token, string message)
            : base(string.Format("{0}, line {1}", message, token.Line)) {
        }

        public FlowParseException(Token token, string message, Exception innerException)
            : base(string.Format("{0}, line {1}", message, token.Line), innerException) {
        }
    }

    public class Parser {
        public List<Token> Tokens;
        /// <summary>
        /// Index of the next unread token; only Advance moves it.
        /// </summary>
        int current;
        public FlowScript Script;
        public string CurrentNamespace;

        public Parser(List<Token> tokens) {
            Tokens = tokens;
        }

        public void Name() {
            // Spaces before the name are skipped but newlines are not, so the name must sit on the
            // same line as the flow keyword.
            var name = Consume(true, false, TokenType.WORD, KeywordType.IDENT, "Expected script name");
            Script.Name = name.Lexeme;
        }

        public void Namespace() {
            var value = Consume(true, false, TokenType.WORD, KeywordType.IDENT, "Expected namespace");
            CurrentNamespace = value.Lexeme.Trim();
            
            // Dotted names are rebuilt token by token with no whitespace allowed around the dots;
            // for namespace Ui.Screens the value grows Ui, Ui., Ui.Screens.
            while (Check(TokenType.PERIOD)) {
                CurrentNamespace += Advance().Lexeme;
                var ns2 = Consume(false, false, TokenType.WORD, KeywordType.IDENT, "Expected namespace after '.'");
                CurrentNamespace += ns2.Lexeme;
            }
        }

        /// <summary>
        /// Reads Name [: Class] { actions: { ... } }; the class defaults to the view name and gets
        /// the current namespace prefix, so under namespace Ui, view Main : MainWindow yields
        /// ClassName Ui.MainWindow while the view stays keyed as Main.
        /// </summary>
        public void View() {
            var nameToken = Consume(true, false, TokenType.WORD, KeywordType.IDENT, "Expected view name");
            var viewName = nameToken.Lexeme;
            var clsName = viewName;

            ConsumeWhitespace();
            if (Check(TokenType.COLON)) {
                Advance();
                clsName = Consume(true, true, TokenType.WORD, KeywordType.IDENT, "Expected class name after ':'").Lexeme;
            }

            if (!string.IsNullOrEmpty(CurrentNamespace))
                clsName = CurrentNamespace + "." + clsName;

            var view = new FlowScriptView(viewName, clsName);

            Consume(true, true, TokenType.LEFT_BRACE, "Expected '{' after view '" + viewName + "' definition");
            Consume(true, true, TokenType.WORD, KeywordType.ACTIONS, "Expected actions in view '" + viewName + "'");
            Consume(true, true, TokenType.COLON, "Expected ':' after actions in view '" + viewName + "'");
            Consume(true, true, TokenType.LEFT_BRACE, "Expected '{' after actions in view '" + viewName + "'");
            ConsumeWhitespace();
            // EndOfTokens is tested inside the loop because Check returns false at the end, so a
            // missing '}' would otherwise never stop it.
            while (!Check(TokenType.RIGHT_BRACE)) {
                if (EndOfTokens)
                    throw new FlowParseException("Unexpected end of file");
                var action = Action(viewName);
                // Dictionary.Add throws on a repeated action name within one view, and likewise on
                // a repeated view name below.
                view.Actions.Add(action.Name, action);
                ConsumeWhitespace();
            }
            Consume(true, true, TokenType.RIGHT_BRACE, "Expected '}' after actions in view '" + viewName + "'");
            Consume(true, true, TokenType.RIGHT_BRACE, "Expected '}' after view '" + viewName + "'");
            Script.Views.Add(view.Name, view);

            // The first view in the file becomes the root that the generated Initialize starts
            // from.
            if (Script.Root == null)
                Script.Root = view.Name;
        }

        /// <summary>
        /// Called after the opening '(' is consumed, so depth starts at 1. Every lexeme, whitespace
        /// included, is copied until the matching ')', which is only checked so Action can consume
        /// it. For func(Go(1)) the inner '(' raises depth to 2, its ')' drops it to 1 and is kept,
        /// and the last ')' drops it to 0, ending with Go(1).
        /// </summary>
        public FlowScriptActionFunc ActionFunc(string actionName, string viewName) {
            int blockDepth = 1;
            var contents = new StringBuilder();

            while (blockDepth > 0) {
                if (Match(TokenType.LEFT_PAREN)) {
                    blockDepth += 1;
                    contents.Append(Previous().Lexeme);
                } else if (Check(TokenType.RIGHT_PAREN)) {
                    blockDepth -= 1;
                    if (blockDepth > 0) {
                        Advance();
                        contents.Append(Previous().Lexeme);
                    }
                } else {
                    // Also reached at end of input, since Check returns false there.
                    if (EndOfTokens)
                        throw new FlowParseException("Unexpected end of file in action '" + actionName + "' in view '" + viewName + "'");

                    var tok = Advance();
                    contents.Append(tok.Lexeme);
                }
            }

            return new FlowScriptActionFunc(actionName, contents.ToString());
        }

        /// <summary>
        /// Reads target [, attr = expression]* after the opening '('; the closing ')' is left for
        /// Action to consume.
        /// </summary>
        public FlowScriptActionView ActionView(string actionName, string viewName, bool isDialog = false) {
            var target = Consume(true, true, TokenType.WORD, KeywordType.IDENT, "Expected identifier in action '" + actionName + "' in view '" + viewName + "'").Lexeme;
            FlowScriptActionView action = new FlowScriptActionView(actionName, target, isDialog);

            ConsumeWhitespace();
            while (Match(TokenType.COMMA)) {
                var attr = Consume(true, true, TokenType.WORD, KeywordType.IDENT, "Expected attribute in action '" + actionName + "' in view '" + viewName + "'").Lexeme;
                Consume(true, true, TokenType.EQUALS, "Expected '=' in action '" + actionName + "' in view '" + viewName + "'");

                int blockDepth = 1;
                var expression = new StringBuilder();
                // && binds tighter than ||, so the loop stops at a comma or ')' only at depth 1.
                // For title = Format(a, b) the comma inside is kept because depth is 2, and the
                // outer ')' ends the value Format(a, b).
                while (!Check(TokenType.COMMA, null) && !Check(TokenType.RIGHT_PAREN, null) || blockDepth > 1) {
                    if (EndOfTokens)
                        throw new FlowParseException("Unexpected end of file");

                    var tok = Advance();
                    if (tok.Type != TokenType.RIGHT_PAREN || blockDepth > 1) {
                        if (tok.Type == TokenType.LEFT_PAREN)
                            blockDepth += 1;
                        else if (tok.Type == TokenType.RIGHT_PAREN)
                            blockDepth -= 1;

                        expression.Append(tok.Lexeme);
                    }
                }

                var val = expression.ToString().Trim();
                // A repeated attribute name keeps its last value.
                action.Attributes[attr] = val;
                ConsumeWhitespace();
            }

            return action;
        }

        /// <summary>
        /// Reads name: followed by view(...), func(...) or dialog(...); dialog builds a view action
        /// with IsDialog set.
        /// </summary>
        public FlowScriptAction Action(string viewName) {
            var actionName = Consume(true, true, TokenType.WORD, KeywordType.IDENT, "Expected action name in view '" + viewName + "'").Lexeme;
            Consume(true, true, TokenType.COLON, "Expected ':' after action name in view '" + viewName + "'");
            ConsumeWhitespace();

            FlowScriptAction action;

            if (Match(TokenType.WORD, KeywordType.VIEW)) {
                Consume(true, true, TokenType.LEFT_PAREN, "Expected '(' after view keyword in action '" + actionName + "' in view '" + viewName + "'");
                action = ActionView(actionName, viewName);
                Consume(true, true, TokenType.RIGHT_PAREN, "Expected ')' after view keyword in action '" + actionName + "' in view '" + viewName + "'");
            } else if (Match(TokenType.WORD, KeywordType.FUNC)) {
                Consume(true, true, TokenType.LEFT_PAREN, "Expected '(' after func keyword in action '" + actionName + "' in view '" + viewName + "'");
                action = ActionFunc(actionName, viewName);
                Consume(true, true, TokenType.RIGHT_PAREN, "Expected ')' after func keyword in action '" + actionName + "' in view '" + viewName + "'");
            } else if (Match(TokenType.WORD, KeywordType.DIALOG)) {
                Consume(true, true, TokenType.LEFT_PAREN, "Expected '(' after dialog keyword in action '" + actionName + "' in view '" + viewName + "'");
                action = ActionView(actionName, viewName, true);
                Consume(true, true, TokenType.RIGHT_PAREN, "Expected ')' after dialog keyword in action '" + actionName + "' in view '" + viewName + "'");
            } else {
                // The error shows the offending lexeme when there is one, else the keyword or
                // token type name.
                if (EndOfTokens)
                    throw new FlowParseException("Unexpected end of file");

                var t = Peek();

                if (!string.IsNullOrEmpty(t.Lexeme))
                    throw new FlowParseException(t, "Unexpected '" + t.Lexeme + "' in action '" + actionName + "' in view '" + viewName + "'");
                else
                    throw new FlowParseException(t, "Unexpected token " + (t.IsKeyword ? t.KeywordType.ToStringInvariant() : t.Type.ToStringInvariant()) + " in action '" + actionName + "' in view '" + viewName + "'");
            }

            // Back and Return are rejected only after the action body and its closing ')' have
            // been parsed.
            if ((action.Name == "Back") || (action.Name == "Return"))
                throw new FlowParseException("Reserved action '" + action.Name + "' in view '" + viewName + "'");

            return action;
        }

        /// <summary>
        /// Each call starts a new Script; whitespace and newlines are skipped before every
        /// statement, and input ending after whitespace leaves through the EndOfTokens branch.
        /// </summary>
        public FlowScript Parse() {
            Script = new FlowScript();
            while (!EndOfTokens) {
                ConsumeWhitespace();

                if (Match(TokenType.WORD, KeywordType.FLOW)) {
                    Name();
                } else if (Match(TokenType.WORD, KeywordType.NAMESPACE)) {
                    Namespace();
                } else if (Check(TokenType.WORD, KeywordType.IDENT)) {
                    View();
                } else if (EndOfTokens) {
                    break;
                } else {
                    var t = Peek();

                    if (!string.IsNullOrEmpty(t.Lexeme))
                        throw new FlowParseException(t, "Unexpected '" + t.Lexeme + "'");
                    else
                        throw new FlowParseException(t, "Unexpected token " + (t.IsKeyword ? t.KeywordType.ToStringInvariant() : t.Type.ToStringInvariant()));
                }
            }

            return Script;
        }

        /// <summary>
        /// With newlines false only spaces are skipped, and a NEWLINE token stops the scan.
        /// </summary>
        public void ConsumeWhitespace(bool newlines = true) {
            if (newlines) {
                while (Match(TokenType.WHITESPACE) || Match(TokenType.NEWLINE)) {
                }
            } else {
                while (Match(TokenType.WHITESPACE)) {
                }
            }
        }

        public Token Consume(bool skipWhite, bool skipNewlines, TokenType type, string message) {
            return _Consume(skipWhite, skipNewlines, type, null, message);
        }

        public Token Consume(bool skipWhite, bool skipNewlines, TokenType type, KeywordType kwType, string message) {
            return _Consume(skipWhite, skipNewlines, type, kwType, message);
        }

        /// <summary>
        /// Skips spaces and/or newlines as flagged, then returns the next token if it matches; a
        /// null kwType matches any token of that type, and a mismatch throws with the line of the
        /// token actually found.
        /// </summary>
        Token _Consume(bool skipWhite, bool skipNewlines, TokenType type, KeywordType? kwType, string message) {
            if ((skipWhite) && (skipNewlines)) {
                while (Match(TokenType.WHITESPACE) || Match(TokenType.NEWLINE)) {
                }
            } else if (skipWhite) {
                while (Match(TokenType.WHITESPACE)) {
                }
            } else if (skipNewlines) {
                while (Match(TokenType.NEWLINE)) {
                }
            }

            if (Check(type, kwType))
                return Advance();

            throw new FlowParseException(Peek(), message);
        }

        public bool Match(TokenType type, KeywordType? keyword = null) {
            if (Check(type, keyword)) {
                Advance();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false at end of input; a keyword argument demands a keyword token of that kind,
        /// while without one any token of the given type matches whatever its keyword.
        /// </summary>
        public bool Check(TokenType type, KeywordType? keyword = null) {
            if (EndOfTokens)
                return false;
            else if (keyword != null) {
                var t = Peek();
                return (t.Type == type) && t.IsKeyword && (t.KeywordType == keyword);
            } else
                return Peek().Type == type;
        }

        public Token Peek() {
            return Tokens[current];
        }

        /// <summary>
        /// At end of input the cursor stays put and the last consumed token is returned again.
        /// </summary>
        public Token Advance() {
            if (!EndOfTokens)
                current += 1;

            return Previous();
        }

        public Token Previous() {
            return Tokens[current - 1];
        }

        /// <summary>
        /// A trailing EOF token counts as the end, so it is never consumed.
        /// </summary>
        public bool EndOfTokens {
            get {
                return current >= Tokens.Count || (Tokens[current].Type == TokenType.EOF);
            }
        }
    }
}
