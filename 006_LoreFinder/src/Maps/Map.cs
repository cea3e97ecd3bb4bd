/*
 * Holds a tile map's size, tilesets, layers, entities and teleport points, and loads itself as an
 * asset from a JSON text file through TiledMapReader. Entity additions and removals are queued by
 * AddEntity and RemoveEntity and applied to Entities only in CleanUp, so changes can be requested
 * while the list is being iterated. PersistEntities records non-persisting entities as templates
 * that Reset later re-creates, filtered by the player's corruption level. TileBlocks and
 * IsPlatform answer collision queries from the layers' tile grids.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using LoreFinder.Entities;

namespace LoreFinder.Maps
{
    public class Map : IAsset
    {
        public int Width, Height;
        public List<TilesetInfo> Tilesets;
        public List<MapLayer> Layers;
        public List<Entity> Entities;

        /// <summary>
        /// Pending changes to Entities, drained only by CleanUp.
        /// </summary>
        private Queue<Entity> entityAddQueue, entityDelQueue;

        /// <summary>
        /// Templates collected by PersistEntities; Reset builds fresh instances from these rather
        /// than reusing the stored objects.
        /// </summary>
        public List<Entity> NonpersistantEntities;

        public List<Point> TeleportLocations;

        public Map()
        {
            Tilesets = new List<TilesetInfo>();
            Layers = new List<MapLayer>();
            Entities = new List<Entity>();
            NonpersistantEntities = new List<Entity>();
            TeleportLocations = new List<Point>();

            entityAddQueue = new Queue<Entity>();
            entityDelQueue = new Queue<Entity>();
        }

        public void PersistEntities()
        {
            foreach(Entity thing in Entities)
            {
                if(!thing.Persists)
                {
                    NonpersistantEntities.Add(thing);
                }
            }
        }

        public void AddEntity(Entity entity)
        {
            entityAddQueue.Enqueue(entity);
        }

        public void RemoveEntity(Entity entity)
        {
            entityDelQueue.Enqueue(entity);
        }

        public void CleanUp()
        {
            // Removals are applied before additions, so an entity both removed and re-added in one
            // round ends up in the list.
            while (entityDelQueue.Count > 0)
            {
                var entity = entityDelQueue.Dequeue();
                Entities.Remove(entity);
            }
            while (entityAddQueue.Count > 0)
            {
                var entity = entityAddQueue.Dequeue();
                // The Contains check keeps an entity queued twice, or already present, from
                // appearing twice.
                if(!Entities.Contains(entity)) Entities.Add(entity);
            }
        }

        /// <summary>
        /// Returns true at the first blocking or platform layer with a tile at (x, y), so platform
        /// tiles count as solid here; Area.Contains is tested first so points outside a layer's
        /// area are never used to index Tiles.
        /// </summary>
        public bool TileBlocks(int x, int y)
        {
            for (int i = 0; i < Layers.Count; i++)
            {
                var layer = Layers[i];
                if((layer.Blocks || layer.Platforms) && layer.Area.Contains(new Point(x, y))
                    && layer.Tiles[x, y] != null)
                {
                    return true;  
                }
            }

            return false;
        }

        /// <summary>
        /// A blocking tile on any layer returns false at once, even after a platform layer was
        /// seen: a platform tile on layer 0 and a blocking tile on layer 1 at the same point give
        /// false.
        /// </summary>
        public bool IsPlatform(int x, int y)
        {
            bool platform = false;
            for (int i = 0; i < Layers.Count; i++)
            {
                var layer = Layers[i];
                if (layer.Area.Contains(new Point(x, y))
                    && layer.Tiles[x, y] != null)
                {
                    if (layer.Blocks)
                        return false;
                    if (layer.Platforms)
                        platform = true;
                }
            }

            return platform;
        }

        /// <summary>
        /// Works in two passes: first non-persisting Temporary entities, then corruption-based
        /// spawns whose CorruptionGreaterEqual exceeds the player's current corruption.
        /// </summary>
        public void RemoveTemporary()
        {
            foreach(var entity in Entities)
            {
                if (!entity.Persists)
                {
                    if (entity.Temporary)
                    {
                        RemoveEntity(entity);
                    }
                }
            }
            // RemoveEntity only queues, since changing a List during foreach makes the enumerator
            // throw; CleanUp applies the first pass before the second scan.
            CleanUp();
            foreach (var entity in Entities)
            {
                var corruption = entity as ICorruptionBasedSpawn;
                if (corruption != null && Core.Player.Game.Corruption < corruption.CorruptionGreaterEqual)
                {
                    RemoveEntity(entity);
                }
            }
            CleanUp();
        }

        /// <summary>
        /// Every non-persisting entity is swapped for a fresh instance built from its template; the
        /// queued removals and additions take effect together in the final CleanUp.
        /// </summary>
        public void Reset()
        {
            // Clear out entities that do not persist.
            foreach (var entity in Entities)
            {
                if(!entity.Persists)
                {
                    RemoveEntity(entity);
                }
            }

            // Add the nonpersistant ones again.
            foreach(var entity in NonpersistantEntities)
            {
                var corruption = entity as ICorruptionBasedSpawn;
                // Threshold 3 with corruption 2 skips the entity; corruption 3 or more re-creates
                // it.
                if(corruption == null || Core.Player.Game.Corruption >= corruption.CorruptionGreaterEqual)
                {
                    // Each entity type needs a public constructor taking name, JSON and area in
                    // that order, or Activator.CreateInstance throws MissingMethodException.
                    var newObj = (Entity) Activator.CreateInstance(entity.GetType(), entity.Name, entity.Json, entity.Area);
                    AddEntity(newObj);
                    var turnable = newObj as ITurnable;
                    if (turnable != null) turnable.Turn(false);
                }
            }

            CleanUp();
        }

        #region Asset Implementation
        private AssetLoadedHandler myOnLoad;
        private dynamic jsonData;
        private bool myLoaded;
        private string myName;
        private string myFilename;

        /// <inheritdoc cref="IAsset.OnLoad"/>
        public event AssetLoadedHandler OnLoad
        {
            add { myOnLoad += value; }
            remove { myOnLoad -= value; }
        }

        /// <inheritdoc cref="IAsset.FinalizeContent()"/>
        public void FinalizeContent()
        {
            // Does nothing until the JSON has been parsed and every tileset reports Loaded, so the
            // map content is read only once its tilesets are ready.
            if (jsonData == null)
            { return; }

            if (Tilesets != null)
            {
                foreach (TilesetInfo ti in Tilesets)
                {
                    if (!ti.Tileset.Loaded)
                    { return; }
                }
            }

            TiledMapReader.LoadFromJson(jsonData, this);

            if (myOnLoad != null)
            {
                myOnLoad(this);
            }

            // Clearing jsonData makes later calls return early, so content is read and OnLoad
            // raised at most once per Load.
            jsonData = null;
        }

        /// <inheritdoc cref="IAsset.Load(ContentManager, string, string, object[])"/>
        public void Load(ContentManager content, string file, string name, params object[] args)
        {
            Name = name;
            Filename = file;

            // Stores Filename relative to the content root: "Content/maps/a.json" with root
            // "Content" becomes "maps/a.json", the +1 dropping the separator.
            if (Filename.StartsWith(content.ContentRoot))
            {
                Filename = Filename.Substring(content.ContentRoot.Length + 1);
            }

            // Parsing, tileset loading and finalization all happen in the callback passed to
            // File.Load.
            File.Load<Brivizo.Text.TextFile>(file, delegate (FileResult f)
            {
                string text = ((FileResult<Brivizo.Text.TextFile>) f).Value.Contents;
                jsonData = Brivizo.Serialization.Json.Parse(text, true);

                // Tilesets are set up before FinalizeContent, which checks that each one is
                // loaded.
                TiledMapReader.LoadTilesets(jsonData, this);
                FinalizeContent();
            }
            );
        }

        /// <inheritdoc cref="IAsset.Loaded"/>
        public bool Loaded
        {
            get { return myLoaded; }
            set { myLoaded = value; }
        }

        /// <inheritdoc cref="IAsset.Name"/>
        public string Name
        {
            get { return myName; }
            set { myName = value; }
        }

        /// <inheritdoc cref="IAsset.Ready"/>
        public bool Ready
        {
            get { return Loaded; }
        }

        /// <inheritdoc cref="IAsset.Filename"/>
        public string Filename
        {
            get { return myFilename; }
            set { myFilename = value; }
        }
        #endregion
    }
}
