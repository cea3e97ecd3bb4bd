/*
 * Splits source text on CRLF or LF and turns each line into exactly one Token, so a token's Line
 * is its 1-based position in the source. Lines whose trimmed text starts with a known directive
 * become directive tokens. Every other line becomes a Text token, including directives whose
 * family is disabled in args.
 */
using System.Collections.Generic;

namespace UniPrep
{
	// A class used to lex input.
	public class Lexer
	{
		public string[] Lines;
		public List<Token> Tokens;
		public string Prefix;

		public Lexer(string source, string prefix)
		{
			Prefix = prefix;
			Lines = source.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
		}

		public void Lex(CompileArgs args)
		{
			// Each call rebuilds Tokens from Lines.
			Tokens = new List<Token>();
			for (int i = 0; i < Lines.Length; ++i)
			{
				string line = Lines[i];
				Token token = null;

				// When a Prefix is set, only lines that start with it are directive candidates,
				// and the prefix is removed before matching.
				if (Prefix == null || line.Trim().StartsWith(Prefix))
				{
					string trimmed = line.Trim();
					if (Prefix != null && line.Length > Prefix.Length)
						trimmed = trimmed.Substring(Prefix.Length).Trim();

					// Keywords are matched case-insensitively as prefixes of the trimmed line, so
					// the first match in this order wins.
					if (!args.DisableIf && trimmed.ToLowerInvariant().StartsWith("#if"))
					{
						token = new Token(DirectiveType.If, trimmed, i + 1);
					}
					else if (!args.DisableIf && trimmed.ToLowerInvariant().StartsWith("#elif"))
					{
						token = new Token(DirectiveType.ElseIf, trimmed, i + 1);
					}
					else if (!args.DisableIf && trimmed.ToLowerInvariant().StartsWith("#else"))
					{
						token = new Token(DirectiveType.Else, trimmed, i + 1);
					}
					else if (!args.DisableIf && trimmed.ToLowerInvariant().StartsWith("#endif"))
					{
						token = new Token(DirectiveType.EndIf, trimmed, i + 1);
					}
					else if (!args.DisableInclude && trimmed.ToLowerInvariant().StartsWith("#includeraw"))
					{
						token = new Token(DirectiveType.IncludeRaw, trimmed, i + 1);
					}
					else if (!args.DisableInclude && trimmed.ToLowerInvariant().StartsWith("#include"))
					{
						token = new Token(DirectiveType.Include, trimmed, i + 1);
					}
					else if (!args.DisableDefine && trimmed.ToLowerInvariant().StartsWith("#defineblank"))
					{
						token = new Token(DirectiveType.DefineBlank, trimmed, i + 1);
					}
					else if (!args.DisableDefine && trimmed.ToLowerInvariant().StartsWith("#define"))
					{
						token = new Token(DirectiveType.Define, trimmed, i + 1);
					}
					else if (!args.DisableComment && trimmed.ToLowerInvariant().StartsWith("#comment"))
					{
						token = new Token(DirectiveType.Comment, trimmed, i + 1);
					}
					else if (!args.DisableDefine && trimmed.ToLowerInvariant().StartsWith("#undef"))
					{
						token = new Token(DirectiveType.Undef, trimmed, i + 1);
					}
					else if (!args.DisableTool && trimmed.ToLowerInvariant().StartsWith("#tool"))
					{
						token = new Token(DirectiveType.Tool, trimmed, i + 1);
					}
					else if (!args.DisableTool && trimmed.ToLowerInvariant().StartsWith("#endtool"))
					{
						token = new Token(DirectiveType.EndTool, trimmed, i + 1);
					}
				}

				if (token == null)
				{
					// Text tokens keep the line with its original indentation, unlike directive
					// tokens, which hold the trimmed text.
					token = new Token(DirectiveType.Text, line, i + 1);
				}

				Tokens.Add(token);
			}
		}
	}
}
