// Stand-in for the TWAIN part of the Atalasoft library (namespace Atalasoft.Twain). There is no
// scanner here: the Device "scans" by handing over the image files (TIFF, PNG) of the folder
// named by the environment variable TWAIN_STANDIN_FOLDER, in name order, one file per
// acquisition (after the last file it starts again with the first). Each image is cut to the
// Frame set on the device (in its Units) and brought to the Resolution set (nearest pixel);
// an empty Frame or Resolution keeps the file's own. Without the variable, or with no image
// file in the folder, the device cannot be opened.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Twain
{
	public enum LightPathMode
	{
		Reflective,
		Transmissive,
	}

	public enum ImagePixelType
	{
		BlackAndWhite,
		GrayScale,
		ColorRGB,
		Paletted,
		RGBA,
		RGBA64,
	}

	public enum UnitType
	{
		Inches,
		Centimeters,
		Picas,
		Points,
		Twips,
		Pixels,
	}

	/// <summary>Device events a source can report.</summary>
	[Flags]
	public enum DeviceEventFlags
	{
		None = 0,
		DeviceReady = 1,
		DeviceOffline = 2,
		DeviceAdded = 4,
		DeviceRemoved = 8,
		ImageCaptured = 16,
		PaperJam = 32,
	}

	/// <summary>What the next acquisition will deliver.</summary>
	public class TwainImageInfo
	{
		public int BitsPerPixel { get; internal set; }
		/// <summary>Dots per inch.</summary>
		public PointF Resolution { get; internal set; }
		public ImagePixelType PixelType { get; internal set; }
		public Size Size { get; internal set; }
	}

	public class AcquireEventArgs : EventArgs
	{
		public AcquireEventArgs(AtalaImage Image) { this.Image = Image; }
		public AtalaImage Image { get; private set; }
	}

	public class Device
	{
		/// <summary>The environment variable naming the folder of images handed over as scans.</summary>
		public const string FolderVariable = "TWAIN_STANDIN_FOLDER";

		/// <summary>Index of the next file, shared by every device of the process.</summary>
		private static int NextFile = 0;
		private static readonly object NextFileLock = new object();

		public Device()
		{
			Units = UnitType.Inches;
			LightPath = LightPathMode.Reflective;
		}

		public string Manufacturer { get { return "TWAIN stand-in"; } }
		public string ProductName { get { return "Image folder " + (Folder ?? "(" + FolderVariable + " not set)"); } }

		/// <summary>The folder named by TWAIN_STANDIN_FOLDER, or null.</summary>
		public string Folder
		{
			get
			{
				string Value = Environment.GetEnvironmentVariable(FolderVariable);
				return string.IsNullOrEmpty(Value) ? null : Value;
			}
		}

		public bool IsOpen { get; private set; }

		/// <summary>Region to scan, in Units; empty for the whole image.</summary>
		public RectangleF Frame { get; set; }
		public UnitType Units { get; set; }
		public LightPathMode LightPath { get; set; }
		/// <summary>Dots per inch; empty for the file's own resolution.</summary>
		public PointF Resolution { get; set; }

		public event EventHandler<AcquireEventArgs> ImageAcquired;
		public event EventHandler AcquireFinished;
		public event EventHandler AcquireCanceled;

		private string[] Files()
		{
			string Path_ = Folder;
			if (Path_ == null || !Directory.Exists(Path_)) return new string[0];
			var List = new List<string>();
			foreach (string File_ in Directory.GetFiles(Path_))
			{
				string Ext = Path.GetExtension(File_).ToLowerInvariant();
				if (Ext == ".tif" || Ext == ".tiff" || Ext == ".png") List.Add(File_);
			}
			List.Sort(StringComparer.Ordinal);
			return List.ToArray();
		}

		/// <summary>Opens the source; false when the folder holds no image file.</summary>
		public bool Open()
		{
			IsOpen = Files().Length > 0;
			return IsOpen;
		}

		public void Close()
		{
			IsOpen = false;
		}

		/// <summary>The size of the whole scan area, in Units: the next image file's size at its
		/// own resolution.</summary>
		public SizeF PhysicalSize
		{
			get
			{
				string[] All = Files();
				if (All.Length == 0) throw new InvalidOperationException("TWAIN stand-in: no image file in the folder named by " + FolderVariable + ".");
				string File_;
				lock (NextFileLock) File_ = All[NextFile % All.Length];
				using (AtalaImage Image = new AtalaImage(File_))
				{
					if (Units == UnitType.Pixels) return Image.Size;
					PointF Dpi_ = ToDpi(Image.Resolution);
					double Scale = InchesPerUnit();
					return new SizeF((float)(Image.Width / Dpi_.X / Scale), (float)(Image.Height / Dpi_.Y / Scale));
				}
			}
		}

		/// <summary>The size, depth and resolution the next acquisition will deliver.</summary>
		public TwainImageInfo GetImageInfo()
		{
			using (AtalaImage Image = Scan(false))
				return Info(Image);
		}

		private static TwainImageInfo Info(AtalaImage Image)
		{
			var Info_ = new TwainImageInfo { BitsPerPixel = Image.BitsPerPixel, Resolution = ToDpi(Image.Resolution), Size = Image.Size };
			switch (Image.PixelFormat)
			{
				case PixelFormat.Pixel1bppIndexed: Info_.PixelType = ImagePixelType.BlackAndWhite; break;
				case PixelFormat.Pixel8bppIndexed:
				case PixelFormat.Pixel16bppGrayscale: Info_.PixelType = ImagePixelType.GrayScale; break;
				case PixelFormat.Pixel64bppBgra: Info_.PixelType = ImagePixelType.RGBA64; break;
				default: Info_.PixelType = ImagePixelType.ColorRGB; break;
			}
			return Info_;
		}

		/// <summary>Hands over the next file as ImageAcquired, then raises AcquireFinished;
		/// false when the source is not open.</summary>
		public bool Acquire()
		{
			if (!IsOpen) return false;
			AtalaImage Image;
			try { Image = Scan(true); }
			catch
			{
				if (AcquireCanceled != null) AcquireCanceled(this, EventArgs.Empty);
				throw;
			}
			if (ImageAcquired != null) ImageAcquired(this, new AcquireEventArgs(Image));
			if (AcquireFinished != null) AcquireFinished(this, EventArgs.Empty);
			return true;
		}

		private AtalaImage Scan(bool Advance)
		{
			string[] All = Files();
			if (All.Length == 0) throw new InvalidOperationException("TWAIN stand-in: no image file in the folder named by " + FolderVariable + ".");
			string File_;
			lock (NextFileLock)
			{
				File_ = All[NextFile % All.Length];
				if (Advance) NextFile = (NextFile + 1) % All.Length;
			}
			using (AtalaImage Source = new AtalaImage(File_))
				return CutAndResample(Source);
		}

		private static PointF ToDpi(Dpi Dpi)
		{
			double Factor = Dpi.Units == ResolutionUnit.DotsPerCentimeter ? 2.54 : Dpi.Units == ResolutionUnit.PixelsPerMeter ? 0.0254 : 1;
			return new PointF((float)(Dpi.X * Factor), (float)(Dpi.Y * Factor));
		}

		private double InchesPerUnit()
		{
			switch (Units)
			{
				case UnitType.Centimeters: return 1 / 2.54;
				case UnitType.Picas: return 1 / 6.0;
				case UnitType.Points: return 1 / 72.0;
				case UnitType.Twips: return 1 / 1440.0;
				default: return 1;
			}
		}

		private AtalaImage CutAndResample(AtalaImage Source)
		{
			PointF SourceDpi = ToDpi(Source.Resolution);
			RectangleF Region = new RectangleF(0, 0, Source.Width, Source.Height);
			if (!Frame.IsEmpty)
			{
				double Scale = InchesPerUnit();
				Region = Units == UnitType.Pixels ? Frame : new RectangleF(
					(float)(Frame.X * Scale * SourceDpi.X), (float)(Frame.Y * Scale * SourceDpi.Y),
					(float)(Frame.Width * Scale * SourceDpi.X), (float)(Frame.Height * Scale * SourceDpi.Y));
				Region.Intersect(new RectangleF(0, 0, Source.Width, Source.Height));
				if (Region.Width < 1 || Region.Height < 1) throw new InvalidOperationException("TWAIN stand-in: the frame lies outside the image.");
			}
			PointF TargetDpi = Resolution.IsEmpty ? SourceDpi : Resolution;
			int Width = Math.Max(1, (int)Math.Round(Region.Width * TargetDpi.X / SourceDpi.X));
			int Height = Math.Max(1, (int)Math.Round(Region.Height * TargetDpi.Y / SourceDpi.Y));
			int Bytes = Source.BitsPerPixel / 8;
			if (Bytes == 0) throw new InvalidOperationException("TWAIN stand-in: bilevel images are not handed over.");
			var Target = new AtalaImage(Width, Height, Source.PixelFormat) { Resolution = new Dpi(TargetDpi.X, TargetDpi.Y, ResolutionUnit.DotsPerInch) };
			for (int y = 0; y < Height; y++)
			{
				int SourceY = Math.Min(Source.Height - 1, (int)(Region.Y + (y + 0.5) * Region.Height / Height));
				byte[] SourceRow = Rows.Read(Source, SourceY);
				var Row = new byte[Width * Bytes];
				for (int x = 0; x < Width; x++)
				{
					int SourceX = Math.Min(Source.Width - 1, (int)(Region.X + (x + 0.5) * Region.Width / Width));
					Buffer.BlockCopy(SourceRow, SourceX * Bytes, Row, x * Bytes, Bytes);
				}
				Rows.Write(Target, y, Row);
			}
			return Target;
		}
	}
}
