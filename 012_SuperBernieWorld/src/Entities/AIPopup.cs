/*
 * Runs an entity through lurk, rise, threat and lower phases. Its Y moves between maxY (one sprite
 * height below its placement) and minY (its placement). lastPhaseTime marks each phase start and
 * advances by whole phase lengths, so overshoot carries into the next phase. Before each rise, it
 * waits while Stuck finds a Bernie close by, then flips to face Bernie.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace SuperBernieWorld.Entities
{
    public class AIPopup : BaseAI
    {
        /// <summary>
        /// Pixels of sprite showing above the hidden level: 0 at maxY and SizeY*16 at minY.
        /// Example: with SizeY=2, halfway up gives floor(0.5*32) = 16.
        /// </summary>
        public int VisibleHeight
        {
            get { return Calc.Floor((1 - (Parent.Y - minY) / (maxY - minY)) * Parent.Sprite.SizeY * 16); }
        }

        public AIPopup(Entity parent)
            : base(parent)
        {
            Parent.ApplyPhysics = false;
            Parent.SpeedScalar = 0.5;
        }

        /// <summary>
        /// True while any Bernie's real box reaches within 2 units of X on either side and that
        /// Bernie's Y is below maxY+3. This keeps the popup lurking.
        /// </summary>
        private bool Stuck()
        {
            for(int i = 0; i < Parent.Map.Entities.Count; ++i)
            {
                var bernie = Parent.Map.Entities[i] as Bernie;
                if(bernie == null) continue;

                Rectangle temp1;
                RectangleF box, temp2;
                bernie.GetCollisionInfo(out temp1, out box, out temp2);
                if(box.Right >= Parent.X - 2 && box.Left <= Parent.X + 2 && bernie.Y < maxY + 3)
                    return true;
            }
            return false;
        }
        
        protected override IEnumerable<int> Routine()
        {
            while(true)
            {
                // OnActivate backdates lastPhaseTime by one second, so the first lurk after
                // activation lasts only 0.5 s.
                var elapsed = Time.Game - lastPhaseTime;

                while(elapsed < TimeSpan.FromSeconds(phaseLurkSeconds))
                {
                    Parent.Y = maxY;
                    yield return 1;
                    elapsed += Time.GameElapsed;
                }
                while(Stuck())
                    yield return 1;

                // Rebases lastPhaseTime so any time beyond the lurk length counts toward the rise
                // phase.
                var overflow = elapsed - TimeSpan.FromSeconds(phaseLurkSeconds);
                lastPhaseTime = Time.Game - overflow;
                var delta = lastPhaseTime + TimeSpan.FromSeconds(phaseLurkSeconds);
                elapsed -= delta;

                for(int i = 0; i < Parent.Map.Entities.Count; ++i)
                {
                    var bernie = Parent.Map.Entities[i] as Bernie;
                    if(bernie == null) continue;

                    // A mirrored entity faces left, so it flips when Bernie is to its right. An
                    // unmirrored one flips when Bernie is at or left of it.
                    if((bernie.X > Parent.X && Parent.Mirror) || (bernie.X <= Parent.X && !Parent.Mirror))
                        Parent.Flip();
                }
                
                while(elapsed < TimeSpan.FromSeconds(phaseRiseSeconds))
                {
                    // Clamping keeps a long frame from overshooting minY.
                    Parent.Y = Calc.Lerp(maxY, minY, Calc.Clamp(elapsed.TotalSeconds / phaseRiseSeconds, 0, 1));
                    yield return 1;
                    elapsed = Time.Game - lastPhaseTime;
                }

                delta = lastPhaseTime + TimeSpan.FromSeconds(phaseRiseSeconds);
                // The phase start advances by the exact length rather than to the current time, so
                // the cycle does not drift.
                lastPhaseTime += TimeSpan.FromSeconds(phaseRiseSeconds);
                elapsed -= delta;

                while(elapsed < TimeSpan.FromSeconds(phaseThreatSeconds))
                {
                    Parent.Y = minY;
                    yield return 1;
                    elapsed = Time.Game - lastPhaseTime;
                }

                delta = lastPhaseTime + TimeSpan.FromSeconds(phaseThreatSeconds);
                lastPhaseTime += TimeSpan.FromSeconds(phaseThreatSeconds);
                elapsed -= delta;

                while(elapsed < TimeSpan.FromSeconds(phaseLowerSeconds))
                {
                    Parent.Y = Calc.Lerp(minY, maxY, Calc.Clamp(elapsed.TotalSeconds / phaseLowerSeconds, 0, 1));
                    yield return 1;
                    elapsed = Time.Game - lastPhaseTime;
                }

                delta = lastPhaseTime + TimeSpan.FromSeconds(phaseLowerSeconds);
                lastPhaseTime += TimeSpan.FromSeconds(phaseLowerSeconds);
            }
        }

        /// <summary>
        /// maxY is set one sprite height below the placement so the entity can sink fully out of
        /// sight.
        /// </summary>
        public override void OnActivate()
        {
            lastPhaseTime = Time.Game - TimeSpan.FromSeconds(1);

            minY = Parent.Y;
            maxY = minY + Parent.Sprite.SizeY;
        }

        private TimeSpan lastPhaseTime;
        private double minY, maxY;
        /// <summary>
        /// Phase lengths in seconds. One full cycle takes 5 s, plus any time spent waiting in
        /// Stuck.
        /// </summary>
        private const double phaseLurkSeconds = 1.5;
        private const double phaseRiseSeconds = 1;
        private const double phaseThreatSeconds = 1.5;
        private const double phaseLowerSeconds = 1;
    }
}
