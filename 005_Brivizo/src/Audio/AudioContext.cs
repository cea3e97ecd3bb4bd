using System.Collections;
using System.Collections.Generic;

namespace Brivizo.Audio
{
	/// <summary>
	/// The audio of a game: its managers, the master volume, and the platform back end that
	/// loads and plays sounds.
	/// </summary>
	public class AudioContext : IAudioContext, IEnumerable<AudioManager>
	{
		/// <summary>
		/// The back end, set by Initialize.
		/// </summary>
		public static IAudioProvider PlatformAudio { get; internal set; }

		/// <summary>
		/// The extension, with its dot, that sound and music names get before they are loaded.
		/// </summary>
		public static string AudioExtension { get; internal set; }

		/// <summary>
		/// Sets up the platform back end; the host calls it once, before any AudioContext.
		/// </summary>
		internal static void Initialize()
		{
			PlatformAudio = new FNAAudio();
			AudioExtension = PlatformAudio.SetAudioExtension(PlatformAudio.DefaultAvailableAudioFormats);
			PlatformAudio.CreateContext();
		}

		/// <summary>
		/// Decodes a sound held in memory and attaches it to manager (when not null).
		/// </summary>
		public static Sound LoadSound(AudioManager manager, BinaryData data, string mimeType)
		{
			return PlatformAudio.LoadSound(manager, data, mimeType);
		}

		/// <summary>
		/// Streams music held in memory; attached to manager (when not null).
		/// </summary>
		public static Music LoadMusic(AudioManager manager, BinaryData data, string mimeType)
		{
			return PlatformAudio.LoadMusic(manager, data, mimeType);
		}

		readonly List<AudioManager> managers = new List<AudioManager>();
		double masterVolume = 1;

		/// <summary>
		/// Scales every manager's volume; playing instances take a new value at once.
		/// </summary>
		public double MasterVolume
		{
			get
			{
				return masterVolume;
			}
			set
			{
				masterVolume = value;
				foreach (var manager in this)
					manager.Volume = manager.Volume;
			}
		}

		public void AddManager(AudioManager manager)
		{
			managers.Add(manager);
		}

		public void RemoveManager(AudioManager manager)
		{
			managers.Remove(manager);
		}

		/// <summary>
		/// Called by the host once a frame: keeps streams fed and stops the instances that have
		/// ended.
		/// </summary>
		internal void Update()
		{
			PlatformAudio.Update();
			PlatformAudio.CheckEnded(this);
		}

		public IEnumerator<AudioManager> GetEnumerator()
		{
			return ((IEnumerable<AudioManager>)managers.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
