using System;
using Brivizo;

namespace SuperBernieWorld {
	/// <summary>
	/// A row of a Menu, drawn at its position in the 256x240 frame. action runs on Accept; action2
	/// and action3 on right and left (a row with neither moves the cursor instead); onUrl on the
	/// URL button. A row with none of them is only text, and the cursor skips it.
	/// </summary>
	public class MenuOption {

		public MenuOption(string text, int x, int y, HAlign align, Action action = null, Action action2 = null, Action action3 = null,
			bool showMore = true, AssetType sfx = AssetType.SfxChat, double pitch = 1, Action<InputDevice> onUrl = null) {
			Text = text;
			Position = new Point(x, y);
			Align = align;
			Action = action;
			Action2 = action2;
			Action3 = action3;
			ShowMore = showMore;
			Sfx = sfx;
			Pitch = pitch;
			OnUrl = onUrl;
		}

		public MenuOption(string text, Point pos, HAlign align, Action action = null, Action action2 = null, Action action3 = null, bool showMore = true)
			: this(text, pos.X, pos.Y, align, action, action2, action3, showMore) {
		}

		public string Text { get; set; }
		public Point Position { get; private set; }
		public HAlign Align { get; private set; }
		public Action Action { get; private set; }
		public Action Action2 { get; private set; }
		public Action Action3 { get; private set; }

		/// <summary>
		/// Whether choosing the row sounds Sfx at Pitch. Rows that close the menu or the game (Back,
		/// No, Exit) don't: the cancel sound, or nothing, follows.
		/// </summary>
		public bool ShowMore { get; private set; }
		public AssetType Sfx { get; private set; }
		public double Pitch { get; private set; }
		public Action<InputDevice> OnUrl { get; private set; }

		public bool Selectable {
			get { return Action != null || Action2 != null || Action3 != null || OnUrl != null; }
		}
	}
}
