namespace Brivizo
{
	/// <summary>
	/// The programs of the basic effect: Default draws textured quads, Rectangle plain colours.
	/// </summary>
	public enum BuiltinProgram
	{
		Default,
		Rectangle,
	}
}
