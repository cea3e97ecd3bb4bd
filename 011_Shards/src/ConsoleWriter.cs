/*
 * Tee writer: each string, char and char-array write goes both to the underlying stream and to the
 * given console writer, and closing restores that console as Console.Out.
 */
using System;
using System.IO;

namespace Shards
{
    public class ConsoleWriter : StreamWriter
    {
        public ConsoleWriter(Stream stream, TextWriter console)
            : base(stream)
        {
            // Flushes every write so the file keeps up if the process dies.
            AutoFlush = true;
            this.console = console;
        }

        public override void Write(string value)
        {
            base.Write(value);
            console.Write(value);
        }

        public override void WriteLine(string value)
        {
            // Routed through Write(string) so the newline reaches both outputs.
            Write(value + NewLine);
        }

        public override void Write(char value)
        {
            base.Write(value);
            console.Write(value);
        }

        public override void Write(char[] buffer)
        {
            base.Write(buffer);
            console.Write(buffer);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            base.Write(buffer, index, count);
            console.Write(buffer, index, count);
        }

        public override void Close()
        {
            base.Close();
            Console.SetOut(console);
        }

        private TextWriter console;
    }
}
