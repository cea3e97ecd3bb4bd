/*
 * A static background item sized from the current frame of its named atlas. It is removed from the
 * map when a visible player-controlled entity touches it, provided a map is given.
 */
using Brivizo;
using LoreFinder.Maps;
using LoreFinderInterface;

namespace LoreFinder.Entities {
    public class Pickup : Entity {
        public Pickup(Vector2 position, string animation) : base(position) {
            HasPhysics = false;
            IsBackground = true;
            Animator = new LoreFinder.Graphics.Animator(Core.Content.Load<LoreFinder.Graphics.AnimationAtlas>(animation));
            var fr = Animator.Frame;
            // Converts the frame region from pixels to map units. A 16 by 16 region gives the
            // rectangle (-0.5, -1, 1, 1), centred on Position with its bottom at Position.
            HitboxOffset = new RectangleF((-fr.Region.Width / 2d) / 16d, -fr.Region.Height / 16d, fr.Region.Width / 16d, fr.Region.Height / 16d);
        }

        public override void CollidedWidth(Map map, Entity other) {
            base.CollidedWidth(map, other);
            if(other.IsPlayerControlled && !Invisible) {
                if(map != null) {
                    map.RemoveEntity(this);
                }
            }
        }
    }
}
