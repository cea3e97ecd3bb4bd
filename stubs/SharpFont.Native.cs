// Stand-in for the SharpFont FreeType binding (native part), written for this project from the C headers of
// Debian's libfreetype-dev (freetype.h, ftimage.h, ftglyph.h, ftstroke.h in /usr/include/freetype2). It calls the
// native library of the Debian package libfreetype6; the managed classes the engine uses are in SharpFont.cs.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
	/// <summary>
	/// The FreeType entry points the wrappers call, and the leading public parts of the records
	/// they read through pointers. C long (FT_Long, FT_Pos, FT_Fixed, FT_F26Dot6) is IntPtr, which
	/// matches it on Linux.
	/// </summary>
	internal static class FTNative
	{
		const string nativeLibName = "libfreetype.so.6";

		[StructLayout(LayoutKind.Sequential)]
		public struct FT_Vector
		{
			public IntPtr x;
			public IntPtr y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FT_Bitmap
		{
			public uint rows;
			public uint width;
			public int pitch;
			public IntPtr buffer;
			public ushort num_grays;
			public byte pixel_mode;
			public byte palette_mode;
			public IntPtr palette;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FT_Glyph_Metrics
		{
			public IntPtr width;
			public IntPtr height;
			public IntPtr horiBearingX;
			public IntPtr horiBearingY;
			public IntPtr horiAdvance;
			public IntPtr vertBearingX;
			public IntPtr vertBearingY;
			public IntPtr vertAdvance;
		}

		/// <summary>
		/// FT_FaceRec up to charmap; the private rest is never read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FT_FaceRec
		{
			public IntPtr num_faces;
			public IntPtr face_index;
			public IntPtr face_flags;
			public IntPtr style_flags;
			public IntPtr num_glyphs;
			public IntPtr family_name;
			public IntPtr style_name;
			public int num_fixed_sizes;
			public IntPtr available_sizes;
			public int num_charmaps;
			public IntPtr charmaps;
			public IntPtr generic_data;
			public IntPtr generic_finalizer;
			public IntPtr bbox_xMin;
			public IntPtr bbox_yMin;
			public IntPtr bbox_xMax;
			public IntPtr bbox_yMax;
			public ushort units_per_EM;
			public short ascender;
			public short descender;
			public short height;
			public short max_advance_width;
			public short max_advance_height;
			public short underline_position;
			public short underline_thickness;
			public IntPtr glyph;
			public IntPtr size;
			public IntPtr charmap;
		}

		/// <summary>
		/// FT_GlyphSlotRec up to bitmap_top.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FT_GlyphSlotRec
		{
			public IntPtr library;
			public IntPtr face;
			public IntPtr next;
			public uint glyph_index;
			public IntPtr generic_data;
			public IntPtr generic_finalizer;
			public FT_Glyph_Metrics metrics;
			public IntPtr linearHoriAdvance;
			public IntPtr linearVertAdvance;
			public FT_Vector advance;
			public uint format;
			public FT_Bitmap bitmap;
			public int bitmap_left;
			public int bitmap_top;
		}

		/// <summary>
		/// FT_BitmapGlyphRec, with its FT_GlyphRec root spelled out.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FT_BitmapGlyphRec
		{
			public IntPtr library;
			public IntPtr clazz;
			public uint format;
			public FT_Vector advance;
			public int left;
			public int top;
			public FT_Bitmap bitmap;
		}

		/// <summary>
		/// FT_GLYPH_FORMAT_BITMAP, the tag 'bits'.
		/// </summary>
		public const uint FT_GLYPH_FORMAT_BITMAP = 0x62697473;

		public const long FT_FACE_FLAG_KERNING = 1 << 6;

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Init_FreeType(out IntPtr alibrary);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Done_FreeType(IntPtr library);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_New_Face(IntPtr library, byte[] filepathname, IntPtr face_index, out IntPtr aface);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_New_Memory_Face(IntPtr library, IntPtr file_base, IntPtr file_size, IntPtr face_index, out IntPtr aface);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Done_Face(IntPtr face);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Set_Char_Size(IntPtr face, IntPtr char_width, IntPtr char_height, uint horz_resolution, uint vert_resolution);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Set_Pixel_Sizes(IntPtr face, uint pixel_width, uint pixel_height);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern uint FT_Get_Char_Index(IntPtr face, UIntPtr charcode);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Load_Glyph(IntPtr face, uint glyph_index, int load_flags);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Get_Kerning(IntPtr face, uint left_glyph, uint right_glyph, uint kern_mode, out FT_Vector akerning);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Render_Glyph(IntPtr slot, RenderMode render_mode);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Get_Glyph(IntPtr slot, out IntPtr aglyph);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Glyph_To_Bitmap(ref IntPtr the_glyph, RenderMode render_mode, ref FT_Vector origin, byte destroy);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void FT_Done_Glyph(IntPtr glyph);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Stroker_New(IntPtr library, out IntPtr astroker);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void FT_Stroker_Set(IntPtr stroker, IntPtr radius, StrokerLineCap line_cap, StrokerLineJoin line_join, IntPtr miter_limit);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void FT_Stroker_Done(IntPtr stroker);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern Error FT_Glyph_Stroke(ref IntPtr pglyph, IntPtr stroker, byte destroy);

		/// <summary>
		/// Throws FreeTypeException for any error but Ok.
		/// </summary>
		public static void Check(Error error)
		{
			if (error != Error.Ok)
				throw new FreeTypeException(error);
		}
	}
}
