/*
 * Tracks the editor cursor and the camera position, both in tiles. Move steps the cursor by 1
 * tile, or by 3 with quickMove, and then drags the camera so the cursor stays within a margin of
 * the camera position. CameraOffset exposes that camera position.
 */
using System;
using Brivizo;
using LD32;

namespace LD32.Editing
{
	public class EditorCamera : ICameraTarget, ICloneable
	{
		public int X;
		public int Y;
		public int CursorX;
		public int CursorY;
		
		public Vector2 CameraOffset
		{
			get { return new Vector2(X, Y); }
		}
		
		public void Move(Direction direction, bool quickMove, int screenTileWidth, int screenTileHeight)
		{
			switch (direction)
			{
				case Direction.DirRight: CursorX += quickMove ? 3 : 1; break;
				case Direction.DirDown: CursorY += quickMove ? 3 : 1; break;
				case Direction.DirLeft: CursorX -= quickMove ? 3 : 1; break;
				case Direction.DirUp: CursorY -= quickMove ? 3 : 1; break;
			}
			
			int displacementX = CursorX - X;
			int displacementY = CursorY - Y;
			
			// Example: a screen 30 tiles wide gives limitX = 10, so a cursor 11 tiles right of the
			// camera sets X to CursorX − 10. Screens under 10 tiles give a limit of 0, and the
			// camera then tracks the cursor exactly.
			int limitX = Math.Max(0, screenTileWidth / 2 - 5);
			int limitY = Math.Max(0, screenTileHeight / 2 - 5);
			
			if (displacementX > limitX)
				X = CursorX - limitX;
			if (displacementX < -limitX)
				X = CursorX + limitX;
			if (displacementY > limitY)
				Y = CursorY - limitY;
			if (displacementY < -limitY)
				Y = CursorY + limitY;
		}
		
		public EditorCamera Clone()
		{
			return new EditorCamera { X = X, Y = Y, CursorX = CursorX, CursorY = CursorY };
		}
		
		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
