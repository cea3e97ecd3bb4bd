/*
 * Converts between the library's JsonValue tree and Universal Binary JSON bytes. Parsing reads one
 * marker byte per value and dispatches on it through ReadValue. ReadArray and ReadObject then
 * recurse for nested containers, ReadInteger reads counts and lengths, and ReadString reads
 * length-prefixed UTF-8. Both sides read the byte order for multi-byte numbers from UBJSettings,
 * so data must be parsed with the same Endian it was written with. Writing walks the tree in
 * WriteValue and emits a marker followed by its payload. Typed numeric arrays use the optimized
 * type-and-count header, and other arrays and objects use open and close markers.
 */
using System;

namespace Brivizo.Serialization
{
	/// <summary>
	/// Contains methods for converting json to and from the Universal Binary Json format.
	/// </summary>
	public static class UBJson
	{
		/// <summary>
		/// Parses json from a ubjson binary format.
		/// </summary>
		/// <param name="binary">Binary data containing ubjson to parse.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static JsonValue Parse(BinaryData binary, UBJSettings settings)
		{
			// A null settings object falls back to the defaults before the reader is built,
			// because the reader needs Endian at construction.
			settings = settings ?? UBJSettings.Default;
			using (var reader = new BinDataStreamReader(new BinaryStream(binary), settings.Endian))
				return Parse(reader, settings);
		}

		/// <summary>
		/// Parses json from a ubjson binary format.
		/// </summary>
		/// <param name="reader">Binary stream reader containing ubjson to parse.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static JsonValue Parse(IBinaryReader reader, UBJSettings settings)
		{
			// The untyped ReadValue overload consumes the first marker byte, so the reader must be
			// positioned at the start of a value.
			return ReadValue(reader, settings ?? UBJSettings.Default);
		}

