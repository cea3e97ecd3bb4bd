using System;
using System.Text;

namespace UniPrep
{
	// A define chunk
	public class DefineChunk : Chunk
	{
		public string Expression;
		public MacroParser Macro;
		public DirectiveType Type;

		public DefineChunk(DirectiveType type)
		{
			Type = type;
		}

		public override void Parse(Parser parser)
		{
			// Consumes the token of its own type, Define or DefineBlank. The directive keyword is
			// skipped up to the first whitespace that follows it.
			string line = parser.Consume(Type).Value.Trim();
			int start = line.IndexOfAny(new[] { ' ', '\t' });
			Expression = start < 0 ? string.Empty : line.Substring(start).Trim();
			Macro = new MacroParser(Expression);
			Macro.Parse(Type == DirectiveType.DefineBlank);
		}

		public override void Compile(StringBuilder str, CompileArgs args)
		{
			if (Macro.IsDefine)
			{
                // A plain define is added at most once. A macro replaces any earlier one of the
                // same name after printing a warning.
                if (!args.Defines.Contains(Macro.Symbol))
                    args.Defines.Add(Macro.Symbol);
			}
			else
			{
				if (args.Macros.ContainsKey(Macro.Symbol))
					Console.WriteLine(string.Format("Warning! Redefinition of macro '{0}'", Macro.Symbol));
				args.Macros[Macro.Symbol] = Macro;
			}
		}

		public override string ToString()
		{
			return string.Format("#define {0}{1}", Expression, Environment.NewLine);
		}
	}
}
