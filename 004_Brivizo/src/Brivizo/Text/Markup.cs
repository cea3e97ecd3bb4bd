using System;
using System.Collections.Generic;
using System.Text;

namespace Brivizo.Text
{
	/// <summary>
	/// Utility class to work with BrivizoText markup tags
	/// </summary>
	public static class Markup
	{
		/// <summary>
		/// Character used as a prefix marker for the markup tags
		/// </summary>
		public const char StartChar = (char)6;

		/// <summary>
		/// Fixed tag length (including prefix marker) for a small or color tag when deserializing a string
		/// </summary>
		public const int ColorLength = 5; // start char plus 4 character hex string

		/// <summary>
		/// Fixed tag length (including prefix marker) for a small or color tag when deserializing a string
		/// </summary>
		public const int SizeLength = 3; // start char plus 2 character 14-bit integer

		/// <summary>
		/// Max tag length (including prefix marker) of all serialized tags when deserializing a string
		/// </summary>
		public const int MaxMarkupLength = 1 + ColorLength;

		/// <summary>
		/// String to use for resetting style to default
		/// </summary>
		public static readonly string Reset = new string(new char[] { StartChar, (char)0 });

		/// <summary>
		/// Gets the markup string for the provided style tag. ColorTag and SizeTag can't be used this way as they have parameters.
		/// </summary>
		public static string Write(MarkupType type) => type == MarkupType.Color || type == MarkupType.Size ? string.Empty : new string(new char[] { StartChar, (char)type });

		/// <summary>
		/// Gets the markup string for a color tag. You may be looking for Tag.Color instead.
		/// </summary>
		public static string Color(Color? color = null)
		{
			if (color.HasValue)
				return new string(new char[] { StartChar, (char)MarkupType.Color, ColorChannelToChar(color.Value.R), ColorChannelToChar(color.Value.G), ColorChannelToChar(color.Value.B), ColorChannelToChar(color.Value.A) });
			return new string(new char[] { StartChar, (char)(MarkupType.Color + (byte)MarkupType.Reset) });
		}

		/// <summary>
		/// Gets the markup string for a range color tag
		/// </summary>
		public static string Color(byte r, byte g, byte b, byte a)
		{
			return new string(new char[] { StartChar, (char)MarkupType.Color, ColorChannelToChar(r), ColorChannelToChar(g), ColorChannelToChar(b), ColorChannelToChar(a) });
		}

		/// <summary>
		/// Gets the markup string for a size tag. You may be looking for Tag.Size instead.
		/// </summary>
		public static string Size(double size = 0.0)
		{
			if (size > 0)
			{
				char c1;
				char c2;
				// Sizes of 128 and above do not fit the 7-bit whole part, so they are rounded and
				// split into two 7-bit halves. The fractional flag stays clear, which caps them at
				// 13 bits (0x1fff).
				if (size >= 128)
				{
					int rounded = Calc.Round(size) & 0x1fff;
					c1 = (char)(rounded & 127);
					// The mask 8064 is 0x1F80, bits 7 to 12. For example, 300 gives c1 = 300 & 127
					// = 44 and c2 = 2.
					c2 = (char)((rounded & 8064) >> 7);
				}
				else
				{
					c1 = (char)((int)size & 127);
					// The fraction is stored in 1/64 steps (0.015625) in the low 6 bits, with bit
					// 64 set as the "has fraction" marker. For example, 12.5 gives c1 = 12 and c2
					// = 32 | 64 = 96.
					c2 = (char)((int)((size % 1.0) / 0.015625) & 63 | 64);
				}

				return new string(new char[] { StartChar, (char)MarkupType.Size, c1, c2 });
			}

			return new string(new char[] { StartChar, (char)(MarkupType.Size + (byte)MarkupType.Reset) });
		}

		/// <summary>
		/// Gets the markup string fot a bold tag
		/// </summary>
		public static string Bold(bool reset = false) => reset ? new string(new char[] { StartChar, (char)(MarkupType.Bold + (byte)MarkupType.Reset) }) : new string(new char[] { StartChar, (char)MarkupType.Bold });

		/// <summary>
		/// Gets the markup string fot a italic tag
		/// </summary>
		public static string Italic(bool reset = false) => reset ? new string(new char[] { StartChar, (char)(MarkupType.Italic + (byte)MarkupType.Reset) }) : new string(new char[] { StartChar, (char)MarkupType.Italic });

		/// <summary>
		/// Gets the markup string fot a underline tag
		/// </summary>
		public static string Underline(bool reset = false) => reset ? new string(new char[] { StartChar, (char)(MarkupType.Underline + (byte)MarkupType.Reset) }) : new string(new char[] { StartChar, (char)MarkupType.Underline });

