/*
 * Adds scaling, ratio and remainder arithmetic on TimeSpan ticks; dividing by a number reuses
 * Multiply with the reciprocal, and each zero divisor ends in DivideByZeroException.
 */
using System;
using System.Runtime.CompilerServices;

namespace System {
	public static class TimeSpanExtensions {
		[InlineCode("new ss.TimeSpan(Math.trunc({time}.ticks * {scalar}))")]
		public static TimeSpan Multiply(this TimeSpan time, double scalar) {
			// Truncation drops fractional ticks toward zero: 3 ticks times 0.5 is 1.5, giving 1
			// tick.
			return new TimeSpan((long)Math.Truncate(time.Ticks * scalar));
		}

		public static double Divide(this TimeSpan time, TimeSpan divTime) {
			if (divTime.Ticks == 0)
				throw new DivideByZeroException();

			return (double)time.Ticks / (double)divTime.Ticks;
		}

		public static TimeSpan Divide(this TimeSpan time, double divideBy) {
			if (divideBy == 0)
				throw new DivideByZeroException();

			return time.Multiply(1D / divideBy);
		}

		public static TimeSpan Mod(this TimeSpan time, TimeSpan value) {
			return TimeSpan.FromTicks(time.Ticks % value.Ticks);
		}
	}
}
