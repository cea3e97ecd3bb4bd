/*
 * Holds shared audio state: one context plus separate music and effects managers. Init must run
 * first; it sets the master volume and both manager volumes to 0.5, and MasterVolume reads and
 * writes straight through to Context.
 */
using Brivizo.Audio;

namespace LoreFinder
{
	public static class Audio
	{
		public static IAudioContext Context { get; set; }
		public static AudioManager Music { get; set; }
		public static AudioManager Effects { get; set; }

		public static void Init(IAudioContext audioContext)
		{
			Context = audioContext;
			Music = new AudioManager(audioContext, 32);
			Effects = new AudioManager(audioContext, 32);
			MasterVolume = Music.Volume = Effects.Volume = 0.5;
		}

		public static double MasterVolume
		{
			get
			{
				return Context.MasterVolume;
			}
			set
			{
				Context.MasterVolume = value;
			}
		}
	}
}
