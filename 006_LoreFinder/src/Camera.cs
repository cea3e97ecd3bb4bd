using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Maps;
using LoreFinderInterface;
using System;
using Brivizo.Easing;

namespace LoreFinder
{
    /// <summary>
    /// Global screen-shake state, read through ShakeX, ShakeY and ShakeVec when drawing.
    /// </summary>
    public static class Camera
    {
        static Shake shake;
        static ShakeType shakeType;

        static Vector2 shakeVector;

        public static double ShakeX { get { return shakeVector.X; } }
        public static double ShakeY { get { return shakeVector.Y; } }
        public static Vector2 ShakeVec { get { return shakeVector; } }

        public static void Update()
        {
            if (shake != null)
            {
                // Game-type shakes follow game time, so they freeze while game time is paused;
                // other types follow real time.
                shake.Update(shakeType == ShakeType.Game ? Time.GameElapsed : Time.RealElapsed);
                // A scalar of zero or below turns shaking off entirely while the shake itself
                // keeps running.
                if (Core.ScreenShakeScalar > 0)
                {
                    shakeVector = shake.Vector * Core.ScreenShakeScalar * Core.ScreenShakeDistance;
                }
                else
                {
                    shakeVector = Vector2.Zero;
                }
            }
            else
            {
                shakeVector = Vector2.Zero;
            }
        }

        public static void Reset()
        {
            shake = null;
            shakeVector = Vector2.Zero;
        }

        /// <summary>
        /// Shake will cause the camera to shake in a random direction. The amount is basically the speed of the shake, as well as the
        /// value that is being eased for the duration. This method will automatically make the duration half as much as you told it.
        /// </summary>
        /// <param name="amount">Amount is the starting and finishing speed of the shake.</param>
        /// <param name="reversed">Inverts the easing for amount.</param>
        /// <param name="ease">Easing is the amount that the amount (which being the value/speed of the shake) will decay by.</param>
        /// <param name="frequency">This is how often it will be un/reshaken by.</param>
        /// <param name="scaleWithAnimationSpeed">Should the timing be affected by game performance?</param>
        public static void Shake(ShakeType type, double amount = 1, bool reversed = false, EasingFormula ease = null, 
            TimeSpan? frequency = null, bool scaleWithAnimationSpeed = true)
        {
            // Duration is half the amount in seconds, e.g. amount 1 gives 0.5 s.
            Shake(type, amount, TimeSpan.FromSeconds(amount * .5), reversed, ease, false, frequency, scaleWithAnimationSpeed);

        }

        /// <summary>
        /// Shake will cause the camera to shake in a random direction. The amount is basically the speed of the shake, as well as the
        /// value that is being eased for the duration.
        /// </summary>
        /// <param name="amount">Amount is the starting and finishing speed of the shake.</param>
        /// <param name="duration">How long will it be shaking for.</param>
        /// <param name="reversed">Inverts the easing for amount.</param>
        /// <param name="ease">Easing is the amount that the amount (which being the value/speed of the shake) will decay by.</param>
        /// <param name="dontScaleDuration">Should the timing be affected by the user's "screen shake scalar"?</param>
        /// <param name="frequency">This is how often it will be un/reshaken by.</param>
        /// <param name="scaleWithAnimationSpeed">Should the timing be affected by game performance?</param>
        public static void Shake(ShakeType type, double amount, TimeSpan duration, bool reversed = false, 
            EasingFormula ease = null, bool dontScaleDuration = false, TimeSpan? frequency = null, bool scaleWithAnimationSpeed = true)
        {
            shakeType = type;
            // Amount is multiplied by 8, and the frequency defaults to 0.05 s. With scalar 1 the
            // duration is unchanged ((13+1)/14 = 1); with scalar 0 it is 13/14 as long.
            shake = new Shake(amount * 8, frequency ?? TimeSpan.FromSeconds(.05), (duration.Multiply(dontScaleDuration ? 1 : (13 + Core.ScreenShakeScalar) / 14)).Divide(scaleWithAnimationSpeed ? 1 : 1))
            {
                Reversed = reversed,
                Ease = ease,
            };
        }
    }
}
