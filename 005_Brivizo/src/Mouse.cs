namespace Brivizo
{
    using System.Collections.Generic;

    /// <summary>
    /// Positions are plain public fields and nothing here updates them; LastX and LastY hold
    /// whatever values they were given on the previous frame.
    /// </summary>
    public class Mouse
    {
        /// <summary>
        /// Current X location of mouse.
        /// </summary>
        public int X;
        /// <summary>
        /// Last frame X location of mouse.
        /// </summary>
        public int LastX;
        /// <summary>
        /// Current X location of mouse, sub-pixel.
        /// </summary>
        public double RealTimeX;

        /// <summary>
        /// Current Y location of mouse.
        /// </summary>
        public int Y;
        /// <summary>
        /// Last frame Y location of mouse.
        /// </summary>
        public int LastY;
        /// <summary>
        /// Current Y location of mouse, sub-pixel.
        /// </summary>
        public double RealTimeY;

        /// <summary>
        /// Whether or not the mouse is in the bounds of the window.
        /// </summary>
        public bool InFrame;

        public MouseButton LeftButton { get { return leftButton; } }
        /// <summary>
        /// The five button objects are created once with the instance and never replaced, so
        /// references taken from the properties stay valid.
        /// </summary>
        private MouseButton leftButton = new MouseButton(MouseButtons.Left);

        public MouseButton MiddleButton { get { return middleButton; } }
        private MouseButton middleButton = new MouseButton(MouseButtons.Middle);

        public MouseButton RightButton { get { return rightButton; } }
        private MouseButton rightButton = new MouseButton(MouseButtons.Right);

        public MouseButton Button4 { get { return button4; } }
        private MouseButton button4 = new MouseButton(MouseButtons.Button4);

        public MouseButton Button5 { get { return button5; } }
        private MouseButton button5 = new MouseButton(MouseButtons.Button5);

        /// <summary>
        /// Buttons are always yielded in this fixed order, left, middle, right, 4, 5, and the
        /// sequence is rebuilt on each enumeration.
        /// </summary>
        public IEnumerable<MouseButton> Buttons
        {
            get
            {
                yield return LeftButton;
                yield return MiddleButton;
                yield return RightButton;
                yield return Button4;
                yield return Button5;
            }
        }

        /// <summary>
        /// The index is cast straight to MouseButtons; any value that is not one of the five
        /// members gives null, so callers must check.
        /// </summary>
        public MouseButton ButtonFromIndex(int index)
        {
            switch ((MouseButtons)index)
            {
                default: return null;
                case MouseButtons.Left: return LeftButton;
                case MouseButtons.Middle: return MiddleButton;
                case MouseButtons.Right: return RightButton;
                case MouseButtons.Button4: return Button4;
                case MouseButtons.Button5: return Button5;
            }
        }

        /// <summary>
        /// The bounds are half-open: x equal to Width or y equal to Height is outside, as is any
        /// negative coordinate.
        /// </summary>
        public static bool IsInFrame(int x, int y, GameContainer container)
        {
            return x >= 0 && y >= 0 && x < container.Width && y < container.Height;
        }

        /// <summary>
        /// A new Point is built from the integer X and Y on each read; the sub-pixel values are not
        /// used.
        /// </summary>
        public Point Location { get { return new Point(X, Y); } }
    }
}
