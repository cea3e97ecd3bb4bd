using System;
using System.Collections.Generic;
using Brivizo.Easing;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Makes tweens, and drives the two shared managers. An instance is a target tween: it moves
	/// properties of one object (position, colour, scale ...) that the object exposes through
	/// the ITweenable* interfaces. Each property gets its own channel; Duration, Ease and Delay
	/// apply to all of them, the *Current calls only to the channel named last. The tween
	/// finishes when its last channel has.
	/// </summary>
	public class Tween : TimedTween<Tween>
	{
		/// <summary>
		/// Runs on the game clock that <see cref="Update"/> gets.
		/// </summary>
		public static readonly TweenManager GameTime = new TweenManager();

		/// <summary>
		/// Runs on the real clock that <see cref="Update"/> gets; the manager of every tween that
		/// is given none.
		/// </summary>
		public static readonly TweenManager RealTime = new TweenManager();

		public static void Update(TimeSpan gameTime, TimeSpan realTime)
		{
			GameTime.Update(gameTime);
			RealTime.Update(realTime);
		}

		public static TweenDouble Double(ITweenManager manager = null)
		{
			return new TweenDouble(manager);
		}

		public static TweenGeneric<T> Generic<T>(Func<T> get, Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null)
		{
			return new TweenGeneric<T>(get, set, lerp, manager);
		}

		/// <summary>
		/// With no getter the tween starts at default(T) unless From is given.
		/// </summary>
		public static TweenGeneric<T> Generic<T>(Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null)
		{
			return new TweenGeneric<T>(null, set, lerp, manager);
		}

		public static TweenPause Pause(double seconds, ITweenManager manager = null)
		{
			return new TweenPause(seconds, manager);
		}

		public static TweenParallel Parallel(params IBaseTween[] tweens)
		{
			return new TweenParallel(null, tweens);
		}

		public static TweenSequence Sequence(params IBaseTween[] tweens)
		{
			return new TweenSequence(null, tweens);
		}

		public static TweenSequence Sequence(ITweenManager manager, params IBaseTween[] tweens)
		{
			return new TweenSequence(manager, tweens);
		}

		/// <summary>
		/// Waits until the condition, which gets the seconds since the wait started, holds.
		/// </summary>
		public static TweenWaitUntil WaitUntil(Func<double, bool> condition)
		{
			return new TweenWaitUntil(condition);
		}

		/// <summary>
		/// A tween of the target's properties. The target must implement the ITweenable*
		/// interface of each property named, or naming it throws InvalidCastException.
		/// </summary>
		public static Tween Target(object target, ITweenManager manager = null)
		{
			return new Tween(target, manager);
		}

		abstract class Channel
		{
			public string Name;
			public double? Duration;
			public IEasing Ease;
			public Action Finish;
			public bool Done;

			public abstract void Prepare();
			public abstract void Apply(double progress);
		}

		sealed class Channel<T> : Channel
		{
			public Func<T> Get;
			public Action<T> Set;
			public Func<T, T, double, T> Lerp;
			public T From, To;
			public bool HasFrom, HasTo;
			T start, end;

			public override void Prepare()
			{
				start = HasFrom ? From : Get();
				end = HasTo ? To : start;
			}

			public override void Apply(double progress)
			{
				Set(Lerp(start, end, progress));
			}
		}

		readonly object target;
		readonly List<Channel> channels = new List<Channel>();
		Channel current;

		Tween(object target, ITweenManager manager) : base(manager)
		{
			this.target = target;
		}

		Channel<T> Get<T>(string name, Func<T> get, Action<T> set, Func<T, T, double, T> lerp)
		{
			var channel = (Channel<T>)channels.Find(c => c.Name == name);
			if (channel == null)
			{
				channel = new Channel<T> { Name = name, Get = get, Set = set, Lerp = lerp };
				channels.Add(channel);
			}
			current = channel;
			return channel;
		}

		Channel<double> X()
		{
			var t = (ITweenableXY)target;
			return Get("X", () => t.X, v => t.X = v, Calc.Lerp);
		}

		Channel<double> Y()
		{
			var t = (ITweenableXY)target;
			return Get("Y", () => t.Y, v => t.Y = v, Calc.Lerp);
		}

		Channel<Vector2> Pos()
		{
			var t = (ITweenablePosition)target;
			return Get("Pos", () => t.Position, v => t.Position = v, (a, b, p) => a + (b - a) * p);
		}

		Channel<HdrColor> Color()
		{
			var t = (ITweenableColor)target;
			return Get("Color", () => t.Color, v => t.Color = v, HdrColor.Lerp);
		}

		Channel<Vector2> Scale()
		{
			var t = (ITweenableScale)target;
			return Get("Scale", () => t.Scale, v => t.Scale = v, (a, b, p) => a + (b - a) * p);
		}

		Channel<double> ScaleX()
		{
			var t = (ITweenableScaleXY)target;
			return Get("ScaleX", () => t.ScaleX, v => t.ScaleX = v, Calc.Lerp);
		}

		Channel<double> ScaleY()
		{
			var t = (ITweenableScaleXY)target;
			return Get("ScaleY", () => t.ScaleY, v => t.ScaleY = v, Calc.Lerp);
		}

		Tween From<T>(Channel<T> channel, T value)
		{
			channel.From = value;
			channel.HasFrom = true;
			return this;
		}

		Tween To<T>(Channel<T> channel, T value)
		{
			channel.To = value;
			channel.HasTo = true;
			return this;
		}

		public Tween FromX(double x) { return From(X(), x); }
		public Tween ToX(double x) { return To(X(), x); }
		public Tween FromY(double y) { return From(Y(), y); }
		public Tween ToY(double y) { return To(Y(), y); }
		public Tween FromPos(Vector2 position) { return From(Pos(), position); }
		public Tween ToPos(Vector2 position) { return To(Pos(), position); }
		public Tween ToPos(double x, double y) { return To(Pos(), new Vector2(x, y)); }
		public Tween FromColor(HdrColor color) { return From(Color(), color); }
		public Tween ToColor(HdrColor color) { return To(Color(), color); }
		public Tween ToScale(Vector2 scale) { return To(Scale(), scale); }
		public Tween ToScaleX(double scale) { return To(ScaleX(), scale); }
		public Tween ToScaleY(double scale) { return To(ScaleY(), scale); }

		/// <summary>
		/// The duration of the channel named last, in place of the tween's.
		/// </summary>
		public Tween DurationCurrent(double seconds)
		{
			current.Duration = seconds;
			return this;
		}

		/// <summary>
		/// The easing curve of the channel named last, in place of the tween's.
		/// </summary>
		public Tween EaseCurrent(IEasing formula)
		{
			current.Ease = formula;
			return this;
		}

		/// <summary>
		/// Called when the channel named last reaches its end.
		/// </summary>
		public Tween OnFinishCurrent(Action callback)
		{
			current.Finish += callback;
			return this;
		}

		protected override void Prepare()
		{
			foreach (var channel in channels)
			{
				channel.Done = false;
				channel.Prepare();
			}
		}

		protected override bool Run(double time)
		{
			if (channels.Count == 0)
				return base.Run(time);
			var least = 1.0;
			foreach (var channel in channels)
			{
				var progress = Fraction(time, channel.Duration ?? Length);
				var ease = channel.Ease ?? Easing;
				channel.Apply(ease == null ? progress : ease.Ease(progress));
				least = Math.Min(least, progress);
				if (progress >= 1 && !channel.Done)
				{
					channel.Done = true;
					if (channel.Finish != null)
						channel.Finish();
				}
			}
			SetProgress(least);
			return least >= 1;
		}
	}
}
