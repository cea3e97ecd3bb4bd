/*
 * Defines a map-placed pickup that refills a player-controlled entity's HP to its MaxHP on
 * contact, unless the map data made it invisible. The map constructor sets it at the bottom centre
 * of its area, reads optional JSON settings and marks it persistent.
 */
using LoreFinder.Graphics;
using Brivizo;

namespace LoreFinder.Entities
{
    public class Elixir : Pickup, IMappable<Elixir>
    {
        public Elixir(Vector2 position)
            : base(position, "elixir")
        {
        }

        public Elixir(string name, string json, Rectangle area)
            : this(new Vector2(area.Left + area.Width / 2, area.Bottom))
        {
            if (json != null)
            {
                dynamic data = DynamicMap.Parse(json);
                FromDynamicMap(data);
            }

            Persists = true;
        }

        public Elixir FromDynamicMap(dynamic map)
        {
            if (DynamicMap.ContainsKey(map, "invisible"))
                Invisible = (bool)map.invisible;

            return this;
        }

        public override void CollidedWidth(LoreFinder.Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);

            if (other.IsPlayerControlled && !Invisible)
            {
                other.HP = other.MaxHP;
            }
        }
    }
}
