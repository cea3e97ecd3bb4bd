/*
 * Static helpers for game audio. Init must run first: it stores the audio context and creates
 * separate 32-slot managers for music and effects. The master, effects and music volume properties
 * read and write that context and those managers. PlayMusic and PlaySound do nothing when the
 * asset lookup throws or returns null.
 */
using Brivizo;
using Brivizo.Audio;

namespace SuperBernieWorld {
	public static class Audio {

		public static AssetType LastMusic;

		public static void PlayMusic(AssetType type, bool loop) {
			Music m;
			try {
				m = Assets.Get<Music>(type);
			} catch {
				m = null;
			}
			if (m != null) {
				// Set only after a successful lookup, so a missing track leaves the previous value
				// in place.
				LastMusic = type;
				m.Play(1f, loop);
			}
		}

		public static ISoundInstance PlaySound(AssetType type, double volume = 1, double pitch = 1) {
			Sound s;
			try {
				s = Assets.Get<Sound>(type);
			} catch {
				s = null;
			}
			if (s != null) {
				return s.Play(volume, pitch, 0, false);
			}
			// A missing sound yields null rather than an instance, so callers need a null check.
			return null;
		}

		public static IAudioContext Context { get; set; }
		public static AudioManager Music { get; set; }
		public static AudioManager Effects { get; set; }

		public static void Init(IAudioContext audioContext) {
			Context = audioContext;
			Music = new AudioManager(audioContext, 32);
			Effects = new AudioManager(audioContext, 32);
		}

		public static double MasterVolume {
			get {
				return Context.MasterVolume;
			}
			set {
				Context.MasterVolume = value;
			}
		}

		public static double SfxVolume {
			get {
				return Effects.Volume;
			}
			set {
				Effects.Volume = value;
			}
		}

		public static double MusicVolume {
			get {
				return Music.Volume;
			}
			set {
				Music.Volume = value;
			}
		}

	}
}
