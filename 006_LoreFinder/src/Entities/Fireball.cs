/*
 * A slower projectile that deals 3 damage and has a 15x12 pixel hitbox set toward one side of its
 * frame. On hitting a FleshBlock it removes that block, and it can remove any projectile that runs
 * into it.
 */
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Fireball : Projectile
    {
        public Fireball(Vector2 position, bool mirrored)
            : base(position, mirrored, "projectiles", "fireball")
        {
            ProjectileDamage = 3;
            Mirrored = mirrored;
            Speed *= 0.7;

            var frame = Animator.Frame;
            // Offsets are in tiles of 16 pixels. For a frame 32 pixels wide, the box's left edge
            // is at 0 when unmirrored and at -15/16 when mirrored, and the box is 15/16 wide in
            // both cases.
            HitboxOffset = new RectangleF(
                (Mirrored ? -frame.Region.Width / 2.0 + 1 : frame.Region.Width / 2.0 - 16) / 16.0, (-frame.Region.Height - 12.0) / 2.0 / 16.0, 15.0 / 16.0, 12.0 / 16.0);
            CollisionOffsetV = CollisionOffsetH = HitboxOffset;
        }

        public override void CollidedWidth(Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);
            // A FleshBlock is not hostile, so the base class only removes the fireball; this step
            // removes the block as well.
            if (other as FleshBlock != null)
            {
                if (map != null)
                    map.RemoveEntity(other);
            }
        }

        /// <summary>
        /// Returning true means any projectile that collides with a fireball is removed, while the
        /// fireball keeps flying.
        /// </summary>
        public override bool CanDestroyProjectile(Projectile other)
        {
            return true;
        }
    }
}
