/*
 * Provides FNA-backed audio that decodes Ogg Vorbis through Vorbisfile. Sounds are fully decoded
 * to 16-bit PCM and wrapped in an FNA SoundEffect, while music is handed on as a streamed sound;
 * when FNAWindow.NoAudioHardware is set, dummy sounds stand in instead. In-memory data reaches
 * Vorbisfile through static callbacks: OpenVorbisStream registers a VorbisCallback under a fresh
 * ID in a shared dictionary and passes a pointer to that ID as the datasource. Each read, seek,
 * tell and close callback uses that ID to look up its stream under a lock. CloseFunc removes the
 * entry and releases the stream and the ID memory.
 */
using Brivizo.FNAEXT;
using Microsoft.Xna.Framework.Audio;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Brivizo.SafeMarshal;
using Marshal = Brivizo.SafeMarshal.Marshal;

namespace Brivizo.Audio
{
	internal class FNAAudio: IAudioProvider, System.IDisposable
	{
		/// <summary>
		/// Ogg is the only default format, and SetAudioExtension likewise yields ".ogg" only when
		/// "ogg" is in the given set.
		/// </summary>
		private System.Collections.Generic.HashSet<string> defaultFormats = new System.Collections.Generic.HashSet<string>{ "ogg" };

		public System.Collections.Generic.HashSet<string> DefaultAvailableAudioFormats
		{
			get
			{
				return defaultFormats;
			}
		}

		public void CreateContext()
		{
			// The dispatcher is only pumped when audio hardware exists; Update applies the same
			// guard.
			if (!FNAWindow.NoAudioHardware)
			{
				Microsoft.Xna.Framework.FrameworkDispatcher.Update();
			}
		}

		public string SetAudioExtension(System.Collections.Generic.HashSet<string> availableAudioFormats)
		{
			var available = availableAudioFormats;
			// Any set without "ogg" gives null rather than an exception.
			if (available.Contains("ogg"))
				return ".ogg";
			return null;
		}

		public void Dispose()
		{
		}

		public void Update()
		{
			if (!FNAWindow.NoAudioHardware)
			{
				Microsoft.Xna.Framework.FrameworkDispatcher.Update();
			}
		}

		/// <summary>
		/// Walks every instance of every manager in the context; only instances implementing
		/// IFNAInstance are polled, and the rest are skipped.
		/// </summary>
		public void CheckEnded(Brivizo.Audio.AudioContext context)
		{
			foreach (var manager in context)
			{
				foreach (var instance in manager)
				{
					var f_instance = instance as IFNAInstance;
					if (f_instance != null)
						f_instance.CheckEnded();
				}
			}
		}

		/// <summary>
		/// Opens the file through Vorbisfile and hands the handle to the shared decoder below,
		/// which clears it.
		/// </summary>
		public Brivizo.Audio.IBufferedSound LoadSound(string file)
		{
			IntPtr vorbisFile;
			Vorbisfile.ov_fopen(file, out vorbisFile);
			return LoadSound(vorbisFile, file);
		}

		/// <summary>
		/// Byte size of each ov_read chunk, and the initial capacity of the PCM stream.
		/// </summary>
		const int oggBufferSize = 4096;

		private Brivizo.Audio.IBufferedSound LoadSound(IntPtr vorbisFile, string fileName)
		{
			var info = Vorbisfile.ov_info(vorbisFile, 0);
			// The rate is a native long; masking to its low 32 bits before the int cast keeps, for
			// example, 44100 as 44100.
			int sampleRate = (int) (info.rate.ToInt64() & 0xffffffff);
			int numChannels = info.channels;

			// Only mono or stereo pass, because numChannels is cast straight to AudioChannels
			// below.
			if (numChannels < 1 || numChannels > 2)
			{
				throw new System.IO.InvalidDataException(string.Format(
					"Cannot load sound effect {0}" +
					"because it has {1} channels and only 1 and 2 are supported.",

					System.StringExtensions.IsNullOrEmpty(fileName, false) ?
						"" :
						fileName + " ",
						System.ObjectExtensions.ToStringInvariant(numChannels)
				));
			}

			// Without hardware, only the total length is read. The handle is then cleared and a
			// dummy sound of that duration is returned, so no PCM is decoded.
			if (FNAWindow.NoAudioHardware)
			{
				var duration = TimeSpan.FromSeconds(Vorbisfile.ov_time_total(vorbisFile, 0));
				if (vorbisFile != IntPtr.Zero)
					Vorbisfile.ov_clear (ref vorbisFile);
				return new Brivizo.FNAEXT.DummySound(duration);
			}

			var underlyingBuf = new byte[oggBufferSize];
			// The buffer is pinned so ov_read can write through a raw pointer; it stays pinned for
			// the whole read loop and is freed right after it.
			var gcHandle = GCHandle.Alloc(underlyingBuf, GCHandleType.Pinned);
			var handlePtr = gcHandle.AddrOfPinnedObject();
			int bitStream = 0;
			byte[] bytes;
			using (var stream = new MemoryStream(oggBufferSize))
			{
				int numBytes = 0;
				// The arguments request little-endian (0), 16-bit (2), signed (1) samples. ov_read
				// returns the bytes written, so 0 at end of stream or a negative error ends the
				// loop.
				while((numBytes = (int)Vorbisfile.ov_read(vorbisFile,
					handlePtr,
					oggBufferSize,
					0,
					2,
					1,
					out bitStream)) > 0)
				{
					stream.Write(underlyingBuf, 0, numBytes);
				}

				gcHandle.Free();
				Vorbisfile.ov_clear(ref vorbisFile);
				// bytes now holds the whole decoded, interleaved PCM, which SoundEffect takes
				// together with the file's rate and channel count.
				bytes = stream.ToArray();
			}

			var fnaSound = new Microsoft.Xna.Framework.Audio.SoundEffect(
				bytes,
				sampleRate,
				(Microsoft.Xna.Framework.Audio.AudioChannels) numChannels
			);

			return new Brivizo.FNAEXT.BufferedSound(fnaSound);
		}

