// Stand-in for the Atalasoft imaging library, namespace Atalasoft.Imaging.Codec: the registered
// decoders and the encoders for TIFF (through the served package BitMiracle.LibTiff.NET) and PNG
// (written here), 8 and 16 bits per channel, gray, RGB (48-bit) and RGBA (64-bit).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;
using BitMiracle.LibTiff.Classic;
using Atalasoft.Imaging.Memory;

namespace Atalasoft.Imaging.Codec
{
	public abstract class ImageDecoder
	{
		/// <summary>Whether the stream, read from its current position, holds this format.</summary>
		public abstract bool IsValidFormat(Stream Stream);

		/// <summary>Every frame of the stream, read from its current position.</summary>
		public abstract AtalaImage[] ReadFrames(Stream Stream);

		protected static byte[] Peek(Stream Stream, int Count)
		{
			var Bytes = new byte[Count];
			long Start = Stream.Position;
			int Read = 0, n;
			while (Read < Count && (n = Stream.Read(Bytes, Read, Count - Read)) > 0) Read += n;
			Stream.Position = Start;
			if (Read < Count) Array.Resize(ref Bytes, Read);
			return Bytes;
		}
	}

	public abstract class ImageEncoder
	{
		public abstract void Save(Stream Stream, AtalaImage Image);
	}

	/// <summary>The decoders ImageCollection asks in turn; TIFF and PNG are registered from the start.</summary>
	public static class RegisteredDecoders
	{
		/// <summary>
		/// This stub registers only TIFF and PNG decoders, while the Atalasoft library registers
		/// decoders for further formats such as JPEG and BMP.
		/// </summary>
		public static readonly List<ImageDecoder> Decoders = new List<ImageDecoder> { new TiffDecoder(), new PngDecoder() };
	}

	/// <summary>Row helpers shared by the codecs.</summary>
	internal static class Rows
	{
		/// <summary>Swaps the first and third sample of every pixel (RGB to BGR and back).</summary>
		public static void SwapRedBlue(byte[] Row, int BytesPerSample, int SamplesPerPixel, int Width)
		{
			int Pixel = BytesPerSample * SamplesPerPixel;
			for (int x = 0; x < Width; x++)
				for (int b = 0; b < BytesPerSample; b++)
				{
					int i = x * Pixel + b, j = x * Pixel + 2 * BytesPerSample + b;
					byte t = Row[i]; Row[i] = Row[j]; Row[j] = t;
				}
		}

		/// <summary>Reverses the byte order of each 16-bit sample.</summary>
		public static void Swap16(byte[] Row, int Length)
		{
			for (int i = 0; i + 1 < Length; i += 2) { byte t = Row[i]; Row[i] = Row[i + 1]; Row[i + 1] = t; }
		}

		/// <summary>Keeps the first Keep samples of each pixel of Samples samples.</summary>
		public static byte[] Select(byte[] Row, int BytesPerSample, int Samples, int Keep, int Width)
		{
			var Result = new byte[Width * BytesPerSample * Keep];
			for (int x = 0; x < Width; x++)
				Buffer.BlockCopy(Row, x * BytesPerSample * Samples, Result, x * BytesPerSample * Keep, BytesPerSample * Keep);
			return Result;
		}

		public static void Write(AtalaImage Image, int y, byte[] Row)
		{
			using (PixelAccessor Accessor = Image.PixelMemory.AcquirePixelAccessor())
			{
				byte[] Target = Accessor.AcquireScanline(y);
				Buffer.BlockCopy(Row, 0, Target, 0, Target.Length);
				Accessor.ReleaseScanline();
			}
		}

		public static byte[] Read(AtalaImage Image, int y)
		{
			using (PixelAccessor Accessor = Image.PixelMemory.AcquirePixelAccessor())
			{
				byte[] Row = (byte[])Accessor.AcquireScanline(y).Clone();
				Accessor.ReleaseScanline();
				return Row;
			}
		}

