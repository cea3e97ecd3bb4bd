/*
 * Fixes PowerEase at power 2. Its static In, Out, InOut and OutIn hide the PowerEase ones, so they
 * return quadratic instances rather than power-4 ones.
 */
using System;

namespace Brivizo.Easing
{
	public class QuadraticEase : PowerEase
	{
		private static readonly QuadraticEase defaultIn = new QuadraticEase(EaseMode.In);
		private static readonly QuadraticEase defaultOut = new QuadraticEase(EaseMode.Out);
		private static readonly QuadraticEase defaultInOut = new QuadraticEase(EaseMode.InOut);
		private static readonly QuadraticEase defaultOutIn = new QuadraticEase(EaseMode.OutIn);

		[Obsolete("This easing formula has no arguments, use QuadraticEase.In, QuadraticEase.Out, or QuadraticEase.InOut instead.")]
		public QuadraticEase (EaseMode? mode = null) : base (2, mode)
		{}

		/// <summary>
		/// The protected setter stops code holding a QuadraticEase reference from changing the
		/// power. t = 0.5 eases to 0.25 under In and to 0.75 under Out.
		/// </summary>
		public new double Power
		{
			get { return p; }
			protected set { p = value; }
		}

		public static new QuadraticEase In { get { return defaultIn; }}
		public static new QuadraticEase Out { get { return defaultOut; }}
		public static new QuadraticEase InOut { get { return defaultInOut; }}
		public static new QuadraticEase OutIn { get { return defaultOutIn; }}
	}
}
