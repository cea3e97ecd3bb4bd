using System;
using System.Collections.Generic;
using Brivizo.Internal;
using Brivizo.Serialization.Streaming;

namespace Brivizo.Serialization
{
	/// <summary>
	/// Reads and writes JSON text, and converts JSON to typed objects and back.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Reads JSON text: objects come back as <see cref="JObject"/>, arrays as
		/// <see cref="JArray"/>. Text that is not JSON throws <see cref="InvalidJsonException"/>.
		/// </summary>
		public static JsonValue Parse(string json)
		{
			try
			{
				using (var reader = new JsonStringReader(json))
					return Read(reader);
			}
			catch (StreamingJsonTempException ex)
			{
				throw new InvalidJsonException("Invalid JSON text.", ex);
			}
		}

		/// <summary>
		/// With dynamicResult the text is read into plain objects for dynamic access: objects as
		/// <see cref="DynamicMap"/>, arrays as <see cref="DynamicList"/>, whole numbers in the int
		/// range as int, other numbers as double. Without it the result is <see cref="Parse(string)"/>'s.
		/// </summary>
		public static dynamic Parse(string json, bool dynamicResult)
		{
			var value = Parse(json);
			return dynamicResult ? ToDynamic(value) : value;
		}

		/// <summary>
		/// Compact JSON text on one line.
		/// </summary>
		public static string Stringify(JsonValue json)
		{
			return Stringify(json, 0);
		}

		/// <summary>
		/// JSON text; an indent above 0 puts each value on its own line, nested by that many spaces
		/// per level. Numbers that are not finite are written as null.
		/// </summary>
		public static string Stringify(JsonValue json, int indent)
		{
			using (var writer = new JsonStringWriter(indent))
			{
				Write(writer, json, null);
				return writer.Contents;
			}
		}

		/// <summary>
		/// JSON text of any object: values and collections as <see cref="JsonValue.TryConvertValue"/>
		/// changes them, other objects as objects of their reflectable fields and properties
		/// (<see cref="JsonReflection.GetMembers"/>), under the member names.
		/// </summary>
		public static string JsonToString(object o, int indent)
		{
			object stored;
			JsonValue.ToStored(o, true, out stored);
			return Stringify(JsonValue.Wrap(stored), indent);
		}

		/// <summary>
		/// A new T filled from the JSON by <see cref="JsonReflection.ToObject"/>: object keys go to
		/// the fields and properties of the same name, ignoring case.
		/// </summary>
		public static T Convert<T>(JsonValue json)
		{
			return (T)JsonReflection.ToObject(json, typeof(T));
		}

		internal static object ToDynamic(JsonValue json)
		{
			if (json.IsObject)
			{
				var map = new DynamicMap();
				var entries = (Dictionary<string, object>)map;
				foreach (var pair in json.Pairs)
					entries[pair.Key] = ToDynamic(pair.Value);
				return map;
			}
			if (json.IsArray)
			{
				var list = new DynamicList();
				foreach (var item in json.Values)
					list.Add(ToDynamic(item));
				return list;
			}
			if (json.IsInt)
				return (int)json;
			return json.Value;
		}

		static JsonValue Read(IJsonReader reader)
		{
			switch (reader.CurrentType)
			{
				case JsonValueType.ObjectOpen:
					var dict = new ReflectableDict<string, JsonValue>();
					foreach (var entry in reader.ReadObject())
						dict[entry.Key] = Read(reader);
					return new JObject(dict);
				case JsonValueType.ArrayOpen:
					var list = new FlexibleList<JsonValue>();
					foreach (var type in reader.ReadArray())
						list.Add(Read(reader));
					return new JArray(list);
				case JsonValueType.String:
					return new JsonValue(reader.ReadString());
				case JsonValueType.Number:
					return new JsonValue(reader.ReadNumber());
				case JsonValueType.True:
					return JsonValue.True;
				case JsonValueType.False:
					return JsonValue.False;
				default:
					return JsonValue.Null;
			}
		}

		static void Write(JsonStringWriter writer, JsonValue json, string key)
		{
			// The writer puts keys between quotes as they are.
			if (key != null)
				key = key.Escape(StringEscapeStyle.Json);
			var value = json == null ? null : json.Value;
			if (value == null)
				writer.WriteNull(key);
			else if (value is bool)
				writer.Write((bool)value, key);
			else if (value is string)
				writer.Write((string)value, key);
			else if (value is double)
			{
				var number = (double)value;
				if (double.IsNaN(number) || double.IsInfinity(number))
					writer.WriteNull(key);
				else
					writer.Write(number, key);
			}
			else if (json.IsObject)
			{
				writer.BeginWriteObject(key);
				foreach (var pair in json.Pairs)
					Write(writer, pair.Value, pair.Key);
				writer.EndWriteObject();
			}
			else
			{
				writer.BeginWriteArray(key);
				foreach (var item in json.Values)
					Write(writer, item, null);
				writer.EndWriteArray();
			}
		}
	}
}
