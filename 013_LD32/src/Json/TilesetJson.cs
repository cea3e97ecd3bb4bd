/*
 * Plain tileset record filled by reflection, with no logic of its own: an image and its size, tile
 * size, margin and spacing, and free-form properties.
 */
using Brivizo;

#pragma warning disable 649, 169

namespace LD32.Json
{
	[DefaultMemberReflectability]
	public class TilesetJson
	{
		public int FirstGID { get; set; }
		public string Image { get; set; }
		public int ImageWidth { get; set; }
		public int ImageHeight { get; set; }
		public int Margin { get; set; }
		public string Name { get; set; }
		public int Spacing { get; set; }
		public int TileHeight { get; set; }
		public int TileWidth { get; set; }
		public ReflectableDict<string, object> Properties { get; set; }
	}
}
