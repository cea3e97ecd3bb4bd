/*
 * Content manager that first looks for assets by file name inside a zip archive and falls back to
 * another ContentManager. Load decodes textures, sounds and music from matching entries and caches
 * them by asset name. Other types, and any decode failure, go to the fallback. Unload and
 * UnloadAll dispose cached zip assets and pass other names to the base. Dispose closes the
 * archive.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using Brivizo;
using Brivizo.Audio;
using System.Linq;
using File = Brivizo.File;

namespace LD32
{
	public class ZipContentManager: ContentManager
	{
		ZipArchive archive;
		Dictionary<string, IAsset> assets;
		ContentManager src;
		AudioManager sfxManager;
		AudioManager musicManager;

		public ZipContentManager(ContentManager src, AudioManager sfx, AudioManager music, ZipArchive archive, GraphicsDevice graphicsDevice, string contentRoot) : base(graphicsDevice, contentRoot)
		{
			this.src = src;
			this.archive = archive;
			this.sfxManager = sfx;
			this.musicManager = music;
			assets = new Dictionary<string, IAsset>();
		}

		protected override string GetAssetName(string assetPath)
		{
			// Paths under the content root are reduced by the base; any other path is used as
			// given.
			if(assetPath.StartsWith(ContentRoot + Platform.PathSeparator))
			{
				return base.GetAssetName(assetPath);
			}

			return assetPath;
		}

		public override T Load<T>(string filename, params object[] args)
		{
			var assetName = GetAssetName(filename);
			var name = assetName;

			// Audio entries are looked up with AudioContext.AudioExtension appended, but cached
			// under the name without it. For example, "intro" is searched as "intro" plus that
			// extension.
			if(typeof(T) == typeof(Music) || typeof(T) == typeof(Sound))
			{
				name = name + AudioContext.AudioExtension;
			}

			// A cached asset is returned before any archive lookup.
			if(assets.ContainsKey(assetName))
			{
				return (T)assets[assetName];
			}

			var entry = GetEntry(name);

			if(entry != null)
			{
				if(typeof(T) == typeof(Texture))
				{
					try
					{
						using(var reader = new BinaryReader(entry.Open()))
						{
							// Reads the whole entry into memory, with its length cast to int.
							var data = reader.ReadBytes((int)entry.Length);
							var bin = new BinaryData(data);

							// The MIME type is derived from the entry's name.
							var canvas = Canvas.FromBinary(bin, File.MimeTypeFromFile(entry.Name));
							var tex = new Texture(canvas, true, false, true);

							assets[assetName] = tex;
							return (T)assets[assetName];
						}
					}
					catch
					{
					}
				}
				if(typeof(T) == typeof(Sound))
				{
					try
					{
						using(var reader = new BinaryReader(entry.Open()))
						{
							var data = reader.ReadBytes((int)entry.Length);
							var bin = new BinaryData(data);

							var sound = AudioContext.LoadSound(sfxManager, bin, File.MimeTypeFromFile(entry.Name));
							
							assets[assetName] = (IAsset)sound;
							return (T)assets[assetName];
						}
					}
					catch
					{
					}
				}
				if(typeof(T) == typeof(Music))
				{
					try
					{
						using(var reader = new BinaryReader(entry.Open()))
						{
							var data = reader.ReadBytes((int)entry.Length);
							var bin = new BinaryData(data);

							var music = AudioContext.LoadMusic(musicManager, bin, File.MimeTypeFromFile(entry.Name));
							
							assets[assetName] = (IAsset)music;
							return (T)assets[assetName];
						}
					}
					catch
					{
					}
				}
				
			}

			// Reached when no entry matches, when T is some other type, or when decoding threw.
			// Results from the fallback are not cached here.
			return src.Load<T>(filename, args);
		}

		/// <summary>
		/// Matches on ZipArchiveEntry.Name, the file-name part only, so folders inside the archive
		/// are ignored and the first match wins.
		/// </summary>
		protected virtual ZipArchiveEntry GetEntry(string assetName)
		{
			return archive.Entries.Where(e => e.Name == assetName).FirstOrDefault();
		}

		#region ContentManager overrides

		public override void Unload(string assetName, bool unloadShaderPrograms = false)
		{
			// Names not cached here, which for audio are keys without the extension, go to the
			// base.
			if(!assets.ContainsKey(assetName))
			{
				base.Unload(assetName, unloadShaderPrograms);
				return;
			}

			var asset = assets[assetName];
			assets.Remove(assetName);
	
			if(asset is IDisposable)
			{
				((IDisposable)asset).Dispose();
			}
		}

		public override void UnloadAll(bool unloadShaderPrograms = false)
		{
			// Keys are copied first because Unload removes entries, and changing a dictionary
			// while enumerating it throws.
			var list = assets.Keys.ToList();

			foreach(var key in list)
			{
				Unload(key, unloadShaderPrograms);
			}

			base.UnloadAll(unloadShaderPrograms);
		}

		bool disposed;

		protected override void Dispose(bool disposing)
		{
			// Repeated calls return early. The archive and base are disposed only when disposing
			// is true, but the flag is set either way.
			if(disposed)
			{
				return;
			}

			if(disposing)
			{
				archive.Dispose();

				base.Dispose(disposing);
			}

			disposed = true;
		}
		#endregion

}
}
