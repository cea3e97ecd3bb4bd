using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.Audio;

namespace Brivizo
{
	/// <summary>
	/// Loads the assets of a game from its content folder and keeps them by name. Every load goes
	/// through Load: the first call for a name makes the asset and starts it, later calls give the
	/// same one. Assets load asynchronously; the game calls FinalizeContent every frame, and
	/// LoadingContent is true until every asset asked for has loaded.
	/// </summary>
	public partial class ContentManager : IDisposable
	{
		readonly Dictionary<string, IAsset> assets = new Dictionary<string, IAsset>();
		readonly List<IAsset> loading = new List<IAsset>();

		/// <summary>
		/// contentRoot is the content folder, relative to the application's folder or rooted.
		/// </summary>
		public ContentManager(GraphicsDevice graphicsDevice, string contentRoot)
		{
			GraphicsDevice = graphicsDevice;
			ContentRoot = contentRoot;
		}

		public GraphicsDevice GraphicsDevice { get; private set; }

		public string ContentRoot { get; private set; }

		public bool LoadingContent
		{
			get { return loading.Any(asset => !asset.Loaded); }
		}

		public bool IsContentReady
		{
			get { return !LoadingContent; }
		}

		/// <summary>
		/// The name of the asset at a path that starts with ContentRoot and a separator: the rest of
		/// the path.
		/// </summary>
		protected virtual string GetAssetName(string assetPath)
		{
			return assetPath.Substring(ContentRoot.Length + Platform.PathSeparator.Length);
		}

		/// <summary>
		/// The asset of that name (a path under ContentRoot). The first call makes it with its
		/// parameterless constructor and calls its Load with the file ContentRoot + separator + name
		/// and args; if Load throws, nothing is kept. A name asked for again as another type fails
		/// on the cast.
		/// </summary>
		public virtual T Load<T>(string name, params object[] args) where T : IAsset
		{
			var file = ContentRoot + Platform.PathSeparator + name;
			var assetName = GetAssetName(file);
			IAsset cached;
			if (assets.TryGetValue(assetName, out cached))
				return (T)cached;

			var asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.Load(this, file, assetName, args);
			assets[assetName] = asset;
			loading.Add(asset);
			return asset;
		}

		/// <summary>
		/// wrap tells that the texture is drawn repeating; desktop GL repeats textures of any size,
		/// so it asks for nothing more.
		/// </summary>
		public Texture LoadTexture(string file, bool premultiplyAlpha = true, bool mipmapped = false, bool disposeCanvas = true, bool wrap = false)
		{
			return Load<Texture>(file, premultiplyAlpha, mipmapped, disposeCanvas);
		}

		/// <summary>
		/// A sound by its name without the audio extension, attached to manager once loaded.
		/// </summary>
		public Sound LoadSound(string name, AudioManager manager)
		{
			return Load<Sound>(name, manager);
		}

		/// <summary>
		/// Music by its name without the audio extension, attached to manager once loaded.
		/// </summary>
		public Music LoadMusic(string name, AudioManager manager)
		{
			return Load<Music>(name, manager);
		}

		/// <summary>
		/// The texts of a language from its CSV file (see GameLanguage).
		/// </summary>
		public Localization.GameLanguage LoadLanguage(string file)
		{
			return Load<Localization.GameLanguage>(file);
		}

		/// <summary>
		/// Called by the GameContainer every frame: each asset still loading gets FinalizeContent
		/// until it is Loaded, and no call after that.
		/// </summary>
		public void FinalizeContent()
		{
			foreach (var asset in loading.ToArray())
			{
				if (!asset.Loaded)
					asset.FinalizeContent();
				if (asset.Loaded)
					loading.Remove(asset);
			}
		}

		/// <summary>
		/// Forgets the asset of that name and disposes it when it is disposable. unloadShaderPrograms
		/// is for effect assets, whose programs stay compiled.
		/// </summary>
		public virtual void Unload(string assetName, bool unloadShaderPrograms = false)
		{
			IAsset asset;
			if (!assets.TryGetValue(assetName, out asset))
				return;
			assets.Remove(assetName);
			loading.Remove(asset);
			var disposable = asset as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		public virtual void UnloadAll(bool unloadShaderPrograms = false)
		{
			foreach (var name in assets.Keys.ToList())
				Unload(name, unloadShaderPrograms);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				UnloadAll();
		}
	}
}
