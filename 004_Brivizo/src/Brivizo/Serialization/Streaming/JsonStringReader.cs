/*
 * Parses JSON text held in memory as a pull reader: a tokenizer walks the string with one shared
 * index, and the public methods take tokens in whatever order the caller asks for them. The field
 * valueToken holds the current value. The scalar Read methods only interpret it, while
 * ReadArrayValue and ReadObjectValue move to the next element or member, and BeginRead/EndRead
 * pairs open and close containers. A list of flags, one per open container, decides whether a
 * comma must come before the next item; when that list empties after a close, nothing but
 * whitespace may follow. Typed array readers expect a wrapper array holding an optional
 * "fixedArray <type>" descriptor, a length, and then the items.
 */
using Brivizo.Collections;
using System;
using System.Collections.Generic;

namespace Brivizo.Serialization.Streaming
{
	/// <summary>
	/// Very C-like implementation of a JSON String reader.
	/// </summary>
	public class JsonStringReader : IJsonReader, IDisposable
	{
		// ---------------------------------------------------------
		// Members
		// ---------------------------------------------------------

		private const string trueString = "true";
		private const string falseString = "false";
		private const string nullString = "null";

		/// <summary>
		/// Lengths of the three literal strings above. ReadToken compares characters 1 up to
		/// length-1 against them, so each length must match its string.
		/// </summary>
		private const int trueStringLen = 4;
		private const int falseStringLen = 5;
		private const int nullStringLen = 4;

		/// <summary>
		/// Shared buffer for the text of string and number tokens. ReadToken clears it when such a
		/// token starts and copies it out with ToString, so a returned token's Value is unaffected
		/// by later reads.
		/// </summary>
		private System.Text.StringBuilder str;

		private string json;
		/// <summary>
		/// Position of the next unread character in json; GetChar, PeekChar, TryPeekToken and the
		/// token helpers all read and move this single index.
		/// </summary>
		private int index;

		/// <summary>
		/// Entries are pushed by BeginReadObject/BeginReadArray and popped by the matching EndRead;
		/// an empty list means no container is open, which is how root is derived.
		/// </summary>
		private List<bool> firstValueStack; // Keeps track as to wether or not values are the first value or not for colons and commas
		/// <summary>
		/// Container kinds entered by SkipValue, so it knows whether to pull array elements or
		/// object members next and when the skipped value is finished.
		/// </summary>
		private Stack<JsonTokenType> skipStack;

		/// <summary>
		/// The current value. It is set by the constructor, ReadArrayValue, ReadObjectValue and
		/// SkipValue; the Read and Is methods inspect it without moving the position.
		/// </summary>
		private JsonToken valueToken;

		/// <summary>
		/// Set by ReadToken for every number token it reads, so it is only meaningful while
		/// valueToken is a number.
		/// </summary>
		private int numberExponent;

		/// <summary>
		/// True when the number's last significant digit is at the units place or higher: 1.0 and
		/// 1.5e1 (15) count as integers, 1.5 does not.
		/// </summary>
		private bool valueIsInteger
		{
			get { return valueToken.Type == JsonTokenType.Number && numberExponent >= 0; }
		}


		// ---------------------------------------------------------
		// Public Methods
		// ---------------------------------------------------------

		public JsonStringReader (string json)
		{
			this.json = json;
			this.str = new System.Text.StringBuilder();
			this.firstValueStack = new List<bool>();
			this.skipStack = new Stack<JsonTokenType>(0);
			// Reads the first token eagerly so valueToken is ready before any Read call; text that
			// does not start with a value throws here.
			ReadFirstToken();
		}

		/// <summary>
		/// Moves past the current value. For a scalar nothing is consumed; for a container it walks
		/// to the matching close. Example with [1,[2]]: the outer array is pushed, then 1 is read,
		/// then [ is read and pushed on the next pass, then 2 is read, then ] closes the inner
		/// array, then ] closes the outer one, and the stack is empty. valueToken is left as the
		/// last close token.
		/// </summary>
		public void SkipValue()
		{
			do
			{
				// Entering a container records its kind and opens it on the comma-tracking stack;
				// scalars match no case and leave skipStack empty, which ends the loop at once.
				switch (valueToken.Type)
				{
				case JsonTokenType.ArrayOpen:
					skipStack.Push(valueToken.Type);
					BeginReadArray();
					break;
				case JsonTokenType.ObjectOpen:
					skipStack.Push(valueToken.Type);
					BeginReadObject();
					break;
				}

				if (skipStack.Count > 0)
				{
					if (skipStack.Peek() == JsonTokenType.ArrayOpen)
					{
						// A nested container comes back as the new valueToken and is entered by
						// the switch on the next pass.
						JsonValueType type = ReadArrayValue();

						if (type == JsonValueType.ArrayClose)
						{
							EndReadArray();
							skipStack.Pop();
							// Replacing valueToken with a close token keeps the switch from
							// re-entering the container just closed.
							valueToken = new JsonToken(null, JsonTokenType.ArrayClose);
						}
					}
					else
					{
						// Inside an object only the member's value matters; its name is discarded.
						JsonObjectValue value = ReadObjectValue();

						if (value.Type == JsonValueType.ObjectClose)
						{
							EndReadObject();
							skipStack.Pop();
							valueToken = new JsonToken(null, JsonTokenType.ObjectClose);
						}
					}
				}
			} while (skipStack.Count > 0);

			if (skipStack.Count > 0)
			{
				skipStack.Clear();
			}
		}