		/// <summary>
		/// Determines whether a string contains a markup tag at a specific index.
		/// </summary>
		/// <param name="str">String to search tag in</param>
		/// <param name="index">Index to search tag at</param>
		/// <param name="tag">Will contain the found tag, or null if none found</param>
		/// <returns>True if a markup tag is locate at the specified index</returns>
		public static bool IsMarkup(string str, int index, out MarkupTag tag)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.IsMarkup can't be null");

			// This scans back far enough to catch a tag that starts before index and still covers
			// it. The range is clamped at 0 so the start of the string is not overrun.
			for (int i = Math.Max(0, index - MaxMarkupLength + 1); i < index + 1; i++)
				if (str[i] == StartChar && (tag = Read(str, i)) != null && i + tag.Length > index)
					return true;
			tag = null;
			return false;
		}

		/// <summary>
		/// Gets a list of all the markup tags in a string
		/// </summary>
		public static List<MarkupTag> ReadAll(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ReadAll can't be null");

			return ReadAll(str, 0, str.Length);
		}

		/// <summary>
		/// Gets a list of all the markup tags in part of a string
		/// </summary>
		public static List<MarkupTag> ReadAll(string str, int index, int length)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ReadAll can't be null");

			List<MarkupTag> tags = new List<MarkupTag>();
			int end = index + length;
			MarkupTag tag;

			for (int i = index; i < end; i++)
			{
				if (str[i] == StartChar && (tag = Read(str, i)) != null)
				{
					tags.Add(tag);
					i += tag.Length - 1;
				}
			}

