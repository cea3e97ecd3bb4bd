/*
 * A StreamWriter that sends each string, char and char-array write both to its own stream and to a
 * second TextWriter, flushing the stream after every write. Closing it puts that TextWriter back
 * as Console.Out.
 */
using System;
using System.IO;

namespace LD32
{
	public class ConsoleWriter : StreamWriter
	{
		private TextWriter console;
		
		public ConsoleWriter(Stream stream, TextWriter console) : base(stream)
		{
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
			// Going through Write(string) sends the text plus NewLine to both targets in one call.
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
			
			// Runs after the stream is closed, so any output written to Console.Out from here on
			// goes only to the console.
			Console.SetOut(console);
		}
	}
}
