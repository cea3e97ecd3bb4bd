/*
 * Names a platform: Native, one of five browsers, or Other.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [PreserveMemberCase]
    public enum PlatformType
    {
        Native,
        Firefox,
        IE,
        Chrome,
        Safari,
        Opera,
        Other
    }
}
