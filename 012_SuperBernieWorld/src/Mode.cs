using System;
using Brivizo;

namespace SuperBernieWorld {
	/// <summary>
	/// One screen of the game (disclaimer, title, cutscene, level card, level, end, credits). The
	/// Container starts one at a time, hands it the input and draws it into a 256x240 target.
	/// </summary>
	public abstract class Mode {

		protected const int SCREENWIDTH = 256;
		protected const int SCREENHEIGHT = 240;

		protected Mode(Container parent) {
			Parent = parent;
		}

		public Container Parent { get; private set; }

		public abstract void Start();
		public abstract void Update();
		public abstract void Render(SpriteBatch batch);

		/// <summary>
		/// Every frame a direction is held.
		/// </summary>
		public abstract void Move(InputDirection dir);

		/// <summary>
		/// Once, when a direction is let go (or a stick first crosses its threshold).
		/// </summary>
		public abstract void Navigate(InputDirection dir);
		public abstract void Accept(bool primaryButton);
		public abstract void Cancel(bool primaryButton);

		/// <summary>
		/// Every frame the jump button is held; held is false on the first frame.
		/// </summary>
		public abstract void MainButton(bool held);
		public abstract void AltButton(bool held);
		public abstract void OpenUrl(InputDevice device);

		/// <summary>
		/// Called at full black when the next mode takes over.
		/// </summary>
		public virtual void Stop() {
		}

		/// <summary>
		/// Whether the change away from this mode, and to it, fades.
		/// </summary>
		public virtual bool DoTransition { get { return true; } }

		/// <summary>
		/// Brightness of the whole frame, multiplied with the fade.
		/// </summary>
		public virtual double Alpha { get { return 1; } }

		/// <summary>
		/// The game time that passes in a frame of the given real length.
		/// </summary>
		public virtual TimeSpan GetElapsedGameTime(TimeSpan elapsed) {
			return elapsed;
		}
	}
}
