/*
 * A walking enemy whose movement comes from an HWalkAI that is updated before the base entity
 * update and told about terrain hits. When built from map data it reads a corruption threshold and
 * an optional miniboss flag. A miniboss captures its position and speed so that RestoreState can
 * put it back. Turn switches it, at most once, to a tougher form that can throw fireballs.
 */
using System;
using System.Linq;
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.AI;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Cultist : Enemy, IMappable<Cultist>, ICorruptionBasedSpawn, ITurnable
    {
        public int CorruptionGreaterEqual { get; set; }

        private bool turned = false;
        public Cultist(Vector2 position)
            : base(position)
        {
            IsHostile = true;
            HP = 3;
            MaxHP = HP;
            // Walking speed is two-thirds of the base speed, and the animation is slowed by the
            // same factor to match.
            Speed = Speed * 2.0 / 3.0;
            Animator = new Animator(Core.Content.Load<AnimationAtlas>("cultist"));
            Animator.Speed = 2.0 / 3.0;
            ai = new HWalkAI();
        }

        public Cultist(string name, string json, Rectangle area)
            : this(new Vector2(area.Left + area.Width / 2.0, area.Bottom))
        {
            if (json != null)
            {
                var dyn = DynamicMap.Parse(json);
                FromDynamicMap(dyn);
            }
            else
                CorruptionGreaterEqual = 2;
        }

        public Cultist FromDynamicMap(dynamic map)
        {
            if (DynamicMap.ContainsKey(map, "corruption_ge"))
                CorruptionGreaterEqual = (int)(map.corruption_ge);

            // Because this check runs after corruption_ge, a miniboss always ends with threshold
            // 0. The saved speed already includes the constructor's two-thirds scaling.
            if (DynamicMap.ContainsKey(map, "miniboss"))
            {
                CorruptionGreaterEqual = 0;
                ai.CanWalk = false;
                HP = 35;
                MaxHP = HP;
                Persists = true;
                savedPos = Position;
                savedSpeed = Speed;
            }
            return this;
        }

        public override void RestoreState()
        {
            // A living cultist gets back the miniboss HP, its saved position and speed, and the
            // normal sprite. The turned flag is not cleared, so a later Turn does nothing.
            if (HP > 0)
            {
                CorruptionGreaterEqual = 0;
                ai.CanWalk = false;
                HP = 35;
                MaxHP = HP;
                Persists = true;
                Position = savedPos;
                Animator = new Animator(Core.Content.Load<AnimationAtlas>("cultist"));
                Speed = savedSpeed;
                Animator.Speed = 2.0 / 3.0;
            }
        }

        private LoreFinder.AI.HWalkAI ai;
        Vector2 savedPos;
        double savedSpeed;

        public override void Update(Maps.Map map)
        {
            if (ai != null)
            {
                ai.Update(this, map);
            }
            base.Update(map);
        }

        public override void CollidedWithTerrain(Maps.Map map, bool horizontal)
        {
            base.CollidedWithTerrain(map, horizontal);
            if (ai != null)
            {
                ai.CollidedWithTerrain(map, horizontal);
            }
        }

        public void Turn(bool force)
        {
            // With force set, the corruption check of 3 or more is bypassed; turned limits this to
            // once. MaxHP is raised to at least 9, so a normal cultist goes from 3 to 9 and a
            // miniboss stays at 35, and HP is then refilled.
            if ((force || Core.Player.Game.Corruption >= 3) && !turned)
            {
                MaxHP = Math.Max(MaxHP, 9);
                HP = MaxHP;
                Animator = new Animator(Core.Content.Load<AnimationAtlas>("turned"));
                Speed *= 1.3;
                Animator.Speed *= 1.3;
                ai.CanFireball = true;
                turned = true;
            }
        }

        public LoreFinder.AI.HWalkAI AI
        {
            get
            {
                return ai;
            }
        }
    }
}
