namespace Brivizo
{
	/// <summary>
	/// How a SpriteBatch orders its quads. None draws them in the order given, at End or when the
	/// texture changes between textured quads and rectangles; Texture groups the quads of each
	/// texture into a batch of its own; FrontToBack keeps the quads until End and draws them by
	/// depth, the deepest (highest z) first, so the nearest ends in front; equal depths keep their
	/// order.
	/// </summary>
	public enum BatchSortMode
	{
		None,
		Texture,
		FrontToBack,
		Deferred = None,
		Immediate = None,
	}
}
