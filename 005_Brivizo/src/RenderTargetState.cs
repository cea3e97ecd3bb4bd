/*
 * Snapshots a device's render target and viewport so they can be put back later, for example at
 * the end of a using block, since Dispose calls Restore.
 */
namespace Brivizo {
	public struct RenderTargetState : System.IDisposable {
		private RenderTarget renderTarget;
		private Rectangle viewport;
		private GraphicsDevice graphicsDevice;
		private bool restored {
			get { return _b_restored; }
			[System.Runtime.CompilerServices.InlineCode("{this}._b_restored = {value}")]
			set { _b_restored = value; }
		}
		private bool _b_restored;

		public RenderTargetState(GraphicsDevice graphicsDevice) {
			this.graphicsDevice = graphicsDevice;
			renderTarget = this.graphicsDevice.RenderTarget;
			viewport = this.graphicsDevice.Viewport;
			_b_restored = false;
		}

		/// <summary>
		/// Restores at most once per copy of the struct. A default-constructed state has no device
		/// and only marks itself restored.
		/// </summary>
		public void Restore() {
			if (restored)
				return;
			restored = true;
			if (graphicsDevice == null)
				return;
			graphicsDevice.SetRenderTarget(renderTarget);
			graphicsDevice.Viewport = viewport;
		}

		void System.IDisposable.Dispose() {
			Restore();
		}

		public GraphicsDevice Device => graphicsDevice;
		public RenderTarget RenderTarget => renderTarget;
		public Rectangle Viewport => viewport;
	}
}