			return tags;
		}

		/// <summary>
		/// Gets the markup tag at the beginning of a string, if there is one.
		/// </summary>
		public static MarkupTag Read(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.Read can't be null");

			return Read(str, 0);
		}

		/// <summary>
		/// Gets the markup tag at a specific index in a string, if there is one.
		/// </summary>
		public static MarkupTag Read(string str, int index)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.Read can't be null");

			// A tag needs at least the start char and a type char. A lone start char at the end of
			// the string is not markup.
			if (index + 1 >= str.Length || str[index] != StartChar)
				return null;

			MarkupType type = (MarkupType) str[index + 1];
			if (type == MarkupType.ResetAll)
				return new MarkupTag(MarkupType.ResetAll, null, 0, index);

			MarkupType carry = type;
			// Reset variants are the base type with the Reset flag set. The flag is stripped so
			// one switch covers both forms, then re-applied below.
			bool reset = type.HasFlag(MarkupType.Reset);
			if (reset)
			{
				int intType = (int) type & ~(int) MarkupType.Reset;
				type = (MarkupType) intType;
				carry = (MarkupType) intType;
			}

			switch (carry)
			{
				case MarkupType.ResetAll:
				case MarkupType.Bold:
				case MarkupType.Italic:
				case MarkupType.BoldItalic:
				case MarkupType.Underline:
				case MarkupType.BoldUnderline:
				case MarkupType.ItalicUnderline:
				case MarkupType.BoldItalicUnderline:
				   // ResetAll never carries the Reset flag, so a reset-all tag compares equal to
				   // the plain Reset string.
				   return new MarkupTag(reset && carry != MarkupType.ResetAll ? carry | MarkupType.Reset : carry, null, 0, index);

				case MarkupType.Color:
					if (reset)
						return new MarkupTag(MarkupType.Color | MarkupType.Reset, null, 0, index);

					// This requires ColorLength chars after the start char, in addition to the
					// type char. Too short a tail returns null rather than reading past the end.
					if (index + ColorLength >= str.Length)
						return null;

					return new MarkupTag(MarkupType.Color, new Color(ColorCharToChannel(str[index + 2]), ColorCharToChannel(str[index + 3]), ColorCharToChannel(str[index + 4]), ColorCharToChannel(str[index + 5])), 0, index);

				case MarkupType.Size:
					if (reset)
						return new MarkupTag(MarkupType.Size | MarkupType.Reset, null, 0, index);

					// This checks that both size chars exist. A truncated tail yields null, so
					// callers treat the start char as plain text.
					if (index + SizeLength >= str.Length)
						return null;

					int low = str[index + 2] & 127;
					int high = str[index + 3] & 127;
					// A clear bit 64 in the second char means whole mode, where high holds bits 7
					// and up. A set bit 64 means the value is low plus high/64. For example, 12
					// and 96 decode to 12 + 32/64 = 12.5.
					bool isWhole = (high & 64) == 0;
					high = high & ~64;

					if (isWhole)
					{
						int size = high << 7 | low;
						return new MarkupTag(MarkupType.Size, null, size, index);
					}
					else
					{
						double size = low + high / 64.0;
						return new MarkupTag(MarkupType.Size, null, size, index);
					}
			}

			return null;
		}

		/// <summary>
		/// Copies the pending plain text, then emits the tag. It moves i onto the last char of the
		/// three-char code "^mX" so the caller's i++ continues after it.
		/// </summary>
		static void MarkupToCode(string str, StringBuilder cpy, ref int i, ref int last, string code)
		{
			if (i - last > 0)
				cpy.Append(str, last, i - last);
			cpy.Append(code);

			i = i + 2;
			last = i + 1;
		}

		static void ColorToCode(string str, StringBuilder cpy, ref int i, ref int last, int offset)
		{
			// The code is the prefix, then offset chars, then eight hex digits (RGBA). This guard
			// makes sure the last digit pair is inside the string.
			if (i + offset + 8 < str.Length)
			{
				byte? r = GetHexValue(str, i + offset + 1);
				if (r.HasValue)
				{
					byte? g = GetHexValue(str, i + offset + 3);
					if (g.HasValue)
					{
						byte? b = GetHexValue(str, i + offset + 5);
						if (b.HasValue)
						{
							byte? a = GetHexValue(str, i + offset + 7);
							if (a.HasValue)
							{
								// Text is flushed only once all four channels parse, so a
								// malformed code is left in the output as literal text.
								if (i - last > 0)
									cpy.Append(str, last, i - last);
								cpy.Append(Color(r.Value, g.Value, b.Value, a.Value));

								i = i + (offset + 8);
								last = i + 1;
							}
						}
					}
				}
			}
		}

		static void SizeToCode(string str, StringBuilder cpy, ref int i, ref int last, int offset, int maxSize)
		{
			// The code is the prefix, then offset chars, then four chars parsed as a number, for
			// example "12.5" or "0016".
			if (i + offset + 4 < str.Length)
			{
				double? size = GetNumberValue(str, i + offset + 1);
				if (size.HasValue)
				{
					// When maxSize is greater than zero, it caps the size. Zero or less means no
					// cap.
					double fSize = maxSize > 0 ? Math.Min(maxSize, size.Value) : size.Value;
					if (i - last > 0)
						cpy.Append(str, last, i - last);
					cpy.Append(Size(fSize));

					i = i + (offset + 4);
					last = i + 1;
				}
			}
		}

		/// <summary>
		/// Converts a string with builder codes to one with markup tags as they'd appear in-game
		/// </summary>
		public static string ToCode(string str, int maxSize = 0)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToCode can't be null");

			return ToCode(str, 0, str.Length, maxSize);
		}

		[ThreadStatic]
		static StringBuilder _strBuilder;
		/// <summary>
		/// Each thread gets its own builder, which lets the methods reuse it without locking. Every
		/// user clears it in finally so a thrown exception does not leak text into the next call.
		/// </summary>
		private static StringBuilder strBuilder => _strBuilder ?? (_strBuilder = new StringBuilder());

		/// <summary>
		/// Converts part of a string with builder codes to one with markup tags as they'd appear in-game
		/// </summary>
		public static string ToCode(string str, int index, int length, int maxSize = 0)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToCode can't be null");

			var cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;
				for (int i = index; i < end; i++)
				{
					// "^^" is an escaped caret and becomes one '^'. The check i + 2 < str.Length
					// keeps the lookahead of the switch below inside the string.
					if (str[i] == '^' && i + 2 < str.Length)
					{
						if (str[i + 1] == '^')
						{
							if (i - last > 0)
								cpy.Append(str, last, i - last);
							cpy.Append("^");

							i++;
							last = i + 1;
						}
						else if (str[i + 1] == 'm')
						{
							switch (str[i + 2])
							{
								case 'X':
								case 'x':
									if (i + 4 >= str.Length)
										break;

									byte? value = GetHexValue(str, i + 3);
									if (!value.HasValue)
										break;

									// In "^mx" codes the hex value picks the tag. 8 means a colour
									// follows and 16 means a size follows. Values 0 to 7 and 64 to
									// 73 are written as plain style tags.
									if (value.Value == 8)
										ColorToCode(str, cpy, ref i, ref last, 4);
									else if (value.Value == 16)
										SizeToCode(str, cpy, ref i, ref last, 4, maxSize);
									else if (value.Value >= 0 && value.Value <= 7 || value.Value >= 64 && value.Value <= 73)
									{
										MarkupToCode(str, cpy, ref i, ref last, Write((MarkupType) value.Value));
										i += 2;
										last = i + 1;
									}
									break;
								case 'R':
								case 'r':
									MarkupToCode(str, cpy, ref i, ref last, Reset);
									break;
								case 'b':
									MarkupToCode(str, cpy, ref i, ref last, Bold());
									break;
								case 'i':
									MarkupToCode(str, cpy, ref i, ref last, Italic());
									break;
								case 'u':
									MarkupToCode(str, cpy, ref i, ref last, Underline());
									break;
								case 'c':
									ColorToCode(str, cpy, ref i, ref last, 2);
									break;
								case 's':
									SizeToCode(str, cpy, ref i, ref last, 2, maxSize);
									break;
								case 'B':
									MarkupToCode(str, cpy, ref i, ref last, Bold(true));
									break;
								case 'I':
									MarkupToCode(str, cpy, ref i, ref last, Italic(true));
									break;
								case 'U':
									MarkupToCode(str, cpy, ref i, ref last, Underline(true));
									break;
								case 'C':
									MarkupToCode(str, cpy, ref i, ref last, Color());
									break;
								case 'S':
									MarkupToCode(str, cpy, ref i, ref last, Size());
									break;
							}
						}
					}
				}

				// If nothing was converted over the whole string, the input instance is returned
				// without being copied.
				if (last == 0 && length == str.Length)
					return str;

				if (end - last > 0)
					cpy.Append(str, last, end - last);
				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		static double? GetNumberValue(string str, int index)
		{
			for (int i = 0; i < 4; i++)
			{
				char chr = str[index + i];
				// This accepts digits and '.' only, so signs and exponents are rejected before the
				// parse.
				if (chr < '0' || chr >= ':')
				{
					if (chr != '.')
						return null;
				}
			}

			double value = Calc.ParseNumber(str.Substring(index, 4));
			if (double.IsNaN(value))
				return null;

			return value;
		}

		static byte? GetHexValue(string str, int index)
		{
			char chr1 = str[index], chr2 = str[index + 1];

			int val1;
			if (chr1 >= '0' && chr1 < ':')
				val1 = chr1 - '0';
			else if (chr1 >= 'A' && chr1 < 'G')
				val1 = chr1 - 'A' + 10;
			else if (chr1 >= 'a' && chr1 < 'g')
				val1 = chr1 - 'a' + 10;
			else
				return null;

			int val2;
			if (chr2 >= '0' && chr2 < ':')
				val2 = chr2 - '0';
			else if (chr2 >= 'A' && chr2 < 'G')
				val2 = chr2 - 'A' + 10;
			else if (chr2 >= 'a' && chr2 < 'g')
				val2 = chr2 - 'a' + 10;
			else
				return null;

			// Two hex digits combine into a byte. For example, "7F" gives 7 * 16 + 15 = 127.
			return (byte) ((val1 << 4) + val2);
		}

		/// <summary>
		/// Cleans up a BrivizoText string by removing builder codes
		/// </summary>
		public static string ToText(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToText can't be null");

			return ToText(str, 0, str.Length);
		}

		/// <summary>
		/// Cleans up part of a BrivizoText string by removing builder codes
		/// </summary>
		public static string ToText(string str, int index, int length)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToText can't be null");

			var cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;

				// Tags are read in advance and then replaced with their builder-code text, so
				// ToText is the inverse of ToCode.
				var tags = ReadAll(str, index, length);

				foreach (var tag in tags)
				{
					if (tag.Index - last > 0)
						cpy.Append(str, last, tag.Index - last);

					cpy.Append(tag.ToText());

					// ReadAll skips past each tag it finds, so tags do not overlap and last only
					// moves forward.
					last = tag.Index + tag.Length;
				}

				if (last == 0 && length == str.Length)
					return str;

				if (end - last > 0)
					cpy.Append(str, last, end - last);
				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		/// <summary>
		/// Converts a BrivizoText markup string to an RTF string
		/// </summary>
		public static string ToRtf(string str, Brivizo.Gui.Formatting formatting = null, TextAlign align = null)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToRtf can't be null");

			return ToRtf(str, 0, str.Length, formatting, align);
		}

		/// <summary>
		/// Converts part of a BrivizoText markup string to an RTF string
		/// </summary>
		public static string ToRtf(string str, int index, int length, Brivizo.Gui.Formatting formatting = null, TextAlign align = null)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToRtf can't be null");

			var converter = new MarkupRtfConverter();
			return converter.Convert(str, index, length, formatting, align);
		}

		/// <summary>
		/// Converts a BrivizoText markup string to an HTML string
		/// </summary>
		public static string ToHtml(string str, Brivizo.Gui.Formatting formatting = null, TextAlign align = null)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToHtml can't be null");

			return ToHtml(str, 0, str.Length, formatting, align);
		}

		/// <summary>
		/// Converts part of a BrivizoText markup string to an HTML string
		/// </summary>
		public static string ToHtml(string str, int index, int length, Brivizo.Gui.Formatting formatting = null, TextAlign align = null)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToHtml can't be null");

			var converter = new MarkupHtmlConverter();
			return converter.Convert(str, index, length, formatting, align);
		}

		/// <summary>
		/// Converts a BrivizoText markup string to an HTML string suitable for translation, to be paired with FromLocalizableHtml
		/// </summary>
		public static string ToLocalizableHtml(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.ToLocalizableHtml can't be null");

			return new MarkupHtmlConverter { ConvertNewlines = false }.Convert(str);
		}

		/// <summary>
		/// Strips out all markup tags from a string. Use <see cref="ToText" /> instead if you want to keep builder codes.
		/// </summary>
		public static string Remove(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.Remove can't be null");

			return Remove(str, 0, str.Length);
		}

		/// <summary>
		/// Strips out all markup tags from part of a string. Use <see cref="ToText" /> instead if you want to keep builder codes.
		/// </summary>
		public static string Remove(string str, int index, int length)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.Remove can't be null");

			var cpy = strBuilder;
			try
			{
				int last = index;
				int end = index + length;
				for (int i = index; i < end; i++)
				{
					if (str[i] == StartChar)
					{
						MarkupTag tag = Read(str, i);
						if (tag != null)
						{
							if (i - last > 0)
								cpy.Append(str.Substring(last, i - last));
							// The minus one offsets the loop's i++, so scanning resumes right
							// after the tag.
							i += tag.Length - 1;
							last = i + 1;
						}
					}
				}

				if (last == 0 && length == str.Length)
					return str;

				if (end - last > 0)
					cpy.Append(str.Substring(last, end - last));
				return cpy.ToString();
			}
			finally
			{
				cpy.Clear();
			}
		}

		/// <summary>
		/// Converts a byte to the corresponding 7-bit character representing the value
		/// </summary>
		public static char ColorChannelToChar(byte value) => (char) ((int) (value / 255.0 * 127.0) & 127);

		/// <summary>
		/// Converts a 7-bit character to the corresponding byte representing the value
		/// </summary>
		public static byte ColorCharToChannel(char value) => (byte) Calc.Round(((value & 127) / 127.0) * 255.0);

		/// <summary>
		/// Calculates the length of a BrivizoText string excluding any markup
		/// </summary>
		public static int NoMarkupLength(string str)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.NoMarkupLength can't be null");

			return NoMarkupLength(str, 0, str.Length);
		}

		/// <summary>
		/// Calculates the length of part of a BrivizoText string excluding any markup
		/// </summary>
		public static int NoMarkupLength(string str, int index, int length)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.NoMarkupLength can't be null");

			int last = index;
			int end = index + length;
			int len = 0;
			for (int i = index; i < end; i++)
			{
				if (str[i] == StartChar)
				{
					MarkupTag tag = Read(str, i);
					if (tag != null)
					{
						if (i - last > 0)
							len += i - last;
						i += tag.Length - 1;
						last = i + 1;
					}
				}
			}

			if (end - last > 0)
				len += end - last;
			return len;
		}

		/// <summary>
		/// Gets the BrivizoText index of a specified character
		/// </summary>
		public static int CharacterToIndex(string str, int charPos)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.CharacterToIndex can't be null");
			if (charPos < 0)
				throw new ArgumentOutOfRangeException(nameof(charPos), $"Character position {charPos.ToStringInvariant()} in Markup.CharacterToIndex out of range: must be zero or greater");

			int c = 0;

			// Loop through each character of the string
			for (int i = 0; i < str.Length; i++)
			{
				// If we reached the desired character position, return
				if (c == charPos)
					return i;

				// If this is a markup tag, skip over it
				if (str[i] == StartChar)
				{
					MarkupTag tag = Read(str, i);
					if (tag != null)
						i += tag.Length - 1;
					else
						c++;
				}
				else
					c++;
			}

			// Index out of range, we reached the end of the string before reaching the character
			return str.Length;
		}

		/// <summary>
		/// Gets the character position of an index in a BrivizoText string
		/// </summary>
		public static int IndexToCharacter(string str, int index)
		{
			if (str == null)
				throw new ArgumentNullException(nameof(str), "String provided to Markup.IndexToCharacter can't be null");
			if (index < 0)
				throw new ArgumentOutOfRangeException(nameof(index), $"Character position {index.ToStringInvariant()} in Markup.IndexToCharacter out of range: must be zero or greater");

			// The index is clamped so an oversized index maps to the last character. An empty
			// string gives -1 and the loop does not run.
			index = Math.Min(index, str.Length - 1);
			// Starting at -1 makes the result the zero-based position of the visible character at
			// or before index.
			int c = -1;

			// Loop through each character of the string
			for (int i = 0; i <= index; i++)
			{
				// If this is a markup tag, skip over it
				if (str[i] == StartChar)
				{
					MarkupTag tag = Read(str, i);
					if (tag != null)
						i += tag.Length - 1;
					else
						c++;
				}
				else
					c++;
			}

			return c;
		}

		/// <summary>
		/// Converts an HTML string generated by ToLocalizableHtml back into a BrivizoText markup string
		/// </summary>
		public static string FromLocalizableHtml(string html)
		{
			if (html == null)
				throw new ArgumentNullException(nameof(html), "String provided to Markup.FromLocalizableHtml can't be null");

			return LocalizableHtmlToMarkupConverter.FromHtml(html);
		}

		private static class LocalizableHtmlToMarkupConverter
		{
			/// <summary>
			/// Only these inline tags are recognised. Any other tag is dropped from the text, and
			/// its style is lost.
			/// </summary>
			private static Regex tagRegex = new Regex(@"<(\/?)(font|span|em|strong|b|i|u)(?:\s+style=""([^""]*)"")?\s*>", RegexFlags.IgnoreCase);
			private static Regex styleKvpRegex = new Regex(@"\s*([^:\s]+)\s*:\s*(\S+)\s*(?:;|$)", RegexFlags.Global);
			private static string[] measurementUnits = new string[] { "em", "pt", "px", "%" };

			[Flags]
			private enum TagType
			{
				None = 0,
				Bold = 1 << 0,
				Italic = 1 << 1,
				Underline = 1 << 2,
				Color = 1 << 3,
				Size = 1 << 4
			};

			private class Tag
			{
				public readonly TagType Type;
				public readonly bool IsClosing;
				public readonly int Offset;
				public readonly string TagName;
				public readonly string SizeString;
				public readonly string ColorHex;

				public Tag(string tagName, TagType type, bool isClosing, int offset, string sizeString = null, string colorHex = null)
				{
					TagName = tagName;
					Type = type;
					IsClosing = isClosing;
					Offset = offset;
					SizeString = sizeString;
					ColorHex = colorHex;

					if (sizeString != null)
						Type |= TagType.Size;
					if (colorHex != null)
						Type |= TagType.Color;
				}

				private static MarkupTag sizeTag = new MarkupTag(MarkupType.Size, null, 0, -1);
				public static string FormatSize(double size)
				{
					sizeTag.Size = size;
					// The generated size code is reused but its "^ms" prefix is removed, so the
					// bare number can be appended after "^ms" later.
					return sizeTag.ToText().Substring("^ms".Length);
				}
			}

			[ThreadStatic]
			static List<Tag> tags;

			[ThreadStatic]
			static List<Tag> colors;

			[ThreadStatic]
			static List<Tag> sizes;

			[ThreadStatic]
			static Stack<Tag> bTags;

			[ThreadStatic]
			static Stack<Tag> iTags;

			[ThreadStatic]
			static Stack<Tag> uTags;

			[ThreadStatic]
			static Stack<Tag> emTags;

			[ThreadStatic]
			static Stack<Tag> strongTags;

			[ThreadStatic]
			static Stack<Tag> spanTags;

			[ThreadStatic]
			static Stack<Tag> fontTags;

			public static string FromHtml(string html)
			{
				tags = tags ?? new List<Tag>();
				tags.Clear();
				var cpy = new StringBuilder(html.Length);
				bool tag = false;
				int last = 0;

				for (int i = 0; i < html.Length; i++)
				{
					char chr = html[i];

					// Only &lt;, &gt; and &amp; are decoded. Any other entity is left as it is in
					// the text.
					if (!tag && chr == '&')
					{
						string entity = ReadEntity(html, i);
						if (entity != null)
						{
							string charValue = null;
							int entityOffset = 0;

							switch (entity)
							{
								case "&lt;":
									charValue = "<";
									entityOffset = 4;
									break;
								case "&gt;":
									charValue = ">";
									entityOffset = 4;
									break;
								case "&amp;":
									charValue = "&";
									entityOffset = 5;
									break;
							}

							if (charValue == null)
								continue;

							if (i - last > 0)
								cpy.Append(html, last, i - last);

							last = i + entityOffset;

							cpy.Append(charValue);

							continue;
						}
					}

					// A literal caret is doubled so that ToCode does not read it as the start of a
					// builder code.
					if (!tag && chr == '^')
					{
						if (i - last > 0)
							cpy.Append(html, last, i - last);

						last = i + 1;

						cpy.Append("^^");
					}
					else if (chr == '<' && !tag)
					{
						if (i - last > 0)
							cpy.Append(html, last, i - last);

						last = i;

						tag = true;
					}
					else if (chr == '>' && tag)
					{
						string str = html.Substring(last, (i - last) + 1);

						var match = tagRegex.Exec(str);
						// The offset is recorded in the filtered text, with tags already removed.
						// The second pass uses it to place codes between text runs.
						int offset = cpy.Length;
						if (match != null && match.Success)
						{
							bool closing = match.Groups[1] == "/";
							string tagName = match.Groups[2];
							string kvpString = match.Groups.Length > 2 ? match.Groups[3] : null;

							Tag newTag = null;
							string fontSize = null;
							string hexColor = null;

							if (!closing && !kvpString.IsNullOrEmpty(true))
							{
								foreach (Match kvpMatch in styleKvpRegex.Match(kvpString))
								{
									string key = kvpMatch.Groups[1].ToLowerInvariant();
									string value = kvpMatch.Groups[2];

									// Font size tags - they only support size for now, no name support
									if (key == "font-size")
									{
										double fontSizeInt;
										int index = value.IndexOfAny(measurementUnits);
										if (index > 0)
										{
											string num = value.Substring(0, index).Trim();
											string measurement = value.Substring(index).Trim().ToLowerInvariant();

											if (Calc.TryParseNumber(num, out fontSizeInt) && (measurement == "pt" || measurement != "em" && measurement != "px" && measurement != "%"))
												fontSize = Tag.FormatSize(fontSizeInt);
										}
										else if (Calc.TryParseNumber(value.Trim(), out fontSizeInt))
											fontSize = Tag.FormatSize(fontSizeInt);
									}
									// Color tags - only hex for now, no color name support
									else if (key == "color")
									{
										Color color;
										if (Brivizo.Color.FromHex(value, "#", out color, true))
											hexColor = color.ToRGBAHex();
									}
								}
							}

							switch (tagName = tagName.ToLowerInvariant())
							{
								case "b":
								case "strong":
									newTag = new Tag(tagName, TagType.Bold, closing, offset, fontSize, hexColor);
									break;
								case "i":
								case "em":
									newTag = new Tag(tagName, TagType.Italic, closing, offset, fontSize, hexColor);
									break;
								case "u":
									newTag = new Tag(tagName, TagType.Underline, closing, offset, fontSize, hexColor);
									break;
								case "span":
								case "font":
									newTag = new Tag(tagName, TagType.None, closing, offset, fontSize, hexColor);
									break;
							}

							if (newTag != null)
								tags.Add(newTag);
						}

						// Restore normal text state for the next tag set
						tag = false;
						last = i + 1;
					}
				}

				string filtered;
				// If last is still 0 there were no tags, entities or carets, so the HTML is used
				// unchanged.
				if (last == 0)
					filtered = html;
				else
				{
					if (html.Length - last > 0)
						cpy.Append(html, last, html.Length - last);

					filtered = cpy.ToString();
				}

				// Scan through tags, converting to markup
				int bCount = 0, iCount = 0, uCount = 0;

				// Create necessary data for all tag types we check
				bTags = bTags ?? new Stack<Tag>();
				iTags = iTags ?? new Stack<Tag>();
				uTags = uTags ?? new Stack<Tag>();
				emTags = emTags ?? new Stack<Tag>();
				strongTags = strongTags ?? new Stack<Tag>();
				spanTags = spanTags ?? new Stack<Tag>();
				fontTags = fontTags ?? new Stack<Tag>();
				colors = colors ?? new List<Tag>();
				sizes = sizes ?? new List<Tag>();

				// Clear the stacks if they were used in (perhaps interrupted) previous parsings
				bTags.Clear();
				iTags.Clear();
				uTags.Clear();
				emTags.Clear();
				strongTags.Clear();
				spanTags.Clear();
				fontTags.Clear();
				colors.Clear();
				sizes.Clear();

				cpy = new StringBuilder(html.Length);
				last = 0;
				for (int i = 0; i < tags.Count; i++)
				{
					Tag cTag = tags[i];

					Tag endTag = null;
					if (cTag.IsClosing)
					{
						switch (cTag.TagName)
						{
							case "b":
								// Nesting is counted so that bold ends only when the outermost b
								// or strong closes. Extra closing tags are clamped at zero.
								if (--bCount < 0)
									bCount = 0;
								endTag = PopTag(bTags, cTag, filtered, cpy, ref last);
								if (bCount == 0)
									cpy.Append("^mB");
								break;
							case "strong":
								if (--bCount < 0)
									bCount = 0;
								endTag = PopTag(strongTags, cTag, filtered, cpy, ref last);
								if (bCount == 0)
									cpy.Append("^mB");
								break;
							case "i":
								if (--iCount < 0)
									iCount = 0;
								endTag = PopTag(iTags, cTag, filtered, cpy, ref last);
								if (iCount == 0)
									cpy.Append("^mI");
								break;
							case "em":
								if (--iCount < 0)
									iCount = 0;
								endTag = PopTag(emTags, cTag, filtered, cpy, ref last);
								if (iCount == 0)
									cpy.Append("^mI");
								break;
							case "u":
								if (--uCount < 0)
									uCount = 0;
								endTag = PopTag(uTags, cTag, filtered, cpy, ref last);
								if (uCount == 0)
									cpy.Append("^mU");
								break;
							case "span":
								endTag = PopTag(spanTags, cTag, filtered, cpy, ref last);
								break;
							case "font":
								endTag = PopTag(fontTags, cTag, filtered, cpy, ref last);
								break;
						}

						if (endTag != null)
						{
							if (endTag.Type.HasFlag(TagType.Size))
							{
								int index = sizes.IndexOf(endTag);
								// Only closing the innermost size changes the output. Closing an
								// outer size just drops it from the history, so the active size
								// stays.
								if (index == sizes.Count - 1)
								{
									// This is the currently active size, restore the previous size or reset size
									sizes.RemoveAt(index);
									if (sizes.Count > 0)
										cpy.Append("^ms" + sizes[sizes.Count - 1].SizeString);
									else
										cpy.Append("^mS");
								}
								else
									sizes.RemoveAt(index);
							}
							if (endTag.Type.HasFlag(TagType.Color))
							{
								int index = colors.IndexOf(endTag);
								if (index == colors.Count - 1)
								{
									// This is the currently active color, restore the previous color or reset color
									colors.RemoveAt(index);
									if (colors.Count > 0)
										cpy.Append("^mc" + colors[colors.Count - 1].ColorHex);
									else
										cpy.Append("^mC");
								}
								else
									colors.RemoveAt(index);
							}
						}
					}
					else
					{
						switch (cTag.TagName)
						{
							case "b":
								bCount++;
								PushTag(bTags, cTag, filtered, cpy, ref last);
								if (bCount == 1)
									cpy.Append("^mb");
								break;
							case "strong":
								bCount++;
								PushTag(strongTags, cTag, filtered, cpy, ref last);
								if (bCount == 1)
									cpy.Append("^mb");
								break;
							case "i":
								iCount++;
								PushTag(iTags, cTag, filtered, cpy, ref last);
								if (iCount == 1)
									cpy.Append("^mi");
								break;
							case "em":
								iCount++;
								PushTag(emTags, cTag, filtered, cpy, ref last);
								if (iCount == 1)
									cpy.Append("^mi");
								break;
							case "u":
								uCount++;
								PushTag(uTags, cTag, filtered, cpy, ref last);
								if (uCount == 1)
									cpy.Append("^mu");
								break;
							case "span":
								PushTag(spanTags, cTag, filtered, cpy, ref last);
								break;
							case "font":
								PushTag(fontTags, cTag, filtered, cpy, ref last);
								break;
						}

						// Size and colour codes are written after the style code, at the same
						// offset. sizes and colors keep the nesting order so it can be restored on
						// close.
						if (cTag.Type.HasFlag(TagType.Size))
						{
							cpy.Append("^ms" + cTag.SizeString);
							sizes.Add(cTag);
						}
						if (cTag.Type.HasFlag(TagType.Color))
						{
							cpy.Append("^mc" + cTag.ColorHex);
							colors.Add(cTag);
						}
					}
				}

				if (filtered.Length - last > 0)
					cpy.Append(filtered, last, filtered.Length - last);

				return cpy.ToString();
			}

			private static string ReadEntity(string html, int i)
			{

				if (html[i] != '&' || i + 3 >= html.Length)
					return null;

				if (html.Substring(i + 1, 3).ToLowerInvariant() == "lt;")
					return "&lt;";
				else if (html.Substring(i + 1, 3).ToLowerInvariant() == "gt;")
					return "&gt;";
				else if (i + 4 < html.Length && html.Substring(i + 1, 4).ToLowerInvariant() == "amp;")
					return "&amp;";

				return null;
			}

			static void PushTag(Stack<Tag> stack, Tag tag, string filtered, StringBuilder cpy, ref int last)
			{
				stack.Push(tag);

				if (tag.Offset - last > 0)
					cpy.Append(filtered, last, tag.Offset - last);
				last = tag.Offset;
			}

			static Tag PopTag(Stack<Tag> stack, Tag tag, string filtered, StringBuilder cpy, ref int last)
			{
				// A closing tag with no matching opener pops nothing. The text is still flushed up
				// to its offset.
				Tag endTag = stack.Count > 0 ? stack.Pop() : null;

				if (tag.Offset - last > 0)
					cpy.Append(filtered, last, tag.Offset - last);
				last = tag.Offset;

				return endTag;
			}
		}
	}
}
