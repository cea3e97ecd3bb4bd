using Brivizo;

namespace LoreFinder
{
	public static class Program
	{
		/// <summary>
		/// Opens the game in a window of three times the 416x240 scene, which is scaled up with
		/// square pixels.
		/// </summary>
		public static void Main()
		{
			BrivizoFramework.Init(() =>
			{
				using (var game = new Container("main", 1248, 720))
					game.Run();
			});
		}
	}
}
