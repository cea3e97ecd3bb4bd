using System.Collections.Generic;
using System.Text;
using Brivizo.Text;

namespace Brivizo.Localization
{
	/// <summary>
	/// One translated text: the localizable field it belongs to, named Namespace.Class.Field, and
	/// its text.
	/// </summary>
	public class LocalizedField
	{
		public LocalizedField(string field, string text)
		{
			Field = field;
			Text = text;
		}

		public string Field { get; private set; }

		public string Text { get; private set; }
	}

	/// <summary>
	/// The texts of one language, loaded from a CSV file: one row a field, its name in the first
	/// column and its text in the second. A value with commas, quotes or line breaks is quoted, a
	/// quote in it doubled. Rows with fewer than two columns are skipped.
	/// </summary>
	public class GameLanguage : IAsset
	{
		readonly List<LocalizedField> fields = new List<LocalizedField>();

		/// <summary>
		/// The name the language is shown under; the game sets it.
		/// </summary>
		public string Name { get; set; }

		public bool Loaded { get; private set; }

		public bool Ready { get { return Loaded; } }

		public IEnumerable<LocalizedField> Fields { get { return fields; } }

		public event AssetLoadedHandler OnLoad;

		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			File.Load<TextFile>(file, result =>
			{
				foreach (var row in ReadCsv(((FileResult<TextFile>)result).Value.Contents))
					if (row.Count >= 2)
						fields.Add(new LocalizedField(row[0].Trim(), row[1]));
				Loaded = true;
				if (OnLoad != null)
					OnLoad(this);
			});
		}

		public void FinalizeContent()
		{
		}

		static IEnumerable<List<string>> ReadCsv(string text)
		{
			var row = new List<string>();
			var value = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != '"')
						value.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"')
						value.Append(text[++i]);
					else
						quoted = false;
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					row.Add(value.ToString());
					value.Clear();
				}
				else if (c == '\n')
				{
					row.Add(value.ToString());
					value.Clear();
					yield return row;
					row = new List<string>();
				}
				else if (c != '\r')
					value.Append(c);
			}
			if (value.Length > 0 || row.Count > 0)
			{
				row.Add(value.ToString());
				yield return row;
			}
		}
	}
}
