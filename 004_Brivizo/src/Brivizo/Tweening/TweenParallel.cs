namespace Brivizo.Tweening
{
	/// <summary>
	/// Starts all its tweens together and finishes when the last of them has. Tweens without a
	/// manager of their own run on this one's manager.
	/// </summary>
	public class TweenParallel : TweenBase<TweenParallel>
	{
		readonly IBaseTween[] tweens;
		readonly bool[] done;
		int remaining;
		bool finishing;

		public TweenParallel(ITweenManager manager, params IBaseTween[] tweens) : base(manager)
		{
			this.tweens = tweens;
			done = new bool[tweens.Length];
			for (var i = 0; i < tweens.Length; i++)
			{
				var index = i;
				tweens[i].OnFinish(() => Finished(index));
			}
		}

		protected override void Begin()
		{
			Started();
			remaining = tweens.Length;
			for (var i = 0; i < tweens.Length; i++)
				done[i] = false;
			if (remaining == 0)
			{
				Complete();
				return;
			}
			foreach (var tween in tweens)
			{
				if (Manager != null && tween.Manager == null)
					tween.ManagedBy(Manager);
				tween.Start();
			}
		}

		void Finished(int index)
		{
			if (State != TweenState.Playing || done[index] || finishing)
				return;
			done[index] = true;
			if (--remaining == 0)
				Complete();
		}

		/// <summary>
		/// Driven by its tweens' finish callbacks, not ticked itself.
		/// </summary>
		protected override bool Step(double elapsedSeconds)
		{
			return State != TweenState.Playing;
		}

		public override void Cancel()
		{
			for (var i = 0; i < tweens.Length; i++)
				if (!done[i])
					tweens[i].Cancel();
			State = TweenState.Stopped;
		}

		public override void Pause()
		{
			for (var i = 0; i < tweens.Length; i++)
				if (!done[i])
					tweens[i].Pause();
			State = TweenState.Paused;
		}

		public override void Resume()
		{
			State = TweenState.Playing;
			for (var i = 0; i < tweens.Length; i++)
				if (!done[i])
					tweens[i].Resume();
		}

		/// <summary>
		/// Finishes every tween still running, then this one.
		/// </summary>
		public override void Finish()
		{
			finishing = true;
			for (var i = 0; i < tweens.Length; i++)
			{
				if (!done[i])
					tweens[i].Finish();
				done[i] = true;
			}
			finishing = false;
			remaining = 0;
			Started();
			Complete();
		}

		public override double Progress
		{
			get { return tweens.Length == 0 ? (State == TweenState.Stopped ? 1 : 0) : (double)(tweens.Length - remaining) / tweens.Length; }
		}
	}
}
