/*
 * Holds game-wide static state: references set by Container, gameplay timings, map size, player
 * access, feel and debug switches, plus the pool of full-screen render targets. The render-target
 * methods work as a chain, in which CreateFullscreenTargets builds the pool, ResetRenderTargets
 * runs at the start of each frame and each SwitchRenderTargets call makes the previously bound
 * target readable as LastTarget. All members are static, so every scene and entity shares one copy
 * of the values.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Audio;
using LoreFinder.Entities;

namespace LoreFinder
{
    public static class Core
    {
        public const int TileSize = 16;
        
        /// <summary>
        /// Colour the frame is cleared to when no scene is drawn.
        /// </summary>
        private static Color clearColor = new Color(12, 13, 30);
        
        /// <summary>
        /// 166666 ticks is about 1/60 s.
        /// </summary>
        private static TimeSpan physicsStep = TimeSpan.FromTicks(166666L);
        /// <summary>
        /// Ten million ticks make a second, so dividing by 20 gives 500,000 ticks, which is 50 ms.
        /// </summary>
        private static TimeSpan inputBufferTime = TimeSpan.FromTicks((long)(10000000D / 20D));
        /// <summary>
        /// Ten million ticks divided by 10 gives 1,000,000 ticks, which is 100 ms.
        /// </summary>
        private static TimeSpan jumpGraceTime = TimeSpan.FromTicks((long)(10000000D / 10D));
    
        public static GraphicsDevice GraphicsDevice { get; set; }
        public static Container Container { get; set; }
        public static ContentManager Content { get; set; }
        public static Music Music { get; set; }

        public static Color ClearColor
        {
            get
            {
                return clearColor;
            }
            set
            {
                clearColor = value;
            }
        }

        public static TimeSpan PhysicsStep
        {
            get
            {
                return physicsStep;
            }
            set
            {
                physicsStep = value;
            }
        }

        public static TimeSpan InputBufferTime
        {
            get
            {
                return inputBufferTime;
            }
            set
            {
                inputBufferTime = value;
            }
        }

        public static TimeSpan JumpGraceTime
        {
            get
            {
                return jumpGraceTime;
            }
            set
            {
                jumpGraceTime = value;
            }
        }

        /// <summary>
        /// currentTarget is what was bound last and lastTarget the one before it, which the next
        /// pass reads.
        /// </summary>
        static RenderTarget currentTarget, lastTarget;
        static List<RenderTarget> renderTargets;
        /// <summary>
        /// This index is not reset per frame, so which of the two pooled targets comes first can
        /// change from frame to frame.
        /// </summary>
        static int renderTargetIndex;
        /// <summary>
        /// A separate full-screen target that sits outside the pair, filled by Container's copy of
        /// the scene image.
        /// </summary>
        static RenderTarget lastFrame;

        public static void DisposeFullscreenTargets()
        {
            if (renderTargets != null)
            {
                foreach (var target in renderTargets)
                {
                    // Exceptions from each Dispose are swallowed so that one failing target does
                    // not stop the rest or LastFrame from being released.
                    try { target.Dispose(); } catch { }
                }
            }

            if (lastFrame != null)
                try { lastFrame.Dispose(); } catch { }
        }

        public static void CreateFullscreenTargets(int width, int height)
        {
            // Any previous pool is released first, so calling this again does not leave the old
            // targets alive.
            DisposeFullscreenTargets();

            lastFrame = new RenderTarget(width, height);

            renderTargetIndex = 0;
            renderTargets = new List<RenderTarget>(2);
            for (int i = 0; i < 2; ++i)
            {
                renderTargets.Add(
                  new RenderTarget(width, height));
            }
        }

        /// <summary>
        /// With no argument it returns the next pooled target and advances the index with Calc.Wrap
        /// over the two-element list; with an explicit target it returns that one and leaves the
        /// index alone. In both cases the target bound before becomes LastTarget.
        /// </summary>
        public static RenderTarget SwitchRenderTargets(RenderTarget target = null)
        {
            lastTarget = currentTarget;
            if (target == null)
            {
                var rt = renderTargets[renderTargetIndex];
                renderTargetIndex = Calc.Wrap(renderTargetIndex + 1, 2);
                currentTarget = rt;
            }
            else
            {
                currentTarget = target;
            }

            return currentTarget;
        }

        public static void ResetRenderTargets()
        {
            lastTarget = null;
            currentTarget = null;
            // Clearing the flag each frame means Container copies the scene into LastFrame unless
            // something sets it again during the scene's render.
            LastFrameUpdated = false;
        }

        public static RenderTarget CurrentTarget
        {
            get
            {
                return currentTarget;
            }
        }
        public static RenderTarget LastTarget
        {
            get
            {
                return lastTarget;
            }
        }
        public static RenderTarget LastFrame
        {
            get
            {
                return lastFrame;
            }
        }

        public static bool LastFrameUpdated { get; set; }

        /// <summary>
        /// The two sizes are set separately: the defaults agree, since 26 × 16 = 416 and 15 × 16 =
        /// 240 with TileSize 16, but setting one does not update the other.
        /// </summary>
        private static Size mapSize = new Size(26, 15);
        private static Size mapSizePixels = new Size(416, 240);

        public static Size MapSize
        {
            get
            {
                return mapSize;
            }
            set
            {
                mapSize = value;
            }
        }

        public static Size MapSizePixels
        {
            get
            {
                return mapSizePixels;
            }
            set
            {
                mapSizePixels = value;
            }
        }
        
        public static Player Player { get; set; }
        public static Entity PlayerEntity
        {
            get
            {
                // Null when no player has been set.
                return Player == null ? null : Player.Entity;
            }
        }

        /// <summary>
        /// 1 / 0.2 is 5, and ten million divided by 5 is 2,000,000 ticks, so the delay is 0.2 s.
        /// </summary>
        private static TimeSpan bulletDelay = TimeSpan.FromTicks((long)(10000000D / (1D / 0.2D)));
        /// <summary>
        /// 6,666,666 ticks come to about 0.67 s.
        /// </summary>
        private static TimeSpan invulnTime = TimeSpan.FromTicks(6666666L);

        public static TimeSpan BulletDelay
        {
            get
            {
                return bulletDelay;
            }
            set
            {
                bulletDelay = value;
            }
        }

        public static TimeSpan InvulnTime
        {
            get
            {
                return invulnTime;
            }
            set
            {
                invulnTime = value;
            }
        }

        private static double screenShakeScalar = 1;
        private static double screenShakeDistance = 1;
        private static bool hitstop = true;

        /// <summary>
        /// How strongly the camera shakes, as the player sets it; 0 turns shaking off.
        /// </summary>
        public static double ScreenShakeScalar
        {
            get
            {
                return screenShakeScalar;
            }
            set
            {
                screenShakeScalar = value;
            }
        }

        /// <summary>
        /// The largest shake offset, in pixels.
        /// </summary>
        public static double ScreenShakeDistance
        {
            get
            {
                return screenShakeDistance;
            }
            set
            {
                screenShakeDistance = value;
            }
        }

        /// <summary>
        /// Whether hits stop time for a few frames.
        /// </summary>
        public static bool Hitstop
        {
            get
            {
                return hitstop;
            }
            set
            {
                hitstop = value;
            }
        }

        /// <summary>
        /// Debug switches, all off by default.
        /// </summary>
        private static bool drawHitboxes = false;
        private static bool drawCollisionBoxes = false;
        private static bool godMode = false;

        public static bool DrawHitboxes
        {
            get
            {
                return drawHitboxes;
            }
            set
            {
                drawHitboxes = value;
            }
        }

        public static bool DrawCollisionBoxes
        {
            get
            {
                return drawCollisionBoxes;
            }
            set
            {
                drawCollisionBoxes = value;
            }
        }

        public static bool GodMode
        {
            get
            {
                return godMode;
            }
            set
            {
                godMode = value;
            }
        }
    }
}
