/*
 * One tile of liquid whose appearance and effect depend on the game's Corruption level. Below 2 it
 * shows water and is harmless. At 2 or more it shows acid and deals 2 damage to every entity
 * touching it, except the player while StoneSkin is set. It is drawn at 35% opacity and never
 * draws a hitbox.
 */
using System;
using System.Linq;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Liquid : Entity
    {
        public bool IsSurface;

        public Liquid(Vector2 position, bool isSurface)
            : base(position + new Vector2(0.5, 1))
        {
            HasPhysics = false;
            IsForeground = true;
            Persists = true;

            IsSurface = isSurface;
            Animator = new Animator(Core.Content.Load<AnimationAtlas>("liquid"));
            Animator.ChangeAnimation("water" + (IsSurface ? "surface" : ""));
            // The random phase is kept so that switching between water and acid resumes from the
            // same offset.
            offsetTime = TimeSpan.FromTicks((int)(Animator.CurrentAnimation.Duration.Ticks * random.NextDouble()));
            Animator.Update(offsetTime);
            HitboxOffset = new RectangleF(-0.5, -1, 1, 1);
            if (isSurface)
                HitboxOffset = new RectangleF(-0.5, -0.8, 1, 0.8);
        }

        public TimeSpan offsetTime;

        public override void Render(SpriteBatch batch, int viewX, int viewY)
        {
            if (Core.Player.Game.Corruption < 2)
            {
                var s = "water" + (IsSurface ? "surface" : "");
                // The animation is changed only when its name differs, so it is not restarted
                // every frame.
                if (Animator.CurrentAnimation.Name != s)
                {
                    Animator.ChangeAnimation(s);
                    Animator.Update(offsetTime);
                }
            }
            else
            {
                var s = "acid" + (IsSurface ? "surface" : "");
                if (Animator.CurrentAnimation.Name != s)
                {
                    Animator.ChangeAnimation(s);
                    Animator.Update(offsetTime);
                }
            }

            Color = Color.White * 0.35f;
            base.Render(batch, viewX, viewY);
        }
        public override void RenderHitbox(SpriteBatch batch, int viewX, int viewY)
        {
        }

        private static RNG random = new RNG();

        public override void CollidedWidth(Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);
            // Non-player entities are always damaged; the player is damaged only when the
            // StoneSkin flag is absent.
            if (Core.Player.Game.Corruption >= 2 && (!other.IsPlayerControlled || !Core.Player.Flags.Contains(PlayerFlags.StoneSkin)))
                other.Damage(map, 2, true);
        }
    }
}
