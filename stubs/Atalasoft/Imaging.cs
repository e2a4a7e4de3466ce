// Stand-in for the Atalasoft imaging library, namespace Atalasoft.Imaging: an image held in
// memory (AtalaImage), its pixel formats, its resolution (Dpi) and the multi-frame collection
// decoded from a stream (ImageCollection). Only what part 002 needs; the codecs are in Codec.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Memory;

namespace Atalasoft.Imaging
{
	/// <summary>Pixel layouts: 8bpp indexed holds gray levels (a gray ramp), 16-bit samples are
	/// little endian, colour pixels are stored blue first.</summary>
	public enum PixelFormat
	{
		Pixel1bppIndexed,
		Pixel8bppIndexed,
		Pixel16bppGrayscale,
		Pixel24bppBgr,
		Pixel48bppBgr,
		Pixel64bppBgra,
	}

	public enum ResolutionUnit
	{
		DotsPerInch,
		DotsPerCentimeter,
		PixelsPerMeter,
	}

	public struct Dpi
	{
		public double X;
		public double Y;
		public ResolutionUnit Units;

		public Dpi(double X, double Y, ResolutionUnit Units)
		{
			this.X = X;
			this.Y = Y;
			this.Units = Units;
		}

		public override string ToString() { return X + " x " + Y + " " + Units; }
	}

	/// <summary>An image in memory: size, pixel format, resolution and pixel memory.</summary>
	public class AtalaImage : IDisposable
	{
		public AtalaImage(int Width, int Height, PixelFormat PixelFormat)
		{
			if (Width <= 0 || Height <= 0) throw new ArgumentException("AtalaImage: width and height must be positive.");
			this.PixelFormat = PixelFormat;
			PixelMemory = new PixelMemory(Width, Height, BitsPerPixelOf(PixelFormat));
			Resolution = new Dpi(96, 96, ResolutionUnit.DotsPerInch);
		}

		/// <summary>Reads the first frame of an image file (TIFF, PNG, DICOM).</summary>
		public AtalaImage(string FileName)
			: this(FirstFrame(FileName))
		{
		}

		private AtalaImage(AtalaImage From)
		{
			PixelFormat = From.PixelFormat;
			PixelMemory = From.PixelMemory;
			Resolution = From.Resolution;
		}

		private static AtalaImage FirstFrame(string FileName)
		{
			using (Stream Stream = File.OpenRead(FileName))
			{
				ImageCollection Frames = new ImageCollection(Stream, null);
				return Frames[0];
			}
		}

		public PixelFormat PixelFormat { get; private set; }
		public PixelMemory PixelMemory { get; private set; }
		public Dpi Resolution { get; set; }
		public int Width { get { return PixelMemory.Width; } }
		public int Height { get { return PixelMemory.Height; } }
		public Size Size { get { return new Size(Width, Height); } }
		public int BitsPerPixel { get { return PixelMemory.BitsPerPixel; } }
		public bool IsDisposed { get { return PixelMemory.Disposed; } }

		public static int BitsPerPixelOf(PixelFormat PixelFormat)
		{
			switch (PixelFormat)
			{
				case PixelFormat.Pixel1bppIndexed: return 1;
				case PixelFormat.Pixel8bppIndexed: return 8;
				case PixelFormat.Pixel16bppGrayscale: return 16;
				case PixelFormat.Pixel24bppBgr: return 24;
				case PixelFormat.Pixel48bppBgr: return 48;
				case PixelFormat.Pixel64bppBgra: return 64;
			}
			throw new ArgumentException("AtalaImage: unknown pixel format " + PixelFormat + ".");
		}

		/// <summary>Writes the image with the encoder given (TiffEncoder, PngEncoder).</summary>
		public void Save(string FileName, ImageEncoder Encoder)
		{
			using (Stream Stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				Save(Stream, Encoder);
		}

		public void Save(Stream Stream, ImageEncoder Encoder)
		{
			Encoder.Save(Stream, this);
		}

		public void Dispose()
		{
			PixelMemory.Dispose();
		}
	}

	/// <summary>The frames decoded from a stream by the first registered decoder that knows
	/// its format.</summary>
	public class ImageCollection : IDisposable
	{
		private readonly List<AtalaImage> Frames = new List<AtalaImage>();

		/// <summary>Decodes every frame; the stream is read from its start. The progress handler
		/// may be null.</summary>
		public ImageCollection(Stream Stream, EventHandler Progress)
		{
			foreach (ImageDecoder Decoder in RegisteredDecoders.Decoders)
			{
				if (Stream.CanSeek) Stream.Position = 0;
				if (!Decoder.IsValidFormat(Stream)) continue;
				if (Stream.CanSeek) Stream.Position = 0;
				Frames.AddRange(Decoder.ReadFrames(Stream));
				return;
			}
			throw new ImageException("ImageCollection: no registered decoder knows the format of the stream.");
		}

		public int Count { get { return Frames.Count; } }

		public AtalaImage this[int Index] { get { return Frames[Index]; } }

		public void Dispose()
		{
			foreach (AtalaImage Frame in Frames) Frame.Dispose();
			Frames.Clear();
		}
	}

	public class ImageException : Exception
	{
		public ImageException(string Message) : base(Message) { }
	}
}