		/// <summary>Samples per pixel, bits per sample and whether the samples are colour (BGR order).</summary>
		public static void Layout(PixelFormat Format, out int Samples, out int Bits, out bool Colour)
		{
			switch (Format)
			{
				case PixelFormat.Pixel1bppIndexed: Samples = 1; Bits = 1; Colour = false; return;
				case PixelFormat.Pixel8bppIndexed: Samples = 1; Bits = 8; Colour = false; return;
				case PixelFormat.Pixel16bppGrayscale: Samples = 1; Bits = 16; Colour = false; return;
				case PixelFormat.Pixel24bppBgr: Samples = 3; Bits = 8; Colour = true; return;
				case PixelFormat.Pixel48bppBgr: Samples = 3; Bits = 16; Colour = true; return;
				case PixelFormat.Pixel64bppBgra: Samples = 4; Bits = 16; Colour = true; return;
			}
			throw new ArgumentException("Unknown pixel format " + Format + ".");
		}

		/// <summary>The format of gray (1 sample) or colour (3 or 4 samples) data.</summary>
		public static PixelFormat FormatOf(int Samples, int Bits)
		{
			if (Samples == 1) return Bits == 16 ? PixelFormat.Pixel16bppGrayscale : PixelFormat.Pixel8bppIndexed;
			if (Bits == 16) return Samples == 4 ? PixelFormat.Pixel64bppBgra : PixelFormat.Pixel48bppBgr;
			return PixelFormat.Pixel24bppBgr;
		}
	}

