/*
 * Gathers general string utilities: a case-insensitive comparer, detection of a UTF-8 byte-order
 * mark in already-decoded text, word-based line wrapping, the per-thread StringBuilder that the
 * bulk FromCodePoint overload appends to, and a params entry point into that overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Brivizo
{
	public static partial class StringHelper
	{
		private static readonly IEqualityComparer<string> caseInsensitiveComparer = new CaseInsensitiveStringComparer();
		/// <summary>
		/// "\r\n" is listed first so that a CRLF pair produces one split instead of an empty line
		/// between the \r and the \n.
		/// </summary>
		private static readonly string[] newLines = new[] { "\r\n", "\r", "\n" };

		public static IEqualityComparer<string> CaseInsensitiveComparer => caseInsensitiveComparer;

		private class CaseInsensitiveStringComparer : IEqualityComparer<string>
		{
			public bool Equals(string x, string y)
			{
				return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
			}

			public int GetHashCode(string obj)
			{
				// Hashes the invariant lower-case form so that, for example, "ABC" and "abc" hash
				// alike, matching the ordinal ignore-case Equals.
				return obj.ToLowerInvariant().GetHashCode();
			}
		}

		public static bool HasByteOrderMark(string str)
		{
			if (str == null) return false;
			// Looks for the UTF-8 BOM byte values 0xEF 0xBB 0xBF as three separate chars, not for
			// the single U+FEFF char.
			return (str.Length >= 3 && str[0] == 0xEF && str[1] == 0xBB && str[2] == 0xBF);
		}

		public static string StripByteOrderMark(string str)
		{
			if (!HasByteOrderMark(str)) return str;
			return str.Substring(3);
		}

		public static string WrapLength(string str, int maxLen)
		{
			var lines = str.Split(newLines, StringSplitOptions.None);
			var wrapped = new List<string>();
			for (int i = 0; i < lines.Length; i++)
			{
				var line = lines[i];
				while (line.Length > maxLen)
				{
					string firstHalf = null;
					// Searches backward for the last space within the first maxLen chars. Example
					// with maxLen 5: "aaa bbb ccc" becomes "aaa", "bbb" and "ccc", and each space
					// at a break is dropped. A stretch with no space in range is cut at exactly
					// maxLen.
					for (int j = maxLen - 1; j >= 0; j--)
					{
						if (line[j] == ' ')
						{
							firstHalf = line.Substring(0, j);
							line = line.Substring(j + 1);
							break;
						}
					}
					if (firstHalf == null)
					{
						firstHalf = line.Substring(0, maxLen);
						line = line.Substring(maxLen);
					}
					wrapped.Add(firstHalf);
				}
				wrapped.Add(line);
			}
			// The output lines are always joined with Environment.NewLine, whatever line breaks
			// the input used.
			return string.Join(Environment.NewLine, wrapped);
		}

		#region StringBuilder

		[ThreadStatic]
		private static StringBuilder _fromCodePointBuilder;

		/// <summary>
		/// Gets the string builder used by FromCodePoint {ThreadStatic}
		/// </summary>
		private static StringBuilder fromCodePointBuilder => _fromCodePointBuilder ?? (_fromCodePointBuilder = new StringBuilder());

		#endregion

		/// <summary>
		/// Converts a collection of UTF32 <paramref name="codePoints"/> to a string.
		/// </summary>
		/// <param name="codePoints"></param>
		/// <returns></returns>
		public static string FromCodePoint(params uint[] codePoints)
		{
			return FromCodePoint(codePoints, 0, codePoints.Length);
		}		
	}
}
