/*
 * Static registry that loads the tile definitions and named maps asynchronously, each load
 * finishing through a callback. Pending map loads are tracked in a list, and Loading stays true
 * until that list is empty and the default tile definitions exist. Once loaded, CurrentTileDefs
 * starts as the same object as the defaults; levels read and reset it.
 */
using System.Collections.Generic;
using Brivizo;
using LD32.Json;
using Brivizo.Serialization;

namespace LD32 {
	public static class Maps {
		private static Brivizo.FileResult<JsonFile> loadingTileDefs = null;
		private static List<Brivizo.FileResult<JsonFile>> loadingMaps = new List<Brivizo.FileResult<JsonFile>>();
		
		// Maps everything
		public static ReflectableDict<string, MapJson> MapData = new ReflectableDict<string, MapJson>();
		
		public static void LoadDefaultTileDefs(string file) {
			loadingTileDefs = File.Load<JsonFile>(file, TileDefsLoaded);
		}
		
		private static void TileDefsLoaded(Brivizo.FileResult result) {
			var json = result as FileResult<JsonFile>;
			loadingTileDefs = null;
			DefaultTileDefs = TileDefs.FromJson(json.Value.Deserialize<TileDefJson>());
			CurrentTileDefs = DefaultTileDefs;
		}
		
		public static TileDefs DefaultTileDefs { get; set; }
		public static TileDefs CurrentTileDefs { get; set; }
		
		public static void AddMap(string name, string file) {
			var load = File.Load<JsonFile>(file, MapLoaded, name);
			loadingMaps.Add(load);
		}
		
		/// <summary>
		/// Drops the finished load from the pending list and stores the parsed map under the
		/// result's name, replacing any earlier map with that name.
		/// </summary>
		private static void MapLoaded(Brivizo.FileResult result) {
			var json = result as FileResult<JsonFile>;
			loadingMaps.Remove(json);
			MapData[json.Name] = json.Value.Deserialize<MapJson>();
		}
		
		public static bool Loading {
			get {
				return (loadingMaps.Count > 0 || DefaultTileDefs == null);
			}
		}
	}
}
