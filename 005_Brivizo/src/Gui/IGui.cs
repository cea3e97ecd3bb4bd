namespace Brivizo
{
	/// <summary>
	/// A game's head-up display: the game calls Render once a frame, after the scene.
	/// </summary>
	public interface IGui
	{
		void Render();
	}
}
