// Stand-in helper written for this project: UTF-8 string passing for the native bindings in stubs/
// (SDL2, SDL_image, FreeType, libvorbisfile all take and return NUL-terminated UTF-8 strings).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Brivizo.Stubs
{
	/// <summary>
	/// Turns managed strings into NUL-terminated UTF-8 byte arrays for native calls, and native
	/// UTF-8 strings back into managed strings.
	/// </summary>
	internal static class NativeUtf8
	{
		/// <summary>
		/// null stays null, so a native NULL pointer is passed.
		/// </summary>
		public static byte[] Encode(string text)
		{
			if (text == null)
				return null;
			var bytes = new byte[Encoding.UTF8.GetByteCount(text) + 1];
			Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);
			return bytes;
		}

		/// <summary>
		/// Reads up to the first NUL byte. A zero pointer gives null.
		/// </summary>
		public static unsafe string Decode(IntPtr text)
		{
			if (text == IntPtr.Zero)
				return null;
			byte* p = (byte*)text;
			int length = 0;
			while (p[length] != 0)
				length++;
			return Encoding.UTF8.GetString(p, length);
		}
	}
}
