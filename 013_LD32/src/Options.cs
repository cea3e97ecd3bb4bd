using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using Brivizo.Graphics;
using Brivizo.Input;
using Brivizo.Localization;

namespace LD32
{
	[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
	public class Options : TileBgScene, ISceneInput
	{
		/// <summary>
		/// Text format for music volume
		/// </summary>
		[Localizable]
		public static string MusicVolumeText = "Music volume:";

		/// <summary>
		/// Text format for SFx volume
		/// </summary>
		[Localizable]
		public static string SoundVolumeText = "SFX volume:";

		/// <summary>
		/// Text for in-game scale
		/// </summary>
		[Localizable("Scale for how much the game is zoomed in. If for example 3, every pixel would become 3x3 pixels on screen in game.")]
		public static string InGameScaleText = "In-game scale:";

		/// <summary>
		/// Text appearing if using auto scale
		/// </summary>
		[Localizable("Shown if in-game scale option is set to automatically pick a scale.")]
		public static string AutoScaleText = "Auto";

		/// <summary>
		/// Text for resolution option
		/// </summary>
		[Localizable]
		public static string ResolutionText = "Resolution:";

		/// <summary>
		/// Text for fullscreen mode option
		/// </summary>
		[Localizable("Label for choosing whether to play the game in a window, fullscreen, or windowed fullscreen.")]
		public static string FullscreenText = "Fullscreen:";

		/// <summary>
		/// Apply button
		/// </summary>
		[Localizable("Apply current changes.")]
		public static string ApplyText = "Apply";

		/// <summary>
		/// Back text
		/// </summary>
		[Localizable("Exit options menu.")]
		public static string BackText = "Back";

		/// <summary>
		/// Text for option to clear all save data
		/// </summary>
		[Localizable("Text for option to clear all save data")]
		public static string ClearDataText = "Clear save data";

		/// <summary>
		/// Text for changing the language of the game
		/// </summary>
		[Localizable]
		public static string LanguageText = "Language:";

		/// <summary>
		/// Name of current language
		/// </summary>
		[Localizable("Language of this localization (if for example German, change to Deutsch)")]
		public static string CurrentLanguage = "English";

		/// <summary>
		/// Prompt to confirm clearing data
		/// </summary>
		[Localizable("Confirmation prompt for clearing save data")]
		public static string ClearDataConfirm = "Really delete all save data?\nThis can't be undone!";

		/// <summary>
		/// Text for clear data OK option
		/// </summary>
		[Localizable("Confirm to clear save data")]
		public static string ClearDataOK = "OK";

		/// <summary>
		/// Text for clear data cancel option
		/// </summary>
		[Localizable("Cancel clear save data")]
		public static string ClearDataCancel = "Cancel";

		/// <summary>
		/// Currently selected option index
		/// </summary>
		int index;

		/// <summary>
		/// Background texture
		/// </summary>
		Texture background;

		/// <summary>
		/// Game logo texture
		/// </summary>
		Texture logo;

		/// <summary>
		/// Cursor texture
		/// </summary>
		SubTexture cursor;

		/// <summary>
		/// Unlocked key texture
		/// </summary>
		SubTexture unlocked;

		/// <summary>
		/// Normal text colors
		/// </summary>
		HdrColors normalColors;

		/// <summary>
		/// Highlight text colors
		/// </summary>
		HdrColors brightColors;

		/// <summary>
		/// Disabled text colors
		/// </summary>
		HdrColors disabledColors;

		/// <summary>
		/// Windowed resolution options
		/// </summary>
		List<string> windowedResolutions;

		/// <summary>
		/// Fullscreen resolution options
		/// </summary>
		List<string> fullscreenResolutions;

		/// <summary>
		/// Current resolution options depending on current window mode
		/// </summary>
		List<string> resolutions;

		/// <summary>
		/// List of window modes
		/// </summary>
		List<string> windowOptions = null;

		/// <summary>
		/// List of languages
		/// </summary>
		List<string> languages = null;

		/// <summary>
		/// Current selected resolution
		/// </summary>
		int curResolution = 0;

		/// <summary>
		/// Current window mode
		/// </summary>
		int curFullscreen = 0;

		/// <summary>
		/// List of current menu options
		/// </summary>
		List<MenuItem> menuItems;

		/// <summary>
		/// Height of one line of text on screen
		/// </summary>
		double lineSize;

		/// <summary>
		/// Size of text in pixels
		/// </summary>
		double textSize;

		/// <summary>
		/// Padding in pixels
		/// </summary>
		double padding;

		/// <summary>
		/// Scale of options menu
		/// </summary>
		double scale;

		/// <summary>
		/// Monitor index to detect when another monitor has been selected
		/// </summary>
		int monitorIndex;

		/// <summary>
		/// Music volume setting
		/// </summary>
		public int MusicVolume { get; set; }

		/// <summary>
		/// Sound volume setting
		/// </summary>
		public int SFXVolume { get; set; }

		/// <summary>
		/// Sets in-game scale
		/// </summary>
		public int InGameScale { get; set; }

		/// <summary>
		/// Resolution setting
		/// </summary>
		public string Resolution { get; set; }

		/// <summary>
		/// Fullscreen mode setting
		/// </summary>
		public FullscreenType Fullscreen { get; set; }

		/// <summary>
		/// Confirm clear data
		/// </summary>
		bool confirmClearData;

		/// <summary>
		/// Cancel clear data
		/// </summary>
		bool cancelClearData;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="game">Game</param>
		/// <param name="scale">Current scale</param>
		public Options(Game game, int scale)
			: base(game, scale)
		{ }

		/// <summary>
		/// Cancel
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public bool Cancel(TimeSpan time)
		{
			// While the clear-data prompt is open, Cancel only closes the prompt and stays on this
			// screen.
			if (confirmClearData)
			{
				confirmClearData = false;
				return false;
			}

			Game.SkipToScene(-1);
			Game.PlaySound("reset1");

			return false;
		}

		/// <summary>
		/// Help
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public void Help(TimeSpan time)
		{
		}

		/// <summary>
		/// Resets available resolutions for current monitor
		/// </summary>
		void ResetResolutions()
		{
			// On the first call resolutions is still null, so the saved Resolution setting is
			// used. Later calls keep whatever entry the player has selected.
			var curRes = resolutions != null ? resolutions[curResolution] : Resolution;

			// These fixed window sizes are merged with the monitor's supported ones. The set drops
			// any size that appears in both.
			var windowed = new HashSet<string> { "800x480", "1024x600", "1280x720", "1366x768", "1600x900" };

			fullscreenResolutions = new HashSet<string>(Game.Container.SupportedResolutions
				.OrderBy(r => r.Width)
				.ThenBy(r => r.Height)
				.Select(r => r.Width.ToStringInvariant() + "x" + r.Height.ToStringInvariant())).ToList();

			foreach (var res in fullscreenResolutions)
			{
				windowed.Add(res);
			}

			// Sorting parses the numbers, so "800x480" comes before "1024x600". A plain string
			// sort would put "1024x600" first.
			windowedResolutions = windowed
				.OrderBy(r => int.Parse(r.Split('x')[0]))
				.ThenBy(r => int.Parse(r.Split('x')[1]))
				.ToList();

			// This reads the Fullscreen menu item, so menuItems must already exist before this
			// method runs.
			resolutions = (string)GetMenuItem(MenuItemType.Fullscreen).Extra == Engine.Fullscreen ? fullscreenResolutions : windowedResolutions;

			if (resolutions.Contains(curRes))
			{
				curResolution = resolutions.IndexOf(curRes);
				GetMenuItem(MenuItemType.Resolution).Extra = curRes;
			}
			else
			{
				// If the previous choice is not offered here, fall back to the first (smallest)
				// entry.
				curResolution = 0;
				GetMenuItem(MenuItemType.Resolution).Extra = resolutions[curResolution];
			}
		}

		/// <summary>
		/// Starts the scene
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public override void Start(TimeSpan time)
		{
			base.Start(time);

			index = 0;

			background = Content.LoadTexture("title.jpg", false, false, true);
			logo = Content.LoadTexture("logo.png", false, false, true);
			cursor = new SubTexture(Content.LoadTexture("player.png", false, false, true), new Rectangle(0, 6, 32, 32));
			unlocked = new SubTexture(Content.LoadTexture("key.png", false, false, true), new Rectangle(0, 0, 32, 32));

			normalColors = new HdrColors(new HdrColor(224, 224, 128), new HdrColor(160, 224, 224), new HdrColor(32, 32, 96), new HdrColor(32, 32, 96));
			brightColors = new HdrColors(new HdrColor(224, 224, 224), new HdrColor(224, 224, 128), new HdrColor(76, 112, 166), new HdrColor(76, 112, 166));
			disabledColors = new HdrColors(
				new HdrColor(224, 224, 128, 128).Premultiply(),
				new HdrColor(160, 224, 224, 128).Premultiply(),
				new HdrColor(32, 32, 96, 128).Premultiply(),
				new HdrColor(32, 32, 96, 128).Premultiply());

			var curRes = Resolution;

			// This default only fills the menu label when no resolution is saved.
			if (curRes == null)
				curRes = "1024x600";

			// The order of this list is relied on elsewhere. Index 0 must be music, because the
			// volume code treats any volume item not at index 0 as SFX. Index 2 must be the
			// in-game scale item, because Render checks for index 2.
			menuItems = new List<MenuItem>
			{
				new MenuItem(MenuItemType.MusicVolume, () => MusicVolumeText + " ", MusicVolume),
				new MenuItem(MenuItemType.SfxVolume, () => SoundVolumeText + " ", SFXVolume),
				new MenuItem(MenuItemType.InGameScale, () => InGameScaleText + " ", InGameScale == 0 ? AutoScaleText : InGameScale.ToStringInvariant()),
				new MenuItem(MenuItemType.Resolution, () => ResolutionText + " ", curRes),
				new MenuItem(MenuItemType.Fullscreen, () => FullscreenText + " ", Engine.Windowed),
				new MenuItem(MenuItemType.Language, () => LanguageText + " ", "English"),
				new MenuItem(MenuItemType.ClearData, () => ClearDataText, null),
				new MenuItem(MenuItemType.Apply, () => ApplyText, null),
				new MenuItem(MenuItemType.Back, () => BackText, null),
			};

			// Rescale sets textSize, which the measurements below depend on. ResetResolutions
			// needs menuItems to be built first.
			Rescale();
			// The Fullscreen value is cast to int and used as an index into windowOptions, so
			// FullscreenType values 0, 1 and 2 must match Windowed, Borderless and Fullscreen in
			// that order.
			SetWindowOption();
			ResetResolutions();

			//	get languages
			languages = new List<string>();

			foreach (var lang in Localization.Languages.OrderBy(l => l.Name))
			{
				languages.Add(lang.Name);
			}

			//	get current language
			string curLan = Localization.CurrentLanguage.Name;

			GetMenuItem(MenuItemType.Language).Extra = curLan;
			Vector2 size;

			for (int i = 0; i < menuItems.Count; i++)
			{
				size = Font.Measure(menuItems[i].Text, textSize, 1);
				menuItems[i].Size = size;
			}

			lineSize = Font.Measure("test", textSize, 1).Y;
			Game.PlayMusic("intro");
		}

		public override void Update(TimeSpan time)
		{
			base.Update(time);

			//	if monitor changed, redo resolutions
			if (monitorIndex != Game.Container.MonitorIndex)
			{
				monitorIndex = Game.Container.MonitorIndex;

				ResetResolutions();
			}
		}

		/// <summary>
		/// Shows clear data prompt, or confirms and deletes all data
		/// </summary>
		void ClearData()
		{
			// This runs in two steps. The first call opens the prompt with Cancel preselected. The
			// second call deletes only if the player moved to OK. Either way the prompt then
			// closes.
			if (confirmClearData)
			{
				if (!cancelClearData)
					Game.ClearSaveData();

				confirmClearData = false;
				return;
			}

			confirmClearData = true;
			cancelClearData = true;
		}

		/// <summary>
		/// Rescales the UI
		/// </summary>
		public void Rescale()
		{
			// UI sizes scale relative to a height of 720. A 1080-high backbuffer gives scale 1.5,
			// text size 60 and padding 18.
			scale = (double)GraphicsDevice.BackbufferHeight / 720;
			textSize = 40 * scale;
			padding = 12 * scale;
		}

		/// <summary>
		/// Mouse down event
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public void MouseDown(TimeSpan time)
		{
		}

		/// <summary>
		/// Mouse up event
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public void MouseUp(TimeSpan time)
		{
		}

		/// <summary>
		/// Any key event
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public void AnyKey(TimeSpan time)
		{
		}

		MenuItem GetMenuItem(MenuItemType type)
		{
			// This returns null if no item has this type. Most callers use the result directly.
			return menuItems.FirstOrDefault(i => i.Type == type);
		}

		public void Apply()
		{
			var fullscreen = GetMenuItem(MenuItemType.Fullscreen);
			var resolution = GetMenuItem(MenuItemType.Resolution);

			if (fullscreen == null)
				return;

			var fullscreenOption = (string)fullscreen.Extra;

			// Borderless ignores the selected resolution.
			if (fullscreenOption == Engine.Borderless)
			{
				Game.SetFullscreen(ScreenState.Borderless);
			}
			else if (fullscreenOption == Engine.Fullscreen)
			{
				Game.SetResolution((string)resolution.Extra, ScreenState.Fullscreen);
			}
			else
			{
				Game.SetResolution((string)resolution.Extra, ScreenState.Windowed);
			}
		}

		void SetWindowOption()
		{
			SetWindowOption((int)Fullscreen);
		}

		void SetWindowOption(int type)
		{
			windowOptions = new List<string> { Engine.Windowed, Engine.Borderless, Engine.Fullscreen };
			curFullscreen = type;

			GetMenuItem(MenuItemType.Fullscreen).Extra = windowOptions[curFullscreen];
		}

		/// <summary>
		/// Applies the current language
		/// </summary>
		public void ApplyLanguage()
		{
			string curLan = (string)GetMenuItem(MenuItemType.Language).Extra;

			// First throws if no language has this name. The name must come from
			// Localization.Languages.
			var lang = Localization.Languages.Where(l => l.Name == curLan).First();

			//	reapply settings for scale text
			Localization.ApplyLanguage(lang);
			// This rebuilds the window-mode labels after the language switch and keeps the same
			// mode selected.
			SetWindowOption(curFullscreen);
			// Extra holds display text. "Auto" is localized, so it has to be re-read after a
			// language change.
			GetMenuItem(MenuItemType.InGameScale).Extra = InGameScale == 0 ? AutoScaleText : InGameScale.ToStringInvariant();
		}

		/// <summary>
		/// Confirm
		/// </summary>
		/// <param name="time">Elapsed time in update loop</param>
		public void Confirm(TimeSpan time)
		{
			// While the prompt is open, Confirm resolves it instead of acting on the selected
			// item.
			if (confirmClearData)
			{
				ClearData();
				return;
			}

			var menuItem = menuItems[index % menuItems.Count];

			//	volume settings
			if (menuItem.Type == MenuItemType.SfxVolume || menuItem.Type == MenuItemType.MusicVolume)
			{
				// Volume stays in 0..10. Confirm only raises it, and stops at 10.
				menuItems[index].Extra = (int)menuItems[index].Extra + 1;

				if ((int)menuItems[index].Extra > 10)
					menuItems[index].Extra = 10;

				//	music
				if (index == 0)
				{
					Game.SetMusicVolume((int)menuItems[index].Extra);
				}
				else
				{
					//	sound
					Game.SetSFXVolume((int)menuItems[index].Extra);
					Game.PlaySound("pow");
				}
			}
			//	in-game scale
			else if (menuItem.Type == MenuItemType.InGameScale)
			{
				//	find max scale
				var maxScale = GetMaxScale();

				// The value is clamped to 0..maxScale and does not wrap. 0 means automatic scale.
				InGameScale = Calc.Clamp(InGameScale + 1, 0, maxScale);
				menuItems[index].Extra = InGameScale == 0 ? AutoScaleText : InGameScale.ToStringInvariant();
				Game.SetScale(InGameScale);
			}
			//	language
			else if (menuItem.Type == MenuItemType.Language)
			{
				int curIndex = languages.IndexOf((string)menuItems[index].Extra);

				// Language selection wraps around, so stepping past the last language returns to
				// the first.
				curIndex = Calc.Wrap(curIndex + 1, languages.Count);

				menuItems[index].Extra = languages[curIndex];
				ApplyLanguage();
			}
			//	fullscreen, resolution, or apply
			else if ((menuItem.Type == MenuItemType.Fullscreen) || (menuItem.Type == MenuItemType.Resolution) || (menuItem.Type == MenuItemType.Apply))
			{
				// Window mode and resolution changes take effect only here, never while stepping
				// through the values.
				Apply();
			}
			//	clear data
			else if (menuItem.Type == MenuItemType.ClearData)
			{
				ClearData();
			}
			//	back
			else if (menuItem.Type == MenuItemType.Back)
			{
				Game.PlaySound("hat3");
				Game.SkipToScene(-1);
			}
		}

		/// <summary>
		/// Gets max possible scale
		/// </summary>
		/// <returns>Max scale</returns>
		int GetMaxScale()
		{
			var largestHeight = Game.Container.SupportedResolutions.Select(r => r.Height).Max();

			// This uses integer division. A largest height of 1080 gives 1080 / 280 = 3, times 3 =
			// 9. A height of 720 gives 6. Heights under 280 give 0, which leaves only Auto.
			return largestHeight / 280 * 3;
		}

		/// <summary>
		/// Move
		/// </summary>
		/// <param name="direction">Direction to move in</param>
		/// <param name="type">Press type</param>
		/// <param name="time">Elapsed time in update loop</param>
		public void Move(Direction direction, PressType type, TimeSpan time)
		{
			// Only Press events act here. Every other press type is ignored.
			if (type != PressType.Press)
				return;

			if (confirmClearData)
			{
				// In the prompt, any direction toggles between OK and Cancel.
				cancelClearData = !cancelClearData;
				return;
			}

			var menuItem = menuItems[index % menuItems.Count];

			//	move to confirm
			if (direction == Direction.DirRight && menuItem.Type != MenuItemType.Resolution && menuItem.Type != MenuItemType.Fullscreen)
			{
				Confirm(time);
			}
			//	move to toggle or scroll list
			else if (direction == Direction.DirLeft || direction == Direction.DirRight)
			{
				var diff = direction == Direction.DirLeft ? -1 : 1;

				//	volume settings
				if (menuItem.Type == MenuItemType.SfxVolume || menuItem.Type == MenuItemType.MusicVolume)
				{
					menuItems[index].Extra = (int)menuItems[index].Extra + diff;
					if ((int)menuItems[index].Extra < 0)
						menuItems[index].Extra = 0;
					else if ((int)menuItems[index].Extra > 10)
						menuItems[index].Extra = 10;

					//	music
					if (index == 0)
					{
						Game.SetMusicVolume((int)menuItems[index].Extra);
					}
					else
					{
						//	sound
						Game.SetSFXVolume((int)menuItems[index].Extra);
						Game.PlaySound("pow");
					}
				}
				//	in-game scale
				else if (menuItem.Type == MenuItemType.InGameScale)
				{
					//	find max scale
					var maxScale = GetMaxScale();

					InGameScale = Calc.Clamp(InGameScale - 1, 0, maxScale);
					menuItems[index].Extra = InGameScale == 0 ? AutoScaleText : InGameScale.ToStringInvariant();
					Game.SetScale(InGameScale);
				}

				//	resolution
				else if (menuItem.Type == MenuItemType.Resolution)
				{
					// Resolution and window mode are clamped at both ends. They do not wrap like
					// the menu index does.
					curResolution += diff;

					if (curResolution < 0)
						curResolution = 0;
					else if (curResolution >= resolutions.Count)
						curResolution = resolutions.Count - 1;

					var res = resolutions[curResolution];

					menuItems[index].Extra = res;
				}

				//	fullscreen
				else if (menuItem.Type == MenuItemType.Fullscreen)
				{
					curFullscreen += diff;

					if (curFullscreen < 0)
						curFullscreen = 0;
					else if (curFullscreen >= windowOptions.Count)
						curFullscreen = windowOptions.Count - 1;

					var fs = windowOptions[curFullscreen];

					menuItems[index].Extra = fs;

					var resolution = GetMenuItem(MenuItemType.Resolution);

					//	fullscreen
					if (fs == Engine.Fullscreen)
					{
						// Windowed sizes include every fullscreen size, but not the reverse. So
						// only a switch to fullscreen can leave the current resolution
						// unsupported.
						resolutions = fullscreenResolutions;

						//	if doesn't support current resolution, default to first one
						if (!resolutions.Contains((string)resolution.Extra))
						{
							curResolution = 0;
							resolution.Extra = resolutions[curResolution];
						}
					}
					else
					{
						resolutions = windowedResolutions;
					}

					curResolution = resolutions.IndexOf((string)resolution.Extra);
				}
				//	clear data
				else if (menuItem.Type == MenuItemType.ClearData)
				{
					ClearData();
				}
				//	cycle language
				else if (menuItem.Type == MenuItemType.Language)
				{
					int curIndex = languages.IndexOf((string)menuItems[index].Extra);

					curIndex = Calc.Wrap(curIndex - 1, languages.Count);

					menuItems[index].Extra = languages[curIndex];
					ApplyLanguage();
				}
			}

			if (direction == Direction.DirDown)
				index++;

			if (direction == Direction.DirUp)
				index--;

			// Up and Down wrap around the menu, which keeps index within 0..Count-1.
			if (index < 0)
				index = menuItems.Count - 1;

			if (index >= menuItems.Count)
				index = 0;
		}

		/// <summary>
		/// Renders the scene
		/// </summary>
		/// <param name="batch">Spritebatch</param>
		/// <param name="time">Elapsed time in update loop</param>
		public override void Render(SpriteBatch batch, TimeSpan time)
		{
			// These are recomputed every frame so the layout follows changes to the backbuffer
			// size.
			Rescale();
			lineSize = Font.Measure("test", textSize, 1).Y;

			base.Render(batch, time);

			var width = GraphicsDevice.BackbufferWidth;
			var height = GraphicsDevice.BackbufferHeight;

			// The tiled background follows the in-game scale. With the title image hidden while
			// the scale item is selected, it previews that scale.
			BgScale = Game.GetScale();

			RenderBackground(batch, time, width, height);

			var bgScale = (double)height / background.Height;
			// The width is derived from a 16:9 frame at the background's height, then widened to
			// cover the screen. For a 1080-high image on a 720-high screen, bgScale is 0.667 and
			// the width is 1920 × 0.667 = 1280.
			var bgWidth = (background.Height * 16 / 9) * bgScale;
			if (bgWidth < width)
				bgWidth = width;
			var bgHeight = background.Height * bgScale;
			var logoHeight = 0.23981481481481481 * background.Height * bgScale;
			// This keeps the logo at a width-to-height ratio of 986:259.
			var logoWidth = logoHeight * 986.0 / 259.0;

			batch.Begin(filter: TextureFilter.Nearest);

			//	hide background while the in-game scale option is selected
			if (index != 2)
				batch.Draw(background, new RectangleF((width - bgWidth) / 2.0, 0, bgWidth, bgHeight), new HdrColors(new HdrColor(255, 255, 255, 255)));

			batch.Draw(logo, new RectangleF(Calc.Center(GraphicsDevice.BackbufferWidth, logoWidth), 60 * bgScale, logoWidth, logoHeight), Color.White);

			batch.End();

			//	show clear data confirm
			if (confirmClearData)
			{
				var metrics = Font.Font.GetFontMetrics(textSize);
				Font.DrawAligned(ClearDataConfirm, textSize, new RectangleF(GraphicsDevice.BackbufferWidth / 2, GraphicsDevice.BackbufferHeight / 2 - Calc.Floor(metrics.Linespace / 2), 0, 0), new TextAlign(HAlign.Center, VAlign.Bottom), normalColors[0], normalColors[1], true, normalColors[2], normalColors[3]);

				//	make both items same size
				var oksize = Font.Measure(ClearDataOK + "      ", textSize, 1);
				var cancelsize = Font.Measure(ClearDataCancel + "      ", textSize, 1);
				var maxWidth = oksize.X > cancelsize.X ? oksize : cancelsize;

				// The button that is not currently selected is drawn in normal colours.
				var colors = cancelClearData ? normalColors : brightColors;

				Font.DrawAligned(ClearDataOK, textSize, new RectangleF(GraphicsDevice.BackbufferWidth / 2 - Calc.Floor(maxWidth.X / 2), GraphicsDevice.BackbufferHeight / 2 + Calc.Floor(metrics.Linespace / 2), 0, 0), new TextAlign(HAlign.Center, VAlign.Top), colors[0], colors[1], true, colors[2], colors[3]);
				colors = cancelClearData ? brightColors : normalColors;
				Font.DrawAligned(ClearDataCancel, textSize, new RectangleF(GraphicsDevice.BackbufferWidth / 2 + Calc.Floor(maxWidth.X / 2), GraphicsDevice.BackbufferHeight / 2 + Calc.Floor(metrics.Linespace / 2), 0, 0), new TextAlign(HAlign.Center, VAlign.Top), colors[0], colors[1], true, colors[2], colors[3]);
				// The prompt replaces the menu, so the item list is not drawn.
				return;
			}

			var curX = 180.0 * scale;
			var curY = 300.0 * scale;

			for (int i = 0; i < menuItems.Count; i++)
			{
				if (i == index)
				{
					// This uses integer division with a minimum multiplier of 2. A height of 720
					// gives 3.
					var mult = Calc.Max(2, GraphicsDevice.BackbufferHeight / 240);
					var cw = (int)cursor.Width * mult;
					var ch = (int)cursor.Height * mult;
					var metrics = Font.Font.GetFontMetrics(textSize);

					batch.Begin(filter: TextureFilter.Linear);
					// The cursor sits 1.2 cursor widths left of the text and is centred vertically
					// on the text line.
					batch.Draw(cursor, new RectangleF(curX - (cw * 1.2), curY - metrics.Descent - metrics.Ascent + (metrics.Height - ch) / 2, cw, ch), Color.White);
					batch.End();
					Font.Draw(menuItems[i].Text + (menuItems[i].Extra ?? ""), textSize, new Vector2(curX, curY).Floor(), brightColors[0], brightColors[1], true, brightColors[2], brightColors[3]);
				}
				else
				{
					Font.Draw(menuItems[i].Text + (menuItems[i].Extra ?? ""), textSize, new Vector2(curX, curY).Floor(), normalColors[0], normalColors[1], true, normalColors[2], normalColors[3]);
				}

				// Each item is offset down and to the right, so the list runs diagonally.
				curX += 24 * scale;
				curY += 48 * scale;
			}
		}
	}

	/// <summary>
	/// Option menu item
	/// </summary>
	public class MenuItem
	{
		/// <summary>
		/// Size of item on screen
		/// </summary>
		public Vector2 Size;

		/// <summary>
		/// Gets text to display
		/// </summary>
		public string Text
		{
			// Fixed text takes precedence. Otherwise the delegate is called on every read, so
			// localized labels follow language changes. The Size values measured in Start do not
			// follow them.
			get { return text ?? (getText.Invoke()); }
		}

		/// <summary>
		/// Text to display
		/// </summary>
		string text;

		/// <summary>
		/// Gets text to display
		/// </summary>
		Func<string> getText;

		/// <summary>
		/// Extra option value
		/// </summary>
		public object Extra;

		/// <summary>
		/// Option type
		/// </summary>
		public MenuItemType Type;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">Option type</param>
		/// <param name="text">Item text</param>
		/// <param name="extra">Extra option value</param>
		public MenuItem(MenuItemType type, string text, object extra = null)
		{
			this.text = text;
			Extra = extra;
			Type = type;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">Option type</param>
		/// <param name="getText">Item get text method</param>
		/// <param name="extra">Extra option value</param>
		public MenuItem(MenuItemType type, Func<string> getText, object extra = null)
		{
			this.getText = getText;
			Extra = extra;
			Type = type;
		}
	}
}
