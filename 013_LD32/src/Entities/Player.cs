using Brivizo;
using System;

namespace LD32.Entities
{
    /// <summary>
    /// Bea, whom the player moves. She wears the hat she picked up last, drawn from the hat sheet
    /// of that hat.
    /// </summary>
    public class Player : Entity
    {
        public Player()
        {
        }

        public Player(LevelScene map, IncrementalID id, int tileX, int tileY)
            : base(map, id, tileX, tileY)
        {
            IsPlayer = true;
            Anims = Animations.PlayerAnims;
            HatAnims = Animations.HatAnims;
        }

        /// <summary>
        /// When the last step ended, so a step that follows it at once starts from there.
        /// </summary>
        public TimeSpan LastTime { get; set; }

        public override Entity CreateNew(LevelScene map, IncrementalID id)
        {
            return new Player(map, id, 0, 0);
        }

        protected override void MovedToTile(int x, int y)
        {
            LastTime = MoveStartTime + MoveDuration;
            base.MovedToTile(x, y);
        }
    }
}
