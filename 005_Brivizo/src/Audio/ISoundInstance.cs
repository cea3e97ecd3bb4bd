namespace Brivizo.Audio
{
	/// <summary>
	/// One playback of a sound. Volume is the instance's own; the manager and master volumes are
	/// mixed in on top of it.
	/// </summary>
	public interface ISoundInstance
	{
		void Play();
		void Stop();
		void Pause();
		void Resume();
		double Volume { get; set; }
		AudioState State { get; }
	}
}
