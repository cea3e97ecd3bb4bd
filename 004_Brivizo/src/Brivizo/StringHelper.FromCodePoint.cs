/*
 * Turns Unicode code points into UTF-16 strings while reusing per-thread storage so that repeated
 * calls allocate little. A single code point is checked against MaxUnicodeCodePoint. It is then
 * served from a per-thread string cache if it falls in one of two BMP ranges, built directly if it
 * is any other BMP value, or split into a surrogate pair through a reused two-char array. The
 * fixed-arity overloads copy their arguments into a per-thread array of matching length and pass
 * it to the bulk overload. The bulk overload encodes into a 1024-char per-thread buffer, flushes
 * that buffer into the per-thread StringBuilder, and clears the builder when it finishes. Every
 * cache here is [ThreadStatic], so each thread gets its own and no locking is involved.
 */
using System;
using System.Collections.Generic;

namespace Brivizo
{
	public static partial class StringHelper
	{
		/// <summary>
		/// Capacity of the per-thread char buffer used by the bulk overload; the flush check there
		/// keeps at least two free slots before each write.
		/// </summary>
		private const int fromCodePointBufferSize = 1024;

		#region Caches

		/// <summary>
		/// Each thread lazily creates and fills its own map from a BMP code unit to its one-char
		/// string, so lookups need no locking.
		/// </summary>
		[ThreadStatic]
		private static Dictionary<ushort, string> _bmpCodePointStrings;

		/// <summary>
		/// Gets the BMP code point cache for strings. They will never be released.
		/// </summary>
		private static Dictionary<ushort, string> bmpCodePointStrings
		{
			get { return _bmpCodePointStrings ?? (_bmpCodePointStrings = new Dictionary<ushort, string>()); }
		}

		/// <summary>
		/// Code points below 0x2000, or from 0x3000 up to but not including 0x4E00, are cached;
		/// every other BMP value gets a fresh string on each call.
		/// </summary>
		private const int commonCodePointsUpper = 0x2000;
		private const int commonCodePointsAsiaLower = 0x3000;
		private const int commonCodePointsAsiaUpper = 0x4e00;

		#endregion

		#region Surrogate pair array

		/// <summary>
		/// Holds the two UTF-16 units of a supplementary code point; new string(char[]) copies
		/// them, so overwriting this array on the next call leaves earlier results intact.
		/// </summary>
		[ThreadStatic]
		private static char[] _surrogatePairArray;

		private static char[] surrogatePairArray
		{
			get { return _surrogatePairArray ?? (_surrogatePairArray = new char[2]); }
		}

		#endregion

		/// <summary>
		/// Converts a code point to a string, performing any surrogate pair
		/// operations and converting to UTF16.
		/// </summary>
		/// <param name="cp"></param>
		/// <returns></returns>
		public static string FromCodePoint(uint cp)
		{
			// Rejects any value above 0x10FFFF and shows the offending value in hex in the
			// message.
			if (cp > MaxUnicodeCodePoint) throw new ArgumentOutOfRangeException(nameof(cp), "Invalid code point: " + cp.ToString("x"));
			// Is the value in the BMP?
			if (cp <= 0xffff)
			{
				// Is it a common code point which can be cached quickly?
				if (cp < commonCodePointsUpper || (cp >= commonCodePointsAsiaLower && cp < commonCodePointsAsiaUpper))
				{
					var cache = bmpCodePointStrings;
					var id = (ushort)cp;
					string str;
					// The first request for a unit builds and stores its one-char string, so later
					// calls on the same thread return that same instance.
					if (!cache.TryGetValue(id, out str))
					{
						str = new string((char)cp, 1);
						cache[id] = str;
					}
					return str;
				}
				// Uncommon, just create a string.
				return new string((char)cp, 1);
			}
			// handle the rare case by converting to UTF16 first.
			// outside the BMP, we have a surrogate pair
			cp -= 0x10000;
			// Example: 0x1F600 minus 0x10000 is 0xF600. Its top ten bits, 0x3D, plus 0xD800 give
			// the high unit 0xD83D. Its low ten bits, 0x200, plus 0xDC00 give the low unit 0xDE00.
			var c = (char)((cp >> 10) + 0xd800);
			var next = (char)(cp % 1024 + 0xdc00);
			var pair = surrogatePairArray;
			pair[0] = c;
			pair[1] = next;
			return new string(pair);
		}

		#region VarArgs

		//
		// Based on String.fromCodePoint(), with optimised var-arg converting 
		// to allocation-free cached arrays.
		//

		[ThreadStatic]
		private static Dictionary<int, uint[]> cpVarArgs;

		/// <summary>
		/// Returns this thread's array of exactly len elements and creates it the first time that
		/// length is asked for. The same array comes back on every later call with that len, still
		/// holding the previous caller's values until they are overwritten.
		/// </summary>
		private static uint[] GetCodePointVarArgs(int len)
		{
			if (cpVarArgs == null)
			{
				cpVarArgs = new Dictionary<int, uint[]>();
			}
			uint[] param;
			if (!cpVarArgs.TryGetValue(len, out param))
			{
				param = new uint[len];
				cpVarArgs[len] = param;
			}
			return param;
		}

