/*
 * Represents an #include or #includeraw directive. Parse records the path text and its source
 * line; Compile strips the delimiters and hands the chunk to args.PerformInclude, which tracks the
 * current file and then calls back into PerformInclude here with the resolved path.
 */
using System.Text;

namespace UniPrep
{
    // An include chunk
    public class IncludeChunk : Chunk
    {
        public bool Preprocess;
        public string Source;
        public int Line;
        private bool delimitersRemoved;

        public IncludeChunk(bool preprocess)
        {
            this.Preprocess = preprocess;
        }

        public override void Parse(Parser parser)
        {
            Token tok;
            if (Preprocess)
            {
                tok = parser.Consume(DirectiveType.Include);
                // Substring(8) drops "#include"; Substring(11) drops "#includeraw".
                Source = tok.Value.Substring(8).Trim();
            }
            else
            {
                tok = parser.Consume(DirectiveType.IncludeRaw);
                Source = tok.Value.Substring(11).Trim();
            }
            this.Line = tok.Line;
        }

		/// <summary> Hack: this needs to be done at compile time and not parse time if we want IBL library includes
		/// to work </summary>
		private void RemoveSourceDelimiters(CompileArgs args)
		{
			// This runs only once per chunk, so compiling the same chunk again keeps its already
			// stripped path.
			if (delimitersRemoved)
				return;
			this.delimitersRemoved = true;

			// Strips only the first pair, in list order, whose two ends both match; for example a
			// quoted "a.h" or <a.h> becomes a.h.
			foreach (DelimiterPair delims in args.AllowedIncludeDelimiters)
			{
				if (Source.Length >= 2 && Source[0] == delims.Left && Source[Source.Length - 1] == delims.Right)
				{
					Source = Source.Substring(1, Source.Length - 2);
					break;
				}
			}
		}

        public override void Compile(StringBuilder str, CompileArgs args)
        {
			this.RemoveSourceDelimiters(args);
			args.PerformInclude(this, str);
        }

        public virtual void PerformInclude(StringBuilder str, CompileArgs args, string source)
        {
            // Preprocessed includes run through the same args, so defines and macros carry in and
            // out; raw ones are appended unchanged.
            if (Preprocess)
                str.Append(Preprocessor.PreprocessString(args.ResolveInclude(source), args));
            else
                str.AppendLine(args.ResolveInclude(source));
        }

        public override string ToString()
        {
            if (Preprocess)
                return string.Format("#include {0}{1}", Source, System.Environment.NewLine);
            return string.Format("#includeraw {0}{1}", Source, System.Environment.NewLine);
        }
    }
}
