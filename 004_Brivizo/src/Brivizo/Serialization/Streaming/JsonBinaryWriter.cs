/*
 * Serializes JSON-shaped data into a compact tagged binary form through an IBinaryWriter. Each
 * value is one ASCII tag byte followed by a fixed-size or length-prefixed payload, and when a key
 * is passed, a key record comes just before the value. Integers are packed into the narrowest tag
 * whose range holds them. Objects and plain arrays are bracketed by Begin/End pairs with no count.
 * Typed and fixed arrays open with '<', a type code and an Int32 count, and close with ']'. The
 * writer keeps no nesting state, so callers must pair the Begin and End calls themselves; WriteTo
 * and ToBinary read back what the backing stream holds, and Dispose closes the wrapped writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Brivizo.Collections;
using Brivizo.Internal;
using Brivizo.Text;
using TNull = System.Object;

namespace Brivizo.Serialization.Streaming
{
	// Java-Script-Object-Notation Writer
	public class JsonBinaryWriter : IJsonWriter, IDisposable
	{
		/// <summary>
		/// Emitted as the fourth header byte; as a constant it converts implicitly to byte only
		/// while it stays within 0 to 255.
		/// </summary>
		public const int CurrentVersion = 0;

		/// <summary>
		/// Sink for every byte this class emits; Dispose closes it, so the writer owns the
		/// IBinaryWriter passed to the constructor.
		/// </summary>
		IBinaryWriter json;

		/// <summary>
		/// Set by the first Dispose so later calls do not close the wrapped writer again.
		/// </summary>
		bool disposedValue;

		public JsonBinaryWriter(IBinaryWriter writer, bool writeHeader = true)
		{
			json = writer;
			// When writeHeader is false the output starts directly with the first record, with no
			// signature or version bytes.
			if (writeHeader)
				WriteHeader();
		}

		#region Header

		void WriteHeader()
		{
			// The header is eight bytes: three ASCII letters, the version byte, then an Int32.
			json.WriteByte((byte)'H'); //72
			json.WriteByte((byte)'B'); //66
			json.WriteByte((byte)'J'); //74
			json.WriteByte(CurrentVersion);
			// This Int32 is always zero here; nothing in this class goes back to fill it in.
			json.WriteInt32(0);
		}

		#endregion

		#region Noop

		public void WriteNoop()
		{
			// A single-byte record with no payload and no key.
			json.WriteByte((byte)'*');
		}

		#endregion

		#region Keys

		public void WriteKey(string key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			// The prefix counts UTF-8 bytes, not characters: a key "é" is one char but two bytes,
			// so it is written as '#', 2, then the two bytes.
			var keyUTF8 = UTF8.ToBinaryData(key);
			// Picks the shortest prefix: up to 255 bytes gives '#' plus one length byte, up to
			// 65535 gives 'K' plus a UInt16, anything longer gives 'k' plus an Int32. A 300-byte
			// key therefore costs 'K' and two length bytes, and an empty key is '#', 0.
			if (keyUTF8.Length <= Byte.MaxValue)
			{
				json.WriteByte((byte)'#');
				json.WriteByte((byte)keyUTF8.Length);
			}
			else if (keyUTF8.Length <= UInt16.MaxValue)
			{
				json.WriteByte((byte)'K');
				json.WriteUInt16((ushort)keyUTF8.Length);
			}
			else
			{
				json.WriteByte((byte)'k');
				json.WriteInt32(keyUTF8.Length);
			}
			json.Write(keyUTF8);
		}

		#endregion

		#region Writers

		/// <summary>
		/// Write a json object (that implements IJsonWritable) to the writer.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="key"></param>
		public void WriteStreamer<T>(T value, string key = null, bool allowNull = true)
			where T : IJsonStreamWriter
		{
			// A null streamer becomes a 'V' record under the same key, or throws
			// StreamingJsonTempException when allowNull is false; WriteNull writes the key on that
			// path, so it is not written twice.
			if (value.IsRefNull())
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			// The key must go out before WriteJson, since the streamer writes its own value
			// records straight into this writer.
			if (key != null)
				WriteKey(key);
			value.WriteJson(this);
		}

		public void Write(bool value, string key = null)
		{
			if (key != null)
				WriteKey(key);
			
				// Booleans are stored as ASCII '1' or '0', one byte each, the same encoding the
				// bool array overload uses.
				json.WriteByte(value ? (byte)'1' : (byte)'0');
		}

		public void Write(string value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			// The limits compare value.Length, the UTF-16 char count, while the prefix below
			// counts UTF-8 bytes: with maxLength 3, "日本語" passes but is written with a length of
			// 9. All checks run before the key, so a rejected string leaves nothing in the stream.
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			if (key != null)
				WriteKey(key);

			var valueData = UTF8.ToBinaryData(value);

			// Same three-step prefix as keys, using '$', 'S' and 's'; an empty string is '$'
			// followed by a zero length byte.
			if (valueData.Length <= Byte.MaxValue)
			{
				json.WriteByte((byte)'$');
				json.WriteByte((byte)valueData.Length);
			}
			else if (valueData.Length <= UInt16.MaxValue)
			{
				json.WriteByte((byte)'S');
				json.WriteUInt16((ushort)valueData.Length);
			}
			else
			{
				json.WriteByte((byte)'s');
				json.WriteInt32(valueData.Length);
			}

			json.Write(valueData);
		}

		//typed INTEGER
		public void Write(sbyte value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Always 'b' plus one byte, even for non-negative values, whereas the wider overloads
			// use 'B' for 0 to 255.
			json.WriteByte((byte)'b');
			json.WriteSByte(value);
		}

		public void Write(byte value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Bytes always use 'B' and one payload byte.
			json.WriteByte((byte)'B');
			json.WriteByte(value);
		}

		public void Write(short value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Values 0 to 255 shrink to 'B', and -128 to -1 shrink to 'b'; everything else stays
			// 'w' plus an Int16. So 200 gives 'B' 200 and -5 gives 'b' -5. There is no 'W' step
			// here, so 300 is written as 'w'.
			if (value >= 0 && value <= Byte.MaxValue)
			{
				json.WriteByte((byte)'B');
				json.WriteByte((byte)value);
			}
			else if (value >= SByte.MinValue && value < 0)
			{
				json.WriteByte((byte)'b');
				json.WriteSByte((sbyte)value);
			}
			else
			{
				json.WriteByte((byte)'w');
				json.WriteInt16(value);
			}
		}

		public void Write(ushort value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Only two widths: up to 255 as 'B', otherwise 'W' plus a UInt16.
			if (value <= Byte.MaxValue)
			{
				json.WriteByte((byte)'B');
				json.WriteByte((byte)value);
			}
			else
			{
				json.WriteByte((byte)'W');
				json.WriteUInt16(value);
			}
		}

		public void Write(int value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Walks outward from zero: 0 to 255 gives 'B', 256 to 65535 gives 'W', -128 to -1
			// gives 'b', and -32768 to -129 gives 'w'. Values such as 70000 and -40000 fit none of
			// these and fall through.
			if (value >= 0)
			{
				if (value <= Byte.MaxValue)
				{
					json.WriteByte((byte)'B');
					json.WriteByte((byte)value);
					return;
				}
				if (value <= UInt16.MaxValue)
				{
					json.WriteByte((byte)'W');
					json.WriteUInt16((ushort)value);
					return;
				}
			}
			else
			{
				if (value >= SByte.MinValue)
				{
					json.WriteByte((byte)'b');
					json.WriteSByte((sbyte)value);
					return;
				}
				if (value >= Int16.MinValue)
				{
					json.WriteByte((byte)'w');
					json.WriteInt16((short)value);
					return;
				}
			}

			// Reached only when no narrower branch returned; the full signed Int32 is written.
			json.WriteByte((byte)'i');
			json.WriteInt32(value);
		}

		public void Write(uint value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Same as the positive half of Write(int), but values past 65535 use 'I' with an
			// unsigned payload, so 70000u gives 'I' where 70000 as an int gives 'i'.
			if (value <= Byte.MaxValue)
			{
				json.WriteByte((byte)'B');
				json.WriteByte((byte)value);
				return;
			}
			if (value <= UInt16.MaxValue)
			{
				json.WriteByte((byte)'W');
				json.WriteUInt16((ushort)value);
				return;
			}

			json.WriteByte((byte)'I');
			json.WriteUInt32(value);
		}

		//NOT TO BE CONFUSED FOR INTEGER
		//typed FLOAT
		public void Write(float value, string key = null)
		{
			// Whole-valued floats are stored as integers: 3f becomes 'B' 3 and -100f becomes 'b'
			// -100, while 2.5f stays 'F' plus four bytes. NaN and infinities give NaN for % 1,
			// fail the test and are written as 'F'.
			if (value % 1 == 0)
			{
				WriteSmallInteger(value, key);
				return;
			}


			// The key is written here only on the fractional path; the integer path passes the key
			// to WriteSmallInteger, which writes it itself.
			if (key != null)
				WriteKey(key);

			json.WriteByte((byte)'F');
			json.WriteSingle(value);
		}

		/// <summary>
		/// Write the double into the writer.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="key"></param>
		public void Write(double value, string key = null)
		{
			// Whole numbers go to WriteInteger, so 42.0 gives 'B' 42. Fractions, NaN and
			// infinities (whose % 1 is NaN) are written as 'N' plus eight bytes, so 0.5 gives 'N'
			// 0.5.
			if (value % 1 == 0)
			{
				WriteInteger(value, key);
				return;
			}

			if (key != null)
				WriteKey(key);

			json.WriteByte((byte)'N');
			json.WriteDouble(value);
		}

		/// <summary>
		/// Write the double into the writer.
		/// Can be optimized for integer values.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="key"></param>
		public void WriteInteger(double value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// The range checks and casts below act on the value returned by Calc.Truncate, not on
			// the argument.
			value = Calc.Truncate(value);
			// Tags rise through 'B', 'W', 'I' for non-negative values and 'b', 'w', 'i' for
			// negative ones. 5e9 exceeds UInt32.MaxValue and -3e9 is below Int32.MinValue, so both
			// fall through to '%'.
			if (value >= 0)
			{
				if (value <= Byte.MaxValue)
				{
					json.WriteByte((byte)'B');
					json.WriteByte((byte)value);
					return;
				}
				if (value <= UInt16.MaxValue)
				{
					json.WriteByte((byte)'W');
					json.WriteUInt16((ushort)value);
					return;
				}
				if (value <= UInt32.MaxValue)
				{
					json.WriteByte((byte)'I');
					json.WriteUInt32((uint)value);
					return;
				}
			}
			else
			{
				if (value >= SByte.MinValue)
				{
					json.WriteByte((byte)'b');
					json.WriteSByte((sbyte)value);
					return;
				}
				if (value >= Int16.MinValue)
				{
					json.WriteByte((byte)'w');
					json.WriteInt16((short)value);
					return;
				}
				if (value >= Int32.MinValue)
				{
					json.WriteByte((byte)'i');
					json.WriteInt32((int)value);
					return;
				}
			}

			// '%' marks a whole double that fits no 32-bit tag and differs from the 'N' used for
			// fractions. NaN passed here directly also ends here, because every comparison with it
			// is false.
			json.WriteByte((byte)'%');
			json.WriteDouble(value);
		}

		/// <summary>
		/// Write the small float into the writer.
		/// Can only be called for a SMALL INTEGER VALUE.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="key"></param>
		public void WriteSmallInteger(float value, string key = null)
		{
			// The key is written once here; the typed Write calls below receive no key, so they
			// emit only a tag and payload.
			if (key != null)
				WriteKey(key);

			value = (float)Calc.Truncate(value);
			// Delegates to the typed overloads, which choose the final tag again: 40000f goes to
			// Write(ushort) as 'W', -1000f goes to Write(short) as 'w', and -100000f goes to
			// Write(int) as 'i'.
			if (value >= 0)
			{
				if (value <= Byte.MaxValue)
				{
					Write((byte)value);
					return;
				}
				if (value <= UInt16.MaxValue)
				{
					Write((ushort)value);
					return;
				}
				if (value <= UInt32.MaxValue)
				{
					Write((uint)value);
					return;
				}
			}
			else
			{
				if (value >= SByte.MinValue)
				{
					Write((sbyte)value);
					return;
				}
				if (value >= Int16.MinValue)
				{
					Write((short)value);
					return;
				}
				if (value >= Int32.MinValue)
				{
					Write((int)value);
					return;
				}
			}

			// Values outside the 32-bit ranges, such as 1e10f, are kept as a single-precision
			// float under the '!' tag.
			json.WriteByte((byte)'!');
			json.WriteSingle(value);
		}

		public void WriteNull(string key = null)
		{
			if (key != null)
				WriteKey(key);
			// 'V' is the null record for every nullable overload in this class; it is written
			// after the key so a null member still keeps its name.
			json.WriteByte((byte)'V');
		}

		public void WriteNumber(double value, string key = null)
		{
			if (key != null)
				WriteKey(key);

			// Unlike WriteInteger there is no truncation: only values whose % 1 is zero take the
			// integer tags. Fractions, NaN, infinities and whole values outside the 32-bit ranges
			// all end as 'N', so 5e9 gives 'N' here but '%' from WriteInteger.
			if (value % 1 == 0)
			{
				if (value >= 0)
				{
					if (value <= Byte.MaxValue)
					{
						json.WriteByte((byte)'B');
						json.WriteByte((byte)value);
						return;
					}
					if (value <= UInt16.MaxValue)
					{
						json.WriteByte((byte)'W');
						json.WriteUInt16((ushort)value);
						return;
					}
					if (value <= UInt32.MaxValue)
					{
						json.WriteByte((byte)'I');
						json.WriteUInt32((uint)value);
						return;
					}
				}
				else
				{
					if (value >= SByte.MinValue)
					{
						json.WriteByte((byte)'b');
						json.WriteSByte((sbyte)value);
						return;
					}
					if (value >= Int16.MinValue)
					{
						json.WriteByte((byte)'w');
						json.WriteInt16((short)value);
						return;
					}
					if (value >= Int32.MinValue)
					{
						json.WriteByte((byte)'i');
						json.WriteInt32((int)value);
						return;
					}
				}
			}

			json.WriteByte((byte)'N');
			json.WriteDouble(value);
		}

		#region CONTAINERS

		#region Objects

		/// <summary>
		/// Emits only the opening brace; nothing counts members or checks nesting, so
		/// EndWriteObject must be called once for each call here.
		/// </summary>
		public void BeginWriteObject(string key = null)
		{
			if (key != null)
				WriteKey(key);
			json.WriteByte((byte)'{');
		}

		public void EndWriteObject()
		{
			// Disposal and I/O failures still propagate to the caller; any other exception thrown
			// while writing the closing byte is swallowed and the method returns normally.
			try
			{
				json.WriteByte((byte)'}');
			}
			catch (ObjectDisposedException)
			{
				throw;
			}
			catch (IOException)
			{
				throw;
			}
			catch
			{
				// Ignore
			}
		}

		/// <summary>
		/// The opening brace is already in the stream when this returns, whatever is later done
		/// with the returned JsonContainerWriter.
		/// </summary>
		public JsonContainerWriter WriteObject(string key = null)
		{
			BeginWriteObject(key);
			return new JsonContainerWriter(this, JsonContainerType.Object);
		}

		#endregion

		#region Arrays

		public void BeginWriteArray(string key = null)
		{
			if (key != null)
				WriteKey(key);
			json.WriteByte((byte)'[');
		}

		public void EndWriteArray()
		{
			// Same exception handling as EndWriteObject. This method also closes typed and fixed
			// arrays, which share the ']' terminator.
			try
			{
				json.WriteByte((byte)']');
			}
			catch (ObjectDisposedException)
			{
				throw;
			}
			catch (IOException)
			{
				throw;
			}
			catch
			{
				// Ignore
			}
		}

		public JsonContainerWriter WriteArray(string key = null)
		{
			BeginWriteArray(key);
			return new JsonContainerWriter(this, JsonContainerType.Array);
		}

		#endregion

		#region Typed Arrays

		public void BeginWriteTypedArray(byte typeCode, int length, string key = null)
		{
			if (key != null)
				WriteKey(key);
			
			// The header is '<', the type code, then the count as an Int32, so int[] {1, 2}
			// becomes '<', 'i', 2, two Int32 values, then ']'. Because the count goes out first,
			// the caller must write exactly that many elements before EndWriteArray.
			json.WriteByte((byte)'<');
			json.WriteByte(typeCode);
			json.WriteInt32(length);
		}

		public void BeginWriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			// A null collection writes 'V' and no array header, so the caller must pass isNull
			// true to EndWriteFixedArray to avoid a stray ']'.
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}

			BeginWriteFixedArray(value.Count, key, minLength, maxLength);
		}

		public void BeginWriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1)
		{
			// The limits are checked before anything, including the key, is written; an accepted
			// array gets the '-' type code.
			if (length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && length > maxLength)
				throw new StreamingJsonTempException();
			
			BeginWriteTypedArray((byte)'-', length, key);
		}

		public void EndWriteFixedArray(bool isNull = false)
		{
			// isNull true means only a 'V' was written, so there is no array to close.
			if (isNull)
				return;
			EndWriteArray();
		}

		public JsonFixedArrayWriter WriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				// The helper is built with nullArray true to record that a 'V' was written in
				// place of an array header.
				return new JsonFixedArrayWriter(this, nullArray: true);
			}

			return WriteFixedArray(value.Count, key, minLength, maxLength);
		}

		public JsonFixedArrayWriter WriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1)
		{
			BeginWriteFixedArray(length, key, minLength, maxLength);
			return new JsonFixedArrayWriter(this, nullArray: false);
		}

		#endregion

		#endregion

		#region Arrays

		public void WriteBinary(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			// All WriteBinary overloads end in Write(BinaryData), so raw bytes share the 'B'
			// typed-array encoding of byte arrays.
			Write(value, key, allowNull, minLength, maxLength);
		}

		//NOT TO BE CONFUSED FOR INTEGER
		//typed UINT8 ARRAY
		public void WriteBinary(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			// The null check comes before the cast, so a null ByteArray still honours allowNull.
			WriteBinary((BinaryData)value, key, allowNull, minLength, maxLength);
		}

		public void WriteBinary(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			WriteBinary(new BinaryData(value), key, allowNull, minLength, maxLength);
		}

		//BYTE ARRAY
		//typed INT8 ARRAY
		public void Write(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			// As with strings, all length checks run before the key, so a rejected value leaves no
			// partial record.
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// The whole buffer goes out in one call rather than element by element: three bytes
			// give '<', 'B', the Int32 count 3, the bytes, then ']'.
			BeginWriteTypedArray((byte)'B', value.Length, key);
			json.Write(value);
			EndWriteArray();
		}

		//BYTE ARRAY
		//typed INT8 ARRAY
		public void Write(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'B', value.Length, key);
			json.Write((BinaryData)value);
			EndWriteArray();
		}

		//SIGNED BYTE ARRAY
		//typed INT8 ARRAY
		public void Write(SByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// Element type codes match the scalar tags: 'b' sbyte, 'w' Int16, 'W' UInt16, 'i'
			// Int32, 'I' UInt32, 'F' single, 'N' double. Elements after the header carry no
			// per-item tag.
			BeginWriteTypedArray((byte)'b', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteSByte(value[i]);
			EndWriteArray();
		}

		//SHORT ARRAY
		//typed INT16 ARRAY
		public void Write(ShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'w', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteInt16(value[i]);
			EndWriteArray();
		}

		public void Write(UShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'W', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteUInt16(value[i]);
			EndWriteArray();
		}

		//INT ARRAY
		//typed INT32 ARRAY
		public void Write(IntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// Every element keeps its full four bytes; unlike Write(int), the array form never
			// narrows individual values.
			BeginWriteTypedArray((byte)'i', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteInt32(value[i]);
			EndWriteArray();
		}

		public void Write(UIntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'I', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteUInt32(value[i]);
			EndWriteArray();
		}

		//NOT TO BE CONFUSED FOR INTEGER
		//FLOAT ARRAY
		//typed FLOAT32 ARRAY
		public void Write(FloatArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// Elements are stored as singles as they are, with no switch to integer tags for whole
			// values, unlike Write(float).
			BeginWriteTypedArray((byte)'F', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteSingle(value[i]);
			EndWriteArray();
		}

		//DOUBLE ARRAY
		//typed FLOAT64 ARRAY
		public void Write(DoubleArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'N', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteDouble(value[i]);
			EndWriteArray();
		}

		//BYTE ARRAY
		//typed INT8 ARRAY
		public void Write(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// Wrapped in BinaryData so the whole array goes out in one write, as in the BinaryData
			// overload.
			BeginWriteTypedArray((byte)'B', value.Length, key);
			json.Write(new BinaryData(value));
			EndWriteArray();
		}

		//SIGNED BYTE ARRAY
		//typed INT8 ARRAY
		public void Write(sbyte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'b', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteSByte(value[i]);
			EndWriteArray();
		}

		//SHORT ARRAY
		//typed INT16 ARRAY
		public void Write(short[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'w', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteInt16(value[i]);
			EndWriteArray();
		}

		public void Write(ushort[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'W', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteUInt16(value[i]);
			EndWriteArray();
		}

		//INT ARRAY
		//typed INT32 ARRAY
		public void Write(int[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'i', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteInt32(value[i]);
			EndWriteArray();
		}

		public void Write(uint[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'I', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteUInt32(value[i]);
			EndWriteArray();
		}

		//NOT TO BE CONFUSED FOR INTEGER
		//FLOAT ARRAY
		//typed FLOAT32 ARRAY
		public void Write(float[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'F', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteSingle(value[i]);
			EndWriteArray();
		}

		//DOUBLE ARRAY
		//typed FLOAT64 ARRAY
		public void Write(double[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			BeginWriteTypedArray((byte)'N', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteDouble(value[i]);
			EndWriteArray();
		}

		public void Write(bool[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();

			// '?' arrays hold one ASCII '1' or '0' byte per element: {true, false} gives '<', '?',
			// the Int32 count 2, '1', '0', ']'.
			BeginWriteTypedArray((byte)'?', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				json.WriteByte(value[i] ? (byte)'1' : (byte)'0');
			EndWriteArray();
		}

		//STRING ARRAY
		//typed STRING ARRAY
		public void Write(string[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
		{
			if (value == null)
			{
				if (!allowNull)
					throw new StreamingJsonTempException();
				WriteNull(key);
				return;
			}
			if (value.Length < minLength)
				throw new StreamingJsonTempException();
			if (maxLength >= 0 && value.Length > maxLength)
				throw new StreamingJsonTempException();
			
			// The header counts strings, not bytes. Each element is written through Write(string)
			// with its own '$', 'S' or 's' prefix, and a null element becomes 'V' because
			// allowNull defaults to true there.
			BeginWriteTypedArray((byte)'$', value.Length, key);
			for (int i = 0; i < value.Length; i++)
				Write(value[i]);
			EndWriteArray();
		}

		#endregion

		#endregion

		#region Stream cast

		/// <summary>
		/// Copies this writer's bytes into another writer as raw data. When key is given, the key
		/// header is written into the target first, so it precedes the copied bytes.
		/// Requires the backing stream to be an IBinaryStream
		/// or a MemoryStream; anything else throws InvalidOperationException.
		/// </summary>
		public void WriteTo(JsonBinaryWriter writer, string key = null)
		{
			if (key != null)
				writer.WriteKey(key);

			var readStream = json.Stream as IBinaryStream;
			var readStreamMs = json.Stream as MemoryStream;

			if (readStream == null && readStreamMs == null)
				throw new InvalidOperationException(
					"Cannot call JsonBinaryWriter.WriteTo unless the backing stream is IBinaryStream or MemoryStream.");

			BinaryData buffer;
			int length;
			// IBinaryStream is tested first, so a stream that is both types takes this path.
			if (readStream != null)
			{
				try
				{
					// If GetBuffer throws UnauthorizedAccessException, ToBinary supplies the data
					// instead; either way only SizeBytes bytes are copied.
					buffer = readStream.GetBuffer();
				}
				catch (UnauthorizedAccessException)
				{
					buffer = readStream.ToBinary();
				}
				length = readStream.SizeBytes;
			}
			else
			{
				byte[] ms;
				try
				{
					// MemoryStream.GetBuffer returns the whole internal array, which can be longer
					// than the stream, and throws UnauthorizedAccessException when the buffer is
					// not exposed; ToArray then supplies a copy.
					ms = readStreamMs.GetBuffer();
				}
				catch (UnauthorizedAccessException)
				{
					ms = null;
				}
				buffer = new BinaryData();
				if (ms == null)
					((IBinaryDataDotNet)buffer).SetBuffer(readStreamMs.ToArray());
				else
					((IBinaryDataDotNet)buffer).SetBuffer(ms);
				// Only the first Length bytes are copied, which drops the unused tail of an array
				// returned by GetBuffer.
				length = (int)readStreamMs.Length;
			}
			// Bytes go straight to the target's IBinaryWriter with no tag or length, so they must
			// already form complete records; if this writer wrote a header, that header is copied
			// as well.
			writer.json.Write(buffer, 0, length);
		}

		public BinaryData ToBinary()
		{
			// Returns what the backing stream holds, header included when one was written.
			return json.Stream.ToBinaryData();
		}

		#endregion

		#region IDisposable

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Only the disposing path closes the wrapped writer; the flag is set either
					// way, so a second Dispose does nothing.
					json.Close();
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
