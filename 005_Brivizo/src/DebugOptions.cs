/*
 * Groups debug settings; a new instance has OpenGL debugging disabled, with Interval frequency and
 * a one-second interval preset.
 */
using System;

namespace Brivizo
{
    public class DebugOptions
    {
        public DebugOptions()
        {
            OpenGL = new OpenGLDebugOptions
            {
                Debug = false,
                Frequency = OpenGLDebugFrequency.Interval,
                Interval = TimeSpan.FromSeconds(1),
            };
        }

        public OpenGLDebugOptions OpenGL { get; set; }
    }
}
