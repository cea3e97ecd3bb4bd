/*
 * Closes a fixed array on its parent writer when disposed, so a fixed array begun with
 * StartWriteFixedArray can be bounded by a using block. It stores only the parent and whether the
 * array holds nulls. On close it hands that flag back to EndWriteFixedArray, so the parent
 * finishes the array knowing whether its elements were nulls.
 */
using System;

namespace Brivizo.Serialization.Streaming
{
	/// <summary>
	/// A writer for writing a json fixed array using a <see cref="IJsonWriter"/>, which must have
	///  called <see cref="IJsonWriter.StartWriteFixedArray(long,bool,string)"/>.
	/// </summary>
	/// <seealso cref="IJsonWriter.StartWriteFixedArray(long,bool,string)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteArray{T}(IJsonWriter, Streaming.JsonFixedArrayWriter, T[], ReadWriteActionDelegate{JsonValue, T}, string)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteArray{T}(IJsonWriter, Streaming.JsonFixedArrayWriter, T[], ReadWriteActionDelegateIO{Streaming.JsonValueReader, Streaming.JsonValueWriter, T}, string)"/>
	/// <seealso cref="IJsonWriter.EndWriteFixedArray(bool)"/>
	public readonly struct JsonFixedArrayWriter : IDisposable
	{
		/// <summary>
		/// The <see cref="IJsonWriter"/> this <see cref="JsonFixedArrayWriter"/> was created from.
		/// </summary>
		public readonly IJsonWriter Parent;

		/// <summary>
		/// If the fixed array contains type nulls.
		///  If true, <see cref="IJsonWriterExtensions.WriteNulls(IJsonWriter, Streaming.JsonFixedArrayWriter)"/>
		///  can be used with this instance, and the element type upon finish is <see cref="JsonFixedArrayType.Null"/>.
		/// </summary>
		public readonly bool IsNullArray;

		/// <summary>
		/// Constructs a new <see cref="JsonFixedArrayWriter"/>.
		/// </summary>
		public JsonFixedArrayWriter(IJsonWriter parent, bool nullArray)
		{
			// The null flag is fixed at construction, so the close call always reports the value
			// given here.
			Parent = parent;
			IsNullArray = nullArray;
		}

		/// <summary>
		/// Disposes this fixed array writer by calling <see cref="EndRead"/>.
		/// </summary>
		/// <seealso cref="EndRead"/>
		public void Dispose()
		{
			EndRead();
		}

		/// <summary>
		/// Signals to the parent writer that the write of this fixed array has ended.
		/// </summary>
		/// <seealso cref="IJsonWriter.EndWriteFixedArray(bool)"/>
		public void EndRead()
		{
			// Each call ends one fixed array on the parent, so Dispose and EndRead should not both
			// be used on the same instance.
			Parent.EndWriteFixedArray(IsNullArray);
		}
	}
}
