using System;
using System.Collections.Generic;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Ticks its tweens from one clock. Update gets the clock's current time; each tween is
	/// ticked with the time since it was added, and removed once it reports that it is done.
	/// </summary>
	public class TweenManager : ITweenManager
	{
		readonly List<IBaseTween> tweens = new List<IBaseTween>();
		double time;
		IBaseTween ticking;
		bool restarted;

		/// <summary>
		/// Tweens added while this runs are ticked from the next update on.
		/// </summary>
		public void Update(double time)
		{
			this.time = time;
			foreach (var tween in tweens.ToArray())
			{
				if (!tweens.Contains(tween))
					continue;
				// A tween restarted by its own finish callback stays.
				ticking = tween;
				restarted = false;
				var finished = tween.Tick(time - tween.StartTime);
				ticking = null;
				if (finished && !restarted)
					tweens.Remove(tween);
			}
		}

		public void Update(TimeSpan time)
		{
			Update(time.TotalSeconds);
		}

		/// <summary>
		/// The tween starts counting from the manager's current time; adding a tween it already
		/// has restarts it.
		/// </summary>
		public void Add(IBaseTween tween)
		{
			Resume(tween, 0);
		}

		public void Resume(IBaseTween tween, double elapsed)
		{
			tween.StartTime = time - elapsed;
			if (tween == ticking)
				restarted = true;
			if (!tweens.Contains(tween))
				tweens.Add(tween);
		}

		public void Remove(IBaseTween tween)
		{
			tweens.Remove(tween);
		}
	}
}
