using System;

namespace Brivizo.Audio
{
	/// <summary>
	/// A sound decoded whole into memory. Each Play starts a new instance, so plays may overlap;
	/// a manager must be attached first.
	/// </summary>
	public interface IBufferedSound : IDisposable
	{
		ISoundInstance Play(double volume, double pitch = 1, double pan = 0, bool loop = false);
		void AttachToManager(IAudioManager manager);
		TimeSpan Duration { get; }
		IAudioManager Manager { get; }
	}
}
