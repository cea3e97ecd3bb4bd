/*
 * Draws a background decoration that switches to its "evil" animation once the game's Corruption
 * is above zero, then nudges its drawing one step toward the player's hitbox centre on each axis.
 * Update works out the per-axis offsets, and Render applies them. The map constructor stores the
 * area, and Update measures from that area's centre.
 */
using System;
using LoreFinder.Graphics;
using Brivizo;

namespace LoreFinder.Entities
{
    public class Eyes : Entity, IMappable<Eyes>
    {
        RectangleF area;
        int xOffset, yOffset;

        public Eyes(Vector2 position)
            : base(position)
        {
            HasPhysics = false;
            IsBackground = true;
            Animator = new Animator(Core.Content.Load<AnimationAtlas>("eyes"));
            HitboxOffset = RectangleF.Empty;
            Persists = true;
        }

        public override void Update(LoreFinder.Maps.Map map)
        {
            // Checking the current name means the switch happens once, not on every update.
            if (Core.Player.Game.Corruption > 0 && Animator.CurrentAnimation.Name != "evil")
            {
                Animator.ChangeAnimation("evil", false);
            }

            base.Update(map);

            if (Animator.CurrentAnimation.Name == "evil" && Core.PlayerEntity != null)
            {
                // This is the direction from the area's centre to the player's hitbox centre. It
                // is normalized to unit length, so the thresholds below test direction and ignore
                // distance.
                Vector2 dist = ((new Vector2(Core.PlayerEntity.Hitbox.Left + Core.PlayerEntity.Hitbox.Width / 2, Core.PlayerEntity.Hitbox.Top + Core.PlayerEntity.Hitbox.Height / 2)) - (new Vector2(area.Left + area.Width / 2, area.Top + area.Height / 2))).Normalize();

                // An axis moves only when its component is larger than 0.42 either way. A player
                // straight to the right, (1, 0), gives xOffset 1 and yOffset 0. A diagonal (0.71,
                // 0.71) gives 1 on both axes.
                if (dist.X < -0.42)
                {
                    xOffset = -1;
                }
                else if (dist.X > 0.42)
                {
                    xOffset = 1;
                }
                else
                {
                    xOffset = 0;
                }

                if (dist.Y < -0.42)
                {
                    yOffset = -1;
                }
                else if (dist.Y > 0.42)
                {
                    yOffset = 1;
                }
                else
                {
                    yOffset = 0;
                }
            } else
            {
                // Before corruption, or with no player entity, the eyes sit centred.
                xOffset = yOffset = 0;
            }
        }

        public Eyes(string name, string json, Rectangle area)
            : this(new Vector2(area.Left + area.Width / 2, area.Bottom))
        {
            if (json != null)
            {
                dynamic data = DynamicMap.Parse(json);
                FromDynamicMap(data);
            }

            Animator.ChangeAnimation("eyes", false);
            this.area = (RectangleF)area;
        }

        public Eyes FromDynamicMap(dynamic map)
        {
            return this;
        }

        public override void Render(SpriteBatch batch, int viewX, int viewY)
        {
            // The offset changes only the view origin passed to the base render, so the entity's
            // stored position never moves.
            base.Render(batch, viewX - xOffset, viewY - yOffset);
        }

        public override void RenderHitbox(SpriteBatch batch, int viewX, int viewY)
        {
        }
    }
}
