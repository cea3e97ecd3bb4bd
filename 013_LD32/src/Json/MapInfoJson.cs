/*
 * Plain data holder carrying a map's name and its creator as two settable string properties.
 */
using Brivizo;
using LD32;
using System.Runtime.CompilerServices;

namespace LD32.Json
{
    [DefaultMemberReflectability(MemberReflectability.NoneAndAttributedPropertiesPlusSpecific)]
    public class MapInfoJson
    {
        public string Name { get; set; }
        public string Creator { get; set; }
    }
}
