using System.Collections.Generic;
using Brivizo.Collections;

namespace Brivizo
{
    /// <summary>
    /// Represents a JSON array of values.
    /// This is a special subclass of <see cref="JsonValue"/> that adds a list of values and helpers for working with it.
    /// </summary>
    public class JArray : JsonValue, IEnumerable<JsonValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JArray"/> class.
        /// </summary>
        public JArray()
            : base(new FlexibleList<JsonValue>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JArray"/> class using a list.
        /// </summary>
        /// <param name="values">Values.</param>
        public JArray(FlexibleList<JsonValue> values)
            : base(values)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JArray"/> class.
        /// </summary>
        /// <param name="array">Typed array.</param>
        public JArray(TypedArray array)
            : base(array)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JArray"/> class.
        /// </summary>
        /// <param name="binary">Binary data.</param>
        public JArray(BinaryData binary)
            : base(binary)
        {
        }

        /// <summary>
        /// Returns a <see cref="System.Collections.Generic.IEnumerator`1"/> over all of the values in an array value.
        /// Only works for array values.
        /// </summary>
        /// <returns> A <see cref="System.Collections.Generic.IEnumerator`1"/> over all of a <see cref="JArray"/>'s values.</returns>
        public IEnumerator<JsonValue> GetEnumerator()
        {
            // A JArray can be built from several sources, so the base value is checked to really
            // be an array before enumerating rather than assumed.
            if (!IsArray)
            {
                // This throws as soon as GetEnumerator is called, so a foreach over a non-array
                // value fails before its first iteration.
                throw new JsonIndexException("Cannot enumerate JArray: Value was not an array.");
            }

            // The enumerator comes from the base class's Values, so changing the array while it is
            // being walked follows that collection's own rules.
            return Values.GetEnumerator();
        }

        #region IEnumerable

        /// <summary>
        /// The non-generic interface forwards to the checked generic method, so both paths raise
        /// the same exception for non-array values.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
