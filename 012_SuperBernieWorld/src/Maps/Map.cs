/*
 * Loads a map asset from a JSON text file and produces playable copies of it. Load records the
 * name and filename, reads the file asynchronously, parses it, has TiledMapReader load the
 * tilesets and then calls FinalizeContent. FinalizeContent reads the rest of the map only once
 * every referenced tileset is loaded, then sets Ready and raises OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Serialization;
using Brivizo.Text;
using SuperBernieWorld.Entities;

namespace SuperBernieWorld.Maps
{
	public class Map : IAsset
	{
		public int Width, Height;
		public List<TilesetInfo> Tilesets;
		public List<MapLayer> Layers;
		public List<Entity> Entities;

		private JsonValue jsonData;

		public Map()
		{
			this.Tilesets = new List<TilesetInfo>();
			this.Layers = new List<MapLayer>();
			this.Entities = new List<Entity>();
		}

		/// <summary>
		/// Layers and entities are cloned because MapInstance.Init clears cells and adds layers and
		/// entities, so this Map's own data stays unchanged.
		/// </summary>
		public MapInstance MakeInstance()
		{
			var mi = new MapInstance
			{
				Width = Width,
				Height = Height,
				Tilesets = Tilesets.ToList(),
				Layers = Layers.Select(l => l.Clone()).ToList(),
				Entities = Entities.Select(e => e.Clone()).ToList(),
			};
			mi.Init();
			return mi;
		}


		public event AssetLoadedHandler OnLoad;

		public void FinalizeContent()
		{
			if (this.jsonData == null)
				return;
			if (Tilesets != null)
			{
				foreach (var t in Tilesets)
				{
					// A tileset that has not finished loading ends the call early: nothing more is
					// read, Ready stays false and no event is raised.
					if (t.Tileset != null && !t.Tileset.Loaded)
						return;
				}
			}
			TiledMapReader.LoadFromJson(this.jsonData, this);
			this.Ready = true;

			if (OnLoad != null)
				OnLoad(this);
		}

		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			Filename = file;
			// Strips the content root plus one separator character, so root "Content" and file
			// "Content/maps/a.json" leave "maps/a.json".
			if (Filename.StartsWith(content.ContentRoot))
				Filename = Filename.Substring(content.ContentRoot.Length + 1);
			File.Load<TextFile>(file, (f) =>
			{
				var s = (f as FileResult<TextFile>).Value.Contents;
				this.jsonData = Json.Parse(s);
				TiledMapReader.LoadTilesets(this.jsonData, this);
				this.FinalizeContent();
			});
		}

		public bool Loaded { get; set; }

		public string Name { get; set; }

		public bool Ready { get; set; }

		public string Filename { get; set; }
	}
}
