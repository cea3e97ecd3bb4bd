using System.Globalization;

namespace Brivizo
{
	public partial struct Color
	{
		/// <summary>
		/// Reads "RRGGBB" or "RRGGBBAA" (and "RGB" or "RGBA" when <paramref name="allowShortForm"/> is set),
		/// after an optional prefix such as "#".
		/// </summary>
		public static bool FromHex(string value, string prefix, out Color color, bool allowShortForm = false)
		{
			color = TransparentBlack;
			if (value == null)
				return false;
			value = value.Trim();
			if (!string.IsNullOrEmpty(prefix) && value.StartsWith(prefix))
				value = value.Substring(prefix.Length);
			if (allowShortForm && (value.Length == 3 || value.Length == 4))
			{
				var longForm = new System.Text.StringBuilder();
				foreach (var c in value)
					longForm.Append(c).Append(c);
				value = longForm.ToString();
			}
			if (value.Length != 6 && value.Length != 8)
				return false;
			uint rgba;
			if (!uint.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgba))
				return false;
			if (value.Length == 6)
				rgba = (rgba << 8) | 0xFF;
			color = new Color((int)(rgba >> 24), (int)((rgba >> 16) & 0xFF), (int)((rgba >> 8) & 0xFF), (int)(rgba & 0xFF));
			return true;
		}

		/// <summary>
		/// Reads a hex colour as <see cref="FromHex(string, string, out Color, bool)"/> does, with an
		/// optional "#"; gives transparent black when it can't be read.
		/// </summary>
		public static Color FromHex(string value, bool allowShortForm)
		{
			Color color;
			FromHex(value, "#", out color, allowShortForm);
			return color;
		}

		/// <summary>
		/// Eight hex digits, RRGGBBAA.
		/// </summary>
		public string ToRGBAHex()
		{
			return R.ToString("X2") + G.ToString("X2") + B.ToString("X2") + A.ToString("X2");
		}

		/// <summary>
		/// Six hex digits, RRGGBB.
		/// </summary>
		public string ToRGBHex()
		{
			return R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
		}
	}
}
