using System.Collections.Generic;
using Brivizo;
using Brivizo.Tweening;
using LoreFinderInterface;

namespace LoreFinder
{
    /// <summary>
    /// This manager operates the same as a regular manager, but with the added 
    /// ability to queue up tweens to be added on the next update.
    /// </summary>
    public class RenderTweenManager : TweenManager
    {
        public int ViewX;
        public int ViewY;

        private Queue<IBaseTween> queuedTweens;

        public RenderTweenManager()
            : base()
        {
            queuedTweens = new Queue<IBaseTween>();
        }

        /// <summary>
        /// Dequeues all queued tweens and starts them. This should generally be 
        /// called before updating, basically at this.Update(0), before the actual 
        /// update, so that newly-added tweens aren't updated the same frame they're 
        /// added on.
        /// </summary>
        public void DequeueTweens()
        {
            while (queuedTweens.Count > 0)
            {
                var tween = queuedTweens.Dequeue();
                tween.Start();
            }
        }

        /// <summary>
        /// The tween is not started until DequeueTweens runs.
        /// </summary>
        public void Queue(IBaseTween tween)
        {
            queuedTweens.Enqueue(tween);
        }
    }
}
