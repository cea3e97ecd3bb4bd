/*
 * A passive entity that only shows one of several character animation sets and otherwise behaves
 * as a plain Entity, adding nothing to its saved state.
 */
using Brivizo;
using System.Collections.Generic;

namespace LD32.Entities
{
    public class Dummy : Entity
    {
        public Dummy()
        {
        }

        /// <summary>
        /// Types 0 to 4 choose the set; any other type leaves Anims null, and Entity.Update then
        /// skips animation.
        /// </summary>
        public Dummy(LevelScene map, int type, IncrementalID id, int tileX, int tileY)
            : base(map, id, tileX, tileY)
        {
            switch (type)
            {
                case 0: Anims = Animations.GuardAnims; break;
                case 1: Anims = Animations.JailedFabAnims; break;
                case 2: Anims = Animations.KingAnims; break;
                case 3: Anims = Animations.QueenAnims; break;
                case 4: Anims = Animations.MysteryAnims; break;
            }
        }

        /// <summary>
        /// Type 0 is only a placeholder, because FromState overwrites Anims from the saved state.
        /// </summary>
        public override Entity CreateNew(LevelScene map, IncrementalID id)
        {
            return new Dummy(map, 0, id, 0, 0);
        }

        public override Dictionary<string, object> ToState()
        {
            var d = base.ToState();
            return d;
        }

        public override void FromState(Dictionary<string, object> map)
        {
            base.FromState(map);
        }
    }
}
