/*
 * Moves an entity through repeated leaps from its activation height along a clamped cosine. The
 * sprite is flipped each time the motion changes direction. One lava splash particle spawns each
 * time the entity crosses height 13, going either way. The arc is timed from the time and Y that
 * OnActivate stores.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class AIJump : BaseAI
    {
        public double JumpSpeedScalar { get; set; }

        public AIJump(Entity parent)
            : base(parent)
        {
            JumpSpeedScalar = 1.67;
            Parent.ApplyPhysics = false;
        }

        protected override IEnumerable<int> Routine()
        {
            double lastY = Parent.Y;
            bool spawnedParticle = false;
            while(true)
            {
                // At t=0, cos is 1, so d is 0 and Y sits 11 units above initialY. As cos falls to
                // 0, Y returns to initialY. While cos is negative, the clamp holds d at 1, so the
                // entity rests at initialY until the next period.
                double d = 1 - Calc.Clamp(Math.Cos((Time.Game - initialTime).TotalSeconds * 1.5d * JumpSpeedScalar), 0, 1);
                Parent.Y = initialY - (1 - d) * 11;
                // A growing Y means the entity is moving down. The first tick of each direction
                // sets Flipped and re-arms spawnedParticle, so each crossing gets exactly one
                // splash.
                if(lastY < Parent.Y)
                {
                    if(!Parent.Flipped)
                    {
                        Parent.Flipped = true;
                        spawnedParticle = false;
                    }
                    // Falling: splash once when Y reaches 13 or more.
                    if(Parent.Y >= 13 && !spawnedParticle)
                    {
                        Core.SpawnParticle(new Particle(Assets.Get<Sprite>(AssetType.LavaSplashSprite),
                            new Vector2(Parent.X, 13.25)));
                        spawnedParticle = true;
                    }
                }
                else
                {
                    if(Parent.Flipped)
                    {
                        Parent.Flipped = false;
                        spawnedParticle = false;
                    }
                    // Rising: splash once while Y is 13 or less.
                    if(Parent.Y <= 13 && !spawnedParticle)
                    {
                        Core.SpawnParticle(new Particle(Assets.Get<Sprite>(AssetType.LavaSplashSprite),
                            new Vector2(Parent.X, 13 + 0.375)));
                        spawnedParticle = true;
                    }
                }
                // The previous Y is the only way the next tick can tell the direction of travel.
                lastY = Parent.Y;

                yield return 1;
            }
        }

        public override void OnActivate()
        {
            initialTime = Time.Game;
            initialY = Parent.Y;
        }

        private TimeSpan initialTime;
        private double initialY;
    }
}
