using System;

namespace Brivizo
{
	/// <summary>
	/// How a texture is sampled. Nearest and Linear set both minification and magnification; any
	/// other value is read as the MinLinear and MagLinear flags. Mipmapped textures minify through
	/// their mipmaps.
	/// </summary>
	[Flags]
	public enum TextureFilter
	{
		Nearest = 0,
		MinLinear = 1,
		MagLinear = 2,
		Linear = MinLinear | MagLinear,

		/// <summary>
		/// Linear sampling, between mipmap levels on mipmapped textures: the same as Linear.
		/// </summary>
		LinearMipLinear = Linear,
		Point = Nearest,
		/// <summary>
		/// The GL wrapper has no anisotropic filtering; this samples as Linear.
		/// </summary>
		Anisotropic = Linear,
	}
}
