using System;
using System.Diagnostics;

namespace Brivizo.Video
{
	/// <summary>
	/// Plays a video file, named without its extension. There is no video decoder yet, so a video
	/// has no frames and no length: it is complete as soon as it has started, and draws only its
	/// background.
	/// </summary>
	public class VideoPlayer : IDisposable
	{
		readonly VideoContext context;
		readonly Stopwatch clock = new Stopwatch();
		SpriteBatch batch;

		public VideoPlayer(VideoContext context, string path)
		{
			this.context = context;
			Path = path;
		}

		public string Path { get; private set; }

		/// <summary>
		/// The length of the video.
		/// </summary>
		public TimeSpan Duration { get { return TimeSpan.Zero; } }

		/// <summary>
		/// The volume of the video's sound, times the context's master volume.
		/// </summary>
		public double Volume { get; set; } = 1;

		public VideoState State
		{
			get
			{
				if (!clock.IsRunning)
					return VideoState.Stopped;
				return clock.Elapsed < Duration ? VideoState.Playing : VideoState.Complete;
			}
		}

		public void Play()
		{
			clock.Restart();
		}

		/// <summary>
		/// Fills dest with the background and draws the picture in its middle, as large as it fits,
		/// tinted.
		/// </summary>
		public void DrawCentered(RectangleF dest, HdrColor tint, Color background)
		{
			if (batch == null)
				batch = new SpriteBatch(GraphicsDevice.Current);
			batch.Begin();
			batch.DrawRectangle(dest, background);
			batch.End();
		}

		public void Dispose()
		{
			clock.Stop();
			if (batch != null)
				batch.Dispose();
			batch = null;
		}
	}
}
