using System;
using System.Linq;
using System.Reflection;

namespace Brivizo.Localization
{
	/// <summary>
	/// Puts the texts of a language into the static string fields marked [Localizable].
	/// </summary>
	public static class Localizer
	{
		/// <summary>
		/// Each field of the language, named Namespace.Class.Field, is looked up in the loaded
		/// assemblies; a static string field with the Localizable attribute gets the text. Names
		/// that match no such field are skipped.
		/// </summary>
		public static void Load(GameLanguage language)
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var item in language.Fields)
			{
				int dot = item.Field.LastIndexOf('.');
				if (dot <= 0)
					continue;
				var typeName = item.Field.Substring(0, dot);
				var type = assemblies.Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
				var field = type == null ? null : type.GetField(item.Field.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
				if (field != null && field.FieldType == typeof(string) && field.IsDefined(typeof(LocalizableAttribute), false))
					field.SetValue(null, item.Text);
			}
		}
	}
}
