/*
 * Supplies a back easing curve that dips below zero before rising to 1, scaled by an amplitude,
 * plus one shared instance per EaseMode.
 */
using System;

namespace Brivizo.Easing
{
	public class BackEase : EasingFormula
	{
		private static readonly BackEase defaultIn = new BackEase(1, EaseMode.In);
		private static readonly BackEase defaultOut = new BackEase(1, EaseMode.Out);
		private static readonly BackEase defaultInOut = new BackEase(1, EaseMode.InOut);
		private static readonly BackEase defaultOutIn = new BackEase(1, EaseMode.OutIn);

		private double a;

		public BackEase(double amplitude=1, EaseMode? mode = null) : base (mode)
		{
			a = amplitude;
		}

		/// <summary>
		/// With amplitude 1, t = 0.5 gives 0.125 − 0.5·sin(π/2) = −0.375, which is the dip. The
		/// sine is 0 at t = 0 and at t = 1, so the ends stay at 0 and 1.
		/// </summary>
		protected override double Formula (double t)
		{
			return Math.Pow(t, 3) - t * a * Math.Sin(t * Math.PI);
		}

		public double Amplitude
		{
			get { return a; }
			// The static defaults are shared objects, so setting Amplitude on one changes it for
			// every caller using that instance.
			set { a = value; }
		}

		public static BackEase Default(EaseMode mode)
		{
			switch (mode)
			{
				// Any mode outside the four named ones returns the In instance.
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

		public static BackEase In { get { return defaultIn; }}
		public static BackEase Out { get { return defaultOut; }}
		public static BackEase InOut { get { return defaultInOut; }}
		public static BackEase OutIn { get { return defaultOutIn; }}
	}
}
