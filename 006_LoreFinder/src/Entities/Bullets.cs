/*
 * Defines a pickup that can be built either from a position or from map data. The map-data
 * constructor places the pickup at the bottom centre of its area and passes any JSON to
 * FromDynamicMap.
 */
using Brivizo;
using LoreFinder.Graphics;
using LoreFinder.Tiles;
using LoreFinder.Liquids;
using LoreFinder.Drops;
using LoreFinder.Maps;

namespace LoreFinder.Entities
{
    public class Bullets : Pickup, IMappable<Bullets>
    {
        public Bullets(Vector2 position)
            : base(position, "bullets")
        {

        }

        public Bullets(string name, string json, Rectangle area)
            : this(new Vector2 (area.Left + area.Width / 2.0, area.Bottom))
        {
            if (json != null)
            {
                var dyn = DynamicMap.Parse(json);
                FromDynamicMap(dyn);
            }
        }

        public Bullets FromDynamicMap(dynamic map)
        {
            return this;
        }


        public override void CollidedWidth(Maps.Map map, Entity other)
        {
            base.CollidedWidth(map, other);
        }
    }

}
