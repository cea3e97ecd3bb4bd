/*
 * Gives a dictionary-backed dynamic object whose member access (`m.x`) and string index access
 * (`m["x"]`) read and write one store. It converts ordinary objects into nested maps through
 * `From`, which reads fields by reflection. `Set` does the reverse and copies a map's entries onto
 * fields or map keys. `Parse`, `ParseNew` and `Stringify` join these to `Json`. Several members
 * carry an `InlineCode` expression in JavaScript syntax that stands in for the C# body.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Globalization;
using Brivizo.Serialization;

namespace Brivizo
{
    public sealed class DynamicMap : DynamicObject
    {
        /// <summary>
        /// Holds every member and indexed entry. Keys use the default ordinal, case-sensitive
        /// string comparison, and values may be null.
        /// </summary>
        private Dictionary<string, object> dictionary = new Dictionary<string, object>();

        [InlineCode("BrivizoGlobals.newDynamicMap()")]
        public DynamicMap()
        {
        }

        /// <summary>
        /// Only the first index is used, and it must be a string. A missing key still succeeds with
        /// null, unlike `TryGetMember`, which returns false and leaves the failure to the binder.
        /// </summary>
        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            if (indexes.Length >= 1 && indexes[0] is string key)
            {
                if (!dictionary.TryGetValue(key, out result))
                {
                    result = null;
                }
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Returns false when the first index is not a string, so the binder reports the failed
        /// assignment.
        /// </summary>
        public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
        {
            if (indexes.Length >= 1 && indexes[0] is string key)
            {
                dictionary[key] = value;
                return true;
            }

            return false;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return dictionary.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            dictionary[binder.Name] = value;
            return true;
        }

        /// <summary>
        /// Succeeds whether or not the key existed.
        /// </summary>
        public override bool TryDeleteIndex(DeleteIndexBinder binder, object[] indexes)
        {
            if (indexes.Length >= 1 && indexes[0] is string key)
            {
                dictionary.Remove(key);
                return true;
            }

            return false;
        }

        public override bool TryDeleteMember(DeleteMemberBinder binder)
        {
            dictionary.Remove(binder.Name);
            return true;
        }

        /// <summary>
        /// Unlike the dynamic delete, this reports whether the key was present.
        /// </summary>
        public bool delete(string key)
        {
            return dictionary.Remove(key);
        }

        public string toString()
        {
            return ToString();
        }

        /// <summary>
        /// The text is fixed and does not depend on the contents.
        /// </summary>
        public override string ToString()
        {
            return "[object Object]";
        }

        /// <summary>
        /// Hands out the map's own dictionary rather than a copy, so edits through it change the
        /// map. A null map throws `NullReferenceException`.
        /// </summary>
        public static explicit operator Dictionary<string, object>(DynamicMap d)
        {
            return d.dictionary;
        }

        /// <summary>
        /// Copies every instance field, public or not, keyed by field name. Private fields declared
        /// on base types are not returned by `GetFields`, so they are not copied.
        /// </summary>
        private static DynamicMap ToDynamic(object o)
        {
            var type = o.GetType();
            dynamic map = new DynamicMap();
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                map[f.Name] = f.GetValue(o);
            }
            return map;
        }

        public override IEnumerable<string>GetDynamicMemberNames()
        {
            return dictionary.Keys;
        }

        [InlineCode("(typeof {o}[{key}] !== \"undefined\")")]
        public static bool ContainsKey(dynamic o, string key)
        {
            if (!(o is DynamicMap))
            {
                throw new Exception("Object was not a DynamicMap.");
            }
            return ((DynamicMap)o).dictionary.ContainsKey(key);
        }

        /// <summary>
        /// The dictionary indexer throws `KeyNotFoundException` for a missing key, so `TryGetValue`
        /// checks `ContainsKey` first.
        /// </summary>
        [InlineCode("({o}[{key}])")]
        private static dynamic GetValue(dynamic o, string key)
        {
            if (!(o is DynamicMap))
            {
                throw new Exception("Object was not a DynamicMap.");
            }
            return ((DynamicMap)o).dictionary[key];
        }

        public static bool TryGetValue(dynamic o, string key, out object v)
        {
            if (ContainsKey(o, key))
            {
                v = GetValue(o, key);
                return true;
            }
            v = null;
            return false;
        }

        /// <summary>
        /// Returns a snapshot of the keys, so the map can be written while a caller loops over it.
        /// </summary>
        public static string[] Keys(DynamicMap o)
        {
            return o.GetDynamicMemberNames().ToArray();
        }

        [InlineCode("({o}.__isDynamicMap__ === true)")]
        public static bool IsDynamicMap(object o)
        {
            return o is DynamicMap;
        }

        /// <summary>
        /// `T` needs a public parameterless constructor. Because `T` is `IMappable`, `Set` takes
        /// its first branch, and the result is whatever `ObjectFromDynamicMap` returns.
        /// </summary>
        public static T Create<T>(dynamic source) where T : IMappable, IMappable<T>
        {
            var obj = (T)Activator.CreateInstance(typeof(T));
            Set<T>(source, ref obj);
            return obj;
        }

        /// <summary>
        /// Reads the current value, fills it, then writes it back. A value-type property getter
        /// returns a copy, so without the final set the filled data would be lost.
        /// </summary>
        public static void SetProperty(dynamic source, Func<dynamic> propertyGet, Action<dynamic> propertySet)
        {
            dynamic obj = propertyGet();
            Set(source, ref obj);
            propertySet(obj);
        }

        public static void Set<T>(dynamic source, ref T destT)
        {
            if (!IsDynamicMap(source)) throw new Exception("Can only set fields from a DynamicMap source");

            // An `IMappable` destination does its own mapping and replaces `destT` with the object
            // it returns.
            if (destT is IMappable mappable)
            {
                destT = (T)mappable.ObjectFromDynamicMap((object)source);
                return;
            }

            dynamic dest = destT;

            // A null destination has nothing to fill and stays null.
            if (dest == null) return;

            // A boxed value type is swapped for a boxed copy of its current value. Fields are
            // written on that box and handed back through destT at the end.
            if (!IsDynamicMap(dest) && ((object)dest).GetType()._IsValueType()) dest = CreateValue(dest);

            // Each key falls into one of three cases: a primitive is written directly, a list of
            // primitives is copied, and a nested object is filled recursively. Lists holding any
            // non-primitive element, and values that are none of these, are skipped.
            foreach (string key in (string[])Keys(source))
            {
                dynamic sourceValue = source[key];

                if (IsValue(sourceValue))
                {
                    SetValue(ref dest, key, sourceValue);
                    continue;
                }

                ListWrapper valueArray;
                if (ToValueArray(sourceValue, out valueArray))
                {
                    if (valueArray == null)
                    {
                        continue;
                    }

                    // Keeps the existing list instance. Only a map destination gets a new
                    // `DynamicList` when the key is absent. For an object destination with a null
                    // field, null is written back.
                    object listValue = GetObject(ref dest, key);
                    if (listValue == null && IsDynamicMap(dest))
                    {
                        listValue = new DynamicList();
                    }
                    if (listValue != null && IsArray(listValue))
                    {
                        ListWrapper targetList = ListWrapper.From(listValue);
                        // Clearing before adding replaces the contents instead of appending. For
                        // example, `[1,2]` onto a list holding `[9]` leaves `[1,2]`.
                        targetList.Clear();
                        for (int i = 0; i < valueArray.Count; i++)
                        {
                            targetList.Add(valueArray[i]);
                        }
                    }
                    SetValue(ref dest, key, listValue);
                    continue;
                }

                if (!IsObject(sourceValue))
                {
                    continue;
                }

                // Reuses the current field or key value so existing nested objects are filled in
                // place. A map destination gets a fresh sub-map, and a boxed value type is copied
                // into its own box so the recursive writes land on something that is then stored
                // back.
                object refValue = GetObject(ref dest, key);
                if (refValue == null && IsDynamicMap(dest))
                {
                    refValue = new DynamicMap();
                }
                else if (!IsDynamicMap(refValue) && refValue != null && refValue.GetType()._IsValueType()) refValue = CreateValue(refValue);

                // When an object destination's field is null, no instance is created, so the
                // nested source data is dropped.
                if (refValue != null)
                {
                    Set(sourceValue, ref refValue);
                }
                SetValue(ref dest, key, refValue);
            }

            destT = (T)dest;
        }

        /// <summary>
        /// `GetObjectValue` returns a new boxed copy for a boxed value type and the same reference
        /// for anything else.
        /// </summary>
        private static object CreateValue(object obj)
        {
            return RuntimeHelpers.GetObjectValue(obj);
        }

        /// <summary>
        /// Returns null both for a missing key or field and for a stored null, so callers cannot
        /// tell them apart. Field lookup is by exact name and includes non-public fields.
        /// </summary>
        private static object GetObject(ref dynamic dest, string key)
        {
            if (IsDynamicMap(dest))
            {
                DynamicMap d = (DynamicMap)dest;
                object v;
                if (d.dictionary.TryGetValue(key, out v))
                {
                    return v;
                }
            }
            else
            {
                object d = dest;
                var destType = d.GetType();
                var field = destType.GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(d);
                }
            }
            return null;
        }

        /// <summary>
        /// On an object destination, a key with no matching field is ignored. Nullable field types
        /// are unwrapped. Enums convert through their underlying type, so `2.0` into an `int`-based
        /// enum gives value 2. Other types go through `Convert.ChangeType` with invariant culture,
        /// so `2.5` into an `int` field rounds to even and gives 2, and `"1.5"` parses with a dot.
        /// </summary>
        private static void SetValue(ref dynamic dest, string key, dynamic value)
        {
            if (IsDynamicMap(dest))
            {
                dest[key] = value;
                return;
            }

            object d = dest;
            var destType = d.GetType();
            var field = destType.GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                object rawValue = value;
                var targetType = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
                object fieldValue = rawValue == null ? null
                    : targetType.IsEnum ? Enum.ToObject(targetType, Convert.ChangeType(rawValue, Enum.GetUnderlyingType(targetType), CultureInfo.InvariantCulture))
                    : Convert.ChangeType(rawValue, targetType, CultureInfo.InvariantCulture);
                // When `d` is a boxed struct, the write changes that box, which is why `Set`
                // copies value types before filling them.
                field.SetValue(d, fieldValue);
            }
        }

        public static string Stringify(dynamic o)
        {
            return Json.JsonToString(DynamicMap.From(o), 0);
        }

        /// <summary>
        /// `Set` and `Create` throw unless this result is a `DynamicMap`.
        /// </summary>
        public static dynamic Parse(string json)
        {
            return Json.Parse(json, true);
        }

        public static dynamic Parse<T>(string json) where T : IMappable, IMappable<T>
        {
            return Create<T>(Parse(json));
        }

        /// <summary>
        /// Works through a dynamic copy and assigns it back, so a value-type `target` receives the
        /// filled fields.
        /// </summary>
        public static void Parse<T>(string json, ref T target)
        {
            dynamic obj = target;
            DynamicMap.Set(Parse(json), ref obj);
            target = (T)obj;
        }

        /// <summary>
        /// `T` needs a public parameterless constructor, and any existing contents of `target` are
        /// ignored.
        /// </summary>
        public static void ParseNew<T>(string json, out T target)
        {
            dynamic obj = Activator.CreateInstance(typeof(T));
            DynamicMap.Set(Parse(json), ref obj);
            target = (T)obj;
        }

        /// <summary>
        /// An `IMappable` converts itself. Otherwise the root is placed on the reference stack so a
        /// field pointing back to it is skipped.
        /// </summary>
        public static dynamic From(dynamic o)
        {
            var m = o as IMappable;
            if (m != null)
            {
                return m.ToDynamicMap();
            }
            else
            {
                return From(o, new DynamicMap(), new List<dynamic> { o });
            }
        }

        /// <summary>
        /// Passing true skips the root's own `IMappable` conversion. Nested `IMappable` values
        /// still use `ToDynamicMap`.
        /// </summary>
        public static dynamic From(dynamic o, bool autoMap)
        {
            if (!autoMap)
            {
                return From(o);
            }
            else
            {
                return From(o, new DynamicMap(), new List<dynamic> { o });
            }
        }

        private static dynamic From(dynamic o, dynamic parent, List<dynamic> refStack)
        {
            DynamicMap map = o as DynamicMap;
            if (map == null)
            {
                // A non-map is first flattened into a map of its fields, so only fields, never
                // properties, are read.
                o = ToDynamic(o);
            }
            foreach (string key in (string[])Keys(o))
            {
                dynamic value = o[key];
                if (IsValue(value))
                {
                    parent[key] = value;
                    continue;
                }
                ListWrapper l;
                if (ToValueArray(value, out l))
                {
                    if (l == null)
                    {
                        continue;
                    }

                    // Stores the copied primitive list, not the source list. Lists holding objects
                    // are left out.
                    parent[key] = l.List;
                    continue;
                }
                if (!IsObject(value))
                {
                    continue;
                }

                // The stack holds only the ancestors on the current path. With `a.Child = b` and
                // `b.Parent = a`, the `Parent` key under `Child` is omitted. An object reached
                // twice through siblings is copied twice.
                var referenced = refStack.Where(po => object.ReferenceEquals(value, po)).FirstOrDefault();

                if (referenced != null)
                {
                    continue;
                }

                var m = value as IMappable;
                if (m != null)
                {
                    parent[key] = m.ToDynamicMap();
                }
                else
                {
                    DynamicMap subobj = new DynamicMap();
                    parent[key] = subobj;
                    // Pushed before recursing and popped after, so the stack always matches the
                    // current path.
                    refStack.Add(value);
                    From(value, subobj, refStack);
                    refStack.RemoveAt(refStack.Count - 1);
                }
                continue;
            }
            return parent;
        }

        public static bool IsValue(dynamic v)
        {
            return IsString(v) || IsNull(v) || IsBool(v) || IsNumber(v);
        }

        /// <summary>
        /// There are three outcomes: false with null when `v` is not a list, true with null when
        /// any element is not a primitive, and true with a copied wrapper otherwise. An empty list
        /// gives true with an empty wrapper.
        /// </summary>
        public static bool ToValueArray(dynamic v, out ListWrapper result)
        {
            if (!IsArray(v))
            {
                result = null;
                return false;
            }

            var valueArray = (ListWrapper)ListWrapper.From(v);
            dynamic list = new DynamicList();
            for (int i = 0; i < valueArray.Count; i++)
            {
                var c = v[i];
                if (IsValue(c))
                {
                    list[i] = c;
                }
                else
                {
                    result = null;
                    return true;
                }
            }
            result = new ListWrapper(list);
            return true;
        }

        /// <summary>
        /// Excludes types that implement both `IList` and `IDictionary`.
        /// </summary>
        public static bool IsArray(object v)
        {
            return v is System.Collections.IList && !(v is System.Collections.IDictionary);
        }

        [InlineCode("(typeof {v} === \"object\" && {v} !== null)")]
        public static bool IsObject(dynamic v)
        {
            // Any non-null value that is not a primitive counts, lists included, so callers test
            // for arrays before this.
            return !(v is null) && v != null && !IsValue(v);
        }

        [InlineCode("(typeof {v} === \"string\")")]
        public static bool IsString(object v)
        {
            return v is string;
        }

        [InlineCode("({v} === null)")]
        public static bool IsNull(dynamic v)
        {
            return v == null;
        }

        [InlineCode("(typeof {v} === \"boolean\")")]
        public static bool IsBool(object v)
        {
            return v is bool;
        }

        [InlineCode("(typeof {v} === \"number\")")]
        public static bool IsNumber(object v)
        {
            // `decimal` and `char` are not in this list, so such values are treated as objects
            // rather than primitives.
            return v is double || v is float || v is int || v is byte || v is short || v is uint || v is sbyte || v is ushort || v is long || v is ulong;
        }
    }
}
