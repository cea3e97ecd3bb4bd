using System;
using Theora;

namespace Brivizo.Video
{
	/// <summary>
	/// Plays an Ogg Theora video, named without its extension .ogv; a relative name is found under
	/// the application's folder. Each frame is drawn as the decoder gives it at the time played.
	/// </summary>
	public class VideoPlayer : IDisposable
	{
		readonly VideoContext context;
		readonly TheoraVideo video;
		bool played;
		SpriteBatch batch;
		Canvas canvas;
		Texture texture;
		CanvasPixelData pixels;
		int frame = -1;

		public VideoPlayer(VideoContext context, string path)
		{
			this.context = context;
			Path = path;
			video = new TheoraVideo(File.TransformPath(path + ".ogv", FileLocation.AppContent));
		}

		public string Path { get; private set; }

		/// <summary>
		/// The length of the video.
		/// </summary>
		public TimeSpan Duration { get { return video.Duration; } }

		/// <summary>
		/// The volume of the video's sound, times the context's master volume.
		/// </summary>
		public double Volume { get; set; } = 1;

		public VideoState State
		{
			get
			{
				if (!played)
					return VideoState.Stopped;
				return video.IsPlaying ? VideoState.Playing : VideoState.Complete;
			}
		}

		public void Play()
		{
			played = true;
			video.Play();
		}

		/// <summary>
		/// Fills dest with the background and draws the picture in its middle, as large as it fits,
		/// tinted.
		/// </summary>
		public void DrawCentered(RectangleF dest, HdrColor tint, Color background)
		{
			if (batch == null)
			{
				batch = new SpriteBatch(GraphicsDevice.Current);
				canvas = new Canvas(video.Width, video.Height);
				texture = new Texture(canvas, false, false, false);
				pixels = new CanvasPixelData(video.Width, video.Height);
			}
			int current = video.ReadFrame((byte[])pixels);
			if (current != frame)
			{
				frame = current;
				canvas.SetPixelData(pixels);
				texture.UpdateRegion(null);
			}
			var scale = Math.Min(dest.Width / video.Width, dest.Height / video.Height);
			var width = video.Width * scale;
			var height = video.Height * scale;
			batch.Begin();
			batch.DrawRectangle(dest, background);
			batch.Draw(texture, new RectangleF(dest.X + (dest.Width - width) / 2, dest.Y + (dest.Height - height) / 2, width, height), tint);
			batch.End();
		}

		public void Dispose()
		{
			video.Stop();
			if (batch != null)
			{
				batch.Dispose();
				texture.Dispose();
				canvas.Dispose();
			}
			batch = null;
		}
	}
}
