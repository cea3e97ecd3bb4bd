using System;
using System.Collections;
using System.Collections.Generic;

namespace Brivizo.Audio
{
	/// <summary>
	/// A group of sounds with one volume, such as music or effects. The sounds attached to it
	/// register their playing instances here; their volume is theirs × this Volume × the
	/// context's MasterVolume.
	/// </summary>
	public class AudioManager : IAudioManager, IEnumerable<ISoundInstance>, IDisposable
	{
		const int defaultChannels = 32;

		readonly List<ISoundInstance> instances = new List<ISoundInstance>();
		readonly int channels;
		double volume = 1;

		/// <summary>
		/// At most channels instances play at once: a new one stops the oldest.
		/// </summary>
		public AudioManager(IAudioContext context, int channels = defaultChannels)
		{
			Context = context;
			this.channels = channels;
			context.AddManager(this);
		}

		public IAudioContext Context { get; private set; }

		/// <summary>
		/// Instances already playing take a new volume at once.
		/// </summary>
		public double Volume
		{
			get
			{
				return volume;
			}
			set
			{
				volume = value;
				foreach (var instance in this)
					instance.Volume = instance.Volume;
			}
		}

		public void AddInstance(ISoundInstance instance)
		{
			if (instances.Count >= channels)
			{
				var oldest = instances[0];
				instances.RemoveAt(0);
				oldest.Stop();
			}
			instances.Add(instance);
		}

		public void RemoveInstance(ISoundInstance instance)
		{
			instances.Remove(instance);
		}

		public void StopAllInstances()
		{
			foreach (var instance in this)
				instance.Stop();
		}

		/// <summary>
		/// Goes over a copy, so instances may stop (and leave) while it runs.
		/// </summary>
		public IEnumerator<ISoundInstance> GetEnumerator()
		{
			return ((IEnumerable<ISoundInstance>)instances.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Stops every instance and leaves the context.
		/// </summary>
		public void Dispose()
		{
			StopAllInstances();
			Context.RemoveManager(this);
		}
	}
}
