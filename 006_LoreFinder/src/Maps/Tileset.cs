using System;
using Brivizo;

namespace LoreFinder.Maps
{
	/// <summary>
	/// A tileset of the map editor, saved apart from its maps: its image cut into tiles of
	/// tilewidth by tileheight, columns to a row, from margin on and spacing apart, numbered row
	/// by row. The image path is relative to the tileset's file. Loaded once the image has.
	/// </summary>
	public class Tileset : IAsset
	{
		SubTexture[] tiles;
		Texture texture;
		dynamic data;
		bool loaded;

		public event AssetLoadedHandler OnLoad;

		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;

			File.Load<Brivizo.Text.TextFile>(file, f =>
			{
				var json = Brivizo.Serialization.Json.Parse(((FileResult<Brivizo.Text.TextFile>)f).Value.Contents, true);
				texture = content.LoadTexture(name.Substring(0, name.LastIndexOf('/') + 1) + (string)json.image, true, false, true);
				data = json;
			});
		}

		public void FinalizeContent()
		{
			if (loaded || data == null || !texture.Loaded)
				return;

			int width = (int)data.tilewidth, height = (int)data.tileheight, columns = (int)data.columns;
			int margin = (int)data.margin, spacing = (int)data.spacing;

			tiles = new SubTexture[(int)data.tilecount];
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = new SubTexture(texture, new Rectangle(margin + i % columns * (width + spacing),
					margin + i / columns * (height + spacing), width, height));
			}

			loaded = true;
			if (OnLoad != null)
				OnLoad(this);
		}

		public string Name { get; private set; }

		public bool Loaded
		{
			get { return loaded; }
		}

		public bool Ready
		{
			get { return Loaded; }
		}

		public int Count
		{
			get { return tiles.Length; }
		}

		public SubTexture this[int index]
		{
			get { return tiles[index]; }
		}
	}
}
