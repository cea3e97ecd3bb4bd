using System;using System.Collections.Generic;using System.Linq;using System.Text;

using System.Runtime.CompilerServices;
using DonkeyScript;

namespace Brivizo
{
	/// <summary>
	/// Class containing common constants and methods.
	/// </summary>
	[DonkeyType]
	[DefaultMemberReflectability(MemberReflectability.Allow)]
	public static partial class Calc
	{
		/// <summary>
		/// A fractional representation of PI.
		/// </summary>
		public const float PI = (float)System.Math.PI;

		/// <summary>
		/// A fractional representation of twice PI.
		/// </summary>
		public const float Tau = (float)(System.Math.PI * 2.0);

		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		public static double Clamp(double value, double min = 0.0, double max = 1.0)
		{
			// When min exceeds max, values below min return min, so the min bound wins. NaN fails
			// both comparisons and comes back unchanged.
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
			return value;
		}
		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		[Reflectable(false)]
		public static void Clamp(ref double value, double min = 0.0, double max = 1.0)
		{
			// Same rules as the returning overload, applied to the caller's variable in place.
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
		}

		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		public static float Clamp(float value, float min = 0.0f, float max = 1.0f)
		{
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
			return value;
		}
		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		[Reflectable(false)]
		public static void Clamp(ref float value, float min = 0.0f, float max = 1.0f)
		{
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
		}

		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		public static int Clamp(int value, int min = 0, int max = 1)
		{
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
			return value;
		}
		/// <summary>
		/// Limits the value between the minimum and maximum.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The minimum value to clamp to.</param>
		/// <param name="max">The maximum value to clamp to.</param>
		/// <returns>The clamped value.</returns>
		[Reflectable(false)]
		public static void Clamp(ref int value, int min = 0, int max = 1)
		{
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
		}

		/// <summary>
		/// Round to nearest integer.
		/// </summary>
		public static int Round(double value) {
			// Math.Round defaults to round-half-to-even, so 2.5 gives 2 and 3.5 gives 4.
			return (int)System.Math.Round(value);
		}

		/// <summary>
		/// Round up.
		/// </summary>
		public static int Ceiling(double value) {
			// Rounds toward positive infinity: -1.5 gives -1.
			return (int)System.Math.Ceiling(value);
		}

		/// <summary>
		/// Round down.
		/// </summary>
		public static int Floor(double value) {
			// Rounds toward negative infinity: -1.5 gives -2, where a plain int cast would give
			// -1.
			return (int)System.Math.Floor(value);
		}
		
		/// <summary>
		/// For a positive max the result lies in 0..max-1. The % operator keeps the dividend's
		/// sign, so a negative remainder is shifted up by max: Wrap(-1, 5) gets -1 and returns 4. A
		/// zero max returns 0 instead of throwing DivideByZeroException.
		/// </summary>
		public static int Wrap(int value, int max) {
			if(max == 0) return 0;
			int result = value % max;
			return result >= 0? result : (result + max) % max;
		}
		/// <summary>
		/// Shifts the range to start at zero, so max is exclusive: Wrap(12, 5, 10) wraps 7 by 5 to
		/// 2 and returns 7.
		/// </summary>
		public static int Wrap(int value, int min, int max) {
			return Wrap(value - min, max - min) + min;
		}
		public static float Wrap(float value, float max) {
			// Float % by zero yields NaN rather than throwing, so this guard is what makes a zero
			// max return 0. The second % matters here: a tiny negative remainder such as -1e-8
			// plus 1 rounds to exactly 1, and it maps that to 0.
			if(max == 0.0f) return 0.0f;
			float result = value % max;
			return result >= 0.0f? result : (result + max) % max;
		}
		public static float Wrap(float value, float min, float max) {
			return Wrap(value - min, max - min) + min;
		}
		public static double Wrap(double value, double max) {
			if(max == 0.0) return 0.0;
			double result = value % max;
			return result >= 0.0? result : (result + max) % max;
		}
		public static double Wrap(double value, double min, double max) {
			return Wrap(value - min, max - min) + min;
		}

		/// <summary>
		/// amount is not clamped. 0 returns value1, and values outside 0..1 extrapolate: Lerp(0,
		/// 10, 1.5) gives 15.
		/// </summary>
		public static float Lerp(float value1, float value2, float amount) {
			return value1 + (value2 - value1) * amount;
		}
		public static double Lerp(double value1, double value2, double amount) {
			return value1 + (value2 - value1) * amount;
		}

		/// <summary>
		/// value &amp; (value - 1) clears the lowest set bit, leaving zero only when a single bit
		/// was set: 8 &amp; 7 is 0, 6 &amp; 5 is 4. The value &gt; 0 test rejects zero and
		/// int.MinValue, whose lone bit is the sign.
		/// </summary>
		public static bool IsPowerOfTwo(int value) {
			return (value > 0) && ((value & (value - 1)) == 0);
		}

		/// <summary>
		/// With no arguments the seed is returned: 0 for the unsigned types, MinValue for the
		/// signed ones. Passing a null array throws in the foreach.
		/// </summary>
		public static byte Max(params byte[] args) {
			byte result = 0;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		/// <summary>
		/// double.MinValue is the most negative finite value, not negative infinity, so an empty
		/// call returns it. A NaN argument makes the result NaN because Math.Max propagates NaN.
		/// </summary>
		public static double Max(params double[] args) {
			double result = double.MinValue;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static float Max(params float[] args) {
			float result = float.MinValue;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static int Max(params int[] args) {
			int result = int.MinValue;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static sbyte Max(params sbyte[] args) {
			sbyte result = sbyte.MinValue;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static short Max(params short[] args) {
			short result = short.MinValue;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static uint Max(params uint[] args) {
			uint result = 0U;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}
		public static ushort Max(params ushort[] args) {
			ushort result = 0;
			foreach(var val in args)
				result = System.Math.Max(val, result);
			return result;
		}

		/// <summary>
		/// With no arguments the result is the type's MaxValue.
		/// </summary>
		public static byte Min(params byte[] args) {
			byte result = byte.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static double Min(params double[] args) {
			double result = double.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static float Min(params float[] args) {
			float result = float.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static int Min(params int[] args) {
			int result = int.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static sbyte Min(params sbyte[] args) {
			sbyte result = sbyte.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static short Min(params short[] args) {
			short result = short.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static uint Min(params uint[] args) {
			uint result = uint.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}
		public static ushort Min(params ushort[] args) {
			ushort result = ushort.MaxValue;
			foreach(var val in args)
				result = System.Math.Min(val, result);
			return result;
		}

		/// <summary>
		/// Computed in double and truncated toward zero: Pow(2, -1) gives 0.5 and returns 0.
		/// </summary>
		public static int Pow(int number, int exponent) {
			return (int)System.Math.Pow(number, exponent);
		}

		public static float Pow(float number, float exponent) {
			return (float)System.Math.Pow(number, exponent);
		}

	}

}
