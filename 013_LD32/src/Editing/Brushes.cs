/*
 * Shared brush instances and the ID generator used by the editor. Reset replaces every field with
 * a fresh instance, which discards state held in the old ones, such as a GuestBrush's selected
 * type or IDGen's state. Any new brush has to be added both to Reset and to the field
 * initializers.
 */
using Brivizo;

namespace LD32.Editing
{
	public static class Brushes
	{
		public static void Reset()
		{
			TileFloor = new TileFloorBrush();
			Wall = new WallBrush();
			Fringe = new FringeBrush();
			GrassFloor = new GrassFloorBrush();
			Erase = new EraseBrush();
			Light = new LightBrush();
			Theme = new ThemeBrush();
			Shrub = new ShrubBrush();
			Pillar = new PillarBrush();
			Stair = new StairBrush();
			Stream = new StreamBrush();
			Drain = new DrainBrush();
			Water = new WaterBrush();
			Hat = new HatBrush();
			Player = new PlayerBrush();
			Guest = new GuestBrush();
			Carpet = new CarpetBrush();
			IDGen = new IDGenerator();
		}
		
		public static TileFloorBrush TileFloor = new TileFloorBrush();
		public static WallBrush Wall = new WallBrush();
		public static FringeBrush Fringe = new FringeBrush();
		public static GrassFloorBrush GrassFloor = new GrassFloorBrush();
		public static EraseBrush Erase = new EraseBrush();
		
		public static LightBrush Light = new LightBrush();
		public static ThemeBrush Theme = new ThemeBrush();
		
		public static ShrubBrush Shrub = new ShrubBrush();
		public static PillarBrush Pillar = new PillarBrush();
		public static StairBrush Stair = new StairBrush();
		public static StreamBrush Stream = new StreamBrush();
		public static DrainBrush Drain = new DrainBrush();
		
		public static WaterBrush Water = new WaterBrush();

		public static HatBrush Hat = new HatBrush();

		public static PlayerBrush Player = new PlayerBrush();
		public static GuestBrush Guest = new GuestBrush();
		
		public static CarpetBrush Carpet = new CarpetBrush();
		
		/// <summary>
		/// EntityBrush.AddEntity takes a new entity ID from this generator for each entity it
		/// places.
		/// </summary>
		public static IDGenerator IDGen = new IDGenerator();
	}
}
