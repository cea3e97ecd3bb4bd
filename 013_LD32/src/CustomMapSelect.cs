/*
 * Shows a menu of custom maps, centred over the scrolling tile background, with an optional
 * "Download & Share" entry that takes index -1 ahead of the maps. Start builds the two colour sets
 * and picks the starting selection. Render recomputes the scale from the backbuffer height on
 * every frame, then stacks the rows so that the selected one sits near the vertical middle. Move,
 * Confirm and Cancel read and change the same selected index that Render highlights. Confirm
 * either launches the shell on a fixed web address or hands the chosen map to Game.MapSelect.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

using Brivizo;
using Brivizo.Localization;

namespace LD32
{
	public class CustomMapSelect : TileBgScene, ISceneInput
	{
		private double scale, textSize = 20, padding = 12;
		private List<MapInfo> maps;
		/// <summary>
		/// Each set holds four colours, passed to Font.Draw as two pairs. brightColors marks the
		/// selected row and normalColors marks every other row.
		/// </summary>
		private HdrColors normalColors, brightColors;
		/// <summary>
		/// Index into maps, or -1 for the download entry when downloadAndShareEnabled is set.
		/// </summary>
		private int selected;
		private static bool downloadAndShareEnabled = false;

		public CustomMapSelect(Game game, int scale, List<MapInfo> maps)
			: base(game, scale)
		{
			this.maps = maps;
		}

		public override void Start(TimeSpan time)
		{
			base.Start(time);

			this.normalColors = new HdrColors(
				new HdrColor(224, 224, 128),
				new HdrColor(160, 224, 224),
				new HdrColor(32, 32, 96),
				new HdrColor(32, 32, 96)
			);

			this.brightColors = new HdrColors(
				new HdrColor(224, 224, 224),
				new HdrColor(224, 224, 128),
				new HdrColor(76, 112, 166),
				new HdrColor(76, 112, 166)
			);

			Rescale();
			Game.PlayMusic("intro", true);

			// With no maps there is nothing to index, so the selection starts on the download
			// entry (-1) if it is shown, otherwise at 0.
			if (this.maps != null && this.maps.Count == 0)
				this.selected = downloadAndShareEnabled ? -1 : 0;
		}

		public void Rescale()
		{
			// Scales against a 720-pixel-tall reference. For example, a 1080 backbuffer gives
			// scale 1.5, textSize 45 and padding 18.
			this.scale = GraphicsDevice.BackbufferHeight / (720.0);
			this.textSize = 30 * this.scale;
			this.padding = 12 * this.scale;
		}

		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			Rescale();

			// We need the background
			base.Render(batch, time);

			int w = GraphicsDevice.BackbufferWidth;
			int h = GraphicsDevice.BackbufferHeight;

			RenderBackground(batch, time, w, h, false);

			var metrics = Font.Font.GetFontMetrics(textSize);
			int count = maps.Count;
			// The download row takes one extra slot before the maps, so it shifts the start up by
			// a row. For example, with h 720, Linesize 40, padding 12, selected 2 and the entry
			// off: y = 360 - 40 - 2*52 = 216.
			bool dl = downloadAndShareEnabled;

			// Options centered
			double y = (h / 2.0) - metrics.Linesize - (this.selected + (dl ? 1 : 0)) *
				(metrics.Linesize + padding);

			string dlcaption = DownloadAndShare;
			if (maps.Count > 0)
			{
				if (downloadAndShareEnabled)
				{
					var size = Font.Measure(dlcaption, textSize);
					// Each row advances y by its measured height before drawing and by padding
					// after it, so rows stack downward from the centred start.
					y += size.Y;

					var colors = selected == -1 ? brightColors : normalColors;
					// x is (w - size.X) / 2, which centres the caption horizontally; Floor is
					// applied to the position before drawing.
					Font.Draw(dlcaption, textSize, new Vector2(
						(w - size.X) / 2.0,
						y
					).Floor(), colors[0], colors[1], true, colors[2], colors[3], true);
					y += padding;
				}

				for (int i = 0; i < maps.Count; i++)
				{
					MapInfo info = maps[i];

					string caption = info.ToString();
					var size = Font.Measure(caption, textSize);
					y += size.Y;

					var colors = i == selected ? brightColors : normalColors;
					Font.Draw(caption, textSize, new Vector2(
						(w - size.X) / 2.0,
						y
					).Floor(), colors[0], colors[1], true, colors[2], colors[3], true);
					y += padding;
				}
			} else
			{
				// With an empty list the "No maps found" caption is drawn in normal colours and is
				// never highlighted, with the download entry below it.
				string caption = NoMapsFound;
				var size = Font.Measure(caption, textSize);
				y += size.Y;

				var colors = normalColors;
				Font.Draw(caption, textSize, new Vector2(
					(w - size.X) / 2.0,
					y
				).Floor(), colors[0], colors[1], true, colors[2], colors[3], true);
				y += padding;

				if (downloadAndShareEnabled)
				{
					var size2 = Font.Measure(dlcaption, textSize);
					y += size2.Y;

					var colors2 = selected == -1 ? brightColors : normalColors;
					Font.Draw(dlcaption, textSize, new Vector2(
						(w - size2.X) / 2.0,
						y
					).Floor(), colors2[0], colors2[1], true, colors2[2], colors2[3], true);
					y += padding;
				}
			}
		}
		
		public void Move(Direction direction, PressType type, TimeSpan gameTime)
        {
            // Only the initial press acts, so holding a direction does not repeat the action.
            if (type != PressType.Down)
                return;

            switch (direction)
            {
                case Direction.DirLeft:
                    Cancel(gameTime);
                    break;
                case Direction.DirRight:
                    Confirm(gameTime);
                    break;
                case Direction.DirUp:
                    // Without any maps the selection is left alone. With the download entry shown,
                    // the wrap range starts at -1 so that the entry is reachable.
                    if (maps.Count > 0)
                        this.selected = downloadAndShareEnabled ? Calc.Wrap(this.selected - 1, -1, maps.Count) : Calc.Wrap(this.selected - 1, 0, maps.Count);
                    break;
                case Direction.DirDown:
                    if (maps.Count > 0)
                        this.selected = downloadAndShareEnabled ? Calc.Wrap(this.selected + 1, -1, maps.Count) : Calc.Wrap(this.selected + 1, 0, maps.Count);
                    break;
            }
        }

		public void Confirm(TimeSpan gameTime)
		{
			// The -1 entry returns before maps is indexed, so it also works when the list is
			// empty.
			if (this.selected == -1)
			{
				Process.Start("http://games.example/uhd/maps/");
				return;
			}

			if (maps.Count > 0)
			{
				// Both the map and its position in the list are passed on.
				Game.MapSelect(maps[this.selected], this.selected);
			}
		}

		public bool Cancel(TimeSpan gameTime)
		{
			Game.PlaySound("reset1", true);
			// Always goes back to the title scene and returns false.
			Game.SkipToScene(Engine.SceneTitle, 0);
			return false;
		}

		public void Help(TimeSpan gameTime)
		{
		}

		public void AnyKey(TimeSpan gameTime)
		{
		}

		public void MouseDown(TimeSpan gameTime)
		{
		}

		public void MouseUp(TimeSpan gameTime)
		{
		}

		#region Getters and Setters
		public int Selected
		{
			get
			{
				return this.selected;
			}
			// Clamps to the range from -1 (download entry shown) or 0 up to the last map index.
			set
			{
				// The upper bound is the last valid index.
				this.selected = downloadAndShareEnabled ? Calc.Clamp(value, -1, maps.Count - 1) : Calc.Clamp(value, 0, maps.Count - 1);
			}
		}
		#endregion
		#region Abstract Translatables
		[Localizable(false, "Shown in custom maps menu, demo only")]
		public static string
			DemoHeader = "Unlock the full game to play custom maps",
			DemoFooter = "games.example/uhd/";

		[Localizable]
		public static string
			DownloadAndShare = "Download & Share Maps",
			NoMapsFound = "No maps found";
		#endregion
	}
}
