using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Brivizo.Collections;
using Brivizo.Internal;
using Brivizo.Serialization;

namespace Brivizo
{
	/// <summary>
	/// One JSON value: null, a bool, a number, a string, an array or an object. <see cref="Value"/>
	/// holds null, a bool, a double (every number is one), a string, a
	/// <see cref="FlexibleList{T}"/> of values or a <see cref="TypedArray"/> (binary data is a
	/// <see cref="ByteArray"/>) for an array, and a <see cref="ReflectableDict{TKey, TValue}"/> for
	/// an object. Arrays and objects change in place; the other values never change.
	/// Reading a value as a kind it is not throws <see cref="InvalidCastException"/>; a missing key
	/// or index, or a key or index on a value that has none, throws <see cref="JsonIndexException"/>.
	/// </summary>
	public class JsonValue
	{
		readonly object value;

		public static readonly JsonValue Null = new JsonValue((object)null, false);
		public static readonly JsonValue True = new JsonValue(true);
		public static readonly JsonValue False = new JsonValue(false);

		/// <summary>
		/// A new empty object on every read.
		/// </summary>
		public static JsonValue Dict
		{
			get { return new JObject(); }
		}

		/// <summary>
		/// A new empty array on every read.
		/// </summary>
		public static JsonValue List
		{
			get { return new JArray(); }
		}

		/// <summary>
		/// Takes any value <see cref="TryConvertValue"/> takes; others throw ArgumentException.
		/// </summary>
		public JsonValue(object value) : this(value, true)
		{
		}

		/// <param name="convert">If true the value first goes through <see cref="TryConvertValue"/>;
		/// if false it must already be in the form that gives.</param>
		public JsonValue(object value, bool convert)
		{
			object stored = value;
			if (convert && !TryConvertValue(value, out stored))
				throw new ArgumentException("Cannot convert a value of type " + value.GetType().FullName + " to JSON.");
			this.value = stored;
		}

		public JsonValue(bool value) { this.value = value; }
		public JsonValue(sbyte value) { this.value = (double)value; }
		public JsonValue(byte value) { this.value = (double)value; }
		public JsonValue(short value) { this.value = (double)value; }
		public JsonValue(int value) { this.value = (double)value; }
		public JsonValue(float value) { this.value = (double)value; }
		public JsonValue(double value) { this.value = value; }
		public JsonValue(string value) { this.value = value; }
		public JsonValue(FlexibleList<JsonValue> values) { this.value = values; }
		public JsonValue(TypedArray array) { this.value = array; }

		/// <summary>
		/// Stores the bytes as a <see cref="ByteArray"/>, sharing them when the buffer is exactly
		/// the data's length.
		/// </summary>
		public JsonValue(BinaryData binary) { this.value = ToByteArray(binary); }

		public JsonValue(ReflectableDict<string, JsonValue> dict) { this.value = dict; }

		/// <summary>
		/// Copies the entries into a new <see cref="ReflectableDict{TKey, TValue}"/>.
		/// </summary>
		public JsonValue(Dictionary<string, JsonValue> dict)
		{
			var copy = new ReflectableDict<string, JsonValue>(dict.Count);
			foreach (var pair in dict)
				copy[pair.Key] = pair.Value ?? Null;
			this.value = copy;
		}

		#region Kinds

		public object Value
		{
			get { return value; }
		}

		public bool IsNull { get { return value == null; } }
		public bool IsBool { get { return value is bool; } }
		public bool IsString { get { return value is string; } }

		/// <summary>
		/// True for every number.
		/// </summary>
		public bool IsDouble { get { return value is double; } }

		/// <summary>
		/// A whole number from 0 to 255.
		/// </summary>
		public bool IsByte { get { return IsWhole(byte.MinValue, byte.MaxValue); } }
		public bool IsSByte { get { return IsWhole(sbyte.MinValue, sbyte.MaxValue); } }
		public bool IsShort { get { return IsWhole(short.MinValue, short.MaxValue); } }
		public bool IsInt { get { return IsWhole(int.MinValue, int.MaxValue); } }

		public bool IsArray { get { return value is FlexibleList<JsonValue> || value is TypedArray; } }
		public bool IsObject { get { return value is ReflectableDict<string, JsonValue>; } }

		public bool IsUInt8Array { get { return value is ByteArray; } }
		public bool IsInt8Array { get { return value is SByteArray; } }
		public bool IsInt16Array { get { return value is ShortArray; } }
		public bool IsInt32Array { get { return value is IntArray; } }
		public bool IsFloat32Array { get { return value is FloatArray; } }
		public bool IsFloat64Array { get { return value is DoubleArray; } }

		bool IsWhole(double min, double max)
		{
			if (!(value is double))
				return false;
			var d = (double)value;
			return d == Math.Floor(d) && d >= min && d <= max;
		}