		/// <summary>
		/// Returns the current number without moving the position. Without coerce, any non-number
		/// throws; with coerce, other kinds are mapped to a double as below.
		/// </summary>
		public double ReadNumber(bool coerce = false)
		{
			double value;

			if (valueToken.Type != JsonTokenType.Number)
			{
				if (coerce == false)
				{
					throw new StreamingJsonTempException();
				}

				switch (valueToken.Type)
				{
				// Containers are skipped so the position ends after them, and they yield NaN.
				case JsonTokenType.ObjectOpen:
				case JsonTokenType.ArrayOpen:
					SkipValue();
					return double.NaN;
				case JsonTokenType.Null:
				case JsonTokenType.False:
					return 0;
				case JsonTokenType.True:
					return 1;
				case JsonTokenType.String:
					// The string's text goes through the same Calc.TryParseNumber parser used for
					// number tokens.
					Calc.TryParseNumber(valueToken.Value, out value);
					return value;
				case JsonTokenType.EOF:
					return double.NaN;
				default:
					throw new StreamingJsonTempException();
				}
			}

			// A number token can still fail to parse here; coerce turns that failure into NaN
			// instead of an exception.
			if (!Calc.TryParseNumber(valueToken.Value, out value))
			{
				if (coerce == true)
				{
					return double.NaN;
				}

				throw new StreamingJsonTempException();
			}

			return value;
		}
		/// <summary>
		/// Returns the current value as a bool without moving the position. Without coerce, only
		/// true and false are accepted.
		/// </summary>
		public bool ReadBool(bool coerce = false)
		{
			if (!coerce)
			{
				switch (valueToken.Type)
				{
				case JsonTokenType.True: return true;
				case JsonTokenType.False: return false;
				default: throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (valueToken.Type)
				{
				case JsonTokenType.True: return true;
				case JsonTokenType.False: return false;
				// Any container counts as true once skipped; any string counts as true, even an
				// empty one.
				case JsonTokenType.ObjectOpen:
				case JsonTokenType.ArrayOpen:
					SkipValue();
					return true;
				case JsonTokenType.Null:
					return false;
				case JsonTokenType.String:
					return true;
				case JsonTokenType.Number:
					double n;
					// Only a number that parses to a non-zero value is true, so 0, 0.0 and -0 all
					// give false.
					return Calc.TryParseNumber(valueToken.Value, out n) && n != 0;
				case JsonTokenType.EOF:
					return false;
				default:
					throw new StreamingJsonTempException();
				}
			}
		}
		/// <summary>
		/// Returns the current string; null is returned for a JSON null even without coerce, and
		/// before the length checks. A maxLength below zero means no upper limit.
		/// </summary>
		public string ReadString(bool coerce= false, int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			string value;

			if (valueToken.Type != JsonTokenType.String)
			{
				if (!coerce)
				{
					throw new StreamingJsonTempException();
				}

				switch (valueToken.Type)
				{
				case JsonTokenType.ArrayOpen:
					SkipValue();
					// A skipped container becomes a fixed placeholder text, not its contents.
					value = "[]";
					break;
				case JsonTokenType.ObjectOpen:
					SkipValue();
					value = "{}";
					break;
				case JsonTokenType.True:
					value = "True";
					break;
				case JsonTokenType.False:
					value = "False";
					break;
				case JsonTokenType.Number:
					// Number text is returned exactly as written, so 1.50 stays "1.50".
					value = valueToken.Value;
					break;
				case JsonTokenType.EOF:
					value = "";
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				value = valueToken.Value;
			}

			// The limits also apply to coerced text; for example true coerced is "True", which is
			// 4 characters.
			if (value.Length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && value.Length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			return value;
		}
		/// <summary>
		/// Returns the current value as a long without moving the position. Integer text is tried
		/// first, then a double parse whose truncated value is cast to long.
		/// </summary>
		public long ReadInteger(bool coerce = false)
		{
			long value;

			if (valueToken.Type != JsonTokenType.Number)
			{
				if (coerce == false)
				{
					throw new StreamingJsonTempException();
				}

				switch (valueToken.Type)
				{
				case JsonTokenType.ObjectOpen:
				case JsonTokenType.ArrayOpen:
					SkipValue();
					return 1;
				case JsonTokenType.Null:
				case JsonTokenType.False:
					return 0;
				case JsonTokenType.True:
					return 1;
				case JsonTokenType.String:
					// long.TryParse with its default integer style rejects "1e3" and "2.5", so
					// these go through the double fallback; "1e3" gives 1000.
					if (!long.TryParse(valueToken.Value, out value))
					{
						double d;

						if (Calc.TryParseNumber(valueToken.Value, out d))
						{
							return (long)Calc.Truncate(d);
						}

						return 0;
					}

					return value;
				case JsonTokenType.EOF:
					return 0;
				default:
					throw new StreamingJsonTempException();
				}
			}

			// A number token such as 1e3 fails the long parse and throws unless coerce is set.
			if (!long.TryParse(valueToken.Value, out value))
			{
				if (coerce == true)
				{
					double d;

					if (Calc.TryParseNumber(valueToken.Value, out d))
					{
						return (long)Calc.Truncate(d);
					}

					return 0;
				}

				throw new StreamingJsonTempException();
			}

			return value;
		}
		/// <summary>
		/// Gives null for any current value. A container is skipped so the position ends on its
		/// close; the coerce flag is not consulted.
		/// </summary>
		public object ReadNull(bool coerce = false)
		{
			SkipValue();
			return null;
		}
		public T ReadNull<T>(bool coerce = false)
		{
			SkipValue();
			return default(T);
		}

		/// <summary>
		/// The narrow integer readers all go through ReadInteger and hand its long to Cast for the
		/// conversion to the target width.
		/// </summary>
		public sbyte ReadInt8(bool coerce= false)
		{
			return Cast.ToSByte(ReadInteger(coerce));
		}
		public byte ReadUInt8(bool coerce = false)
		{
			return Cast.ToByte(ReadInteger(coerce));
		}
		public short ReadInt16(bool coerce = false)
		{
			return Cast.ToShort(ReadInteger(coerce));
		}
		public ushort ReadUInt16(bool coerce = false)
		{
			return Cast.ToUShort(ReadInteger(coerce));
		}
		public int ReadInt32(bool coerce = false)
		{
			return Cast.ToInt(ReadInteger(coerce));
		}
		public uint ReadUInt32(bool coerce = false)
		{
			return Cast.ToUInt(ReadInteger(coerce));
		}
		
		/// <summary>
		/// The cast from double rounds to the nearest float, and NaN from a coerced container stays
		/// NaN.
		/// </summary>
		public float ReadSingle(bool coerce = false)
		{
			return (float)ReadNumber(coerce);
		}

		public double ReadDouble(bool coerce = false)
		{
			return ReadNumber(coerce);
		}

		/// <summary>
		/// The opening brace was already consumed when the token was read, so this only checks the
		/// current value and opens a new comma-tracking level.
		/// </summary>
		public void BeginReadObject()
		{
			if (valueToken.Type != JsonTokenType.ObjectOpen)
			{
				throw new StreamingJsonTempException();
			}

			Push(firstValueStack, true);
		}
		public void EndReadObject()
		{
			// The closing brace is still unread here, because ReadObjectValue only peeks at it;
			// this call consumes it.
			if (ReadToken().Type != JsonTokenType.ObjectClose)
			{
				throw new StreamingJsonTempException();
			}

			Pop(firstValueStack);

			// An empty stack after the pop means the outermost container just closed, so the rest
			// of the text must be whitespace only.
			if (root)
			{
				if (ReadToken().Type != JsonTokenType.EOF)
				{
					throw new StreamingJsonTempException();
				}
			}
		}
		/// <summary>
		/// Opens the object and hands this reader to a JsonObjectReader that walks its members.
		/// </summary>
		public JsonObjectReader ReadObject()
		{
			BeginReadObject();

			return new JsonObjectReader(this);
		}

		/// <summary>
		/// Like BeginReadObject, this checks the already-consumed bracket and opens a new
		/// comma-tracking level.
		/// </summary>
		public void BeginReadArray()
		{
			if (valueToken.Type != JsonTokenType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			Push(firstValueStack, true);
		}
		public void EndReadArray()
		{
			// Consumes the ']' that ReadArrayValue detected by peeking but left in place.
			if (ReadToken().Type != JsonTokenType.ArrayClose)
			{
				throw new StreamingJsonTempException();
			}

			Pop(firstValueStack);

			if (root)
			{
				if (ReadToken().Type != JsonTokenType.EOF)
				{
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// Opens the array and hands this reader, along with the length limits, to a
		/// JsonArrayReader.
		/// </summary>
		public JsonArrayReader ReadArray(int minLength = 0, int maxLength = -1)
		{
			BeginReadArray();

			return new JsonArrayReader(this, minLength, maxLength);
		}

		/// <summary>
		/// Moves to the next element of the innermost open array and returns its kind. At ']' it
		/// returns ArrayClose without consuming the bracket, so the caller must then call
		/// EndReadArray.
		/// </summary>
		public JsonValueType ReadArrayValue()
		{
			// TryPeekToken returns false for value characters such as digits or quotes, which then
			// fall through to a normal read.
			if (TryPeekToken(out JsonTokenType peek) && peek == JsonTokenType.ArrayClose)
			{
				return JsonValueType.ArrayClose;
			}

			valueToken = ReadToken();

			// Every element after the first must be preceded by a comma; the comma is read and
			// discarded before the value token.
			if (!isFirstValue)
			{
				if (valueToken.Type != JsonTokenType.Comma)
				{
					throw new StreamingJsonTempException();
				}

				valueToken = ReadToken();
			}
			else
			{
				// Clearing the top flag makes the next element of this array require a comma.
				firstValueStack[firstValueStack.Count - 1] = false;
			}

			// Colons, closes and end of text are rejected here, so a missing element such as [1,]
			// throws.
			if (valueToken.Type != JsonTokenType.False &&
				valueToken.Type != JsonTokenType.True &&
				valueToken.Type != JsonTokenType.Null &&
				valueToken.Type != JsonTokenType.Number &&
				valueToken.Type != JsonTokenType.String &&
				valueToken.Type != JsonTokenType.ArrayOpen &&
				valueToken.Type != JsonTokenType.ObjectOpen)
			{
				throw new StreamingJsonTempException();
			}

			// The token type is converted to the value type by its underlying number.
			return (JsonValueType)valueToken.Type;
		}

		/// <summary>
		/// Moves to the next member of the innermost open object and returns its name and value
		/// kind. valueToken becomes the member's value, ready for a Read call. At '}' it returns
		/// ObjectClose without consuming it.
		/// </summary>
		public JsonObjectValue ReadObjectValue()
		{
			if (TryPeekToken(out JsonTokenType peek) && peek == JsonTokenType.ObjectClose)
			{
				return new JsonObjectValue(null, JsonValueType.ObjectClose);
			}

			JsonToken nameToken = ReadToken();

			if (!isFirstValue)
			{
				if (nameToken.Type != JsonTokenType.Comma)
				{
					throw new StreamingJsonTempException();
				}

				nameToken = ReadToken();
			}
			else
			{
				firstValueStack[firstValueStack.Count - 1] = false;
			}

			// Member names must be strings.
			if (nameToken.Type != JsonTokenType.String)
			{
				throw new StreamingJsonTempException();
			}

			string name = nameToken.Value;

			nameToken = ReadToken();

			if (nameToken.Type != JsonTokenType.Colon)
			{
				throw new StreamingJsonTempException();
			}

			// The value token is stored in valueToken rather than returned, so the scalar readers
			// can interpret it next.
			valueToken = ReadToken();

			if (valueToken.Type != JsonTokenType.False &&
				valueToken.Type != JsonTokenType.True &&
				valueToken.Type != JsonTokenType.Null &&
				valueToken.Type != JsonTokenType.Number &&
				valueToken.Type != JsonTokenType.String &&
				valueToken.Type != JsonTokenType.ArrayOpen &&
				valueToken.Type != JsonTokenType.ObjectOpen)
			{
				throw new StreamingJsonTempException();
			}

			return new JsonObjectValue(name, (JsonValueType)valueToken.Type);
		}

		/// <summary>
		/// Compares characters one by one, by exact char value, from the start of source.
		/// </summary>
		private static bool StartsWith(string source, string value)
		{
			if (source.Length < value.Length)
			{
				return false;
			}

			for (int i = 0; i < value.Length; i++)
			{
				if (source[i] != value[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Walks both strings backwards from their last characters.
		/// </summary>
		private static bool EndsWith(string source, string value)
		{
			if (source.Length < value.Length)
			{
				return false;
			}

			int sourceIndex = source.Length - 1;

			for (int i = value.Length - 1; i >= 0; i--)
			{
				if (source[sourceIndex] != value[i])
				{
					return false;
				}

				sourceIndex--;
			}

			return true;
		}

		public const string FixedArrayTypePrefix = "fixedArray ";
		/// <summary>
		/// Checks that the current value is the string "fixedArray " followed by matchType. For
		/// example, matchType int32 requires exactly 11 + 5 = 16 characters. A string of any other
		/// length throws from ReadString instead of returning false.
		/// </summary>
		private bool IsFixedArrayTypeDescriptor(string matchType)
		{
			int matchLength = FixedArrayTypePrefix.Length + matchType.Length;
			string type = ReadString(minLength: matchLength, maxLength: matchLength);

			// ReadString returns null when the current value is a JSON null.
			if (type == null)
			{
				return false;
			}

			if (!StartsWith(type, JsonStringReader.FixedArrayTypePrefix))
			{
				return false;
			}

			if (!EndsWith(type, matchType))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Closes one array on the given reader; it is handed to JsonArrayReader as its end
		/// callback.
		/// </summary>
		private static void EndReadFixedArray(IJsonReader reader)
		{
			reader.EndReadArray();
		}
		private static JsonArrayReader.OnEndDelegate _endReadFixedArrayDelegate;
		private static JsonArrayReader.OnEndDelegate endReadFixedArrayDelegate
		{
			get
			{
				// The delegate is created on first use and cached, so every ReadFixedArray call
				// shares one instance.
				return _endReadFixedArrayDelegate ?? (_endReadFixedArrayDelegate = EndReadFixedArray);
			}
		}

		/// <summary>
		/// Reads the header of a wrapper array [descriptor?, length, [items]] and returns a
		/// JsonArrayReader positioned inside the inner array, carrying the declared length.
		/// </summary>
		public JsonArrayReader ReadFixedArray(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				// For null, nothing is opened and the reader gets length -1; the position stays on
				// the null.
				return new JsonArrayReader(this, -1, endReadFixedArrayDelegate, minLength, maxLength);
			}

			BeginReadArray();

			// The first element is either the "fixedArray any" descriptor or the length itself.
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("any"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			// Reads the length without coerce, so a non-integer length throws; Cast decides how an
			// out-of-range long converts.
			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			// The third element must be the inner item array; it is opened here, and the returned
			// reader continues inside it.
			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			BeginReadArray();

			return new JsonArrayReader(this, length, endReadFixedArrayDelegate, minLength, maxLength);
		}

		/// <summary>
		/// Reads a wrapper array [descriptor?, length, items], where items is either an array of
		/// byte numbers or a Base64 string. The decoded length must equal the declared length; the
		/// wrapper is closed before returning.
		/// </summary>
		public BinaryData ReadBinary(string fixedArrayType, int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			BinaryData value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor(fixedArrayType))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			// peek is reused to tell the two item forms apart.
			if ((peek = ReadArrayValue()) == JsonValueType.ArrayOpen)
			{
				value = new BinaryData(length);

				BeginReadArray();

				int index = 0;

				// Each item is checked against maxLength, its kind, and the allocated length
				// before being stored, so an array with more items than declared throws partway
				// through.
				while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
				{
					if (maxLength >= 0 && index >= maxLength)
					{
						throw new StreamingJsonTempException();
					}

					if (peek != JsonValueType.Number)
					{
						throw new StreamingJsonTempException();
					}

					if (index >= value.Length)
					{
						throw new StreamingJsonTempException();
					}

					// ReadUInt8 reads without coerce and narrows through Cast.ToByte.
					value[index++] = ReadUInt8();
				}

				// minLength is checked against the count actually read, separately from the
				// declared length.
				if (index < minLength)
				{
					throw new StreamingJsonTempException();
				}

				// Closes the inner item array; the wrapper is closed by the EndReadArray below.
				EndReadArray();
			}
			else if (peek == JsonValueType.String)
			{
				// The Base64 text is decoded by Brivizo.Text.Base64; only its resulting length is
				// checked against the header.
				value = Brivizo.Text.Base64.Decode(ReadString());
			}
			else
			{
				throw new StreamingJsonTempException();
			}

			// Applies to both forms, so a header claiming 3 bytes with a 2-byte Base64 payload
			// throws.
			if (value.Length != length)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			return value;
		}
		public BinaryData ReadBinary(int minLength = 0, int maxLength = -1)
		{
			return ReadBinary("binary", minLength, maxLength);
		}
		/// <summary>
		/// The result is cast to ByteArray, so ReadBinary must produce that type for this call to
		/// succeed.
		/// </summary>
		public ByteArray ReadUInt8Array(int minLength = 0, int maxLength = -1)
		{
			return (ByteArray)ReadBinary("uint8", minLength, maxLength);
		}

		/// <summary>
		/// Same wrapper layout as ReadBinary, but only the inner-array form is accepted. Example:
		/// [2,[-1,5]] gives two sbytes.
		/// </summary>
		public SByteArray ReadInt8Array(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			SByteArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("int8"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			// Slots are allocated from the declared length before any item is read.
			value = new SByteArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadInt8();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			// The first call closes the inner item array; the second closes the wrapper.
			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements narrowed through ReadInt16.
		/// </summary>
		public ShortArray ReadInt16Array(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			ShortArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("int16"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new ShortArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadInt16();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements narrowed through ReadUInt16.
		/// </summary>
		public UShortArray ReadUInt16Array(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			UShortArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("uint16"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new UShortArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadUInt16();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements read through ReadInt32.
		/// </summary>
		public IntArray ReadInt32Array(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			IntArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("int32"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new IntArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadInt32();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements narrowed through ReadUInt32.
		/// </summary>
		public UIntArray ReadUInt32Array(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			UIntArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("uint32"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new UIntArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadUInt32();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}

		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements read as doubles and rounded to
		/// float.
		/// </summary>
		public FloatArray ReadSingleArray(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			FloatArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("single"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new FloatArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadSingle();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same layout and checks as ReadInt8Array, with elements parsed as doubles.
		/// </summary>
		public DoubleArray ReadDoubleArray(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			DoubleArray value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("double"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new DoubleArray(length);

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				if (peek != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadDouble();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}

		/// <summary>
		/// Same wrapper layout, with true/false items; if fewer items than declared arrive, the
		/// trailing slots stay false.
		/// </summary>
		public bool[] ReadBoolArray(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			bool[] value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("bool"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new bool[length];

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				// Numbers such as 0 or 1 are rejected, because items are read without coerce.
				if (!IsBool())
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadBool();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}
		/// <summary>
		/// Same wrapper layout; items may be strings or null, and a null item is stored as null.
		/// </summary>
		public string[] ReadStringArray(int minLength = 0, int maxLength = -1)
		{
			if (valueToken.Type == JsonTokenType.Null)
			{
				return null;
			}

			BeginReadArray();

			string[] value;
			JsonValueType peek = ReadArrayValue();

			if (peek == JsonValueType.String)
			{
				if (!IsFixedArrayTypeDescriptor("string"))
				{
					throw new StreamingJsonTempException();
				}

				if (ReadArrayValue() != JsonValueType.Number)
				{
					throw new StreamingJsonTempException();
				}
			}
			else if (peek != JsonValueType.Number)
			{
				throw new StreamingJsonTempException();
			}

			int length = ReadInt32();

			if (length < minLength)
			{
				throw new StreamingJsonTempException();
			}

			if (maxLength >= 0 && length > maxLength)
			{
				throw new StreamingJsonTempException();
			}

			if (ReadArrayValue() != JsonValueType.ArrayOpen)
			{
				throw new StreamingJsonTempException();
			}

			value = new string[length];

			BeginReadArray();

			int index = 0;

			while ((peek = ReadArrayValue()) != JsonValueType.ArrayClose)
			{
				if (maxLength >= 0 && index >= maxLength)
				{
					throw new StreamingJsonTempException();
				}

				// Null passes this check because ReadString returns null for it without needing
				// coerce.
				if (peek != JsonValueType.String && !IsNull())
				{
					throw new StreamingJsonTempException();
				}

				if (index >= value.Length)
				{
					throw new StreamingJsonTempException();
				}

				value[index++] = ReadString();
			}

			if (index < minLength)
			{
				throw new StreamingJsonTempException();
			}

			EndReadArray();

			EndReadArray();

			return value;
		}

		public bool IsObject()
		{
			return valueToken.Type == JsonTokenType.ObjectOpen;
		}

		public bool IsArray()
		{
			return valueToken.Type == JsonTokenType.ArrayOpen;
		}

		public bool IsString()
		{
			return valueToken.Type == JsonTokenType.String;
		}
		public bool IsNumber()
		{
			return valueToken.Type == JsonTokenType.Number;
		}

		public bool IsBool()
		{
			return valueToken.Type == JsonTokenType.True || valueToken.Type == JsonTokenType.False;
		}

		public bool IsNull()
		{
			return valueToken.Type == JsonTokenType.Null;
		}

		/// <summary>
		/// True only for number tokens; for example 1.50 is false and 2e3 is true.
		/// </summary>
		public bool IsInteger()
		{
			return valueIsInteger;
		}

		/// <summary>
		/// The current token type converted by its underlying number, including close and
		/// end-of-text kinds left by SkipValue or reached at the end.
		/// </summary>
		public JsonValueType CurrentType
		{
			get { return (JsonValueType)valueToken.Type; }
		}

		// ---------------------------------------------------------
		// Private Methods
		// ---------------------------------------------------------

		private bool eof
		{
			// Every character read goes through this check, so using the reader after Dispose
			// fails here on the null json.
			get { return index >= json.Length; }
		}

		/// <summary>
		/// Accepts only a token that can start a value; an empty or whitespace-only text gives EOF
		/// and throws.
		/// </summary>
		private void ReadFirstToken()
		{
			JsonToken token = ReadToken();

			switch (token.Type)
			{
			case JsonTokenType.ArrayOpen:
			case JsonTokenType.ObjectOpen:
			case JsonTokenType.String:
			case JsonTokenType.Number:
			case JsonTokenType.True:
			case JsonTokenType.False:
			case JsonTokenType.Null:
				valueToken = token;
				return;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Reports the next structural token without consuming it. Returns false, with a
		/// placeholder type, when the next character starts a string, number or literal. Any
		/// whitespace it passes over stays consumed.
		/// </summary>
		private bool TryPeekToken(out JsonTokenType type)
		{
			if (eof)
			{
				type = JsonTokenType.EOF;
				return true;
			}

			char c;
			while (IsWhitespace(c = GetChar())) ;

			// Steps back over the character just read, so the next ReadToken sees it again. At end
			// of text, GetChar did not advance, so this leaves index on the last character.
			index--;
			
			// Tells a real end of text apart from a literal '\0' character inside the JSON, which
			// then hits the default case.
			if (c == '\0' && index + 1 >= json.Length)
			{
				type = JsonTokenType.EOF;
				return true;
			}

			switch (c)
			{
			case '{': type = JsonTokenType.ObjectOpen; return true;
			case '}': type = JsonTokenType.ObjectClose; return true;
			case '[': type = JsonTokenType.ArrayOpen; return true;
			case ']': type = JsonTokenType.ArrayClose; return true;
			case ':': type = JsonTokenType.Colon; return true;
			case ',': type = JsonTokenType.Comma; return true;
			default:
				type = 0;
				return false;
			}
		}

		/// <summary>
		/// Skips whitespace and consumes one complete token, returning its text and type; malformed
		/// input throws rather than returning an error token.
		/// </summary>
		private JsonToken ReadToken()
		{
			if (eof)
			{
				return new JsonToken(null, JsonTokenType.EOF);
			}

			char currChar;
			while (IsWhitespace(currChar = GetChar())) ;

			// At end of text GetChar returns '\0' without advancing, so index is at the length; a
			// '\0' inside the text leaves index smaller and throws below instead.
			if (currChar == '\0' && index >= json.Length)
			{
				return new JsonToken(null, JsonTokenType.EOF);
			}

			switch (currChar)
			{
			case '{': return new JsonToken("{", JsonTokenType.ObjectOpen);
			case '}': return new JsonToken("}", JsonTokenType.ObjectClose);
			case '[': return new JsonToken("[", JsonTokenType.ArrayOpen);
			case ']': return new JsonToken("]", JsonTokenType.ArrayClose);
			case ':': return new JsonToken(":", JsonTokenType.Colon);
			case ',': return new JsonToken(",", JsonTokenType.Comma);
			// Collects characters up to the next unescaped quote. The end of text inside a string
			// throws, so an unterminated string cannot return.
			case '"':
			{
				str.Clear();

				bool escaped = false;

				while (true)
				{
					if (eof)
					{
						throw new StreamingJsonTempException();
					}

					if (escaped)
					{
						// The character after the backslash is handled by ReadTokenEscape, which
						// appends its decoded form.
						ReadTokenEscape();
						escaped = false;
					}
					else
					{
						currChar = GetChar();

						if (currChar == '\\')
						{
							escaped = true;
						}
						else if (currChar == '"')
						{
							break;
						}
						else
						{
							str.Append(currChar);
						}
					}
				}
				
				return new JsonToken(str.ToString(), JsonTokenType.String);
			}
			// The first letter was matched by the switch; the remaining letters must follow
			// exactly, so "tru" at the end of text throws.
			case 't':
			{
				for (int i = 1; i < trueStringLen; i++)
				{
					if (eof)
					{
						throw new StreamingJsonTempException();
					}

					if (GetChar() != trueString[i])
					{
						throw new StreamingJsonTempException();
					}
				}

				currChar = PeekChar();

				// A following letter or digit means a longer word, such as "trueish", and throws;
				// punctuation or whitespace is left unread for the next token.
				if (currChar.IsAsciiLetter(true, true) || currChar.IsDigit())
				{
					throw new StreamingJsonTempException();
				}

				return new JsonToken(trueString, JsonTokenType.True);
			}
			case 'f':
			{
				for (int i = 1; i < falseStringLen; i++)
				{
					if (eof)
					{
						throw new StreamingJsonTempException();
					}

					if (GetChar() != falseString[i])
					{
						throw new StreamingJsonTempException();
					}
				}

				currChar = PeekChar();

				if (currChar.IsAsciiLetter(true, true) || currChar.IsDigit())
				{
					throw new StreamingJsonTempException();
				}

				return new JsonToken(falseString, JsonTokenType.False);
			}
			case 'n':
			{
				for (int i = 1; i < nullStringLen; i++)
				{
					if (eof)
					{
						throw new StreamingJsonTempException();
					}

					if (GetChar() != nullString[i])
					{
						throw new StreamingJsonTempException();
					}
				}

				currChar = PeekChar();

				if (currChar.IsAsciiLetter(true, true) || currChar.IsDigit())
				{
					throw new StreamingJsonTempException();
				}

				return new JsonToken(nullString, JsonTokenType.Null);
			}
			// Reads an optional sign with integer digits, then an optional fraction, then an
			// optional exponent with its own sign; for example -12.5e+3 is taken whole.
			case '-':
			case '0':
			case '1':
			case '2':
			case '3':
			case '4':
			case '5':
			case '6':
			case '7':
			case '8':
			case '9':
			{
				str.Clear();

				str.Append(currChar);

				// Only digits are consumed; the first non-digit is left in place for the checks
				// that follow.
				ReadTokenDigits();

				if (PeekChar() == '.')
				{
					str.Append(GetChar());

					ReadTokenDigits();
				}

				currChar = PeekChar();

				if (currChar == 'e' || currChar == 'E')
				{
					str.Append(GetChar());

					currChar = PeekChar();

					if (currChar == '+' || currChar == '-')
					{
						str.Append(GetChar());
					}

					ReadTokenDigits();
				}

				currChar = PeekChar();

				// Rejects numbers run together with letters, such as 12abc. A second dot also
				// stops the token, and ReadTokenDigits leaves it unread.
				if (currChar.IsAsciiLetter(true, true) || currChar.IsDigit())
				{
					throw new StreamingJsonTempException();
				}

				// Computed from the token text, so IsInteger needs no separate parse.
				numberExponent = NumberExponent(str.ToString());

				return new JsonToken(str.ToString(), JsonTokenType.Number);
			}
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// The power of ten of a number token's last significant digit: 1.5 gives -1, 100 and 1.0
		/// give 0, 15e2 gives 2.
		/// </summary>
		private static int NumberExponent(string number)
		{
			int e = number.IndexOfAny(new[] { 'e', 'E' });
			int exponent = 0;
			if (e >= 0)
			{
				// Example 1.25e1: the exponent 1 is parsed and the mantissa becomes "1.25".
				int.TryParse(number.Substring(e + 1), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out exponent);
				number = number.Substring(0, e);
			}
			int dot = number.IndexOf('.');
			if (dot >= 0)
			{
				// Trailing zeros are dropped before counting fraction digits: "1.25" has 2, so 1 -
				// 2 = -1; "1.0" trims to "1." with 0 digits.
				exponent -= number.TrimEnd('0').Length - dot - 1;
			}
			return exponent;
		}

		/// <summary>
		/// Decodes one escape after a backslash; any escape letter not listed throws.
		/// </summary>
		private void ReadTokenEscape()
		{
			char c = GetChar();

			if (c == 'u')
			{
				// index is passed by value, so the parser cannot move it, which is why the four
				// hex digits are skipped here by hand.
				if (!Calc.TryParseHex(json, index, out int value, autoAdvance: true, lengthLimit: 4, order: Endian.Big))
				{
					throw new StreamingJsonTempException();
				}

				index += 4;
				str.Append((char)value);
				return;
			}
			switch (c)
			{
			case 'b': str.Append('\b'); break;
			case 'f': str.Append('\f'); break;
			case 'n': str.Append('\n'); break;
			case 'r': str.Append('\r'); break;
			case 't': str.Append('\t'); break;
			case '/': str.Append('/'); break;
			case '\\': str.Append('\\'); break;
			case '"': str.Append('"'); break;
			default: throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Appends consecutive digits to str and stops at end of text or just before the first
		/// non-digit.
		/// </summary>
		private void ReadTokenDigits()
		{
			char c;
			while (true)
			{
				if (eof)
				{
					return;
				}

				c = GetChar();

				if (!c.IsDigit())
				{
					// Steps back so the non-digit is read again as part of the next check or
					// token.
					index--;
					break;
				}

				str.Append(c);
			}
		}

		/// <summary>
		/// Only space, tab, line feed and carriage return are skipped between tokens; any other
		/// character starts a token.
		/// </summary>
		private static bool IsWhitespace(char c)
		{
			return c == ' ' || c == '\t' || c == '\n' || c == '\r';
		}

		/// <summary>
		/// Returns the current character and advances. At end of text it returns '\0' and does not
		/// advance, which callers rely on for their end checks.
		/// </summary>
		private char GetChar()
		{
			if (eof)
			{
				return '\0';
			}

			return json[index++];
		}

		/// <summary>
		/// Looks at the current character without advancing; it returns '\0' at end of text.
		/// </summary>
		private char PeekChar()
		{
			if (eof)
			{
				return '\0';
			}

			return json[index];
		}

		/// <summary>
		/// Ignores an empty stack, so an extra close does not fail here; the token checks in
		/// EndRead catch mismatches first.
		/// </summary>
		private static void Pop(List<bool> stack)
		{
			if (stack.Count > 0)
			{
				stack.RemoveAt(stack.Count - 1);
			}
		}

		private static void Push(List<bool> stack, bool value)
		{
			stack.Add(value);
		}

		/// <summary>
		/// Releases the text; the reader must not be used afterwards, since every read touches json
		/// through eof.
		/// </summary>
		public void Dispose()
		{
			this.json = null;
		}


		/// <summary>
		/// With no container open the answer is true, so a top-level read needs no leading comma.
		/// </summary>
		private bool isFirstValue
		{
			get
			{
				if (firstValueStack.Count <= 0)
				{
					return true;
				}

				return firstValueStack[firstValueStack.Count - 1];
			}
		}

		/// <summary>
		/// Checked in EndReadObject and EndReadArray after their pop, so it is true exactly when
		/// the container just closed was the outermost one.
		/// </summary>
		private bool root
		{
			get
			{
				return firstValueStack.Count == 0;
			}
		}
	}
}
