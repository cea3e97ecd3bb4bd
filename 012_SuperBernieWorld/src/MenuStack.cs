using System.Collections.Generic;
using Brivizo;
using Brivizo.Gui;

namespace SuperBernieWorld {
	/// <summary>
	/// The open menus, the newest on top; input and drawing go to the top one.
	/// </summary>
	public class MenuStack {

		private readonly Stack<Menu> menus = new Stack<Menu>();

		public void Open(Menu menu) {
			menus.Push(menu);
			if (menu.Selected >= menu.Options.Count || !menu.Options[menu.Selected].Selectable)
				Step(menu, 1);
		}

		public bool InMenu() {
			return menus.Count > 0;
		}

		public MenuOption Selected {
			get {
				if (!InMenu())
					return null;
				var menu = menus.Peek();
				return menu.Selected < menu.Options.Count ? menu.Options[menu.Selected] : null;
			}
		}

		/// <summary>
		/// Up and down move the cursor; so do left and right, except on a row with left and right
		/// actions (a volume), which they run.
		/// </summary>
		public void Move(InputDirection dir) {
			if (!InMenu())
				return;
			var option = Selected;
			if (dir == InputDirection.Right && option != null && option.Action2 != null)
				option.Action2();
			else if (dir == InputDirection.Left && option != null && option.Action3 != null)
				option.Action3();
			else if (dir == InputDirection.Up || dir == InputDirection.Left)
				Step(menus.Peek(), -1);
			else if (dir == InputDirection.Down || dir == InputDirection.Right)
				Step(menus.Peek(), 1);
		}

		/// <summary>
		/// Moves the cursor to the next selectable row that way, wrapping around; it stays put when
		/// there is none.
		/// </summary>
		private static void Step(Menu menu, int step) {
			var count = menu.Options.Count;
			for (int i = 1; i <= count; i++) {
				var index = Calc.Mod(menu.Selected + step * i, count);
				if (menu.Options[index].Selectable) {
					menu.Selected = index;
					return;
				}
			}
		}

		public void Accept() {
			var option = Selected;
			if (option == null || option.Action == null)
				return;
			if (option.ShowMore)
				Audio.PlaySound(option.Sfx, 1, option.Pitch);
			option.Action();
		}

		public void OpenUrl(InputDevice device) {
			var option = Selected;
			if (option == null || option.OnUrl == null)
				return;
			if (option.ShowMore)
				Audio.PlaySound(option.Sfx, 1, option.Pitch);
			option.OnUrl(device);
		}

		public void Cancel() {
			if (InMenu() && menus.Peek().CanClose) {
				menus.Pop();
				Menu.PlayCancelSound();
			}
		}

		/// <summary>
		/// Draws the top menu's rows, the cursor left of the selected one.
		/// </summary>
		public void Render(SpriteBatch batch) {
			if (!InMenu())
				return;
			var font = Core.MainFont;
			var selected = Selected;
			foreach (var option in menus.Peek().Options) {
				font.DrawAligned(option.Text, option.Position.X, option.Position.Y, Color.White, option.Align, VAlign.Top);
			}
			if (selected == null || !selected.Selectable)
				return;
			var width = font.Measure(selected.Text, new Formatting(1, false, false, false, false, Color.White), 1, false).Width;
			var left = selected.Position.X - (selected.Align == HAlign.Center ? width / 2 : selected.Align == HAlign.Right ? width : 0);
			var cursor = Assets.Get<Texture>(AssetType.Cursor);
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp, null);
			batch.Draw(cursor, new Vector2(left - cursor.Width - 4, selected.Position.Y).Floor());
			batch.End();
		}
	}
}
