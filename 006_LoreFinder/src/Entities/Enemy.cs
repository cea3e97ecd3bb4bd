/*
 * Base class for hostile entities. Any friendly or player-controlled entity it touches takes
 * TouchDamage, and passing true gives even non-player victims invulnerability frames.
 */
using Brivizo;
using LoreFinder.Maps;
using LoreFinderInterface;

namespace LoreFinder.Entities {
    public class Enemy : Entity {
        public int TouchDamage = 2;
        public Enemy(Vector2 position) : base(position) {
        }

        public override void CollidedWidth(Map map, Entity other) {
            base.CollidedWidth(map, other);
            if(other.IsFriendly || other.IsPlayerControlled) {
                other.Damage(map, TouchDamage, true);
            }
        }
    }
}
