/*
 * Supplies a bounce curve made of sine arches that grow wider and taller toward t = 1, with one
 * shared instance per EaseMode.
 */
using System;

namespace Brivizo.Easing
{
	public class BounceEase : EasingFormula
	{
		private static readonly BounceEase defaultIn = new BounceEase(3, 3.0, EaseMode.In);
		private static readonly BounceEase defaultOut = new BounceEase(3, 3.0, EaseMode.Out);
		private static readonly BounceEase defaultInOut = new BounceEase(3, 3.0, EaseMode.InOut);
		private static readonly BounceEase defaultOutIn = new BounceEase(3, 3.0, EaseMode.OutIn);

		private int bounces;
		private double bounciness;

		private double baseAmp;
		private double baseLen;

		public BounceEase(int bounces=3, double bounciness=3.0, EaseMode? mode = null) : base (mode)
		{
			this.bounces = bounces;
			this.bounciness = bounciness;

			// With the defaults 3 and 3.0, baseAmp is 1/27 and baseLen is 1/(2^4.5 − 1) ≈ 0.0462.
			baseAmp = 1.0 / Math.Pow(this.bounciness, this.bounces);
			if (this.bounces > 1)
			{
				baseLen = 1.0 / (Math.Pow(2, this.bounces + 1.5) - 1);
			}
			else if (this.bounces == 1)
			{
				baseLen = 0.6;
			}
			else
			{
				baseLen = 1;
			}
		}

		protected override double Formula (double t)
		{
			var amp = baseAmp;
			var len = baseLen;
			var current = 0.0;

			var i = 0;
			// Arch widths run 1, 3, 7 and 15 times baseLen while heights triple. For the defaults,
			// the arches start near 0, 0.046, 0.185 and 0.509, with heights 1/27, 1/9, 1/3 and 1.
			while (current + len < t)
			{
				current += len;
				amp *= bounciness;
				i++;
				len += Math.Pow(2, i) * baseLen;
			}

			double newt;
			// An arch reaching past 1 is scaled so that t = 1 lands on its peak. For example, t =
			// 0.9 gives newt ≈ 0.391/0.982 ≈ 0.40 and a result of about 0.95.
			if (current + len >= 1)
			{
				newt = (t - current) / ((1 - current) * 2);
			}
			else
			{
				newt = (t - current) / len;
			}

			return Math.Sin(newt * Math.PI) * amp;
		}

		public static BounceEase Default(EaseMode mode)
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

		public static BounceEase In { get { return defaultIn; }}
		public static BounceEase Out { get { return defaultOut; }}
		public static BounceEase InOut { get { return defaultInOut; }}
		public static BounceEase OutIn { get { return defaultOutIn; }}
	}
}
