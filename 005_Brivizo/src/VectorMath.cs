/*
 * Provides 2D angle helpers and a 3D rotation matrix built from a direction, using OpenTK vectors.
 * GetRotation takes the Atan2 angle of a vector and shifts it by a quarter, half or three-quarter
 * turn for origins other than Left, passing the result through Calc.Wrap with bounds -π and π.
 * AngleBetween builds on it, while the Acos-based helpers return unsigned angles.
 */
using System;
using OpenTK;

namespace Brivizo
{
    public static class VectorMath
    {
        /// <summary>
        /// These are float copies of the angles, so the float rounding of π carries into every sum
        /// that uses them.
        /// </summary>
        static float ninetyDegrees = (float)(Math.PI/2);
        static float oneEightyDegrees = (float)Math.PI;
        static float twoSeventyDegrees = (float)(3f*Math.PI/2f);
        static float piFloat = (float) Math.PI;

        /// <summary>
        /// Left measures from +X and falls through to plain Atan2; for example, (0,1) gives π/2
        /// from Left, and 3π/2 is added to reach 2π before Calc.Wrap for Top.
        /// </summary>
        public static double GetRotation(this Vector2 vector, RotationOrigin origin)
        {
            switch (origin)
            {
                case RotationOrigin.Left:
                    break;
                case RotationOrigin.Right:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + oneEightyDegrees, -Math.PI, Math.PI);
                case RotationOrigin.Top:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + twoSeventyDegrees, -Math.PI, Math.PI);
                case RotationOrigin.Bottom:
                    return Calc.Wrap(Math.Atan2(vector.Y, vector.X) + ninetyDegrees, -Math.PI, Math.PI);
            }
            return Math.Atan2(vector.Y, vector.X);
        }

        public static Vector2 RotateVector(Vector2 vector, double angle)
        {
            return Vector2.Transform(vector, Matrix4.CreateRotationZ((float) angle));
        }

        public static double AbsAngleBetween(Vector2 v1, Vector2 v2)
        {
            // Dividing by both lengths lets the inputs be any length, but a zero-length vector
            // makes the ratio 0/0 and the result NaN.
            return Math.Acos(Vector2.Dot(v1, v2) / (v1.Length() * v2.Length()));
        }

        public static double AbsAngleBetweenUnit(Vector2 v1, Vector2 v2)
        {
            // Both inputs must already be unit length, since no division by length is done.
            return Math.Acos(Vector2.Dot(v1, v2));
        }

        public static double AngleBetween(Vector2 v1, Vector2 v2)
        {
            var r1 = v1.GetRotation(RotationOrigin.Left);
            var r2 = v2.GetRotation(RotationOrigin.Left);

            // Signed difference of the two rotations; for example, r1 = 3 and r2 = -3 give a raw 6
            // radians before wrapping.
            return Calc.Wrap(r1-r2, (double)-piFloat, (double)piFloat);
        }

        public static Matrix4 MatrixFromVector(Vector3 vector, Vector3 up)
        {
            Vector3 axis;
            float angle;
            // When vector equals -up the cross product is zero, so a half turn about an axis
            // perpendicular to up is used instead.
            if (vector != -up)
            {
                axis = Vector3.Cross(up, vector);
                // Acos of the dot product is the angle only when up and vector are both unit
                // length.
                angle = (float) Math.Acos(Vector3.Dot(up, vector));
            } else
            {
                // Crosses with X unless up lies close to X, in which case Y is used, so the helper
                // axis is never nearly parallel to a unit up vector.
                axis = Vector3.Cross(up, Math.Abs(up.X) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0));
                angle = oneEightyDegrees;
            }
            return Matrix4.CreateFromAxisAngle(axis, angle);
        }
    }
}
