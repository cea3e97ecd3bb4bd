/*
 * Extends the thrower with jumps that use nearby terrain. SetJumpFallHeight may choose to land on
 * a solid tile up to five rows above or to drop onto one below, sizing the rise and fall so the
 * curve ends on that tile. Otherwise it uses a default height.
 */
using System;
using Brivizo;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld.Entities
{
	public class AITorcher : AIThrower
	{
		public AITorcher(Entity parent)
			: base(parent)
		{
		}
		
		/// <summary>
		/// A cell counts as solid when any blocking layer covering it has a non-empty TileID there.
		/// </summary>
		bool IsTile(int x, int y) {
			foreach (MapLayer layer in Parent.Map.Layers)
			{
				if (!layer.Blocks || !layer.Area.Contains(x, y))
					continue;

				if (layer.Tiles[x, y] != default(TileID))
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Scans the parent's column from five rows above the rounded Y down toward it. A row is
		/// recorded as air only when the row above it is also empty, and the first solid row after
		/// such air is returned. For example, with Y 10, rows 4–7 empty and row 8 solid, the result
		/// is 8.
		/// </summary>
		double? GetTileAbove()
		{
			const int MaxHeight = 5;
			int playerY = Calc.Round(Parent.Y);
			int minY = Math.Max(0, playerY - MaxHeight);
			
			int x = Calc.Floor(Parent.X);
			int? firstAir = null;
			int? firstSolid = null;
			
			for (int i = minY; i < playerY; ++i)
			{
				if (!IsTile(x, i))
				{
					if (!IsTile(x, i - 1))
						firstAir = i;
				}
				else
				{
					firstSolid = i;
					if (firstAir != null)
					{
						break;
					}
				}
			}
			
			if (firstAir != null && firstSolid != null && firstSolid > firstAir)
				return firstSolid;
			return null;
		}
		
		/// <summary>
		/// Runs the same scan downward over the five rows starting at the rounded Y, and gives up
		/// with null once it reaches row 15.
		/// </summary>
		double? GetTileBelow()
		{
			const int MaxHeight = 5;
			int playerY = Calc.Round(Parent.Y);
			int maxY = Math.Max(0, playerY + MaxHeight);
			
			int x = Calc.Floor(Parent.X);
			int? firstAir = null;
			int? firstSolid = null;
			
			for (int i = playerY; i < maxY; ++i)
			{
				if (i >= 15)
					return null;

				if (!IsTile(x, i))
				{
					if (!IsTile(x, i - 1))
						firstAir = i;
				}
				else
				{
					firstSolid = i;
					if (firstAir != null)
					{
						break;
					}
				}
			}
			
			if (firstAir != null && firstSolid != null && firstSolid > firstAir)
				return firstSolid;
			return null;
		}
		
		protected override void SetJumpFallHeight()
		{
			// Of the 12 outcomes, 0–4 try a tile above, 5–9 try a tile below, and 10–11 use the
			// default jump.
			int jumpType = Core.Random.Next(0, 12);
			
			if (jumpType < 5) // Can jump onto tile and fall back down
			{
				double? tileAbove = GetTileAbove();
				
				if (tileAbove != null)
				{
					// The rise clears the tile by 1.5 and the fall drops 1.5 onto it, so the end Y
					// is Y − jumpHeight + fallHeight = tileAbove.
					jumpHeight = Parent.Y - tileAbove.Value + 1.5;
					fallHeight = 1.5;
				}
				else
				{
					SetDefaultJump();
				}
			}
			else if (jumpType >= 5 && jumpType < 10) // Can fall onto tile and jump back up
			{
				double? tileBelow = GetTileBelow();
				
				if (tileBelow != null)
				{
					jumpHeight = 1.5;
					// Rises 1.5, then falls past the starting point, so the end Y is Y − 1.5 +
					// fallHeight = tileBelow.
					fallHeight = tileBelow.Value - Parent.Y + 1.5;
				}
				else
				{
					SetDefaultJump();
				}
			}
			else // Regular jump height
			{
				SetDefaultJump();
			}
		}
		
		void SetDefaultJump()
		{
			// Old jump height (3.25 tiles) * 0.67
			jumpHeight = 2.1775;
			fallHeight = 2.1775;
		}
	}
}
