using System;
using System.Collections;
using System.Collections.Generic;

namespace Brivizo
{
	public static partial class StringHelper
	{
		public const char HighSurrogateStart = '\uD800';
		public const char HighSurrogateEnd = '\uDBFF';
		public const char LowSurrogateStart = '\uDC00';
		public const char LowSurrogateEnd = '\uDFFF';
		public const uint MaxUnicodeCodePoint = 0x10FFFF;

		/// <summary>
		/// Gets whether the string contains a surrogate pair at the specified index. Pass <paramref name="reversed"/> as 
		/// true to read the string in reverse.
		/// </summary>
		/// <param name="str">String to check surrogate pair in.</param>
		/// <param name="index">Index of surrogate pair start.</param>
		/// <param name="reversed">True if reading the string in reverse. (You must pass the rightmost index in the surrogate pair in this case).</param>
		/// <returns></returns>
		public static bool IsSurrogatePair(this string str, int index, bool reversed = false)
		{
			if (str == null) throw new ArgumentNullException(nameof(str));
			if (index < 0 || index >= str.Length) throw new ArgumentOutOfRangeException(nameof(index));
			// Reverse reading a surrogate pair
			if (reversed)
			{
				// In reverse mode index is the low half, so the pair starts at index - 1, and
				// index 0 has nothing before it.
				if (index - 1 < 0) return false;
				return IsSurrogatePair(str[index - 1], str[index]);
			}
			else
			{
				// A high surrogate in the last position has no partner, so it is not a pair.
				if (index + 1 >= str.Length) return false;
				return IsSurrogatePair(str[index], str[index + 1]);
			}			
		}

		/// <summary>
		/// Gets whether the BMP code unit is the start of a surrogate pair.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="next"></param>
		/// <returns></returns>
		public static bool IsSurrogatePair(this char c, char next)
		{
			return (c >= HighSurrogateStart && c <= HighSurrogateEnd && next >= LowSurrogateStart && next <= LowSurrogateEnd);
		}

		/// <summary>
		/// A lone or mismatched surrogate is returned as its own unit value, not rejected.
		/// </summary>
		public static uint GetCodePointAt(this string str, int index, bool reversed = false)
		{
			if (str == null) throw new ArgumentNullException(nameof(str));
			if (index < 0 || index >= str.Length) throw new ArgumentOutOfRangeException(nameof(index));
			return _GetCodePointAt(str, index, reversed);
		}

		private static uint _GetCodePointAt(this string str, int index, bool reversed)
		{
			// Decode the surrogate pair into a single scalar value giving the code point
			char c, next;
			// Reversed reading expects index on the low half and looks one char back for the high
			// half.
			if (reversed)
			{
				next = str[index];
				if (index - 1 < 0) return next;
				if (next < LowSurrogateStart || next > LowSurrogateEnd)
				{
					return next;
				}
				c = str[index - 1];
				if (c < HighSurrogateStart || c > HighSurrogateEnd)
				{
					return next;
				}
			}
			else
			{
				c = str[index];
				if (index + 1 >= str.Length) return c;
				if (c < HighSurrogateStart || c > HighSurrogateEnd)
				{
					return c;
				}
				next = str[index + 1];
				if (next < LowSurrogateStart || next > LowSurrogateEnd)
				{
					return c;
				}
			}
			// Example: D83D DE00 gives 0x3D * 1024 + 0x200 + 0x10000 = 0xF400 + 0x200 + 0x10000 =
			// 0x1F600.
			return ((uint)(c - HighSurrogateStart) * 1024) + (uint)(next - LowSurrogateStart) + 0x10000;
		}

		/// <summary>
		/// No range check here; the caller must pass a real pair, for example one confirmed by
		/// IsSurrogatePair.
		/// </summary>
		public static uint GetCodePoint(this char c, char next)
		{
			return ((uint)(c - HighSurrogateStart) * 1024) + (uint)(next - LowSurrogateStart) + 0x10000;
		}

		public static CodePointEnumerator CodePoints(this string str, int start = 0, int end = -1, bool reversed = false)
		{
			// A negative end counts from the end of the string: -1 means str.Length, and -2 means
			// str.Length - 1.
			if (end < 0)
			{
				end = str.Length + end + 1;
			}

			// Bounds are checked after the negative end has been resolved.
			if (start < 0) throw new ArgumentOutOfRangeException(nameof(start));
			if (end > str.Length) throw new ArgumentOutOfRangeException(nameof(end));

			return new CodePointEnumerator(str, start, end, reversed);
		}

