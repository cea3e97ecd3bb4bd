namespace Brivizo
{
	/// <summary>
	/// The window of the container is now width by height pixels.
	/// </summary>
	public delegate void ResolutionChangedDelegate(GameContainer container, int width, int height);
}
