namespace Brivizo.Audio
{
	/// <summary>
	/// A track streamed while it plays; playing it again restarts it.
	/// </summary>
	public class Music
	{
		readonly IStreamedSound sound;

		public Music(IStreamedSound sound)
		{
			this.sound = sound;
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
	}
}
