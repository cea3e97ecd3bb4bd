using System;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Tweens one value of type T from a start to an end value. Subclasses say how to blend two
	/// values and where the value lives. Without From, the tween starts at the value it finds when
	/// it begins; without To, it ends there.
	/// </summary>
	public abstract class BaseTween<T> : TimedTween<BaseTween<T>>
	{
		T from, to, start, end;
		bool hasFrom, hasTo;
		event Action<T> tick;

		protected BaseTween(ITweenManager manager) : base(manager)
		{
		}

		protected abstract T Lerp(T from, T to, double alpha);

		protected abstract T Value { get; set; }

		public BaseTween<T> From(T value)
		{
			from = value;
			hasFrom = true;
			return this;
		}

		public BaseTween<T> To(T value)
		{
			to = value;
			hasTo = true;
			return this;
		}

		/// <summary>
		/// The callback gets the value after each step.
		/// </summary>
		public BaseTween<T> OnTick(Action<T> callback)
		{
			tick += callback;
			return this;
		}

		protected override void Prepare()
		{
			start = hasFrom ? from : Value;
			end = hasTo ? to : start;
		}

		protected override void Apply(double progress)
		{
			Value = Lerp(start, end, progress);
			if (tick != null)
				tick(Value);
		}
	}
}
