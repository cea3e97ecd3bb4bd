/*
 * Supplies an elastic curve: a sine wave whose swing grows with t, set by an oscillation count and
 * a springiness, with one shared instance per EaseMode.
 */
using System;

namespace Brivizo.Easing
{
	public class ElasticEase : EasingFormula
	{
		private static readonly ElasticEase defaultIn = new ElasticEase(3, 3.0, EaseMode.In);
		private static readonly ElasticEase defaultOut = new ElasticEase(3, 3.0, EaseMode.Out);
		private static readonly ElasticEase defaultInOut = new ElasticEase(3, 3.0, EaseMode.InOut);
		private static readonly ElasticEase defaultOutIn = new ElasticEase(3, 3.0, EaseMode.OutIn);

		private int n;
		private double s;

		public ElasticEase(int oscillations=3, double springiness=3.0, EaseMode? mode = null) : base (mode)
		{
			n = oscillations;
			s = springiness;
		}

		protected override double Formula (double t)
		{
			if (s > 0)
			{
				// The sine runs n + 0.25 cycles, so for a whole n it ends at sin(π/2) = 1. The
				// exponential envelope rises from 0 to 1 and pushes most of the swing toward the
				// end when s is large.
				return Math.Sin(t * (n + 0.25) * 2 * Math.PI) * (Math.Exp(s * t) - 1) / (Math.Exp(s) - 1);
			}
			else
			{
				// A springiness of zero or below uses t as the envelope, which also keeps e^s − 1
				// = 0 out of the division.
				return Math.Sin(t * (n + 0.25) * 2 * Math.PI) * t;
			}
		}

		public int Oscillations
		{
			get { return n; }
			// Setting this on one of the static defaults changes it for every caller sharing that
			// instance.
			set { n = value; }
		}

		public static ElasticEase Default(EaseMode mode)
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

		public static ElasticEase In { get { return defaultIn; }}
		public static ElasticEase Out { get { return defaultOut; }}
		public static ElasticEase InOut { get { return defaultInOut; }}
		public static ElasticEase OutIn { get { return defaultOutIn; }}
	}
}
