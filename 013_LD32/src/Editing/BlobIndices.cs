/*
 * Turns an 8-neighbour occupancy pattern into a tile position in a tileset. The constructor reads
 * from JSON the bit value given to each neighbour, plus a list of tiles, each with a pixel source
 * and the indices it serves. IndexFromTiles ORs together the bits of the neighbours that are set,
 * and GetOffset looks that index up in the table.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Serialization;

namespace LD32.Editing
{
	public class BlobIndices
	{
		public int TileSize;
		/// <summary>
		/// Bit values are stored clockwise from top-left, and IndexFromTiles reads them in that
		/// same order.
		/// </summary>
		public int[] Bits;
		/// <summary>
		/// Maps a blob index to tile coordinates, measured in tiles rather than pixels. If a later
		/// tile lists the same index, it overwrites the earlier entry.
		/// </summary>
		public Dictionary<int, Point> Offsets;
		
		public BlobIndices(JsonValue json, int tileSize = 16)
		{
			TileSize = tileSize;
			
			Bits = new int[]
			{
				json["bits"]["topLeft"],
				json["bits"]["top"],
				json["bits"]["topRight"],
				json["bits"]["right"],
				json["bits"]["bottomRight"],
				json["bits"]["bottom"],
				json["bits"]["bottomLeft"],
				json["bits"]["left"]
			};
			
			Offsets = new Dictionary<int, Point>();
			for (int i = 0; i < json["tiles"].Count; ++i)
			{
				JsonValue tile = json["tiles"][i];
				// The pixel source is divided by tileSize using integer division. For example, a
				// source of (48, 16) with a tileSize of 16 gives (3, 1).
				Point offset = new Point(tile["source"]["x"] / tileSize, tile["source"]["y"] / tileSize);
				
				for (int j = 0; j < tile["indices"].Count; ++j)
				{
					Offsets[tile["indices"][j]] = offset;
				}
			}
		}
		
		public Point GetOffset(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
		{
			int index = IndexFromTiles(topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left);
			Point offset;
			// A pattern that the JSON never lists throws an exception rather than returning a
			// fallback.
			if (Offsets.TryGetValue(index, out offset))
				return offset;
			else
				throw new Exception("Invalid blob index " + index);
		}
		
		/// <summary>
		/// Example: if the JSON gives top = 2 and right = 8, then only top and right being set
		/// yields index 10. Neighbours that share a bit value cannot be told apart.
		/// </summary>
		public int IndexFromTiles(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
		{
			int index = 0;
			if (topLeft)
				index |= Bits[0];
			if (top)
				index |= Bits[1];
			if (topRight)
				index |= Bits[2];
			if (right)
				index |= Bits[3];
			if (bottomRight)
				index |= Bits[4];
			if (bottom)
				index |= Bits[5];
			if (bottomLeft)
				index |= Bits[6];
			if (left)
				index |= Bits[7];
			return index;
		}
	}
}
