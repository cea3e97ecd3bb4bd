/*
 * Reads and writes Targa images as CanvasPixelData, handling only uncompressed and
 * run-length-encoded true-colour images at 24 or 32 bits. FromData parses the little-endian header
 * and skips the ID field and any colour map. It then hands off to a plain or RLE pixel reader,
 * which walks rows in the order set by the header's screen origin; GetXYStartEnd turns that origin
 * into start points and steps. Saving writes an 18-byte header with no ID or colour map and a
 * bottom-left origin, then rows from bottom to top, either raw or as packets built with
 * GetRunLength and MatchesNext. Channels are stored in the file as blue, green, red, alpha and in
 * the canvas as indices 2, 1, 0, 3.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brivizo.Targa {
	public static class TargaImage {
		/// <summary>
		/// High bit of a packet header byte: set for a repeat packet and clear for a literal one.
		/// The low seven bits hold the run length minus one, so a run spans 1 to 128 pixels. The
		/// writer also uses this value, 128, as its longest run.
		/// </summary>
		const int rleBit = 0b1000_0000;
		/// <summary>
		/// Bits 4 and 5 of the image descriptor byte; shifted down by 4 they give a value from 0 to
		/// 3, read as TGAScreenOrigin.
		/// </summary>
		const int screenOriginMask = 0b0011_0000;

		/// <summary>
		/// Reads the whole stream into BinaryData first, then decodes it as FromData does.
		/// </summary>
		public static CanvasPixelData FromStream(System.IO.Stream stream) {
			return FromData(stream.ToBinaryData());
		}

		public static CanvasPixelData FromData(BinaryData data) {
			// The header is little-endian; the caller's byte order is put back in the finally
			// block on every exit, exceptions included.
			var prevEndian = data.Endian;
			data.Endian = Endian.Little;
			try {
				var idLength = data.ReadByte();
				var colorMapType = (TGAColorMapType)data.ReadByte();
				byte type = data.ReadByte();
				// Undefined type values and 0x08 are refused before any decoding; defined types
				// other than the two true-colour ones reach the NotImplementedException below
				// instead.
				if(!EnumHelper.IsDefined<TGADataType>((int)type) || type == 0x08) {
					throw new System.IO.InvalidDataException("Invalid targa data type value, file was not a valid targa file.");
				}
				var dataType = (TGADataType)type;
				// A NoData file yields an empty 0 by 0 canvas without reading further.
				if(dataType == TGADataType.NoData) {
					data.Endian = prevEndian;
					return new CanvasPixelData(0, 0, 0);
				}
				switch(dataType) {
					case TGADataType.RGB :
					case TGADataType.RLERGB : {
						// RLERGB differs from RGB by the RLECompressed flag bit, so this picks the
						// packet reader.
						var rle = dataType.HasFlag(TGADataType.RLECompressed);
						// ColorMapSpec
						var colorMapLength = 0;
						// Only the colour map's size is needed, so that it can be skipped later.
						// The first-entry index is skipped, then the entry count times bytes per
						// entry is taken; for example, 256 entries of 24 bits give 768 bytes. An
						// entry size other than 15, 16, 24 or 32 makes BytesPerPixel throw.
						if(colorMapType == TGAColorMapType.ColorMapped) {
							data.Seek(2);
							var numEntries = data.ReadUInt16();
							var entrySize = BytesPerPixel(data.ReadByte());
							colorMapLength = numEntries * entrySize;
						} else {
							// Without a colour map, all five colour map specification bytes are
							// skipped.
							data.Seek(5);
						}
						// Image Specification
						data.Seek(2); // X Origin
						data.Seek(2); // Y Origin
						var width = data.ReadUInt16();
						var height = data.ReadUInt16();
						var bitDepth = data.ReadByte();
						// Only 24 and 32 bits per pixel are decoded; any other depth raises
						// InvalidDataException.
						switch(bitDepth) {
							case 24:
							case 32: {
								// The descriptor byte is the last header field, so the ID field
								// and then the colour map follow it; both are skipped in that
								// order to reach the pixels.
								var origin = (TGAScreenOrigin)((data.ReadByte() & screenOriginMask) >> 4);
								data.Seek(idLength);
								data.Seek(colorMapLength);
								var output = new CanvasPixelData(width, height, 0);
								if(rle) {
									ReadPixelDataRLE(data, output, bitDepth, origin);
								} else {
									ReadPixelData(data, output, bitDepth, origin);
								}
								return output;
							}
							default : throw new System.IO.InvalidDataException(string.Format("Invalid bit depth {0}, bit depth unsupported (only 24 and 32 bit supported) or file was not a valid targa file.", bitDepth));
						}
					}
					// Covers every defined type other than RGB, RLERGB and NoData.
					default : throw new NotImplementedException(string.Format("Can't load targa images of type {0}.", EnumExtensions.GetName<TGADataType>(dataType)));
				}
			} finally {
				data.Endian = prevEndian;
			}
		}

		/// <summary>
		/// Decodes packets until the data runs out or the row index leaves the image on the side
		/// the origin moves toward. x and y carry over between packets, so a run may continue onto
		/// the next row: when x leaves 0..Width-1, it is reset to xStart and y moves by yStep
		/// before the next pixel is stored. For example, header 0x83 is a repeat packet of 4 copies
		/// of one colour, and 0x05 is a literal packet of 6 pixels, each read from the data.
		/// </summary>
		static void ReadPixelDataRLE(BinaryData data, CanvasPixelData pixelData, int bitDepth, TGAScreenOrigin origin) {
			var bytesPerPixel = BytesPerPixel(bitDepth);
			int xStart, xEnd, xStep, yStart, yEnd, yStep;
			GetXYStartEnd(pixelData, origin, out xStart, out xEnd, out xStep, out yStart, out yEnd, out yStep);
			var x = xStart;
			var y = yStart;
			while(!EndOfData(data, pixelData, y, origin)) {
				var opcode = data.ReadByte();
				var rle = (opcode & rleBit) != 0;
				var runCount = (opcode & ~rleBit) + 1;
				if(rle) {
					// A repeat packet whose value ends exactly at the end of the data is still
					// decoded.
					if(data.Location + bytesPerPixel > data.Length) {
						return;
					}
					var b = data.ReadByte();
					var g = data.ReadByte();
					var r = data.ReadByte();
					// Repeat packets without an alpha byte get full opacity.
					var a = (byte)0xFF;
					if(bytesPerPixel > 3) {
						a = data.ReadByte();
					}

					for(var i = 0 ; i < runCount ; i++) {
						if(x >= pixelData.Width || x < 0) {
							x = xStart;
							y += yStep;
						}
						// If the wrap above pushes y past the last row to be read, decoding ends
						// here and the rest of the run is dropped.
						if(y < 0 || y >= pixelData.Height) {
							return;
						}
						pixelData[x, y, 0] = r;
						pixelData[x, y, 1] = g;
						pixelData[x, y, 2] = b;
						pixelData[x, y, 3] = a;
						x += xStep;
					}
				} else {
					for(var i = 0 ; i < runCount ; i++) {
						if(x >= pixelData.Width || x < 0) {
							x = xStart;
							y += yStep;
						}
						// Literal pixels check EndOfData for each pixel, since each one consumes
						// data bytes.
						if(EndOfData(data, pixelData, y, origin)) {
							return;
						}
						if(data.Location + bytesPerPixel > data.Length) {
							return;
						}
						pixelData[x, y, 2] = data.ReadByte();
						pixelData[x, y, 1] = data.ReadByte();
						pixelData[x, y, 0] = data.ReadByte();
						// In 24-bit RLE literal packets the alpha channel is set to 0xFF, as in
						// repeat packets.
						if(bytesPerPixel > 3) {
							pixelData[x, y, 3] = data.ReadByte();
						} else {
							pixelData[x, y, 3] = 0xFF;
						}
						x += xStep;
					}
				}
			}
		}

		/// <summary>
		/// The attribute supplies a script expression for the same check, so both must be changed
		/// together.
		/// </summary>
		[InlineCode("({data}.location >= {data}.length || ({origin} === 2 || {origin} === 3 ? {y} >= {pixelData}.height : {y} < 0))")]
		static bool EndOfData(BinaryData data, CanvasPixelData pixelData, int y, TGAScreenOrigin origin) {
			if(data.Location < data.Length) {
				switch(origin) {
					case TGAScreenOrigin.TopLeft :
					case TGAScreenOrigin.TopRight : return y >= pixelData.Height;
					default: return y < 0;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads an uncompressed image in origin order; each loop ends when its index leaves
		/// 0..size-1, so the end values from GetXYStartEnd are not needed. With truncated data, the
		/// pixels not yet reached keep the values the canvas was created with.
		/// </summary>
		static void ReadPixelData(BinaryData data, CanvasPixelData pixelData, int bitDepth, TGAScreenOrigin origin) {
			var bytesPerPixel = BytesPerPixel(bitDepth);
			int xStart, xEnd, xStep, yStart, yEnd, yStep;
			GetXYStartEnd(pixelData, origin, out xStart, out xEnd, out xStep, out yStart, out yEnd, out yStep);
			for(var y = yStart ; y >= 0 && y < pixelData.Height ; y += yStep) {
				for(var x = xStart ; x >= 0 && x < pixelData.Width ; x += xStep) {
					if(data.Location + bytesPerPixel > data.Length) {
						return;
					}
					pixelData[x, y, 2] = data.ReadByte();
					pixelData[x, y, 1] = data.ReadByte();
					pixelData[x, y, 0] = data.ReadByte();
					pixelData[x, y, 3] = bytesPerPixel > 3 ? data.ReadByte() : (byte)0xFF;
				}
			}
		}

		/// <summary>
		/// Turns the screen origin into the first pixel and the step along each axis. The default
		/// case handles BottomLeft and any other value, so such rows are read bottom-up, left to
		/// right. For a 4 by 3 BottomRight image, x starts at 3 stepping -1 and y at 2 stepping -1.
		/// </summary>
		static void GetXYStartEnd(CanvasPixelData pixelData, TGAScreenOrigin origin, out int xStart, out int xEnd, out int xStep, out int yStart, out int yEnd, out int yStep) {
			switch(origin) {
				case TGAScreenOrigin.BottomLeft : 
				default : {
					xStart = 0;
					xEnd = pixelData.Width - 1;
					xStep = 1;
					yStart = pixelData.Height - 1;
					yEnd = 0;
					yStep = -1;
					return;
				}
				case TGAScreenOrigin.BottomRight : {
					xStart = pixelData.Width - 1;
					xEnd = 0;
					xStep = -1;
					yStart = pixelData.Height - 1;
					yEnd = 0;
					yStep = -1;
					return;
				}
				case TGAScreenOrigin.TopLeft : {
					xStart = 0;
					xEnd = pixelData.Width - 1;
					xStep = 1;
					yStart = 0;
					yEnd = pixelData.Height - 1;
					yStep = 1;
					return;
				}
				case TGAScreenOrigin.TopRight : {
					xStart = pixelData.Width - 1;
					xEnd = 0;
					xStep = -1;
					yStart = 0;
					yEnd = pixelData.Height - 1;
					yStep = 1;
					return;
				}
			}
		}

		/// <summary>
		/// Converts bits per pixel to bytes, with 15-bit colour still taking 2 bytes; used for both
		/// pixel depths and colour-map entry sizes.
		/// </summary>
		static int BytesPerPixel(int bitDepth) {
			switch(bitDepth) {
				case 16 : 
				case 15 : return 2;
				case 24 : return 3;
				case 32 : return 4;
				default : throw new NotImplementedException(string.Format("Unsupported targa bit depth {0}.", bitDepth));
			}
		}

		/// <summary>
		/// Each stream overload wraps its target in a little-endian writer and delegates to the
		/// IBinaryWriter version; the using block disposes the writer once the image is written.
		/// </summary>
		public static void SaveToStream(CanvasPixelData pixelData, System.IO.Stream stream, TGADataType type, bool includeAlpha) {
			using(var binWriter = new BinDataStreamWriter(stream, Endian.Little, true)) {
				SaveToStream(pixelData, (IBinaryWriter)binWriter, type, includeAlpha);
			}
		}

		public static void SaveToStream(CanvasPixelData pixelData, BinaryStream stream, TGADataType type, bool includeAlpha) {
			using(var binWriter = new BinDataStreamWriter(stream, Endian.Little, true)) {
				SaveToStream(pixelData, (IBinaryWriter)binWriter, type, includeAlpha);
			}
		}

		public static void SaveToStream(CanvasPixelData pixelData, IBinaryStream stream, TGADataType type, bool includeAlpha) {
			// The stream is cast to BinaryStream, so any other IBinaryStream implementation throws
			// InvalidCastException here.
			using(var binWriter = new BinDataStreamWriter((BinaryStream)stream, Endian.Little, true)) {
				SaveToStream(pixelData, (IBinaryWriter)binWriter, type, includeAlpha);
			}
		}

		/// <summary>
		/// Writes an 18-byte header, then the pixels. The descriptor's origin bits stay 0, marking
		/// bottom-left, which matches the bottom-up row order of both pixel writers; its low bits
		/// give 8 alpha bits when alpha is included. Width and height are cut to 16 bits by the
		/// casts.
		/// </summary>
		public static void SaveToStream(CanvasPixelData pixelData, IBinaryWriter binWriter, TGADataType type, bool includeAlpha) {
			// ID Length
			binWriter.WriteByte(0);
			// Colour Map Type (no colour map)
			binWriter.WriteByte(0);
			switch(type) {
				case TGADataType.RGB :
				case TGADataType.RLERGB : {
					// Image Type
					binWriter.WriteByte((byte)type);
					// Colour Map Specification
					binWriter.Write(new byte[5], 0, 5);
					// X Origin
					binWriter.WriteUInt16(0);
					// Y Origin
					binWriter.WriteUInt16(0);
					// Image Width
					binWriter.WriteUInt16((ushort)pixelData.Width);
					// Image Height
					binWriter.WriteUInt16((ushort)pixelData.Height);
					// Pixel Depth
					binWriter.WriteByte(includeAlpha ? (byte)32 : (byte)24);
					// Image Descriptor
					binWriter.WriteByte(includeAlpha ? (byte)8 : (byte)0);
					// Image Pixels
					if(type.HasFlag(TGADataType.RLECompressed)) {
						WritePixelDataRLE(pixelData, binWriter, includeAlpha);
					} else {
						WritePixelData(pixelData, binWriter, includeAlpha);
					}
					binWriter.Stream.Flush();
					break;
				}
				default : throw new NotImplementedException(string.Format("Can't save targa images of type {0}.", EnumExtensions.GetName<TGADataType>(type)));
			}
		}

		/// <summary>
		/// Encodes each row from bottom to top and left to right. Packets never cross a row,
		/// because x resets to 0 and y moves up only when x reaches Width. For a row A A A B: at x
		/// 0 the next pixel matches, so a repeat run of 3 is written with header 0x82 and one
		/// colour; x 3 is the last pixel, so a literal packet of 1 follows with header 0x00.
		/// </summary>
		static void WritePixelDataRLE(CanvasPixelData pixelData, IBinaryWriter writer, bool includeAlpha) {
			int x = 0, y = pixelData.Height - 1;
			while(y >= 0) {
				bool rle;
				if(x == pixelData.Width - 1) {
					// Last pixel must always be a raw packet.
					rle = false;
				} else if(
					pixelData[x, y, 0] != pixelData[x + 1, y, 0] ||
					pixelData[x, y, 1] != pixelData[x + 1, y, 1] ||
					pixelData[x, y, 2] != pixelData[x + 1, y, 2] ||
					(includeAlpha && pixelData[x, y, 3] != pixelData[x + 1, y, 3])
				) {
					rle = false;
				} else {
					rle = true;
				}
				var length = GetRunLength(pixelData, x, y, includeAlpha, rle);
				// Runs are at most 128 long, so length - 1 fits the low seven bits; a repeat of
				// 128, for example, gives 0xFF.
				var opcode = rle ? (length - 1) | rleBit : length - 1;
				writer.WriteByte((byte)opcode);
				if(rle) {
					writer.WriteByte(pixelData[x, y, 2]);
					writer.WriteByte(pixelData[x, y, 1]);
					writer.WriteByte(pixelData[x, y, 0]);
					if(includeAlpha) {
						writer.WriteByte(pixelData[x, y, 3]);
					}
					x += length;
				} else {
					for(var i = 0 ; i < length ; i++) {
						writer.WriteByte(pixelData[x, y, 2]);
						writer.WriteByte(pixelData[x, y, 1]);
						writer.WriteByte(pixelData[x, y, 0]);
						if(includeAlpha) {
							writer.WriteByte(pixelData[x, y, 3]);
						}
						x++;
					}
				}
				if(x >= pixelData.Width) {
					x = 0;
					y--;
				}
			}
		}

		/// <summary>
		/// Counts how far the run reaches from x along the row: matching neighbours for a repeat
		/// run, differing neighbours for a literal one, stopping at the row end or at 128 pixels.
		/// For a row A B C C, a literal run from x 0 counts 3, since A differs from B and B from C,
		/// but the first C matches the second. The second C then goes out alone as the row's last
		/// pixel.
		/// </summary>
		static int GetRunLength(CanvasPixelData pixelData, int x, int y, bool includeAlpha, bool rle) {
			var count = 1;
			if(rle) {
				while(x + 1 < pixelData.Width && MatchesNext(pixelData, x, y, includeAlpha)) {
					count++;
					if(count == rleBit) {
						return count;
					}
					x++;
				}
			} else {
				while(x + 1 < pixelData.Width && !MatchesNext(pixelData, x, y, includeAlpha)) {
					count++;
					if(count == rleBit) {
						return count;
					}
					x++;
				}
			}
			return count;
		}

		/// <summary>
		/// Compares pixel x with x + 1 on row y; alpha counts only when it is written, so pixels
		/// differing only in alpha still form a run when alpha is left out.
		/// </summary>
		static bool MatchesNext(CanvasPixelData pixelData, int x, int y, bool includeAlpha) {
			return
				pixelData[x, y, 0] == pixelData[x + 1, y, 0] &&
				pixelData[x, y, 1] == pixelData[x + 1, y, 1] &&
				pixelData[x, y, 2] == pixelData[x + 1, y, 2] &&
				(!includeAlpha || pixelData[x, y, 3] == pixelData[x + 1, y, 3]);
		}

		/// <summary>
		/// Writes rows from the bottom one up, matching the bottom-left origin in the header, as B,
		/// G, R and optionally A.
		/// </summary>
		static void WritePixelData(CanvasPixelData pixelData, IBinaryWriter writer, bool includeAlpha) {
			for(var pY = pixelData.Height - 1 ; pY >= 0 ; pY--) {
				for(var pX = 0 ; pX < pixelData.Width ; pX++) {
					writer.WriteByte(pixelData[pX, pY, 2]);
					writer.WriteByte(pixelData[pX, pY, 1]);
					writer.WriteByte(pixelData[pX, pY, 0]);
					if(includeAlpha) {
						writer.WriteByte(pixelData[pX, pY, 3]);
					}
				}
			}
		}

		/// <summary>
		/// Encodes into an in-memory BinaryStream and returns its contents as BinaryData.
		/// </summary>
		public static BinaryData SaveToBinary(CanvasPixelData pixelData, TGADataType type, bool includeAlpha) {
			using(var stream = new BinaryStream()) {
				SaveToStream(pixelData, stream, type, includeAlpha);
				stream.Flush();
				return stream.ToBinary();
			}
		}
	}
}
