using System;

namespace Brivizo.Tweening
{
	/// <summary>
	/// What every tween shares: callbacks, manager, state and the start/pause/resume/cancel
	/// cycle. Chained calls return the tween's own type.
	/// </summary>
	public abstract class TweenBase<TSelf> : IBaseTween where TSelf : TweenBase<TSelf>
	{
		ITweenManager manager;
		TweenState state;
		bool started;
		double lastTime;

		event Action start;
		event Action finish;

		protected TweenBase(ITweenManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// The manager given, or the real-time manager when none was.
		/// </summary>
		protected ITweenManager ActiveManager
		{
			get { return manager ?? Tween.RealTime; }
		}

		/// <summary>
		/// Updates the tween for the time since it started; start callbacks fire on the first
		/// tick after Start, finish callbacks on the tick that completes it.
		/// </summary>
		public bool Tick(double elapsedSeconds)
		{
			lastTime = elapsedSeconds;
			Started();
			var finished = Step(elapsedSeconds);
			if (finished)
				Complete();
			return finished;
		}

		/// <summary>
		/// Runs the start callbacks, once per run.
		/// </summary>
		protected void Started()
		{
			if (started)
				return;
			started = true;
			if (start != null)
				start();
		}

		/// <summary>
		/// Applies the tween at the given time since it started; true once it is done.
		/// </summary>
		protected abstract bool Step(double elapsedSeconds);

		/// <summary>
		/// Marks the tween stopped and runs its finish callbacks.
		/// </summary>
		protected void Complete()
		{
			state = TweenState.Stopped;
			if (finish != null)
				finish();
		}

		public TSelf OnStart(Action callback)
		{
			start += callback;
			return (TSelf)this;
		}

		public TSelf OnFinish(Action callback)
		{
			finish += callback;
			return (TSelf)this;
		}

		/// <summary>
		/// The callback gets the finished tween.
		/// </summary>
		public TSelf OnFinish(Action<TSelf> callback)
		{
			finish += () => callback((TSelf)this);
			return (TSelf)this;
		}

		public TSelf ManagedBy(ITweenManager manager)
		{
			this.manager = manager;
			return (TSelf)this;
		}

		/// <summary>
		/// Starts (or restarts) the tween from its beginning.
		/// </summary>
		public TSelf Start()
		{
			started = false;
			lastTime = 0;
			state = TweenState.Playing;
			Begin();
			return (TSelf)this;
		}

		/// <summary>
		/// Puts the tween to work: by default it is added to its manager, which ticks it.
		/// </summary>
		protected virtual void Begin()
		{
			ActiveManager.Add(this);
		}

		/// <summary>
		/// Stops the tween without running its finish callbacks.
		/// </summary>
		public virtual void Cancel()
		{
			ActiveManager.Remove(this);
			state = TweenState.Stopped;
		}

		public virtual void Pause()
		{
			ActiveManager.Remove(this);
			state = TweenState.Paused;
		}

		/// <summary>
		/// Goes on from the time at which it was paused.
		/// </summary>
		public virtual void Resume()
		{
			ActiveManager.Resume(this, lastTime);
			state = TweenState.Playing;
		}

		/// <summary>
		/// Jumps to the end: the end values are applied and the finish callbacks run.
		/// </summary>
		public virtual void Finish()
		{
			ActiveManager.Remove(this);
			Started();
			Step(double.PositiveInfinity);
			Complete();
		}

		public double StartTime { get; set; }

		public ITweenManager Manager
		{
			get { return manager; }
		}

		public TweenState State
		{
			get { return state; }
			protected set { state = value; }
		}

		public abstract double Progress { get; }

		IBaseTween IBaseTween.OnFinish(Action callback) { return OnFinish(callback); }
		IBaseTween IBaseTween.OnStart(Action callback) { return OnStart(callback); }
		IBaseTween IBaseTween.ManagedBy(ITweenManager manager) { return ManagedBy(manager); }
		IBaseTween IBaseTween.Start() { return Start(); }
	}
}
