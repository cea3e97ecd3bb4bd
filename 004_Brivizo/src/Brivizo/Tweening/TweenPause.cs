using System;
using Brivizo.Easing;

namespace Brivizo.Tweening
{
	/// <summary>
	/// A TweenPause can be used to delay tween or event callbacks
	/// </summary>

	public class TweenPause : ITween, IBaseTween {
		private double duration = 0;
		private double delay = 0;
		protected bool started = false;

		ITweenManager manager;
		double lastTime = 0;
		TweenState state;
		double progress = 0;

		private event Action finish;
		private event Action start;
		
		public TweenPause (TimeSpan duration, ITweenManager manager = null) : this (duration.TotalSeconds, manager) {
		}

		public TweenPause (double duration, ITweenManager manager = null) {
			this.duration = duration;

			this.manager = manager;
		}

		/// <summary>
		/// Set the duration of the tween
		/// </summary>
		/// <param name="seconds">Duration in seconds</param>
		/// <returns>The tween instance (i.e., this)</returns>
		public TweenPause Duration(double seconds) {
			duration = seconds;
			return this;
		}

		/// <summary>
		/// Called on every update tick
		/// </summary>
		public bool Tick(double elapsedSeconds) {

			lastTime = elapsedSeconds;

			// Start callbacks fire on the first tick after Start(), not when Start() is called.
			if (!started) {
				started = true;
				if (start != null) {
					start ();
				}
			}

			// Progress is measured after the delay: with delay 1 and duration 2, elapsed 2 gives
			// 0.5. It goes negative during the delay and is not clamped above 1.
			progress = (elapsedSeconds - delay) / duration;

			// Finishing is decided by elapsed time reaching duration plus delay, so the state
			// becomes Stopped and finish fires on that tick.
			var f = elapsedSeconds >= (duration + delay);

			if (f)
				state = TweenState.Stopped;

			if (f && finish != null)
				finish ();

			return f;
		}
		
		/// <summary>
		/// Attach the function for onFinish event
		/// </summary>
		/// <param name="callback">The action function to be called</param>
		public TweenPause OnFinish(Action callback) {
			finish += callback;

			return this;
		}

		/// <summary>
		/// Attach the function for onStart event
		/// </summary>
		/// <param name="callback">The action function to be called</param>
		public TweenPause OnStart(Action callback) {
			start += callback;
			return this;
		}

		/// <summary>
		/// Manage the object on the specific tween manager.
		/// </summary>
		/// <param name="manager">The specified tween manager</param>
		/// <returns>The tween instance (i.e., this)</returns>
		public TweenPause ManagedBy(ITweenManager manager) {
		    this.manager = manager;

			return this;
		}

		/// <summary>
		/// Start the tween. The object will be added to the tween manager.
		/// The manager can later call the tick() function on every update
		/// </summary>
		public TweenPause Start() {

			// Resetting started lets a restarted pause fire its start callbacks again.
			started = false;
			lastTime = 0;
			(manager ?? Tween.RealTime).Add(this);
			state = TweenState.Playing;
			return this;
		}
		
		/// <summary>
		/// Cancel the tween and remve it from the tween manager.
		/// Will not trigger the onFinish event
		/// </summary>
		public virtual void Cancel() {
			(manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Stopped;
		}
		
		/// <summary>
		/// Pause the tween
		/// </summary>
		public virtual void Pause() {
			(manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Paused;
		}
		
		/// <summary>
		/// Resume the tween if it has been paused
		/// </summary>
		public virtual void Resume() {
			(manager ?? Tween.RealTime).Resume(this, lastTime);
			state = TweenState.Playing;
		}

		/// <summary>
		/// Finish the tween by setting the time way past the end
		/// </summary>
		public virtual void Finish() {

			// Ticking at the end time runs the finish callbacks before the pause is removed from
			// its manager.
			Tick (duration + delay);
		    (manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Stopped;


		}
		
		public double StartTime { get; set; }


		/// <summary>
		/// The tween manager, can be null
		/// </summary>
		public ITweenManager Manager {
			get { return manager; }
		}

		#region ITween implementations
		ITween ITween.Duration(double seconds) {
			return Duration(seconds);
		}
		
		/// <summary>
		/// A pause has no value to ease, so the formula is ignored.
		/// </summary>
		ITween ITween.Ease(IEasing formula) {
			return this;
		}

		ITween ITween.Delay (double seconds){
			delay = seconds;
			return this;
		}

		IBaseTween IBaseTween.OnFinish(Action callback) {
			return OnFinish(callback);
		}
		
		IBaseTween IBaseTween.OnStart(Action callback) {
			return OnStart(callback);
		}
		
		IBaseTween IBaseTween.ManagedBy(ITweenManager manager) {
			return ManagedBy(manager);
		}
		
		IBaseTween IBaseTween.Start() {
			return Start();
		}
		#endregion

		public TweenState State{ 
			get { return state; }
		}

		public double Progress{ 
			get { return progress; }
		}
	}
}
