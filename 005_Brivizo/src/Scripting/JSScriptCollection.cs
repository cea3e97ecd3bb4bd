/*
 * Keeps script sources keyed by relative path, so slash and backslash spellings of one path reach
 * the same entry. Every key passes through ConvertName before the dictionary is touched. Every
 * write goes through CheckReadOnly, including Add, which sets through the indexer. The dictionary
 * may be shared with its creator, such as DonkeyVM, so outside writes show up here too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Scripting
{
	public class JSScriptCollection : ICollection<KeyValuePair<string,string>>
	{
		/// <summary>
		/// The dictionary is kept by reference and not copied when one is passed in.
		/// </summary>
		Dictionary<string, string> scripts;
		bool readOnly;

		public static Exception ReadOnlyException()
		{
			return new InvalidOperationException ("Cannot modify ReadOnly JSScriptCollection");
		}

		public JSScriptCollection()
		{
			scripts = new Dictionary<string, string> ();
		}

		public JSScriptCollection (Dictionary<string, string> dict, bool readOnly)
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
		/// Both separators become Platform.PathSeparator, so "ui/main.js" and "ui\main.js" map to
		/// one key; the call is idempotent.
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
				if (scripts.TryGetValue (ConvertName(name), out value))
					return value;
				else
					return null;
			}
			set
			{
				CheckReadOnly ();
				name = ConvertName (name);
				// Setting null removes the entry instead of storing null.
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

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return scripts.GetEnumerator ();
		}

		/// <summary>
		/// An existing key is overwritten rather than rejected, and a null script removes it.
		/// </summary>
		public void Add(string name, string script)
		{
			name = ConvertName (name);
			this [name] = script;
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

		/// <summary>
		/// Matches only when both the normalized key and the stored text are equal.
		/// </summary>
		public bool Contains(KeyValuePair<string,string> item)
		{
			KeyValuePair<string, string> search = new KeyValuePair<string, string> (ConvertName (item.Key), item.Value);
			return scripts.Contains (search);
		}

		/// <summary>
		/// The target array gets keys exactly as stored in the dictionary.
		/// </summary>
		void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string,string>>.CopyTo (System.Collections.Generic.KeyValuePair<string,string>[] array, int arrayIndex)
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

		bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string,string>>.Remove(System.Collections.Generic.KeyValuePair<string,string> item)
		{
			CheckReadOnly ();
			string name = ConvertName (item.Key);
			string value;
			// Removes only when the stored text equals item.Value; a missing key or a different
			// value returns false.
			return scripts.TryGetValue (name, out value) && value == item.Value && scripts.Remove(name);
		}
	}
}
