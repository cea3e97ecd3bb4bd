/*
 * An editor-side grid layer: a rectangle in map-tile coordinates that stores one value and one
 * theme byte per cell, in row-major arrays. The indexers turn map coordinates into array offsets
 * and return defaults outside the rectangle. Resize copies the old cells into a new rectangle at
 * the same map positions. The non-generic base class lets callers handle layers of different value
 * types together.
 */
using System;
using System.CodeDom;
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public abstract class EditLayer
	{
		/// <summary>
		/// Holds one byte per cell, the same size as Data, and is read and written through
		/// ThemeArray.
		/// </summary>
		protected byte[] theme;
		
		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }

		public abstract void Resize(Rectangle size);
		
		public abstract void ClearTile(int x, int y);
		public abstract bool IsNone(int x, int y);
		
		public abstract bool IsOfType(Type t);

		public ThemeArray Theme { get; protected set; }
		
		protected EditLayer()
		{
		}
		
		/// <summary>
		/// A view over the parent's theme bytes. Reads outside the rectangle return 0, but the
		/// setter has no bounds check, so the layer must first be grown to cover the cell.
		/// </summary>
		public class ThemeArray
		{
			private EditLayer parent;
			
			public ThemeArray(EditLayer layer)
			{
				this.parent = layer;
			}
			
			public byte this[int x, int y]
			{
				get
				{
					if (x < parent.X || y < parent.Y || x >= parent.X + parent.Width || y >= parent.Y + parent.Height)
						return 0;
					// Example: with X = −2, Y = 1 and Width = 5, the cell (0, 3) maps to index 2 ×
					// 5 + 2 = 12.
					return parent.theme[(y - parent.Y) * parent.Width + (x - parent.X)];
				}
				set
				{
					parent.theme[(y - parent.Y) * parent.Width + (x - parent.X)] = value;
				}
			}
		}
	}

	public class EditLayer<T> : EditLayer, ICloneable
	{
		public T[] Data { get; set; }

		public EditLayer(int width, int height)
		{
			Width = width;
			Height = height;
			Data = new T[width * height];
			theme = new byte[width * height];
			Theme = new ThemeArray(this);
		}
		
		public EditLayer<T> Clone()
		{
			// The constructor leaves X and Y at 0, so the copy sets them explicitly.
			EditLayer<T> cp = new EditLayer<T>(Width, Height);
			Array.Copy(Data, cp.Data, Data.Length);
			Array.Copy(theme, cp.theme, theme.Length);
			cp.Width = Width;
			cp.Height = Height;
			cp.X = X;
			cp.Y = Y;
			return cp;
		}
		
		object ICloneable.Clone()
		{
			return Clone();
		}
		
		/// <summary>
		/// Expects size to contain the old rectangle; every old cell is placed at the same map
		/// position. Example: with an old X of 0 and a new Left of −2, old column 0 lands in new
		/// column 2.
		/// </summary>
		public override void Resize(Rectangle size)
		{
			T[] data = new T[size.Width * size.Height];
			byte[] theme = new byte[size.Width * size.Height];
			
			int oldY = 0;
			int newY = this.Y - size.Top;
			for (; oldY < this.Height; ++oldY,++newY)
			{
				int oldX = 0;
				int newX = this.X - size.Left;
				for (;oldX < this.Width; ++oldX,++newX)
				{
					int ni = newY * size.Width + newX;
					int oi = oldY * this.Width + oldX;
					data[ni] = this.Data[oi];
					theme[ni] = this.theme[oi];
				}
			}
			
			this.Data = data;
			this.theme = theme;
			
			X = size.Left;
			Y = size.Top;
			Width = size.Width;
			Height = size.Height;
		}
		
		public override void ClearTile(int x, int y)
		{
			this[x, y] = default(T);
			Theme[x, y] = 0;
		}
		
		public override bool IsOfType(Type t)
		{
			return typeof(T) == t;
		}
		
		/// <summary>
		/// Returns true for a cell holding default(T), and also for any cell outside the rectangle.
		/// </summary>
		public override bool IsNone(int x, int y)
		{
			T obj = this[x, y];
			return obj.Equals(default(T));
		}

		public T this[int x, int y]
		{
			get
			{
				if (x < X || y < Y || x >= X + Width || y >= Y + Height)
					return default(T);
					
				return this.Data[(y - this.Y) * this.Width + (x - this.X)];
			}
			set
			{
				this.Data[(y - this.Y) * this.Width + (x - this.X)] = value;
			}
		}
	}
}
