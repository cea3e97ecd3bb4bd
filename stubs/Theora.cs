// Stand-in for a Theora video decoder, written for this project from its caller in 005_Brivizo (Video/VideoPlayer.cs).
// Decoding Theora would outgrow that caller, so this reads only what the Ogg pages and the Theora identification
// header tell (picture size, frame rate, number of frames) and keeps the clock: the video plays for its length, and
// every frame it gives is blank (opaque black).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Theora
{
	/// <summary>
	/// An Ogg Theora video file, played by the clock.
	/// </summary>
	public class TheoraVideo
	{
		readonly Stopwatch clock = new Stopwatch();

		/// <summary>
		/// Reads the pages of the file: the first page of the Theora stream gives its picture size,
		/// frame rate and granule shift, the granule position of its last page the number of frames.
		/// </summary>
		public TheoraVideo(string path)
		{
			var data = File.ReadAllBytes(path);
			int serial = 0, shift = -1;
			long frames = 0;
			for (int page = 0; page + 27 <= data.Length;)
			{
				if (Encoding.ASCII.GetString(data, page, 4) != "OggS")
					throw new InvalidDataException(path + " is no Ogg file.");
				int segments = data[page + 26], body = page + 27 + segments, length = 0;
				for (int i = 0; i < segments; i++)
					length += data[page + 27 + i];
				int pageSerial = BitConverter.ToInt32(data, page + 14);
				long granule = BitConverter.ToInt64(data, page + 6);
				if (shift < 0 && length >= 42 && data[body] == 0x80 && Encoding.ASCII.GetString(data, body + 1, 6) == "theora")
				{
					serial = pageSerial;
					Width = BigEndian(data, body + 14, 3);
					Height = BigEndian(data, body + 17, 3);
					FramesPerSecond = (double)BigEndian(data, body + 22, 4) / BigEndian(data, body + 26, 4);
					shift = ((data[body + 40] & 3) << 3) | (data[body + 41] >> 5);
				}
				else if (shift >= 0 && pageSerial == serial && granule >= 0)
					// The key frame's number and the frames since it, counted from one.
					frames = (granule >> shift) + (granule & ((1L << shift) - 1));
				page = body + length;
			}
			if (shift < 0)
				throw new InvalidDataException(path + " holds no Theora video.");
			Duration = TimeSpan.FromSeconds(frames / FramesPerSecond);
		}

		static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
				value = (value << 8) | data[offset + i];
			return value;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public double FramesPerSecond { get; private set; }

		/// <summary>
		/// The length of the video.
		/// </summary>
		public TimeSpan Duration { get; private set; }

		/// <summary>
		/// From Play on, until the length of the video has passed.
		/// </summary>
		public bool IsPlaying
		{
			get { return clock.IsRunning && clock.Elapsed < Duration; }
		}

		/// <summary>
		/// Starts the video from its beginning.
		/// </summary>
		public void Play()
		{
			clock.Restart();
		}

		public void Stop()
		{
			clock.Stop();
		}

		/// <summary>
		/// Writes the frame at the time played into rgba (four bytes a pixel, Width by Height) and
		/// returns its number.
		/// </summary>
		public int ReadFrame(byte[] rgba)
		{
			for (int i = 0; i < rgba.Length; i++)
				rgba[i] = (byte)(i % 4 == 3 ? 255 : 0);
			var played = clock.Elapsed < Duration ? clock.Elapsed : Duration;
			return (int)(played.TotalSeconds * FramesPerSecond);
		}
	}
}
