namespace Brivizo.Tweening
{
	/// <summary>
	/// Runs its tweens one after another, each started when the one before finishes; it
	/// finishes after the last (or, looping, starts over). Tweens without a manager of their own
	/// run on the sequence's manager.
	/// </summary>
	public class TweenSequence : TweenBase<TweenSequence>
	{
		readonly IBaseTween[] tweens;
		int current = -1;
		bool loop;
		bool finishing;

		public TweenSequence(ITweenManager manager, params IBaseTween[] tweens) : base(manager)
		{
			this.tweens = tweens;
			for (var i = 0; i < tweens.Length; i++)
			{
				var index = i;
				tweens[i].OnFinish(() => Finished(index));
			}
		}

		/// <summary>
		/// With loop set, the sequence starts over after its last tween instead of finishing.
		/// </summary>
		public TweenSequence Loop(bool loop)
		{
			this.loop = loop;
			return this;
		}

		protected override void Begin()
		{
			Started();
			StartAt(0);
		}

		void StartAt(int index)
		{
			current = index;
			if (index >= tweens.Length)
			{
				if (loop && tweens.Length > 0)
					StartAt(0);
				else
					Complete();
				return;
			}
			var tween = tweens[index];
			if (Manager != null && tween.Manager == null)
				tween.ManagedBy(Manager);
			tween.Start();
		}

		void Finished(int index)
		{
			if (State == TweenState.Playing && index == current && !finishing)
				StartAt(index + 1);
		}

		/// <summary>
		/// The sequence is driven by its tweens' finish callbacks, not ticked itself.
		/// </summary>
		protected override bool Step(double elapsedSeconds)
		{
			return State != TweenState.Playing;
		}

		public override void Cancel()
		{
			if (current >= 0 && current < tweens.Length)
				tweens[current].Cancel();
			State = TweenState.Stopped;
		}

		public override void Pause()
		{
			if (current >= 0 && current < tweens.Length)
				tweens[current].Pause();
			State = TweenState.Paused;
		}

		public override void Resume()
		{
			State = TweenState.Playing;
			if (current >= 0 && current < tweens.Length)
				tweens[current].Resume();
		}

		/// <summary>
		/// Finishes the running tween and every one after it, in order, then the sequence.
		/// </summary>
		public override void Finish()
		{
			finishing = true;
			for (var i = current < 0 ? 0 : current; i < tweens.Length; i++)
				tweens[i].Finish();
			finishing = false;
			current = tweens.Length;
			Started();
			Complete();
		}

		public override double Progress
		{
			get
			{
				if (current < 0)
					return 0;
				return tweens.Length == 0 ? 1 : System.Math.Min(current, tweens.Length) / (double)tweens.Length;
			}
		}
	}
}
