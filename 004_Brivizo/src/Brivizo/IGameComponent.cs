using System;

namespace Brivizo
{
	/// <summary>
	/// A part of a game that its container updates and renders once a frame, with the total game
	/// time and the time since the last frame.
	/// </summary>
	public interface IGameComponent
	{
		void Update(TimeSpan gameTime, TimeSpan elapsed);
		void Render(TimeSpan gameTime, TimeSpan elapsed);
	}
}
