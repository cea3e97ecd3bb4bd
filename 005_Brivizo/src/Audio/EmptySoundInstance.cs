/*
 * A sound instance that does nothing: controls are no-ops, volume reads zero and state always
 * reports Stopped.
 */
namespace Brivizo.Audio
{
	public class EmptySoundInstance : Brivizo.Audio.ISoundInstance
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public double Volume
		{
			get
			{
				return 0.0;
			}

			set
			{
			}
		}

		public Brivizo.Audio.AudioState State => Brivizo.Audio.AudioState.Stopped;
	}
}
