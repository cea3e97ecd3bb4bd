/*
 * Animates a screen wipe: after Begin records a start time, each Draw moves a 64-pixel animated
 * band down the screen over five seconds, filling the area above it with a stretched top texture.
 * The band cycles through six textures every tenth of a second. Once it passes the bottom, Done is
 * set and later calls draw only the full top texture.
 */
using Brivizo;
using System;
using System.Collections.Generic;

namespace LD32
{
    public class ColorWipe
    {
        int width, height;
        Texture top;
        List<Texture> bottom;
        public bool Done { get; set; }
        private TimeSpan duration = TimeSpan.FromSeconds(5);
        private TimeSpan frameDuration = TimeSpan.FromSeconds(0.1);

        public ColorWipe(ContentManager content, int width, int height)
        {
            // The extra 64 rows let the band travel fully past the bottom edge before the wipe
            // counts as finished.
            this.height = height + 64;
            this.width = width;

            top = content.LoadTexture("colorwavea.png", true);
            bottom = new List<Texture>();
            for (int i = 0; i < 6; i++)
            {
                bottom.Add(content.LoadTexture("colorwave" + i + ".png", true));
            }
        }

        TimeSpan startTime;
        TimeSpan lastTime;
        TimeSpan frameTime;
        int frame;
            

        public void Begin(TimeSpan time)
        {
            startTime = time;
        }
        

        public void Draw(SpriteBatch batch, TimeSpan time)
        {
            var tint = new Color(192, 192, 192, 128);

            if (Done)
            {
                batch.DrawSrc(top, new RectangleF(0, 0, width, height), new RectangleF(0, 0, width, height), tint);
                return;
            }

            var delta = time - startTime;

            var r = delta.Divide(duration);

            var py = (int)Calc.Lerp(0, height, r);

            frameTime += time - lastTime;
            lastTime = time;

            // A long gap, such as the first call with lastTime still zero, advances at most ten
            // frames.
            if (frameTime.TotalSeconds > 1)
                frameTime = TimeSpan.FromSeconds(1);

            if (py <= 0)
                return;

            while (frameTime >= frameDuration)
            {
                frameTime -= frameDuration;
                frame = Calc.Wrap(frame + 1, 6);
            }

            if (py > 64)
                batch.DrawSrc(top, new RectangleF(0, 0, width, 16), new RectangleF(0, 0, width, py - 64), tint);
            batch.DrawSrc(bottom[frame], new RectangleF(0, 0, width, 64), new RectangleF(0, py - 64, width, 64), tint);

            Done = py >= height;
        }
    }
}
