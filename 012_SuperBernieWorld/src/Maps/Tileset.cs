/*
 * Loads a Tiled tileset from JSON in one of two forms. With an image, it slices the texture into a
 * grid of Tile source rectangles and drops fully transparent ones. Without an image it is an
 * object tileset holding ObjectTile entries keyed by local id. Load reads the file and, for image
 * tilesets, waits for the texture before calling InitFrom; FinalizeContent then marks the asset
 * loaded and raises OnLoad. TilesetInfo pairs a tileset with the first global id the map assigns
 * to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Serialization;

namespace SuperBernieWorld.Maps
{
	public class Tileset : IAsset, IEnumerable<Tile>
	{
		bool initialized;
		
		SubTexture texture;
		Tile[] tiles;
		
		int objectTileCount;
		
		public event AssetLoadedHandler OnLoad;
		
		public bool         IsObjectTileset;
		
		public Dictionary<int, ObjectTile> ObjectTiles;
		
		public Tileset()
		{
		}
		
		/// <summary>
		/// Builds a tileset directly from JSON text and a texture already in hand; a null texture
		/// makes it an object tileset.
		/// </summary>
		public Tileset(string json, SubTexture texture)
		{
			Init(json, texture);
		}
		
		void Init(string json, SubTexture texture)
		{
			InitFrom(Json.Parse(json), texture);
		}
		
		/// <summary>
		/// A non-null texture selects the image path; this method serves both the constructor and
		/// the asynchronous Load.
		/// </summary>
		void InitFrom(JsonValue data, SubTexture texture)
		{
			this.texture = texture;
			
			if (this.texture != null)
				tiles = new Tile[data["tilecount"]];
			
			int tileWidth; // Width per tile
			int tileHeight; // Height per tile
			int columns; // The amount of tiles per row
			int offsetX; // In Tiled, this is the margin
			int offsetY; // Same as above
			
			int padding; // Spacing between tiles
			JsonValue tileProps;
			
			tileWidth = data["tilewidth"];
			tileHeight = data["tileheight"];
			
			columns = data["columns"];
			
			offsetX = data["margin"];
			// Tiled's single margin is used for both axes.
			offsetY = offsetX;
			
			padding = data["spacing"];
			
			tileProps = data.Get("tileproperties", true);
			
			if (this.texture != null)
			{
				int x;
				int y;
				
				x = 0;
				y = 0;
				
				for (int i = 0; i < tiles.Length; ++i)
				{
					// Source rectangles step by tile size plus spacing from the margin: with
					// margin 1, spacing 2, 16-pixel tiles and 8 columns, tile 9 (column 1, row 1)
					// starts at (19, 19).
					tiles[i] = new Tile(i, this,
					                    new Rectangle(offsetX + x * (tileWidth + padding),
					                                  offsetY + y * (tileHeight + padding),
					                                  tileWidth, tileHeight));
					
					// Checks if the tile is empty (isn't visible), so we don't waste time rendering it
					CanvasPixelData pixels;
					bool visible;
					
					pixels = texture.GetPixelData(tiles[i].Source);
					visible = false;
					// The last tile is always kept, whatever its pixels.
					if (i == tiles.Length - 1)
						visible = true;
					else
					{
						for (int py = 0; py < pixels.Height; ++py)
						{
							for (int px = 0; px < pixels.Width; ++px)
							{
								// One non-transparent pixel is enough to keep the tile; the scan
								// still reads every pixel.
								if (pixels[px, py, 3] > 0) // Pixel isn't transparent
									visible = true;
							}
						}
					}
					
					if (!visible)
					{
						// Don't waste time rendering it later, and make it not collidable
						tiles[i] = null;
					}
					
					// x and y walk the grid in row-major order, wrapping at columns.
					++x;
					if (x >= columns)
					{
						x = 0;
						++y;
					}
				}
			}
			else // Object tileset
			{
				IsObjectTileset = true;
				
				ObjectTiles = new Dictionary<int, ObjectTile>();
				
				_ = (int)data["tilecount"];
				JsonValue tiles = data["tiles"];
				JsonValue tileprops = data.Get("tileproperties", true);
				
				foreach (var kvp in tiles.Pairs)
				{
					var key = kvp.Key.ToStringInvariant();
					int tileIndex;
					
					// Keys must be integer local ids; any other key stops loading with
					// FileLoadException.
					if (!Calc.TryParseInt(key, out tileIndex))
						throw new System.IO.FileLoadException($"Error in object tileset '{((String)data.Get("name", true)) ?? "<null>"}': key '{key}' was not an integer");
					
					// Count for an object tileset is the highest id plus one, so sparse ids 0 and
					// 5 give 6.
					objectTileCount = Math.Max(tileIndex + 1, objectTileCount);
					
					// Each entry becomes an ObjectTile built from its image path, size and
					// optional type.
					if (tiles.ContainsKey(key))
					{
						// "Tile": { "image": "assets/tiles/unnamed/collectables/cheese.png", "imageheight": 16, "imagewidth": 16 }
						var tile = new ObjectTile(
							(string) tiles[key]["image"],
							(int) tiles[key]["imagewidth"],
							(int) tiles[key]["imageheight"],
							(string) (tiles[key].ContainsKey("type") ? tiles[key]["type"] : null)
						);
						
						// Load properties
						if (!tileprops.IsNull && tileprops.ContainsKey(key))
						{
							JsonValue tileprop;
							
							tileprop = tileprops[key];
							
							// When a tile has properties, aligned defaults to false and data to an
							// empty dictionary. The data string is parsed as JSON, and the map
							// reader later merges it under each object's own data.
							tile.IsAligned    = tileprop.ContainsKey("aligned") ? (bool)tileprop["aligned"] : false;
							tile.DefaultData  = tileprop.ContainsKey("data") ? Json.Parse(tileprop["data"]) : JsonValue.Dict;
						}
						
						ObjectTiles[tileIndex] = tile;
					}
				}
			}
			
			// FinalizeContent can mark the tileset loaded only after this flag is set.
			initialized = true;
		}
		
		/// <summary>
		/// Marks the tileset loaded at most once, after InitFrom has run and, for image tilesets,
		/// the texture has finished loading, then raises OnLoad; calls before that do nothing.
		/// </summary>
		public void FinalizeContent()
		{
			Func<bool> finalizeCheck = () => {
				return initialized &&
				  (IsObjectTileset ? true : texture != null && texture.Loaded);
			};
			
			if (!loaded && finalizeCheck())
			{
				loaded = true;
				
				if (OnLoad != null)
					OnLoad(this);
			}
		}
		
		#region IAsset implementation
		
		/// <summary>
		/// Loading is asynchronous: the file callback parses the JSON, and an image tileset waits
		/// for its texture's OnLoad before calling InitFrom. Loaded stays false until
		/// FinalizeContent runs after that.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			Filename = Platform.GetFileName(file);
			
			File.Load<Brivizo.Text.TextFile>(file, f => {
				var json = ((FileResult<Brivizo.Text.TextFile>)f).Value.Contents;
				var data = Json.Parse(json);
				
				if (data.ContainsKey("image"))
				{
					var tex = content.LoadTexture(data["image"], true, true, false);
					
					tex.OnLoad += a => {
						InitFrom(data, new SubTexture(tex));
					};
				}
				else
				{
					InitFrom(data, null);
				}
			});
		}
		
		public string Filename { get; protected set; }
		public string Name { get; set; }
		
		bool loaded;
		public bool Loaded {
			get { return loaded; }
		}
		
		public bool Ready { get { return Loaded; } }
		
		#endregion
		
		#region IEnumerable Implementation
		
		/// <summary>
		/// Yields every slot, including null transparent tiles, and yields nothing for object
		/// tilesets or before initialization.
		/// </summary>
		public IEnumerator<Tile> GetEnumerator()
		{
			if (tiles == null)
				yield break;
			
			foreach (Tile tile in tiles)
				yield return tile;
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Image tilesets count every slot, including the nulled transparent ones.
		/// </summary>
		public int Count
		{
			get {
				if (!IsObjectTileset)
					return tiles.Length;
				else
					return objectTileCount;
			}
		}
		
		/// <summary>
		/// Indexes the image tile array by local id; a null entry means the tile was fully
		/// transparent.
		/// </summary>
		public Tile this[int index]
		{
			get { return tiles[index]; }
			set { tiles[index] = value; }
		}
		
		public SubTexture Texture
		{
			get { return texture; }
		}
		
		#endregion
	}
	
	/// <summary>
	/// A global id g maps to local id g − FirstGlobalID within Tileset.
	/// </summary>
	public struct TilesetInfo
	{
		public readonly int FirstGlobalID;
		public readonly Tileset Tileset;
		
		public TilesetInfo(int firstGID, Tileset tileset)
		{
			this.FirstGlobalID = firstGID;
			this.Tileset = tileset;
		}
	}
}
