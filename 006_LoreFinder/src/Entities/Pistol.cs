/*
 * Defines a map-placed pickup that adds PlayerFlags.Pistol to Core.Player.Flags when a
 * player-controlled entity touches it. The map constructor sets it at the bottom centre of its
 * area and marks it persistent. Its JSON is parsed, but FromDynamicMap reads no settings from it.
 */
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
            return this;
        }

        public override void CollidedWidth(LoreFinder.Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);

            // Like the other pickups, only the player takes it, and only while it is visible.
            if (other.IsPlayerControlled && !Invisible)
                Core.Player.Flags.Add(PlayerFlags.Pistol);
        }
    }
}
