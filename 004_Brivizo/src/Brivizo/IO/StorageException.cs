using System;

namespace Brivizo.IO
{
	/// <summary>
	/// Thrown when a storage value cannot be written, found or decoded.
	/// </summary>
	public class StorageException : Exception
	{
		public StorageException(string message) : base(message) { }
	}
}
