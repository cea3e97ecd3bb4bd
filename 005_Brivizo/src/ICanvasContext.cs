using System;

namespace Brivizo
{
	/// <summary>
	/// Draws into the Canvas it was created for. Dispose it when the drawing is done.
	/// </summary>
	public interface ICanvasContext : IDisposable
	{
		/// <summary>
		/// Draws one Canvas unscaled with its top left corner at the destination.
		/// </summary>
		void Draw(Canvas source, PointF destination);
	}
}
