/*
 * Sides an angle can be measured from; Default is an alias of Left.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [PreserveMemberCase]
    public enum RotationOrigin
    {
        Left,
        Right,
        Top,
        Bottom,
        Default = Left
    }
}
