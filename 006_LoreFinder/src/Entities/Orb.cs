/*
 * A map-placed item whose touch ends the game. When a player-controlled entity touches a visible
 * orb, the Pickup base first removes it from the map, then Core.Player.EndGame is called. Orbs
 * created from map data sit at the middle of their area's bottom edge, are always marked Persists,
 * and may start invisible through the "invisible" JSON key.
 */
using System;
using Brivizo;
using LoreFinder.Maps;
using LoreFinderInterface;

namespace LoreFinder.Entities {
    public class Orb : Pickup, IMappable<Orb> {
        public Orb(Vector2 position) : base(position, "orb") {
        }

        public Orb(string name, string json, Rectangle area) : this(new Vector2(area.Left + area.Width / 2d, area.Bottom)) {
            if (json != null) {
                FromDynamicMap(DynamicMap.Parse(json));
            }
            Persists = true;
        }

        public Orb FromDynamicMap(dynamic map) {
            // While Invisible, the orb is neither drawn nor collected.
            if (DynamicMap.ContainsKey(map, "invisible")) Invisible = map.invisible;
            return this;
        }

        public dynamic ToDynamicMap() {
            throw new NotSupportedException();
        }

        public override void CollidedWidth(Map map, Entity other) {
            base.CollidedWidth(map, other);
            if (other.IsPlayerControlled && !Invisible) {
                Core.Player.EndGame();
            }
        }
    }
}
