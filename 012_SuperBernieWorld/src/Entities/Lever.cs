/*
 * Static lever: unkillable, not an enemy, worth no points, and given no AI. It is not activated
 * automatically.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Lever : Entity
    {
        public Lever(string data, Rectangle area)
            : this(data, PositionFromArea(area))
        {
        }
        public Lever(string data, Vector2 pos)
            : base(Assets.Get<Sprite>(AssetType.LeverSprite), data, pos)
        {
            ApplyPhysics = false;
            CanBeKilled = false;

            DoNotAutoActivate = true;
        }

        /// <summary>
        /// One-way: nothing clears flipped, so once flipped the lever keeps drawing its moving
        /// frames.
        /// </summary>
        public void FlipLever()
        {
            flipped = true;
        }
        
        /// <summary>
        /// Standing frames before the flip, moving frames after.
        /// </summary>
        protected override SubTexture GetTex()
        {
            if (!flipped)
                return Sprite.GetStanding(frame);
            else
                return Sprite.GetMoving(frame);
        }
        protected override BaseAI CreateAI()
        {
            return null;
        }
        public override Entity Clone()
        {
            return new Lever(data, new Vector2(X, Y));
        }

        public override bool ApplyMovementPhysics
        {
            get { return false; }
        }
        public override int Points
        {
            get { return 0; }
        }

        public override bool IsEnemy
        {
            get { return false; }
        }

        private bool flipped;
    }
}
