/*
 * Passes the container's content, graphics device and input, plus asset lookup and the player's
 * mana and life, to code written against the game and GUI context interfaces.
 */
using Brivizo;
using Brivizo.Gui;
using LoreFinderInterface;
using LoreFinder.Graphics;

namespace LoreFinder.Gui
{
    public class GameContext : IGameContext, IGuiContext
    {
        private Container container;

        public GameContext(Container container)
        {
            this.container = container;
        }

        public ContentManager Content { get { return container.Content; } }
        public GraphicsDevice GraphicsDevice { get { return container.GraphicsDevice; } }
        public InputHandler Input { get { return container.Input; } }

        public T GetAsset<T>(AssetType type) where T : class
        {
            return Assets.Get<T>(type);
        }

        /// <summary>
        /// Returns -1 when there is no player.
        /// </summary>
        public double Mana { get { return Core.Player != null ? Core.Player.Mana : -1.0; } }
        /// <summary>
        /// Life is HP divided by MaxHP, so 30 of 40 HP gives 0.75. It is 0 when there is no player
        /// entity.
        /// </summary>
        public double Life { get { return Core.PlayerEntity != null ? (double)Core.PlayerEntity.HP / (double)Core.PlayerEntity.MaxHP : 0.0; } }
    }
}
