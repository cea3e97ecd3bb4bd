/*
 * Shows a scrollable grid of level previews and lets the player move a highlight through it, open
 * the chosen level or go back to the scene it came from. Start runs Rescale, which sizes the grid
 * from the backbuffer, and on the first call only it places each level's entities and sets its
 * thumbnail offset. Move updates the selection and the first visible row, and Render uses both to
 * draw the visible rows through DrawLevel. Dispose releases the content manager only when it is a
 * ZipContentManager.
 */
using System;
using System.Collections.Generic;
using Brivizo;
namespace LD32 {
	[DefaultMemberReflectability(MemberReflectability.Explicit)]
	public class MapSelect : TileBgScene, ISceneInput, IDisposable {
		public string Path { get; private set; }
		int padding = 12;
		int previewWidth = 256;
		int previewHeight = 160;
		/// <summary>
		/// Scene index that Cancel returns to, together with PreviousSelectedIndex; it stays -1
		/// until SourceScene is set.
		/// </summary>
		int source = -1;
		double scale = 1.0;
		List<MapSelectLevel> levels;
		HdrColors normalColors, brightColors, disabledColors;
		double defaultTextSize;
		public int PreviousSelectedIndex { get; set; }
		int selectedIndex;
		int xLevels, yLevels;
		/// <summary>
		/// Index of the first grid row on screen; Move keeps the selected row inside the rows shown
		/// from here.
		/// </summary>
		int viewY;
		bool started;
		bool disposed;
		public MapSelect(string path, List<MapSelectLevel> levels, Game game, int scale, ContentManager content) : base(game, scale) {
			this.levels = levels;
			this.Content = content;
			this.Path = path;
		}
		public bool Cancel(TimeSpan time) {
			Game.PlaySound("reset1");
			Game.SkipToScene(source, PreviousSelectedIndex);
			return false;
		}
		public void Move(Direction direction, PressType type, TimeSpan gameTime) {
			// Only repeated presses move the selection, but the clamp and scroll below run for
			// every press type.
			if (type == PressType.Repeated) {
				switch (direction) {
				case Direction.DirRight:
					selectedIndex++;
					break;
				case Direction.DirLeft:
					selectedIndex--;
					break;
				case Direction.DirDown:
					selectedIndex += xLevels;
					break;
				case Direction.DirUp:
					selectedIndex -= xLevels;
					break;
				}
			}
			
			// Clamping keeps the index in range even at edges, e.g. with 4 columns and index 2, Up
			// gives -2 and clamps to 0. The division needs Rescale to have set xLevels to at least
			// 1. With 3 visible rows, viewY 0 and selectedY 3, viewY becomes 1.
			selectedIndex = Calc.Clamp(selectedIndex, 0, levels.Count - 1);
			int selectedY = selectedIndex / xLevels;
			if (selectedY - viewY < 0) {
				viewY = selectedY;
			} else if (selectedY - viewY >= yLevels) {
				viewY = selectedY - (yLevels - 1);
			}
		}
		public void MouseDown(TimeSpan gameTime) { }
		public void MouseUp(TimeSpan gameTime) { }
		public void AnyKey(TimeSpan gameTime) { }
		public void Confirm(TimeSpan gameTime) {
			// Stage "1-1" skips to scene -8 whether or not it is unlocked; other staged levels
			// start from the level object, unstaged ones from this scene and index.
			if (levels[selectedIndex].Stage != null) {
				if (levels[selectedIndex].Stage == "1-1") {
					Game.PlaySound("kagi4");
					Game.SkipToScene(-8, 0);
				}
				else if (levels[selectedIndex].Unlocked) {
					Game.PlaySound("kagi4");
					Game.StartLevel(levels[selectedIndex]);
				}
			} else {
				if (levels[selectedIndex].Unlocked) {
					Game.PlaySound("kagi4");
					Game.StartLevel(this, selectedIndex);
				}
			}
		}
		public void Rescale() {
			// Scale is measured against a 720-pixel-high backbuffer, e.g. 1080 gives 1.5, text
			// size 36 and padding 18.
			scale = GraphicsDevice.BackbufferHeight / 720.0;
			defaultTextSize = 24 * scale;
			padding = Calc.Floor(12 * scale);
			int width = GraphicsDevice.BackbufferWidth;
			int height = GraphicsDevice.BackbufferHeight;
			// levelWidth and levelHeight read scale and padding, so those must be set first.
			// Columns are at least 1 and never more than the level count.
			xLevels = Math.Min(Math.Max(1, width / (levelWidth + padding * 2)), levels.Count);
			yLevels = Math.Max(1, height / (levelHeight + padding * 4));
		}
		public void Help(TimeSpan gameTime) { }
		public override void Start(TimeSpan time) {
			base.Start(time);
			Rescale();
			normalColors = new HdrColors(
				new HdrColor(224, 224, 128, 255),
				new HdrColor(160, 224, 224, 255),
				new HdrColor(32, 32, 96, 255),
				new HdrColor(32, 32, 96, 255));
			brightColors = new HdrColors(
					new HdrColor(224, 224, 224, 255),
					new HdrColor(224, 224, 128, 255),
					new HdrColor(76, 112, 166, 255),
					new HdrColor(76, 112, 166, 255));
			disabledColors = new HdrColors(
					new HdrColor(224, 224, 128, 128).Premultiply(),
					new HdrColor(160, 224, 224, 128).Premultiply(),
					new HdrColor(32, 32, 96, 128).Premultiply(),
					new HdrColor(32, 32, 96, 128).Premultiply());
			
			// Start can run again when the scene is re-entered, so entities are only added to the
			// levels once.
			if (!started) {
				foreach (var level in levels) {
					var objs = level.Level.GetObjects();
					for (int i = 0; i < objs.Count; i++) {
						var obj = objs[i];
						var ent = LevelScene.EntityFromJson(null, obj);
						if (ent is Entities.Player) {
							// The player's tile sets the offset first, but the thumbnail position
							// set below replaces it after each object.
							level.Level.SetOffset(ent.TileX, ent.TileY);
						}
						if (ent != null) {
							level.Level.AddEntity(ent);
							ent.Update();
						}
						var final = level.Level.GetThumbnailPosition();
						level.Level.SetOffset(final.X, final.Y);
					}
				}
				started = true;
			}
			
			Game.PlayMusic("intro");
		}
		public override void Render(SpriteBatch batch, TimeSpan time) {
			base.Render(batch, time);
			int width = GraphicsDevice.BackbufferWidth;
			int height = GraphicsDevice.BackbufferHeight;
			RenderBackground(batch, time, width, height, false);
			
			// Rows actually filled, used to centre the grid vertically; 10 levels in 4 columns
			// give ceil(2.5) = 3.
			int levelsHeight = Math.Min(yLevels, Calc.Ceiling(levels.Count / (double)xLevels));
			int viewStartY = (height - levelsHeight * (levelHeight + padding * 4)) / 2 + padding * 2;
			int viewStartX = (width - xLevels * (levelWidth + padding * 2)) / 2 + padding;
			int idx;
			int x;
			int y = viewStartY;
			// Index of the first level in the first visible row.
			idx = viewY * xLevels;
			// Draw the available levels with scroll.
			for (int sy = 0; sy < yLevels; sy++) {
				x = viewStartX;
				for (int sx = 0; sx < xLevels; sx++) {
					if (idx >= levels.Count) { break; }
					DrawLevel(batch, x, y, levels[idx], time, idx == selectedIndex);
					x += levelWidth + padding * 2;
					idx++;
				}
				if (idx >= levels.Count) { break; }
				y += levelHeight + padding * 4;
			}
		}
		protected virtual void DrawLevel(SpriteBatch batch, int x, int y, MapSelectLevel level, TimeSpan time, bool selected) {
			var colors = level.Unlocked ? (selected ? brightColors : normalColors) : disabledColors;
			string name = level.Level.Name ?? "<Unnamed>";
			if (level.Stage != null) {
				name = Localization.LocalizeMapName(level.Stage, level.Level.Name);
				name = level.Stage + " - " + name;
			}
			double size = defaultTextSize + 1;
			Vector2 txtSize;
			// Starts one above the default so the first measurement uses the default size, then
			// shrinks by 1 until the name fits inside the tile's padding.
			do {
				size--;
				txtSize = Font.Measure(name, size);
			} while (txtSize.X > levelWidth - padding * 2);
			var met = Font.Font.GetFontMetrics(size);
			double ascent = met.Ascent;
			// Background
			batch.Begin(BatchSortMode.Immediate, TextureFilter.Point);
			batch.DrawRectangle(new RectangleF(x, y, levelWidth, levelHeight), (selected ? Color.Gray : Color.Black) * 0.75);
			batch.End();
			Font.Draw(name, size, new Vector2(x + (levelWidth - txtSize.X) / 2, y + ascent + padding).Floor(), colors[0], colors[1], true, colors[2], colors[3]);
			int levW = Calc.Floor(previewWidth * scale);
			int levH = Calc.Floor(previewHeight * scale);
			// The viewport confines the preview to the lower part of the tile; drawing after this
			// uses viewport-relative coordinates, hence the rectangle at the origin.
			GraphicsDevice.Viewport = new Rectangle(x + padding, y + levelHeight - levH - padding, levW, levH);
			var oldBounds = new Rectangle(0, 0, levW, levH);
			batch.Begin(BatchSortMode.Immediate, TextureFilter.Point);
			batch.DrawRectangle(oldBounds, Color.Black);
			batch.End();
			GraphicsDevice.Clear(ClearOptions.Target);
			if (!level.Unlocked) {
				Vector2 szUnknown = Font.Measure("?", size * 3, 1.0);
				var metUnknown = Font.Font.GetFontMetrics(size * 3);
				Font.Draw("?", size * 3, new Vector2((levW - szUnknown.X) / 2, (levH - szUnknown.Y) / 2 + metUnknown.Ascent).Floor(), Color.White, false);
			}
			else {
				level.Level.Render(batch, TimeSpan.Zero);
			}
			// Restores the full backbuffer viewport so later drawing is not clipped to this tile.
			GraphicsDevice.Viewport = new Rectangle(0, 0, GraphicsDevice.BackbufferWidth, GraphicsDevice.BackbufferHeight);
		}
		/// <summary>
		/// Scaled preview width plus padding on both sides.
		/// </summary>
		int levelWidth {
			get {
				return Calc.Floor(previewWidth * scale) + padding * 2;
			}
		}
		/// <summary>
		/// Scaled preview height plus three paddings and one line of text at the default size.
		/// </summary>
		int levelHeight {
			get {
				return Calc.Floor(previewHeight * scale) + padding * 3 + (int)Font.Font.GetFontMetrics(defaultTextSize).Linesize;
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) {
			if (disposed) { return; }
			// Only a ZipContentManager is disposed and cleared; the disposed flag makes repeated
			// calls do nothing.
			if (disposing && Content != null) {
				if (Content is ZipContentManager) {
					Content.Dispose();
					Content = null;
				}
			}
			disposed = true;
		}
		/// <summary>
		/// The finalizer passes false, so managed content is left untouched.
		/// </summary>
		~MapSelect() {
			Dispose(false);
		}
		public int SourceScene {
			get { return source; }
			set { source = value; }
		}
		public List<MapSelectLevel> Levels{ get { return levels; } }
	}
}
