/*
 * Fills a Map from parsed Tiled JSON, reading its size and then walking its layers in file order.
 * Each tile layer becomes a MapLayer whose cells are resolved against the tilesets already held in
 * map.Tilesets, so those must be loaded before this call. Each object in an object group becomes
 * an entity or a teleport point, chosen by its type string. Layers of any other type are skipped.
 * Once all layers are read, PersistEntities runs and Loaded is set; an exception partway through
 * leaves Loaded unset.
 */
using System;
using System.Dynamic;
using System.Linq;
using Brivizo;
using LoreFinder.Entities;

namespace LoreFinder.Maps
{
    public static partial class TiledMapReader
    {
        public static void LoadFromJson(dynamic data, Map map)
        {
            map.Width = (int)data.width;
            map.Height = (int)data.height;
            // The layers array is reached through the dynamic object, so its length and elements
            // are read at runtime rather than checked at compile time.
            for (int c = 0; c < data.layers.length; c++)
            {
                dynamic layer = data.layers[c];
                if (layer.type != "tilelayer" && layer.type != "objectgroup")
                {
                    continue;
                }
                if (layer.type == "tilelayer")
                {
                    var mapLayer = new MapLayer();
                    mapLayer.Area = new Rectangle((int)layer.x, (int)layer.y, (int)layer.width, (int)layer.height);
                    // Tiles is indexed [x, y], column first, sized to the layer's own width and
                    // height.
                    mapLayer.Tiles = new SubTexture[mapLayer.Area.Width, mapLayer.Area.Height];
                    // i walks the flat data array in row-major order. For a layer 3 wide, cell (1,
                    // 2) reads data[2 * 3 + 1] = data[7].
                    int i = 0;
                    for (int y = 0; y < mapLayer.Area.Height; y++)
                    {
                        for (int x = 0; x < mapLayer.Area.Width; x++, i++)
                        {
                            int id = (int)layer.data[i];
                            // An ID of zero marks an empty cell, which stays null in Tiles.
                            if (id > 0)
                            {
                                foreach (TilesetInfo info in map.Tilesets)
                                {
                                    // A global ID belongs to the tileset whose range
                                    // [FirstGlobalID, FirstGlobalID + Count) contains it. With one
                                    // tileset at 1 holding 64 tiles and another at 65, ID 70 maps
                                    // to index 5 of the second. The loop does not break, so if
                                    // ranges overlap the last matching tileset wins. An ID that
                                    // falls in no range leaves the cell null.
                                    if (id >= info.FirstGlobalID && id < info.FirstGlobalID + info.Tileset.Count)
                                    {
                                        mapLayer.Tiles[x, y] = info.Tileset[id - info.FirstGlobalID];
                                    }
                                }
                            }
                        }
                    }
                    // Properties are optional, and each flag is assigned only when present, so any
                    // missing key keeps MapLayer's own value.
                    if (DynamicMap.ContainsKey(layer, "properties"))
                    {
                        dynamic properties = layer.properties;
                        if (DynamicMap.ContainsKey(properties, "blocks"))
                        {
                            mapLayer.Blocks = (bool)properties.blocks;
                        }
                        if (DynamicMap.ContainsKey(properties, "foreground"))
                        {
                            mapLayer.Foreground = (bool)properties.foreground;
                        }
                        if (DynamicMap.ContainsKey(properties, "platforms"))
                        {
                            mapLayer.Platforms = (bool)properties.platforms;
                        }
                        // The corruption bounds are read as integers, one lower bound and one
                        // upper bound, each set independently.
                        if (DynamicMap.ContainsKey(properties, "corruption_ge"))
                        {
                            mapLayer.CorruptionGreaterEquals = (int)properties.corruption_ge;
                        }
                        if (DynamicMap.ContainsKey(properties, "corruption_le"))
                        {
                            mapLayer.CorruptionLessEquals = (int)properties.corruption_le;
                        }
                    }
                    // Layers are appended in the order they appear in the file.
                    map.Layers.Add(mapLayer);
                }
                else if (layer.type == "objectgroup")
                {
                    for (int i = 0; i < layer.objects.length; i++)
                    {
                        dynamic obj = layer.objects[i];

                        string name = null;
                        // The name is optional: it is null when absent or null, and trimmed
                        // otherwise.
                        if (DynamicMap.ContainsKey(obj, "name") && obj.name != null)
                        {
                            name = ((object)obj.name).ToStringInvariant().Trim();
                        }
                        dynamic type;
                        // Type is required; a missing or null type throws and aborts the whole
                        // load, reporting the object's name.
                        if (!DynamicMap.TryGetValue(obj, "type", out type) || type == null)
                        {
                            throw new EntityLoadException("Missing type attribute in entity.", name);
                        }
                        // Type matching is case-insensitive and ignores surrounding whitespace, so
                        // " Door" selects the door case.
                        string stype = ((object)type).ToStringInvariant().Trim().ToLowerInvariant();
                        // The area is computed once and is shared by the constructors and the
                        // assignments after the switch.
                        Rectangle area = ObjectMapToArea(obj);
                        Entity entity = null;
                        dynamic entityData;
                        switch (stype)
                        {
                            case "door":
                                // properties.data is passed only when HasData reports it;
                                // otherwise the constructor receives null.
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Door(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "cultist":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Cultist(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "beholder":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Beholder(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "tplocation":
                                // No entity is created here. The point uses the rounded left edge
                                // and one less than the rounded bottom; Left 4 and Bottom 10 give
                                // (4, 9).
                                map.TeleportLocations.Add(new Brivizo.Point(Calc.Round(area.Left), Calc.Round(area.Bottom) - 1));
                                break;
                            case "eyes":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Eyes(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "bullets":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Bullets(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "pistol":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Pistol(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "elixir":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Elixir(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "flesh":
                                // One FleshBlock is made for each point enumerated from the area,
                                // placed at that point.
                                foreach (Brivizo.Point pos in area)
                                {
                                    entityData = HasData(obj) ? obj.properties.data : null;
                                    entity = new FleshBlock(new Vector2(pos.X, pos.Y));
                                    map.Entities.Add(entity);
                                }
                                break;
                            case "liquid":
                                foreach (Brivizo.Point pos in area)
                                {
                                    entityData = HasData(obj) ? obj.properties.data : null;
                                    // The flag is true only for points on the area's top row. With
                                    // Top 5, only points whose Y is 5 get true.
                                    entity = new Liquid(new Vector2(pos.X, pos.Y), pos.Y == area.Top);
                                    map.Entities.Add(entity);
                                }
                                break;
                            case "orb":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Orb(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            case "lore":
                                entityData = HasData(obj) ? obj.properties.data : null;
                                entity = new Lore(name, entityData, area);
                                map.Entities.Add(entity);
                                break;
                            // An unrecognised type throws and stops loading the rest of the map.
                            default:
                                throw new EntityLoadException("Unknown map entity of type '" + stype + "' in map", name);
                        }
                        // entity holds the last one created by the switch. For flesh and liquid
                        // that is only the final block, and for tplocation it stays null, so those
                        // objects skip this step.
                        if (entity != null)
                        {
                            // Entities that do not persist have their Json, Name and Area set
                            // again from this object after construction; persisting ones keep
                            // whatever their constructors assigned.
                            if (!entity.Persists)
                            {
                                entity.Json = HasData(obj) ? obj.properties.data : null;
                                entity.Name = name;
                                entity.Area = area;
                            }
                        }
                    }
                }
            }
            // Runs only after every layer has been read, so it sees the complete entity list.
            // Loaded is set only after that call returns.
            map.PersistEntities();
            map.Loaded = true;
        }
    }
}
