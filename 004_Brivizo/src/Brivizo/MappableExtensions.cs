using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Brivizo.Serialization;

namespace Brivizo
{
	/// <summary>
	/// The rest of the <see cref="IMappable"/> contract, built on
	/// <see cref="IMappable{T}.FromDynamicMap"/> and on a public ToDynamicMap() where the class has
	/// one: its state to and from DynamicMaps and JSON.
	/// </summary>
	public static class MappableExtensions
	{
		/// <summary>
		/// Calls the object's IMappable&lt;T&gt;.FromDynamicMap with the map and returns its result.
		/// </summary>
		public static object ObjectFromDynamicMap(this IMappable mappable, object source)
		{
			foreach (var type in mappable.GetType().GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IMappable<>))
					return Invoke(type.GetMethod("FromDynamicMap"), mappable, source);
			}
			throw new TypeReflectionException("Type " + mappable.GetType().FullName + " does not implement IMappable<T>.");
		}

		/// <summary>
		/// The class's own public ToDynamicMap() if it has one, else a map of all its fields
		/// (<see cref="DynamicMap.From(object, bool)"/>).
		/// </summary>
		public static dynamic ToDynamicMap(this IMappable mappable)
		{
			var method = mappable.GetType().GetMethod("ToDynamicMap", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			return method != null ? Invoke(method, mappable) : DynamicMap.From(mappable, true);
		}

		/// <summary>
		/// The object's state as JSON: the map <see cref="ToDynamicMap"/> gives.
		/// </summary>
		public static JsonValue ToJson(this IMappable mappable)
		{
			return Json.Parse(DynamicMap.Stringify(mappable));
		}

		/// <summary>
		/// <see cref="ObjectFromDynamicMap"/> with the JSON as a dynamic map.
		/// </summary>
		public static object ObjectFromJson(this IMappable mappable, JsonValue json)
		{
			return mappable.ObjectFromDynamicMap(Json.ToDynamic(json));
		}

		static object Invoke(MethodInfo method, object target, params object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}
	}
}
