namespace Brivizo.Text
{
	/// <summary>
	/// The text of a file, as File.Load gives it.
	/// </summary>
	[LoadableFrom(FileType.Text)]
	public class TextFile : IFileResult
	{
		public TextFile(string contents)
		{
			Contents = contents;
		}

		public string Contents { get; private set; }

		public static explicit operator string(TextFile file)
		{
			return file.Contents;
		}
	}
}
