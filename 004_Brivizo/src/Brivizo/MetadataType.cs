/*
 * Names the member kinds a MetadataAttribute describes, each a distinct power of two.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [PreserveMemberCase]
    public enum MetadataType
    {
        Constructor = 0x01,
        Field = 0x04,
        Method = 0x08,
        Property = 0x10
    }
}
