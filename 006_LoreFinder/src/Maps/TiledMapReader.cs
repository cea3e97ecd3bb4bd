namespace LoreFinder.Maps
{
	using Brivizo;

	/// <summary>
	/// Can read a json file produced in tiled.
	/// </summary>
	public static partial class TiledMapReader
	{
		public static Map LoadFromJson(string json)
		{
			Map map = new Map();
			// Parses the text and fills the new map through the overload taking parsed data and a
			// map.
			var data = Brivizo.Serialization.Json.Parse(json, true);
			LoadTilesets(data, map);
			LoadFromJson(data, map);
			return map;
		}
		//Will load tilesets into the given map.
		public static void LoadTilesets(dynamic data, Map map)
		{
			for (int i = 0; i < data.tilesets.length; i++)
			{
				var jsondata = data.tilesets[i];
				// Each tileset keeps the first tile number it covers, read from firstgid.
				map.Tilesets.Add(new TilesetInfo((int)jsondata.firstgid, Core.Content.Load<Tileset>(jsondata.source)));
			}
		}
	}
}
