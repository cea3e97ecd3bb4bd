/*
 * A flying hostile enemy. It ignores gravity and cannot stand on ground, and it moves and animates
 * at half the inherited rates. It hands its steering to a DiveAI anchored at its spawn point. The
 * map-loading constructor places it at the middle of its area's bottom edge and reads a corruption
 * threshold from optional JSON. Each Update runs the AI before the base physics, so AI changes to
 * movement take effect in the same frame. Terrain hits reach the base handler before the AI.
 */
using System;
using Brivizo;
using LoreFinder.AI;
using LoreFinder.Maps;
using LoreFinderInterface;

namespace LoreFinder.Entities {
    public class Beholder : Enemy, IMappable<Beholder>, ICorruptionBasedSpawn {
        DiveAI ai;

        public double BaseSpeed;
        public double BaseAnimationSpeed;
        public int CorruptionGreaterEqual { get; set; } = 0;

        public Beholder(Vector2 position) : base(position) {
            IsHostile = true;
            HP = 6;
            MaxHP = HP;
            ApplyGravity = false;
            CanBeOnGround = false;
            Animator = new LoreFinder.Graphics.Animator(Core.Content.Load<LoreFinder.Graphics.AnimationAtlas>("beholder"));
            Animator.ChangeAnimation("walk");
            TouchDamage = 2;
            Speed *= 0.5;
            Animator.Speed *= 0.5;
            // BaseSpeed and BaseAnimationSpeed record the values after halving. With the Entity
            // default speed of 0.1, BaseSpeed is 0.05.
            BaseSpeed = Speed;
            BaseAnimationSpeed = Animator.Speed;

            CollisionOffsetH = new RectangleF(-12d / 16d, -13d / 16d, 24d / 16d, 8d / 16d);
            CollisionOffsetV = new RectangleF(-5d / 16d, -16d / 16d, 10d / 16d, 14d / 16d);
            HitboxOffset = new RectangleF(-8d / 16d, -16d / 16d, 16d / 16d, 14d / 16d);
            ai = new DiveAI();
            // The AI's origin is taken from the position passed to this constructor.
            ai.Origin = Position;
        }

        public Beholder(string name, string json, Rectangle area) : this(new Vector2(area.Left + area.Width / 2d, area.Bottom)) {
            if (json != null) {
                FromDynamicMap(DynamicMap.Parse(json));
            } else {
                // Without JSON the threshold falls back to 4, not the property's initial 0.
                CorruptionGreaterEqual = 4;
            }
        }

        public Beholder FromDynamicMap(dynamic map) {
            // Only an explicit corruption_ge key overrides the threshold. JSON without that key
            // leaves it at 0.
            if (DynamicMap.ContainsKey(map, "corruption_ge")) CorruptionGreaterEqual = map.corruption_ge;
            return this;
        }

        public dynamic ToDynamicMap() {
            throw new NotSupportedException();
        }

        public override void Update(Map map) {
            ai.Update(this, map);
            base.Update(map);
        }

        public override void CollidedWithTerrain(Map map, bool horizontal) {
            base.CollidedWithTerrain(map, horizontal);
            ai.CollidedWithTerrain(this, map, horizontal);
        }
    }
}
