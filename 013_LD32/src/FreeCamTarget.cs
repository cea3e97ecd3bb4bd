/*
 * A camera target with a free position held in two doubles. The camera reads the position as
 * CameraOffset, and tweens read and write the same X and Y through the position interfaces, so
 * tweening this object moves the camera.
 */
using Brivizo;
using Brivizo.Tweening;

namespace LD32
{
    public class FreeCamTarget : ICameraTarget, ITweenablePosition
    {
        public double X, Y;

        public Vector2 CameraOffset
        {
            get { return new Vector2(X, Y); }
        }

        public Vector2 Position
        {
            get { return new Vector2(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        /// <summary>
        /// Implemented explicitly because the class already has public fields named X and Y.
        /// </summary>
        double ITweenableXY.X
        {
            get { return X; }
            set { X = value; }
        }

        double ITweenableXY.Y
        {
            get { return Y; }
            set { Y = value; }
        }
    }
}
