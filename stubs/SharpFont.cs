// Stand-in for the SharpFont FreeType binding, written for this project from its callers in 005_Brivizo
// (FNAEXT/CanvasContext.cs and the font provider) and the FreeType headers of Debian's libfreetype-dev. The classes
// wrap FreeType handles (see SharpFont.Native.cs) and free them on Dispose; nothing is freed by a finalizer.
using System;
using System.Runtime.InteropServices;
using Brivizo.Stubs;

namespace SharpFont
{
	/// <summary>
	/// FreeType error codes (fterrdef.h); codes not named here keep their number.
	/// </summary>
	public enum Error
	{
		Ok = 0x00,
		CannotOpenResource = 0x01,
		UnknownFileFormat = 0x02,
		InvalidFileFormat = 0x03,
		InvalidVersion = 0x04,
		InvalidArgument = 0x06,
		UnimplementedFeature = 0x07,
		InvalidGlyphIndex = 0x10,
		InvalidCharacterCode = 0x11,
		InvalidGlyphFormat = 0x12,
		CannotRenderGlyph = 0x13,
		InvalidOutline = 0x14,
		InvalidPixelSize = 0x17,
		InvalidHandle = 0x20,
		InvalidLibraryHandle = 0x21,
		InvalidFaceHandle = 0x23,
		InvalidSlotHandle = 0x25,
		OutOfMemory = 0x40,
		CannotOpenStream = 0x51
	}

	public class FreeTypeException : Exception
	{
		public FreeTypeException(Error error) : base("FreeType error: " + error + " (" + (int)error + ").")
		{
			Error = error;
		}

		public Error Error { get; private set; }
	}

	[Flags]
	public enum LoadFlags
	{
		Default = 0x0,
		NoScale = 1 << 0,
		NoHinting = 1 << 1,
		Render = 1 << 2,
		NoBitmap = 1 << 3,
		ForceAutohint = 1 << 5,
		NoAutohint = 1 << 15
	}

	/// <summary>
	/// The hinting a glyph is loaded for: the render mode in bits 16 to 19 of the load flags.
	/// </summary>
	public enum LoadTarget
	{
		Normal = 0 << 16,
		Light = 1 << 16,
		Mono = 2 << 16,
		Lcd = 3 << 16,
		VerticalLcd = 4 << 16
	}

	public enum RenderMode
	{
		Normal = 0,
		Light,
		Mono,
		Lcd,
		VerticalLcd
	}

	public enum PixelMode : byte
	{
		None = 0,
		Mono,
		Gray,
		Gray2,
		Gray4,
		Lcd,
		VerticalLcd,
		Bgra
	}

	public enum KerningMode
	{
		Default = 0,
		Unfitted,
		Unscaled
	}

	public enum StrokerLineCap
	{
		Butt = 0,
		Round,
		Square
	}

	public enum StrokerLineJoin
	{
		Round = 0,
		Bevel,
		MiterVariable,
		MiterFixed
	}

	/// <summary>
	/// A 26.6 fixed-point number (1/64 units), as FreeType gives pixel sizes and positions.
	/// </summary>
	public struct Fixed26Dot6
	{
		int value;

		public static Fixed26Dot6 FromRawValue(int value)
		{
			return new Fixed26Dot6 { value = value };
		}

		/// <summary>
		/// The raw 26.6 value, 64 per unit.
		/// </summary>
		public int Value { get { return value; } }

		public double ToDouble()
		{
			return value / 64.0;
		}

		public static implicit operator Fixed26Dot6(int value)
		{
			return FromRawValue(value << 6);
		}

		/// <summary>
		/// Rounds to the nearest 1/64.
		/// </summary>
		public static implicit operator Fixed26Dot6(double value)
		{
			return FromRawValue((int)Math.Round(value * 64.0));
		}

