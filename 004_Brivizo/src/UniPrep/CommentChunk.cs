/*
 * Reads a #comment directive and keeps the text after the keyword; Compile emits nothing, so
 * comments drop out of the output, while ToString rebuilds the directive.
 */
using System;
using System.Text;

namespace UniPrep
{
    public class CommentChunk : Chunk
    {
        public string Comment;
        public override void Parse(Parser parser)
        {
            Comment = parser.Consume(DirectiveType.Comment).Value.Substring(8).Trim();
        }

        public override void Compile(StringBuilder str, CompileArgs args)
        {

        }

        public override string ToString()
        {
            return string.Format("#comment {0}{1}", Comment, Environment.NewLine);
        }
    }
}
