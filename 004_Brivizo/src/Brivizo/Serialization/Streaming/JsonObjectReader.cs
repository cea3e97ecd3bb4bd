/*
 * Streams the members of a JSON object from an IJsonReader, yielding each JsonObjectValue as a
 * foreach sequence. Each MoveNext pulls one member through ReadObjectValue. When a value of type
 * ObjectClose arrives, the enumerator closes the object on the reader and ends. Unlike the array
 * reader, it has no null case and no limits on the member count.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Serialization.Streaming
{
    public readonly struct JsonObjectReader : IEnumerable<JsonObjectValue>
    {
        public readonly IJsonReader Parent;

        public JsonObjectReader(IJsonReader parent)
        {
            this.Parent = parent;
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this.Parent);
        }

        IEnumerator<JsonObjectValue> IEnumerable<JsonObjectValue>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<JsonObjectValue>)this).GetEnumerator();
        }

        public struct Enumerator : IEnumerator<JsonObjectValue>
        {
            const JsonValueType invalid = (JsonValueType)(-1);

            private IJsonReader reader;
            private JsonObjectValue current;

            /// <summary>
            /// The reader must be non-null, because MoveNext calls it without any check.
            /// </summary>
            internal Enumerator(IJsonReader reader)
            {
                this.reader = reader;
                // A value with type -1 is the sentinel that makes Current throw until the first
                // member is read.
                this.current = new JsonObjectValue(null, invalid);
            }

            public bool MoveNext()
            {
                this.current = this.reader.ReadObjectValue();
                // The close marker itself is never exposed as a member, because Current is reset
                // to the sentinel first.
                if (this.current.Type == JsonValueType.ObjectClose)
                {
                    this.current = new JsonObjectValue(null, invalid);
                    // A reader that implements IJsonContainerFinalizer closes the object through
                    // FinalizeObject(false). Any other reader uses EndReadObject.
                    if (this.reader is IJsonContainerFinalizer reader)
                    {
                        reader.FinalizeObject(false);
                    }
                    else
                    {
                        this.reader.EndReadObject();
                    }

                    return false;
                }

                return true;
            }

            public JsonObjectValue Current
            {
                get
                {
                    // This throws before the first MoveNext and after the object close.
                    if (this.current.Type == invalid)
                    {
                        throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumOpCantHappen"));
                    }

                    return this.current;
                }
            }

            public void Dispose()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (this.current.Type == invalid)
                    {
                        throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumOpCantHappen"));
                    }

                    return this.current;
                }
            }

            void System.Collections.IEnumerator.Reset() => throw new NotSupportedException();
        }
    }
}
