namespace Brivizo
{
	/// <summary>
	/// The shaders the device compiles at start for SpriteBatch.
	/// </summary>
	public enum BuiltinShader
	{
		SpriteVertex,
		TextureFragment,
		RectangleFragment,
	}
}
