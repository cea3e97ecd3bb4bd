using System;
using Brivizo;
using Brivizo.Tweening;

namespace LoreFinder.Transitions
{
	/// <summary>
	/// A fade of a scene from or to black, over seconds of game time from Start on. While it runs
	/// it draws the frame to the window itself.
	/// </summary>
	public class SceneTransition
	{
		private double seconds;
		private bool fadeOut;
		private double progress;

		public event Action OnFinish;

		/// <summary>
		/// Fades in from black, or out to it when fadeOut is set.
		/// </summary>
		public SceneTransition(double seconds, bool fadeOut)
		{
			this.seconds = seconds;
			this.fadeOut = fadeOut;
		}
		public bool Started { get; private set; }
		public bool Done { get; private set; }

		public void Start()
		{
			Started = true;
			Tween.Generic<double>(() => progress, v => progress = v, Calc.Lerp).From(0).To(1).Duration(seconds)
				.OnFinish(t =>
				{
					Done = true;
					if (OnFinish != null)
						OnFinish();
				})
				.Start();
		}

		/// <summary>
		/// Draws the last pass of the frame to the window, darkened.
		/// </summary>
		public void Render(SpriteBatch batch)
		{
			Core.SwitchRenderTargets();
			Core.GraphicsDevice.SetRenderTarget(null);
			Core.GraphicsDevice.Clear();
			var area = new Rectangle(0, 0, Core.GraphicsDevice.Viewport.Width, Core.GraphicsDevice.Viewport.Height);
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear);
			batch.Draw(Core.LastTarget, area);
			batch.DrawRectangle(area, Color.Black * (fadeOut ? progress : 1 - progress));
			batch.End();
		}
	}
}
