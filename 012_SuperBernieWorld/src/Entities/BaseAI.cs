/*
 * Base for entity behaviours written as iterator routines. The constructor wraps Routine() in a
 * coroutine, and each Tick resumes it by one step until it ends. Done is true when there is no
 * coroutine or it has died. Subclasses can override hooks for landing, horizontal collisions and
 * activation.
 */
using System.Collections.Generic;
using Coroutines;

namespace SuperBernieWorld.Entities
{
    public abstract class BaseAI
    {
        public bool Done
        {
            get { return co == null ? true : co.Status == CoStatus.Dead; }
        }
        public readonly Entity Parent;

        public void Tick()
        {
            if(co.Status != CoStatus.Dead)
                co.Resume(null);
        }
        public virtual void OnLand() { }
        public virtual void OnCollideH() { }
        public virtual void OnActivate() { }

        protected abstract IEnumerable<int> Routine();

        public BaseAI(Entity parent)
        {
            Parent = parent;
            // Calling an iterator method runs none of its body, so subclass fields set after this
            // base constructor are in place before the routine's first step.
            co = Coroutine.Create<int>(Routine(), false);
        }

        private Coroutine<int> co;
    }
}
