using System;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Finishes on the first tick at which the condition holds; the condition gets the seconds
	/// since the wait started.
	/// </summary>
	public class TweenWaitUntil : TweenBase<TweenWaitUntil>
	{
		readonly Func<double, bool> condition;
		bool done;

		public TweenWaitUntil(Func<double, bool> condition, ITweenManager manager = null) : base(manager)
		{
			this.condition = condition;
		}

		protected override bool Step(double elapsedSeconds)
		{
			done = condition(elapsedSeconds);
			return done;
		}

		public override double Progress
		{
			get { return done ? 1 : 0; }
		}
	}
}
