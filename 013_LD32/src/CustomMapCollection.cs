/*
 * Holds a list of custom maps, each paired with a string key, along with optional tile definitions
 * and the path of a zip archive. For archived collections it lazily opens the archive once and
 * returns a zip-backed content manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using Brivizo;

namespace LD32
{
	public class CustomMapCollection
	{
		/// <summary>
		/// Created on the first GetContentManager call and reused on later calls.
		/// </summary>
		ZipContentManager content;

		public List<KeyValuePair<String, Json.MapJson>> Maps { get; protected set; }
		public Boolean IsArchive { get; protected set; }
		public String ArchivePath { get; protected set; }
		public TileDefs TileDefs { get; protected set; }

		public CustomMapCollection(IEnumerable<KeyValuePair<String, Json.MapJson>> maps, Boolean isArchive, String path = null, TileDefs tiledefs = null)
		{
			this.Maps = maps.ToList();
			this.IsArchive = isArchive;
			this.ArchivePath = path;
			this.TileDefs = tiledefs;
		}

		public ZipContentManager GetContentManager(ContentManager source, Brivizo.Audio.AudioManager sfx, Brivizo.Audio.AudioManager music)
		{
			// Only archived collections can supply a content manager.
			if (!this.IsArchive)
				throw new NotImplementedException();

			if (this.content != null)
				return this.content;

			this.content = new ZipContentManager(source, sfx, music, ZipFile.OpenRead(this.ArchivePath), source.GraphicsDevice, source.ContentRoot);
			return this.content;
		}
	}
}
