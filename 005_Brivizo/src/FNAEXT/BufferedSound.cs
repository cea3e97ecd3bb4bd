/*
 * Wraps a loaded FNA SoundEffect as a buffered sound. Each Play call builds a new
 * BufferedSoundInstance over this object and starts it. Disposing the object releases the
 * SoundEffect.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Brivizo.Audio;

namespace Brivizo.FNAEXT
{
	internal class BufferedSound : IBufferedSound
	{
		SoundEffect sound;

		public BufferedSound(SoundEffect sound)
		{
			this.sound = sound;
		}

		#region IBufferedSound

		public ISoundInstance Play(double volume, double pitch = 1, double pan = 0, bool loop = false)
		{
			var instance = new BufferedSoundInstance(this, volume, pitch, pan, loop);
			instance.Play();
			return instance;
		}

		#endregion

		#region IManagedAudio

		IAudioManager manager;
		public void AttachToManager(IAudioManager manager)
		{
			this.manager = manager;
		}

		public TimeSpan Duration
		{
			get
			{
				return sound.Duration;
			}
		}

		public IAudioManager Manager { get { return manager; } }
		#endregion

		/// <summary>
		/// Converts a pitch ratio to its base-2 logarithm, which is octaves: 2 gives 1, 1 gives 0
		/// and 0.5 gives -1. A ratio of zero gives negative infinity.
		/// </summary>
		public static double PitchToFNA(double pitch)
		{
			return Math.Log(pitch, 2);
		}

		#region IDisposable

		bool disposed;
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed path (disposing true) releases the SoundEffect. The finalizer path just
		/// marks the object as disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				if (sound != null)
					if (!sound.IsDisposed)
						sound.Dispose();
			}

			disposed = true;
		}

		~BufferedSound()
		{
			Dispose(false);
		}
		#endregion

		internal SoundEffect Sound
		{
			get
			{
				return this.sound;
			}
		}
	}
}
