/*
 * Parses #if and #elif conditions into a tree of operators and picks which block to compile.
 * IfChunk.Parse splits the condition into tokens, builds the tree through ParseOperator, then
 * parses the body up to #elif, #else or #endif; an #elif becomes a nested IfChunk held in
 * ElseBlock. At compile time the tree is tested against args.Defines, so a name is true exactly
 * when it is defined at that moment, including by earlier #define chunks in the same compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UniPrep
{
	// An operator in an #if chunk condition
	public abstract class Operator
	{
		public abstract bool Test(List<string> defines);
	}

	// Name (w is in the defines list)
	public class OpName : Operator
	{
		public string Name;

		public OpName(string name) { Name = name; }

		public override bool Test(List<string> defines)
		{
			return defines.Contains(Name);
		}

		public override string ToString() { return Name; }
	}

	// Negation (!w is not in the defines list)
	public class OpNegate : Operator
	{
		public Operator Op;

		public OpNegate(Operator op) { this.Op = op; }

		public override bool Test(List<string> defines)
		{
			return !Op.Test(defines);
		}

		public override string ToString() { return "!" + Op.ToString(); }
	}

	// And/Or
	public class OpBinary : Operator
	{
		public Operator Lhs;
		public Operator Rhs;
		public BinType Type;

		public OpBinary(Operator lhs, Operator rhs, BinType type)
		{
			Lhs = lhs;
			Rhs = rhs;
			Type = type;
		}

		public override bool Test(List<string> defines)
		{
			// Short-circuits: Rhs is not tested when Lhs already decides the result.
			if (Type == BinType.And)
				return Lhs.Test(defines) && Rhs.Test(defines);
			return Lhs.Test(defines) || Rhs.Test(defines);
		}

		public override string ToString()
		{
			return string.Format("({0} {1} {2})", Lhs.ToString(), (Type == BinType.And) ? "&&" : "||", Rhs.ToString());
		}
	}

	// Group operator
	public class OpGroup : Operator
	{
		public Operator Op;

		public OpGroup(Operator op) { this.Op = op; }

		public override bool Test(List<string> defines)
		{
			return Op.Test(defines);
		}

		public override string ToString() { return Op.ToString(); }
	}

	// An if chunk
	public class IfChunk : Chunk
	{
		public Operator IfCondition;
		public BlockChunk IfBlock;
		public Chunk ElseBlock;
		public DirectiveType Type;
		public int TokenIndex;
		public List<string> Tokens;

		public IfChunk(DirectiveType type)
		{
			Type = type;
		}

		/// <summary>
		/// Precedence climbing: || has precedence 0 and &amp;&amp; has 1, so "A || B &amp;&amp; C"
		/// parses as A || (B &amp;&amp; C), and "A &amp;&amp; B || C" as (A &amp;&amp; B) || C,
		/// because the inner call for &amp;&amp; stops at the lower-precedence ||. Operators of
		/// equal precedence nest to the right. When leftToRight is false, as it is after "!", only
		/// the single term is returned, so negation binds just to the following name or group.
		/// </summary>
		private Operator ParseOperator(int precedence, bool leftToRight = true)
		{
			// Get the token
			string token = GetToken();

			Operator term;
			if (token == "(")
			{
				// The group's contents restart at precedence 0, so "(A || B) && C" keeps the ||
				// inside the group.
				var subOp = new OpGroup(ParseOperator(0));
				token = GetToken();
				if (token != ")")
				{
					if (token == null)
					{
						throw new Exception("Expected ')' in group in #if condition.");
					}
					else
					{
						throw new Exception("Unexpected '" + token + "' in group in #if condition.");
					}
				}
				term = subOp;
			}
			else if (token == "&&")
			{
				throw new Exception("Unexpected and operator in #if condition.");
			}
			else if (token == "||")
			{
				throw new Exception("Unexpected or operator in #if condition.");
			}
			else if (token == ")")
			{
				throw new Exception("Unexpected closing parenthesis in #if condition.");
			}
			else if (token == null)
			{
				throw new Exception("Unexpected end of condition in #if.");
			}
			else if (token == "!")
			{
				term = new OpNegate(ParseOperator(0, false));
			}
			else
			{
				term = new OpName(token);
			}

			if (leftToRight)
			{
				while (true)
				{
					Operator rhs = null;
					string nextToken = LookToken();

					if (nextToken == "&&" || nextToken == "||")
					{
						int opPrecedence = GetPrecedence(nextToken);
						if (opPrecedence >= precedence)
						{
							TokenIndex++;
							rhs = ParseOperator(opPrecedence);
						}
					}


					if (rhs == null)
						return term;
					term = new OpBinary(term, rhs, (nextToken == "&&") ? BinType.And : BinType.Or);
				}
			}

			return term;
		}

		private int GetPrecedence(string op)
		{
			if (op == "||") return 0;
			return 1;
		}

		private string LookToken()
		{
			if (TokenIndex >= Tokens.Count) return null;
			return Tokens[TokenIndex];
		}

		private string GetToken()
		{
			string s = LookToken();
			if (s != null) TokenIndex++;
			return s;
		}

		private List<string> GetTokens(string s)
		{
			// Characters that match none of the alternatives are skipped, and whitespace matches
			// are filtered out.
			var r = new Regex(@"\(|\)|!|&&|\|\||\w+|\s+");
			return r.Matches(s).Cast<Match>().Where(m => !m.Value.IsNullOrWhiteSpace()).Select(m => m.Value).ToList();
		}

		public override void Parse(Parser parser)
		{
			var token = parser.Consume(Type);
			// Skips "#if" (3 characters) or "#elif" (5 characters) before tokenizing the
			// condition.
			string str = token.Value.Substring((Type == DirectiveType.If) ? 3 : 5).Trim();
			Tokens = GetTokens(str);
			IfCondition = ParseOperator(0, true);
			IfBlock = new BlockChunk();
			IfBlock.Parse(parser, DirectiveType.Else, DirectiveType.ElseIf, DirectiveType.EndIf);

			// The closer is still unconsumed here; each branch consumes its own #endif, and a
			// nested #elif chunk does so too, so a single #endif closes the whole chain.
			token = parser.LookAhead(0);
			if (token.Type == DirectiveType.ElseIf)
			{
				IfChunk res = new IfChunk(DirectiveType.ElseIf);
				res.Parse(parser);
				ElseBlock = res;
				return;
			}
			else if (token.Type == DirectiveType.Else)
			{
				parser.Consume(DirectiveType.Else);
				BlockChunk res = new BlockChunk();
				res.Parse(parser, DirectiveType.EndIf);
				ElseBlock = res;
				parser.Consume(DirectiveType.EndIf);
				return;
			}
			else if (token.Type == DirectiveType.EndIf)
			{
				parser.Consume(DirectiveType.EndIf);
				return;
			}

			// Any other directive at the end of the block, such as #endtool, is an error.
			throw new Exception("Unexpected directive " + token.Type + " in #if block.");
		}

		public override void Compile(StringBuilder str, CompileArgs args)
		{
			if (IfCondition.Test(args.Defines))
				IfBlock.Compile(str, args);
			else if (ElseBlock != null)
				ElseBlock.Compile(str, args);
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			// An #elif chain prints as #else followed by the nested chunk's own #if ... #endif.
			s.AppendLine("#if " + IfCondition.ToString());
			s.Append(IfBlock.ToString());
			if (ElseBlock != null)
			{
				s.AppendLine("#else");
				s.Append(ElseBlock.ToString());
			}
			s.AppendLine("#endif");
			return s.ToString();
		}
	}
}
