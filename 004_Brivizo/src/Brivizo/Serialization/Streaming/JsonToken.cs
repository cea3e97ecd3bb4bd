/*
 * An immutable pair of a token's text and its JsonTokenType.
 */
using System;
using System.Numerics;

using Brivizo;
using Brivizo.Mathematics;

namespace Brivizo.Serialization.Streaming
{
    public readonly struct JsonToken
    {
        public readonly string Value;
        public readonly JsonTokenType Type;
        
        public JsonToken(string value, JsonTokenType type)
        {
            Value = value;
            Type = type;
        }
        
        /// <summary>
        /// Gives the type followed by the value in parentheses, or the type alone when Value is
        /// null.
        /// </summary>
        public override string ToString()
        {
            if (Value != null)
                return String.Format("{0} ({1})", Type, Value);
            return String.Format("{0}", Type);
        }
    }
}
