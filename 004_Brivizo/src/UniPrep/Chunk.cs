using System.Text;

namespace UniPrep
{
	// A chunk of lexed input.
	public abstract class Chunk
	{
		// Parses the chunk from the lexer
		public abstract void Parse(Parser parser);

		// Compiles the chunk into text
		public abstract void Compile(StringBuilder str, CompileArgs args);
	}
}
