/*
 * Names byte orders; Network is an alias of Big, while Unknown and Host are aliases of System.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [PreserveMemberCase]
    public enum Endian
    {
        Little,
        Big,
        System,
        Network = Big,
        Unknown = System,
        Host = System
    }
}
