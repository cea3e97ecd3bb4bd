using Brivizo.Collections;
using System;
using System.Linq;

namespace Brivizo.Serialization.Streaming
{
    ///<summary>
	///Describes a reader of arbitrarily high performance ad-hoc data serialization formats including JSON-compatible
	///sources.
	///</summary>
	public interface IJsonReader : IDisposable
    {
        ///<summary>
        /// Reads the current value and object. Essentially will call
        /// Read() and gather any valid values creating a new object
        /// to gather values in.
        ///</summary>
        JsonObjectValue ReadObjectValue();

        ///<summary>
        /// Reads the current value and expects
        /// the next element in the stream to be a value.
        /// For the binary formats this simply returns the 
        /// current value for optimization. For the JSON formats
        /// this will expect the next value in the stream
        /// to be a value.
        /// This is different from ReadObjectValue() because array works like array in javascript, or keys  
        /// have no meaning. Basically disregard keys here.
        ///</summary>
        JsonValueType ReadArrayValue();

        ///<summary>
        /// Reads a floating point value containing numeric precision.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		double ReadNumber(bool coerce = false);

        ///<summary>
        /// Reads a true/false (bool) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		bool ReadBool(bool coerce = false);

        ///<summary>
        /// Reads an ASCII/UTF8 character string value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		string ReadString(bool coerce = false, int minLength = 0, int maxLength = -1);

        ///<summary>
        /// Reads an integer from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		long ReadInteger(bool coerce = false);

        ///<summary>
        /// Reads and ignores the null token from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		object ReadNull(bool coerce = false);

        ///<summary>
        /// Reads and ignores the null token from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		T ReadNull<T>(bool coerce = false);

        ///<summary>
        /// Reads an Int8 (signed 8-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		sbyte ReadInt8(bool coerce = false);

        ///<summary>
        /// Reads an U8 (unsigned 8-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		byte ReadUInt8(bool coerce = false);

        ///<summary>
        /// Reads an Int16 (signed 16-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		short ReadInt16(bool coerce = false);

        ///<summary>
        /// Reads a UInt16 (unsigned 16-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		ushort ReadUInt16(bool coerce = false);

        ///<summary>
        /// Reads an Int32 (signed 32-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		int ReadInt32(bool coerce = false);

        ///<summary>
        /// Reads an UInt32 (unsigned 32-bit integer) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		uint ReadUInt32(bool coerce = false);
       
        ///<summary>
        /// Reads a Float32 (single) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		float ReadSingle(bool coerce = false);

        ///<summary>
        /// Reads a Float64 (double) value from the reader.
        ///</summary>
        /// <param name="coerce">Whether or not the value should be coerced into string if it is not a string value.</param>
		double ReadDouble(bool coerce = false);

        /// <summary>
        /// Begin and end calls must pair up and nest the way the containers nest in the stream; an
        /// unmatched end leaves the reader on the wrong container.
        /// </summary>
        void BeginReadObject();
        void EndReadObject();
        /// <summary>
        /// Returns a reader scoped to the object that starts at the current position, as an
        /// alternative to pairing BeginReadObject and EndReadObject by hand.
        /// </summary>
        JsonObjectReader ReadObject();
        /// <summary>
        /// Must be called while the reader sits on an array; every BeginReadArray needs a matching
        /// EndReadArray before the parent container resumes.
        /// </summary>
        void BeginReadArray();
        void EndReadArray();
        /// <summary>
        /// minLength and maxLength bound the element count, and a maxLength of -1 leaves the upper
        /// bound open, matching the typed array readers below.
        /// </summary>
        JsonArrayReader ReadArray(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Indicates if the current value is an object.
        /// </summary>
        bool IsObject();

        /// <summary>
        /// Indicates if the current value is an array.
        /// </summary>
        bool IsArray();

        /// <summary>
        /// Indicates if the current value is a string.
        /// </summary>
        bool IsString();

        /// <summary>
        /// Indicates if the current value is a number (double type).
        /// </summary>
        bool IsNumber();

        /// <summary>
        /// Indicates if the current value is a boolean (bool type).
        /// </summary>
        bool IsBool();

        /// <summary>
        /// Indicates if the current value is null. Does not
        /// indicate if the value has not been requested.
        /// </summary>
        bool IsNull();

        /// <summary>
        /// Indicates if the current value is an integer type.
        /// Actual type specified via Binary formatting.
        /// </summary>
        bool IsInteger();

        /// <summary>
        /// Skips the current value whole, including any nested containers, so a caller can ignore
        /// unknown keys and still stay aligned with the stream.
        /// </summary>
        void SkipValue();

        /// <summary>
        /// Gets the value type that the reader currently sits on.
        /// </summary>
        JsonValueType CurrentType { get; }

        //////////////////////////////////////////////////////////
        // Typed Arrays
        //////////////////////////////////////////////////////////

        ///<summary>
        /// Reads the binary data stream from the stream provided the maximum and
        /// minimum sizes are met.
        ///</summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		BinaryData ReadBinary(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads an unsized unisgned 8-bit integer array (byte[]) and does not require length.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
        ByteArray ReadUInt8Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a signed 8-bit integer array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		SByteArray ReadInt8Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a signed 16-bit integer array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		ShortArray ReadInt16Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a unsigned 16-bit integer array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		UShortArray ReadUInt16Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a signed 32-bit integer array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		IntArray ReadInt32Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a unsigned 32-bit integer array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		UIntArray ReadUInt32Array(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a 32-bit float array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		FloatArray ReadSingleArray(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a 64-bit float array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		DoubleArray ReadDoubleArray(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a bool array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		bool[] ReadBoolArray(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a string array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		string[] ReadStringArray(int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Reads a array from the stream provided the maximum and
        /// minimum sizes are met.
        /// </summary>
        /// <param name="minLength">Minimum number of elements to contain in the array.</param>
        /// <param name="maxLength">Maximum number of elements to contain in the array. -1 to ignore</param>
		JsonArrayReader ReadFixedArray(int minLength = 0, int maxLength = -1);
    }
}
