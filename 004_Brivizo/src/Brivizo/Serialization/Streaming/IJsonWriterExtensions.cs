/*
 * Dispatches a TypedArray whose concrete kind is not known at compile time to the Write overload
 * for its element type. Write turns a null array into a JSON null under the given key. Otherwise
 * it looks up the value's exact runtime type in a static table, and the matching entry downcasts
 * the value and forwards it to the typed overload, which writes it as a fixed array. A TypedArray
 * kind with no table entry throws StreamingJsonTempException.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Serialization.Streaming
{
	/// <summary>
	/// A set of extension methods for <see cref="IJsonWriter"/>.
	/// </summary>
	public static class IJsonWriterExtensions
	{
		/// <summary>
		/// Every table entry shares this signature, so one dictionary lookup can pick the handler
		/// for any supported TypedArray kind.
		/// </summary>
		delegate void WriteDelegate(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null);

		/// <summary>
		/// The static initializer builds this table once, and it is only read afterwards. Keys are
		/// exact types, so a class derived from one of these array types finds no entry and is
		/// rejected.
		/// </summary>
		static Dictionary<Type, WriteDelegate> delegates = new Dictionary<Type, WriteDelegate>
		{
			[typeof(Brivizo.Collections.ByteArray)] = WriteByteArray,
			[typeof(Brivizo.Collections.SByteArray)] = WriteSByteArray,
			[typeof(Brivizo.Collections.ShortArray)] = WriteShortArray,
			[typeof(Brivizo.Collections.UShortArray)] = WriteUShortArray,
			[typeof(Brivizo.Collections.IntArray)] = WriteIntArray,
			[typeof(Brivizo.Collections.UIntArray)] = WriteUIntArray,
			[typeof(Brivizo.Collections.FloatArray)] = WriteFloatArray,
			[typeof(Brivizo.Collections.DoubleArray)] = WriteDoubleArray,
		};

		/// <summary>
		/// Writes a <see cref="Brivizo.Collections.TypedArray"/> (will write as if fixed array).
		/// </summary>
		/// <param name="key">If the current container is an object, this is required as the key for the new object property.</param>
		/// <exception cref="StreamingJsonException">Thrown if the current context is not an object container in
		///  <see cref="JsonWriteSettings.Strictness"/> <see cref="JsonWriteStrictness.Strict"/> or higher,
		///  or if <paramref name="key"/> is null in a <see cref="JsonWriteSettings.Strictness"/>
		///  setting of <see cref="JsonWriteStrictness.Strict"/> or higher and the current container is an object.</exception>
		public static void Write(this IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null)
		{
			// A null array becomes a JSON null under the same key rather than failing the type
			// lookup.
			if (value == null)
			{
				writer.WriteNull(key);
				return;
			}

			// GetType returns the runtime class. For example, an IntArray passed as TypedArray
			// finds WriteIntArray, while a TypedArray kind missing from the table throws.
			if (!delegates.TryGetValue(value.GetType(), out var del)) // no support for arbitrary typedarrays
				throw new StreamingJsonTempException();
			
			del(writer, value, key);
		}

		/// <summary>
		/// Each handler casts back to its concrete type so the call binds to the element-specific
		/// Write overload. The cast cannot fail, because the table pairs each type only with its
		/// own handler.
		/// </summary>
		static void WriteByteArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.ByteArray)value, key);
		static void WriteSByteArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.SByteArray)value, key);
		static void WriteShortArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.ShortArray)value, key);
		static void WriteUShortArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.UShortArray)value, key);
		static void WriteIntArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.IntArray)value, key);
		static void WriteUIntArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.UIntArray)value, key);
		static void WriteFloatArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.FloatArray)value, key);
		static void WriteDoubleArray(IJsonWriter writer, Brivizo.Collections.TypedArray value, string key = null) => writer.Write((Brivizo.Collections.DoubleArray)value, key);
	}
}
