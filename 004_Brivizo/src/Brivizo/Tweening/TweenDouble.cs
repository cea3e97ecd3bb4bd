/*
 * Gives BaseTween a double interpolation through Calc.Lerp and keeps whatever is assigned to Value
 * in one field, which CurrentValue reads back.
 */
using Brivizo.Easing;

namespace Brivizo.Tweening {
	public class TweenDouble : BaseTween<double>, IBaseTween {
		double value;
	
		public TweenDouble (ITweenManager manager = null ) : base (manager)
		{
		}

		protected override double Lerp (double from, double to, double alpha){
			return Calc.Lerp (from, to, alpha);
		}

		protected override double Value { 
			get { return value; }
			set {
				this.value = value; }
		}

		/// <summary>
		/// Public read-only view of the same field, because the Value property is protected.
		/// </summary>
		public double CurrentValue{
			get { 
				return value;
			}
		}


	}
}
