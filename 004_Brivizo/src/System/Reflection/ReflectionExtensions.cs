/*
 * Wraps reflection lookups in typed helpers. These cover attribute queries on methods, events,
 * fields, properties and types that yield only instances of the requested attribute type,
 * conversion of parameter lists to type arrays, indexer search, and name-based method and property
 * lookup with optional case-insensitive matching. Every indexer check goes through
 * GetIndexParameterTypes. GetInstanceProperty and GetInstanceMethod pass a bool third argument, so
 * they bind to the flag-taking GetProperty and GetMethod overloads here rather than the framework
 * ones. Lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Reflection
{
    public static class ReflectionExtensions
    {

        /// <summary>
        /// Gets all types defined in this assembly.
        /// <para>Required: NONE</para>
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static IEnumerable<System.Type> DefinedTypes(this Assembly a) { return a.DefinedTypes; }



        





        /// <summary>
        /// Iterator method: nothing runs until the result is enumerated, and each enumeration
        /// queries the attributes again. The as-cast keeps only objects of type T, so the sequence
        /// is empty when the member carries none.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributes<T>(this MethodBase m) where T : Attribute
        {
            IEnumerable<Attribute> getCustomAttributes = m.GetCustomAttributes(typeof(T));
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }

        /// <summary>
        /// Same filter, but through the framework overload that takes inherit and returns object[];
        /// inherit is passed through unchanged.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributes<T>(this MethodBase m, bool inherit) where T : Attribute
        {
            object[] getCustomAttributes = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }



        public static IEnumerable<T> GetCustomAttributes<T>(this EventInfo m) where T : Attribute
        {
            IEnumerable<Attribute> getCustomAttributes = m.GetCustomAttributes(typeof(T));
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T>(this EventInfo m, bool inherit) where T : Attribute
        {
            object[] getCustomAttributes = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }



        public static IEnumerable<T> GetCustomAttributes<T>(this FieldInfo m) where T : Attribute
        {
            IEnumerable<Attribute> getCustomAttributes = m.GetCustomAttributes(typeof(T));
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T>(this FieldInfo m, bool inherit) where T : Attribute
        {
            object[] getCustomAttributes = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }



        public static IEnumerable<T> GetCustomAttributes<T>(this PropertyInfo m) where T : Attribute
        {
            IEnumerable<Attribute> getCustomAttributes = m.GetCustomAttributes(typeof(T));
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T>(this PropertyInfo m, bool inherit) where T : Attribute
        {
            object[] getCustomAttributes = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }





        public static IEnumerable<T> GetCustomAttributes<T>(this Type m, bool inherit) where T : Attribute
        {
            object[] getCustomAttributes = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var ca in getCustomAttributes)
            {
                var r = ca as T;
                if (r != null)
                    yield return r;
            }
        }

        /// <summary>
        /// Filters the attribute array to instances of T and counts them: none gives null, one is
        /// returned, and two or more (possible when T allows multiple use) throw
        /// TypeReflectionException naming T. Count and the foreach each walk the filtered sequence,
        /// re-running the Where over the same array.
        /// </summary>
        public static T GetCustomAttribute<T>(this Type m, bool inherit = false) where T : Attribute {
            var instances = m.GetCustomAttributes(typeof(T), inherit).Where(a => a is T);
            if (instances.Count() > 1)
                throw new Brivizo.TypeReflectionException("Ambiguous attribute of type " + typeof(T).Name);

            foreach (var ca in instances) {
                var res = ca as T;
                if (res != null)
                    return res;
            }

            return null;
        }





        public static ConstructorInfo[] GetConstructors(this Type t, System.Reflection.BindingFlags binding) { return t.GetConstructors(); }




        /// <summary>
        /// For MethodInfo objects, this method calls <see cref="MethodInfo.Invoke(object, object[])"/>
        /// For all other objects, this method throws
        /// </summary>
        /// <param name="m"></param>
        /// <param name="target">the object to invoke this method on</param>
        /// <param name="arguments">argument objects to be used for this method</param>
        /// <returns></returns>
        public static object Invoke(this MethodBase m, object target, object[] arguments)
        {
            // The framework's MethodInfo.Invoke instance method takes precedence over this
            // extension, so there is no recursion; constructors and any other MethodBase end in
            // NotImplementedException.
            var methodInfo = m as MethodInfo;
            if (methodInfo != null)
                return methodInfo.Invoke(target, arguments);

            throw new NotImplementedException("Cannot call Invoke on non-MethodInfo type " + nameof(MethodBase));
        }



        /// <summary>
        /// Copies each index parameter's type in declared order: a property such as this[int,
        /// string] gives [Int32, String], and a plain property gives an empty array.
        /// </summary>
        public static Type[] GetIndexParameterTypes(this PropertyInfo p) {
            var ps = p.GetIndexParameters();
            var result = new Type[ps.Length];
            for (int i = 0; i < ps.Length; i++) {
                result[i] = ps[i].ParameterType;
            }
            return result;
        }


        public static Type[] GetParameterTypes(this MethodInfo p) {
            var ps = p.GetParameters();
            var result = new Type[ps.Length];
            for (int i = 0; i < ps.Length; i++) {
                result[i] = ps[i].ParameterType;
            }
            return result;
        }




        /// <summary>
        /// Whether this property has any indexer parameters
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static bool IsIndexer(this PropertyInfo prop) {
            return prop.GetIndexParameterTypes().Length > 0;
        }



        public static PropertyInfo GetIndexer(this Type type) {
            // Scans only the public properties GetProperties returns and takes the first with any
            // index parameter; if several indexers exist, which one wins follows that array's
            // order.
            foreach (var propertyInfo in type.GetProperties()) {
                if (propertyInfo.GetIndexParameterTypes().Length > 0)
                    return propertyInfo;
            }

            return null;
        }
        public static PropertyInfo GetIndexer(this Type type, Type argumentType) {
            foreach (var propertyInfo in type.GetProperties()) {
                var indexParams = propertyInfo.GetIndexParameterTypes();
                // Matches only indexers with exactly one parameter of exactly argumentType:
                // this[string] matches typeof(string), but this[object] or this[string, int] do
                // not.
                if (indexParams.Length == 1 && indexParams[0] == argumentType)
                    return propertyInfo;
            }

            return null;
        }


        public static bool HasDefaultConstructor(this Type type) { return type.GetConstructor(new Type[0]) != null; }



        /// <summary>
        /// Gets a property, public and instance
        /// </summary>
        /// <param name="ignoreCase">whether to ignore case while querying</param>
        public static PropertyInfo GetInstanceProperty(this Type type, string name, bool ignoreCase = false) {
            var bindingAttr = BindingFlags.Instance | BindingFlags.Public;
            // Binds to the GetProperty extension below; with ignoreCase false it also requires the
            // property to be declared on this type, so an inherited property gives null.
            return type.GetProperty(name, bindingAttr, ignoreCase);
        }

        /// <summary>
        /// Gets the declared method that matches the specified name and binding restrictions and empty argument types,
        /// or returns null if this method isn't found.
        /// </summary>
        public static MethodInfo GetInstanceMethod(this Type type, string name, bool ignoreCase = false) {
            var bindingAttr = BindingFlags.Instance | BindingFlags.Public;
            // Binds to the flag-taking GetMethod extension below, with the same
            // declared-on-this-type rule when ignoreCase is false.
            return type.GetMethod(name, bindingAttr, ignoreCase);
        }






        /// <summary>
        /// Gets all methods in the given type, returning the first method that matches the given criteria. (for compat with old impl)
        /// </summary>
        public static MethodInfo GetMethod(this Type type, string name, bool ignoreCase) {
            // Covers every visibility and both instance and static members, then hands over to the
            // framework Type.GetMethod(string, BindingFlags), which throws AmbiguousMatchException
            // when more than one method has the name, e.g. overloads.
            var bindingAttr = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            if (ignoreCase) bindingAttr |= BindingFlags.IgnoreCase;
            return type.GetMethod(name, bindingAttr);
        }

        public static MethodInfo GetMethod(this Type type, string name, BindingFlags bindingAttr, bool ignoreCase) {
            // breaking .GetMethod into .GetMethods to look for casing has its problems when there are two different methods named the same but with different return types

            var methods = type.GetMethods(ignoreCase ? (bindingAttr | BindingFlags.IgnoreCase) : bindingAttr);
            // Both sides are lowercased with the invariant culture, so the comparison does not
            // depend on the current culture.
            if (ignoreCase) name = name.ToLowerInvariant();

            // The first match in GetMethods order wins. The case-sensitive branch also demands
            // DeclaringType == type and the insensitive one does not: for a base class declaring
            // Foo, a derived type queried for "Foo" gives null with ignoreCase false but the base
            // method with ignoreCase true.
            foreach (var method in methods)
                if (ignoreCase ? method.Name.ToLowerInvariant() == name : (method.Name == name && method.DeclaringType == type))
                    return method;
            return null;
        }






        public static PropertyInfo GetProperty(this Type type, string name, System.Reflection.BindingFlags bindingAttr, bool ignoreCase) {
            // Same two-branch rule as the GetMethod extension above: case-sensitive lookups skip
            // inherited properties, while case-insensitive ones accept the first property whose
            // lowercased name matches.
            var props = type.GetProperties(ignoreCase ? (bindingAttr | BindingFlags.IgnoreCase) : bindingAttr);
            if (ignoreCase) name = name.ToLowerInvariant();
            foreach (var prop in props)
                if (ignoreCase ? prop.Name.ToLowerInvariant() == name : (prop.Name == name && prop.DeclaringType == type))
                    return prop;
            return null;
        }




        /// <summary>
        /// Requires a generic type with two arguments that implements non-generic IDictionary:
        /// Dictionary&lt;string, int&gt; qualifies, but the interface type IDictionary&lt;string,
        /// int&gt; does not, since it doesn't extend IDictionary.
        /// </summary>
        public static bool IsGenericDictionary(this Type type) { return type.IsGenericType && type.GetGenericArguments().Length == 2 && type.GetInterfaces().Contains(typeof(System.Collections.IDictionary)); }
        /// <summary>
        /// Same test for one argument and non-generic IList: List&lt;int&gt; qualifies, while
        /// IList&lt;int&gt; and arrays do not.
        /// </summary>
        public static bool IsGenericList(this Type type) { return type.IsGenericType && type.GetGenericArguments().Length == 1 && type.GetInterfaces().Contains(typeof(System.Collections.IList)); }
    }
}
