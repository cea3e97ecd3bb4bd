namespace Brivizo.Gui
{
	/// <summary>
	/// A piece of text cut to a width: its length in chars and its size.
	/// </summary>
	public struct WordChunk
	{
		public WordChunk(WordSize size, int length)
		{
			Size = size;
			Length = length;
		}

		public WordSize Size { get; private set; }

		public int Length { get; private set; }
	}
}
