namespace Brivizo.Audio
{
	/// <summary>
	/// A sound effect held in memory; every Play starts an instance of its own.
	/// </summary>
	public class Sound
	{
		readonly IBufferedSound sound;

		public Sound(IBufferedSound sound)
		{
			this.sound = sound;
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
	}
}