		public Brivizo.Audio.IStreamedSound LoadMusic(string file)
		{
			if (FNAWindow.NoAudioHardware)
				return new Brivizo.FNAEXT.DummyStreamedSound(file);
			return new Brivizo.FNAEXT.StreamedSound(file);
		}


		/// <summary>
		/// Shared by all instances: each open in-memory stream gets an ID from idGen, and its
		/// VorbisCallback lives in ovFuncListeners. The dictionary is only touched under
		/// ovFuncLock, since entries are added and removed while callbacks look them up.
		/// </summary>
		private static IDGenerator idGen = new IDGenerator();
		private static Dictionary<IncrementalID, VorbisCallback> ovFuncListeners
			= new Dictionary<IncrementalID, VorbisCallback>();
		private static object ovFuncLock = new object();

		public Sound LoadSound (AudioManager manager, BinaryData data)
		{
			// The MIME type comes from the current AudioContext.AudioExtension; the overload below
			// decodes Vorbis whatever mimeType says.
			return LoadSound (manager, data, File.MimeTypeFromFile("track" + AudioContext.AudioExtension));
		}
		public Sound LoadSound (AudioManager manager, BinaryData data, string mimeType)
		{
			// Decodes through the same path as file loading, with a null name so a channel error
			// names no file.
			var pfile = OpenVorbisStream (data);
			Sound sound = new Sound (LoadSound (pfile, null));

			// A null manager leaves the sound unattached; the same holds for music below.
			if (manager != null)
				sound.AttachToManager (manager);

			return sound;
		}

		public Music LoadMusic (AudioManager manager, BinaryData data)
		{
			return LoadMusic (manager, data, File.MimeTypeFromFile("foobar" + AudioContext.AudioExtension));
		}
		public Music LoadMusic (AudioManager manager, BinaryData data, string mimeType)
		{
			var binData = new BinaryData((byte[])data);
			Music music = new Music (FNAWindow.NoAudioHardware ?
				new Brivizo.FNAEXT.DummyStreamedSound(binData) as IStreamedSound :
				new Brivizo.FNAEXT.StreamedSound(binData) as IStreamedSound);

			if (manager != null)
				music.AttachToManager (manager);

			return music;
		}

		/// <summary>
		/// Returns the Vorbisfile handle, which the caller must clear with ov_clear; that invokes
		/// CloseFunc, which releases the stream and the ID memory.
		/// </summary>
		internal static IntPtr OpenVorbisStream(BinaryData data)
		{
			// Storing this struct in the VorbisCallback keeps the delegate objects reachable for
			// as long as the registry entry lives.
			var callbacks = new Vorbisfile.ov_callbacks()
			{
				close_func = CloseFunc,
				read_func = ReadFunc,
				seek_func = SeekFunc,
				tell_func = TellFunc
			};

			IncrementalID id = idGen.GetID();
			// The ID is copied into unmanaged memory so that its address can act as the opaque
			// datasource pointer that every callback reads back.
			IntPtr handlePtr = Marshal.AllocHGlobal(Marshal.SizeOf(id));
			Marshal.StructureToPtr(id, handlePtr, false);

			BinaryStream stream = new BinaryStream(data);

			lock (ovFuncLock)
			{
				var callback = new VorbisCallback(
					stream,
					callbacks,
					handlePtr
				);

				// Registered before ov_open_callbacks, because opening already reads and seeks
				// through these callbacks.
				ovFuncListeners[id] = callback;
			}

			IntPtr vf;
			Vorbisfile.ov_open_callbacks(
				handlePtr,
				out vf,
				IntPtr.Zero,
				IntPtr.Zero,
				callbacks
			);
			return vf;
		}

