/*
 * The base class for editor brushes that paint into a level map layer and a matching editor data
 * layer. Draw first grows every map layer and edit layer so they include the painted cell.
 * SwitchTheme moves a tile index to another theme's block within its 64-wide tileset row, and
 * records the new theme in the data layer.
 */
using System;
using System.CodeDom;
using System.Linq;
using Brivizo;
using LD32.Json;

namespace LD32.Editing
{
	public abstract class Brush
	{
		/// <summary>
		/// Horizontal themes sit 7 columns apart within the column range 0–56. Vertical themes sit
		/// 1 column apart within 56–64. These ranges are passed to Calc.Wrap.
		/// </summary>
		public const int TilesX = 64;
		public const int HAdvance = 7;
		public const int HMin = 0;
		public const int HMax = 56;
		
		public const int VAdvance = 1;
		public const int VMin = 56;
		public const int VMax = 64;

		public abstract int Layer { get; }

		public abstract bool VerticallyArranged { get; }

		public abstract EditLayer GetDataLayer(LayerData data);

		public virtual void BeginDraw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
		}
		
		public virtual void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
			EnsureMapSize(data, level, x, y);
		}

		public virtual void SwitchTheme(LayerData data, Level level, int x, int y, int theme)
		{
			EditLayer datalayer = GetDataLayer(data);
			// Brushes with no data layer, such as entity brushes, leave the theme unchanged.
			if (datalayer == null)
				return;
			
			level.Map.Layers[Layer][x, y] = GetSwitchedTheme
				(level.Map.Layers[Layer][x, y], datalayer.Theme[x, y], theme, VerticallyArranged);
				
			datalayer.Theme[x, y] = (byte)theme;
		}

		/// <summary>
		/// Keeps the tile's row (floor) and shifts only its column. Example: tile 135 switched from
		/// theme 0 to 2 horizontally gives a shift of 14, a remainder of 7 and a floor of 128;
		/// Wrap(21, 0, 56) is 21, so the result is 149.
		/// </summary>
		public static int GetSwitchedTheme(int tile, int srcTheme, int destTheme, bool vertical)
		{
			int switchAmount = (destTheme - srcTheme) * ((vertical) ? VAdvance : HAdvance);
			int min = (vertical) ? VMin : HMin;
			int max = (vertical) ? VMax : HMax;
			int remainder = tile % TilesX;
			int floor = tile - remainder;
			return Calc.Wrap(remainder + switchAmount, min, max) + floor;
		}
		
		/// <summary>
		/// Grows the map only toward the cell. Example: with a map spanning 0–10 and x = 12, the
		/// width becomes 10 + 12 − 10 + 1 = 13; with x = −2, the left edge becomes −2 and the width
		/// 12. Map layers with null Data are skipped, but every edit layer is resized.
		/// </summary>
		public void EnsureMapSize(LayerData data, Level level, int x, int y)
		{
			Rectangle mapSize = GetMapSize(level);
			if (x >= mapSize.Left && y >= mapSize.Top && x < mapSize.Right && y < mapSize.Bottom)
				return;
				
			int newLeft = Math.Min(x, mapSize.Left);
			int newWidth = mapSize.Width;
			if (x < mapSize.Left)
				newWidth += mapSize.Left - x;
			else if (x >= mapSize.Right)
				newWidth += x - mapSize.Right + 1;
				
			int newTop = Math.Min(y, mapSize.Top);
			int newHeight = mapSize.Height;
			if (y < mapSize.Top)
				newHeight += mapSize.Top - y;
			else if (y >= mapSize.Bottom)
				newHeight += y - mapSize.Bottom + 1;
			
			Rectangle newSize = new Rectangle(newLeft, newTop, newWidth, newHeight);
			
			foreach (LayerJson layer in level.Map.Layers)
			{
				if (layer.Data != null)
				{
					layer.Resize(newSize);
				}
			}
			
			foreach (EditLayer layer in data.All)
			{
				layer.Resize(newSize);
			}
		}
		
		/// <summary>
		/// The left edge is the smallest layer X, and the right edge is that left plus the largest
		/// width. Top and bottom are derived the same way from Y and Height.
		/// </summary>
		public static Rectangle GetMapSize(Level level)
		{
			int mapLeft = level.Map.Layers.Select(l => l.X).Min();
			int mapRight = mapLeft + level.Map.Layers.Select(l => l.Width).Max();
			int mapTop = level.Map.Layers.Select(l => l.Y).Min();
			int mapBottom = mapTop + level.Map.Layers.Select(l => l.Height).Max();
			return Rectangle.FromLTRB(mapLeft, mapTop, mapRight, mapBottom);
		}
		
		protected Brush()
		{
		}
	}
}
