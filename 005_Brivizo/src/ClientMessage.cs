/*
 * Holds another client's message, tagging its payload binary or text by which constructor built
 * it.
 */
using System;
using System.Linq;

namespace Brivizo
{
    /// <summary>
    /// Message from another client.
    /// </summary>
    public class ClientMessage
    {
        public ClientMessage(BinaryData data)
        {
            this.Data = data;
            this.Type = MessageType.Binary;
        }

        public ClientMessage(string data)
        {
            this.Data = data;
            this.Type = MessageType.Text;
        }

        public readonly MessageType Type;
        /// <summary>
        /// Cast according to Type: BinaryData for Binary, string for Text.
        /// </summary>
        public readonly object Data;
    }
}