		internal string Kind
		{
			get
			{
				if (value == null) return "null";
				if (value is bool) return "bool";
				if (value is double) return "number";
				if (value is string) return "string";
				return IsArray ? "array" : "object";
			}
		}

		#endregion

		#region Arrays and objects

		ReflectableDict<string, JsonValue> Entries
		{
			get
			{
				var dict = value as ReflectableDict<string, JsonValue>;
				if (dict == null)
					throw new JsonIndexException("A JSON " + Kind + " has no keys.");
				return dict;
			}
		}

		/// <summary>
		/// The number of values of an array, or of entries of an object.
		/// </summary>
		public int Count
		{
			get
			{
				var list = value as FlexibleList<JsonValue>;
				if (list != null)
					return list.Count;
				var typed = value as TypedArray;
				if (typed != null)
					return typed.Length;
				return Entries.Count;
			}
		}

		/// <summary>
		/// The values of an array, or of the entries of an object.
		/// </summary>
		public IEnumerable<JsonValue> Values
		{
			get
			{
				var list = value as FlexibleList<JsonValue>;
				if (list != null)
					return list;
				var typed = value as TypedArray;
				if (typed != null)
					return typed;
				return Entries.Values;
			}
		}

		public IEnumerator<JsonValue> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		/// <summary>
		/// The entries of an object.
		/// </summary>
		public IEnumerable<KeyValuePair<string, JsonValue>> Pairs
		{
			get { return Entries; }
		}

		public JsonValue this[int index]
		{
			get
			{
				if (!IsArray)
					throw new JsonIndexException("A JSON " + Kind + " has no indices.");
				if (index < 0 || index >= Count)
					throw new JsonIndexException("Index " + index.ToStringInvariant() + " is outside the JSON array of " + Count.ToStringInvariant() + " values.");
				var typed = value as TypedArray;
				return typed != null ? new JsonValue(typed.GetValue(index)) : ((FlexibleList<JsonValue>)value)[index];
			}
		}

		public JsonValue this[string key]
		{
			get
			{
				JsonValue result;
				if (!Entries.TryGetValue(key, out result))
					throw new JsonIndexException("The JSON object has no key '" + key + "'.");
				return result;
			}
			set
			{
				Entries[key] = value ?? Null;
			}
		}

		/// <summary>
		/// False for a value that is not an object.
		/// </summary>
		public bool ContainsKey(string key)
		{
			return IsObject && Entries.ContainsKey(key);
		}

		/// <summary>
		/// False for a value that is not an object.
		/// </summary>
		public bool TryGetValue(string key, out JsonValue result)
		{
			result = null;
			return IsObject && Entries.TryGetValue(key, out result);
		}

		/// <summary>
		/// With allowMissing a missing key gives <see cref="Null"/> instead of throwing.
		/// </summary>
		public JsonValue Get(string key, bool allowMissing)
		{
			JsonValue result;
			if (allowMissing && !TryGetValue(key, out result))
				return Null;
			return this[key];
		}

		/// <summary>
		/// Appends to an array.
		/// </summary>
		public void Add(JsonValue item)
		{
			var list = value as FlexibleList<JsonValue>;
			if (list == null)
				throw new JsonIndexException("Cannot add to a JSON " + Kind + ".");
			list.Add(item ?? Null);
		}

		/// <summary>
		/// Empties an array or an object.
		/// </summary>
		public void Clear()
		{
			var list = value as FlexibleList<JsonValue>;
			if (list != null)
				list.Clear();
			else
				Entries.Clear();
		}

		#endregion

		#region Conversions

		double Number(string type)
		{
			if (!(value is double))
				throw new InvalidCastException("Cannot read a JSON " + Kind + " as " + type + ".");
			return (double)value;
		}

		static JsonValue NotNull(JsonValue json, string type)
		{
			if (json == null)
				throw new InvalidCastException("Cannot read a missing JSON value as " + type + ".");
			return json;
		}

		public static implicit operator double(JsonValue json) { return NotNull(json, "double").Number("double"); }

		/// <summary>
		/// Drops the fraction.
		/// </summary>
		public static implicit operator int(JsonValue json) { return (int)NotNull(json, "int").Number("int"); }
		public static explicit operator float(JsonValue json) { return (float)NotNull(json, "float").Number("float"); }
		public static explicit operator short(JsonValue json) { return (short)NotNull(json, "short").Number("short"); }
		public static explicit operator sbyte(JsonValue json) { return (sbyte)NotNull(json, "sbyte").Number("sbyte"); }
		public static explicit operator byte(JsonValue json) { return (byte)NotNull(json, "byte").Number("byte"); }

		public static implicit operator bool(JsonValue json)
		{
			if (!(NotNull(json, "bool").value is bool))
				throw new InvalidCastException("Cannot read a JSON " + json.Kind + " as bool.");
			return (bool)json.value;
		}

