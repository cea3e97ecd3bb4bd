/*
 * Checks whether a dynamic map object has a properties.data entry, and scales an object's position
 * and size down by 16 into a Rectangle.
 */
using Brivizo;

namespace LoreFinder.Maps
{
	public static partial class TiledMapReader
	{
		private static bool HasData(dynamic obj)
		{
			// The && order matters: obj.properties is read only after the null and key checks
			// succeed.
			return
				obj != null
				&& DynamicMap.ContainsKey(obj, "properties")
				&& DynamicMap.ContainsKey(obj.properties, "data");
		}

		public static Rectangle ObjectMapToArea(dynamic map)
		{
			// Each value is cast to int, then divided by 16 with truncation, so 40 and 47 both
			// give 2.
			int x = (int)map.x / 16;
			int y = (int)map.y / 16;
			int w = (int)map.width / 16;
			int h = (int)map.height / 16;
			return new Rectangle(x, y, w, h);
		}
	}
}