		/// <summary>
		/// The fixed-arity overloads avoid allocating a params array: each fills the cached array
		/// for its count and converts all of it through the bulk overload.
		/// </summary>
		public static string FromCodePoint(uint cp0, uint cp1)
		{
			var param = GetCodePointVarArgs(2);
			param[0] = cp0;
			param[1] = cp1;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2)
		{
			var param = GetCodePointVarArgs(3);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3)
		{
			var param = GetCodePointVarArgs(4);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4)
		{
			var param = GetCodePointVarArgs(5);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5)
		{
			var param = GetCodePointVarArgs(6);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6)
		{
			var param = GetCodePointVarArgs(7);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7)
		{
			var param = GetCodePointVarArgs(8);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8)
		{
			var param = GetCodePointVarArgs(9);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9)
		{
			var param = GetCodePointVarArgs(10);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10)
		{
			var param = GetCodePointVarArgs(11);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10, uint cp11)
		{
			var param = GetCodePointVarArgs(12);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			param[11] = cp11;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10, uint cp11, uint cp12)
		{
			var param = GetCodePointVarArgs(13);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			param[11] = cp11;
			param[12] = cp12;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10, uint cp11, uint cp12, uint cp13)
		{
			var param = GetCodePointVarArgs(14);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			param[11] = cp11;
			param[12] = cp12;
			param[13] = cp13;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10, uint cp11, uint cp12, uint cp13, uint cp14)
		{
			var param = GetCodePointVarArgs(15);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			param[11] = cp11;
			param[12] = cp12;
			param[13] = cp13;
			param[14] = cp14;
			return FromCodePoint(param, 0, param.Length);
		}

		public static string FromCodePoint(uint cp0, uint cp1, uint cp2, uint cp3, uint cp4, uint cp5, uint cp6, uint cp7, uint cp8, uint cp9, uint cp10, uint cp11, uint cp12, uint cp13, uint cp14, uint cp15)
		{
			var param = GetCodePointVarArgs(16);
			param[0] = cp0;
			param[1] = cp1;
			param[2] = cp2;
			param[3] = cp3;
			param[4] = cp4;
			param[5] = cp5;
			param[6] = cp6;
			param[7] = cp7;
			param[8] = cp8;
			param[9] = cp9;
			param[10] = cp10;
			param[11] = cp11;
			param[12] = cp12;
			param[13] = cp13;
			param[14] = cp14;
			param[15] = cp15;
			return FromCodePoint(param, 0, param.Length);
		}

		#endregion

		#region Bulk

		/// <summary>
		/// Reused per thread as scratch space; each call to the bulk overload starts writing at
		/// position 0 and overwrites whatever was left there.
		/// </summary>
		[ThreadStatic]
		private static char[] _unitsCache;

		/// <summary>
		/// Gets the fromCodePoint cache. {ThreadStatic}
		/// </summary>
		private static char[] unitsCache => _unitsCache ?? (_unitsCache = new char[fromCodePointBufferSize]);

		/// <summary>
		/// Converts a collection of UTF32 <paramref name="codePoints"/> to a string.
		/// </summary>
		/// <param name="codePoints"></param>
		/// <returns></returns>
		public static string FromCodePoint(uint[] codePoints, int index, int count)
		{
			var units = unitsCache;
			var pos = 0;
			var sb = fromCodePointBuilder;
			try
			{
				var end = index + count;
				// Only the upper end is checked here: if index + count exceeds the array length,
				// count is reported as out of range.
				if (end > codePoints.Length) throw new ArgumentOutOfRangeException(nameof(count));
				for(int i = index; i < end; i++)
				{
					var codePoint = codePoints[i];
					// See http://stackoverflow.com/questions/18320010/utf8-to-codepoints-algorithm
					if (codePoint > MaxUnicodeCodePoint) throw new ArgumentOutOfRangeException(nameof(codePoints), "Invalid code point: " + codePoint.ToString("x"));
					// BMP values, including lone surrogate code units, are copied as one char;
					// larger values become a high and a low surrogate, computed as in the
					// single-value overload.
					if (codePoint <= 0xffff)
					{
						units[pos++] = (char)codePoint;
					}
					else
					{
						// handle the rare case by converting to UTF16 first.
						// outside the BMP, we have a surrogate pair
						codePoint -= 0x10000;
						var c = (char)((codePoint >> 10) + 0xd800);
						var next = (char)(codePoint % 1024 + 0xdc00);
						units[pos++] = c;
						units[pos++] = next;
					}
					// If the buffer is nearly full, copy it into
					// the builder and reset it to be re-used
					if (pos >= fromCodePointBufferSize - 1)
					{
						// The check runs after every code point, so pos is at most 1022 before a
						// write and a surrogate pair ends at 1024 at most. Flushing once pos
						// reaches 1023 keeps the next pair from overrunning the buffer.
						sb.Append(new string(units, 0, pos));
						pos = 0;
					}
				}
				// Add any remaining chars to the builder
				if (pos > 0)
				{
					sb.Append(new string(units, 0, pos));
				}
				// The result string is taken before the finally block clears the builder.
				return sb.ToString();
			}
			finally
			{
				// Clearing in finally leaves this thread's builder empty for the next call, even
				// when an out-of-range code point threw partway through.
				sb.Clear();
			}
		}

		#endregion
	}
}
