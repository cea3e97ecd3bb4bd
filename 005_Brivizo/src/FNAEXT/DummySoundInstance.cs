using System.Diagnostics;
using Brivizo.Audio;

namespace Brivizo.FNAEXT
{
	internal class DummySoundInstance : Brivizo.Audio.ISoundInstance, IFNAInstance
	{
		public DummySoundInstance(DummySound parent, double volume, double pitch, double pan, bool loops)
		{
			this.loops = loops;
			this.volume = volume;
			this.pitch = pitch;
			this.pan = pan;
			this.duration = parent.Duration;
			this.instance = new Instance(duration);
			this.parent = parent;
		}

		public void Play()
		{
			// Replaying while playing is ignored. From paused or stopped, the timer restarts from
			// zero rather than resuming.
			if (state == Brivizo.Audio.AudioState.Playing)
				return;

			instance.Stop();
			instance.Play();
			parent.Manager.AddInstance(this);
			state = Brivizo.Audio.AudioState.Playing;
		}

		public void Stop()
		{
			if (state == Brivizo.Audio.AudioState.Stopped)
				return;

			// Leaves the manager before the timer resets, so CheckEnded no longer sees this
			// instance.
			parent.Manager.RemoveInstance(this);
			state = Brivizo.Audio.AudioState.Stopped;
			if (instance != null)
				instance.Stop();
		}

		public void Pause()
		{
			// Only a playing instance can pause.
			if (state == Brivizo.Audio.AudioState.Stopped ||
				state == Brivizo.Audio.AudioState.Paused)
				return;

			if (instance != null)
			{
				instance.Pause();
				state = Brivizo.Audio.AudioState.Paused;
			}
		}

		public void Resume()
		{
			// Only a paused instance can resume; Play is needed after Stop.
			if (state == Brivizo.Audio.AudioState.Playing ||
				state == Brivizo.Audio.AudioState.Stopped)
				return;

			if (instance != null)
			{
				instance.Resume();
				state = Brivizo.Audio.AudioState.Playing;
			}
		}

		/// <summary>
		/// Polled by FNAAudio.CheckEnded. Once elapsed time reaches the duration, a looping
		/// instance restarts its timer; any other instance stops and is removed from its manager.
		/// </summary>
		public void CheckEnded()
		{
			if (instance != null)
			{
				bool ended = instance.Ended;
				if(state != Brivizo.Audio.AudioState.Stopped && ended)
				{
					if (loops)
					{
						instance.Stop();
						if (state == Brivizo.Audio.AudioState.Playing)
							instance.Play();
					}
					else
						Stop();
				}
			}
			else if(state != Brivizo.Audio.AudioState.Stopped)
				Stop();
		}

		public double Volume
		{
			get
			{
				return volume;
			}
			set
			{
				volume = value;
			}
		}

		public Brivizo.Audio.AudioState State
		{
			get
			{
				return state;
			}
		}

		private class Instance
		{
			private System.TimeSpan duration;
			private Stopwatch time;

			public Instance(System.TimeSpan duration)
			{
				this.duration = duration;
				time = new Stopwatch();
			}

			public void Play()
			{
				time.Start();
			}

			public void Resume()
			{
				time.Start();
			}

			public void Stop()
			{
				time.Reset();
			}

			public void Pause()
			{
				time.Stop();
			}

			/// <summary>
			///     This method is used to query a sound instance
			///     if it is ended, that ist, the internal sound resources
			///     aren't needed anymore. It is not meant to determine
			///     if the sound is playing or paused.
			/// </summary>
			public bool Ended
			{
				get
				{
					// Elapsed time counts only while the stopwatch is running, so paused time is
					// excluded. A 2-second sound paused after 1.5 seconds ends 0.5 seconds after
					// it resumes.
					return time.Elapsed >= duration;
				}
			}
		}

		private System.TimeSpan duration;
		private bool loops;
		private Brivizo.Audio.AudioState state;
		private Instance instance;
		private DummySound parent;
		private double volume, pitch, pan;
	}
}
