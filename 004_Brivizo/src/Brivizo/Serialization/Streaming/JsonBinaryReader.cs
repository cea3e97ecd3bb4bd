/*
 * Reads a binary-encoded JSON document from an IBinaryReader one token at a time, behind the
 * pull-style IJsonReader interface. Each token is a single byte naming the kind of value. Scalar
 * payloads, string length prefixes and typed-array headers follow that byte in the stream.
 * ReadToken and ReadFirstToken consume only the token byte, plus the type and count of a typed
 * array. The caller must therefore consume the payload with a Read* method or SkipValue before
 * advancing with ReadArrayValue or ReadObjectValue. A depth counter tracks open containers and
 * marks the end of the document when the root closes; after that, any further token read throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.Text;
using Brivizo.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Brivizo.Serialization.Streaming
{
	/// <summary>
	/// Read failures throw StreamingJsonTempException, from an unknown token byte to a type
	/// mismatch in strict mode. Methods that take a coerce flag instead convert between value kinds
	/// where this class defines a conversion.
	/// </summary>
	public class JsonBinaryReader : IJsonReader, IDisposable, IJsonContainerFinalizer
	{
		/// <summary>
		/// Source of all bytes; it is closed when this reader is disposed with disposing set.
		/// </summary>
		IBinaryReader json;

		/// <summary>
		/// Kind of the most recently read token; its payload, if any, stays unread in the stream
		/// until a Read* or skip call consumes it.
		/// </summary>
		BinJsonToken tokenType;

		/// <summary>
		/// Element type and count of the last TypedArrayOpen token, filled in by ReadTypedArrayInfo
		/// and left unchanged by other tokens.
		/// </summary>
		BinJsonFixedArray typedArrayType;
		int typedArrayLength;

		/// <summary>
		/// Set once the root value is complete: at once for a scalar root, or when depth returns to
		/// zero on the closing token of a container root.
		/// </summary>
		bool eof = false;
		/// <summary>
		/// Number of currently open containers; typed arrays count too, so their closing ArrayClose
		/// token balances them.
		/// </summary>
		int depth = 0;

		/// <summary>
		/// Containers entered by SkipValue, so nested values can be skipped with a loop instead of
		/// recursion.
		/// </summary>
		Stack<BinJsonToken> skipStack;

		/// <summary>
		/// With requireHeader false the stream may start directly with a value, though header and
		/// no-op tokens before it are still accepted and skipped. After construction the reader
		/// sits on the root token with its payload unread.
		/// </summary>
		public JsonBinaryReader(IBinaryReader reader, bool requireHeader = true)
		{
			json = reader;
			skipStack = new Stack<BinJsonToken>(0);

			if (requireHeader)
			{
				ReadFileHeader();
			}
			ReadFirstToken();
		}

		/// <summary>
		/// Reads a length-prefixed UTF-8 string; the prefix width depends on the token. The 8
		/// variants use one unsigned byte, the 16 variants an unsigned 16-bit value and the 32
		/// variants a signed 32-bit value. With makeString false the bytes are still read, so the
		/// stream stays aligned on the next token, but no string is built and null is returned.
		/// </summary>
		string ReadStringData(BinJsonToken type, bool makeString = true)
		{
			int length;
			switch (type)
			{
			case BinJsonToken.Key8:
			case BinJsonToken.String8:
				length = json.ReadByte();
				break;
			
			case BinJsonToken.Key16:
			case BinJsonToken.String16:
				length = json.ReadUInt16();
				break;

			case BinJsonToken.Key32:
			case BinJsonToken.String32:
				length = json.ReadInt32();
				break;

			default:
				throw new StreamingJsonTempException();
			}

			// Only the 32-bit prefix can be negative, for example an Int32 of -1, which is
			// rejected before any data is requested.
			if (length < 0)
				throw new StreamingJsonTempException();

			BinaryData data = json.ReadData(length);

			if (!makeString)
				return null;

			return UTF8.FromBinaryData(data, true);
		}

		/// <summary>
		/// Consumes the payload of the current token without returning it, so the next ReadToken
		/// lands on a token byte. Container open and close tokens and the literal tokens carry no
		/// payload. Typed arrays with a fixed element type are consumed by the matching Read*Array
		/// method, which also reads their closing token.
		/// </summary>
		void SkipReadValue()
		{
			switch (tokenType)
			{
			case BinJsonToken.Key8:
			case BinJsonToken.String8:
			case BinJsonToken.Key16:
			case BinJsonToken.String16:
			case BinJsonToken.Key32:
			case BinJsonToken.String32:
				ReadStringData(tokenType, false);
				break;
			case BinJsonToken.Double:
				json.ReadDouble();
				break;
			case BinJsonToken.Single:
				json.ReadSingle();
				break;
			case BinJsonToken.UInt8:
				json.ReadByte();
				break;
			case BinJsonToken.Int8:
				json.ReadSByte();
				break;
			case BinJsonToken.UInt16:
				json.ReadUInt16();
				break;
			case BinJsonToken.Int16:
				json.ReadInt16();
				break;
			case BinJsonToken.UInt32:
				json.ReadUInt32();
				break;
			case BinJsonToken.Int32:
				json.ReadInt32();
				break;
			case BinJsonToken.Integer:
				json.ReadDouble();
				break;
			case BinJsonToken.SmallInteger:
				json.ReadSingle();
				break;

			// An Any typed array matches no case and reads nothing here; SkipValue walks it as an
			// ordinary array before reaching this point.
			case BinJsonToken.TypedArrayOpen:
				switch (typedArrayType)
				{
				case BinJsonFixedArray.String: ReadStringArray(); break;
				case BinJsonFixedArray.Bool: ReadBoolArray(); break;
				case BinJsonFixedArray.Double: ReadDoubleArray(); break;
				case BinJsonFixedArray.Single: ReadSingleArray(); break;
				case BinJsonFixedArray.UInt32: ReadUInt32Array(); break;
				case BinJsonFixedArray.Int32: ReadInt32Array(); break;
				case BinJsonFixedArray.UInt16: ReadUInt16Array(); break;
				case BinJsonFixedArray.Int16: ReadInt16Array(); break;
				case BinJsonFixedArray.UInt8: ReadUInt8Array(); break;
				case BinJsonFixedArray.Int8: ReadInt8Array(); break;
				}
				break;

			case BinJsonToken.ArrayOpen:
			case BinJsonToken.ArrayClose:
			case BinJsonToken.ObjectOpen:
			case BinJsonToken.ObjectClose:
			case BinJsonToken.False:
			case BinJsonToken.True:
			case BinJsonToken.Null:
				break;

			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Skips the current value and everything nested in it. A container token is pushed on
		/// skipStack. Each pass of the loop then reads the next element token of the innermost
		/// container; a closing token pops the stack, and the loop ends when the stack empties. For
		/// [1,[2]] the stack goes [A], then [A,A] at the inner open, back to [A] at the inner
		/// close, and empty at the outer close. The reader is left on the outer ArrayClose token.
		/// </summary>
		public void SkipValue()
		{
			do
			{
				// Typed arrays of element type Any hold ordinary tokens, so they are walked like
				// plain arrays rather than read in bulk.
				if (tokenType == BinJsonToken.ArrayOpen || (tokenType == BinJsonToken.TypedArrayOpen && typedArrayType == BinJsonFixedArray.Any))
				{
					skipStack.Push(BinJsonToken.ArrayOpen);
					BeginReadArray();
				}
				else if (tokenType == BinJsonToken.ObjectOpen)
				{
					skipStack.Push(tokenType);
					BeginReadObject();
				}
				else
				{
					// Consumes scalar payloads. After a pop that leaves the stack non-empty, this
					// also sees the close token just read, which has no payload.
					SkipReadValue();
				}

				if (skipStack.Count > 0)
				{
					if (skipStack.Peek() == BinJsonToken.ArrayOpen)
					{
						if (ReadArrayValue() == JsonValueType.ArrayClose)
						{
							// ReadArrayValue has already read the close token, so FinalizeArray
							// only verifies it instead of reading another.
							FinalizeArray(false);
							skipStack.Pop();
						}
					}
					else
					{
						// ReadObjectValue consumes the key as well, so only the value token is
						// left for the next pass to handle.
						if (ReadObjectValue().Type == JsonValueType.ObjectClose)
						{
							FinalizeObject(false);
							skipStack.Pop();
						}
					}
				}
			} while (skipStack.Count > 0);

			if (skipStack.Count > 0)
				skipStack.Clear();
		}

		/// <summary>
		/// Strict mode accepts only numeric tokens. Coerce also maps booleans to 1 and 0 and null
		/// to 0, parses strings with Calc.TryParseNumber, and skips containers, returning NaN. Each
		/// branch reads exactly the payload width its token announces, which keeps the stream
		/// aligned.
		/// </summary>
		public double ReadNumber(bool coerce = false)
		{
			double result;
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ArrayOpen:
				case BinJsonToken.ObjectOpen:
					SkipValue();
					return double.NaN;

				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					// The value Calc.TryParseNumber leaves in result is returned whether or not
					// parsing succeeded.
					Calc.TryParseNumber(ReadStringData(tokenType), out result);
					return result;
				case BinJsonToken.True:
					return 1;
				case BinJsonToken.False:
					return 0;
				case BinJsonToken.Double:
					return json.ReadDouble();
				case BinJsonToken.Single:
					return json.ReadSingle();
				case BinJsonToken.UInt8:
					return json.ReadByte();
				case BinJsonToken.Int8:
					return json.ReadSByte();
				case BinJsonToken.UInt16:
					return json.ReadUInt16();
				case BinJsonToken.Int16:
					return json.ReadInt16();
				case BinJsonToken.UInt32:
					return json.ReadUInt32();
				case BinJsonToken.Int32:
					return json.ReadInt32();
				case BinJsonToken.Integer:
					// Integer and SmallInteger tokens store their value as a double and a float
					// respectively, and pass through Calc.Truncate before being returned.
					result = json.ReadDouble();
					return Calc.Truncate(result);
				case BinJsonToken.SmallInteger:
					result = json.ReadSingle();
					return Calc.Truncate(result);

				case BinJsonToken.Null:
					return 0;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (tokenType)
				{
				case BinJsonToken.Double:
					return json.ReadDouble();
				case BinJsonToken.Single:
					return json.ReadSingle();
				case BinJsonToken.UInt8:
					return json.ReadByte();
				case BinJsonToken.Int8:
					return json.ReadSByte();
				case BinJsonToken.UInt16:
					return json.ReadUInt16();
				case BinJsonToken.Int16:
					return json.ReadInt16();
				case BinJsonToken.UInt32:
					return json.ReadUInt32();
				case BinJsonToken.Int32:
					return json.ReadInt32();
				case BinJsonToken.Integer:
					result = json.ReadDouble();
					return Calc.Truncate(result);
				case BinJsonToken.SmallInteger:
					result = json.ReadSingle();
					return Calc.Truncate(result);
				default:
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// Strict mode accepts only the two boolean tokens. Coerce treats every container and every
		/// string as true, even an empty string, and null as false. Numbers are true when nonzero,
		/// Integer and SmallInteger after Calc.Truncate: an Int16 payload of 0 gives false and a
		/// Double of 0.5 gives true.
		/// </summary>
		public bool ReadBool(bool coerce = false)
		{
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ArrayOpen:
				case BinJsonToken.ObjectOpen:
					SkipValue();
					return true;

				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					// The string content does not affect the result, but its bytes must still be
					// consumed.
					ReadStringData(tokenType, false);
					return true;
				case BinJsonToken.True:
					return true;
				case BinJsonToken.False:
					return false;
				case BinJsonToken.Double:
					return json.ReadDouble() != 0;
				case BinJsonToken.Single:
					return json.ReadSingle() != 0;
				case BinJsonToken.UInt8:
					return json.ReadByte() != 0;
				case BinJsonToken.Int8:
					return json.ReadSByte() != 0;
				case BinJsonToken.UInt16:
					return json.ReadUInt16() != 0;
				case BinJsonToken.Int16:
					return json.ReadInt16() != 0;
				case BinJsonToken.UInt32:
					return json.ReadUInt32() != 0;
				case BinJsonToken.Int32:
					return json.ReadInt32() != 0;
				case BinJsonToken.Integer:
					return Calc.Truncate(json.ReadDouble()) != 0;
				case BinJsonToken.SmallInteger:
					return Calc.Truncate((double)json.ReadSingle()) != 0;

				case BinJsonToken.Null:
					return false;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch(tokenType)
				{
				case BinJsonToken.True:
					return true;
				case BinJsonToken.False:
					return false;
				default:
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// A Null token gives null in both modes. Coerce turns booleans into "True" and "False",
		/// containers into "[]" or "{}" after skipping their contents, and numbers into their
		/// invariant-culture text.
		/// </summary>
		public string ReadString(bool coerce = false, int minLength = 0, int maxLength = -1)
		{
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ArrayOpen:
					SkipValue();
					return "[]";
				case BinJsonToken.ObjectOpen:
					SkipValue();
					return "{}";
				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					return ReadStringData(tokenType);
				case BinJsonToken.True:
					return "True";
				case BinJsonToken.False:
					return "False";
				case BinJsonToken.Double:
					return json.ReadDouble().ToStringInvariant();
				case BinJsonToken.Single:
					return json.ReadSingle().ToStringInvariant();
				case BinJsonToken.UInt8:
					return json.ReadByte().ToStringInvariant();
				case BinJsonToken.Int8:
					return json.ReadSByte().ToStringInvariant();
				case BinJsonToken.UInt16:
					return json.ReadUInt16().ToStringInvariant();
				case BinJsonToken.Int16:
					return json.ReadInt16().ToStringInvariant();
				case BinJsonToken.UInt32:
					return json.ReadUInt32().ToStringInvariant();
				case BinJsonToken.Int32:
					return json.ReadInt32().ToStringInvariant();
				case BinJsonToken.Integer:
					return Calc.Truncate(json.ReadDouble()).ToStringInvariant();
				case BinJsonToken.SmallInteger:
					return Calc.Truncate((double)json.ReadSingle()).ToStringInvariant();
				case BinJsonToken.Null:
					return null;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (tokenType)
				{
				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					return ReadStringData(tokenType);
				case BinJsonToken.Null:
					return null;
				default:
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// In coerce mode no numeric or literal token throws: NaN and infinities become 0, booleans
		/// 1 and 0, null 0, and containers are skipped and yield 1. Strict mode rejects any
		/// floating value with a fractional part.
		/// </summary>
		public long ReadInteger(bool coerce = false)
		{
			long result;
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ArrayOpen:
				case BinJsonToken.ObjectOpen:
					SkipValue();
					return 1;

				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					// Plain integer text is tried first, so "42" gives exactly 42. Text that
					// long.TryParse rejects falls back to Calc.TryParseNumber and Calc.Truncate,
					// and text neither accepts gives 0.
					string str = ReadStringData(tokenType);
					if (!long.TryParse(str, out result))
					{
						double temp;
						if (Calc.TryParseNumber(str, out temp))
						{
							return (long)Calc.Truncate(temp);
						}

						return 0;
					}
					return result;
				case BinJsonToken.True:
					return 1;
				case BinJsonToken.False:
					return 0;
				case BinJsonToken.Double:
					double d1 = json.ReadDouble();
					if (double.IsNaN(d1) || double.IsInfinity(d1))
						return 0;
					return (long)Calc.Truncate(d1);
				case BinJsonToken.Single:
					float f1 = json.ReadSingle();
					if (float.IsNaN(f1) || float.IsInfinity(f1))
						return 0;
					return (long)Calc.Truncate((double)f1);
				case BinJsonToken.UInt8:
					return json.ReadByte();
				case BinJsonToken.Int8:
					return json.ReadSByte();
				case BinJsonToken.UInt16:
					return json.ReadUInt16();
				case BinJsonToken.Int16:
					return json.ReadInt16();
				case BinJsonToken.UInt32:
					return json.ReadUInt32();
				case BinJsonToken.Int32:
					return json.ReadInt32();
				case BinJsonToken.Integer:
					double d2 = json.ReadDouble();
					if (double.IsNaN(d2) || double.IsInfinity(d2))
						return 0;
					return (long)Calc.Truncate(d2);
				case BinJsonToken.SmallInteger:
					float f2 = json.ReadSingle();
					if (float.IsNaN(f2) || float.IsInfinity(f2))
						return 0;
					return (long)Calc.Truncate((double)f2);

				case BinJsonToken.Null:
					return 0;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (tokenType)
				{
				case BinJsonToken.Double:
					double d1 = json.ReadDouble();
					// A nonzero remainder means a fractional value: 2.5 % 1 is 0.5 and throws,
					// while 3.0 % 1 is 0 and returns 3. NaN and infinities give a NaN remainder,
					// which also differs from 0 and throws.
					if (d1 % 1 != 0)
						throw new StreamingJsonTempException();
					return (long)Calc.Truncate(d1);
				case BinJsonToken.Single:
					float f1 = json.ReadSingle();
					if (f1 % 1 != 0)
						throw new StreamingJsonTempException();
					return (long)Calc.Truncate((double)f1);
				case BinJsonToken.UInt8:
					return json.ReadByte();
				case BinJsonToken.Int8:
					return json.ReadSByte();
				case BinJsonToken.UInt16:
					return json.ReadUInt16();
				case BinJsonToken.Int16:
					return json.ReadInt16();
				case BinJsonToken.UInt32:
					return json.ReadUInt32();
				case BinJsonToken.Int32:
					return json.ReadInt32();
				case BinJsonToken.Integer:
					double d2 = json.ReadDouble();
					if (d2 % 1 != 0)
						throw new StreamingJsonTempException();
					return (long)Calc.Truncate(d2);
				case BinJsonToken.SmallInteger:
					float f2 = json.ReadSingle();
					if (f2 % 1 != 0)
						throw new StreamingJsonTempException();
					return (long)Calc.Truncate((double)f2);
				default:
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// Returns null after consuming the current value. Strict mode requires a Null token;
		/// coerce accepts any value and discards it, skipping containers whole.
		/// </summary>
		public object ReadNull(bool coerce = false)
		{
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ObjectOpen:
				case BinJsonToken.ArrayOpen:
					SkipValue();
					break;

				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					ReadStringData(tokenType, false);
					break;
				case BinJsonToken.True:
				case BinJsonToken.False:
					break;
				case BinJsonToken.Double:
					json.ReadDouble();
					break;
				case BinJsonToken.Single:
					json.ReadSingle();
					break;
				case BinJsonToken.UInt8:
					json.ReadByte();
					break;
				case BinJsonToken.Int8:
					json.ReadSByte();
					break;
				case BinJsonToken.UInt16:
					json.ReadUInt16();
					break;
				case BinJsonToken.Int16:
					json.ReadInt16();
					break;
				case BinJsonToken.UInt32:
					json.ReadUInt32();
					break;
				case BinJsonToken.Int32:
					json.ReadInt32();
					break;
				case BinJsonToken.Integer:
					json.ReadDouble();
					break;
				case BinJsonToken.SmallInteger:
					json.ReadSingle();
					break;

				case BinJsonToken.Null:
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (tokenType)
				{
				case BinJsonToken.Null:
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			
			return null;
		}

		/// <summary>
		/// Follows the same consumption rules as ReadNull but returns default(T), which is null for
		/// reference and nullable types and zero for other value types.
		/// </summary>
		public T ReadNull<T>(bool coerce = false)
		{
			if (coerce)
			{
				switch (tokenType)
				{
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ObjectOpen:
				case BinJsonToken.ArrayOpen:
					SkipValue();
					break;

				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					ReadStringData(tokenType, false);
					break;
				case BinJsonToken.True:
				case BinJsonToken.False:
					break;
				case BinJsonToken.Double:
					json.ReadDouble();
					break;
				case BinJsonToken.Single:
					json.ReadSingle();
					break;
				case BinJsonToken.UInt8:
					json.ReadByte();
					break;
				case BinJsonToken.Int8:
					json.ReadSByte();
					break;
				case BinJsonToken.UInt16:
					json.ReadUInt16();
					break;
				case BinJsonToken.Int16:
					json.ReadInt16();
					break;
				case BinJsonToken.UInt32:
					json.ReadUInt32();
					break;
				case BinJsonToken.Int32:
					json.ReadInt32();
					break;
				case BinJsonToken.Integer:
					json.ReadDouble();
					break;
				case BinJsonToken.SmallInteger:
					json.ReadSingle();
					break;

				case BinJsonToken.Null:
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				switch (tokenType)
				{
				case BinJsonToken.Null:
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			
			return default(T);
		}

		/// <summary>
		/// The sized integer readers all go through ReadInteger, so they share its coerce and
		/// strictness rules, and then narrow the long result with Cast.
		/// </summary>
		public sbyte ReadInt8(bool coerce = false)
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
		/// Computed as a double and then cast, so values beyond float range become infinity and
		/// precision beyond float is lost.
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
		/// Only validates. The ObjectOpen token was consumed and depth incremented when the token
		/// was read, so this just confirms the reader sits on one.
		/// </summary>
		public void BeginReadObject()
		{
			switch (tokenType)
			{
			case BinJsonToken.ObjectOpen:
				break;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Advances to the next token and requires it to close the object; a remaining key throws.
		/// </summary>
		public void EndReadObject()
		{
			switch (ReadObjectValue().Type)
			{
			case JsonValueType.ObjectClose:
				break;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// With consumeToken true the close token is read now. With false the caller has already
		/// read it, as SkipValue does after ReadObjectValue reports ObjectClose, so it is only
		/// checked.
		/// </summary>
		public void FinalizeObject(bool consumeToken)
		{
			if (consumeToken)
			{
				switch (ReadObjectValue().Type)
				{
				case JsonValueType.ObjectClose:
					break;
				default:
					throw new StreamingJsonTempException();
				}
			}
			else
			{
				if (tokenType != BinJsonToken.ObjectClose)
					throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// The returned JsonObjectReader pulls keys and values through this reader, so both share
		/// the same stream position.
		/// </summary>
		public JsonObjectReader ReadObject()
		{
			BeginReadObject();
			return new JsonObjectReader(this);
		}

		/// <summary>
		/// Accepts both plain and typed arrays and, like BeginReadObject, consumes nothing.
		/// </summary>
		public void BeginReadArray()
		{
			switch (tokenType)
			{
			case BinJsonToken.ArrayOpen:
			case BinJsonToken.TypedArrayOpen:
				break;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Reads the bytes after a TypedArrayOpen token: one byte naming the element type, then a
		/// signed 32-bit element count, which must not be negative.
		/// </summary>
		void ReadTypedArrayInfo()
		{
			typedArrayType = (BinJsonFixedArray)json.ReadByte();
			
			switch (typedArrayType)
			{
			case BinJsonFixedArray.Any:
			case BinJsonFixedArray.Bool:
			case BinJsonFixedArray.Double:
			case BinJsonFixedArray.Int16:
			case BinJsonFixedArray.Int32:
			case BinJsonFixedArray.Int8:
			case BinJsonFixedArray.Single:
			case BinJsonFixedArray.String:
			case BinJsonFixedArray.UInt16:
			case BinJsonFixedArray.UInt32:
			case BinJsonFixedArray.UInt8:
				break;
			default:
				throw new StreamingJsonTempException();
			}

			typedArrayLength = json.ReadInt32();
			if (typedArrayLength < 0)
				throw new StreamingJsonTempException();
		}

		/// <summary>
		/// Reads the next token and requires ArrayClose; for fixed typed arrays this is the token
		/// after the raw element data.
		/// </summary>
		public void EndReadArray()
		{
			switch (ReadArrayValue())
			{
			case JsonValueType.ArrayClose:
				break;
			default:
				throw new StreamingJsonTempException();
			}
		}

		
		public void FinalizeArray(bool consumeToken)
		{
			if (consumeToken)
			{
				if (ReadArrayValue() != JsonValueType.ArrayClose)
					throw new StreamingJsonTempException();
			}
			else
			{
				if (tokenType != BinJsonToken.ArrayClose)
					throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Length limits are checked here only for typed arrays, whose count is known from their
		/// header; for plain arrays they are passed on to JsonArrayReader.
		/// </summary>
		public JsonArrayReader ReadArray(int minLength = 0, int maxLength = -1)
		{
			BeginReadArray();
			if (tokenType == BinJsonToken.TypedArrayOpen)
			{
				if (typedArrayLength < minLength)
					throw new StreamingJsonTempException();
				if (maxLength >= 0 && typedArrayLength > maxLength)
					throw new StreamingJsonTempException();
			}
			return new JsonArrayReader(this, minLength, maxLength);
		}

		/// <summary>
		/// Advances to the next element token and reports its kind, leaving the element payload for
		/// the caller to consume. Key tokens and ObjectClose reach the default branch and throw.
		/// </summary>
		public JsonValueType ReadArrayValue()
		{
			ReadToken();
			switch (tokenType)
			{
			case BinJsonToken.TypedArrayOpen:
			case BinJsonToken.ArrayOpen:
				return JsonValueType.ArrayOpen;
			case BinJsonToken.ObjectOpen:
				return JsonValueType.ObjectOpen;
			case BinJsonToken.ArrayClose:
				return JsonValueType.ArrayClose;
			case BinJsonToken.String8:
			case BinJsonToken.String16:
			case BinJsonToken.String32:
				return JsonValueType.String;
			case BinJsonToken.True:
				return JsonValueType.True;
			case BinJsonToken.False:
				return JsonValueType.False;
			case BinJsonToken.Double:
				return JsonValueType.Number;
			case BinJsonToken.Single:
				return JsonValueType.Number;
			case BinJsonToken.UInt8:
				return JsonValueType.Number;
			case BinJsonToken.Int8:
				return JsonValueType.Number;
			case BinJsonToken.UInt16:
				return JsonValueType.Number;
			case BinJsonToken.Int16:
				return JsonValueType.Number;
			case BinJsonToken.UInt32:
				return JsonValueType.Number;
			case BinJsonToken.Int32:
				return JsonValueType.Number;
			case BinJsonToken.Integer:
				return JsonValueType.Number;
			case BinJsonToken.SmallInteger:
				return JsonValueType.Number;
			case BinJsonToken.Null:
				return JsonValueType.Null;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Reads a key token and its string, then the value token, and returns both; the value
		/// payload is still unread. On ObjectClose no value token is read and the key is null.
		/// </summary>
		public JsonObjectValue ReadObjectValue()
		{
			ReadToken();
			string key;
			switch (tokenType)
			{
			case BinJsonToken.Key8:
			case BinJsonToken.Key16:
			case BinJsonToken.Key32:
				key = ReadStringData(tokenType, true);
				break;
			case BinJsonToken.ObjectClose:
				return new JsonObjectValue(null, JsonValueType.ObjectClose);
			default:
				throw new StreamingJsonTempException();
			}

			ReadToken();

			switch (tokenType)
			{
			case BinJsonToken.TypedArrayOpen:
			case BinJsonToken.ArrayOpen:
				return new JsonObjectValue(key, JsonValueType.ArrayOpen);
			case BinJsonToken.ObjectOpen:
				return new JsonObjectValue(key, JsonValueType.ObjectOpen);
			case BinJsonToken.String8:
			case BinJsonToken.String16:
			case BinJsonToken.String32:
				return new JsonObjectValue(key, JsonValueType.String);
			case BinJsonToken.True:
				return new JsonObjectValue(key, JsonValueType.True);
			case BinJsonToken.False:
				return new JsonObjectValue(key, JsonValueType.False);
			case BinJsonToken.Double:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Single:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.UInt8:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Int8:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.UInt16:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Int16:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.UInt32:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Int32:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Integer:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.SmallInteger:
				return new JsonObjectValue(key, JsonValueType.Number);
			case BinJsonToken.Null:
				return new JsonObjectValue(key, JsonValueType.Null);
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// A Null token yields a JsonArrayReader built with -1 in place of a count and leaves the
		/// reader on that token. Otherwise the array must be a typed array of element type Any. Its
		/// declared count is checked against the limits and handed to the JsonArrayReader.
		/// </summary>
		public JsonArrayReader ReadFixedArray(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return new JsonArrayReader(this, -1, null, minLength, maxLength);

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Any)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();
			return new JsonArrayReader(this, typedArrayLength, null, minLength, maxLength);
		}

		/// <summary>
		/// Reads a UInt8 typed array as one block of typedArrayLength bytes and then consumes its
		/// closing token. A Null token returns null without reading further, since Null has no
		/// payload.
		/// </summary>
		public BinaryData ReadBinary(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.UInt8)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			BinaryData array = json.ReadData(typedArrayLength);

			EndReadArray();

			return array;
		}

		public ByteArray ReadUInt8Array(int minLength = 0, int maxLength = -1)
		{
			return (ByteArray)ReadBinary(minLength, maxLength);	
		}

		/// <summary>
		/// Reads the elements as one raw block and reinterprets each byte as signed, so 0xFF
		/// becomes -1 and 0x7F stays 127.
		/// </summary>
		public SByteArray ReadInt8Array(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Int8)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			SByteArray array = new SByteArray(typedArrayLength);

			BinaryData data = json.ReadData(typedArrayLength);

			for (int i = 0; i < data.Length; i++)
			{
				array[i] = (sbyte)data[i];
			}

			EndReadArray();

			return array;
		}

		/// <summary>
		/// Like the other fixed-type readers below, this checks the element type and count and
		/// reads exactly typedArrayLength values of the element width, with no per-element tokens.
		/// It then requires ArrayClose.
		/// </summary>
		public ShortArray ReadInt16Array(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Int16)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			ShortArray array = new ShortArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadInt16();
			}

			EndReadArray();

			return array;
		}

		public UShortArray ReadUInt16Array(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.UInt16)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			UShortArray array = new UShortArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadUInt16();
			}

			EndReadArray();

			return array;
		}

		public IntArray ReadInt32Array(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Int32)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			IntArray array = new IntArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadInt32();
			}

			EndReadArray();

			return array;
		}

		public UIntArray ReadUInt32Array(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.UInt32)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			UIntArray array = new UIntArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadUInt32();
			}

			EndReadArray();

			return array;
		}

		public FloatArray ReadSingleArray(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Single)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			FloatArray array = new FloatArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadSingle();
			}

			EndReadArray();

			return array;
		}

		public DoubleArray ReadDoubleArray(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Double)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			DoubleArray array = new DoubleArray(typedArrayLength);

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadDouble();
			}

			EndReadArray();

			return array;
		}

		public bool[] ReadBoolArray(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.Bool)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			bool[] array = new bool[typedArrayLength];

			for (int i = 0; i < typedArrayLength; i++)
			{
				array[i] = json.ReadByte() != '0';
			}

			EndReadArray();

			return array;
		}

		/// <summary>
		/// Unlike the numeric typed arrays, each string element carries its own string or Null
		/// token. ReadArrayValue advances onto that token and ReadString consumes its payload; a
		/// Null element becomes a null entry.
		/// </summary>
		public string[] ReadStringArray(int minLength = 0, int maxLength = -1)
		{
			if (tokenType == BinJsonToken.Null)
				return null;

			BeginReadArray();
			if (typedArrayType != BinJsonFixedArray.String)
				throw new StreamingJsonTempException();
			if (typedArrayLength < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && typedArrayLength > maxLength)
				throw new StreamingJsonTempException();

			string[] array = new string[typedArrayLength];

			for (int i = 0; i < typedArrayLength; i++)
			{
				ReadArrayValue();
				array[i] = ReadString();
			}

			EndReadArray();

			return array;
		}

		/// <summary>
		/// These predicates only inspect the current token and never touch the stream, so they can
		/// be called any number of times before a Read* call.
		/// </summary>
		public bool IsObject()
		{
			return tokenType == BinJsonToken.ObjectOpen;
		}

		public bool IsArray()
		{
			return tokenType == BinJsonToken.ArrayOpen || tokenType == BinJsonToken.TypedArrayOpen;
		}

		public bool IsString()
		{
			// Treats every token whose enum value lies between String8 and String32 inclusive as a
			// string, so it depends on the enum order.
			return tokenType >= BinJsonToken.String8 && tokenType <= BinJsonToken.String32;
		}
		public bool IsNumber()
		{
			switch (tokenType)
			{
			case BinJsonToken.Double:
			case BinJsonToken.Single:
			case BinJsonToken.Integer:
			case BinJsonToken.SmallInteger:
			case BinJsonToken.UInt8:
			case BinJsonToken.UInt16:
			case BinJsonToken.UInt32:
			case BinJsonToken.Int16:
			case BinJsonToken.Int32:
			case BinJsonToken.Int8:
				return true;
			default:
				return false;
			}
		}
		public bool IsBool()
		{
			return tokenType == BinJsonToken.True || tokenType == BinJsonToken.False;
		}
		public bool IsNull()
		{
			return tokenType == BinJsonToken.Null;
		}
		/// <summary>
		/// Double and Single are excluded even when their value is whole, because only the token
		/// kind is examined.
		/// </summary>
		public bool IsInteger()
		{
			switch (tokenType)
			{
			case BinJsonToken.Integer:
			case BinJsonToken.SmallInteger:
			case BinJsonToken.UInt8:
			case BinJsonToken.UInt16:
			case BinJsonToken.UInt32:
			case BinJsonToken.Int16:
			case BinJsonToken.Int32:
			case BinJsonToken.Int8:
				return true;
			default:
				return false;
			}
		}


		/// <summary>
		/// Maps the current token to its JSON kind without consuming anything; key tokens fall to
		/// the default branch and throw.
		/// </summary>
		public JsonValueType CurrentType
		{
			get
			{
				switch (tokenType)
				{
				case BinJsonToken.ObjectClose:
					return JsonValueType.ObjectClose;
				case BinJsonToken.ObjectOpen:
					return JsonValueType.ObjectOpen;
				case BinJsonToken.ArrayClose:
					return JsonValueType.ArrayClose;
				case BinJsonToken.TypedArrayOpen:
				case BinJsonToken.ArrayOpen:
					return JsonValueType.ArrayOpen;
				case BinJsonToken.String8:
				case BinJsonToken.String16:
				case BinJsonToken.String32:
					return JsonValueType.String;
				case BinJsonToken.True:
					return JsonValueType.True;
				case BinJsonToken.False:
					return JsonValueType.False;
				case BinJsonToken.Double:
				case BinJsonToken.Single:
				case BinJsonToken.UInt8:
				case BinJsonToken.Int8:
				case BinJsonToken.UInt16:
				case BinJsonToken.Int16:
				case BinJsonToken.UInt32:
				case BinJsonToken.Int32:
				case BinJsonToken.Integer:
				case BinJsonToken.SmallInteger:
					return JsonValueType.Number;
				case BinJsonToken.Null:
					return JsonValueType.Null;
				default:
					throw new StreamingJsonTempException();
				}
			}
		}

		/// <summary>
		/// Requires the very first byte to be a Header token followed by valid header data.
		/// </summary>
		void ReadFileHeader()
		{
			if (eof)
				throw new StreamingJsonTempException();

			tokenType = (BinJsonToken)json.ReadByte();
			if (tokenType != BinJsonToken.Header)
				throw new StreamingJsonTempException();

			ReadHeaderData();
		}

		/// <summary>
		/// Unlike ReadToken, this accepts neither keys nor close tokens, since the root must be a
		/// complete value. A scalar root sets eof at once, so no token may follow it; a container
		/// root raises depth to 1.
		/// </summary>
		void ReadFirstToken()
		{
			// Read the first token.
			do
			{
				if (eof)
					throw new StreamingJsonTempException();

				tokenType = (BinJsonToken)json.ReadByte();

				if (tokenType == BinJsonToken.Header)
					ReadHeaderData();
			}
			// Header and Noop tokens are skipped, and each embedded header is still validated.
			while (tokenType == BinJsonToken.Header ||
				   tokenType == BinJsonToken.Noop);

			switch (tokenType)
			{
			case BinJsonToken.TypedArrayOpen:
				ReadTypedArrayInfo();
				depth++;
				break;
			case BinJsonToken.ArrayOpen:
			case BinJsonToken.ObjectOpen:
				depth++;
				break;
			case BinJsonToken.SmallInteger:
			case BinJsonToken.String8:
			case BinJsonToken.Integer:
			case BinJsonToken.False:
			case BinJsonToken.True:
			case BinJsonToken.UInt8:
			case BinJsonToken.Single:
			case BinJsonToken.UInt32:
			case BinJsonToken.Double:
			case BinJsonToken.String16:
			case BinJsonToken.Null:
			case BinJsonToken.UInt16:
			case BinJsonToken.Int8:
			case BinJsonToken.Int32:
			case BinJsonToken.String32:
			case BinJsonToken.Int16:
				eof = true;
				return;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Reads the next meaningful token byte and updates depth. Close tokens decrement depth, a
		/// negative depth throws, and reaching zero marks the end of the document. For [1], depth
		/// becomes 1 at the open, stays 1 across the number and drops to 0 at the close, setting
		/// eof.
		/// </summary>
		void ReadToken()
		{
			do
			{
				// Once the root value has ended, any further token read is treated as an error
				// instead of reading past the document.
				if (eof)
					throw new StreamingJsonTempException();

				tokenType = (BinJsonToken)json.ReadByte();

				if (tokenType == BinJsonToken.Header)
					ReadHeaderData();
			}
			while (tokenType == BinJsonToken.Header ||
				tokenType == BinJsonToken.Noop);

			switch (tokenType)
			{
			case BinJsonToken.TypedArrayOpen:
				ReadTypedArrayInfo();
				depth++;
				break;
			case BinJsonToken.ArrayOpen:
			case BinJsonToken.ObjectOpen:
				depth++;
				break;
			case BinJsonToken.ObjectClose:
			case BinJsonToken.ArrayClose:
				depth--;
				if (depth < 0 )
					throw new StreamingJsonTempException();
				if (depth != 0)
					break;
				eof = true;
				break;
			case BinJsonToken.SmallInteger:
			case BinJsonToken.String8:
			case BinJsonToken.Integer:
			case BinJsonToken.False:
			case BinJsonToken.True:
			case BinJsonToken.UInt8:
			case BinJsonToken.Single:
			case BinJsonToken.UInt32:
			case BinJsonToken.Double:
			case BinJsonToken.String16:
			case BinJsonToken.Null:
			case BinJsonToken.UInt16:
			case BinJsonToken.Int8:
			case BinJsonToken.Int32:
			case BinJsonToken.Key8:
			case BinJsonToken.String32:
			case BinJsonToken.Int16:
			case BinJsonToken.Key16:
			case BinJsonToken.Key32:
				break;
			default:
				throw new StreamingJsonTempException();
			}
		}

		/// <summary>
		/// Expects the two signature bytes 'B' and 'J', a zero byte, and a signed 32-bit version;
		/// only version 0 is accepted.
		/// </summary>
		void ReadHeaderData()
		{
			if (tokenType != BinJsonToken.Header)
				throw new StreamingJsonTempException();
			if (json.ReadByte() != 'B' ||
				json.ReadByte() != 'J' ||
				json.ReadByte() != 0)
				throw new StreamingJsonTempException();

			int version = json.ReadInt32();
			if (version < 0 || version > 0)
				throw new StreamingJsonTempException();
		}

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		/// <summary>
		/// Closes the underlying reader only on the first dispose with disposing set; later calls
		/// do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					json.Close();
				}

				disposedValue = true;
			}
		}

		/// <summary>
		/// Always passes true, so disposing through this method closes the underlying reader.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
