using System;

namespace Brivizo.Serialization.Streaming
{
    /// <summary>
    /// Value-type entry; equality and hashing use both Key and Type, so two entries with the same
    /// key but different kinds stay distinct as dictionary keys.
    /// </summary>
    public readonly struct JsonObjectValue : IEquatable<JsonObjectValue>
    {
        /// <summary>
        /// The key for the dict value.
        /// </summary>
        public readonly string Key;

        /// <summary>
        /// The type of the dict value.
        /// </summary>
        public readonly JsonValueType Type;

        /// <summary>
        /// Constructor for a dict value
        /// </summary>
        /// <param name="key">The key for this dict vlaue</param>
        /// <param name="type">The json value type for this dict value</param>
        public JsonObjectValue(string key, JsonValueType type)
        {
            this.Key = key;
            this.Type = type;
        }

        /// <summary>
        /// Create a string representation of this instance of <see cref="JsonObjectValue"/>
        /// </summary>
        /// <returns>The string representation of this instande of <see cref="JsonObjectValue"/></returns>
        public override string ToString()
        {
            return $"{Key}:{Type}";
        }

        /// <summary>
        /// Checks if an object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object tocheck equality with together.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The as-cast to the nullable struct yields null for any object that is not a boxed
            // JsonObjectValue, so foreign types compare unequal without throwing.
            JsonObjectValue? jov = obj as JsonObjectValue?;

            if(jov == null)
            {
                return false;
            }

            return jov.Value.Key == this.Key && jov.Value.Type == this.Type;
        }

        public bool Equals(JsonObjectValue b)
        {
            // String == compares by ordinal content, so equal keys from separate parses match.
            return this.Key == b.Key && this.Type == b.Type;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes keeps equal entries hashing alike; a default instance has a null
            // Key, which this line does not guard.
            return Key.GetHashCode() ^ Type.GetHashCode();
        }

        public static bool operator ==(JsonObjectValue lhs, JsonObjectValue rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(JsonObjectValue lhs, JsonObjectValue rhs)
        {
            return !(lhs.Equals(rhs));
        }
    }
}
