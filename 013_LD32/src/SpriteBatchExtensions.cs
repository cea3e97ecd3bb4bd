/*
 * Draws a texture scaled to the given height with its aspect ratio kept, at the text position's X
 * and vertically centred in the font's line height.
 */
using Brivizo;

namespace LD32
{
    public static class SpriteBatchExtensions
    {
        public static void DrawCentered(this SpriteBatch batch, Texture texture, Vector2 textPos, FontMetrics fontMetrics, double height)
        {
            batch.Draw(texture, new RectangleF(
                textPos.X,
                textPos.Y - fontMetrics.Ascent + (fontMetrics.Height - height) / 2,
                height / texture.Height * texture.Width,
                height), Color.White);
        }
    }
}