		/// <summary>
		/// Null and a missing value give null.
		/// </summary>
		public static implicit operator string(JsonValue json)
		{
			if (json == null || json.value == null)
				return null;
			if (!(json.value is string))
				throw new InvalidCastException("Cannot read a JSON " + json.Kind + " as string.");
			return (string)json.value;
		}

		public static implicit operator JsonValue(string value) { return new JsonValue(value); }
		public static implicit operator JsonValue(bool value) { return value ? True : False; }
		public static implicit operator JsonValue(int value) { return new JsonValue(value); }
		public static implicit operator JsonValue(double value) { return new JsonValue(value); }

		/// <summary>
		/// A string gives its text, anything else its JSON text.
		/// </summary>
		public override string ToString()
		{
			return value as string ?? Json.Stringify(this);
		}

		/// <summary>
		/// A new T filled from the JSON by its <see cref="IMappable{T}"/> contract.
		/// </summary>
		public static T Create<T>(JsonValue json) where T : IMappable, IMappable<T>, new()
		{
			return (T)new T().ObjectFromJson(json);
		}

		/// <summary>
		/// Changes a plain value into the form <see cref="Value"/> holds: null, bools and strings
		/// stay, chars become strings, numbers and enums doubles, a JsonValue gives its Value,
		/// binary data a ByteArray, dictionaries (and DynamicMaps) objects and other enumerables
		/// arrays, their items changed the same way; a [Parsable] type gives its ToString(), which
		/// its Parse reads back. False for anything else.
		/// </summary>
		public static bool TryConvertValue(object value, out object result)
		{
			return ToStored(value, false, out result);
		}

		/// <summary>
		/// As <see cref="TryConvertValue"/>; with reflect, any other object becomes an object of its
		/// reflectable fields and properties (<see cref="JsonReflection.GetMembers"/>).
		/// </summary>
		internal static bool ToStored(object value, bool reflect, out object result)
		{
			result = null;
			if (value == null)
				return true;
			var json = value as JsonValue;
			if (json != null)
			{
				result = json.value;
				return true;
			}
			if (value is bool || value is string || value is TypedArray)
			{
				result = value;
				return true;
			}
			if (value is char)
			{
				result = value.ToString();
				return true;
			}
			if (value is Enum || value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
				|| value is long || value is ulong || value is float || value is double || value is decimal)
			{
				result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			var binary = value as BinaryData;
			if (binary != null)
			{
				result = ToByteArray(binary);
				return true;
			}
			if (value is DynamicMap)
				value = (Dictionary<string, object>)(DynamicMap)value;

			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				var dict = new ReflectableDict<string, JsonValue>(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					JsonValue item;
					if (!TryWrap(entry.Value, reflect, out item))
						return false;
					dict[entry.Key.ToStringInvariant()] = item;
				}
				result = dict;
				return true;
			}
			var enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				var list = new FlexibleList<JsonValue>();
				foreach (var element in enumerable)
				{
					JsonValue item;
					if (!TryWrap(element, reflect, out item))
						return false;
					list.Add(item);
				}
				result = list;
				return true;
			}
			if (value.GetType().IsDefined(typeof(ParsableAttribute), true))
			{
				result = value.ToString();
				return true;
			}
			if (!reflect)
				return false;

			var members = new ReflectableDict<string, JsonValue>();
			foreach (var member in JsonReflection.GetMembers(value.GetType()))
			{
				JsonValue item;
				if (!TryWrap(JsonReflection.GetValue(member, value), true, out item))
					return false;
				members[member.Name] = item;
			}
			result = members;
			return true;
		}

		static bool TryWrap(object value, bool reflect, out JsonValue result)
		{
			object stored;
			result = ToStored(value, reflect, out stored) ? Wrap(stored) : null;
			return result != null;
		}

		/// <summary>
		/// A stored value as a JsonValue; arrays as <see cref="JArray"/>, objects as
		/// <see cref="JObject"/>.
		/// </summary>
		internal static JsonValue Wrap(object stored)
		{
			var list = stored as FlexibleList<JsonValue>;
			if (list != null)
				return new JArray(list);
			var typed = stored as TypedArray;
			if (typed != null)
				return new JArray(typed);
			var dict = stored as ReflectableDict<string, JsonValue>;
			if (dict != null)
				return new JObject(dict);
			if (stored == null)
				return Null;
			if (stored is bool)
				return (bool)stored ? True : False;
			return new JsonValue(stored, false);
		}

		static ByteArray ToByteArray(BinaryData binary)
		{
			var data = binary.Data;
			if (data.Length != binary.Length)
			{
				var copy = new byte[binary.Length];
				Buffer.BlockCopy(data, 0, copy, 0, binary.Length);
				data = copy;
			}
			return new ByteArray(data);
		}

		#endregion
	}
}
