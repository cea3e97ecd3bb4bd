using System.Collections;
using System.Collections.Generic;

namespace Brivizo
{
    /// <summary>
    /// Represents a JSON dictionary object.
    /// This is a special subclass of <see cref="JsonValue"/> that adds a dictionary and helpers for working with it.
    /// </summary>
    public class JObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JObject"/> class.
        /// </summary>
        public JObject()
            : base(new ReflectableDict<string, JsonValue>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JObject"/> class using a dictionary.
        /// </summary>
        /// <param name="dict">Dict.</param>
        public JObject(ReflectableDict<string, JsonValue> dict)
            : base(dict)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brivizo.JObject"/> class using a regular dictionary.
        /// </summary>
        /// <param name="dict">Dict.</param>
        public JObject(Dictionary<string, JsonValue> dict)
            : base(dict)
        {
        }

        #region Access

        /// <summary>
        /// Returns a <see cref="System.Collections.Generic.IEnumerator`1"/> over all of the entries in a dictionary object.
        /// </summary>
        /// <returns> A <see cref="System.Collections.Generic.IEnumerator`1"/> over all of a <see cref="JObject"/>'s values.</returns>
        public new IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            // Only a ReflectableDict counts as a dictionary here; if Value holds any other type
            // the cast yields null and the exception below is thrown.
            var dictionary = Value as ReflectableDict<string, JsonValue>;

            if (dictionary == null)
            {
                throw new JsonIndexException("Cannot enumerate JObject: Value was not a dictionary.");
            }

            // The explicit cast assumes the dictionary's enumerator also implements the generic
            // key/value enumerator interface; if it did not, this would throw
            // InvalidCastException.
            return (IEnumerator<KeyValuePair<string, JsonValue>>)dictionary.GetEnumerator();
        }

        #endregion
        
        #region IEnumerable

        /// <summary>
        /// The non-generic interface goes through the generic method, so a foreach by either
        /// interface gets the same dictionary check and exception.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