		/// <summary>
		/// Removes the entry under the registry lock first. It then clears the stream and frees the
		/// ID memory under the entry's own lock, so any read, seek or tell already holding that
		/// lock finishes first. Always returns 0.
		/// </summary>
		private static int CloseFunc(IntPtr source)
		{
			IncrementalID handle = (IncrementalID)Marshal.PtrToStructure(source, typeof(IncrementalID));

			VorbisCallback callback;
			bool success;

			lock (ovFuncLock)
			{
				ovFuncListeners.TryGetValue(handle, out callback);
				success = ovFuncListeners.Remove(handle);
			}

			// Resources are freed only when this call actually removed the entry.
			if (success)
			{
				lock (callback.Lock)
				{
					if (callback.Stream != null)
					{
						callback.Stream.Dispose();
						callback.Stream = null;
					}
					if (callback.Handle != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(callback.Handle);
						callback.Handle = IntPtr.Zero;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Treats nmemb as the byte count and returns the bytes actually read. It returns 0 at end
		/// of data, or when the ID is unknown or the entry is closed.
		/// </summary>
		private static IntPtr ReadFunc(IntPtr ptr, IntPtr size, IntPtr nmemb, IntPtr source)
		{
			IncrementalID handle = (IncrementalID)Marshal.PtrToStructure(source, typeof(IncrementalID));

			VorbisCallback callback;
			lock (ovFuncLock)
			{
				if(!ovFuncListeners.TryGetValue(handle, out callback))
				{
					return IntPtr.Zero;
				}
			}

			lock (callback.Lock)
			{
				if (!callback.Closed)
				{
					// The buffer only grows: starting at 512 bytes, a 4096-byte request replaces
					// it, and later smaller reads reuse it.
					if (callback.ReadBuffer.Length < (int)nmemb)
					{
						callback.ReadBuffer = new BinaryData((int)nmemb);
					}

					int toRead = callback.Stream.ReadBinary(callback.ReadBuffer, 0, (int)nmemb);

					Marshal.Copy((byte[])callback.ReadBuffer, 0, ptr, toRead);
					return new IntPtr(toRead);
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Maps SEEK_SET, SEEK_CUR and SEEK_END onto SeekOrigin, narrowing offset to int; it
		/// returns 0 whether or not the entry exists.
		/// </summary>
		private static int SeekFunc(IntPtr source, long offset, Vorbisfile.SeekWhence whence)
		{
			IncrementalID handle = (IncrementalID)Marshal.PtrToStructure(source, typeof(IncrementalID));

			VorbisCallback callback;
			lock (ovFuncLock)
			{
				if (!ovFuncListeners.TryGetValue(handle, out callback))
				{
					return 0;
				}
			}

			lock (callback.Lock)
			{
				if (!callback.Closed)
				{
					switch (whence)
					{
						case Vorbisfile.SeekWhence.SEEK_SET:
							callback.Stream.SeekTo((int) offset, SeekOrigin.Begin);
							break;

						case Vorbisfile.SeekWhence.SEEK_CUR:
							callback.Stream.SeekTo((int) offset, SeekOrigin.Current);
							break;

						case Vorbisfile.SeekWhence.SEEK_END:
							callback.Stream.SeekTo((int) offset, SeekOrigin.End);
							break;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Reports the stream position, or 0 when the entry is gone or closed.
		/// </summary>
		private static IntPtr TellFunc(IntPtr source)
		{
			IncrementalID handle = (IncrementalID)Marshal.PtrToStructure(source, typeof(IncrementalID));

			VorbisCallback callback;
			lock (ovFuncLock)
			{
				if (!ovFuncListeners.TryGetValue(handle, out callback))
				{
					return IntPtr.Zero;
				}
			}

			lock (callback.Lock)
			{
				if (!callback.Closed)
				{
					return new IntPtr(callback.Stream.Location);
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Holds the state behind one datasource ID. Lock guards Stream, Handle and ReadBuffer, and
		/// Closed turns true once CloseFunc nulls the stream or frees the handle.
		/// </summary>
		private class VorbisCallback
		{
			public VorbisCallback(IBinaryStream stream, Vorbisfile.ov_callbacks callbacks, IntPtr handle)
			{
				Stream = stream;
				Callbacks = callbacks;
				Handle = handle;
				ReadBuffer = new BinaryData(512);
			}

			public IBinaryStream Stream;
			public IntPtr Handle;
			public readonly Vorbisfile.ov_callbacks Callbacks;
			public BinaryData ReadBuffer;
			public readonly object Lock = new object();

			public bool Closed
			{
				get
				{
					return Stream == null || Handle == IntPtr.Zero;
				}
			}
		}

	}
}
