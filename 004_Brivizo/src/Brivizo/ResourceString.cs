/*
 * Looks up English exception messages by key. A key missing from the table comes back unchanged as
 * its own message, so Get never throws for an unknown key.
 */
using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// Messages of the exceptions the collections throw, by key.
	/// </summary>
	public static class ResourceString
	{
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>
		{
			{ "InvalidOperation_EnumFailedVersion", "Collection was modified; enumeration operation may not execute." },
			{ "InvalidOperation_EnumOpCantHappen", "Enumeration has either not started or has already finished." },
		};

		public static string Get(string key)
		{
			string value;
			return strings.TryGetValue(key, out value) ? value : key;
		}
	}
}
