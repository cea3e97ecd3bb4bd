/*
 * Holds one lexed token: its type, source text, parsed literal and source line, plus whether it is
 * a keyword and of which kind. All of these are fixed at construction.
 */
using Brivizo.Gui.FlowLang.Lexing;

namespace Brivizo.Gui.FlowLang.Lexing
{
	public class Token
	{
		public readonly TokenType Type;
		public readonly string Lexeme;
		public readonly object Literal;
		public readonly int Line;

		public readonly bool IsKeyword;
		public readonly KeywordType KeywordType;

		public Token ( TokenType type, string lexeme, object literal, int line, bool isKeyword, KeywordType keywordType )
		{
			Type = type;
			Lexeme = lexeme;
			Literal = literal;
			Line = line;

			IsKeyword = isKeyword;
			KeywordType = keywordType;
		}

		public override string ToString ()
		{
			// Keyword tokens append their KeywordType in parentheses, and a null Literal prints as
			// empty text.
			return $"{Type} {Lexeme} {Literal}{(IsKeyword ? $" ({KeywordType})" : "")}";
		}
	}
}
