/*
 * Non-physics entity driven by AIBullet that can be stomped.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Ice : Entity
    {
        public Ice(string data, Rectangle area)
            : this(data, PositionFromArea(area))
        {
        }
        public Ice(string data, Vector2 pos)
            : base(Assets.Get<Sprite>(AssetType.IceSprite), data, pos)
        {
            ApplyPhysics = false;
        }

        /// <summary>
        /// A stomp kills it and adds Points, 244, to the score. Returning true reports that the
        /// stomp took effect.
        /// </summary>
        public override bool Stomped()
        {
            Die();
            Score.Value += Points;
            return true;
        }
        
        protected override BaseAI CreateAI()
        {
            return new AIBullet(this);
        }
        public override Entity Clone()
        {
            return new Ice(data, new Vector2(X, Y));
        }

        public override bool ApplyMovementPhysics
        {
            get { return false; }
        }

        public override int Points
        {
            get { return 2 * 122; }
        }
    }
}
