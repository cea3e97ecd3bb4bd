/*
 * Defers pixel-font text drawing. Each QueueDraw variant wraps its arguments in a closure on one
 * static queue shared by every font. DrawQueued later runs those closures in the order they were
 * queued and empties the queue. ClearQueued drops them without drawing.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using LoreFinderInterface;

namespace LoreFinder
{
    /// <summary>
    /// Some extended functionality for Brivizo.PixelFont.
    /// </summary>
    public static class PixelFontExtensions
    {
        /// <summary>
        /// Static, so queued text from every font and caller is drawn together, first in first out.
        /// </summary>
        private static Queue<System.Action> drawCalls = new Queue<System.Action>();

        public static void QueueDraw(this PixelFont font, string text, int x, int y, Color color, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1)
        {
            // The lambda captures the font and all arguments at queue time, so changing them
            // afterwards does not alter what gets drawn.
            drawCalls.Enqueue(() => font.Draw(text, x, y, color, size, allowMarkup, visibleStartIndex, visibleEndIndex));
        }

        public static void QueueDraw(this PixelFont font, string text, Vector2 pos, Color color, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1)
        {
            drawCalls.Enqueue(() => font.Draw(text, pos, color, size, allowMarkup, visibleStartIndex, visibleEndIndex));
        }

        public static void QueueDrawAligned(this PixelFont font, string text, int x, int y, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1)
        {
            drawCalls.Enqueue(() => font.DrawAligned(text, x, y, color, hAlign, vAlign, size, allowMarkup, visibleStartIndex, visibleEndIndex));
        }

        public static void QueueDrawAligned(this PixelFont font, string text, Vector2 pos, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1)
        {
            drawCalls.Enqueue(() => font.DrawAligned(text, pos, color, hAlign, vAlign, size, allowMarkup, visibleStartIndex, visibleEndIndex));
        }

        public static void QueueDrawInto(this PixelFont font, string text, Rectangle area, Color color, HAlign hAlign, VAlign vAlign, int size = 1, bool allowMarkup = false, int visibleStartIndex = 0, int visibleEndIndex = -1, bool wrapped = true)
        {
            drawCalls.Enqueue(() => font.DrawInto(text, area, color, hAlign, vAlign, size, allowMarkup, visibleStartIndex, visibleEndIndex, wrapped));
        }

        public static void DrawQueued()
        {
            // Count is checked again on each pass, so a draw call that queues more text has that
            // text drawn in the same pass.
            while (drawCalls.Count > 0)
            {
                var call = drawCalls.Dequeue();
                call();
            }
        }

        public static void ClearQueued()
        {
            drawCalls.Clear();
        }
    }
}
