/*
 * Holds one map layer filled by reflection: either a tile grid stored row by row, with Width,
 * Height and an X, Y origin, or a list of objects. The layer can be copied, grown to a new
 * rectangle, and read or written by map coordinates.
 */
using System;
using Brivizo;

#pragma warning disable 649, 169

namespace LD32.Json
{
	[DefaultMemberReflectability]
	public class LayerJson
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public double Opacity { get; set; }
		public ReflectableList<int> Data { get; set; }
		public bool Visible { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public ReflectableList<ObjectJson> Objects { get; set; }

		/// <summary>
		/// Data gets a new list, while Objects is assigned as is.
		/// </summary>
		public LayerJson Clone()
		{
			var layer = new LayerJson();
			layer.Width = this.Width;
			layer.Height = this.Height;
			layer.Name = this.Name;
			layer.Type = this.Type;
			layer.Opacity = this.Opacity;
			layer.Visible = this.Visible;
			layer.X = this.X;
			layer.Y = this.Y;

			if (this.Data != null)
				layer.Data = new ReflectableList<int>(this.Data);
			layer.Objects = this.Objects;

			return layer;
		}

		/// <summary>
		/// Copies each old tile into the new grid at its offset from the new origin, and any cell
		/// not covered stays 0. The new rectangle must contain the old one, or an index falls
		/// outside newData.
		/// </summary>
		public void Resize(Rectangle size)
		{
			int[] newData = new int[size.Width * size.Height];

			// Copy old over
			int j = 0;
			int oldRow = Y - size.Top;
			while (j < Height)
			{
				int i = 0;
				int oldCol = X - size.Left;
				while (i < Width)
				{
					newData[oldRow * size.Width + oldCol] = Data[j * Width + i];
					i++;
					oldCol++;
				}
				j++;
				oldRow++;
			}
			Data = new ReflectableList<int>(newData);
			X = size.Left;
			Y = size.Top;
			Width = size.Width;
			Height = size.Height;

		}

		/// <summary>
		/// Stored values are tile ids plus one, so a stored 0 reads as -1, the same as a cell
		/// outside the layer; the setter adds the one back.
		/// </summary>
		public int this[int x, int y]
		{
			get 
			{
				if (x < X || y < Y || x >= X + Width || y >= Y + Height)
					return -1;
				return Data[(y - Y) * Width + (x - X)] - 1;
			}
			set
			{
				Data[(y - Y) * Width + (x - X)] = value + 1;
			}
		}
	}
}
