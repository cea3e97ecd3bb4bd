/*
 * Gives a path-scoped view of LocalStorage. Each instance holds a root folder, optionally nested
 * under a parent instance. Every member prefixes the full root to the normalized path and forwards
 * to the matching LocalStorage call. Nested instances therefore share one underlying store, and
 * roots only separate ranges of keys within it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.IO
{
	public class Storage
	{
        private Storage parent;
        private readonly string root;

        public Storage(Storage parent, string root)
            : this(root)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The root loses one leading separator and gains a trailing one. For example, "/save"
        /// becomes "save/", "a/b/" stays as is, and "/" becomes "" and then "/". A root for which
        /// IsNullOrEmpty holds throws ArgumentException.
        /// </summary>
        public Storage(string root)
        {
            if(root.IsNullOrEmpty())
            {
                throw new ArgumentException("LocalStorage instance root cannot be empty");
            }
            if(root.StartsWith(LocalStorage.PathSeparator))
            {
                root = root.Substring(LocalStorage.PathSeparator.Length);
            }
            if(!root.EndsWith(LocalStorage.PathSeparator))
            {
                root += LocalStorage.PathSeparator;
            }
            this.root = root;
        }

        /// <summary>
        /// Recomputed on every access by walking up the parents. A parent root of "game/" and an
        /// own root of "slot1/" give "game/slot1/".
        /// </summary>
        public string Root
        {
            get
            {
                if(parent != null)
                {
                    return parent.Root + root;
                }
                else
                {
                    return root;
                }
            }
        }

        /// <summary>
        /// Lists only the keys that LocalStorage.GetPaths returns for Root.
        /// </summary>
        public IEnumerable<string> Paths { get { return LocalStorage.GetPaths(Root); } }
        public string Inspect() { return Inspect(""); }
        public string Inspect(string searchPath)
        {
            return LocalStorage.Inspect(Root + LocalStorage.GetAbsolutePath(searchPath)); 
        }
        /// <summary>
        /// Removes each key listed by Paths one at a time, rather than clearing the whole shared
        /// store.
        /// </summary>
        public void Clear()
        {
            foreach(string path in Paths.SafeEnumerate())
            {
                LocalStorage.Remove(path);
            }
        }
        public bool Remove(string path)
        {
            return LocalStorage.Remove(Root + LocalStorage.GetAbsolutePath(path));
        }
        public bool Contains(string path)
        {
            return LocalStorage.Contains(Root + LocalStorage.GetAbsolutePath(path));
        }
        /// <summary>
        /// Raw values still get the root prefix and path normalization here, unlike a direct call
        /// to LocalStorage.WriteRaw.
        /// </summary>
        public void WriteRaw(string path, string value) { LocalStorage.WriteRaw(Root + LocalStorage.GetAbsolutePath(path), value); }
        public void Write(string path, string value) { Write(path, value, StorageEncoding.None); }
        public void Write(string path, string value, StorageEncoding encoding) { LocalStorage.Write(Root + LocalStorage.GetAbsolutePath(path), value, encoding); }
        public void Write(string path, BinaryData data) { LocalStorage.Write(Root + LocalStorage.GetAbsolutePath(path), data); }
        public void WriteObject<T>(string path, T obj) where T : IMappable, IMappable<T> { LocalStorage.WriteObject(Root + LocalStorage.GetAbsolutePath(path), obj); }

        public string ReadRaw(string path) { return LocalStorage.ReadRaw(Root + LocalStorage.GetAbsolutePath(path)); }
        public string ReadText(string path) { return LocalStorage.ReadText(Root + LocalStorage.GetAbsolutePath(path)); }
        public BinaryData ReadBinary(string path) { return LocalStorage.ReadBinary(Root + LocalStorage.GetAbsolutePath(path)); }
        public void ReadObject<T>(string path, ref T dest) where T : IMappable, IMappable<T>, new() { LocalStorage.ReadObject(Root + LocalStorage.GetAbsolutePath(path), ref dest); }
        public void ReadObjectProp<T>(string path, Func<T> propertyGet, Action<T> propertySet) where T : IMappable, IMappable<T>, new() { LocalStorage.ReadObjectProp(Root + LocalStorage.GetAbsolutePath(path), propertyGet, propertySet); }
        public T ReadObject<T>(string path) where T : IMappable, IMappable<T>, new() { return LocalStorage.ReadObject<T>(Root + LocalStorage.GetAbsolutePath(path)); }
    }
}
