/*
 * Converts between the eight integer types, float and double. One static overload exists for every
 * source and target pair, and each one only returns its argument, either unchanged or through a
 * single C# cast. No state is shared, so the methods can be called in any order and from any
 * thread. Narrowing and sign-changing casts follow the language rules: in the default unchecked
 * context, integers keep their low bits and reinterpret the sign, and floating values truncate
 * toward zero. If the project enables checked arithmetic, any out-of-range input throws
 * OverflowException instead.
 */
using System.Runtime.CompilerServices;

namespace Brivizo {
	/// <summary>
	/// Each target type has ten overloads, one per source type. So a call with any of these numeric
	/// types binds to an exact match and does no hidden widening before the shown cast.
	/// </summary>
	public static class Cast {
		/// <summary>
		/// The inlining hint asks the JIT to replace each call with the bare conversion. When the
		/// source and target types are the same, as here, the value is returned untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(byte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(sbyte value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(short value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(ushort value) { return (byte)value; }

		/// <summary>
		/// An int keeps only its low eight bits, so 300 (0x12C) becomes 0x2C, which is 44, and -1
		/// becomes 255.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(int value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(uint value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(long value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(ulong value) { return (byte)value; }

		/// <summary>
		/// The fraction is dropped toward zero, so 3.9f gives 3. NaN, infinities and values outside
		/// 0 to 255 give an unspecified byte when unchecked.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(float value) { return (byte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static byte ToByte(double value) { return (byte)value; }

		/// <summary>
		/// The bit pattern is reinterpreted as two's complement, so bytes from 128 to 255 turn
		/// negative: 200 becomes 200 - 256 = -56.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(byte value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(sbyte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(short value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(ushort value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(int value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(uint value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(long value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(ulong value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(float value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static sbyte ToSByte(double value) { return (sbyte)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(byte value) { return value; }

		/// <summary>
		/// A negative sbyte is sign-extended to sixteen bits before being read as unsigned, so -1
		/// becomes 65535 and -128 becomes 65408.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(sbyte value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(short value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(ushort value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(int value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(uint value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(long value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(ulong value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(float value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ushort ToUShort(double value) { return (ushort)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(byte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(sbyte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(short value) { return value; }

		/// <summary>
		/// Values above short.MaxValue wrap around: 40000 becomes 40000 - 65536 = -25536.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(ushort value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(int value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(uint value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(long value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(ulong value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(float value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static short ToShort(double value) { return (short)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(byte value) { return value; }

		/// <summary>
		/// The sign extends across all thirty-two bits, so -1 gives 4294967295 rather than 255.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(sbyte value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(short value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(ushort value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(int value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(uint value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(long value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(ulong value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(float value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static uint ToUInt(double value) { return (uint)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(byte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(sbyte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(short value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(ushort value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(int value) { return value; }

		/// <summary>
		/// A uint above int.MaxValue keeps its bits and reads as negative: 3000000000 becomes
		/// 3000000000 - 4294967296 = -1294967296.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(uint value) { return (int)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(long value) { return (int)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(ulong value) { return (int)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(float value) { return (int)value; }

		/// <summary>
		/// Truncation goes toward zero, not down, so -2.7 gives -2 and 2.7 gives 2. Out-of-range or
		/// NaN input gives an unspecified int when unchecked.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int ToInt(double value) { return (int)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(byte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(sbyte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(short value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(ushort value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(int value) { return value; }

		/// <summary>
		/// Every uint fits in a long, so this implicit widening never loses or changes a value,
		/// even when checked arithmetic is on.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(uint value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(long value) { return value; }

		/// <summary>
		/// A ulong above long.MaxValue wraps to a negative long: ulong.MaxValue becomes -1 and 2^63
		/// becomes long.MinValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(ulong value) { return (long)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(float value) { return (long)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static long ToLong(double value) { return (long)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(byte value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(sbyte value) { return (ulong)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(short value) { return (ulong)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(ushort value) { return value; }

		/// <summary>
		/// A negative int is sign-extended to sixty-four bits, so -1 gives 18446744073709551615,
		/// which is ulong.MaxValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(int value) { return (ulong)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(uint value) { return value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(long value) { return (ulong)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(ulong value) { return value; }

		/// <summary>
		/// Negative floats and values at or above 2^64 have no ulong result. Unchecked, they give
		/// an unspecified value; checked, they throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(float value) { return (ulong)value; }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ulong ToULong(double value) { return (ulong)value; }
	}
}
