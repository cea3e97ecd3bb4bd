using System;
using System.Linq;
using Brivizo;

namespace SuperBernieWorld {
	/// <summary>
	/// Starts the game in a 768x720 window, three times its 256x240 frame. -novsync turns vertical
	/// sync off and -adaptivevsync asks for adaptive sync; Container reads both flags.
	/// </summary>
	public static class Program {

		public static bool NoVSync;
		public static bool AdaptiveVSync;

		private static void Main() {
			BrivizoFramework.Init(() => {
				var args = CommandLineArguments.Parse();
				NoVSync = args.Any(a => string.Equals(a, "-novsync", StringComparison.OrdinalIgnoreCase));
				AdaptiveVSync = args.Any(a => string.Equals(a, "-adaptivevsync", StringComparison.OrdinalIgnoreCase));
				using (var container = new Container("main", 768, 720, args))
					container.Run();
			});
		}
	}
}
