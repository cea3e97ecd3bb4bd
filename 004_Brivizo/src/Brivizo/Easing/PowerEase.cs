/*
 * Supplies an easing curve f(t) = t^p with a settable power. It is the base that CubicEase and
 * QuadraticEase pin to 3 and 2, and its own shared default instances use power 4.
 */
using System;

namespace Brivizo.Easing
{
	public class PowerEase : EasingFormula
	{
		private static readonly PowerEase defaultIn = new PowerEase(4, EaseMode.In);
		private static readonly PowerEase defaultOut = new PowerEase(4, EaseMode.Out);
		private static readonly PowerEase defaultInOut = new PowerEase(4, EaseMode.InOut);
		private static readonly PowerEase defaultOutIn = new PowerEase(4, EaseMode.OutIn);

		protected double p;

		[Obsolete("Use QuadraticEase.In, QuadraticEase.Out or QuadraticEase.InOut instead.")]
		public PowerEase (EaseMode? mode = null) : base (mode)
		{
			// The parameterless constructor falls back to a quadratic curve.
			p = 2;
		}

		public PowerEase (double power, EaseMode? mode = null) : base (mode)
		{
			p = power;
		}

		protected override double Formula (double t)
		{
			// For p = 4, t = 0.5 gives 0.0625. Under InOut, progress 0.25 gives 0.0625/2 =
			// 0.03125.
			return Math.Pow(t, p);
		}

		public double Power
		{
			get { return p; }
			// Changing Power on a static default alters it for every user of that instance.
			set { p = value; }
		}

		public static PowerEase Default(EaseMode mode)
		{
			switch (mode)
			{
				default:
				case EaseMode.In:
					return defaultIn;
				case EaseMode.Out:
					return defaultOut;
				case EaseMode.InOut:
					return defaultInOut;
				case EaseMode.OutIn:
					return defaultOutIn;
			}
		}

		public static PowerEase In { get { return defaultIn; }}
		public static PowerEase Out { get { return defaultOut; }}
		public static PowerEase InOut { get { return defaultInOut; }}
		public static PowerEase OutIn { get { return defaultOutIn; }}
	}
}
