/*
 * Bundles a Level with its MapJson, an unlock flag and optional Stage text, plus an Offset that
 * neither constructor sets.
 */
using Brivizo;
using LD32.Json;

namespace LD32
{
    public class MapSelectLevel
    {
        public Level Level { get; set; }
        public bool Unlocked { get; set; }
        public string Stage { get; set; }
        public Vector2 Offset { get; set; }
        public MapJson Json { get; set; }

        public MapSelectLevel(MapJson json, Level level, bool unlocked, string stage = null)
        {
            Level = level;
            Unlocked = unlocked;
            Stage = stage;
            Json = json;
        }

        /// <summary>
        /// This constructor always marks the level unlocked and leaves Stage null.
        /// </summary>
        public MapSelectLevel(MapJson json, Level level)
        {
            Json = json;
            Level = level;
            Unlocked = true;
        }
    }
}
