namespace Brivizo.Audio
{
	/// <summary>
	/// Holds the instances that play or are paused; they add themselves when they start and
	/// remove themselves when they stop.
	/// </summary>
	public interface IAudioManager
	{
		void AddInstance(ISoundInstance instance);
		void RemoveInstance(ISoundInstance instance);
		double Volume { get; }
		IAudioContext Context { get; }
	}
}
