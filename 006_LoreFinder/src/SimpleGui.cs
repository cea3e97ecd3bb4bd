/*
 * Draws the player HUD: a row of hearts for HP and, once the Fireball flag is set, a book icon and
 * a mana bar after them. The whole group is centered horizontally over the map width. It is drawn
 * with its own SpriteBatch.
 */
using System;
using Brivizo;
using LoreFinder.GameImplementation.Entities.Characters;
using LoreFinderInterface;

namespace LoreFinder
{
    public class SimpleGui : IGui
    {
        private SubTexture heartFull, heartEmpty, book, manaBarBg, manaBar;

        private SpriteBatch batch;

        public SimpleGui()
        {
            heartFull = Assets.Get<SubTexture>(AssetType.LoreFinder_Graphics_HeartFull);
            heartEmpty = Assets.Get<SubTexture>(AssetType.LoreFinder_Graphics_HeartEmpty);
            book = Assets.Get<SubTexture>(AssetType.LoreFinder_Graphics_Book);
            manaBarBg = Assets.Get<SubTexture>(AssetType.LoreFinder_Graphics_ManaBarBg);
            manaBar = Assets.Get<SubTexture>(AssetType.LoreFinder_Graphics_ManaBar);

            batch = new SpriteBatch(Core.GraphicsDevice);
        }

        public void Render()
        {
            var p = Core.Player;

            var heartSpacing = 3;

            // Each heart stands for two HP. For example, MaxHP 6 gives 3 hearts and a width of 3
            // heart widths plus 2 gaps of 3 pixels.
            var hearts = p.Entity.MaxHP / 2;
            var heartsWidth = hearts * heartFull.Width + (hearts - 1) * heartSpacing;

            var manaXOffset = 12;
            var bookXOffset = 5;
            var yOffset = 5;

            // The width used for centering includes the book, its spacing and the mana bar only
            // when the Fireball flag is set, so the group stays centered in either case.
            var x = Calc.Round(Calc.Center(Core.MapSizePixels.Width, heartsWidth + (p.Flags.Contains(PlayerFlags.Fireball) ? manaXOffset + book.Width + bookXOffset + manaBarBg.Width : 0), CenterOptions.Floor));

            batch.Begin();

            for (var i = 0; i < hearts; i++)
            {
                // HP left for heart i. With HP 3, heart 0 sees 3 (full), heart 1 sees 1 (half) and
                // heart 2 sees -1 (empty).
                var hp = Core.Player.Entity.HP - i * 2;

                if (hp >= 2)
                    batch.Draw(heartFull, new Vector2(x, yOffset));
                else if (hp == 1)
                {
                    batch.Draw(heartEmpty, new Vector2(x, yOffset));

                    // A half heart draws the empty heart and then the lower half of the full heart
                    // over it. With a heart height of 8, clipHeight is 4 and rows 4 to 7 are drawn
                    // starting at yOffset + 4.
                    var clipHeight = Calc.Round(heartFull.Height / 2d);
                    batch.DrawSrc(heartFull, new RectangleF(0.0, clipHeight, heartFull.Width, heartFull.Height - clipHeight), new Vector2(x, yOffset + clipHeight));
                }
                else
                    batch.Draw(heartEmpty, new Vector2(x, yOffset));

                x += Calc.Round(heartFull.Width) + heartSpacing;
            }

            if (p.Flags.Contains(PlayerFlags.Fireball))
            {
                x += manaXOffset;

                // The book and the bar are centered vertically against the heart height so that
                // they line up with the hearts.
                batch.Draw(book, new Vector2(x, yOffset + Calc.Center(heartFull.Height, book.Height, CenterOptions.CenterLeftTop)));

                x += Calc.Round(book.Width) + bookXOffset;

                batch.Draw(manaBarBg, new Vector2(x, yOffset + Calc.Center(heartFull.Height, manaBarBg.Height, CenterOptions.CenterLeftTop)));

                // The fill's source width scales with p.Mana. For example, Mana 0.5 on a 40-pixel
                // bar shows 20 pixels. The fill is centered horizontally inside the background.
                batch.DrawSrc(manaBar, new RectangleF(0, 0, Calc.Round(p.Mana * manaBar.Width), manaBar.Height), new Vector2(x + Calc.Center(manaBarBg.Width, manaBar.Width, CenterOptions.CenterLeftTop), yOffset + Calc.Center(heartFull.Height, manaBar.Height, CenterOptions.CenterLeftTop)));

                // Places a 1-pixel marker at 15% of the bar width, rounded up. A 40-pixel bar puts
                // it 6 pixels in.
                var separatorOffset = Calc.Ceiling(0.15 * manaBar.Width);

                batch.DrawRectangle(new RectangleF(x + Calc.Center(manaBarBg.Width, manaBar.Width, CenterOptions.CenterLeftTop) + separatorOffset, yOffset + Calc.Center(heartFull.Height, manaBar.Height, CenterOptions.CenterLeftTop), 1, manaBarBg.Height), new Color(190, 21, 211));
            }

            batch.End();
        }
    }
}
