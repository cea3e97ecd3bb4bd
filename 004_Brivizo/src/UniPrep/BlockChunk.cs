/*
 * Holds a run of chunks that ends at a closing directive, such as the body of an #if or #tool
 * block, and compiles or prints them in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UniPrep
{
	public class BlockChunk : Chunk
	{
		public List<Chunk> Chunks;

		public BlockChunk()
		{
			this.Chunks = new List<Chunk>();
		}

		public override void Parse(Parser parser)
		{
			throw new System.NotSupportedException("A block chunk must be parsed with a list of closing directives.");
		}

		/// <summary>
		/// Parses chunks until the next token's type is one of closers; the closer itself is left
		/// unconsumed for the caller.
		/// </summary>
		public void Parse(Parser parser, params DirectiveType[] closers)
		{
			Token token = parser.LookAhead(0);
			while (!closers.Contains(token.Type))
			{
				Chunks.Add(parser.ParseChunk(token));
				token = parser.LookAhead(0);
			}
		}

		public override void Compile(StringBuilder str, CompileArgs args)
		{
			foreach (Chunk c in Chunks)
			{
				c.Compile(str, args);
			}
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			foreach (Chunk c in Chunks)
			{
				s.Append(c.ToString());
			}
			return s.ToString();
		}
	}
}
