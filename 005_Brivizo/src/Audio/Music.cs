namespace Brivizo.Audio
{
	/// <summary>
	/// A track streamed while it plays; playing it again restarts it. File.Load gives one from a
	/// music file named without its audio extension, and a ContentManager loads one as an asset
	/// (LoadMusic).
	/// </summary>
	[LoadableFrom(FileType.Music)]
	public class Music : IFileResult, IAsset
	{
		IStreamedSound sound;

		public Music(IStreamedSound sound)
		{
			this.sound = sound;
		}

		/// <summary>
		/// Shares the stream of another.
		/// </summary>
		public Music(Music music)
			: this(music.sound)
		{
		}

		/// <summary>
		/// Music that a ContentManager loads.
		/// </summary>
		internal Music()
		{
		}

		public void Play(double volume, bool loop = false)
		{
			sound.Play(volume, loop);
		}

		public void Stop()
		{
			sound.Stop();
		}

		public void AttachToManager(AudioManager manager)
		{
			sound.AttachToManager(manager);
		}

		#region IAsset

		public event AssetLoadedHandler OnLoad;

		public string Name { get; private set; }

		public bool Loaded { get; private set; }

		public bool Ready
		{
			get { return Loaded; }
		}

		/// <summary>
		/// Opens the file on a loading thread; args may hold the AudioManager the music is attached
		/// to once loaded.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			var manager = args.Length > 0 ? (AudioManager)args[0] : null;
			File.Load<Music>(file, result =>
			{
				sound = ((FileResult<Music>)result).Value.sound;
				if (manager != null)
					AttachToManager(manager);
				Loaded = true;
				if (OnLoad != null)
					OnLoad(this);
			});
		}

		public void FinalizeContent()
		{
		}

		#endregion
	}
}
