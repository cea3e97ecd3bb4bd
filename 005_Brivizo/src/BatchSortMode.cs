namespace Brivizo
{
	/// <summary>
	/// How a SpriteBatch orders its quads. None draws them in the order given, at End or when the
	/// texture changes between textured quads and rectangles; Texture groups the quads of each
	/// texture into a batch of its own.
	/// </summary>
	public enum BatchSortMode
	{
		None,
		Texture,
		Deferred = None,
		Immediate = None,
	}
}