		/// <summary>
		/// Reads a number that must be whole, for use as a count or length. If intType is given,
		/// the marker byte has already been consumed. Float markers are accepted only when the
		/// value has no fraction: a Float64 holding 3.0 is returned, while 3.5 throws.
		/// </summary>
		static JsonValue ReadInteger(IBinaryReader reader, UBJSettings settings, UBJType? intType = null)
		{
			// Callers that have already read the marker pass it in; otherwise the next byte is
			// taken as the marker.
			var integerType = intType ?? (UBJType)reader.ReadByte();
			var isFloat = false;
			switch (integerType)
			{
                case UBJType.Int8: break; 
                case UBJType.UInt8: break; 
                case UBJType.Int16: break; 
                case UBJType.Int32: break; 
                case UBJType.Int64: break; 
                case UBJType.Float32:
				case UBJType.Float64:
				case UBJType.HighPrecision:
					isFloat = true; break;
				default:
					throw new InvalidJsonException("Unexpected ubjson type " + integerType.GetName<UBJType>() + ", expected integer.");
			}

			if (isFloat)
			{
				var json = ReadValue(reader, settings, integerType);
				var value = (double)json.Value;
				// The value is compared with its truncation to test for a fraction: Truncate(3.0)
				// equals 3.0 and passes, while Truncate(2.5) is 2.0 and fails.
				if (Calc.Truncate(value) != value)
					throw new InvalidJsonException("Unexpected ubjson value " + value.ToStringInvariant() + ", expected integer.");
				return json;
			}

			return ReadValue(reader, settings, integerType);
		}
        /// <summary>
        /// Reads one object entry: a length-prefixed key, whose length marker is given as
        /// keyLenType, followed by a value. When valueType is given the value has no marker of its
        /// own. It returns null when the key marker is a noop, and a pair with a null value when
        /// the value is a noop; callers skip both.
        /// </summary>
        private static System.Tuple<string, JsonValue> ReadObjectEntry(IBinaryReader reader, UBJSettings settings, UBJType keyLenType, bool isOptimized, UBJType? valueType = null)
		{
			// Noop padding is allowed between entries of an ordinary object. In a counted object
			// every slot must be a real entry, so a noop there throws.
			if (keyLenType == UBJType.Noop)
			{
				if (isOptimized)
					throw new InvalidJsonException("Invalid noop in ubjson optimized format object: key length type cannot be a noop.");
				return null;
			}

			var key = ReadString(reader, settings, keyLenType);

            // If a type was declared in the container header, values carry no marker byte, so no
            // byte is read here.
            var valType = valueType ?? (UBJType)reader.ReadByte();
			if (valType == UBJType.Noop)
				return new System.Tuple<string, JsonValue>(key, null);

            // Structural markers cannot start a value, so they are rejected before ReadValue sees
            // them, and the error names the key involved.
            switch (valType)
            {
                case UBJType.Count:
                case UBJType.Type:
                case UBJType.Noop:
                case UBJType.ArrayClose:
                case UBJType.ObjectClose:
                    throw new InvalidJsonException("Unexpected ubjson type " + valType.GetName<UBJType>() + " for key '" + key + "', expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
            }
            var value = ReadValue(reader, settings, valType);
			return new System.Tuple<string, JsonValue>(key, value);
		}

		/// <summary>
		/// Reads one array element whose marker has already been read. A noop yields null in an
		/// ordinary array, which the caller drops, but throws in a counted array, where each slot
		/// must hold a value.
		/// </summary>
		static JsonValue ReadArrayEntry(IBinaryReader reader, UBJSettings settings, UBJType type, bool isOptimized)
		{
			if (type == UBJType.Noop)
			{
				if (isOptimized)
					throw new InvalidJsonException("Invalid noop in ubjson optimized format array: value cannot be a noop.");

				return null;
			}

			switch (type)
			{
                case UBJType.Count:
                case UBJType.Type:
                case UBJType.ArrayClose:
                case UBJType.ObjectClose:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                default:
                    return ReadValue(reader, settings, type);
            }
        }

		/// <summary>
		/// Reads a marker byte and rejects markers that cannot begin a value, such as a stray
		/// ArrayClose, before dispatching.
		/// </summary>
		static JsonValue ReadValue(IBinaryReader reader, UBJSettings settings)
		{
            var type = (UBJType)reader.ReadByte();
            switch (type)
            {
                case UBJType.Count:
                case UBJType.Type:
                case UBJType.Noop:
                case UBJType.ArrayClose:
                case UBJType.ObjectClose:
                    throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                default:
                    return ReadValue(reader, settings, type);
            }
        }

		/// <summary>
		/// Maps a marker to its payload reader. Multi-byte numbers use settings.Endian, while
		/// single-byte markers read their one byte directly.
		/// </summary>
		static JsonValue ReadValue(IBinaryReader reader, UBJSettings settings, UBJType type)
		{
			switch (type)
			{
				case UBJType.Null: return JsonValue.Null;
				case UBJType.True: return JsonValue.True;
				case UBJType.False: return JsonValue.False;
				case UBJType.Int8: return new JsonValue(reader.ReadSByte());
				case UBJType.UInt8: return new JsonValue(reader.ReadByte());
				case UBJType.Int16: return new JsonValue(reader.ReadInt16(settings.Endian));
				case UBJType.Int32: return new JsonValue(reader.ReadInt32(settings.Endian));
                case UBJType.Int64:
                {
                    // The eight bytes are read raw and converted with the configured byte order.
                    // The result is stored as a double, so integers above 2^53 in magnitude are
                    // rounded to the nearest double.
                    var buffer = new byte[8];
                    // A single Read call must return all eight bytes; a shorter read is treated as
                    // end of stream.
                    if (reader.Read(buffer, 0, buffer.Length) < 8)
                        throw new System.IO.EndOfStreamException();
                    return new JsonValue((double)BinConverter.ToInt64(buffer, 0, settings.Endian));
				}
                case UBJType.Float32: return new JsonValue(reader.ReadSingle(settings.Endian));
				case UBJType.Float64: return new JsonValue(reader.ReadDouble(settings.Endian));
				// High-precision numbers arrive as decimal text and are parsed into a double.
				// Empty text is read as zero rather than treated as an error.
				case UBJType.HighPrecision:
				{
					var value = ReadString(reader, settings);
					if (value == "")
						return new JsonValue(0d);
					if (!Calc.TryParseNumber(value, out double number))
						throw new InvalidJsonException("Invalid ubjson high precision string value '" + value + "', could not parse to number");
					return new JsonValue(number);
				}
				case UBJType.Char:
				{
					var value = reader.ReadByte();
					// A char payload is one byte limited to 0..127 and becomes a one-character
					// string; 65, for example, gives "A".
					if (value > 127)
						throw new InvalidJsonException("Invalid ubjson char value " + value.ToStringInvariant() + ", char values must be between 0 and 127");
					return new JsonValue(((char)value).ToStringInvariant());
				}
				case UBJType.String: return new JsonValue(ReadString(reader, settings));
				case UBJType.ArrayOpen: return ReadArray(reader, settings);
				case UBJType.ObjectOpen: return ReadObject(reader, settings);
			}

			// Reached for any marker byte outside the known set, including bytes that are not
			// defined UBJType values.
			throw new InvalidJsonException("Unexpected ubjson type " + type.GetName<UBJType>() + ".");
		}

		/// <summary>
		/// Reads an array after its ArrayOpen marker. The next byte chooses the layout: Type then
		/// Count gives a single element type with no per-element markers and no close marker; Count
		/// alone gives per-element markers and no close marker; anything else begins a list read
		/// until ArrayClose.
		/// </summary>
		static JArray ReadArray(IBinaryReader reader, UBJSettings settings)
		{
			var type = (UBJType)reader.ReadByte();

			if (type == UBJType.Type)
			{
				// The declared element type may not be a structural marker. Noop is allowed
				// through here and is handled once the count is known.
				var arrType = (UBJType)reader.ReadByte();
				switch (arrType)
				{
					case UBJType.Count:
					case UBJType.Type:
					case UBJType.ArrayClose:
					case UBJType.ObjectClose:
                        throw new InvalidJsonException("Unexpected ubjson type " + arrType.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                }

                // A declared type must be followed by a count, so a Type marker without Count is
                // rejected.
                type = (UBJType)reader.ReadByte();
				if (type != UBJType.Count)
					throw new InvalidJsonException("Unexpected ubjson type " + arrType.GetName<UBJType>() + ", expected Count.");

				// The count may be any whole number type, including a whole-valued float, and is
				// truncated to int.
				var count = (int)Calc.Truncate((double)ReadInteger(reader, settings).Value);
				if (count == 0)
					return new JArray();

				if (count < 0)
					throw new InvalidJsonException("Invalid ubjson array container count " + count.ToStringInvariant() + ", must be zero or greater.");

				// A noop element type with a positive count yields an empty array, and the count
				// is otherwise ignored.
				if (arrType == UBJType.Noop)
					return new JArray();

				if (arrType == UBJType.Null)
				{
					// Null, False and True elements have no body bytes, so a small header could
					// ask for a huge array; the settings cap bounds how many elements are
					// allocated.
					if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
						throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " null values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
					// For example, a count of 3 gives [null, null, null] without reading any more
					// bytes.
					return new JArray(new FlexibleList<JsonValue>(System.Linq.Enumerable.Repeat(JsonValue.Null, count)));
				}

				if (arrType == UBJType.False)
				{
					if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
						throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " false values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
					return new JArray(new FlexibleList<JsonValue>(System.Linq.Enumerable.Repeat(JsonValue.False, count)));
				}

				if (arrType == UBJType.True)
				{
					if (count > settings.MaxArrayOptimizedFormatEmptyBodyCount)
						throw new InvalidJsonException("Cannot create ubjson array using optimized container format containing " + count.ToStringInvariant() + " true values: count exceeds MaxArrayOptimizedFormatEmptyBodyCount.");
					return new JArray(new FlexibleList<JsonValue>(System.Linq.Enumerable.Repeat(JsonValue.True, count)));
				}

				if (arrType == UBJType.UInt8)
				{
					// Byte arrays are copied as raw bytes into a single buffer. The loop repeats
					// partial reads until all count bytes have arrived and throws if the stream
					// ends first.
					var buffer = new BinaryData(count);
					for (int i = 0; i < count;)
					{
						var num = reader.Read(buffer, i, count - i);
						if (num <= 0) throw new System.IO.EndOfStreamException("Unexpected end of stream while reading ubjson array, expected " + count.ToStringInvariant() + " byte values.");
						i += num;
					}
					return new JArray(buffer);
				}
				else if (arrType == UBJType.Int8)
				{
					// Fixed-width element types are read without per-element markers by passing
					// the declared type, and each result is converted into a typed array of the
					// matching width.
					var bytes = new Brivizo.Collections.SByteArray(count);
					for (int i = 0; i < count; i++)
						bytes[i] = (sbyte)ReadArrayEntry(reader, settings, arrType, true);
					return new JArray(bytes);
				}
				else if (arrType == UBJType.Int16)
				{
					var shorts = new Brivizo.Collections.ShortArray(count);
					for (int i = 0; i < count; i++)
						shorts[i] = (short)ReadArrayEntry(reader, settings, arrType, true);
					return new JArray(shorts);
				}
				else if (arrType == UBJType.Int32)
				{
					var ints = new Brivizo.Collections.IntArray(count);
					for (int i = 0; i < count; i++)
						ints[i] = (int)ReadArrayEntry(reader, settings, arrType, true);
					return new JArray(ints);
				}
				else if (arrType == UBJType.Float32)
				{
					var floats = new Brivizo.Collections.FloatArray(count);
					for (int i = 0; i < count; i++)
						floats[i] = (float)ReadArrayEntry(reader, settings, arrType, true);
					return new JArray(floats);
				}
				else if (arrType == UBJType.Float64)
				{
					var doubles = new Brivizo.Collections.DoubleArray(count);
					for (int i = 0; i < count; i++)
						doubles[i] = (double)ReadArrayEntry(reader, settings, arrType, true);
					return new JArray(doubles);
				}
				else
				{
					// Other declared types, such as strings or nested containers, are read one by
					// one into a general list using the declared type.
					var values = new FlexibleList<JsonValue>(count);
					for (int i = 0; i < count; i++)
						values.Add(ReadArrayEntry(reader, settings, arrType, true));

					return new JArray(values);
				}
			}
			else if (type == UBJType.Count)
			{
				// With a count but no declared type, each element carries its own marker, and noop
				// elements are not allowed.
				var count = (int)Calc.Truncate((double)ReadInteger(reader, settings).Value);
				if (count == 0)
					return new JArray();

				if (count < 0)
					throw new InvalidJsonException("Invalid ubjson array container count " + count.ToStringInvariant() + ", must be zero or greater.");

				var values = new FlexibleList<JsonValue>(count);
				for (int i = 0; i < count; i++)
				{
					var valueType = (UBJType)reader.ReadByte();
					values.Add(ReadArrayEntry(reader, settings, valueType, true));
				}

				return new JArray(values);
			}
			else if (type == UBJType.ArrayClose)
			{
				// ArrayOpen directly followed by ArrayClose is an empty array.
				return new JArray();
			}
			else
            {
                // The byte already read is the first element's marker. Each loop pass reads one
                // element, drops noops and then reads the next marker, until ArrayClose ends the
                // array.
                var values = new FlexibleList<JsonValue>();
                while (type != UBJType.ArrayClose)
                {
                    var value = ReadArrayEntry(reader, settings, type, false);
					if (value != null)
						values.Add(value);
					type = (UBJType)reader.ReadByte();
                }
				return new JArray(values);
			}
		}

		/// <summary>
		/// Reads an object after its ObjectOpen marker, using the same three layouts as ReadArray.
		/// Keys are stored by indexer assignment, and entries whose value is a noop are not stored.
		/// </summary>
		static JObject ReadObject(IBinaryReader reader, UBJSettings settings)
		{
			var type = (UBJType)reader.ReadByte();

            if (type == UBJType.Type)
			{
				// The header's declared type is checked for structural markers. It is then passed
				// to ReadObjectEntry as the value type, so values inside this object carry no
				// marker byte.
				var entryKeyType = (UBJType)reader.ReadByte();
				switch (entryKeyType)
				{
					case UBJType.Count:
					case UBJType.Type:
					case UBJType.ArrayClose:
					case UBJType.ObjectClose:
                        throw new InvalidJsonException("Unexpected ubjson type " + entryKeyType.GetName<UBJType>() + ", expected Null, True, False, integer, float, HighPrecision, Char, String, ArrayOpen, or ObjectOpen.");
                }

                type = (UBJType)reader.ReadByte();
				if (type != UBJType.Count)
					throw new InvalidJsonException("Unexpected ubjson type " + entryKeyType.GetName<UBJType>() + ", expected Count.");

				var count = (int)Calc.Truncate((double)ReadInteger(reader, settings).Value);
				if (count == 0)
					return new JObject();

				if (count < 0)
					throw new InvalidJsonException("Invalid ubjson object container count " + count.ToStringInvariant() + ", must be zero or greater.");

				var values = new ReflectableDict<string, JsonValue>(count);
				for (int i = 0; i < count; i++)
				{
					// In the counted layout, each entry begins with the marker of its key's length
					// integer.
					var valueType = (UBJType)reader.ReadByte();
					var entry = ReadObjectEntry(reader, settings, valueType, true, entryKeyType);

					// A null value here means the entry's value was a noop, so the key is read but
					// not stored.
					if (entry.Item2 != null)
						values[entry.Item1] = entry.Item2;
				}

				return new JObject(values);
			}
			else if (type == UBJType.Count)
			{
				// With a count but no declared type, both key length markers and values carry
				// their own markers.
				var count = (int)Calc.Truncate((double)ReadInteger(reader, settings).Value);
				if (count == 0)
					return new JObject();

				if (count < 0)
					throw new InvalidJsonException("Invalid ubjson object container count " + count.ToStringInvariant() + ", must be zero or greater.");

				var values = new ReflectableDict<string, JsonValue>(count);
				for (int i = 0; i < count; i++)
				{
					var valueType = (UBJType)reader.ReadByte();
					var entry = ReadObjectEntry(reader, settings, valueType, true);

					if (entry.Item2 != null)
						values[entry.Item1] = entry.Item2;
				}

				return new JObject(values);
			}
			else if (type == UBJType.ObjectClose)
			{
				// ObjectOpen directly followed by ObjectClose is an empty object.
				return new JObject();
			}
			else
            {
                // The byte already read is the first key's length marker. Noop entries return null
                // and are skipped, and the loop reads the next marker until ObjectClose.
                var values = new ReflectableDict<string, JsonValue>();
                while (type != UBJType.ObjectClose)
                {
                    var value = ReadObjectEntry(reader, settings, type, false);
                    if (value != null && value.Item2 != null)
						values[value.Item1] = value.Item2;
					type = (UBJType)reader.ReadByte();
                }
				return new JObject(values);
			}
		}

		/// <summary>
		/// Reads a string as an integer length followed by that many UTF-8 bytes. When type is
		/// given, the length's marker byte has already been consumed.
		/// </summary>
		static string ReadString(IBinaryReader reader, UBJSettings settings, UBJType? type = null)
		{
			var length = (int)Calc.Truncate((double)ReadInteger(reader, settings, type).Value);
			// A zero or negative length yields an empty string without consuming any bytes.
			if (length <= 0)
				return "";

			var buffer = new BinaryData(length);
			// Partial reads are repeated until length bytes have been gathered; a read returning
			// zero or less means the stream ended early.
			for (int i = 0; i < length;)
			{
				var num = reader.Read(buffer, i, length - i);
				if (num <= 0) throw new System.IO.EndOfStreamException("Unexpected end of stream while reading ubjson string, expected " + length.ToStringInvariant() + " bytes.");
				i += num;
			}
			return Brivizo.Text.UTF8.FromBinaryData(buffer, false);
		}


		/// <summary>
		/// Converts a json to the ubjson binary format.
		/// </summary>
		/// <param name="json">The json data to encode.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static BinaryData ToBinary(JsonValue json, UBJSettings settings)
		{
			settings = settings ?? UBJSettings.Default;
			// The output is built in a fresh in-memory stream and returned as BinaryData once
			// everything is written.
			using (var writer = new BinDataStreamWriter(new BinaryStream(), settings.Endian))
			{
				ToBinary(json, writer, settings);
				return ((BinaryStream)writer.Stream).ToBinary();
			}
		}

		/// <summary>
		/// Writes a json to the ubjson binary format to a stream.
		/// </summary>
		/// <param name="json">The json data to encode.</param>
		/// <param name="stream">The stream to write binary data to.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static void ToBinary(JsonValue json, System.IO.Stream stream, UBJSettings settings)
		{
			settings = settings ?? UBJSettings.Default;
			using (var writer = new BinDataStreamWriter(stream, settings.Endian, true))
			{
				ToBinary(json, writer, settings);
			}
		}

		/// <summary>
		/// Writes a json to the ubjson binary format to a stream.
		/// </summary>
		/// <param name="json">The json data to encode.</param>
		/// <param name="stream">The stream to write binary data to.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static void ToBinary(JsonValue json, BinaryStream stream, UBJSettings settings)
		{
			ToBinary(json, (IBinaryStream)stream, settings);
		}

		/// <summary>
		/// Writes a json to the ubjson binary format to a stream.
		/// </summary>
		/// <param name="json">The json data to encode.</param>
		/// <param name="stream">The binary stream to write binary data to.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static void ToBinary(JsonValue json, IBinaryStream stream, UBJSettings settings)
		{
			settings = settings ?? UBJSettings.Default;
			// The interface is cast to BinaryStream, so this overload needs a BinaryStream
			// implementation underneath.
			using (var writer = new BinDataStreamWriter(((BinaryStream)stream), settings.Endian, true))
			{
				ToBinary(json, writer, settings);
			}
		}

		/// <summary>
		/// Writes a json to the ubjson binary format to a writer.
		/// </summary>
		/// <param name="json">The json data to encode.</param>
		/// <param name="writer">The binary data writer to write binary data to.</param>
		/// <param name="settings">Settings for dealing with the binary format,
		///  primarily whether to read values as little endian or big endian. If null, <see cref="UBJSettings.Default"/> will be used.</param>
		public static void ToBinary(JsonValue json, IBinaryWriter writer, UBJSettings settings)
		{
			// This overload does the encoding for the others; each of them only arranges a writer
			// and settings before calling it.
			WriteValue(json, writer, settings ?? UBJSettings.Default);
		}

		/// <summary>
		/// Encodes one value as a marker byte and its payload, recursing for containers. The checks
		/// run in a fixed order, and the first one that matches decides the encoding.
		/// </summary>
		static unsafe void WriteValue(JsonValue value, IBinaryWriter writer, UBJSettings settings)
		{
			if (value.IsByte)
			{
				writer.WriteByte((byte)UBJType.UInt8);
				writer.WriteByte((byte)value);
				return;
			}

			if (value.IsSByte)
			{
				writer.WriteByte((byte)UBJType.Int8);
				writer.WriteSByte((sbyte)value);
				return;
			}

			if (value.IsShort)
			{
				writer.WriteByte((byte)UBJType.Int16);
				writer.WriteInt16((short)value, settings.Endian);
				return;
			}

			if (value.IsInt)
			{
				writer.WriteByte((byte)UBJType.Int32);
				writer.WriteInt32((int)value, settings.Endian);
				return;
			}

			if (value.IsDouble)
			{
				// Float32Bit stores every double as Float32, which gives up precision for smaller
				// output; otherwise Float64 is used.
				if (settings.Float32Bit)
				{
					writer.WriteByte((byte)UBJType.Float32);
					writer.WriteSingle((float)value, settings.Endian);
				}
				else
				{
					writer.WriteByte((byte)UBJType.Float64);
					writer.WriteDouble((double)value, settings.Endian);
				}
				return;
			}

			if (value.IsBool)
			{
				if ((bool)value)
					writer.WriteByte((byte)UBJType.True);
				else
					writer.WriteByte((byte)UBJType.False);
				return;
			}

			if (value.IsNull)
			{
				writer.WriteByte((byte)UBJType.Null);
				return;
			}

			if (value.IsString)
			{
				// The text is encoded first so the length written is in UTF-8 bytes, not
				// characters; "é", for example, gives length 2.
				var bytes = Brivizo.Text.UTF8.ToBinaryData((string)value.Value);
				writer.WriteByte((byte)UBJType.String);
				// The length goes through WriteValue as an ordinary integer, so it carries its own
				// integer marker, which ReadString reads back through ReadInteger.
				WriteValue(new JsonValue(bytes.Length), writer, settings);
				writer.Write(bytes);
				return;
			}

			if (value.IsArray)
			{
				writer.WriteByte((byte)UBJType.ArrayOpen);
				// Typed arrays use the optimized header of Type, element type, Count and count,
				// followed by raw elements. No ArrayClose is written, matching how ReadArray reads
				// that layout.
				if (value.IsUInt8Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.UInt8);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (BinaryData)((Brivizo.Collections.ByteArray)value.Value);
					writer.Write(array);
				}
				else if (value.IsInt8Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.Int8);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (Brivizo.Collections.SByteArray)value.Value;
					// The underlying array is pinned so its elements can be read through a pointer
					// while each one is written with the configured byte order.
					fixed (sbyte* bytes = (sbyte[])array.UnderlyingObject)
						for (int i = 0; i < array.Length; i++) writer.WriteSByte(bytes[i]);
				}
				else if (value.IsInt16Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.Int16);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (Brivizo.Collections.ShortArray)value.Value;
					fixed (short* bytes = (short[])array.UnderlyingObject)
						for (int i = 0; i < array.Length; i++) writer.WriteInt16(bytes[i], settings.Endian);
				}
				else if (value.IsInt32Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.Int32);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (Brivizo.Collections.IntArray)value.Value;
					fixed (int* ints = (int[])array.UnderlyingObject)
						for (int i = 0; i < array.Length; i++) writer.WriteInt32(ints[i], settings.Endian);
				}
				else if (value.IsFloat32Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.Float32);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (Brivizo.Collections.FloatArray)value.Value;
					fixed (float* floats = (float[])array.UnderlyingObject)
						for (int i = 0; i < array.Length; i++) writer.WriteSingle(floats[i], settings.Endian);
				}
				else if (value.IsFloat64Array)
				{
					writer.WriteByte((byte)UBJType.Type);
					writer.WriteByte((byte)UBJType.Float64);
					writer.WriteByte((byte)UBJType.Count);
					WriteValue(new JsonValue(value.Count), writer, settings);
					var array = (Brivizo.Collections.DoubleArray)value.Value;
					fixed (double* doubles = (double[])array.UnderlyingObject)
						for (int i = 0; i < array.Length; i++) writer.WriteDouble(doubles[i], settings.Endian);
				}
				else
				{
					// Arrays of mixed values are written element by element, each with its own
					// marker, and closed with ArrayClose.
					for (int i = 0; i < value.Count; i++)
						WriteValue(value[i], writer, settings);

					writer.WriteByte((byte)UBJType.ArrayClose);
				}
				return;
			}

			if (value.IsObject)
			{
				var obj = (ReflectableDict<string, JsonValue>)value.Value;
				writer.WriteByte((byte)UBJType.ObjectOpen);
				// Each key is written as a length integer and UTF-8 bytes with no String marker,
				// which is the key form ReadObjectEntry expects.
				foreach (var pair in obj)
				{
					var bytes = Brivizo.Text.UTF8.ToBinaryData(pair.Key);
					WriteValue(new JsonValue(bytes.Length), writer, settings);
					writer.Write(bytes);
					WriteValue(pair.Value, writer, settings);
				}

				writer.WriteByte((byte)UBJType.ObjectClose);
				return;
			}

			// Reached when a value matches none of the checks above; the message includes the
			// stored value's runtime type name, or "<null>" if there is none.
			throw new InvalidJsonException("Invalid json type, was not number, bool, null, string, array, or object (" + ((value.Value == null) ? "<null>" : value.Value.GetType().FullName) + ").");
		}
	}
}
