// Stand-in binding of SDL_image, written for this project from its callers in 005_Brivizo (FNAFileProvider.cs)
// and the C header of Debian's libsdl2-image-dev (/usr/include/SDL2/SDL_image.h). It calls the native library of
// the Debian package libsdl2-image-2.0-0; errors are read with SDL.SDL_GetError.
using System;
using System.Runtime.InteropServices;

namespace SDL2
{
	public static class SDL_image
	{
		const string nativeLibName = "libSDL2_image-2.0.so.0";

		[Flags]
		public enum IMG_InitFlags
		{
			IMG_INIT_JPG = 0x00000001,
			IMG_INIT_PNG = 0x00000002,
			IMG_INIT_TIF = 0x00000004,
			IMG_INIT_WEBP = 0x00000008
		}

		/// <summary>
		/// Loads the decoders for the given formats ahead of use; returns the flags that loaded.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int IMG_Init(IMG_InitFlags flags);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IMG_Quit();

		/// <summary>
		/// Decodes any format SDL_image knows from an SDL_RWops into a new surface; IntPtr.Zero on
		/// failure. With freesrc non-zero the stream is closed here.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr IMG_Load_RW(IntPtr src, int freesrc);
	}
}
