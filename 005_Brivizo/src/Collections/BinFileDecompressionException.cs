using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An archive entry can't be decompressed (again).
	/// </summary>
	public class BinFileDecompressionException : Exception
	{
		public BinFileDecompressionException(string message) : base(message)
		{
		}
	}
}
