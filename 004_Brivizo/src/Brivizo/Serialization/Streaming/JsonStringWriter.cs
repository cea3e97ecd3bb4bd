/*
 * Builds JSON text in memory, one call at a time, in a StringBuilder that Contents returns. Each
 * value method first writes the separator its position needs: a quoted key through WriteKey when a
 * key is given, or a comma through WriteComma when the innermost open container is an array. Begin
 * and End calls must be paired, because they push and pop entries in two parallel stacks. These
 * record whether the next member is the first one and whether the container is an array. A
 * positive indent turns on pretty printing, and typed arrays are written as a tagged triple of
 * tag, length and elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Brivizo;
using Brivizo.Collections;
using Brivizo.Mathematics;
using Brivizo.Text;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Each instance owns its builder, stacks and indent counters, and nothing in it is locked.
    /// </summary>
    public class JsonStringWriter : IJsonWriter, IDisposable
    {
        /// <summary>
        /// Cache of space strings keyed by width. Because the field is thread-static, each thread
        /// has its own dictionary, which starts null on every thread and is therefore created
        /// lazily in IndentString rather than by an initializer.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<int, string> indentStrings;
        
        /// <summary>
        /// Returns a string of indent spaces, building it once per width per thread. When the cache
        /// is missing, it creates the cache and calls itself once more, and that call takes the
        /// lookup path. For example, IndentString(4) first builds and stores four spaces, and later
        /// calls for 4 return the stored string. A width of 0 gives an empty string.
        /// </summary>
        private static string IndentString(int indent)
        {
            if (indentStrings != null)
            {
                string s;
                if (!indentStrings.TryGetValue(indent, out s))
                {
                    s = new String(' ', indent);
                    indentStrings[indent] = s;
                }
        
                return s;
            }
        
            indentStrings = new Dictionary<int, string>();
            return IndentString(indent);
        }

        /// <summary>
        /// Output text. Dispose sets it to null, after which any write or read of Contents would
        /// fail on it.
        /// </summary>
        private StringBuilder json;
        /// <summary>
        /// One entry per open container, true until that container gets its first member; the last
        /// entry is the innermost container. A List is used so the top entry can be overwritten in
        /// place.
        /// </summary>
        private List<bool> firstValueStack;
        /// <summary>
        /// Spaces added per nesting level. Any value above zero turns on pretty printing, and zero
        /// or less gives compact output.
        /// </summary>
        private int indentSize;
        /// <summary>
        /// Current number of leading spaces. Every Begin raises it by indentSize, and End lowers it
        /// when pretty printing.
        /// </summary>
        private int indent;
        /// <summary>
        /// Runs parallel to firstValueStack: true for an open array, false for an open object.
        /// Keyless values write a comma only when the top entry is true.
        /// </summary>
        private Stack<bool> isArrayStack;

        /// <summary>
        /// The parameter becomes indentSize, the per-level width; the running indent starts at
        /// zero.
        /// </summary>
        public JsonStringWriter(int indent = 0)
        {
            json = new StringBuilder();
            firstValueStack = new List<bool>();
            isArrayStack = new Stack<bool>();
            indentSize = indent;
        }

        /// <summary>
        /// Writes the separator before an object member, then the quoted key and a colon. For the
        /// first member of a container it only clears the flag; later members get a comma first.
        /// Pretty mode also breaks the line, indents and puts a space after the colon. At depth one
        /// with width 2, a second key b comes out as a comma, a line break, two spaces, then "b":
        /// and a space. A null key throws before anything is written.
        /// </summary>
        public void WriteKey(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            
            if (prettyPrint)
            {
                if (isFirstValue)
                    firstValueStack[firstValueStack.Count - 1] = false;
                else
                    json.AppendLine(",");
                
                json.Append(IndentString(indent));
                json.Append("\"");
                json.Append(key);
                json.Append("\": ");
            }
            else
            {
                if (isFirstValue)
                    firstValueStack[firstValueStack.Count - 1] = false;
                else
                    json.Append(",");
                json.Append("\"");
                json.Append(key);
                json.Append("\":");
            }
        }

        /// <summary>
        /// Writes the separator for a keyless value inside an array. Compact mode writes a comma
        /// before every element but the first. In pretty mode, the first element gets only the
        /// indent, because the opening bracket already ended its line; later elements get a comma
        /// and a line break before the indent.
        /// </summary>
        void WriteComma()
        {
            if (prettyPrint)
            {
                if (isFirstValue)
                    firstValueStack[firstValueStack.Count - 1] = false;
                else
                    json.AppendLine(",");
                json.Append(IndentString(indent));
            }
            else
            {
                if (isFirstValue)
                {
                    firstValueStack[firstValueStack.Count - 1] = false;
                }
                else
                {
                    json.Append(",");
                }
            }
        }

        /// <summary>
        /// Writes a value that serializes itself. When IsRefNull reports true, it writes null, or
        /// throws StreamingJsonTempException if allowNull is false. Otherwise only a given key is
        /// written here. No comma is written for a keyless element, so any separator comes from
        /// what WriteJson writes through this writer.
        /// </summary>
        public void WriteStreamer<T>(T value, string key = null, bool allowNull = true) where T : IJsonStreamWriter
        {
            if (value.IsRefNull())
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (key != null)
                {
                    WriteKey(key);
                }
                value.WriteJson(this);
            }
        }

        /// <summary>
        /// This is the shape the scalar writers below share. With a key, WriteKey supplies the
        /// separator; without a key, WriteComma runs only inside an array. At top level, or keyless
        /// inside an object, nothing is written before the literal.
        /// </summary>
        public void Write(bool value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            if (value)
                json.Append("true");
            else
                json.Append("false");
        }

        /// <summary>
        /// A null value writes null or, with allowNull false, throws StreamingJsonTempException. A
        /// non-null string is checked against minLength, and against maxLength when that is not
        /// negative, before any output, so a rejected value leaves the text unchanged. The default
        /// of -1 means no upper limit.
        /// </summary>
        public void Write(string value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                if (key != null)
                {
                    WriteKey(key);
                }
                else
                {
                    if (isArray)
                    {
                        WriteComma();
                    }
                }
                json.Append("\"");
                // The content is escaped with the Json escape style; the surrounding quotes are
                // added here and are not escaped.
                json.Append(value.Escape(StringEscapeStyle.Json));
                json.Append("\"");
            }
        }

        /// <summary>
        /// InvariantCulture keeps the text independent of the thread's culture, so negative values
        /// always use the invariant minus sign.
        /// </summary>
        public void Write(sbyte value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Also reached for each element of byte[] in the uint8 array writer.
        /// </summary>
        public void Write(byte value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(short value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }
        public void Write(ushort value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The length entry of every fixed array goes through this overload, so Write(length) in
        /// the array writers lands here.
        /// </summary>
        public void Write(int value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }
        public void Write(uint value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// InvariantCulture makes the decimal separator a dot in every culture, so 1.5 never comes
        /// out as 1,5.
        /// </summary>
        public void Write(float value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Called by WriteNumber and for each element of double[]; formatting uses the default
        /// format with the invariant culture.
        /// </summary>
        public void Write(double value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(value.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Formats the result of Calc.Truncate with the invariant culture, after the same separator
        /// logic as the other scalars.
        /// </summary>
        public void WriteInteger(double value, string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append(Calc.Truncate(value).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Each null path of the nullable writers ends here, so a null keyed member still keeps its
        /// key, as in "name":null.
        /// </summary>
        public void WriteNull(string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            json.Append("null");
        }

        /// <summary>
        /// Routes to Write(double), so both methods produce identical text for the same value.
        /// </summary>
        public void WriteNumber(double value, string key = null)
        {
            Write(value, key);
        }

        /// <summary>
        /// Opens an object after the usual separator, then pushes true onto firstValueStack and
        /// false onto isArrayStack. Members inside the object therefore need keys to get commas. In
        /// pretty mode the brace ends its line and indent grows by one level. EndWriteObject must
        /// close it.
        /// </summary>
        public void BeginWriteObject(string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            if (prettyPrint)
            {    
                json.AppendLine("{");
            }
            else
            {
                json.Append("{");
            }
            indent += indentSize;
            Push(firstValueStack, true);
            isArrayStack.Push(false);
        }
        /// <summary>
        /// Pops both stacks and writes the closing brace. In pretty mode it first breaks the line,
        /// lowers indent by one level and writes that indent. Any exception in the block is
        /// swallowed, so a call with no open container, where Stack.Pop throws, returns without
        /// writing a brace. With width 2, BeginWriteObject, Write(1, "a") and EndWriteObject give
        /// three lines: {, then two spaces and "a": 1, then }.
        /// </summary>
        public void EndWriteObject()
        {
            try
            {
                Pop(firstValueStack);
                isArrayStack.Pop();
                if (prettyPrint)
                {
                    json.AppendLine();
                    indent -= indentSize;
                    json.Append(IndentString(indent));
                    json.Append("}");
                }
                else
                {
                    json.Append("}");
                }
            }
            catch {}
        }

        /// <summary>
        /// Opens an object and returns a JsonContainerWriter bound to this writer with
        /// JsonContainerType.Object; the object is still open when this returns.
        /// </summary>
        public JsonContainerWriter WriteObject(string key = null)
        {
            BeginWriteObject(key);
            var writer = new JsonContainerWriter(this, JsonContainerType.Object);
            return writer;
        }

        /// <summary>
        /// Same steps as BeginWriteObject, but it pushes true onto isArrayStack, so keyless values
        /// inside get commas from WriteComma.
        /// </summary>
        public void BeginWriteArray(string key = null)
        {
            if (key != null)
            {
                WriteKey(key);
            }
            else
            {
                if (isArray)
                {
                    WriteComma();
                }
            }
            if (prettyPrint)
            {    
                json.AppendLine("[");
            }
            else
            {
                json.Append("[");
            }
            indent += indentSize;
            Push(firstValueStack, true);
            isArrayStack.Push(true);
        }
        /// <summary>
        /// Mirrors EndWriteObject with a closing bracket, and swallows exceptions the same way when
        /// no container is open.
        /// </summary>
        public void EndWriteArray()
        {
            try
            {
                Pop(firstValueStack);
                isArrayStack.Pop();
                if (prettyPrint)
                {
                    json.AppendLine();
                    indent -= indentSize;
                    json.Append(IndentString(indent));
                    json.Append("]");
                }
                else
                {
                    json.Append("]");
                }
            }
            catch {}
        }

        /// <summary>
        /// Opens an array and returns a JsonContainerWriter bound to this writer with
        /// JsonContainerType.Array, leaving the array open.
        /// </summary>
        public JsonContainerWriter WriteArray(string key = null)
        {
            BeginWriteArray(key);
            var writer = new JsonContainerWriter(this, JsonContainerType.Array);
            return writer;
        }
    
        /// <summary>
        /// A null collection writes null, or throws when allowNull is false, and opens nothing, so
        /// the caller must then pass isNull true to EndWriteFixedArray. Otherwise the collection's
        /// Count is the length checked against the limits.
        /// </summary>
        public void BeginWriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                BeginWriteFixedArray(value.Count, key, minLength, maxLength);
            }
        }
    
        /// <summary>
        /// Checks length against the limits, then writes an outer array holding the tag "fixedArray
        /// any" and the length. It then opens an inner array for the elements and leaves both
        /// arrays open. For length 2 at top level in compact mode, the text so far is ["fixedArray
        /// any",2,[ and the elements follow.
        /// </summary>
        public void BeginWriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1)
        {
            if (length < minLength)
                throw new StreamingJsonTempException();
            if (maxLength >= 0 && length > maxLength)
                throw new StreamingJsonTempException();
        
            BeginWriteArray(key);
            Write("fixedArray any");
            Write(length);
            BeginWriteArray();
        }
    
        /// <summary>
        /// Closes the inner element array first, then the outer tagged array. With isNull true
        /// nothing was opened, so nothing is closed.
        /// </summary>
        public void EndWriteFixedArray(bool isNull = false)
        {
            if (isNull)
                return;
            EndWriteArray();
            EndWriteArray();
        }
    
        /// <summary>
        /// Returns a JsonFixedArrayWriter built with true when null was written, and with false,
        /// through the int overload, when the arrays were opened.
        /// </summary>
        public JsonFixedArrayWriter WriteFixedArray(ICollection value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
                return new JsonFixedArrayWriter(this, true);
            }
            return WriteFixedArray(value.Count, key, minLength, maxLength);
        }
        /// <summary>
        /// The limits are checked inside BeginWriteFixedArray before anything is written, so a
        /// rejected length adds no text.
        /// </summary>
        public JsonFixedArrayWriter WriteFixedArray(int length, string key = null, int minLength = 0, int maxLength = -1)
        {
            BeginWriteFixedArray(length, key, minLength, maxLength);
            return new JsonFixedArrayWriter(this, false);
        }
        
        /// <summary>
        /// Writes binary data as a three-item array: the tag "fixedArray binary", the length, and
        /// the string from Base64.Encode. There is no inner array, so one EndWriteArray closes it.
        /// Null values and length limits are handled as in the other nullable writers.
        /// </summary>
        public void WriteBinary(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray binary");
                Write(value.Length);
                Write(Base64.Encode(value));
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// A null ByteArray is handled here, before the cast to BinaryData, and the same allowNull
        /// and limits are passed on.
        /// </summary>
        public void WriteBinary(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                WriteBinary((BinaryData)value, key, allowNull, minLength, maxLength);
            }
        }
        
        /// <summary>
        /// Wraps the array in a new BinaryData and delegates to it, after handling null here.
        /// </summary>
        public void WriteBinary(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                WriteBinary(new BinaryData(value), key, allowNull, minLength, maxLength);
            }
        }
        
        /// <summary>
        /// Unlike WriteBinary, this writes each item as its own number in an inner array under the
        /// tag "fixedArray uint8". Items are read through the indexer and go to the Write overload
        /// that matches their type.
        /// </summary>
        public void Write(BinaryData value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint8");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Uses the same uint8 layout as the BinaryData overload, with length and items taken from
        /// the ByteArray.
        /// </summary>
        public void Write(ByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint8");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged int8; each item is read through the SByteArray indexer and written by the
        /// overload for its type.
        /// </summary>
        public void Write(SByteArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int8");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Tagged int16; the limits apply to the item count, not to the item values.
        /// </summary>
        public void Write(ShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int16");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged uint16, with the same three-part layout of tag, length and inner element array.
        /// </summary>
        public void Write(UShortArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint16");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged int32; the length entry and each element both go through the numeric Write
        /// overloads.
        /// </summary>
        public void Write(IntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int32");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged uint32, laid out the same way as the other typed arrays.
        /// </summary>
        public void Write(UIntArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint32");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Tagged single; elements are formatted with the invariant culture like every number this
        /// writer emits.
        /// </summary>
        public void Write(FloatArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray single");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged double, with the same layout and limit checks as the float form.
        /// </summary>
        public void Write(DoubleArray value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray double");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// For example, new byte[] { 1, 2 } in compact mode gives ["fixedArray uint8",2,[1,2]],
        /// with each byte written by Write(byte). An empty array gives ["fixedArray uint8",0,[]].
        /// </summary>
        public void Write(byte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint8");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Tagged int8; elements go through Write(sbyte), so negative values keep the invariant
        /// minus sign.
        /// </summary>
        public void Write(sbyte[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int8");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Tagged int16; the minLength and maxLength checks run before the outer bracket is
        /// written.
        /// </summary>
        public void Write(short[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int16");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged uint16; elements are written one by one through Write(ushort).
        /// </summary>
        public void Write(ushort[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint16");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// With width 2, new int[] { 7 } prints [ alone on a line. Then "fixedArray int32", and 1,
        /// each follow on their own lines indented two spaces. The inner [ comes at two spaces, 7
        /// at four, its ] at two, and the final ] at none.
        /// </summary>
        public void Write(int[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray int32");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged uint32; elements are written one by one through Write(uint).
        /// </summary>
        public void Write(uint[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray uint32");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Tagged single; each element goes through Write(float).
        /// </summary>
        public void Write(float[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray single");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged double; each element goes through Write(double).
        /// </summary>
        public void Write(double[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray double");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Tagged bool; elements become true or false literals through Write(bool).
        /// </summary>
        public void Write(bool[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray bool");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i]);
                EndWriteArray();
                EndWriteArray();
            }
        }
        
        /// <summary>
        /// Elements are written with allowNull true, so a null entry becomes null inside the array
        /// instead of throwing. Here minLength and maxLength limit the array's length, and each
        /// string element is written with the defaults, so no length limit applies to it.
        /// </summary>
        public void Write(string[] value, string key = null, bool allowNull = true, int minLength = 0, int maxLength = -1)
        {
            if (value == null)
            {
                if (!allowNull)
                    throw new StreamingJsonTempException();
                WriteNull(key);
            }
            else
            {
                if (value.Length < minLength)
                    throw new StreamingJsonTempException();
                if (maxLength >= 0 && value.Length > maxLength)
                    throw new StreamingJsonTempException();
            
                BeginWriteArray(key);
                Write("fixedArray string");
                Write(value.Length);
                BeginWriteArray();
                for (int i = 0; i < value.Length; i++)
                    Write(value[i], allowNull:true);
                EndWriteArray();
                EndWriteArray();
            }
        }

        /// <summary>
        /// Appends this writer's whole current text to another writer as one value. The separator
        /// comes from the target's state: a key there, or a comma when the target's innermost
        /// container is an array. This writer's text and stacks are left unchanged.
        /// </summary>
        public void WriteTo(JsonStringWriter writer, string key = null)
        {
            if (key != null)
            {
                writer.WriteKey(key);
            }
            else
            {
                if (writer.isArray)
                {
                    writer.WriteComma();
                }
            }
            writer.json.Append(json.ToString());
        }

        /// <summary>
        /// Removing from an empty list does nothing, so an unbalanced End call does not fail at
        /// this step.
        /// </summary>
        private static void Pop(List<bool> stack)
        {
            if (stack.Count > 0)
                stack.RemoveAt(stack.Count - 1);
        }
        private static void Push(List<bool> stack, bool value)
        {
            stack.Add(value);
        }

        /// <summary>
        /// True when no container is open, so a keyless write at top level looks for no comma.
        /// </summary>
        bool isFirstValue
        {
            get
            {
                if (firstValueStack.Count <= 0)
                    return true;
                return firstValueStack[firstValueStack.Count - 1];
            }
        }
        
        /// <summary>
        /// False at top level, so keyless values outside any container get no separator.
        /// </summary>
        bool isArray
        {
            get
            {
                if (isArrayStack.Count <= 0)
                    return false;
                return isArrayStack.Peek();
            }
        }
        
        /// <summary>
        /// Pretty printing depends only on indentSize; the constructor's default of 0 gives compact
        /// text.
        /// </summary>
        bool prettyPrint
        {
            get { return indentSize > 0; }
        }
        
        /// <summary>
        /// Returns the text built so far. Reading it does not close open containers or reset the
        /// builder.
        /// </summary>
        public string Contents
        {
            get { return json.ToString(); }
        }
        
        /// <summary>
        /// Drops the builder but keeps the stacks; any later write or read of Contents would hit
        /// the null field.
        /// </summary>
        public void Dispose()
        {
            json = null;
        }
    }
}
