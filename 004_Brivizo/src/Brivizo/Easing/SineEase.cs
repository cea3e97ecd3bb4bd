/*
 * Supplies a sine-based easing curve with no parameters and one shared instance per EaseMode.
 */
using System;

namespace Brivizo.Easing
{
	public class SineEase : EasingFormula
	{
		private static readonly SineEase defaultIn = new SineEase(EaseMode.In);
		private static readonly SineEase defaultOut = new SineEase(EaseMode.Out);
		private static readonly SineEase defaultInOut = new SineEase(EaseMode.InOut);
		private static readonly SineEase defaultOutIn = new SineEase(EaseMode.OutIn);

		[Obsolete("This easing formula has no arguments, use SineEase.In, SineEase.Out, or SineEase.InOut instead.")]
		public SineEase (EaseMode? mode = null) : base (mode)
		{}

		protected override double Formula (double t)
		{
			// This equals 1 − cos(tπ/2), so f(0) = 0, f(1) = 1 and f(0.5) = 1 − √2/2 ≈ 0.293.
			return 1 - Math.Sin((1 - t) / 2 * Math.PI);
		}

		public static SineEase In { get { return defaultIn; }}
		public static SineEase Out { get { return defaultOut; }}
		public static SineEase InOut { get { return defaultInOut; }}
		public static SineEase OutIn { get { return defaultOutIn; }}
	}
}
