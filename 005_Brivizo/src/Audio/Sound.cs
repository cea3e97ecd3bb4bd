namespace Brivizo.Audio
{
	/// <summary>
	/// A sound effect held in memory; every Play starts an instance of its own. File.Load gives one
	/// from a sound file named without its audio extension, and a ContentManager loads one as an
	/// asset (LoadSound).
	/// </summary>
	[LoadableFrom(FileType.Sound)]
	public class Sound : IFileResult, IAsset
	{
		IBufferedSound sound;

		public Sound(IBufferedSound sound)
		{
			this.sound = sound;
		}

		/// <summary>
		/// Shares the decoded sound of another.
		/// </summary>
		public Sound(Sound sound)
			: this(sound.sound)
		{
		}

		/// <summary>
		/// A sound that a ContentManager loads.
		/// </summary>
		internal Sound()
		{
		}

		/// <summary>
		/// Pitch is a rate: 2 plays an octave higher. Pan goes from -1 (left) to 1 (right).
		/// </summary>
		public ISoundInstance Play(double volume, double pitch = 1, double pan = 0, bool loop = false)
		{
			return sound.Play(volume, pitch, pan, loop);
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
		/// Decodes the file on a loading thread; args may hold the AudioManager the sound is attached
		/// to once loaded.
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			var manager = args.Length > 0 ? (AudioManager)args[0] : null;
			File.Load<Sound>(file, result =>
			{
				sound = ((FileResult<Sound>)result).Value.sound;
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
