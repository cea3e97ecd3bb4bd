using System.Collections.Generic;

namespace SuperBernieWorld {
	/// <summary>
	/// The rows of one menu and the selected one. A menu that can't close stays open on Cancel.
	/// </summary>
	public class Menu {

		public Menu(params MenuOption[] options) {
			Options = new List<MenuOption>(options);
			CanClose = true;
		}

		public void Add(MenuOption option) {
			Options.Add(option);
		}

		public List<MenuOption> Options { get; private set; }
		public bool CanClose { get; set; }
		public int Selected { get; set; }

		public static void PlayCancelSound() {
			Audio.PlaySound(AssetType.SfxChat, 1, 0.5);
		}
	}
}
