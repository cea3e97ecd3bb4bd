/*
 * A tween manager that holds tweens in a first-in-first-out queue and starts them only when
 * DequeueTweens is called, in the order they were queued.
 */
using System.Collections.Generic;
using Brivizo;
using Brivizo.Tweening;

namespace SuperBernieWorld
{
	public class RenderTweenManager : TweenManager
	{
		private Queue<IBaseTween> queuedTweens;
		
		public RenderTweenManager()
		{
			queuedTweens = new Queue<IBaseTween>();
		}

		public void DequeueTweens()
		{
			while (queuedTweens.Count > 0)
			{
				IBaseTween tween = queuedTweens.Dequeue();
				tween.Start();
			}
		}
		
		public void Queue(IBaseTween tween)
		{
			queuedTweens.Enqueue(tween);
		}
	}
}
