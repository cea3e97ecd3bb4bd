/*
 * Parses a define expression into a plain symbol, an object-like macro or a function-like macro,
 * then rewrites text lines with it. Parse lexes Source into tokens, reads the symbol name and
 * decides the kind. A name alone sets IsDefine; otherwise Parse builds the regex that Apply uses,
 * so Parse must run before Apply. Function-like macros keep the body tokens from expressionStart
 * onward and substitute the captured arguments into them.
 */
using Brivizo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UniPrep
{
	public class MacroParser
	{
		public string Source;
		public string Symbol;
		public bool IsFunc;
		public bool IsDefine;

		private List<string> arguments;
		private int lexIndex;
		private List<MacroToken> tokens;
		private int tokenIndex;
		private int expressionStart;

		private Regex regex;
		private string macroValue;

		public MacroParser(string source)
		{
			Source = source;
		}

		public string Apply(string source)
		{
			if (IsFunc)
			{
				// Example: for "ADD(a,b) a+b", the regex is ([^\w]|^)ADD\s*\(([^,)]*),([^,)]*)\).
				// On "x = ADD(1, 2);", group 1 is the space before ADD, and groups 2 and 3 are "1"
				// and " 2". The body tokens a, +, b then give "x = 1+2;".
				return regex.Replace(source,
					new MatchEvaluator(
						delegate (Match match)
						{
							StringBuilder final = new StringBuilder(match.Groups[1].Value ?? "");
							for (int i = expressionStart; i < tokens.Count; ++i)
							{
								MacroToken tok = tokens[i];
								if (tok.IsIdentifier && arguments.Contains(tok.Value))
								{
									int arg = arguments.IndexOf(tok.Value);
									// Argument i sits in group i + 2 because group 1 holds the
									// character before the name; the captured values are trimmed.
									final.Append((match.Groups[arg + 2].Value ?? "").Trim());
								}
								else
								{
									final.Append(tok.Value);
								}
							}

							return final.ToString();
						}));
			}
			else
			{
				return regex.Replace(source,
					new MatchEvaluator(
						delegate (Match match)
						{
							// Groups 1 and 2 are the non-word characters around the symbol, put
							// back so that only the name itself is replaced.
							return $"{match.Groups[1].Value ?? ""}{macroValue}{match.Groups[2].Value ?? ""}";
						}));
			}
		}

		public void Parse(bool isBlank)
		{
			this.tokens = new List<MacroToken>();
			this.arguments = new List<string>();
			this.Lex();

			Symbol = ConsumeIdentifier();
			ConsumeBlank();
			if (LookAhead(0).Value == null && !isBlank)
			{
				IsDefine = true;
				return;
			}
			// A blank define, or a name followed by anything other than "(", is object-like. Its
			// value is the trimmed Source from that token's character offset, or empty when the
			// define is blank.
			if (isBlank || (LookAhead(0) != null && LookAhead(0).Value != "("))
			{
				string pattern = string.Format(@"([^\w]|^){0}([^\w]|$)", Symbol);
				regex = new Regex(pattern);
				this.IsFunc = false;
				this.macroValue = isBlank ? "" : this.Source.Substring(LookAhead(0).Index).Trim();
				return;
			}

			this.IsFunc = true;

			Consume("(");
			ConsumeBlank();

			// Reads comma-separated parameter names until ")" and throws if the tokens run out
			// first.
			while (LookAhead(0).Value != ")")
			{
				if (LookAhead(0).Value == null)
					throw new Exception("Unexpected end of file in macro");

				ConsumeBlank();
				string arg = ConsumeIdentifier();
				this.arguments.Add(arg);
				ConsumeBlank();
				if (LookAhead(0).Value == ",")
				{
					Consume(",");
					ConsumeBlank();
				}
			}
			Consume(")");
			ConsumeBlank();

			expressionStart = tokenIndex;

			StringBuilder pat = new StringBuilder();
			for (int i = 0; i < arguments.Count; ++i)
			{
				// There is one capture per parameter; [^,)]* means an argument can contain neither
				// a comma nor a closing parenthesis.
				pat.Append(@"([^,)]*)");
				if (i < arguments.Count - 1) pat.Append(",");
			}
			string pattern2 = string.Format(@"([^\w]|^){0}\s*\({1}\)", Symbol, pat.ToString());
			regex = new Regex(pattern2);
		}

		private string ConsumeIdentifier()
		{
			MacroToken tok = tokens[tokenIndex];
			if (!tok.IsIdentifier) throw new Exception("Expected identifier in macro");
			tokenIndex++;
			return tok.Value;
		}

		private void ConsumeBlank()
		{
			while (LookAhead(0).Value != null && tokens[tokenIndex].Value.IsNullOrWhiteSpace())
			{
				tokenIndex++;
			}
		}

		private void Consume(string s)
		{
			MacroToken tok = tokens[tokenIndex];
			if (tok.IsIdentifier) throw new Exception("Unexpected identifier in macro");
			if (tok.Value != s) throw new Exception("Expected '" + s + "' in macro");
			tokenIndex++;
		}

		private MacroToken LookAhead(int i)
		{
			if (tokenIndex + i >= tokens.Count) return new MacroToken(null, false, 0);
			return tokens[tokenIndex + i];
		}

		/// <summary>
		/// Splits Source into tokens, each with its start offset. The tokens are identifiers (a
		/// letter or underscore first, then letters, digits or underscores), single "(", ")" and
		/// "," characters, and runs of any other characters.
		/// </summary>
		private void Lex()
		{
			while (lexIndex < Source.Length)
			{
				char c = Source[lexIndex];
				if (IsWord(c, true))
				{
					int start = lexIndex;

					StringBuilder str = new StringBuilder(c.ToStringInvariant());
					while (lexIndex + 1 < Source.Length)
					{
						c = Source[lexIndex + 1];
						if (IsWord(c))
						{
							str.Append(c);
							lexIndex++;
						}
						else break;
					}

					tokens.Add(new MacroToken(str.ToString(), true, start));
				}
				else if (c == '(')
				{
					tokens.Add(new MacroToken("(", false, lexIndex));
				}
				else if (c == ')')
				{
					tokens.Add(new MacroToken(")", false, lexIndex));
				}
				else if (c == ',')
				{
					tokens.Add(new MacroToken(",", false, lexIndex));
				}
				else
				{
					int start = lexIndex;

					StringBuilder str = new StringBuilder(c.ToStringInvariant());
					while (lexIndex + 1 < Source.Length)
					{
						c = Source[lexIndex + 1];
						if (!IsWord(c, true) && (c != '(') && c != ',' && c != ')')
						{
							str.Append(c);
							lexIndex++;
						}
						else break;
					}

					tokens.Add(new MacroToken(str.ToString(), false, start));
				}

				lexIndex++;
			}
		}

		private bool IsWord(char c, bool firstCharacter = false)
		{
			if (firstCharacter)
				return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_';
			return IsWord(c, true) || IsNumber(c);
		}

		private bool IsNumber(char c)
		{
			return c >= '0' && c <= '9';
		}

		public class MacroToken
		{
			public bool IsIdentifier;
			public string Value;
			public int Index;

			public MacroToken(string value, bool identifier, int index)
			{
				Value = value;
				IsIdentifier = identifier;
				Index = index;
			}

			public override string ToString()
			{
				return Value;
			}
		}
	}
}
