/*
 * Fixes PowerEase at power 3. It re-declares the static In, Out, InOut and OutIn so they return
 * cubic instances instead of the power-4 defaults of PowerEase.
 */
using System;

namespace Brivizo.Easing
{
	public class CubicEase : PowerEase
	{
		private static readonly CubicEase defaultIn = new CubicEase(EaseMode.In);
		private static readonly CubicEase defaultOut = new CubicEase(EaseMode.Out);
		private static readonly CubicEase defaultInOut = new CubicEase(EaseMode.InOut);
		private static readonly CubicEase defaultOutIn = new CubicEase(EaseMode.OutIn);

		[Obsolete("This easing formula has no arguments, use CubicEase.In, CubicEase.Out, or CubicEase.InOut instead.")]
		public CubicEase (EaseMode? mode = null) : base (3, mode)
		{}

		/// <summary>
		/// Hides PowerEase.Power with a protected setter, so code holding a CubicEase reference can
		/// read the power but not change it. Both properties use the same field p.
		/// </summary>
		public new double Power
		{
			get { return p; }
			protected set { p = value; }
		}

		public static new CubicEase In { get { return defaultIn; }}
		public static new CubicEase Out { get { return defaultOut; }}
		public static new CubicEase InOut { get { return defaultInOut; }}
		public static new CubicEase OutIn { get { return defaultOutIn; }}
	}
}
