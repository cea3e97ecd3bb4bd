using Brivizo.Collections;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brivizo.Serialization.Streaming
{
    ///<summary>
	///Describes a writer of arbitrarily high performance ad-hoc data serialization formats including JSON-compatible
	///sources.
	///</summary>
	public interface IJsonWriter : IDisposable
    {
        /// <summary>
        /// Writes a key on its own, for use inside an object before a value written without a key.
        /// </summary>
        void WriteKey(string key);
        /// <summary>
        /// Takes a double so that any whole number a JSON number can hold fits; the value is
        /// written as an integer.
        /// </summary>
        void WriteInteger(double value, string key = null);
        void WriteNumber(double value, string key = null);
        /// <summary>
        /// A non-null key writes the key first, so the same call serves both object members and
        /// array elements.
        /// </summary>
        void WriteNull(string key = null); 
        void Write(bool value, string key = null); 
        /// <summary>
        /// When allowNull is false a null string is not accepted as a null token; minLength and
        /// maxLength bound the length, and -1 leaves the upper bound open.
        /// </summary>
        void Write(string value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1); 
        void Write(sbyte value, string key = null);
        void Write(byte value, string key = null); 
        void Write(short value, string key = null); 
        void Write(ushort value, string key = null); 
        void Write(int value, string key = null); 
        void Write(uint value, string key = null); 
        void Write(float value, string key = null); 
        void Write(double value, string key = null);
        /// <summary>
        /// Every BeginWriteObject needs a matching EndWriteObject, nested in the same order as the
        /// containers, or the output stays unbalanced.
        /// </summary>
        void BeginWriteObject(string key = null); 
        void EndWriteObject();
        /// <summary>
        /// Returns a container writer for the new object, as an alternative to pairing the begin
        /// and end calls by hand.
        /// </summary>
        JsonContainerWriter WriteObject(string key = null); 
        /// <summary>
        /// Every BeginWriteArray needs a matching EndWriteArray before writing resumes in the
        /// parent container.
        /// </summary>
        void BeginWriteArray(string key = null); 
        void EndWriteArray();
        /// <summary>
        /// Returns a container writer for the new array, as an alternative to pairing the begin and
        /// end calls by hand.
        /// </summary>
        JsonContainerWriter WriteArray(string key = null);

        //////////////////////////////////////////////////////////
        // Typed Arrays
        //////////////////////////////////////////////////////////

        /// <summary>
        /// Writes a specified region of the array to the output stream.
        /// </summary>
        void WriteBinary(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1); 

        /// <summary>
        /// Writes a specified region of the array to the output stream.
        /// </summary>
        void WriteBinary(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1); 

        /// <summary>
        /// Writes a specified region of the array to the output stream.
        /// </summary>
        void WriteBinary(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1); 

        /// <summary>
        /// Writes a specified region of the binary data array to the output stream.
        /// </summary>
        void Write(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the byte array to the output stream.
        /// </summary>
        void Write(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the signed byte array to the output stream.
        /// </summary>
        void Write(SByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the short signed array to the output stream.
        /// </summary>
        void Write(ShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the unsigned short array to the output stream.
        /// </summary>
        void Write(UShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the int array to the output stream.
        /// </summary>
        void Write(IntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the unsigned array to the output stream.
        /// </summary>
        void Write(UIntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the float/single array to the output stream.
        /// </summary>
        void Write(FloatArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the double array to the output stream.
        /// </summary>
        void Write(DoubleArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the unsigned byte array to the output stream.
        /// </summary>
        void Write(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the signed byte array to the output stream.
        /// </summary>
        void Write(sbyte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the short signed array to the output stream.
        /// </summary>
        void Write(short[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the unsigned short array to the output stream.
        /// </summary>
        void Write(ushort[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the int array to the output stream.
        /// </summary>
        void Write(int[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the unsigned array to the output stream.
        /// </summary>
        void Write(uint[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the float/single array to the output stream.
        /// </summary>
        void Write(float[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the double array to the output stream.
        /// </summary>
        void Write(double[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the boolean array to the output stream.
        /// </summary>
        void Write(bool[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a specified region of the string array to the output stream.
        /// </summary>
        void Write(string[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Begins writing an optimized typed array, which can only contain a fixed number of elements and lacks the implicit ability of object wrapping.
        /// </summary>
        /// <param name="value">Collection/array containing values. Must not be null to access the length value.</param>
        /// <param name="key">Key to write BEFORE the array, if an object wrapper header is present. Conversion to BinJson will cause a object value table to be created (1 header byte length + key string membes).</param>
        /// <param name="allowNull">Whether null values are allowed. A typed array can be nullable, optimized and contain nulls in the T:[] notation.</param>
        /// <param name="minLength">Minimum number of elements required for the value.</param>
        /// <param name="maxLength">Maximum number of elements required for the value. -1 to ignore.</param>
        
        void BeginWriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Begins writing an optimized typed array, which can only contain a fixed number
        /// of elements and lacks the implicit ability of object wrapping. 
        /// </summary>
        /// <param name="length">Number of elements in the array.</param>
        /// <param name="key">Key to write BEFORE the array, if an object wrapper header is present. Conversion to BinJson will cause a object value table to be created (1 header byte length + key string membes).</param>
        /// <param name="minLength">Minimum number of elements required for the Value.</param>
        /// <param name="maxLength">Maximum number of elements required for the Value. -1 to ignore.</param>
        
        void BeginWriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1);
        /// <summary>
        /// Closes a fixed array opened by BeginWriteFixedArray; isNull marks the array as written
        /// as null rather than as its elements.
        /// </summary>
        void EndWriteFixedArray(bool isNull = false);

        /// <summary>
        /// Write an optimized typed array, which can only contain a fixed number of elements and lacks the implicit ability of object wrapping.  
        /// </summary>
        ///<param name="value">Collection/array containing values. Must not be null to access the length value.</param>
        /// <param name="key">Key to write BEFORE the array, if an object wrapper header is present. Conversion to BinJson will cause a object value table to be created (1 header byte length/marker + UTF16, key length + key string membes).</param>
        /// <param name="allowNull">Whether null values are allowed. A typed array can be nullable, optimized and contain nulls in the T:[] notation.</param>
        /// <param name="minLength">Minimum number of elements required for the value.</param>
        /// <param name="maxLength">Maximum number of elements required for the value. -1 to ignore.</param>
        JsonFixedArrayWriter WriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Write an optimized typed array, which can only contain a fixed number of elements and lacks the implicit ability of object wrapping.  
        /// </summary>
        /// <param name="length">Number of elements in the array.</param>
        /// <param name="key">Key to write BEFORE the array, if an object wrapper header is present. Conversion to BinJson will cause a object value table to be created (1 header byte length/marker + UTF16, key length + key string membes).</param>
        /// <param name="minLength">Minimum number of elements required for the value.</param>
        /// <param name="maxLength">Maximum number of elements required for the value. -1 to ignore.</param>
        JsonFixedArrayWriter WriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1);

        /// <summary>
        /// Writes a JSON-compatible data structure using an IJsonStreamWriter instance.
        /// </summary>
        /// <param name="value">The data structure to write.</param>
        /// <param name="key">Key to write BEFORE the array, if an object wrapper header is present. Conversion to BinJson will cause a object value table to be created (1 header byte length/marker + UTF16, key length + key string membes).</param>
        /// <param name="allowNull">Whether nulls are allowed. Writing a null in this way outputs a null token.</param>
        void WriteStreamer<T>(T value, string key = null, bool allowNull = true) where T : IJsonStreamWriter;
    }
}
