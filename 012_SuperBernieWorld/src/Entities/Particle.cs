/*
 * One-shot sprite animation at a fixed point, such as the lava splash. Each Render advances Frame
 * by Speed (30) frames per second of game time. Once the whole frame index passes maxCount, it
 * sets Dead instead of drawing.
 */
using Brivizo;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Particle
    {
        public Sprite Sprite;
        public double Frame;

        public bool Dead;
        public Vector2 Position;
        public double Speed;

        public Particle(Sprite sprite, Vector2 position)
        {
            Sprite = sprite;
            Position = position;
            Speed = 30;
        }

        public void Render(SpriteBatch batch, Vector2 screen)
        {
            int maxCount;
            var frame = Sprite.GetStanding(Frame, out maxCount);
            // Moves the draw origin left by half the width and up by the full height, so Position
            // marks the bottom centre. Floored to whole pixels.
            screen = (screen - new Vector2((double)frame.Width / 2, (double)frame.Height)).Floor();
            if ((int)Calc.Floor(Frame) > maxCount)
            {
                Dead = true;
            }
            else
            {
                batch.Draw(frame, screen, Color.White, SpriteEffects.None, 0f);
            }
            Frame += Time.GameElapsed.TotalSeconds * Speed;
        }
    }
}
