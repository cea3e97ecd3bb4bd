/*
 * An Exception subclass with no members of its own; its three constructors pass an optional
 * message and inner exception to Exception.
 */
using System;

namespace Blobator.Tileset {
    public class TilesetJsonException : Exception {
        public TilesetJsonException() { }

        public TilesetJsonException(string message)
            : base(message) { }

        public TilesetJsonException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
