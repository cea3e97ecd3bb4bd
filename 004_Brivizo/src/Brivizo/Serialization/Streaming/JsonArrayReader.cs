/*
 * Streams the elements of a JSON array from an IJsonReader, yielding each element's JsonValueType
 * as a foreach sequence. Each MoveNext pulls the next value from the reader. When the reader
 * reports ArrayClose, the enumerator enforces the minimum count, closes the array on the reader
 * and then runs the optional OnEnd callback. The outer struct only holds settings; all per-pass
 * state (count, current) lives in the Enumerator, so each GetEnumerator call starts counting from
 * zero against the same shared reader.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Brivizo.Serialization.Streaming
{
    public readonly struct JsonArrayReader : IEnumerable<JsonValueType>
    {
        public delegate void OnEndDelegate(IJsonReader reader);

        /// <summary>
        /// Set only by the length-taking constructor; Length throws unless it is true.
        /// </summary>
        private readonly bool isFixedArray;
        public readonly IJsonReader Reader;

        public readonly int MinLength;

        public readonly int MaxLength;

        /// <summary>
        /// Non-fixed readers store 0 here, so IsNull can only be true when a negative length is
        /// passed to the fixed-length constructor.
        /// </summary>
        private readonly int length;
        public readonly OnEndDelegate OnEnd;

        public int Length
        {
            get
            {
                if (!this.isFixedArray)
                {
                    throw new InvalidOperationException("JsonArrayReader is not a fixed-length array reader so length is unknown");
                }
                return this.length;
            }
        }

        public bool IsNull => this.length < 0;

        public JsonArrayReader(
            IJsonReader reader,
            int minLength = 0,
            int maxLength = -1)
        {
            this.isFixedArray = false;
            this.Reader = reader;
            this.MinLength = minLength;
            this.MaxLength = maxLength;
            this.length = 0;
            this.OnEnd = null;
        }

        /// <summary>
        /// A negative length marks the array as null, and the enumerator then yields nothing.
        /// </summary>
        public JsonArrayReader(
            IJsonReader reader,
            int length,
            OnEndDelegate onEnd,
            int minLength = 0,
            int maxLength = -1)
        {
            this.isFixedArray = true;
            this.Reader = reader;
            this.length = length;
            this.OnEnd = onEnd;
            this.MinLength = minLength;
            this.MaxLength = maxLength;
        }

        /// <summary>
        /// A null array passes a null reader, so MoveNext returns false at once, without closing
        /// the array on the reader and without calling OnEnd.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(
                this.IsNull ? null : this.Reader,
                this.OnEnd,
                MinLength,
                MaxLength);
        }

        /// <summary>
        /// The interface path boxes the struct enumerator. foreach over the struct type uses the
        /// public method above instead.
        /// </summary>
        IEnumerator<JsonValueType> IEnumerable<JsonValueType>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<JsonValueType>)this).GetEnumerator();
        }

        public struct Enumerator : IEnumerator<JsonValueType>
        {
            /// <summary>
            /// -1 is a sentinel that marks Current as unavailable, both before the first MoveNext
            /// and after the array close.
            /// </summary>
            const JsonValueType invalid = (JsonValueType)(-1);

            private IJsonReader reader;
            private OnEndDelegate onEnd;
            private JsonValueType current;
            private int minLength;
            private int maxLength;
            private int count;

            internal Enumerator(IJsonReader reader, OnEndDelegate onEnd, int minLength, int maxLength)
            {
                this.reader = reader;
                this.onEnd = onEnd;
                this.minLength = minLength;
                this.maxLength = maxLength;
                this.current = invalid;
                this.count = 0;
            }

            public bool MoveNext()
            {
                if (this.reader == null)
                {
                    return false;
                }

                this.current = this.reader.ReadArrayValue();
                if (current == JsonValueType.ArrayClose)
                {
                    this.current = invalid;
                    // The count only holds elements that came before the close. For example, with
                    // minLength 1, an empty array closes with count 0 and throws.
                    if (this.count < this.minLength)
                    {
                        throw new StreamingJsonTempException();
                    }

                    // A reader that implements IJsonContainerFinalizer closes the array through
                    // FinalizeArray(false). Any other reader uses EndReadArray.
                    if (this.reader is IJsonContainerFinalizer reader)
                    {
                        reader.FinalizeArray(false);
                    }
                    else
                    {
                        this.reader.EndReadArray();
                    }

                    // Runs only after the reader has closed the array, so the callback sees the
                    // reader positioned past it.
                    this.onEnd?.Invoke(this.reader);

                    return false;
                }

                // This check runs before the increment. For example, with maxLength 2, the third
                // element arrives with count 2 and throws, while -1 turns the limit off.
                if (this.maxLength >= 0 && this.count >= this.maxLength)
                {
                    throw new StreamingJsonTempException();
                }

                this.count++;
                return true;
            }

            public JsonValueType Current
            {
                get
                {
                    // Access is refused before the first MoveNext and after the close was read.
                    if (this.current == invalid)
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
                    if (this.current == invalid)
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
