/*
 * Holds an object image with its size and type. Without a type, the image's file name minus its
 * extension is used, so "objects/spring.png" gives "spring".
 */
using System;
using Brivizo;

namespace SuperBernieWorld.Maps
{
	public class ObjectTile
	{
		public readonly string Image;
		public readonly int Width;
		public readonly int Height;
		public readonly string Type;
		public JsonValue DefaultData;
		public bool IsAligned;

		public ObjectTile(string image, int width, int height, string type = null)
		{
			Image = image; Width = width; Height = height;
			Type = type ?? Platform.GetFileNameWithoutExtension(Platform.NormalizePath(image));
		}
	}
}
