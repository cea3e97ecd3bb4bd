namespace Brivizo.Gui
{
	/// <summary>
	/// The faces of one font family: plain, bold, italic and bold italic. A style without a face of
	/// its own is drawn with the nearest one given (bold italic falls back to bold, then italic),
	/// at last the plain face.
	/// </summary>
	public class FontCollection
	{
		readonly SpriteFont plain, bold, italic, boldItalic;

		public FontCollection(SpriteFont plain, SpriteFont bold = null, SpriteFont italic = null, SpriteFont boldItalic = null)
		{
			this.plain = plain;
			this.bold = bold;
			this.italic = italic;
			this.boldItalic = boldItalic;
		}

		public Font Plain
		{
			get { return plain.Font; }
		}

		public Font Get(bool bold, bool italic)
		{
			var font = bold && italic ? boldItalic : null;
			if (font == null && bold)
				font = this.bold;
			if (font == null && italic)
				font = this.italic;
			return (font ?? plain).Font;
		}

		/// <summary>
		/// Whether every face given has loaded.
		/// </summary>
		public bool Loaded
		{
			get
			{
				foreach (var font in new[] { plain, bold, italic, boldItalic })
					if (font != null && !font.Loaded)
						return false;
				return true;
			}
		}
	}
}
