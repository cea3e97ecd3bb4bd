using System;
using System.Runtime.InteropServices;

namespace Brivizo
{
	/// <summary>
	/// A numeric identity handed out by <see cref="IDGenerator"/>. It is blittable, so it can be
	/// passed through native user data and read back; the default value is 0, which no generator
	/// hands out.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IncrementalID : IEquatable<IncrementalID>
	{
		private readonly int value;

		public IncrementalID(int value)
		{
			this.value = value;
		}

		public static implicit operator IncrementalID(int value)
		{
			return new IncrementalID(value);
		}

		public static bool operator ==(IncrementalID left, IncrementalID right) { return left.value == right.value; }
		public static bool operator !=(IncrementalID left, IncrementalID right) { return left.value != right.value; }

		public bool Equals(IncrementalID other)
		{
			return value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is IncrementalID && Equals((IncrementalID)obj);
		}

		public override int GetHashCode()
		{
			return value;
		}

		/// <summary>
		/// The bare decimal number.
		/// </summary>
		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
