/*
 * Describes one map by its path, file, display name, optional creator and level count, and keeps a
 * settable PreviousSelectedIndex.
 */
using System.Runtime.Remoting;
using Brivizo;
using LD32.Json;

namespace LD32
{
    public class MapInfo
    {
        public MapInfo(string path, string file, string name, int levelCount, string creator = null)
        {
            Path = path;
            Name = name;
            Filename = file;
            Creator = creator;
            LevelCount = levelCount;
        }

        public string Name { get; set; }
        public string Creator { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }
        public int LevelCount { get; set; }
        public int PreviousSelectedIndex { get; set; }

        /// <summary>
        /// Name is used before Filename, and when both are set the filename follows in parentheses.
        /// For example, "Caves", "c.json", creator "X" and 3 levels give "Caves (c.json), by X: 3
        /// levels". A count of 0 or 1 reads "level".
        /// </summary>
        public override string ToString()
        {
            return (Name ?? Filename) + (Filename != null && Name != null ? " (" + Filename + ")" : "") + (Creator != null ? ", by " + Creator : "") + ": " + LevelCount + (LevelCount > 1 ? " levels" : " level");
        }
    }
}
