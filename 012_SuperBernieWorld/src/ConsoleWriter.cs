/*
 * A stream writer that echoes each overridden Write call to a second text writer and flushes the
 * stream after every write. Closing it hands console output back to that second writer.
 */
using System;
using System.IO;


namespace SuperBernieWorld {
	public class ConsoleWriter : StreamWriter {

	    private TextWriter console;

	    public ConsoleWriter(Stream stream, TextWriter console)
			: base(stream) {
	        AutoFlush = true;
	        this.console = console;
	    }

	    public override void Write(string value) {
	        base.Write(value);
	        this.console.Write(value);
	    }

	    public override void Write(char value) {
	        base.Write(value);
	        this.console.Write(value);
	    }

	    public override void Write(char[] buffer) {
	        base.Write(buffer);
	        this.console.Write(buffer);
	    }

	    public override void Write(char[] buffer, int index, int count) {
	        base.Write(buffer, index, count);
	        this.console.Write(buffer, index, count);
	    }

	    public override void Close() {
	        base.Close();
	        // Runs after the stream is closed, so later Console output goes only to the original
	        // writer.
	        Console.SetOut(console);
	    }

	}

}
