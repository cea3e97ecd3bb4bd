/*
 * Represents a #tool block. Parse reads an application and an argument string, then the body up to
 * #endtool. Compile renders the body, passes it to the application either through a file or
 * inline, and appends the process's standard output. The CompileArgs constructors set DisableTool,
 * so these tokens only appear once that flag is cleared.
 */
using Brivizo;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UniPrep
{
	public class ToolChunk : Chunk
	{
		public string Application;
		public string Arguments;
		public BlockChunk ContentsBlock;

		public ToolChunk()
		{

		}

		public override void Parse(Parser parser)
		{
			string args = parser.Consume(DirectiveType.Tool).Value.Substring(6).Trim();

			// A leading quote means the name runs to the closing quote; otherwise it ends at the
			// first space. For example, "my app" -x in quotes gives Application my app and
			// Arguments " -x".
			char stopChar = ((args.Length > 0) ? args[0] : '\0');

			int i = 1;
			for (; i < args.Length; ++i)
			{
				char c = args[i];

				if (stopChar == '"')
				{
					if (c == '"')
						break;
				}
				else
				{
					if (c == ' ')
						break;
				}
			}

			int start = stopChar == '"' ? 1 : 0;
			this.Application = (start <= args.Length) ? args.Substring(start, i - start) : null;
			this.Arguments = ((i + 1) <= args.Length) ? args.Substring(i + 1) : null;

			if (string.IsNullOrWhiteSpace(this.Application))
				throw new Exception("Expected application name and arguments after tool directive");
			if (string.IsNullOrWhiteSpace(this.Arguments))
				throw new Exception("Expected arguments after tool application name in tool directive");

			this.ContentsBlock = new BlockChunk();
			this.ContentsBlock.Parse(parser, DirectiveType.EndTool);
			parser.Consume(DirectiveType.EndTool);
		}

		public override void Compile(StringBuilder str, CompileArgs args)
		{
			StringBuilder sb = new StringBuilder();
			ContentsBlock.Compile(sb, args);
			string content = sb.ToStringInvariant();

			string tempFile = null;
			string progArguments = Arguments;

			// $FILE is replaced by the path of a temp file that holds the rendered body; $TEXT is
			// replaced by the body text itself.
			if (Arguments.Contains("$FILE"))
			{
				tempFile = Path.GetTempFileName();
				File.WriteAllText(tempFile, content);
				progArguments = progArguments.Replace("$FILE", $"{tempFile}");
			}

			try
			{
				// The application path goes through args.MakeRelative, which by default resolves
				// it against the folder of the file being handled.
				ProcessStartInfo procStartInfo = new ProcessStartInfo()
				{
					FileName = args.MakeRelative(Application),
					Arguments = progArguments.Replace("$TEXT", $"{content}"),
					RedirectStandardOutput = true,
					UseShellExecute = false
				};

				string result = Process.Start(procStartInfo).StandardOutput.ReadToEnd();
				str.Append(result);
			}
			finally
			{
				// Deletion is retried once after 250 ms, and any failure is ignored.
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
						System.Threading.Thread.Sleep(250);
						try
						{
							File.Delete(tempFile);
						}
						catch { }
					}
				}
			}
		}

		public override string ToString()
		{
			return string.Format("#tool {0}{1}", this.Arguments, Environment.NewLine);
		}
	}
}
