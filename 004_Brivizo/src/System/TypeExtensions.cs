/*
 * Reads the first attribute of a type and builds readable type names, writing generic types as
 * Name<Arg, ...> by recursing over their type arguments.
 */
using System;
using System.Linq;

namespace System
{
    public static class TypeExtensions
    {
        public static T GetAttribute<T>(this object obj, bool inherit = false) where T : Attribute {
            return GetAttribute<T>(obj.GetType(), inherit);
        }

        public static T GetAttribute<T>(this Type type, bool inherit = false) where T : Attribute {
            // FirstOrDefault on an empty attribute array gives null, so a missing attribute
            // returns null.
            return type.GetCustomAttributes(typeof(T), inherit).FirstOrDefault() as T;
        }





        public static bool _IsValueType(this Type type) { return type.IsClass == false && type.IsInterface == false && type.IsArray == false; }
        public static bool _IsGenericType(this Type type) { return type.IsGenericType; }

        public static string GetFriendlyName(this Type type, bool full = false)
        {
            if (_IsGenericType(type))
            {
                // Dictionary<string, List<int>> gives "Dictionary<String, List<Int32>>": the
                // backtick suffix is cut, and arguments use short names even when full is true.
                return (full ? type.FullName : type.Name).Split('\u0060')[0] + "<" + string.Join(", ", type.GetGenericArguments().Select(x => GetFriendlyName(x)))  + ">";
            }
            else
            {
                return full ? type.FullName : type.Name;
            }
        }
    }
}
