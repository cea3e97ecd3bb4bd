/*
 * Handles #undef: Parse takes the name after the keyword, and Compile removes it from both the
 * define list and the macro table; a name that is absent is simply a no-op.
 */
using System;
using System.Text;

namespace UniPrep
{
    // An undefine chunk
    public class UndefChunk : Chunk
    {
        public string Name;

        public override void Parse(Parser parser)
        {
            Name = parser.Consume(DirectiveType.Undef).Value.Substring(7).Trim();
        }

        public override void Compile(StringBuilder str, CompileArgs args)
        {
            args.Defines.Remove(Name);
            args.Macros.Remove(Name);
        }

        public override string ToString()
        {
            return string.Format("#undef {0}{1}", Name, Environment.NewLine);
        }
    }
}
