using System;

namespace Brivizo.Audio
{
	/// <summary>
	/// A sound decoded while it plays. It is its own single instance: playing it again restarts
	/// it. A manager must be attached first.
	/// </summary>
	public interface IStreamedSound : ISoundInstance, IDisposable
	{
		void Play(double volume, bool loop = false);
		void AttachToManager(IAudioManager manager);
		TimeSpan Duration { get; }
		IAudioManager Manager { get; }
	}
}
