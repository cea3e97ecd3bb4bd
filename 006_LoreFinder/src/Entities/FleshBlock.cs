/*
 * A static background block, one tile in size, that stops projectiles. It pushes any colliding
 * entity out sideways by reusing the tile solver with its own hitbox.
 */
using System;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class FleshBlock : Entity
    {
        public FleshBlock(Vector2 position)
            : base(position + new Vector2(0.5, 1))
        {
            HasPhysics = false;
            IsBackground = true;
            Persists = true;
            BlocksProjectiles = true;
            Animator = new Animator(Core.Content.Load<AnimationAtlas>("flesh"));
            // Each block starts at a random point in its animation, drawn from a shared static
            // RNG, so neighbouring blocks do not animate in step.
            var offsetTime = TimeSpan.FromTicks((int)(Animator.CurrentAnimation.Duration.Ticks * random.NextDouble()));
            Animator.Update(offsetTime);
            HitboxOffset = new RectangleF(-0.5, -1, 1, 1);
        }

        private static RNG random = new RNG();

        public override void CollidedWidth(Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);
            Collisions.SolveX(other, Hitbox);
        }
    }
}
