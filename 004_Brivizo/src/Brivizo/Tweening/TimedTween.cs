using System;
using Brivizo.Easing;

namespace Brivizo.Tweening
{
	/// <summary>
	/// A tween that runs for a set time after an optional delay, with its progress passed
	/// through an easing curve.
	/// </summary>
	public abstract class TimedTween<TSelf> : TweenBase<TSelf>, ITween where TSelf : TimedTween<TSelf>
	{
		double duration;
		double delay;
		IEasing ease;
		double progress;
		bool running;

		protected TimedTween(ITweenManager manager) : base(manager)
		{
		}

		/// <summary>
		/// Called on the first step of each run, before anything is applied: the place to read
		/// start values.
		/// </summary>
		protected virtual void Prepare()
		{
		}

		/// <summary>
		/// Applies the eased progress, 0 to 1.
		/// </summary>
		protected virtual void Apply(double progress)
		{
		}

		/// <summary>
		/// Applies the tween at the given time since the delay ended (negative during it); true
		/// once it is done.
		/// </summary>
		protected virtual bool Run(double time)
		{
			progress = Fraction(time, duration);
			Apply(ease == null ? progress : ease.Ease(progress));
			return progress >= 1;
		}

		/// <summary>
		/// 0 during the delay and 1 from the end on; a zero duration is over as soon as the delay is.
		/// </summary>
		protected static double Fraction(double time, double duration)
		{
			if (duration <= 0)
				return time >= 0 ? 1 : 0;
			return Calc.Clamp(time / duration, 0.0, 1.0);
		}

		protected sealed override bool Step(double elapsedSeconds)
		{
			if (!running)
			{
				running = true;
				Prepare();
			}
			var finished = Run(elapsedSeconds - delay);
			if (finished)
				running = false;
			return finished;
		}

		protected override void Begin()
		{
			running = false;
			base.Begin();
		}

		public TSelf Duration(double seconds)
		{
			duration = seconds;
			return (TSelf)this;
		}

		public TSelf Duration(TimeSpan duration)
		{
			return Duration(duration.TotalSeconds);
		}

		public TSelf Ease(IEasing formula)
		{
			ease = formula;
			return (TSelf)this;
		}

		public TSelf Delay(double seconds)
		{
			delay = seconds;
			return (TSelf)this;
		}

		/// <summary>
		/// The duration in seconds.
		/// </summary>
		protected double Length
		{
			get { return duration; }
		}

		/// <summary>
		/// The easing curve, or null for none.
		/// </summary>
		protected IEasing Easing
		{
			get { return ease; }
		}

		public override double Progress
		{
			get { return progress; }
		}

		/// <summary>
		/// For subclasses that run their own steps.
		/// </summary>
		protected void SetProgress(double value)
		{
			progress = value;
		}

		ITween ITween.Duration(double seconds) { return Duration(seconds); }
		ITween ITween.Ease(IEasing formula) { return Ease(formula); }
		ITween ITween.Delay(double seconds) { return Delay(seconds); }
	}
}
