/*
 * Discovers and loads custom maps, which are either loose .json map files or .zip archives holding
 * several map .json files plus optional info.json and tiledefs.json. GetAllInfo and GetAllFrom
 * scan two folders and build lightweight MapInfo summaries for listing. GetAllMaps loads the full
 * MapJson contents of one chosen path into a CustomMapCollection, and for archives it adds the
 * tile definitions. Read and parse errors are swallowed throughout: a bad file or entry is skipped
 * or gives null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;

using Brivizo.Serialization;

using LD32.Json;

namespace LD32
{
	public static class CustomMaps
	{
		/// <summary>
		/// Compared against lowercased loose file names, so any capitalisation of these names is
		/// excluded.
		/// </summary>
		private static readonly List<string> doNotLoad = new List<string>() {
			"template.json"
		};

		public static TileDefs GetTileDefs(string path)
		{
			// Only archives can carry tile definitions; any other path yields null.
			if (!path.ToLowerInvariant().EndsWith(".zip"))
				return null;

			using (var zip = ZipFile.OpenRead(path))
			{
				// Matches FullName, so only a tiledefs.json at the archive root is used.
				ZipArchiveEntry def = zip.Entries.Where(e =>
					e.FullName.ToLowerInvariant() == "tiledefs.json").FirstOrDefault();

				if (def != null)
				{
					TileDefs defs;

					try
					{
						string content;

						using (StreamReader reader = new StreamReader(def.Open()))
							content = reader.ReadToEnd();

						var file = new JsonFile(content);
						defs = TileDefs.FromJson(file.Deserialize<TileDefJson>());
					} catch
					{
						// A read or parse failure gives null, the same result as a missing entry.
						return null;
					}

					return defs;
				}
			}

			return null;
		}

		public static CustomMapCollection GetAllMaps(string path, string shortFilename)
		{
			if (path.ToLowerInvariant().EndsWith(".json"))
			{
				// Loose files are not archives, so they carry no archive path and no tile
				// definitions.
				return new CustomMapCollection(GetMapList(path, shortFilename), false, null, null);
			} else if (path.ToLowerInvariant().EndsWith(".zip"))
			{
				return new CustomMapCollection(GetMapList(path, shortFilename), true, path, GetTileDefs(path));
			}

			// Paths that end in neither .json nor .zip are rejected.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Lazy iterator. The key is the full path for a loose file, and for an archive entry it is
		/// shortFilename + "|" + the lowercased entry name, such as "pack.zip|level1.json". The
		/// archive opens on the first enumeration and is disposed in finally when enumeration ends
		/// or is abandoned.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, MapJson>> GetMapList(string path, string shortFilename)
		{
			if (path.ToLowerInvariant().EndsWith(".json"))
			{
				MapJson map = null;

				try
				{
					string content = File.ReadAllText(path);
					map = Brivizo.Serialization.Json.Convert<MapJson>(Brivizo.Serialization.Json.Parse(content));
				} catch
				{
				}

				if (map != null)
					yield return new KeyValuePair<string, MapJson>(path, map);
				yield break;
			}

			ZipArchive zip;

			if (!path.ToLowerInvariant().EndsWith(".zip"))
				yield break;

			zip = ZipFile.OpenRead(path);

			try
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					string name = entry.Name.ToLowerInvariant();
					// Skips the metadata files and non-JSON entries by their name without folders,
					// wherever they sit in the archive.
					if (name == "tiledefs.json" || name == "info.json" ||
						!name.EndsWith(".json"))
						continue;

					MapJson map = null;

					try
					{
						string content;

						using (StreamReader reader = new StreamReader(entry.Open()))
							content = reader.ReadToEnd();

						map = Brivizo.Serialization.Json.Convert<MapJson>(Brivizo.Serialization.Json.Parse(content));
						// A missing Properties table is replaced with an empty one, so later
						// lookups do not meet null.
						map.Properties = map.Properties ?? new Brivizo.ReflectableDict<string, object>();
					} catch
					{
						// One broken entry is skipped while the rest of the archive is still read.
						continue;
					}

					if (map != null)
						yield return new KeyValuePair<string, MapJson>(shortFilename + "|" + name, map);
				}
			} finally
			{
				zip.Dispose();
			}
		}

		public static IEnumerable<MapInfo> GetAllInfo()
		{
			// Maps from the game folder come first, then those under the roaming path.
			foreach (MapInfo info in GetAllFrom("Maps"))
				yield return info;

			foreach (MapInfo info in GetAllFrom(Program.RoamingPath + "Maps"))
				yield return info;

			yield break;
		}

		private static IEnumerable<MapInfo> GetAllFrom(string dir)
		{
			if (!Directory.Exists(dir))
				yield break;

			// Archives are listed before loose files within each folder.
			foreach (string zipPath in Directory.GetFiles(dir, "*.zip",
				SearchOption.TopDirectoryOnly))
			{
				string filename = Path.GetFileName(zipPath);
				using (var zip = ZipFile.OpenRead(zipPath))
				{
					MapInfoJson info = null;
					int maps = 0;

					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						string name = entry.Name.ToLowerInvariant();
						// info.json always ends in continue, so it is never counted as a map, even
						// if it fails to parse.
						if (name == "info.json")
						{
							try
							{
								string content;

								using (StreamReader reader = new StreamReader(entry.Open()))
									content = reader.ReadToEnd();

								info = Brivizo.Serialization.Json.Convert<MapInfoJson>(Brivizo.Serialization.Json.Parse(content));
							} catch
							{
								continue;
							}

							continue;
						}
						if (name.EndsWith(".json") && name != "tiledefs.json")
							maps++;
					}

					// An archive is listed even without usable info.json, with a null name and a
					// null creator.
					if (info != null)
						yield return new MapInfo(zipPath, filename, info.Name, maps, info.Creator);
					else
						yield return new MapInfo(zipPath, filename, null, maps, null);
				}
			}

			foreach (string loosePath in Directory.GetFiles(dir, "*.json",
				SearchOption.TopDirectoryOnly))
			{
				string filename = Path.GetFileName(loosePath);
				if (doNotLoad.Contains(filename.ToLowerInvariant()))
					continue;

				MapJson map;
				MapInfo info = null;

				try
				{
					string content = File.ReadAllText(loosePath);
					map = Brivizo.Serialization.Json.Convert<MapJson>(Brivizo.Serialization.Json.Parse(content));
					// A loose file counts as one map. It is listed only if it parses and has
					// Properties; "as string" turns non-string name or creator values into null.
					if (map != null && map.Properties != null)
					{
						string name = null;
						if (map.Properties.ContainsKey("name"))
							name = map.Properties["name"] as string;

						string creator = null;
						if (map.Properties.ContainsKey("creator"))
							creator = map.Properties["creator"] as string;

						info = new MapInfo(loosePath, filename, name, 1, creator);
					} else
						continue;
				} catch
				{
					continue;
				}

				if (info != null)
					yield return info;
			}

			yield break;
		}
	}
}