		/// <summary>
		/// This is a struct with a struct enumerator, so foreach needs no heap allocation unless it
		/// is used through the interfaces.
		/// </summary>
		public readonly struct CodePointEnumerator : IEnumerable<uint> {

			private readonly string s;
			private readonly int start;
			private readonly int end;
			private readonly bool reversed;

			internal CodePointEnumerator(string s, int start, int end, bool reversed)
			{
				this.s = s;
				this.start = start;
				this.end = end;
				this.reversed = reversed;
			}

			public Enumerator GetEnumerator()
			{
				return new Enumerator(s, start, end, reversed);
			}

			IEnumerator<uint> IEnumerable<uint>.GetEnumerator()
			{
				return GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public struct Enumerator : IEnumerator<uint> {

				private string s;
				private int index;
				private int lastIndex;
				private uint current;
				private uint next;
				private uint prev;
				private int start;
				private int end;
				private bool reversed;

				internal Enumerator(string s, int start, int end, bool reversed)
				{
					this.s = s;
					this.start = start;
					this.end = end;
					this.reversed = reversed;
					// A struct constructor must assign every field before calling Reset.
					index = lastIndex = 0;
					current = next = prev = 0;
					Reset();
				}

				private void Reset()
				{
					if (reversed)
					{
						// Reversed mode starts on the last char and walks down to start. Forward
						// mode starts at start and stops before end.
						lastIndex = index = end - 1;
					}
					else
					{
						lastIndex = index = start;
					}
					current = prev = 0;
					// Next is primed here so the first MoveNext can shift it into Current.
					next = Peek();
				}

				public void Dispose()
				{
				}

				public void Skip(int charCount)
				{
					if (charCount < 0) throw new ArgumentOutOfRangeException(nameof(charCount), "Skip count must be 0 or greater.");
					if (reversed)
					{
						// The index is clamped to one past the range so MoveNext then reports the
						// end. The count is in chars, so a skip can land inside a pair.
						index = Math.Max(start - 1, index - charCount);
					}
					else
					{
						index = Math.Min(end, index + charCount);
					}
					next = Peek(); // prime the buffer on skip
				}

				public bool MoveNext()
				{
					if (reversed)
					{
						if (index >= start)
						{
							prev = current;
							current = next;
							lastIndex = index;
							// Stepping back over both halves puts index on the char before the
							// high surrogate.
							index -= s.IsSurrogatePair(index, true) ? 2 : 1;
							next = Peek();
							return true;
						}
					}
					else
					{
						if (index < end)
						{
							prev = current;
							current = next;
							lastIndex = index;
							index += s.IsSurrogatePair(index) ? 2 : 1;
							next = Peek();
							return true;
						}
					}
					// Runs only once the range is exhausted.
					return MoveNextRare();
				}

				private bool MoveNextRare()
				{
					// Parks index at start - 2 or end + 1, the sentinel values IEnumerator.Current
					// checks for.
					index = reversed ? start - 2 : end + 1;
					lastIndex = index;
					current = 0u;
					next = 0u;
					return false;
				}

				private uint Peek()
				{
					if (reversed)
					{
						if (index >= start)
						{
							return s._GetCodePointAt(index, true);
						}
					}
					else
					{
						if (index < end)
						{
							return s._GetCodePointAt(index, false);
						}
					}
					return 0u;
				}

				public uint Current
				{
					get { return current; }
				}

				public uint Next
				{
					get { return next; }
				}

				public uint Prev
				{
					get { return prev; }
				}

				/// <summary>
				/// Gets the index of the code point in the string being parsed.
				/// </summary>
				public int Index { get { return lastIndex; } }

				object IEnumerator.Current
				{
					get
					{
						if (reversed)
						{
							if (index == end - 1 || index == start - 2)
							{
								// Enumerator has not been advanced to the first element yet or has gone past the last element
								
								throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumOpCantHappen"));
							}
						}
						else
						{
							if (index == start || index == end + 1)
							{
								// Enumerator has not been advanced to the first element yet or has gone past the last element
								throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumOpCantHappen"));
							}
						}
						return Current;
					}
				}

				void IEnumerator.Reset()
				{
					Reset();
				}
			}			
		}
	}
}
