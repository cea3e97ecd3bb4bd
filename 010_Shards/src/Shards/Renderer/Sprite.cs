using System.Collections.Generic;
using Brivizo;

namespace Shards.Renderer {
    public class Sprite : Dictionary<int, SubTexture> {
        #region Constructors

        /// <summary>
        /// Defaults to a size of one when none is given.
        /// </summary>
        public Sprite()
            : this(1) {
        }

        public Sprite(int tileSize) {
            this.TileSize = tileSize;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the sprite for an animation, or the "default" sprite if
        /// that animation doesn't have a corresponding sprite.
        /// </summary>
        /// <param name="animation">Animation to retrieve sprite for.</param>
        /// <returns>The sprite.</returns>
        public SubTexture GetAnimation(Animations animation) {
            return GetAnimation((int)animation);
        }

        /// <summary>
        /// Missing animations fall back to Stand; Stand itself returns null when absent, which ends
        /// the recursion after at most one extra call.
        /// </summary>
        public SubTexture GetAnimation(int animation) {
            SubTexture sub;
            if (this.TryGetValue(animation, out sub))
                return sub;
            if (animation == (int)Animations.Stand)
                return null;
            return GetAnimation((int)Animations.Stand);
        }

        #endregion

        #region Properties

        public int TileSize { get; set; }

        #endregion
    }
}
