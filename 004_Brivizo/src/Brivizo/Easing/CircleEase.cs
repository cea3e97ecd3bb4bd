/*
 * Supplies a quarter-circle easing curve with one shared instance per EaseMode. The curve has no
 * parameters, so the constructor is marked obsolete, yet it still builds those instances.
 */
using System;

namespace Brivizo.Easing
{
	public class CircleEase : EasingFormula
	{
		private static readonly CircleEase defaultIn = new CircleEase(EaseMode.In);
		private static readonly CircleEase defaultOut = new CircleEase(EaseMode.Out);
		private static readonly CircleEase defaultInOut = new CircleEase(EaseMode.InOut);
		private static readonly CircleEase defaultOutIn = new CircleEase(EaseMode.OutIn);

		[Obsolete("This easing formula has no arguments, use CircleEase.In, CircleEase.Out, or CircleEase.InOut instead.")]
		public CircleEase (EaseMode? mode = null) : base (mode)
		{}

		protected override double Formula (double t)
		{
			// f(0) = 0, f(1) = 1 and f(0.5) = 1 − √0.75 ≈ 0.134, so the curve starts slowly and
			// steepens sharply near 1.
			return 1 - Math.Sqrt(1 - t*t);
		}

		public static CircleEase In { get { return defaultIn; }}
		public static CircleEase Out { get { return defaultOut; }}
		public static CircleEase InOut { get { return defaultInOut; }}
		public static CircleEase OutIn { get { return defaultOutIn; }}
	}
}