	/// <summary>Drops LibTiff's warnings (a new file has no header to read yet); errors are
	/// still reported.</summary>
	internal sealed class TiffWarningsQuiet : TiffErrorHandler
	{
		public override void WarningHandler(Tiff tif, string method, string format, params object[] args) { }
		public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) { }
	}

	/// <summary>A TiffStream over the caller's stream that leaves it open.</summary>
	internal sealed class TiffStreamOpen : TiffStream
	{
		public override void Close(object clientData) { }
	}

	public class TiffDecoder : ImageDecoder
	{
		public override bool IsValidFormat(Stream Stream)
		{
			byte[] H = Peek(Stream, 4);
			return H.Length == 4 && ((H[0] == 'I' && H[1] == 'I' && (H[2] == 42 || H[2] == 43) && H[3] == 0) || (H[0] == 'M' && H[1] == 'M' && H[2] == 0 && (H[3] == 42 || H[3] == 43)));
		}

		public override AtalaImage[] ReadFrames(Stream Stream)
		{
			var Frames = new List<AtalaImage>();
			using (Tiff Tif = Tiff.ClientOpen("stream", "r", Stream, new TiffStreamOpen()))
			{
				if (Tif == null) throw new ImageException("TiffDecoder: not a readable TIFF stream.");
				do Frames.Add(ReadFrame(Tif)); while (Tif.ReadDirectory());
			}
			return Frames.ToArray();
		}

		private static int Field(Tiff Tif, TiffTag Tag)
		{
			FieldValue[] Value = Tif.GetFieldDefaulted(Tag);
			return Value == null ? 0 : Value[0].ToInt();
		}

		private static AtalaImage ReadFrame(Tiff Tif)
		{
			int Width = Field(Tif, TiffTag.IMAGEWIDTH), Height = Field(Tif, TiffTag.IMAGELENGTH);
			int Bits = Field(Tif, TiffTag.BITSPERSAMPLE), Samples = Field(Tif, TiffTag.SAMPLESPERPIXEL);
			var Photometric_ = (Photometric)Field(Tif, TiffTag.PHOTOMETRIC);
			var Planar = (PlanarConfig)Field(Tif, TiffTag.PLANARCONFIG);
			bool Gray = Photometric_ == Photometric.MINISBLACK || Photometric_ == Photometric.MINISWHITE;
			bool Rgb = Photometric_ == Photometric.RGB && Samples >= 3;
			AtalaImage Image;
			if ((Bits == 8 || Bits == 16) && Planar == PlanarConfig.CONTIG && (Gray || Rgb))
			{
				int Keep = Gray ? 1 : (Bits == 16 && Samples >= 4 ? 4 : 3);
				Image = new AtalaImage(Width, Height, Rows.FormatOf(Keep, Bits));
				var Buffer_ = new byte[Tif.ScanlineSize()];
				for (int y = 0; y < Height; y++)
				{
					if (!Tif.ReadScanline(Buffer_, y)) throw new ImageException("TiffDecoder: unable to read row " + y + ".");
					byte[] Row = Rows.Select(Buffer_, Bits / 8, Samples, Keep, Width);
					if (Photometric_ == Photometric.MINISWHITE)
						for (int i = 0; i < Row.Length; i++) Row[i] = (byte)~Row[i];
					if (!Gray) Rows.SwapRedBlue(Row, Bits / 8, Keep, Width);
					Rows.Write(Image, y, Row);
				}
			}
			else
			{	// any other layout (bilevel, palette, YCbCr, planar, ...) through the RGBA reader, 8 bits per channel
				// Bilevel, palette and other layouts come out as 24-bit BGR in this stub, while
				// the Atalasoft decoder keeps them in their own formats, such as Pixel1bppIndexed
				// for bilevel pages.
				Image = new AtalaImage(Width, Height, PixelFormat.Pixel24bppBgr);
				var Raster = new int[Width * Height];
				if (!Tif.ReadRGBAImageOriented(Width, Height, Raster, Orientation.TOPLEFT)) throw new ImageException("TiffDecoder: unable to read the image.");
				var Row = new byte[Width * 3];
				for (int y = 0; y < Height; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						int p = Raster[y * Width + x];
						Row[3 * x] = (byte)(p >> 16); Row[3 * x + 1] = (byte)(p >> 8); Row[3 * x + 2] = (byte)p;
					}
					Rows.Write(Image, y, Row);
				}
			}
			FieldValue[] XRes = Tif.GetField(TiffTag.XRESOLUTION), YRes = Tif.GetField(TiffTag.YRESOLUTION);
			if (XRes != null && YRes != null)
			{
				var Unit = (ResUnit)Field(Tif, TiffTag.RESOLUTIONUNIT);
				Image.Resolution = new Dpi(XRes[0].ToDouble(), YRes[0].ToDouble(), Unit == ResUnit.CENTIMETER ? ResolutionUnit.DotsPerCentimeter : ResolutionUnit.DotsPerInch);
			}
			return Image;
		}
	}

	/// <summary>Writes one uncompressed TIFF page in the image's own depth.</summary>
	public class TiffEncoder : ImageEncoder
	{
		public override void Save(Stream Stream, AtalaImage Image)
		{
			int Samples, Bits; bool Colour;
			Rows.Layout(Image.PixelFormat, out Samples, out Bits, out Colour);
			Tiff.SetErrorHandler(new TiffWarningsQuiet());
			using (Tiff Tif = Tiff.ClientOpen("stream", "w", Stream, new TiffStreamOpen()))
			{
				if (Tif == null) throw new ImageException("TiffEncoder: unable to write to the stream.");
				Tif.SetField(TiffTag.IMAGEWIDTH, Image.Width);
				Tif.SetField(TiffTag.IMAGELENGTH, Image.Height);
				Tif.SetField(TiffTag.BITSPERSAMPLE, Bits);
				Tif.SetField(TiffTag.SAMPLESPERPIXEL, Samples);
				Tif.SetField(TiffTag.PHOTOMETRIC, Colour ? Photometric.RGB : Photometric.MINISBLACK);
				Tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
				Tif.SetField(TiffTag.COMPRESSION, Compression.NONE);
				if (Samples == 4) Tif.SetField(TiffTag.EXTRASAMPLES, 1, new short[] { (short)ExtraSample.UNASSALPHA });
				Tif.SetField(TiffTag.ROWSPERSTRIP, Tif.DefaultStripSize(0));
				Dpi Resolution = Image.Resolution;
				double Scale = Resolution.Units == ResolutionUnit.PixelsPerMeter ? 0.01 : 1.0;
				Tif.SetField(TiffTag.XRESOLUTION, Resolution.X * Scale);
				Tif.SetField(TiffTag.YRESOLUTION, Resolution.Y * Scale);
				Tif.SetField(TiffTag.RESOLUTIONUNIT, Resolution.Units == ResolutionUnit.DotsPerInch ? ResUnit.INCH : ResUnit.CENTIMETER);
				for (int y = 0; y < Image.Height; y++)
				{
					byte[] Row = Rows.Read(Image, y);
					if (Colour) Rows.SwapRedBlue(Row, Bits / 8, Samples, Image.Width);
					if (!Tif.WriteScanline(Row, y)) throw new ImageException("TiffEncoder: unable to write row " + y + ".");
				}
				Tif.WriteDirectory();
			}
		}
	}

	/// <summary>PNG chunk and zlib helpers.</summary>
	internal static class Png
	{
		public static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] CrcTable_;

		public static uint Crc(byte[] Type, byte[] Data)
		{
			if (CrcTable_ == null)
			{
				var Table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					Table[n] = c;
				}
				CrcTable_ = Table;
			}
			uint Crc_ = 0xFFFFFFFFu;
			foreach (byte[] Part in new[] { Type, Data })
				foreach (byte b in Part) Crc_ = CrcTable_[(Crc_ ^ b) & 0xFF] ^ (Crc_ >> 8);
			return Crc_ ^ 0xFFFFFFFFu;
		}

		public static uint Adler32(byte[] Data)
		{
			uint a = 1, b = 0;
			foreach (byte d in Data) { a = (a + d) % 65521; b = (b + a) % 65521; }
			return (b << 16) | a;
		}

		public static void WriteUInt32(Stream Stream, uint Value)
		{
			Stream.WriteByte((byte)(Value >> 24)); Stream.WriteByte((byte)(Value >> 16));
			Stream.WriteByte((byte)(Value >> 8)); Stream.WriteByte((byte)Value);
		}

		public static uint ReadUInt32(byte[] Bytes, int Offset)
		{
			return (uint)(Bytes[Offset] << 24 | Bytes[Offset + 1] << 16 | Bytes[Offset + 2] << 8 | Bytes[Offset + 3]);
		}

		public static void WriteChunk(Stream Stream, string Type, byte[] Data)
		{
			byte[] TypeBytes = Encoding.ASCII.GetBytes(Type);
			WriteUInt32(Stream, (uint)Data.Length);
			Stream.Write(TypeBytes, 0, 4);
			Stream.Write(Data, 0, Data.Length);
			WriteUInt32(Stream, Crc(TypeBytes, Data));
		}
	}

	public class PngDecoder : ImageDecoder
	{
		public override bool IsValidFormat(Stream Stream)
		{
			byte[] H = Peek(Stream, 8);
			if (H.Length < 8) return false;
			for (int i = 0; i < 8; i++) if (H[i] != Png.Signature[i]) return false;
			return true;
		}

		public override AtalaImage[] ReadFrames(Stream Stream)
		{
			var All = new MemoryStream();
			Stream.CopyTo(All);
			byte[] Bytes = All.ToArray();
			int Width = 0, Height = 0, Depth = 0, ColourType = 0, Interlace = 0;
			byte[] Palette = null;
			Dpi? Resolution = null;
			var Idat = new MemoryStream();
			for (int p = 8; p + 8 <= Bytes.Length;)
			{
				int Length = (int)Png.ReadUInt32(Bytes, p);
				string Type = Encoding.ASCII.GetString(Bytes, p + 4, 4);
				int Data = p + 8;
				if (Type == "IHDR")
				{
					Width = (int)Png.ReadUInt32(Bytes, Data); Height = (int)Png.ReadUInt32(Bytes, Data + 4);
					Depth = Bytes[Data + 8]; ColourType = Bytes[Data + 9]; Interlace = Bytes[Data + 12];
				}
				else if (Type == "PLTE") { Palette = new byte[Length]; Array.Copy(Bytes, Data, Palette, 0, Length); }
				else if (Type == "pHYs" && Bytes[Data + 8] == 1)
					Resolution = new Dpi(Png.ReadUInt32(Bytes, Data) * 0.0254, Png.ReadUInt32(Bytes, Data + 4) * 0.0254, ResolutionUnit.DotsPerInch);
				else if (Type == "IDAT") Idat.Write(Bytes, Data, Length);
				else if (Type == "IEND") break;
				p = Data + Length + 4;
			}
			AtalaImage Image;
			// Interlaced PNGs and PNGs under 8 bits per sample likewise become 24-bit BGR here,
			// unlike the Atalasoft decoder, which keeps low-depth images in indexed formats.
			if (Interlace != 0 || Depth < 8 || (ColourType == 3 && Palette == null))
				Image = ReadThroughGdi(Bytes);
			else
				Image = Decode(Idat.ToArray(), Width, Height, Depth, ColourType, Palette);
			if (Resolution.HasValue) Image.Resolution = Resolution.Value;
			return new[] { Image };
		}

		private static AtalaImage Decode(byte[] Zlib, int Width, int Height, int Depth, int ColourType, byte[] Palette)
		{
			int Channels = ColourType == 0 ? 1 : ColourType == 2 ? 3 : ColourType == 3 ? 1 : ColourType == 4 ? 2 : 4;
			int Bpp = Channels * Depth / 8, Stride = Width * Bpp;
			var Raw = new MemoryStream();
			using (var Inflater = new DeflateStream(new MemoryStream(Zlib, 2, Zlib.Length - 2), CompressionMode.Decompress))
				Inflater.CopyTo(Raw);
			byte[] Data = Raw.ToArray();
			bool Colour = ColourType == 2 || ColourType == 3 || ColourType == 6;
			// Alpha is kept only for 16-bit RGBA. This stub drops it from 8-bit RGBA, which the
			// Atalasoft decoder reads as Pixel32bppBgra.
			int Keep = !Colour ? 1 : (ColourType == 6 && Depth == 16 ? 4 : 3);
			var Image = new AtalaImage(Width, Height, Rows.FormatOf(Keep, ColourType == 3 ? 8 : Depth));
			var Previous = new byte[Stride];
			for (int y = 0; y < Height; y++)
			{
				int Offset = y * (Stride + 1);
				if (Offset + 1 + Stride > Data.Length) throw new ImageException("PngDecoder: image data too short.");
				byte Filter = Data[Offset];
				var Row = new byte[Stride];
				Array.Copy(Data, Offset + 1, Row, 0, Stride);
				for (int i = 0; i < Stride; i++)
				{
					int a = i >= Bpp ? Row[i - Bpp] : 0, b = Previous[i], c = i >= Bpp ? Previous[i - Bpp] : 0;
					switch (Filter)
					{
						case 1: Row[i] = (byte)(Row[i] + a); break;
						case 2: Row[i] = (byte)(Row[i] + b); break;
						case 3: Row[i] = (byte)(Row[i] + ((a + b) >> 1)); break;
						case 4:
							int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
							Row[i] = (byte)(Row[i] + (pa <= pb && pa <= pc ? a : pb <= pc ? b : c)); break;
					}
				}
				Previous = Row;
				byte[] Out;
				if (ColourType == 3)
				{
					Out = new byte[Width * 3];
					for (int x = 0; x < Width; x++)
						for (int k = 0; k < 3; k++) Out[3 * x + k] = Palette[3 * Row[x] + 2 - k];
				}
				else
				{
					Out = Rows.Select(Row, Depth / 8, Channels, Keep, Width);
					if (Depth == 16) Rows.Swap16(Out, Out.Length);
					if (Colour) Rows.SwapRedBlue(Out, Depth / 8, Keep, Width);
				}
				Rows.Write(Image, y, Out);
			}
			return Image;
		}

		/// <summary>Interlaced and sub-byte PNG, 8 bits per channel, through System.Drawing.</summary>
		private static AtalaImage ReadThroughGdi(byte[] Bytes)
		{
			using (var Bitmap = new Bitmap(new MemoryStream(Bytes)))
			{
				var Image = new AtalaImage(Bitmap.Width, Bitmap.Height, PixelFormat.Pixel24bppBgr);
				BitmapData Locked = Bitmap.LockBits(new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				try
				{
					var Row = new byte[Bitmap.Width * 3];
					for (int y = 0; y < Bitmap.Height; y++)
					{
						System.Runtime.InteropServices.Marshal.Copy(Locked.Scan0 + y * Locked.Stride, Row, 0, Row.Length);
						Rows.Write(Image, y, Row);
					}
				}
				finally { Bitmap.UnlockBits(Locked); }
				return Image;
			}
		}
	}

	/// <summary>Writes a PNG in the image's own depth (gray, RGB or RGBA, 8 or 16 bits).</summary>
	public class PngEncoder : ImageEncoder
	{
		public override void Save(Stream Stream, AtalaImage Image)
		{
			int Samples, Bits; bool Colour;
			Rows.Layout(Image.PixelFormat, out Samples, out Bits, out Colour);
			int ColourType = !Colour ? 0 : Samples == 4 ? 6 : 2;
			var Header = new MemoryStream();
			Png.WriteUInt32(Header, (uint)Image.Width);
			Png.WriteUInt32(Header, (uint)Image.Height);
			Header.Write(new byte[] { (byte)Bits, (byte)ColourType, 0, 0, 0 }, 0, 5);
			var Raw = new MemoryStream();
			for (int y = 0; y < Image.Height; y++)
			{
				byte[] Row = Rows.Read(Image, y);
				if (Colour) Rows.SwapRedBlue(Row, Bits / 8, Samples, Image.Width);
				if (Bits == 16) Rows.Swap16(Row, Row.Length);
				Raw.WriteByte(0);
				Raw.Write(Row, 0, Row.Length);
			}
			byte[] RawBytes = Raw.ToArray();
			var Zlib = new MemoryStream();
			Zlib.WriteByte(0x78); Zlib.WriteByte(0x9C);
			using (var Deflater = new DeflateStream(Zlib, CompressionMode.Compress, true))
				Deflater.Write(RawBytes, 0, RawBytes.Length);
			Png.WriteUInt32(Zlib, Png.Adler32(RawBytes));
			Dpi Resolution = Image.Resolution;
			double PerMetre = Resolution.Units == ResolutionUnit.DotsPerInch ? 1 / 0.0254 : Resolution.Units == ResolutionUnit.DotsPerCentimeter ? 100 : 1;
			var Physical = new MemoryStream();
			Png.WriteUInt32(Physical, (uint)Math.Round(Resolution.X * PerMetre));
			Png.WriteUInt32(Physical, (uint)Math.Round(Resolution.Y * PerMetre));
			Physical.WriteByte(1);
			Stream.Write(Png.Signature, 0, 8);
			Png.WriteChunk(Stream, "IHDR", Header.ToArray());
			Png.WriteChunk(Stream, "pHYs", Physical.ToArray());
			Png.WriteChunk(Stream, "IDAT", Zlib.ToArray());
			Png.WriteChunk(Stream, "IEND", new byte[0]);
		}
	}
}
