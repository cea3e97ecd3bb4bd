using System;
using LoreFinder.Graphics;
using Brivizo;

namespace LoreFinder.Entities
{
    public class Pistol : Pickup, IMappable<Pistol>
    {
        public Pistol(Vector2 position)
            : base(position, "pistol")
        {
        }

        public Pistol(string name, string json, Rectangle area)
            : this(new Vector2(area.Left + area.Width / 2, area.Bottom))
        {
            if (json != null)
            {
                dynamic data = DynamicMap.Parse(json);
                FromDynamicMap(data);
            }

            Persists = true;
        }

        public Pistol FromDynamicMap(dynamic map)
        {
            // No map properties are read, so any json passed in has no effect.
            return this;
        }

        public override void CollidedWidth(LoreFinder.Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);

            // Unlike the other pickups, this adds the flag for any colliding entity, not only the
            // player-controlled one, and without an Invisible check.
            Core.Player.Flags.Add(PlayerFlags.Pistol);
        }
    }
}
