/*
 * A base scene that draws a repeating, diagonally scrolling tiled background and cycles through
 * five tile textures. RenderBackground keeps its timing state (lastSwap, swapping, style) across
 * calls, so a subclass must call it every frame. It shows one style for 5 seconds, then spends 1
 * second fading the next style in over it, then advances style. Passing updateOnly as true
 * advances this timing without drawing anything.
 */
using System;

using Brivizo;

namespace LD32
{
	public class TileBgScene : Scene
	{
		private Texture[] bgTiles;
		private int bgScale, style;
        private TimeSpan? lastSwap;
        private bool swapping;
        private bool swapStyles = true;

		/// <summary>
		/// The base scene is given 1, while the requested scale is kept as bgScale, the
		/// magnification of the background texels.
		/// </summary>
		public TileBgScene(Game game, int scale = 2)
			: base(game, 1)
		{
			bgTiles = new Texture[] {
				game.Content.LoadTexture("bgtiles01.png", true, true, true),
				game.Content.LoadTexture("bgtiles02.png", true, true, true),
				game.Content.LoadTexture("bgtiles03.png", true, true, true),
				game.Content.LoadTexture("bgtiles04.png", true, true, true),
				game.Content.LoadTexture("bgtiles05.png", true, true, true)
			};

			bgScale = scale;
		}

		protected virtual void RenderBackground(SpriteBatch batch, TimeSpan time,
			int width, int height, bool updateOnly = false)
		{
            // The first call anchors the timer, so the first swap comes 5 seconds after rendering
            // starts.
            if (!lastSwap.HasValue)
                lastSwap = time;

            double swapPercent = 0.0;
            if (swapStyles)
            {
                if (!swapping)
                {
                    // Once the 5-second idle period has passed, fading begins and the clock
                    // restarts.
                    if (time - lastSwap.Value > TimeSpan.FromSeconds(5.0))
                    {
                        // We need to swap styles!
                        swapping = true;
                        lastSwap = time;
                    }
                } else
                {
                    // The fade fraction is the number of seconds since fading began, clamped to
                    // 0..1. For example, 0.4 s draws the next style at 40% opacity. At 1 the style
                    // advances, wrapping within bgTiles.Length.
                    swapPercent = (time - lastSwap.Value).TotalSeconds;
                    swapPercent = Calc.Clamp(swapPercent, 0.0, 1.0);
                    if (swapPercent >= 1.0)
                    {
                        // Swap it!

                        swapping = false;
                        style = Calc.Wrap(style + 1, bgTiles.Length);
                        lastSwap = time;
                    }
                }
            }

			if (!updateOnly)
			{
				// Background
				batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Repeat, null);
				// The source offset moves one whole tile every 2*bgScale seconds and is taken
				// modulo the tile size. The source size is width/bgScale by height/bgScale, so
				// each texel covers bgScale pixels; for example, 1280 wide at scale 2 samples 640
				// texels. Repeat wrapping tiles the source across the screen.
				batch.DrawSrc(
					bgTiles[style],
					new RectangleF(
						(time.TotalSeconds) / (2 * bgScale) * bgTiles[style].Width
							% bgTiles[style].Width * -1,
						(time.TotalSeconds) / (2 * bgScale) * bgTiles[style].Height
							% bgTiles[style].Height * -1,
						width / bgScale,
						height / bgScale
					),
					new RectangleF(0.0, 0.0, width, height),
					Color.White
				);

                // Second one, if swapping...
                if (swapping && swapPercent > 0.0)
                {
                    // The next style is drawn on top with its alpha scaled by swapPercent, which
                    // cross-fades the two styles.
                    int next = Calc.Wrap(style + 1, bgTiles.Length);

                    batch.DrawSrc(
                        bgTiles[next],
                        new RectangleF(
                            (time.TotalSeconds) / (2 * bgScale) * bgTiles[next].Width
                                % bgTiles[next].Width * -1,
                            (time.TotalSeconds) / (2 * bgScale) * bgTiles[next].Height
                                % bgTiles[next].Height * -1,
                            width / bgScale,
                            height / bgScale
                        ),
                        new RectangleF(0.0, 0.0, width, height),
                        Color.White * swapPercent
                    );
                }

				batch.End();
			}
		}

		#region Getters and Setters
		public int BgScale
		{
			get
			{
				return bgScale;
			}

			set
			{
				bgScale = value;
			}
		}

        /// <summary>
        /// Setting this to false stops the cycling and keeps the current style.
        /// </summary>
        public bool SwapStyles
        {
            get
            {
                return swapStyles;
            }

            set
            {
                swapStyles = value;
            }
        }

		/// <summary>
		/// Index into bgTiles for the base layer.
		/// </summary>
		public int Style
		{
			get
			{
				return style;
			}

			set
			{
				style = value;
			}
		}
		#endregion
	}
}
