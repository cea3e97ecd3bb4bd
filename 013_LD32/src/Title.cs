/*
 * Title menu scene. Start loads the art, builds three four-color palettes and nine measured menu
 * rows, and starts the intro music; it must run before Move, Confirm or Render use the row list.
 * Move shifts a wrapping selection, and Confirm acts on the selected row, entering floors 2 to 5
 * only when their unlock flags allow. Render rescales to the backbuffer height every frame, then
 * draws the background, the logo and the rows on a diagonal. A cursor marks the selected row and a
 * key marks each enterable floor. Rows 1 to 4 are tied by position to the Floor2 to Floor5 flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brivizo;
using Brivizo.Localization;
using Font=Brivizo.Font;
using T = Brivizo.Tweening.Tween;

namespace LD32
{
	[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
	public class Title:Scene, ISceneInput
	{
		/// <summary>
		/// Selected row. Move keeps it between 0 and menuItems.Count - 1, and Render compares it
		/// with each row index.
		/// </summary>
		int index;
		Texture background;
		Texture logo;
		SubTexture cursor;
		SubTexture unlocked;

		/// <summary>
		/// Each palette holds four colors passed to Font.Draw in index order 0 to 3. The disabled
		/// palette uses alpha 128, premultiplied.
		/// </summary>
		HdrColors normalColors;
		HdrColors brightColors;
		HdrColors disabledColors;

		/// <summary>
		/// Built in Start. Render and Confirm rely on its order, with positions 1 to 4 holding
		/// floors 2 to 5.
		/// </summary>
		List<MenuItem> menuItems;

		/// <summary>
		/// Filled with the floor number as a string, so the default text gives "Floor 1" to "Floor
		/// 5".
		/// </summary>
		[Localizable(false,"Floor level selection, {0} is a number between 1 and 5.")]
		public static string FloorNumberText = "Floor {0}";
		[Localizable(false, "Titlescreen menu option.")]
		public static string CustomMapsText = "Custom Maps";
		[Localizable(false, "Titlescreen menu option.")]
		public static string OptionsMenuText = "Options";
		[Localizable(false, "Titlescreen menu option to get the full game, demo only.")]
		public static string GetGameText = "Get Full Game";
		[Localizable(false, "Titlescreen menu option.")]
		public static string CreditsText = "Credits";
		[Localizable(false, "Titlescreen menu option.")]
		public static string QuitGameText = "Quit Game";

		/// <summary>
		/// Rescale sets these from the backbuffer height, except lineSize, which Start measures
		/// once from a sample string.
		/// </summary>
		double lineSize;
		double textSize;
		double padding;
		double scale;

		/// <summary>
		/// Floor 1 has no flag; Confirm and Render treat it as always open.
		/// </summary>
		public Title(bool f2Unlocked,
			bool f3Unlocked,
			bool f4Unlocked,
			bool f5Unlocked, Game game) : base(game, 1)
		{
			Floor2Unlocked = f2Unlocked;
			Floor3Unlocked = f3Unlocked;
			Floor4Unlocked = f4Unlocked;
			Floor5Unlocked = f5Unlocked;
		}

		#region ISceneInput implementation

		/// <summary>
		/// Backing out of the title quits the game and reports false to the caller.
		/// </summary>
		public bool Cancel(TimeSpan time)
		{
			Game.Quit();

			return false;
		}

		public void Help(TimeSpan time)
		{
		}

		#endregion

		#region Scene implementation

		public override void Start(TimeSpan time)
		{
			base.Start(time);

			// The selection restarts at the top each time the scene starts.
			index = 0;

			background = Content.LoadTexture("title.jpg", false, false, true);
			logo = Content.LoadTexture("logo.png", false, false, true);
			cursor = new SubTexture(Content.LoadTexture("player.png", false, false, true), new Rectangle(0, 1 * 6, 32, 32));
			unlocked = new SubTexture(Content.LoadTexture("key.png", false, false, true), new Rectangle(0, 1 * 4, 32, 32));

			normalColors = new HdrColors(
				new HdrColor(224, 224, 128, 255),
				new HdrColor(160, 224, 224, 255),
				new HdrColor(32, 32, 96, 255),
				new HdrColor(32, 32, 96, 255));

			brightColors =new HdrColors(
				new HdrColor(224, 224, 224, 255),
				new HdrColor(224, 224, 128, 255),
				new HdrColor(76, 112, 166, 255),
				new HdrColor(76, 112, 166, 255));

			disabledColors =new HdrColors(
				new HdrColor(224, 224, 128, 128).Premultiply(),
				new HdrColor(160, 224, 224, 128).Premultiply(),
				new HdrColor(32, 32, 96, 128).Premultiply(),
				new HdrColor(32, 32, 96, 128).Premultiply());

			// Must run before the measuring below, which uses textSize.
			Rescale();

			menuItems = new List<MenuItem>()
			{
				new MenuItem(MenuItemType.Floor1, String.Format (FloorNumberText, "1"), null),
				new MenuItem(MenuItemType.Floor2, String.Format (FloorNumberText, "2"), null),
				new MenuItem(MenuItemType.Floor3, String.Format (FloorNumberText, "3"), null),
				new MenuItem(MenuItemType.Floor4, String.Format (FloorNumberText, "4"), null),
				new MenuItem(MenuItemType.Floor5, String.Format (FloorNumberText, "5"), null),
				new MenuItem(MenuItemType.CustomMaps, CustomMapsText,null),
				new MenuItem(MenuItemType.Options, OptionsMenuText, null),
				new MenuItem(MenuItemType.Credits, CreditsText, null),
				new MenuItem(MenuItemType.QuitGame, QuitGameText,null),
			};

			// Sizes are cached at the current textSize. Render rescales every frame but does not
			// remeasure.
			for(int i = 0; i < menuItems.Count; i++)
			{
				var v = Font.Measure(menuItems[i].Text, textSize, 1, true);
				menuItems[i].Size = v;
			}

			lineSize = Font.Measure("test", textSize, 1, true).Y;

			Game.PlayMusic("intro", true);
		}

		public void Rescale()
		{
			// Layout targets a 720-pixel-high screen: at 720, scale is 1, textSize 40 and padding
			// 12; at 1080 they become 1.5, 60 and 18.
			scale = GraphicsDevice.BackbufferHeight / 720.0;

			textSize = 40 * scale;
			padding = 12 * scale;
		}

		#endregion

		#region ISceneInput implementation

		public void MouseDown(TimeSpan time)
		{
		}

		public void MouseUp(TimeSpan time)
		{
		}

		public void AnyKey(TimeSpan time)
		{
		}

		public void Confirm(TimeSpan time)
		{
			// The modulo keeps the lookup inside the list even if index were out of range.
			var item = menuItems[index % menuItems.Count];

			// A locked floor matches no branch, because each later test checks a different type,
			// so Confirm does nothing for it.
			if (item.Type == MenuItemType.Floor1)
			{
				// A floor is entered by selecting its map and then setting NextScene, with the
				// same confirmation sound each time.
				Game.MapSelect( 1);
				NextScene = true;
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.Floor2 && Floor2Unlocked)
			{
				Game.MapSelect(2);
				NextScene = true;
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.Floor3 && Floor3Unlocked)
			{
				Game.MapSelect(3);
				NextScene = true;
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.Floor4 && Floor4Unlocked)
			{
				Game.MapSelect(4);
				NextScene = true;
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.Floor5 && Floor5Unlocked)
			{
				Game.MapSelect(5);
				NextScene = true;
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.CustomMaps)
			{
				Game.PlaySound("hat3", true);
				// Other destinations jump straight to negative scene numbers. Credits and quitting
				// play no sound.
				Game.SkipToScene(-5);
			}
			else if (item.Type == MenuItemType.Options)
			{
				Game.SkipToScene(-4);
				Game.PlaySound("hat3", true);
			}
			else if (item.Type == MenuItemType.Credits)
			{
				Game.SkipToScene(-2);
			}
			else if (item.Type == MenuItemType.GetGame)
			{
			}
			else if (item.Type == MenuItemType.QuitGame)
			{
				Game.Quit();
			}
		}

		public void Move(Direction direction, PressType type, TimeSpan time)
		{
			// Only the first press acts, so holding a direction does not scroll the menu.
			if(type != PressType.Down) {
				return;
			}

			// Right confirms like the Confirm input; Left has no effect.
			if (direction == Direction.DirRight)
			{
				Confirm(time);
				return;
			}

			if (direction == Direction.DirDown)
			{
				index++;
			}

			if (direction == Direction.DirUp)
			{
				index--;
			}

			// Wraparound with nine rows: Up from 0 gives -1, which becomes 8, and Down from 8
			// gives 9, which becomes 0.
			if (index < 0)
			{
				index = menuItems.Count - 1;
			}
			if (index >= menuItems.Count)
			{
				index = 0;
			}
		}

		#endregion

		public bool Floor2Unlocked { get; set; }

		public bool Floor3Unlocked { get; set; }

		public bool Floor4Unlocked { get; set; }

		public bool Floor5Unlocked { get; set; }

		public int MusicVolume { get; set; }

		public int SFXVolume { get;set; }

		public string Resolution { get;set; }

		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			// Rescaling here picks up backbuffer size changes made after Start.
			Rescale();

			base.Render(batch, time);

			var w = GraphicsDevice.BackbufferWidth;
			var h = GraphicsDevice.BackbufferHeight;

			// hs fits the background image's height to the screen height.
			var hs = (double)h / background.Height;

			// The width assumes a 16:9 image at that height and widens to the screen if narrower.
			// For example, a 1080-high image on a 1280x720 screen gives hs 0.667 and a 1280 by 720
			// rectangle, centered horizontally.
			var bw = background.Height * 16 / 9 * hs;
			if(bw < w)
			{
				bw = w;
			}
			var bh = (double)background.Height * hs;

			// The logo's height is 259/1080 of the drawn background height, and its width keeps a
			// 986:259 ratio. At 720 high that is about 173 by 657, placed 60 * hs from the top and
			// centered across the width.
			var logoh = 259.0 / 1080.0 * (background.Height * hs);
			var logow = logoh * 986.0 / 259.0;

			batch.Begin(BatchSortMode.Immediate, TextureFilter.Linear, TextureWrap.Repeat);

			batch.Draw(background, new RectangleF((w - bw) / 2.0, 0, bw, bh), new HdrColors(Color.White));

			batch.Draw(logo, new RectangleF(
				Calc.Center ((double)GraphicsDevice.BackbufferWidth, logow),
				60 * hs, logow, logoh), Color.White);

			batch.End();

			// Rows start at 169, 278 reference pixels, and each row after moves 24 right and 48
			// down, forming a diagonal.
			var left = 169 * scale;
			var top = 278 * scale;

			for(int i = 0; i < menuItems.Count; i++)
			{
				if(index == i)
				{
					// This local scale shadows the field. It is height / 240 with a floor of 2, so
					// a 720-high screen draws the 32x32 cursor at 96x96.
					var scale = Calc.Max(2, GraphicsDevice.BackbufferHeight / 240);
					var width = cursor.Width * scale;
					var height = cursor.Height * scale;
					var m = Font.Font.GetFontMetrics(textSize);
					batch.Begin();
					// The cursor sits 1.2 of its width left of the text and is centered on the
					// line box derived from the font metrics.
					batch.Draw(cursor, new RectangleF(
						left - width * 1.2,
						top - m.Descent - m.Ascent + (m.Height - height) / 2,
						width, height), Color.White);
					batch.End();

					HdrColors cols;

					// Locked floors keep the dimmed palette even when selected.
					if((i == 1 && !Floor2Unlocked)
						|| (i == 2 && !Floor3Unlocked)
						|| (i == 3 && !Floor4Unlocked)
						|| (i == 4 && !Floor5Unlocked))
					{
						cols = disabledColors;
					}
					else
					{
						cols = brightColors;
					}

					// Extra is appended only when set, and the position is floored to whole
					// pixels.
					Font.Draw(this.menuItems[i].Text + (menuItems[i].Extra ?? ""), textSize,
						new Vector2(left, top)
						.Floor(), cols[0], cols[1], true, cols[2], cols[3], true);
				}
				else
				{
					HdrColors cols;
					if((i == 1 && !Floor2Unlocked)
						|| (i == 2 && !Floor3Unlocked)
						|| (i == 3 && !Floor4Unlocked)
						|| (i == 4 && !Floor5Unlocked))
					{
						cols = disabledColors;
					}
					else
					{
						cols = normalColors;
					}
					Font.Draw(this.menuItems[i].Text + (menuItems[i].Extra ?? ""), textSize,
						new Vector2(left, top)
						.Floor(), cols[0], cols[1], true, cols[2], cols[3], true);
				}

				// Floor 1 always gets a key icon; floors 2 to 5 get one only when unlocked.
				if(i == 0 || (i == 1 && Floor2Unlocked)
					|| (i == 2 && Floor3Unlocked)
					|| (i == 3 && Floor4Unlocked)
					|| (i == 4 && Floor5Unlocked))
				{
					var scale = Calc.Max(2, GraphicsDevice.BackbufferHeight / 240);
					var width = unlocked.Width * scale;
					var height = unlocked.Height * scale;
					var m = Font.Font.GetFontMetrics(textSize);
					batch.Begin();
					// The key sits 0.7 of its width left of the row, closer in than the cursor's
					// 1.2.
					batch.Draw(unlocked, new RectangleF(
						left - width * 0.7,
						top - m.Ascent + (m.Height - height) / 2,
						width, height), Color.White);
					batch.End();
				}

				// The local scale variables are out of scope here, so the row step uses the field
				// scale: 24 and 48 pixels at 720 high.
				left += 24 * scale;
				top += 48 * scale;

			}
		}
	}
}
