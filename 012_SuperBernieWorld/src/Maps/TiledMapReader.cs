/*
 * Builds a Map from a Tiled JSON export. Tilesets are registered first with their first global
 * ids, and then each visible layer is read. Tile and image layers become MapLayer grids of
 * tileset-local TileIDs, and object groups become entities created by a type switch. Tile lookups
 * need map.Tilesets already filled, so LoadTilesets must run before the layer pass. Object errors
 * throw EntityLoadException, while mis-exported tiles are only logged.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Serialization;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Maps
{
	
	public static class TiledMapReader
	{
		public static Map LoadFromJson(string json)
		{
			Map map;
			JsonValue data;
			
			map = new Map();
			data = Json.Parse(json);
			// Tilesets are optional; without them no tile id resolves, and any gid object throws.
			if (data.ContainsKey("tilesets"))
				LoadTilesets(data, map);
			LoadFromJson(data, map);
			
			return map;
		}
		
		public static void LoadTilesets(JsonValue data, Map map)
		{
			// Index 0 is a null placeholder, so the JSON's first tileset sits at index 1 and every
			// TileID's tileset index is shifted by one; lookups skip the placeholder because its
			// Tileset is null.
			map.Tilesets.Add(new TilesetInfo(0, null));
			
			for (int i = 0; i < data["tilesets"].Count; ++i)
			{
				JsonValue ts; // Tileset
				int firstGID;
				string source;
				
				ts = data["tilesets"][i];
				
				firstGID = ts["firstgid"];
				source = ts["source"];
				
				// Each tileset file is loaded through the content manager from the source path
				// given in the map.
				map.Tilesets.Add(new TilesetInfo(firstGID, Core.Content.Load<Tileset>(source)));
			}
		}
		
		/// <summary>
		/// Shared by every map loaded, so placeholder numbers keep counting across maps.
		/// </summary>
		static IDGenerator placeholderIdGen = new IDGenerator();
		static string GetPlaceholderName()
		{
			return "Unnamed layer " + placeholderIdGen.GetID().ToStringInvariant();
		}
		
		/// <summary>
		/// Only blocks, speed and foreground are read; any other layer property is ignored.
		/// </summary>
		static void SetLayerProperties(MapLayer layer, JsonValue props, Map map)
		{
			if (props.ContainsKey("blocks"))
				layer.Blocks = props["blocks"];
			
			if (props.ContainsKey("speed"))
				layer.ScrollSpeed = props["speed"];
			
			if (props.ContainsKey("foreground"))
				layer.Foreground = props["foreground"];
		}
		
		public static void LoadFromJson(JsonValue data, Map map)
		{
			HashSet<int> warnedAboutGlobalIDs = new HashSet<int>();
			
			map.Width = data["width"];
			map.Height = data["height"];
			
			if (data.ContainsKey("properties"))
			{
				JsonValue mapProps; // Map properties
				mapProps = data["properties"];
			}
			
			for (int i = 0; i < data["layers"].Count; ++i)
			{
				JsonValue layerData; // The current layer
				JsonValue layerProps; // Current layer properties
				
				layerData = data["layers"][i];
				
				// Ignore invisible and unknown layers
				if (layerData["type"] != "tilelayer" &&
				    layerData["type"] != "objectgroup" &&
				    layerData["type"] != "imagelayer")
					continue;
				
				if (layerData["visible"] == false)
					continue;
				
				// Image layers take the same grid path as tile layers and read the same x, y,
				// width, height and data keys.
				if (layerData["type"] == "tilelayer" || layerData["type"] == "imagelayer")
				{
					MapLayer layer;
					int tileIdx;
					
					layer = new MapLayer();
					
					layer.Area   = new Rectangle(layerData["x"], layerData["y"], layerData["width"], layerData["height"]);
					// Cells left unassigned below keep default(TileID), which AITorcher.IsTile
					// treats as empty.
					layer.Tiles  = new TileID[layer.Area.Width, layer.Area.Height];
					
					tileIdx = 0;
					for (int y = 0; y < layer.Area.Height; ++y)
					{
						for (int x = 0; x < layer.Area.Width; ++x)
						{
							int tileID; // Global tile id
							// Data is a flat row-major array, so tileIdx advances for every cell,
							// empty ones included: in a 10-wide layer, cell (3, 2) reads index 23.
							tileID = layerData["data"][tileIdx];
							
							if (tileID > 0)
							{
								// Figure out which tileset it belongs to
								for (int tsIndex = 0; tsIndex < map.Tilesets.Count; ++tsIndex)
								{
									TilesetInfo tileset;
									
									tileset = map.Tilesets[tsIndex];
									
									// A gid belongs to a tileset when firstgid ≤ gid < firstgid +
									// Count: firstgid 1 with 64 tiles covers 1–64, so gid 10 is
									// local tile 9. The loop does not stop at a match, so where
									// ranges overlap the last matching tileset wins.
									if (tileID >= tileset.FirstGlobalID && tileset.Tileset != null &&
									    tileID < tileset.FirstGlobalID + tileset.Tileset.Count)
									{
										// Object tilesets are only warned about here. For normal
										// tilesets, the cell is set only when the local tile
										// exists, since fully transparent tiles are null.
										if (tileset.Tileset.IsObjectTileset)
										{
											// The map data probably wasn't exported correctly. Warn the user.
											
											if (!warnedAboutGlobalIDs.Contains(tileID))
											{
												// Recording the id first means this warning prints
												// only once per global id for each map load.
												warnedAboutGlobalIDs.Add(tileID);
												Console.WriteLine($"Expected tile in map '{map.Filename}' but instead found object tile, global id: {tileID}, tileset id: {tileID - tileset.FirstGlobalID}, tileset: '{tileset.Tileset.Filename}'. Re-export the map and try again.");
											}
										}
										else if (tileset.Tileset[tileID - tileset.FirstGlobalID] != null)
											layer.Tiles[x, y] = new TileID(tsIndex, tileID - tileset.FirstGlobalID); // Assign it to the tileset, using a local tileset ID
									}
								}
							}
							
							++tileIdx;
						}
					}
					
					// Unnamed layers get a generated, counter-based name.
					if (layerData.ContainsKey("name"))
						layer.Name = layerData["name"];
					else
						layer.Name = GetPlaceholderName();
					
					if (layerData.ContainsKey("properties"))
					{
						layerProps = layerData["properties"];
						SetLayerProperties(layer, layerProps, map);
					}
					
					map.Layers.Add(layer);
				}
				else if (layerData["type"] == "objectgroup")
				{
					for (int j = 0; j < layerData["objects"].Count; ++j)
					{
						JsonValue obj; // The current object
						String name; // May be null; it's only used for error handling
						
						name = null;
						obj = layerData["objects"][j];
						
						// The name only feeds error messages; a missing or null name leaves it
						// null.
						if (obj.ContainsKey("name") && !obj["name"].IsNull)
							name = obj["name"].ToStringInvariant().Trim();
						
						JsonValue objType;
						
						// Every object needs a non-null type attribute, even one placed from an
						// object tile whose own type then replaces it.
						if (!obj.TryGetValue("type", out objType) || objType.IsNull)
							throw new EntityLoadException("Missing type attribute in entity.", name);
						
						String type;
						bool aligned; // Whether to be aligned to the grid
						Rectangle area;
						Vector2 position;
						Entity entity;
						String entityData; // Object data; this uses the "properties" property
						
						type = null;
						// aligned starts true, so objects without a gid always use the area
						// constructors.
						aligned = true;
						area = default(Rectangle);
						position = default(Vector2);
						entity = null;
						entityData = null;
						
						if (obj.ContainsKey("gid")) // Using an object tile
						{
							int gid; // Global object tileset id
							ObjectTile objTile; // The tile from the relevant tileset
							
							gid = obj["gid"];
							// A gid object takes its type and alignment from the matching object
							// tile; an unknown gid throws.
							objTile = GetObjectTile(map, gid);
							
							if (objTile == null)
								throw new EntityLoadException($"Couldn't find object tile with global id {gid.ToStringInvariant()} in map '{map.Filename}'");
							
							// This type is used as stored, without trimming or lowercasing, so it
							// must match a switch case exactly.
							type = objTile.Type;
							aligned = objTile.IsAligned;
							
							// Pixel coordinates become tile units by dividing by 16: x 32 with a
							// 16-wide tile gives X = (32 + 8) / 16 = 2.5.
							position = new Vector2((int)obj["x"] + (objTile.Width / 2), (int)obj["y"]) / 16; // For some reason, the position in the file is for the bottom left of the object, not the x center.
							// Aligned objects are floored to whole tiles and given a 1×1 area one
							// tile up and left, so (2, 4) gives an area at (1, 3). Unaligned ones
							// keep the fractional position and use the position constructors.
							if (aligned)
							{
								position = position.Floor();
								area = new Rectangle((int)position.X - 1, (int)position.Y - 1, 1, 1);
							}
							
							// The tile's default data is copied first and the object's own data
							// JSON is laid over it, so object keys replace defaults of the same
							// name; the merged result is turned back into a string for the entity.
							if (HasData(obj) || (objTile.DefaultData != null && objTile.DefaultData.Count != 0)) // Use the default properties from the tileset as a base
							{
								JsonValue mergedData;
								JsonValue objData;
								if (HasData(obj))
									objData = Json.Parse(obj["properties"]["data"]);
								else objData = JsonValue.Dict;
								
								mergedData = JsonValue.Dict;
								
								if (objTile.DefaultData != null)
									foreach (var kvp in objTile.DefaultData.Pairs)
										mergedData[kvp.Key] = kvp.Value;
								foreach (var kvp in objData.Pairs)
									mergedData[kvp.Key] = kvp.Value;
								
								entityData = Json.Stringify(mergedData, 0);
							}
							else
								entityData = null;
						}
						else // No global id (gid), specify type manually
						{
							// Hand-typed objects have their type trimmed and lowercased, and take
							// their area from the pixel rectangle.
							type = objType.ToStringInvariant().Trim().ToLowerInvariant();
							
							area = ObjectMapToArea(obj);
							
							// entityData stays null unless properties.data is a string.
							entityData = (String)(HasData(obj) ? obj["properties"]["data"] : null);
						}
						
						// Each type maps to one entity class, and aligned chooses between the area
						// and position constructors; an unknown type throws with the object's
						// name.
						switch (type)
						{
							case "bernie":
								entity = (aligned ? new Bernie(entityData, area) : new Bernie(entityData, position));
								break;
							
							case "magamba":
								entity = (aligned ? new Magamba(entityData, area) : new Magamba(entityData, position));
								break;
							
							case "mitch-green":
								entity = (aligned ? new Mitch(Entities.Mitch.Color.Green, entityData, area) : new Mitch(Entities.Mitch.Color.Green, entityData, position));
								break;
							
							case "mitch-red":
								entity = (aligned ? new Mitch(Entities.Mitch.Color.Red, entityData, area) : new Mitch(Entities.Mitch.Color.Red, entityData, position));
								break;
							
							case "paramitch-green":
								entity = (aligned ? new ParaMitch(Entities.Mitch.Color.Green, entityData, area) : new ParaMitch(Entities.Mitch.Color.Green, entityData, position));
								break;
							
							case "paramitch-red":
								entity = (aligned ? new ParaMitch(Entities.Mitch.Color.Red, entityData, area) : new ParaMitch(Entities.Mitch.Color.Red, entityData, position));
								break;
							
							case "trashman":
								entity = (aligned ? new Trashman(entityData, area) : new Trashman(entityData, position));
								break;
							
							case "gopoboo":
								entity = (aligned ? new Gopoboo(entityData, area) : new Gopoboo(entityData, position));
								break;
							
							case "cheese":
								entity = (aligned ? new Cheese(entityData, area) : new Cheese(entityData, position));
								break;
							
							case "tikitorcher":
								entity = (aligned ? new TikiTorcher(entityData, area) : new TikiTorcher(entityData, position));
								break;
							
							case "ice":
								entity = (aligned ? new Ice(entityData, area) : new Ice(entityData, position));
								break;
							
							case "fire":
								entity = (aligned ? new Fire(entityData, area) : new Fire(entityData, position));
								break;
							
							case "lever":
								entity = (aligned ? new Lever(entityData, area) : new Lever(entityData, position));
								break;
							
							case "republican":
								entity = (aligned ? new Republican(entityData, area) : new Republican(entityData, position));
								break;
							
							case "cheeto":
								entity = (aligned ? new Cheeto(entityData, area) : new Cheeto(entityData, position));
								break;
							
							case "fist":
								entity = (aligned ? new BernieFist(entityData, area) : new BernieFist(entityData, position));
								break;
							
							default:
								throw new EntityLoadException("Unknown map entity of type '" + type + "' in map", name);
						}
						
						if (entity != null)
							map.Entities.Add(entity);
					}
				}
			}
			
			map.Loaded = true;
		}
		
		/// <summary>
		/// Returns the first object tile whose tileset covers gid, either through the firstgid
		/// range or by holding the local id as a key. A normal tileset in range only logs, and the
		/// search goes on with later tilesets; null means nothing matched.
		/// </summary>
		static ObjectTile GetObjectTile(Map map, int gid)
		{
			foreach (TilesetInfo tilesetInfo in map.Tilesets)
			{
				if (tilesetInfo.Tileset == null)
					continue;
				
				if ((gid >= tilesetInfo.FirstGlobalID && gid < tilesetInfo.FirstGlobalID + tilesetInfo.Tileset.Count) ||
				    (tilesetInfo.Tileset.IsObjectTileset && tilesetInfo.Tileset.ObjectTiles.ContainsKey(gid - tilesetInfo.FirstGlobalID)))
				{
					int id = gid - tilesetInfo.FirstGlobalID; // Local
					
					if (!tilesetInfo.Tileset.IsObjectTileset)
					{
						Console.WriteLine($"Couldn't find object tile with id {id.ToStringInvariant()} in tileset '{tilesetInfo.Tileset.Filename}': tileset wasn't an object tileset. Re-export the map and try again.");
						continue;
					}
					
					if (!tilesetInfo.Tileset.ObjectTiles.ContainsKey(id))
					{
						Console.WriteLine($"Couldn't find object tile with id {id.ToStringInvariant()} in tileset '{tilesetInfo.Tileset.Filename}'. Re-export the map and try again.");
						continue;
					}
					
					return tilesetInfo.Tileset.ObjectTiles[id];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// True only when properties exists, is not null and holds data as a string; a data value
		/// that is not a string counts as no data.
		/// </summary>
		static bool HasData(JsonValue obj)
		{
			return
				obj != null &&
				obj.ContainsKey("properties") && !obj["properties"].IsNull &&
				obj["properties"].ContainsKey("data") && obj["properties"]["data"].IsString;
		}
		
		/// <summary>
		/// Converts a pixel rectangle to whole tiles by integer division by 16, which truncates: x
		/// 40 and width 24 give column 2 and width 1.
		/// </summary>
		public static Rectangle ObjectMapToArea(JsonValue map)
		{
			return new Rectangle((int)map["x"] / 16, (int)map["y"] / 16,
			                     (int)map["width"] / 16, (int)map["height"] / 16);
		}
	}
}
