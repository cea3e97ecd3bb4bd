/*
 * Converts the library's Point, PointF, Rectangle and RectangleF values into SDL_Rect structs for
 * SDL2 calls. Float coordinates are floored. Sizes taken from float edges are computed as the
 * floored far edge minus the floored origin, so rectangles that touch in float space also touch
 * after conversion. Integer sizes and integer points are copied unchanged, and the overloads given
 * no size set width and height to -1.
 */
using System;

using Brivizo.Audio;
using Brivizo.Util;

using SDL2;

namespace Brivizo.FNAEXT
{
    public static class FNAExtensions
    {
        public static SDL.SDL_Rect ToSDL2Rect(this PointF p, double width, double height)
        {
            SDL.SDL_Rect rect = new SDL.SDL_Rect();
            rect.x = (int)Math.Floor(p.X);
            rect.y = (int)Math.Floor(p.Y);
            // Width comes from the floored right edge, not the truncated width: X=1.6 with width
            // 2.0 gives x=1, floor(3.6)=3, w=2.
            rect.w = (int)(Math.Floor(p.X + width)) - rect.x;
            rect.h = (int)(Math.Floor(p.Y + height)) - rect.y;
            return rect;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this PointF p, int width, int height)
        {
            SDL.SDL_Rect rect = new SDL.SDL_Rect();
            rect.x = (int)Math.Floor(p.X);
            rect.y = (int)Math.Floor(p.Y);
            // Integer sizes are copied as given and not adjusted for the floored origin.
            rect.w = width;
            rect.h = height;
            return rect;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this PointF p)
        {
            SDL.SDL_Rect rect = new SDL.SDL_Rect();
            rect.x = (int)Math.Floor(p.X);
            rect.y = (int)Math.Floor(p.Y);
            // Width and height are not derived from the point; both are set to -1.
            rect.w = -1;
            rect.h = -1;
            return rect;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this Point p, int width, int height)
        {
            SDL.SDL_Rect rect = new SDL.SDL_Rect();
            rect.x = p.X;
            rect.y = p.Y;
            rect.w = width;
            rect.h = height;
            return rect;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this Point p)
        {
            SDL.SDL_Rect rect = new SDL.SDL_Rect();
            rect.x = p.X;
            rect.y = p.Y;
            rect.w = -1;
            rect.h = -1;
            return rect;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this RectangleF rect)
        {
            SDL.SDL_Rect r = new SDL.SDL_Rect();
            r.x = (int)Math.Floor(rect.Left);
            r.y = (int)Math.Floor(rect.Top);
            // Left 0.5 and Right 3.2 give x=0 and w=3, covering every pixel the float rectangle
            // touches from its floored origin.
            r.w = (int)(Math.Floor(rect.Right)) - r.x;
            r.h = (int)(Math.Floor(rect.Bottom)) - r.y;
            return r;
        }

        public static SDL.SDL_Rect ToSDL2Rect(this Rectangle rect)
        {
            SDL.SDL_Rect r = new SDL.SDL_Rect();
            // Integer rectangles map field for field with no rounding.
            r.x = rect.Left;
            r.y = rect.Top;
            r.w = rect.Width;
            r.h = rect.Height;
            return r;
        }
    }
}

// The usings above name these namespaces; nothing of them is called here.
namespace Brivizo.Audio { }
namespace Brivizo.Util { }
