// Stand-in for FNA's Microsoft.Xna.Framework.Audio, written for this project from its callers in 005_Brivizo
// (Audio/FNAAudio.cs, FNAEXT/BufferedSound.cs, FNAEXT/BufferedSoundInstance.cs, and the streamed sound). Sound output
// is a device, so nothing is heard: the classes keep the state a player would have (playing, paused or stopped,
// volume, pitch, pan, a position that moves on with the clock, the length of the PCM data) and output nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
	public enum SoundState
	{
		Playing,
		Paused,
		Stopped
	}

	public enum AudioChannels
	{
		Mono = 1,
		Stereo = 2
	}

	/// <summary>
	/// A sound held as 16-bit signed PCM, interleaved by channel.
	/// </summary>
	public sealed class SoundEffect : IDisposable
	{
		public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
		{
			Duration = PcmDuration(buffer.Length, sampleRate, channels);
		}

		/// <summary>
		/// Two bytes per sample and channel: 88200 bytes of stereo at 22050 Hz last one second.
		/// </summary>
		internal static TimeSpan PcmDuration(int byteCount, int sampleRate, AudioChannels channels)
		{
			return TimeSpan.FromTicks((long)(byteCount * (double)TimeSpan.TicksPerSecond / (2.0 * (int)channels * sampleRate)));
		}

		public TimeSpan Duration { get; private set; }

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// A new, stopped playback of this sound.
		/// </summary>
		public SoundEffectInstance CreateInstance()
		{
			if (IsDisposed)
				throw new ObjectDisposedException("SoundEffect");
			return new SoundEffectInstance(Duration);
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}

	/// <summary>
	/// One playback of a sound. The position moves on with the clock while playing, 2^Pitch
	/// seconds per second; a playback that is not looped stops at the end of the sound.
	/// </summary>
	public class SoundEffectInstance : IDisposable
	{
		readonly TimeSpan duration;
		double position;
		long lastTimestamp;
		internal SoundState state = SoundState.Stopped;

		internal SoundEffectInstance(TimeSpan duration)
		{
			this.duration = duration;
			Volume = 1;
		}

		/// <summary>
		/// 0 silent to 1 full.
		/// </summary>
		public float Volume { get; set; }

		/// <summary>
		/// In octaves: -1 plays at half speed, 0 normal, 1 double.
		/// </summary>
		public float Pitch { get; set; }

		/// <summary>
		/// -1 left to 1 right.
		/// </summary>
		public float Pan { get; set; }

		public bool IsLooped { get; set; }

		public bool IsDisposed { get; private set; }

		public SoundState State
		{
			get
			{
				Advance();
				return state;
			}
		}

		/// <summary>
		/// From stopped it starts at the beginning, from paused it goes on.
		/// </summary>
		public virtual void Play()
		{
			Advance();
			if (state == SoundState.Playing)
				return;
			if (state == SoundState.Stopped)
				position = 0;
			state = SoundState.Playing;
			lastTimestamp = Stopwatch.GetTimestamp();
		}

		public void Pause()
		{
			Advance();
			if (state == SoundState.Playing)
				state = SoundState.Paused;
		}

		public void Resume()
		{
			Advance();
			if (state != SoundState.Paused)
				return;
			state = SoundState.Playing;
			lastTimestamp = Stopwatch.GetTimestamp();
		}

		public virtual void Stop()
		{
			state = SoundState.Stopped;
			position = 0;
		}

		public void Stop(bool immediate)
		{
			Stop();
		}

		public void Dispose()
		{
			Stop();
			IsDisposed = true;
		}

		/// <summary>
		/// Moves the position on by the time played since the last call.
		/// </summary>
		internal void Advance()
		{
			if (state != SoundState.Playing)
				return;
			long now = Stopwatch.GetTimestamp();
			double seconds = (now - lastTimestamp) / (double)Stopwatch.Frequency * Math.Pow(2, Pitch);
			lastTimestamp = now;
			Played(seconds);
		}

		protected virtual void Played(double seconds)
		{
			position += seconds;
			double length = duration.TotalSeconds;
			if (position < length)
				return;
			if (IsLooped && length > 0)
				position %= length;
			else
				Stop();
		}
	}

	/// <summary>
	/// A playback fed with PCM buffers while it plays (16-bit signed, interleaved). Buffers are
	/// used up as the clock moves on; FrameworkDispatcher.Update raises BufferNeeded while fewer
	/// than three wait. With no buffer left it keeps playing silence.
	/// </summary>
	public sealed class DynamicSoundEffectInstance : SoundEffectInstance
	{
		const int targetPendingBuffers = 3;

		readonly int sampleRate;
		readonly AudioChannels channels;
		readonly Queue<double> buffers = new Queue<double>();
		double headPlayed;

		public DynamicSoundEffectInstance(int sampleRate, AudioChannels channels) : base(TimeSpan.Zero)
		{
			this.sampleRate = sampleRate;
			this.channels = channels;
		}

		public event EventHandler<EventArgs> BufferNeeded;

		public int PendingBufferCount
		{
			get
			{
				Advance();
				return buffers.Count;
			}
		}

		public TimeSpan GetSampleDuration(int sizeInBytes)
		{
			return SoundEffect.PcmDuration(sizeInBytes, sampleRate, channels);
		}

		public void SubmitBuffer(byte[] buffer)
		{
			SubmitBuffer(buffer, 0, buffer.Length);
		}

		public void SubmitBuffer(byte[] buffer, int offset, int count)
		{
			buffers.Enqueue(GetSampleDuration(count).TotalSeconds);
		}

		public override void Play()
		{
			base.Play();
			FrameworkDispatcher.Add(this);
		}

		/// <summary>
		/// Drops the buffers still waiting.
		/// </summary>
		public override void Stop()
		{
			base.Stop();
			FrameworkDispatcher.Remove(this);
			buffers.Clear();
			headPlayed = 0;
		}

		internal void Update()
		{
			Advance();
			if (state == SoundState.Playing && buffers.Count < targetPendingBuffers && BufferNeeded != null)
				BufferNeeded(this, EventArgs.Empty);
		}

		protected override void Played(double seconds)
		{
			headPlayed += seconds;
			while (buffers.Count > 0 && headPlayed >= buffers.Peek())
				headPlayed -= buffers.Dequeue();
			if (buffers.Count == 0)
				headPlayed = 0;
		}
	}
}
