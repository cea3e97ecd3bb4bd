using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Brivizo.Internal
{
	/// <summary>
	/// Converts JSON values to typed objects by reflection, and picks the members that take part.
	/// </summary>
	public static class JsonReflection
	{
		const BindingFlags instanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// The fields and properties JSON reads and writes on a type, chosen by its
		/// <see cref="DefaultMemberReflectabilityAttribute"/> (a type without one is read as
		/// <see cref="MemberReflectability.PublicAndProtected"/>): None and Explicit choose none,
		/// NoneAndAttributedPropertiesPlusSpecific the public properties the type declares itself,
		/// PublicAndProtected the public and protected ones, NonPrivate all but the private ones; the
		/// other values are read as flags (Public, NonPublic, Fields, Properties, Inherited).
		/// [Reflectable] adds a member and [Reflectable(false)] removes it whatever the type says.
		/// A property needs a getter and a setter; statics, indexers, delegates and compiler-made
		/// fields never take part.
		/// </summary>
		public static IEnumerable<MemberInfo> GetMembers(Type type)
		{
			var attribute = (DefaultMemberReflectabilityAttribute)Attribute.GetCustomAttribute(type, typeof(DefaultMemberReflectabilityAttribute), true);
			var reflectability = attribute != null ? attribute.DefaultReflectability : MemberReflectability.PublicAndProtected;
			foreach (var member in type.GetMembers(instanceMembers))
			{
				var property = member as PropertyInfo;
				if (!(member is FieldInfo) && property == null)
					continue;
				if (member.IsDefined(typeof(CompilerGeneratedAttribute), false) || typeof(Delegate).IsAssignableFrom(MemberType(member)))
					continue;
				if (property != null && (property.GetIndexParameters().Length > 0 || property.GetGetMethod(true) == null || property.GetSetMethod(true) == null))
					continue;
				var reflectable = (ReflectableAttribute)Attribute.GetCustomAttribute(member, typeof(ReflectableAttribute), true);
				if (reflectable != null ? reflectable.Reflectable : Admits(reflectability, type, member))
					yield return member;
			}
		}

		static bool Admits(MemberReflectability reflectability, Type type, MemberInfo member)
		{
			var field = member as FieldInfo;
			var access = field != null
				? (MethodAttributes)(field.Attributes & FieldAttributes.FieldAccessMask)
				: ((PropertyInfo)member).GetGetMethod(true).Attributes & MethodAttributes.MemberAccessMask;
			var isPublic = access == MethodAttributes.Public;
			switch (reflectability)
			{
				case MemberReflectability.None:
				case MemberReflectability.Explicit:
					return false;
				case MemberReflectability.NoneAndAttributedPropertiesPlusSpecific:
					return field == null && isPublic && member.DeclaringType == type;
				case MemberReflectability.PublicAndProtected:
					return isPublic || access == MethodAttributes.Family || access == MethodAttributes.FamORAssem;
				case MemberReflectability.NonPrivate:
					return access != MethodAttributes.Private;
				default:
					if ((reflectability & (field != null ? MemberReflectability.Fields : MemberReflectability.Properties | MemberReflectability.Properties2)) == 0)
						return false;
					if (member.DeclaringType != type && (reflectability & MemberReflectability.Inherited) == 0)
						return false;
					return (reflectability & (isPublic ? MemberReflectability.Public : MemberReflectability.NonPublic)) != 0;
			}
		}

		public static Type MemberType(MemberInfo member)
		{
			var field = member as FieldInfo;
			return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
		}

		public static object GetValue(MemberInfo member, object target)
		{
			var field = member as FieldInfo;
			return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
		}

		static void SetValue(MemberInfo member, object target, object value)
		{
			var field = member as FieldInfo;
			if (field != null)
				field.SetValue(target, value);
			else
				((PropertyInfo)member).SetValue(target, value, null);
		}

		/// <summary>
		/// A new object of the type from the JSON. JsonValue and its kinds are kept as they are;
		/// object gives plain values (null, bool, double, string, a ReflectableList&lt;object&gt; for
		/// an array, a ReflectableDict&lt;string, object&gt; for an object). Numbers go to every
		/// number type, strings to enums by name (numbers by value) and to [Parsable] types by their
		/// static Parse(string); arrays to arrays and lists, objects to dictionaries and to other
		/// types by <see cref="GetMembers"/>, each key to the member of that name (the same case
		/// first, then any case; keys without a member are skipped). Null goes to every reference
		/// type and nullable. Anything else throws <see cref="TypeReflectionException"/>.
		/// </summary>
		public static object ToObject(JsonValue json, Type type)
		{
			if (type == typeof(object))
				return ToPlain(json);
			if (typeof(JsonValue).IsAssignableFrom(type) && type.IsInstanceOfType(json))
				return json;

			var value = json == null ? null : json.Value;
			var underlying = Nullable.GetUnderlyingType(type);
			if (value == null)
			{
				if (!type.IsValueType || underlying != null)
					return null;
				throw Mismatch(json, type);
			}
			type = underlying ?? type;

			try
			{
				if (type.IsEnum && value is string)
					return Enum.Parse(type, (string)value, true);
				if (type.IsEnum && value is double)
					return Enum.ToObject(type, (long)(double)value);
				if (value is string && type != typeof(string) && type.IsDefined(typeof(ParsableAttribute), true))
				{
					var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
					if (parse != null)
						return parse.Invoke(null, new[] { value });
				}
				if ((type.IsPrimitive || type == typeof(decimal)) && value is double && type != typeof(bool))
					return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
			{
				throw new TypeReflectionException("Cannot convert the JSON " + json.Kind + " " + json + " to " + type.FullName + ": " + ex.Message, ex);
			}
			if (type.IsInstanceOfType(value) && (value is string || value is bool))
				return value;

			if (type.IsArray && json.IsArray)
			{
				var elementType = type.GetElementType();
				var array = Array.CreateInstance(elementType, json.Count);
				var i = 0;
				foreach (var item in json.Values)
					array.SetValue(ToObject(item, elementType), i++);
				return array;
			}
			var dictionaryType = GenericInterface(type, typeof(IDictionary<,>));
			if (dictionaryType != null && json.IsObject)
			{
				var types = dictionaryType.GetGenericArguments();
				var dictionary = (IDictionary)Create(type);
				foreach (var pair in json.Pairs)
					dictionary[Convert.ChangeType(pair.Key, types[0], CultureInfo.InvariantCulture)] = ToObject(pair.Value, types[1]);
				return dictionary;
			}
			var listType = GenericInterface(type, typeof(IList<>));
			if (listType != null && !type.IsArray && json.IsArray)
			{
				var elementType = listType.GetGenericArguments()[0];
				var list = (IList)Create(type);
				foreach (var item in json.Values)
					list.Add(ToObject(item, elementType));
				return list;
			}
			if (dictionaryType != null || listType != null || type.IsPrimitive || type == typeof(string) || !json.IsObject)
				throw Mismatch(json, type);

			var target = Create(type);
			var members = GetMembers(type).ToList();
			foreach (var pair in json.Pairs)
			{
				var member = members.FirstOrDefault(m => m.Name == pair.Key)
					?? members.FirstOrDefault(m => string.Equals(m.Name, pair.Key, StringComparison.OrdinalIgnoreCase));
				if (member == null)
					continue;
				try
				{
					SetValue(member, target, ToObject(pair.Value, MemberType(member)));
				}
				catch (TypeReflectionException ex)
				{
					throw new TypeReflectionException(type.Name + "." + member.Name + ": " + ex.Message, ex);
				}
			}
			return target;
		}

		static object ToPlain(JsonValue json)
		{
			if (json == null || json.IsNull)
				return null;
			if (json.IsObject)
			{
				var dict = new ReflectableDict<string, object>();
				foreach (var pair in json.Pairs)
					dict[pair.Key] = ToPlain(pair.Value);
				return dict;
			}
			if (json.IsArray)
			{
				var list = new ReflectableList<object>();
				foreach (var item in json.Values)
					list.Add(ToPlain(item));
				return list;
			}
			return json.Value;
		}

		static Type GenericInterface(Type type, Type definition)
		{
			return type.GetInterfaces().Concat(new[] { type })
				.FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == definition);
		}

		static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MemberAccessException ex)
			{
				throw new TypeReflectionException("Cannot create a " + type.FullName + " from JSON: " + ex.Message, ex);
			}
		}

		static TypeReflectionException Mismatch(JsonValue json, Type type)
		{
			return new TypeReflectionException("Cannot convert a JSON " + (json == null ? "null" : json.Kind) + " to " + type.FullName + ".");
		}
	}
}
