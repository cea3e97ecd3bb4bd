/*
 * Map data filled by reflection: map size, tile size, layers, tilesets and properties.
 */
using Brivizo;

#pragma warning disable 649, 169

namespace LD32.Json
{
	[DefaultMemberReflectability]
	public class MapJson
	{
		public int Height { get; set; }
		public int Width { get; set; }
		public int TileWidth { get; set; }
		public int TileHeight { get; set; }
		public ReflectableList<LayerJson> Layers { get; set; }
		public ReflectableList<TilesetJson> Tilesets { get; set; }
		public ReflectableDict<string, object> Properties { get; set; }

		/// <summary>
		/// Each layer goes through LayerJson.Clone, so tile data can change on the copy. Tilesets
		/// and Properties are assigned as is.
		/// </summary>
		public MapJson Clone()
		{
			MapJson mapJson = new MapJson();
			mapJson.Width = this.Width;
			mapJson.Height = this.Height;
			mapJson.TileWidth = this.TileWidth;
			mapJson.TileHeight = this.TileHeight;
			mapJson.Layers = new ReflectableList<LayerJson>();
			foreach (var layer in Layers)
				mapJson.Layers.Add(layer.Clone());
			mapJson.Tilesets = this.Tilesets;
			mapJson.Properties = this.Properties;

			return mapJson;
		}
	}

}
