/*
 * Gives the storage size in bits of one pixel for each listed XNA surface format, for example 32
 * for Color and 128 for Vector4's four 32-bit floats.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection.Emit;
using System.IO.Compression;
using Microsoft.Xna.Framework.Graphics;

using Brivizo.Collections;
using Brivizo.DotNet;
using Brivizo.Audio;
using Brivizo.Gif;
using Brivizo.SafeMarshal;

namespace Brivizo {
	internal static class SurfaceFormatExtensions {
		public static int GetBitsPerPixel(this SurfaceFormat format) {
			switch (format) {
				case SurfaceFormat.Color: return 32;
				case SurfaceFormat.Bgr565: return 16;
				case SurfaceFormat.Bgra5551: return 16;
				case SurfaceFormat.Bgra4444: return 16;
				case SurfaceFormat.NormalizedByte2: return 16;
				case SurfaceFormat.NormalizedByte4: return 32;
				case SurfaceFormat.Rgba1010102: return 32;
				case SurfaceFormat.Rg32: return 32;
				case SurfaceFormat.Rgba64: return 64;
				case SurfaceFormat.Alpha8: return 8;
				case SurfaceFormat.Single: return 32;
				case SurfaceFormat.Vector2: return 64;
				case SurfaceFormat.Vector4: return 128;
				case SurfaceFormat.HalfSingle: return 16;
				case SurfaceFormat.HalfVector2: return 32;
				case SurfaceFormat.HalfVector4: return 64;
				case SurfaceFormat.ColorBgraEXT: return 32;
				// Any unlisted format reports 0, so size math based on this result gives zero
				// bytes for it.
				default: return 0;
			}
		}
	}
}
