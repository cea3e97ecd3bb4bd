/*
 * Defines a map-placed pickup that calls Core.Player.SetCorruption with its Index and true when a
 * player-controlled entity touches it while visible. The map constructor sets it at the area's
 * bottom centre, reads its JSON and marks it persistent.
 */
using System;
using LoreFinder.Graphics;
using Brivizo;

namespace LoreFinder.Entities
{
    public class Lore : Pickup, IMappable<Lore>
    {
        public int Index;

        public Lore(Vector2 position)
            : base(position, "lore")
        {
        }

        public Lore(string name, string json, Rectangle area)
            : this(new Vector2(area.Left + area.Width / 2, area.Bottom))
        {
            dynamic data = DynamicMap.Parse(json);
            FromDynamicMap(data);

            Persists = true;
        }

        public Lore FromDynamicMap(dynamic map)
        {
            if (DynamicMap.ContainsKey(map, "invisible"))
                Invisible = (bool)map.invisible;

            // Index has no ContainsKey check, unlike invisible, so the JSON must supply it.
            Index = (int)map.index;

            return this;
        }

        public override void CollidedWidth(LoreFinder.Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);

            if (other.IsPlayerControlled && !Invisible)
            {
                Core.Player.SetCorruption(Index, true);
            }
        }
    }
}
