/*
 * Keeps every tile definition by id and builds them from parsed JSON. It passes Reset and Update
 * on to each tile, so all animated tiles run on one clock.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace LD32
{
    public class TileDefs
    {
        public Dictionary<int, TileDefTile> Tiles
        {
            get;
            private set;
        }

        public TileDefs()
        {
            Tiles = new Dictionary<int, TileDefTile>();
        }

        public void Reset()
        {
            foreach(var v in Tiles.Values)
                v.Reset();
        }

        public void Update(TimeSpan time)
        {
            foreach(var v in Tiles.Values)
                v.Update(time);
        }

        public TileDefTile GetTileDef(int id)
        {
            TileDefTile t;
            if(Tiles.TryGetValue(id, out t))
                return t;
            // Unknown ids give null rather than throwing, so callers must check the result.
            return null;
        }

        public static TileDefs FromJson(Json.TileDefJson json)
        {
            var defs = new TileDefs();
            foreach(var jsonTile in json.TileDefs)
            {
                var tile = new TileDefTile(jsonTile.ID);
                if(jsonTile.Frames != null)
                {
                    foreach(var jsonFrame in jsonTile.Frames)
                    {
                        tile.Frames.Add(jsonFrame.GetTileFrame());
                    }
                }
                // Null Frames or Properties lists are skipped, which leaves the tile unanimated or
                // with default behaviour. Properties are applied in list order.
                if(jsonTile.Properties != null)
                {
                    foreach(var property in jsonTile.ConvertedProperties)
                    {
                        tile.AddProperty(property);
                    }
                }
                // A later entry with the same id replaces the earlier one.
                defs.Tiles[tile.ID] = tile;
            }
            return defs;
        }
    }
}
