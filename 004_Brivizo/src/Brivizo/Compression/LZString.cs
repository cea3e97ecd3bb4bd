using System;
using System.Collections.Generic;
using System.Text;

namespace Brivizo.Compression
{
	/// <summary>
	/// The lz-string compression of text (the format of the lz-string script library): an LZW
	/// stream whose bits are packed into 15 bits per UTF-16 char, or 6 bits per Base64 char.
	/// Every Decompress method gives "" for null and null for "" or a broken stream.
	/// </summary>
	public static class LZString
	{
		const string keyBase64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";
		const string keyUriSafe = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+-$";

		public static string CompressToUTF16(string input)
		{
			if (input == null)
				return "";
			return Compress(input, 15, a => (char)(a + 32)) + " ";
		}

		public static string DecompressFromUTF16(string input)
		{
			if (input == null)
				return "";
			if (input.Length == 0)
				return null;
			return Decompress(input.Length, 16384, i => input[i] - 32);
		}

		/// <summary>
		/// Padded with "=" to a multiple of four chars.
		/// </summary>
		public static string CompressToBase64(string input)
		{
			if (input == null)
				return "";
			var result = Compress(input, 6, a => keyBase64[a]);
			return result + new string('=', (4 - result.Length % 4) % 4);
		}

		public static string DecompressFromBase64(string input)
		{
			if (input == null)
				return "";
			if (input.Length == 0)
				return null;
			return Decompress(input.Length, 32, i => Math.Max(0, keyBase64.IndexOf(input[i])));
		}

		/// <summary>
		/// Uses the chars "+", "-" and "$" only besides letters and digits, so the result needs no
		/// escaping in a URI.
		/// </summary>
		public static string CompressToEncodedURIComponent(string input)
		{
			if (input == null)
				return "";
			return Compress(input, 6, a => keyUriSafe[a]);
		}

		/// <summary>
		/// A space is read as "+", which a URI decoder may have turned it into.
		/// </summary>
		public static string DecompressFromEncodedURIComponent(string input)
		{
			if (input == null)
				return "";
			if (input.Length == 0)
				return null;
			input = input.Replace(' ', '+');
			return Decompress(input.Length, 32, i => Math.Max(0, keyUriSafe.IndexOf(input[i])));
		}

		/// <summary>
		/// Writes bits low bit first into chars of bitsPerChar bits each, high bit first.
		/// </summary>
		sealed class BitWriter
		{
			readonly int bitsPerChar;
			readonly Func<int, char> toChar;
			readonly StringBuilder output = new StringBuilder();
			int value;
			int position;

			public BitWriter(int bitsPerChar, Func<int, char> toChar)
			{
				this.bitsPerChar = bitsPerChar;
				this.toChar = toChar;
			}

			public void Write(int bits, int count)
			{
				for (int i = 0; i < count; i++)
				{
					value = (value << 1) | (bits & 1);
					bits >>= 1;
					if (position == bitsPerChar - 1)
					{
						position = 0;
						output.Append(toChar(value));
						value = 0;
					}
					else
					{
						position++;
					}
				}
			}

			/// <summary>
			/// Pads the last char with zero bits.
			/// </summary>
			public string Finish()
			{
				while (true)
				{
					value <<= 1;
					if (position == bitsPerChar - 1)
					{
						output.Append(toChar(value));
						return output.ToString();
					}
					position++;
				}
			}
		}

		static string Compress(string input, int bitsPerChar, Func<int, char> toChar)
		{
			var dictionary = new Dictionary<string, int>();
			var toCreate = new HashSet<string>();
			var writer = new BitWriter(bitsPerChar, toChar);
			int enlargeIn = 2, dictSize = 3, numBits = 2;
			var w = "";

			Action writeW = () =>
			{
				if (toCreate.Contains(w))
				{
					// A new single char: marker 0 (8 bits follow) or 1 (16 bits follow).
					if (w[0] < 256)
					{
						writer.Write(0, numBits);
						writer.Write(w[0], 8);
					}
					else
					{
						writer.Write(1, numBits);
						writer.Write(w[0], 16);
					}
					if (--enlargeIn == 0)
					{
						enlargeIn = 1 << numBits;
						numBits++;
					}
					toCreate.Remove(w);
				}
				else
				{
					writer.Write(dictionary[w], numBits);
				}
				if (--enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}
			};

			foreach (var ch in input)
			{
				var c = ch.ToString();
				if (!dictionary.ContainsKey(c))
				{
					dictionary[c] = dictSize++;
					toCreate.Add(c);
				}
				var wc = w + c;
				if (dictionary.ContainsKey(wc))
				{
					w = wc;
					continue;
				}
				writeW();
				dictionary[wc] = dictSize++;
				w = c;
			}
			if (w.Length > 0)
				writeW();

			// End of stream.
			writer.Write(2, numBits);
			return writer.Finish();
		}

		static string Decompress(int length, int resetValue, Func<int, int> valueAt)
		{
			var dictionary = new List<string> { "0", "1", "2" };
			int enlargeIn = 4, numBits = 3;
			int val = valueAt(0), position = resetValue, index = 1;

			Func<int, int> read = count =>
			{
				int bits = 0;
				for (int power = 0; power < count; power++)
				{
					var bit = val & position;
					position >>= 1;
					if (position == 0)
					{
						position = resetValue;
						val = index < length ? valueAt(index) : 0;
						index++;
					}
					if (bit > 0)
						bits |= 1 << power;
				}
				return bits;
			};

			string c;
			switch (read(2))
			{
				case 0: c = ((char)read(8)).ToString(); break;
				case 1: c = ((char)read(16)).ToString(); break;
				case 2: return "";
				default: return null;
			}
			dictionary.Add(c);
			var w = c;
			var result = new StringBuilder(c);
			while (true)
			{
				if (index > length)
					return "";
				var code = read(numBits);
				switch (code)
				{
					case 0:
						dictionary.Add(((char)read(8)).ToString());
						code = dictionary.Count - 1;
						enlargeIn--;
						break;
					case 1:
						dictionary.Add(((char)read(16)).ToString());
						code = dictionary.Count - 1;
						enlargeIn--;
						break;
					case 2:
						return result.ToString();
				}
				if (enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}

				string entry;
				if (code < dictionary.Count)
					entry = dictionary[code];
				else if (code == dictionary.Count)
					entry = w + w[0];
				else
					return null;
				result.Append(entry);

				dictionary.Add(w + entry[0]);
				enlargeIn--;
				w = entry;
				if (enlargeIn == 0)
				{
					enlargeIn = 1 << numBits;
					numBits++;
				}
			}
		}
	}
}
