/*
 * Represents one plain text line; Compile expands it with every macro in args.Macros and appends
 * it with a newline, while ToString returns the unexpanded text.
 */
using System;
using System.Text;

namespace UniPrep
{
    // A line of text
    public class LineChunk : Chunk
    {
        public string Value;
        public string Final;

        public override void Parse(Parser parser)
        {
            Value = parser.Consume(DirectiveType.Text).Value;
            Final = Value;
        }

        public override void Compile(StringBuilder str, CompileArgs args)
        {
            Final = Value;
            // Macros are applied one after another, each to the previous result.
            foreach (MacroParser m in args.Macros.Values)
            {
                Final = m.Apply(Final);
            }
            str.AppendLine(Final);
        }

        public override string ToString()
        {
            return Value + Environment.NewLine;
        }
    }
}
