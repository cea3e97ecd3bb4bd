using System;
using Brivizo.Audio;

namespace Brivizo.FNAEXT
{
	/// <summary>
	/// Stands in for a BufferedSound when there is no audio hardware: it keeps only the length of
	/// the sound, and its instances time it.
	/// </summary>
	internal class DummySound : IBufferedSound
	{
		IAudioManager manager;

		public DummySound(TimeSpan duration)
		{
			Duration = duration;
		}

		public ISoundInstance Play(double volume, double pitch = 1, double pan = 0, bool loop = false)
		{
			var instance = new DummySoundInstance(this, volume, pitch, pan, loop);
			instance.Play();
			return instance;
		}

		public void AttachToManager(IAudioManager manager)
		{
			this.manager = manager;
		}

		public TimeSpan Duration { get; private set; }

		public IAudioManager Manager { get { return manager; } }

		public void Dispose()
		{
		}
	}
}