		public override string ToString()
		{
			return ToDouble().ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// A 16.16 fixed-point number (1/65536 units).
	/// </summary>
	public struct Fixed16Dot16
	{
		int value;

		public int Value { get { return value; } }

		public static implicit operator Fixed16Dot16(int value)
		{
			return new Fixed16Dot16 { value = value << 16 };
		}

		public static implicit operator Fixed16Dot16(double value)
		{
			return new Fixed16Dot16 { value = (int)Math.Round(value * 65536.0) };
		}
	}

	public struct FTVector26Dot6
	{
		public FTVector26Dot6(Fixed26Dot6 x, Fixed26Dot6 y)
		{
			X = x;
			Y = y;
		}

		public Fixed26Dot6 X;
		public Fixed26Dot6 Y;

		internal FTVector26Dot6(FTNative.FT_Vector vector)
		{
			X = Fixed26Dot6.FromRawValue((int)vector.x);
			Y = Fixed26Dot6.FromRawValue((int)vector.y);
		}

		internal FTNative.FT_Vector ToNative()
		{
			return new FTNative.FT_Vector { x = new IntPtr(X.Value), y = new IntPtr(Y.Value) };
		}
	}

	/// <summary>
	/// A box in font units (FT_BBox), y up.
	/// </summary>
	public struct BBox
	{
		public BBox(int left, int bottom, int right, int top)
		{
			Left = left;
			Bottom = bottom;
			Right = right;
			Top = top;
		}

		public int Left;
		public int Bottom;
		public int Right;
		public int Top;
	}

	/// <summary>
	/// A FreeType library instance; faces and strokers are made from it and must be disposed
	/// before it.
	/// </summary>
	public sealed class Library : IDisposable
	{
		internal IntPtr Reference;

		public Library()
		{
			FTNative.Check(FTNative.FT_Init_FreeType(out Reference));
		}

		public bool IsDisposed { get { return Reference == IntPtr.Zero; } }

		public void Dispose()
		{
			if (Reference == IntPtr.Zero)
				return;
			FTNative.FT_Done_FreeType(Reference);
			Reference = IntPtr.Zero;
		}
	}

	/// <summary>
	/// One font face of a font file. Sizes are set with SetCharSize or SetPixelSizes before glyphs
	/// are loaded into the Glyph slot.
	/// </summary>
	public sealed class Face : IDisposable
	{
		IntPtr reference;
		GCHandle memory;
		GlyphSlot glyph;

		/// <summary>
		/// Opens a face of a font file; faceIndex 0 is the first face.
		/// </summary>
		public Face(Library library, string path, int faceIndex = 0)
		{
			FTNative.Check(FTNative.FT_New_Face(library.Reference, NativeUtf8.Encode(path), new IntPtr(faceIndex), out reference));
		}

		/// <summary>
		/// Opens a face of a font file held in memory. The array stays pinned until Dispose, as
		/// FreeType reads from it while the face lives.
		/// </summary>
		public Face(Library library, byte[] file, int faceIndex = 0)
		{
			memory = GCHandle.Alloc(file, GCHandleType.Pinned);
			Error error = FTNative.FT_New_Memory_Face(library.Reference, memory.AddrOfPinnedObject(), new IntPtr(file.Length), new IntPtr(faceIndex), out reference);
			if (error != Error.Ok)
			{
				memory.Free();
				throw new FreeTypeException(error);
			}
		}

		FTNative.FT_FaceRec Record
		{
			get { return (FTNative.FT_FaceRec)Marshal.PtrToStructure(reference, typeof(FTNative.FT_FaceRec)); }
		}

		/// <summary>
		/// Font units per EM square (0 for bitmap-only faces).
		/// </summary>
		public ushort UnitsPerEM { get { return Record.units_per_EM; } }

		/// <summary>
		/// Typographic ascender in font units.
		/// </summary>
		public short Ascender { get { return Record.ascender; } }

		/// <summary>
		/// Typographic descender in font units, negative below the baseline.
		/// </summary>
		public short Descender { get { return Record.descender; } }

		/// <summary>
		/// Baseline-to-baseline distance in font units.
		/// </summary>
		public short Height { get { return Record.height; } }

		/// <summary>
		/// The box around every glyph of the face, in font units.
		/// </summary>
		public BBox BBox
		{
			get
			{
				var record = Record;
				return new BBox((int)record.bbox_xMin, (int)record.bbox_yMin, (int)record.bbox_xMax, (int)record.bbox_yMax);
			}
		}

		public bool HasKerning
		{
			get { return (Record.face_flags.ToInt64() & FTNative.FT_FACE_FLAG_KERNING) != 0; }
		}

		/// <summary>
		/// The slot that LoadGlyph fills.
		/// </summary>
		public GlyphSlot Glyph
		{
			get
			{
				if (glyph == null)
					glyph = new GlyphSlot(Record.glyph);
				return glyph;
			}
		}

		/// <summary>
		/// A width of 0 takes the height; resolutions in dpi (at 72 dpi one point is one pixel).
		/// </summary>
		public void SetCharSize(Fixed26Dot6 width, Fixed26Dot6 height, uint horizontalResolution, uint verticalResolution)
		{
			FTNative.Check(FTNative.FT_Set_Char_Size(reference, new IntPtr(width.Value), new IntPtr(height.Value), horizontalResolution, verticalResolution));
		}

		public void SetPixelSizes(uint width, uint height)
		{
			FTNative.Check(FTNative.FT_Set_Pixel_Sizes(reference, width, height));
		}

		/// <summary>
		/// The glyph index of a Unicode code point; 0 when the face has no glyph for it.
		/// </summary>
		public uint GetCharIndex(uint charCode)
		{
			return FTNative.FT_Get_Char_Index(reference, new UIntPtr(charCode));
		}

		public void LoadGlyph(uint glyphIndex, LoadFlags flags, LoadTarget target)
		{
			FTNative.Check(FTNative.FT_Load_Glyph(reference, glyphIndex, (int)flags | (int)target));
		}

		/// <summary>
		/// The kerning between two glyph indices, in 26.6 pixels at the current size (font units
		/// with KerningMode.Unscaled); zero when the face has no kerning.
		/// </summary>
		public FTVector26Dot6 GetKerning(uint leftGlyph, uint rightGlyph, KerningMode mode)
		{
			FTNative.FT_Vector kerning;
			FTNative.Check(FTNative.FT_Get_Kerning(reference, leftGlyph, rightGlyph, (uint)mode, out kerning));
			return new FTVector26Dot6(kerning);
		}

		public void Dispose()
		{
			if (reference == IntPtr.Zero)
				return;
			FTNative.FT_Done_Face(reference);
			reference = IntPtr.Zero;
			glyph = null;
			if (memory.IsAllocated)
				memory.Free();
		}
	}

	/// <summary>
	/// The glyph slot of a face; its values describe the glyph loaded last.
	/// </summary>
	public sealed class GlyphSlot
	{
		readonly IntPtr reference;

		internal GlyphSlot(IntPtr reference)
		{
			this.reference = reference;
		}

		FTNative.FT_GlyphSlotRec Record
		{
			get { return (FTNative.FT_GlyphSlotRec)Marshal.PtrToStructure(reference, typeof(FTNative.FT_GlyphSlotRec)); }
		}

		public GlyphMetrics Metrics { get { return new GlyphMetrics(Record.metrics); } }

		/// <summary>
		/// The pen advance in 26.6 pixels.
		/// </summary>
		public FTVector26Dot6 Advance { get { return new FTVector26Dot6(Record.advance); } }

		/// <summary>
		/// The rendered bitmap; empty until the glyph is rendered.
		/// </summary>
		public FTBitmap Bitmap { get { return new FTBitmap(Record.bitmap); } }

		/// <summary>
		/// Pixels from the pen position to the bitmap's left edge.
		/// </summary>
		public int BitmapLeft { get { return Record.bitmap_left; } }

		/// <summary>
		/// Pixels from the baseline up to the bitmap's top row.
		/// </summary>
		public int BitmapTop { get { return Record.bitmap_top; } }

		public void RenderGlyph(RenderMode mode)
		{
			FTNative.Check(FTNative.FT_Render_Glyph(reference, mode));
		}

		/// <summary>
		/// A copy of the loaded glyph that outlives the next load; dispose it.
		/// </summary>
		public Glyph GetGlyph()
		{
			IntPtr glyph;
			FTNative.Check(FTNative.FT_Get_Glyph(reference, out glyph));
			return new Glyph(glyph);
		}
	}

	/// <summary>
	/// Metrics of a loaded glyph in 26.6 pixels (font units when loaded with NoScale).
	/// </summary>
	public sealed class GlyphMetrics
	{
		internal GlyphMetrics(FTNative.FT_Glyph_Metrics metrics)
		{
			Width = Fixed26Dot6.FromRawValue((int)metrics.width);
			Height = Fixed26Dot6.FromRawValue((int)metrics.height);
			HorizontalBearingX = Fixed26Dot6.FromRawValue((int)metrics.horiBearingX);
			HorizontalBearingY = Fixed26Dot6.FromRawValue((int)metrics.horiBearingY);
			HorizontalAdvance = Fixed26Dot6.FromRawValue((int)metrics.horiAdvance);
		}

		public Fixed26Dot6 Width { get; private set; }
		public Fixed26Dot6 Height { get; private set; }
		public Fixed26Dot6 HorizontalBearingX { get; private set; }
		public Fixed26Dot6 HorizontalBearingY { get; private set; }
		public Fixed26Dot6 HorizontalAdvance { get; private set; }
	}

	/// <summary>
	/// A rendered bitmap. Buffer points into the memory of the slot or glyph it came from and is
	/// valid while that lives unchanged; rows are Pitch bytes apart (negative when stored bottom-up).
	/// </summary>
	public sealed class FTBitmap
	{
		internal FTBitmap(FTNative.FT_Bitmap bitmap)
		{
			Rows = (int)bitmap.rows;
			Width = (int)bitmap.width;
			Pitch = bitmap.pitch;
			Buffer = bitmap.buffer;
			PixelMode = (PixelMode)bitmap.pixel_mode;
		}

		public int Rows { get; private set; }
		public int Width { get; private set; }
		public int Pitch { get; private set; }
		public IntPtr Buffer { get; private set; }
		public PixelMode PixelMode { get; private set; }
	}

	/// <summary>
	/// A glyph image of its own (outline or bitmap), made by GlyphSlot.GetGlyph.
	/// </summary>
	public class Glyph : IDisposable
	{
		internal IntPtr Reference;

		internal Glyph(IntPtr reference)
		{
			Reference = reference;
		}

		/// <summary>
		/// Returns the stroked outline. With destroy true this glyph is freed and the result takes
		/// its place; with false this glyph stays and the result is a new glyph.
		/// </summary>
		public Glyph Stroke(Stroker stroker, bool destroy)
		{
			IntPtr glyph = Reference;
			FTNative.Check(FTNative.FT_Glyph_Stroke(ref glyph, stroker.Reference, (byte)(destroy ? 1 : 0)));
			if (destroy)
			{
				Reference = glyph;
				return this;
			}
			return new Glyph(glyph);
		}

		/// <summary>
		/// Renders the outline into a bitmap glyph, moved by origin. With destroy true this glyph
		/// becomes the bitmap glyph; with false this glyph stays and a new one is returned. A
		/// glyph that is a bitmap already is returned unchanged.
		/// </summary>
		public Glyph ToBitmap(RenderMode renderMode, FTVector26Dot6 origin, bool destroy)
		{
			IntPtr glyph = Reference;
			var nativeOrigin = origin.ToNative();
			FTNative.Check(FTNative.FT_Glyph_To_Bitmap(ref glyph, renderMode, ref nativeOrigin, (byte)(destroy ? 1 : 0)));
			if (destroy || glyph == Reference)
			{
				Reference = glyph;
				return this;
			}
			return new Glyph(glyph);
		}

		/// <summary>
		/// The bitmap glyph takes over the native glyph (which must be a bitmap, see ToBitmap);
		/// this wrapper is empty afterwards and disposing it does nothing.
		/// </summary>
		public BitmapGlyph ToBitmapGlyph()
		{
			uint format = (uint)Marshal.ReadInt32(Reference, 2 * IntPtr.Size);
			if (format != FTNative.FT_GLYPH_FORMAT_BITMAP)
				throw new InvalidOperationException("The glyph is not a bitmap; call ToBitmap first.");
			var bitmapGlyph = new BitmapGlyph(Reference);
			Reference = IntPtr.Zero;
			return bitmapGlyph;
		}

		public void Dispose()
		{
			if (Reference == IntPtr.Zero)
				return;
			FTNative.FT_Done_Glyph(Reference);
			Reference = IntPtr.Zero;
		}
	}

	/// <summary>
	/// A glyph rendered to a bitmap, placed Left pixels right of and Top pixels above the origin.
	/// </summary>
	public sealed class BitmapGlyph : IDisposable
	{
		IntPtr reference;

		internal BitmapGlyph(IntPtr reference)
		{
			this.reference = reference;
		}

		FTNative.FT_BitmapGlyphRec Record
		{
			get { return (FTNative.FT_BitmapGlyphRec)Marshal.PtrToStructure(reference, typeof(FTNative.FT_BitmapGlyphRec)); }
		}

		public int Left { get { return Record.left; } }

		public int Top { get { return Record.top; } }

		/// <summary>
		/// Valid until this glyph is disposed.
		/// </summary>
		public FTBitmap Bitmap { get { return new FTBitmap(Record.bitmap); } }

		public void Dispose()
		{
			if (reference == IntPtr.Zero)
				return;
			FTNative.FT_Done_Glyph(reference);
			reference = IntPtr.Zero;
		}
	}

	/// <summary>
	/// Draws the border of outlines (Glyph.Stroke).
	/// </summary>
	public sealed class Stroker : IDisposable
	{
		internal IntPtr Reference;

		public Stroker(Library library)
		{
			FTNative.Check(FTNative.FT_Stroker_New(library.Reference, out Reference));
		}

		/// <summary>
		/// radius is the border width in 26.6 pixels (64 per pixel); miterLimit matters only for
		/// the miter joins.
		/// </summary>
		public void Set(int radius, StrokerLineCap lineCap, StrokerLineJoin lineJoin, Fixed16Dot16 miterLimit)
		{
			FTNative.FT_Stroker_Set(Reference, new IntPtr(radius), lineCap, lineJoin, new IntPtr(miterLimit.Value));
		}

		public void Dispose()
		{
			if (Reference == IntPtr.Zero)
				return;
			FTNative.FT_Stroker_Done(Reference);
			Reference = IntPtr.Zero;
		}
	}
}

// The callers import these SharpFont namespaces; nothing of them is called.
// A namespace is seen in a referenced assembly only through a type in it, hence the empty marker classes.
namespace SharpFont.PostScript { internal static class NamespaceMarker { } }
namespace SharpFont.Cache { internal static class NamespaceMarker { } }
namespace SharpFont.TrueType { internal static class NamespaceMarker { } }
namespace SharpFont.Bdf { internal static class NamespaceMarker { } }
namespace SharpFont.MultipleMasters { internal static class NamespaceMarker { } }
namespace SharpFont.Type1 { internal static class NamespaceMarker { } }
