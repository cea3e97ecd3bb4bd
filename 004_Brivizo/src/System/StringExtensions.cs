using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System
{
	public static class StringExtensions
	{
		/// <summary>
		/// As <see cref="Brivizo.Calc.ParseInt(string)"/>.
		/// </summary>
		public static int ParseInt(this string value)
		{
			return Brivizo.Calc.ParseInt(value);
		}

		/// <summary>
		/// True for null or "", and with <paramref name="whitespace"/> also for text of white space only.
		/// </summary>
		public static bool IsNullOrEmpty(this string value, bool whitespace = false)
		{
			return whitespace ? string.IsNullOrWhiteSpace(value) : string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// A hash of the text that is the same in every run and on every platform (32-bit FNV-1a
		/// over its UTF-16 units), unlike GetHashCode.
		/// </summary>
		public static int GetUniqueHash(this string value)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (var c in value)
					hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		/// <summary>
		/// Escapes a string for a literal between double quotes in the given language.
		/// </summary>
		public static string Escape(this string value, StringEscapeStyle style = StringEscapeStyle.DotNet)
		{
			var json = (style & StringEscapeStyle.Json) != 0;
			var builder = new StringBuilder(value.Length + 8);
			foreach (var c in value)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\'':
						builder.Append((style & StringEscapeStyle.EscapeSingleQuote) != 0 ? "\\'" : "'");
						break;
					case '?':
						builder.Append((style & StringEscapeStyle.EscapeQuestionMark) != 0 ? "\\?" : "?");
						break;
					case '/':
						builder.Append((style & StringEscapeStyle.EscapeForwardSlash) != 0 ? "\\/" : "/");
						break;
					default:
						if (c < ' ' || (!json && (c == '\u2028' || c == '\u2029')))
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							builder.Append(c);
						break;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The first index at which any of the strings occurs, or -1.
		/// </summary>
		public static int IndexOfAny(this string value, string[] anyOf)
		{
			int best = -1;
			foreach (var s in anyOf)
			{
				var index = value.IndexOf(s, StringComparison.Ordinal);
				if (index >= 0 && (best < 0 || index < best))
					best = index;
			}
			return best;
		}

		/// <summary>
		/// Enumerates a snapshot, so the source may change while the result is enumerated.
		/// </summary>
		public static IEnumerable<T> SafeEnumerate<T>(this IEnumerable<T> source)
		{
			return source.ToArray();
		}

		public static bool IsAsciiLetter(this char c, bool allowUpper = true, bool allowLower = true)
		{
			return (allowUpper && c >= 'A' && c <= 'Z') || (allowLower && c >= 'a' && c <= 'z');
		}

		public static bool IsDigit(this char c)
		{
			return c >= '0' && c <= '9';
		}
	}
}
