/*
 * Ends a JSON object or array on its parent writer when disposed, so a container opened with
 * StartWriteObject or StartWriteArray can be closed at the end of a using block. The struct holds
 * only the parent and the container kind. Dispose and EndRead both route to the matching
 * EndWriteObject or EndWriteArray call on the parent. Each call closes one container there, so an
 * instance should be ended exactly once.
 */
using System;

namespace Brivizo.Serialization.Streaming
{
	/// <summary>
	/// A writer for writing a json object or array container using a <see cref="IJsonWriter"/>, which must have
	///  called <see cref="IJsonWriter.StartWriteObject(string,long)"/> or <see cref="IJsonWriter.StartWriteArray(string,long)"/>.
	/// </summary>
	/// <seealso cref="IJsonWriter.StartWriteObject(string,long)"/>
	/// <seealso cref="IJsonWriter.StartWriteArray(string,long)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteObject{TKey, TValue}(IJsonWriter, Streaming.JsonContainerWriter, ReflectableDict{TKey, TValue}, ReadWriteActionDelegate{TKey, TValue}, ReadWriteActionDelegate{JsonValue, TValue}, string, string)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteObject{TKey, TValue}(IJsonWriter, Streaming.JsonContainerWriter, ReflectableDict{TKey, TValue}, ReadWriteActionDelegateIO{TKey, JsonValue, TValue}, ReadWriteActionDelegateIO{JsonValueReader, JsonValueWriter, TValue}, string, string)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteArray{T}(IJsonWriter, Streaming.JsonContainerWriter, T[], ReadWriteActionDelegate{JsonValue, T}, string)"/>
	/// <seealso cref="IJsonWriterExtensions.WriteArray{T}(IJsonWriter, Streaming.JsonContainerWriter, T[], ReadWriteActionDelegateIO{Streaming.JsonValueReader, Streaming.JsonValueWriter, T}, string)"/>
	/// <seealso cref="IJsonWriter.EndWriteObject"/>
	/// <seealso cref="IJsonWriter.EndWriteArray"/>
	public readonly struct JsonContainerWriter : IDisposable
	{
		/// <summary>
		/// The <see cref="IJsonWriter"/> this <see cref="JsonContainerWriter"/> was created from.
		/// </summary>
		public readonly IJsonWriter Parent;

		/// <summary>
		/// The type of container this <see cref="JsonContainerWriter"/> was created for.
		/// </summary>
		public readonly JsonContainerType Type;

		/// <summary>
		/// Constructs a new <see cref="JsonContainerWriter"/>.
		/// </summary>
		public JsonContainerWriter(IJsonWriter parent, JsonContainerType type)
		{
			// Both fields are set only here. Copies of this readonly struct all refer to the same
			// parent, so ending any copy ends the same container on it.
			Parent = parent;
			Type = type;
		}

		/// <summary>
		/// Disposes this container writer by calling <see cref="EndRead"/>.
		/// </summary>
		/// <seealso cref="EndRead"/>
		public void Dispose()
		{
			// With a using block this runs when the block exits, including when an exception
			// leaves it early.
			EndRead();
		}

		/// <summary>
		/// Signals to the parent writer that the write of this container has ended.
		/// </summary>
		/// <exception cref="StreamingJsonTempException">Thrown if the container type is neither
		///  <see cref="JsonContainerType.Object"/> nor <see cref="JsonContainerType.Array"/>.</exception>
		public void EndRead()
		{
			// The stored kind decides which end call the parent receives. Any other
			// JsonContainerType value throws here, which under a using block means the exception
			// appears at the block's end rather than at construction.
			if (Type == JsonContainerType.Object)
				Parent.EndWriteObject();
			else if (Type == JsonContainerType.Array)
				Parent.EndWriteArray();
			else throw new StreamingJsonTempException();
		}
	}
}
