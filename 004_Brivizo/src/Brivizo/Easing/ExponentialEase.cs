/*
 * Supplies an exponential easing curve shaped by one exponent, with one shared instance per
 * EaseMode.
 */
using System;

namespace Brivizo.Easing
{
	public class ExponentialEase : EasingFormula
	{
		private static readonly ExponentialEase defaultIn = new ExponentialEase(2.0, EaseMode.In);
		private static readonly ExponentialEase defaultOut = new ExponentialEase(2.0, EaseMode.Out);
		private static readonly ExponentialEase defaultInOut = new ExponentialEase(2.0, EaseMode.InOut);
		private static readonly ExponentialEase defaultOutIn = new ExponentialEase(2.0, EaseMode.OutIn);

		private double a;

		public ExponentialEase(double exponent=2.0, EaseMode? mode = null) : base (mode)
		{
			a = exponent;
		}

		protected override double Formula (double t)
		{
			// The curve is normalised so f(0) = 0 and f(1) = 1. Exponent 2 at t = 0.5 gives (e −
			// 1)/(e² − 1) ≈ 0.269, while exponent −2 gives ≈ 0.731 and bows the curve the other
			// way.
			return (Math.Exp(a * t) - 1) / (Math.Exp(a) - 1);
		}

		public double Exponent
		{
			get { return a; }
			// The static defaults are shared, so setting Exponent on one changes it for all of its
			// users.
			set { a = value; }
		}

		public static ExponentialEase Default(EaseMode mode)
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

		public static ExponentialEase In { get { return defaultIn; }}
		public static ExponentialEase Out { get { return defaultOut; }}
		public static ExponentialEase InOut { get { return defaultInOut; }}
		public static ExponentialEase OutIn { get { return defaultOutIn; }}
	}
}
