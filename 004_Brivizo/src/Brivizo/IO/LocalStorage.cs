/*
 * Stores text, binary data and JSON-mapped objects as strings in a per-thread WebStorage key-value
 * store. Every typed value is written as a two-character hex header (value type, then encoding),
 * followed by its possibly compressed text. Readers parse and strip that header, check the type
 * and then decode. Public paths are normalized through GetAbsolutePath before use, while the Raw
 * members pass the key straight through. Storage failures are rethrown as StorageException
 * carrying the path and the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CoreLZString = Brivizo.Compression.LZString;
using Brivizo.Compression;
using Brivizo.DotNet;
using Brivizo.Text;
using Brivizo.Serialization;
using System.Globalization;

namespace Brivizo.IO
{
    /// <summary>
    /// Use for saving 
    /// </summary>
    /// <remarks>
    /// Documentation is based on the XNA implementation, which may differ somewhat.
    /// </remarks>
    public static class LocalStorage
	{
        /// <summary>
        /// Separator that Storage uses when trimming and joining its roots.
        /// </summary>
        public const string PathSeparator = "/";
        private const string unavailableMessage =
            "LocalStorage is not available";
        public static readonly bool Available = true;

        /// <summary>
        /// ThreadStatic, so each thread fetches and caches its own WebStorage.Storage reference the
        /// first time it uses the storage property.
        /// </summary>
        [ThreadStatic]
        private static WebStorage _storage;
        private static WebStorage storage { get { return _storage ?? (_storage = WebStorage.Storage); } }

#region StorageUtils

        [Obsolete("Warning: LZStringUTF16 encoded text will break if stored due to an incompatibility with LiteDB.")]
        public static string CompressUTF16(string str)
        {
            return LZString.CompressToUTF16(str);
        }

        /// <summary>
        /// Used by DecodeText to read values whose header names LZStringUTF16.
        /// </summary>
        public static string DecompressUTF16(string str)
        {
            return LZString.DecompressFromUTF16(str);
        }

        /// <summary>
        /// Returns a human-readable representation of the contents of
        /// storage. Primarily useful for debugging.
        /// </summary>
        public static string Inspect()
        {
            return Inspect("");
        }

        /// <summary>
        /// Inspects only the paths starting with the given string.
        /// </summary>
        /// <param name="searchPath">The root search path.</param>
        public static string Inspect(string searchPath)
        {
            if(!Available)
            {
                return "LocalStorage unavailable";
            }

            // The heading names the search path only when the normalized path is not empty.
            searchPath = GetAbsolutePath(searchPath);
            StringBuilder b = new StringBuilder(
                    $"LocalStorage contents:{(!searchPath.IsNullOrEmpty() ? $" ({searchPath})" : "")}{Environment.NewLine}");
            foreach(string path in GetPaths(searchPath))
            {
                // Each value is decoded for display according to its header: text is quoted,
                // binary is shown as a byte array, and objects as their JSON text.
                string value = ReadRaw(path);
                try
                {
                    StorageType type;
                    StorageEncoding encoding;
                    // DecodeText is called with errorIfUnknown false, so an unknown encoding shows
                    // the stored text as is.
                    ReadHeader(ref value, out type, out encoding);
                    switch(type)
                    {
                        case StorageType.Text:
                            value = $"\"{DecodeText(value, encoding, false)}\"";
                            break;
                        case StorageType.Binary:
                            value = Base64.Decode(DecodeText(value, encoding, false))
                                .ToString(BinaryTextFormat.Array, true, false, true);
                            break;
                        case StorageType.Object:
                            value = DecodeText(value, encoding, false);
                            break;
                    }
                    b.AppendFormat(@"  {0}: {3} ({1}/{2}){4}", path, type.GetName(), encoding.GetName(), value, Environment.NewLine);
                }
                catch(Exception ex)
                {
                    // A value whose header or payload cannot be decoded is listed raw, along with
                    // the exception type and message, so one bad entry does not stop the listing.
                    b.AppendFormat(@"  {0}: {3} (raw, {1}: {2}){4}", path, 
                        ex.GetType().Name, ex.Message, value, Environment.NewLine);
                }
            }
            return b.ToString();
        }

        /// <summary>
        /// Clears the whole underlying store, not only keys under some path.
        /// </summary>
        public static void Clear()
        {
            if(!Available)
            {
                return;
            }

            storage.Clear();
        }

        /// <summary>
        /// Normalizes a user path with Platform.MakeNonRelativePath, using an empty base and a "/"
        /// separator. Every non-raw member calls this before touching storage.
        /// </summary>
        public static string GetAbsolutePath(string searchPath)
        {
            return Platform.MakeNonRelativePath("", searchPath, "/");
        }

        /// <summary>
        /// An iterator, so nothing is read from storage until the result is enumerated.
        /// </summary>
        public static IEnumerable<string> GetPaths(string searchPath)
        {
            if(!Available)
            {
                yield break;
            }

            searchPath = GetAbsolutePath(searchPath);

            // An empty search path lists every key. Otherwise only the keys that storage.Keys
            // returns for that path are listed.
            if(searchPath.IsNullOrEmpty())
            {
                foreach(string path in Paths)
                {
                    yield return path;
                }
            }
            else
            {
                foreach(string path in storage.Keys(searchPath).SafeEnumerate())
                {
                    yield return path;
                }
            }
        }

        public static IEnumerable<string> Paths
        {
            get
            {
                if(!Available)
                {
                    yield break;
                }

                foreach(string path in storage.Keys().SafeEnumerate())
                {
                    yield return path;
                }
            }
        }

        /// <summary>
        /// Normalizes the path before the lookup, unlike ContainsRaw.
        /// </summary>
        public static bool Contains(string path)
        {
            return Contains(path, false);
        }

        /// <summary>
        /// Checks if the given RAW (LocalStorage-specific, not decoded) value exists in storage.
        /// Not meant for general purpose use.
        /// </summary>
        public static bool ContainsRaw(string path)
        {
            return Contains(path, true);
        }

        /// <summary>
        /// With raw true, normalization is skipped, so the path must already be the exact stored
        /// key.
        /// </summary>
        private static bool Contains(string path, bool raw)
        {
            if(!Available)
            {
                return false;
            }

            if(!raw)
            {
                path = GetAbsolutePath(path);
            }

            return storage.HasKey(path);
        }

		public static bool Remove(string path)
        {
            return Remove(path, false);
        }

        /// <summary>
        /// Removes the given RAW (LocalStorage-specific, not decoded) value from storage.
        /// Not meant for general purpose use.
        /// </summary>
        public static bool RemoveRaw(string path)
        {
            return Remove(path, true);
        }

        private static bool Remove(string path, bool raw)
        {
            if(!Available)
            {
                return false;
            }

            if(!raw)
            {
                path = GetAbsolutePath(path);
            }

            // Presence is checked before removal so the result reports whether a key existed.
            // RemoveItem runs either way.
            bool contained = Contains(path, raw);

            storage.RemoveItem(path);

            return contained;
        }
#endregion

#region Raw

        /// <summary>
        /// Writes the given RAW (LocalStorage-specific, not decoded) value to storage.
        /// Not meant for general purpose use.
        /// </summary>
        public static void WriteRaw(string path, string value)
        {
            if(!Available)
            {
                return;
            }

            // Stores the value exactly as given, with no header added. The typed readers throw on
            // it unless it starts with a header that ReadHeader accepts.
            try
            {
				storage[path] = value;
			}
			catch(Exception ex)
			{
				// Only the inner message is kept in the new exception.
				throw new StorageException("Exception while trying to set value '" + path + "': " + ex.Message);
			}
		}

        /// <summary>
        /// Reads the RAW (LocalStorage-specific, not decoded) value at the given location in storage.
        /// Not meant for general purpose use.
        /// </summary>
		public static string ReadRaw(string path)
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }
			// Unlike the typed readers, the path is used as given and there is no presence check
			// first.
			try
			{
				return storage[path];
			}
			catch(Exception ex)
			{
				throw new StorageException("Exception while trying to read value '" + path + "': " + ex.Message);
			}
		}
#endregion

#region Text

        /// <summary>
        /// Writes the given text value to storage with no encoding or compression. This is the
        /// most recommended form of writing values to the storage for maximum compatibility.
        /// </summary>
		public static void Write(string path, string value)
		{
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            // Delegates to the encoding overload with no compression.
            Write(path, value, StorageEncoding.None);
        }

        /// <summary>
        /// Writes the given text value to storage with the given encoding and/or compression.
        /// LZ string compression in UTF16 encoding will break platforms in which it is used due
        /// to an incompatibility with LiteDB.
        /// </summary>
        public static void Write(string path, string value, StorageEncoding encoding)
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            // LZStringUTF16 is rejected outright, so no header written here names that encoding.
            if(encoding == StorageEncoding.LZStringUTF16)
            {
                throw new InvalidOperationException(
                    "Cannot write value encoded as LZStringUTF16 when DISABLE_STORAGE_UTF16 is defined.");
            }

            path = GetAbsolutePath(path);
            // The stored string is the header followed by the encoded text. With None, the text
            // "hi" is stored as the two header digits followed by "hi".
            value = CreateHeader(StorageType.Text, encoding) + EncodeText(value, encoding);
            try
            {
                storage[path] = value;
            }
            catch(Exception ex)
            {
                throw new StorageException("Exception while trying to set value '" + path + "': " + ex.Message);
            }
        }

        public static string EncodeText(string text, StorageEncoding encoding)
        {
            // LZStringUTF16 is mapped to None before the switch, so such a request yields the text
            // unchanged.
            if(encoding == StorageEncoding.LZStringUTF16)
            {
                encoding = StorageEncoding.None;
            }
            switch(encoding)
            {
                // Encodings without a case of their own, including None, return the text
                // unchanged.
                default:
                    return text;
                case StorageEncoding.LZStringUTF16:
                    return CompressUTF16(text);
                case StorageEncoding.LZStringBase64:
                    return LZString.CompressToBase64(text);
                case StorageEncoding.LZStringBase64Uri:
                    return LZString.CompressToEncodedURIComponent(text);
            }
        }

		/// <summary>
		/// Reads the text at the given location in storage.
        /// Throws <see cref="StorageException"/> if no such file exists.
		/// </summary>
		public static string ReadText(string path)
		{
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            // Checked first so that a missing path gives a "not found" StorageException rather
            // than a read error.
            if(!Contains(path))
            {
                throw new StorageException("Storage path '" + path + "' not found");
            }
            StorageType type;
            StorageEncoding encoding;
            string value;
			try
			{
				value = storage[path];
			}
			catch(Exception ex)
			{
				throw new StorageException("Exception while trying to read value '" + path + "': " + ex.Message);
			}
            // Strips the header from value, leaving only the encoded payload.
            ReadHeader(ref value, out type, out encoding);
            // A value written as binary or object is rejected here instead of being returned as
            // text.
            if(type != StorageType.Text)
            {
                throw new StorageException("Exception while trying to read text value '" + path +
                    "': type was incorrect (" + type.GetName() + ")");
            }
            // errorIfUnknown defaults to true, so an unrecognized encoding throws.
            return DecodeText(value, encoding);
		}

        /// <summary>
        /// Inverts EncodeText for each known encoding. With errorIfUnknown false, an unknown
        /// encoding returns the input unchanged, which Inspect relies on.
        /// </summary>
        public static string DecodeText(string encodedText, StorageEncoding encoding, bool errorIfUnknown = true)
        {
            switch(encoding)
            {
                default:
                    if(errorIfUnknown)
                    {
                        throw new StorageException(
                            "Exception while trying to decode text value: unknown encoding " + encoding.GetName());
                    }
                    return encodedText;
                case StorageEncoding.None:
                    return encodedText;
                case StorageEncoding.LZStringUTF16:
                    return DecompressUTF16(encodedText);
                case StorageEncoding.LZStringBase64:
                    return LZString.DecompressFromBase64(encodedText);
                case StorageEncoding.LZStringBase64Uri:
                    return LZString.DecompressFromEncodedURIComponent(encodedText);
            }
        }
#endregion

#region Binary

        /// <summary>
        /// Writes the given binary value to storage.
        /// </summary>
        public static void Write(string path, BinaryData data)
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            // Binary values are written uncompressed: the data is Base64-encoded and stored after
            // a Binary header with encoding None.
            StorageEncoding encoding = StorageEncoding.None;
            string value = CreateHeader(StorageType.Binary, encoding) + EncodeText(Base64.Encode(data), encoding);
            try
            {
                storage[path] = value;
            }
            catch(Exception ex)
            {
                throw new StorageException("Exception while trying to set value '" + path + "': " + ex.Message);
            }
        }

        /// <summary>
		/// Reads the binary value at the given location in storage.
        /// Throws <see cref="StorageException"/> if no such file exists.
		/// </summary>
		public static BinaryData ReadBinary(string path)
        {
            if (!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            if (!Contains(path))
            {
                throw new StorageException("Storage path '" + path + "' not found");
            }
            StorageType type;
            StorageEncoding encoding;
            string value;
            try
            {
                value = storage[path];
            }
            catch (Exception ex)
            {
                throw new StorageException("Exception while trying to read value '" + path + "': " + ex.Message);
            }
            ReadHeader(ref value, out type, out encoding);
            if (type != StorageType.Binary)
            {
                throw new StorageException("Exception while trying to read binary value '" + path +
                    "': type was incorrect (" + type.GetName() + ")");
            }
            // Decodes the payload text, then Base64-decodes it back into bytes.
            return Base64.Decode(DecodeText(value, encoding));
        }
#endregion

#region Objects

        /// <summary>
        /// Writes the given IMappable value to storage.
        /// </summary>
		public static void WriteObject<T>(string path, T obj) where T : IMappable, IMappable<T>
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            StorageEncoding encoding = StorageEncoding.None;
            // The object is converted with ToJson and stringified, then stored uncompressed after
            // an Object header.
            string value = CreateHeader(StorageType.Object, encoding) + EncodeText(Json.Stringify(obj.ToJson()), encoding);
            try
            {
                storage[path] = value;
            }
            catch(Exception ex)
            {
                throw new StorageException("Exception while trying to set value '" + path + "': " + ex.Message);
            }
        }

        /// <summary>
        /// Reads a value from a property on a class and sets it.
        /// May be preferred to <see cref="ReadObject{T}(string, ref T)"/> in cases where
        /// `{ SomeValue = ReadObject&lt;T&gt;("path") }` would have otherwise been used.
        /// <para/>
        /// Suppose: `_someValue = LocalStorage.ReadObject&lt;T&gt;("mypath");`
        /// Use:     `LocalStorage.ReadObjectProp("mypath", () => _someValue, v => _someValue = v);`
        /// </summary>
        public static void ReadObjectProp<T>(string path,
                Func<T> propertyGet, Action<T> propertySet)
                where T : IMappable, IMappable<T>, new()
        {
            // The current property value is read, updated from storage by ReadObject, and then
            // handed to the setter, so the setter receives whatever ReadObject leaves in obj. If
            // ReadObject throws, the setter never runs and the property keeps its value.
            T obj = propertyGet();
            ReadObject(path, ref obj);
            propertySet(obj);
        }

        /// <summary>
		/// Reads the IMappable value at the given location in storage.
        /// Throws <see cref="StorageException"/> if no such file exists.
		/// </summary>
		public static T ReadObject<T>(string path) where T : IMappable, IMappable<T>, new()
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            if(!Contains(path))
            {
                throw new StorageException("Storage path '" + path + "' not found");
            }
            StorageType type;
            StorageEncoding encoding;
            string value;
            try
            {
                value = storage[path];
            }
            catch(Exception ex)
            {
                throw new StorageException("Exception while trying to read value '" + path + "': " + ex.Message);
            }
            ReadHeader(ref value, out type, out encoding);
            if(type != StorageType.Object)
            {
                throw new StorageException("Exception while trying to read object value '" + path +
                    "': type was incorrect (" + type.GetName() + ")");
            }
			// Builds a fresh T from the parsed JSON rather than updating an existing instance.
			JsonValue json = Json.Parse(DecodeText(value, encoding));
            return JsonValue.Create<T>(json);
        }

        /// <summary>
		/// Reads the IMappable value at the given location in storage and updates the given
        /// instance with it.
        /// Throws <see cref="StorageException"/> if no such file exists.
		/// </summary>
		public static void ReadObject<T>(string path, ref T dest) where T : IMappable, IMappable<T>, new()
        {
            if(!Available) { throw new InvalidOperationException(unavailableMessage); }

            path = GetAbsolutePath(path);
            if(!Contains(path))
            {
                throw new StorageException("Storage path '" + path + "' not found");
            }
            StorageType type;
            StorageEncoding encoding;
            string value;
            try
            {
                value = storage[path];
            }
            catch(Exception ex)
            {
                throw new StorageException("Exception while trying to read value '" + path + "': " + ex.Message);
            }
            ReadHeader(ref value, out type, out encoding);
            if(type != StorageType.Object)
            {
                throw new StorageException("Exception while trying to read object value '" + path +
                    "': type was incorrect (" + type.GetName() + ")");
            }
            JsonValue json = Json.Parse(DecodeText(value, encoding));
            // The existing instance maps the JSON through ObjectFromJson, and the cast result
            // replaces dest, which need not be the same object that was passed in.
            dest = (T)dest.ObjectFromJson(json);
        }
#endregion

#region Storage Metadata

        /// <summary>
        /// Encodes the type and the encoding as one hex digit each, from their low four bits. For
        /// example, a type value of 2 with encoding 3 gives "23". Reserved types and encodings
        /// outside 0 to 3 throw, so every header is exactly two characters long.
        /// </summary>
        private static string CreateHeader(StorageType type, StorageEncoding encoding)
        {
            if(type == StorageType.Reserved)
            {
                throw new NotImplementedException("Invalid storage type " + type.GetName());
            }
            if((int)encoding < 0 || (int)encoding > 3)
            {
                throw new ArgumentException("Invalid encoding type " + encoding.GetName());
            }
            return ((byte)((int)type & 0b1111)).ToString("X1", CultureInfo.InvariantCulture)
              + ((byte)((int)encoding & 0b1111)).ToString("X1", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reverses CreateHeader. It parses the type from position 0 and the encoding from position
        /// 1, and checks that both map to enum members. It then rejects Reserved types and finally
        /// drops the two header characters from value.
        /// </summary>
        private static void ReadHeader(ref string value, out StorageType type, out StorageEncoding encoding)
        {
            int typeValue;
            if(!Calc.TryParseHex(value, 0, out typeValue, true, 1, Endian.Big))
            {
                throw new StorageException("Invalid value in storage, could not parse header type");
            }
            if(!EnumHelper.TryCast(typeValue, out type))
            {
                throw new StorageException("Invalid value in storage, could not parse header type");
            }
            if(type == StorageType.Reserved)
            {
                throw new StorageException("Invalid value in storage, unknown or reserved header type");
            }
            int encodingValue;
            if(!Calc.TryParseHex(value, 1, out encodingValue, true, 1, Endian.Big))
            {
                throw new StorageException("Invalid text value in storage, could not parse encoding type");
            }
            if(!EnumHelper.TryCast(encodingValue, out encoding))
            {
                throw new StorageException("Invalid text value in storage, could not parse encoding type");
            }
            value = value.Substring(2);
        }
#endregion
    }
}
