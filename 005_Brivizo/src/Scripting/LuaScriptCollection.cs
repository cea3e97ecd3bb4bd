/*
 * Holds Lua script sources by path and has the same behaviour as JSScriptCollection; only the
 * exception message differs. Every key is normalized by ConvertName, and each write first passes
 * CheckReadOnly. When a dictionary is passed in, it is shared, so changes made by its owner show
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Scripting
{
	public class LuaScriptCollection : ICollection<KeyValuePair<string,string>>
	{
		Dictionary<string, string> scripts;
		bool readOnly;

		public static Exception ReadOnlyException()
		{
			return new InvalidOperationException ("Cannot modify ReadOnly LuaScriptCollection");
		}

		public LuaScriptCollection()
		{
			scripts = new Dictionary<string, string> ();
		}

		/// <summary>
		/// The given dictionary is used directly, so both sides see each other's changes.
		/// </summary>
		public LuaScriptCollection (Dictionary<string, string> dict, bool readOnly)
		{
			scripts = dict;
			this.readOnly = readOnly;
		}

		void CheckReadOnly()
		{
			if (readOnly)
				throw ReadOnlyException ();
		}

		/// <summary>
		/// Backslash and forward slash both become Platform.PathSeparator, so mixed spellings of a
		/// path collide on purpose.
		/// </summary>
		string ConvertName(string name)
		{
			return name.Replace ("\\", Platform.PathSeparator).Replace ("/", Platform.PathSeparator);
		}

		public string this [string name]
		{
			get
			{
				string value;
				if (scripts.TryGetValue (ConvertName (name), out value))
					return value;
				else
					return null;
			}
			set
			{
				// A read-only collection throws before the name is even converted.
				CheckReadOnly ();
				name = ConvertName (name);
				// Null works as delete, so the getter's null result always means the name is
				// absent.
				if (value == null)
					scripts.Remove (name);
				else
					scripts [name] = value;
			}
		}

		public IEnumerator<KeyValuePair<string,string>> GetEnumerator()
		{
			return scripts.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return scripts.GetEnumerator ();
		}

		/// <summary>
		/// Sets through the indexer, so an existing name is replaced and a read-only check applies.
		/// </summary>
		public void Add(string name, string script)
		{
			name = ConvertName (name);
			this[name] = script;
		}

		public void Add(KeyValuePair<string, string> item)
		{
			string name = ConvertName (item.Key);
			this [name] = item.Value;
		}

		public void Clear()
		{
			CheckReadOnly ();
			scripts.Clear ();
		}

		public bool ContainsKey(string name)
		{
			name = ConvertName (name);
			return scripts.ContainsKey (name);
		}

		public bool Contains(KeyValuePair<string,string> item)
		{
			// Both key and value must match; the key is normalized first.
			KeyValuePair<string, string> search = new KeyValuePair<string, string> (ConvertName (item.Key), item.Value);
			return scripts.Contains (search);
		}

		void ICollection<KeyValuePair<string,string>>.CopyTo (KeyValuePair<string,string>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, string>>)scripts).CopyTo (array, arrayIndex);
		}

		public int Count { get { return scripts.Count; } }
		public bool IsReadOnly { get { return readOnly; } }

		public bool Remove(string name)
		{
			CheckReadOnly ();
			name = ConvertName (name);
			return scripts.Remove (name);
		}

		bool ICollection<KeyValuePair<string,string>>.Remove(KeyValuePair<string,string> item)
		{
			CheckReadOnly ();
			string name = ConvertName (item.Key);
			string value;
			// The value must match before anything is removed, so a stale pair leaves the current
			// entry in place.
			return scripts.TryGetValue (name, out value) && value == item.Value && scripts.Remove (name);
		}
	}
}
