using System.Collections.Generic;
using Brivizo.Gui;

namespace Brivizo
{
	public partial class ContentManager
	{
		readonly Dictionary<string, MultiFont> fonts = new Dictionary<string, MultiFont>();

		/// <summary>
		/// A TrueType or OpenType font under ContentRoot, drawn through manager (the device's
		/// DefaultFontManager for null) at scale times every size asked for. A missing file throws
		/// FileLoadException here, a file that is no font in the frame that reads it.
		/// </summary>
		public SpriteFont LoadFont(string file, SpriteFontManager manager = null, double scale = 1)
		{
			return Load<SpriteFont>(file, manager ?? GraphicsDevice.DefaultFontManager, scale);
		}

		/// <summary>
		/// The font of text that names none.
		/// </summary>
		public MultiFont DefaultFont { get; set; }

		public void RegisterFont(MultiFont font, string name)
		{
			fonts[name] = font;
		}

		/// <summary>
		/// The font registered under the name; null for none.
		/// </summary>
		public MultiFont GetFont(string name)
		{
			MultiFont font;
			return name != null && fonts.TryGetValue(name, out font) ? font : null;
		}
	}
}
