/*
 * Turns a subclass's Formula, a curve f on [0, 1], into eased values for four modes; a null mode
 * means InOut.
 */
namespace Brivizo.Easing
{
	public abstract class EasingFormula : IEasing
	{
		private EaseMode mode;

		public EasingFormula (EaseMode? mode = null)
		{
			if (mode != null)
				this.mode = (EaseMode)mode;
			else
				this.mode = EaseMode.InOut;
		}

		protected abstract double Formula(double t);

		public float EaseF(double progress)
		{
			return (float)Ease(progress);
		}

		/// <summary>
		/// InOut runs the In curve on the first half and the mirrored Out curve on the second, each
		/// squeezed into half the range. With f(t) = t², progress 0.25 gives EaseIn(0.5)/2 = 0.125.
		/// </summary>
		public double Ease(double progress)
		{
			switch (mode)
			{
				default:
				case EaseMode.InOut:
					if (progress < 0.5)
					{
						return EaseIn(progress  * 2) / 2;
					}
					else
					{
						return 0.5 + EaseOut((progress - 0.5) * 2) / 2;
					}
				case EaseMode.OutIn:
					if (progress < 0.5)
					{
						return EaseOut(progress * 2) / 2;
					}
					else
					{
						return 0.5 + EaseIn((progress - 0.5) * 2) / 2;
					}
				case EaseMode.In:
					return EaseIn(progress);
				case EaseMode.Out:
					return EaseOut(progress);
			}
		}

		protected double EaseIn(double progress)
		{
			return Formula(progress);
		}

		protected double EaseOut(double progress)
		{
			// Out mirrors the curve on both axes as 1 − f(1 − t), so with f(t) = t², t = 0.5 gives
			// 0.75.
			return 1 - Formula(1 - progress);
		}

		public EaseMode Mode { get { return mode; } set { mode = value; } }
	}
}
