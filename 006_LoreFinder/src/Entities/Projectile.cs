/*
 * The base for entities that fly straight, without gravity, and exist only temporarily. Each
 * update sets horizontal motion from Mirrored and ignores platforms. A projectile is removed on
 * any terrain hit. On touching an entity of the opposing side, or one that blocks projectiles, it
 * is removed unless the other entity is a projectile that cannot destroy it; only opposing sides
 * take damage.
 */
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Projectile : Entity
    {
        public int ProjectileDamage = 1;
        public Projectile(Vector2 position, bool mirrored, string animation, string type, bool allowPlaythrough = false)
            : base(position)
        {
            // HP is set to int.MaxValue, far above every damage amount in these files, so removal
            // comes through the collision handlers.
            HP = int.MaxValue;
            MaxHP = HP;
            Mirrored = mirrored;
            ApplyGravity = false;
            IsForeground = true;
            Temporary = true;
            Animator = new Animator(Core.Content.Load<AnimationAtlas>(animation));
            Animator.ChangeAnimation(type, allowPlaythrough);
            Speed *= 4;

            var frame = Animator.Frame;
            // The hitbox spans the frame converted to tiles, centred horizontally and ending at
            // the origin: an 8x4 pixel frame gives (-0.25, -0.25, 0.5, 0.25).
            HitboxOffset = new RectangleF(
                -frame.Region.Width / 2.0 / 16.0, -frame.Region.Height / 16.0,
                frame.Region.Width / 16.0, frame.Region.Height / 16.0);
            CollisionOffsetV = CollisionOffsetH = HitboxOffset;
            // This shifts the spawn point down by half the frame's height, so the spawn point ends
            // up at the sprite's vertical centre.
            Position = new Vector2(Position.X, Position.Y + frame.Region.Height / 2.0 / 16.0);
        }

        public override void Update(Maps.Map map)
        {
            // The motion is rebuilt on every update, so changes to Mirrored or Speed take effect
            // right away.
            MoveDirection = new Vector2(Mirrored ? -1 : 1, 0) * Speed;
            IgnorePlatforms = true;
            base.Update(map);
        }

        public override void CollidedWidth(Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);
            if ((IsFriendly && other.IsHostile) || (IsHostile && other.IsFriendly) || other.BlocksProjectiles)
            {
                // A projectile is removed by another projectile only if the other one allows it. A
                // bullet hitting a fireball is removed, since the fireball returns true, but a
                // fireball hitting a bullet survives.
                if ((other as Projectile) == null || (other as Projectile).CanDestroyProjectile(this))
                {
                    if (map != null)
                        map.RemoveEntity(this);

                    // Entities that only block projectiles, such as a FleshBlock, absorb the
                    // projectile without taking damage.
                    if ((IsFriendly && other.IsHostile) || (IsHostile && other.IsFriendly))
                        other.Damage(map, ProjectileDamage, false);
                }
            }
        }

        public override void CollidedWithTerrain(Maps.Map map, bool horizontal)
        {
            // Terrain removes the projectile on both horizontal and vertical contact.
            if (map != null)
                map.RemoveEntity(this);
        }

        public virtual bool CanDestroyProjectile(Projectile other)
        {
            return false;
        }
    }
}
