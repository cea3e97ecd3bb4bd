using System.Runtime.CompilerServices;

namespace Brivizo
{
    /// <summary>
    /// Reference type around OpenTK's quaternion struct, so every holder of an instance sees
    /// changes made through X, Y, Z and W.
    /// </summary>
    public class Quaternion
    {

        [PreserveName]
        private OpenTK.Quaternion quat;


        public Quaternion()
        {
            // Components (0, 0, 0, 1) form the identity rotation, so a new instance leaves
            // orientation unchanged.
            quat = new OpenTK.Quaternion(0f, 0f, 0f, 1f);
        }

        public Quaternion(float x, float y, float z, float w)
        {
            quat = new OpenTK.Quaternion(x, y, z, w);
        }



        /// <summary>
        /// The casts convert each Vector3 component to float, the type OpenTK's quaternion stores.
        /// </summary>
        public Quaternion(Vector3 v, float w) : this((float)v.X, (float)v.Y, (float)v.Z, w)
        {

        }


        /// <summary>
        /// The struct is copied into the field, so later edits to the caller's copy do not reach
        /// this instance.
        /// </summary>
        internal Quaternion(OpenTK.Quaternion quat)
        {
            this.quat = quat;
        }


        #region Static
        #region Inverse

        /// <summary>
        /// Constructs an inverted instance of the given Quaternion.
        /// </summary>
        /// <param name="quat">The quaternion to invert.</param>
        /// <returns>The inverted quaternion.</returns>
        public static Quaternion Inverse(Quaternion quat)
        {
            // A null argument throws NullReferenceException when its field is read.
            OpenTK.Quaternion q;
            OpenTK.Quaternion.Invert(ref quat.quat, out q);
            return new Quaternion(q);
        }

        /// <summary>
        /// Construct an inverted instance of the given Quaternion.
        /// </summary>
        /// <param name="quat">The quaternion to invert.</param>
        /// <param name="result">The inverted quaternion.</param>
        public static void Inverse(ref Quaternion quat, out Quaternion result)
        {
            OpenTK.Quaternion q;
            OpenTK.Quaternion.Invert(ref quat.quat, out q);
            result = new Quaternion(q);
        }

        #endregion

        #region Multiply

        /// <summary>
        /// Multiplies two instances.
        /// </summary>
        /// <param name="left">The left instance.</param>
        /// <param name="right">The right instance.</param>
        /// <returns>The result of the operation.</returns>
        public static Quaternion Multiply(Quaternion left, Quaternion right)
        {
            OpenTK.Quaternion q;
            // Quaternion multiplication is not commutative, so swapping left and right generally
            // gives a different rotation.
            OpenTK.Quaternion.Multiply(ref left.quat, ref right.quat, out q);
            return new Quaternion(q);
        }

        /// <summary>
        /// Multiplies two instances.
        /// </summary>
        /// <param name="left">The left instance.</param>
        /// <param name="right">The right instance.</param>
        /// <param name="result">The result of the operation.</param>
        public static void Multiply(ref Quaternion left, ref Quaternion right, out Quaternion result)
        {
            OpenTK.Quaternion q;
            OpenTK.Quaternion.Multiply(ref left.quat, ref right.quat, out q);
            result = new Quaternion(q);
        }

        #endregion
        #endregion


        #region Properties
        /// <summary>
        /// These setters work because quat is a mutable struct field, so each assignment edits the
        /// stored component in place.
        /// </summary>
        public float X { get { return quat.X; } set { quat.X = value; } }

        public float Y { get { return quat.Y; } set { quat.Y = value; } }

        public float Z { get { return quat.Z; } set { quat.Z = value; } }

        public float W { get { return quat.W; } set { quat.W = value; } }
        #endregion
    }
}
