using System.Runtime.CompilerServices;

namespace Brivizo
{
    /// <summary>
    /// Specifies a rotation origin or pivot point within the bounds of
    /// an object.
    /// </summary>
    [PreserveMemberCase]
    public enum RotationOrigin
    {
        /// <summary>
        /// The left side of the object.
        /// </summary>
        Left = 0,

        /// <summary>
        /// The right side of the object.
        /// </summary>
        Right = 1,

        /// <summary>
        /// The top of the object.
        /// </summary>
        Top = 2,

        /// <summary>
        /// The bottom of the object.
        /// </summary>
        Bottom = 3,

        /// <summary>
        /// The default origin for the object.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Angles measured from the positive X axis, as from the left side.
        /// </summary>
        PositiveX = Left
    }
}
