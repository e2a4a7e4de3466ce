/*
 * Extension methods that translate Atalasoft TWAIN device and image descriptions into the Basics
 * ImageInfo and unit types and the System.Drawing pixel formats. ToImageInfo is the main path: it
 * combines the pixel-format, unit-cast and light-path converters below with the device's frame and
 * resolution to describe a scan in pixels. The unit converters throw on unmapped input, while the
 * enum converters return a sentinel value instead.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

using Basics;
using Atalasoft;
using Atalasoft.Imaging;
using Atalasoft.Twain;

using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace BasicsWinCtrl
{
	public static class AtalaClassExtension
	{
		/// <summary>
		/// Returns the names of every declared flag whose bits are all set in def, in the order
		/// Enum.GetValues yields them.
		/// </summary>
		public static string[] DeviceEventFlagNames(this DeviceEventFlags def)
		{
			ArrayList Names = new ArrayList();
			foreach (DeviceEventFlags Item in Enum.GetValues(typeof(DeviceEventFlags)) as DeviceEventFlags[]) {
				// A composite member matches only when all of its bits are present, and any member
				// whose value is zero passes this test for every input.
				if ((def & Item) == Item) {
					Names.Add(Enum.GetName(typeof(DeviceEventFlags), Item));
				}
			}
			return Names.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Builds the pixel frame by converting the device frame to metres and multiplying by the
		/// resolution in dots per metre.
		/// </summary>
		public static ImageInfo ToImageInfo(this TwainImageInfo TwainImageInfo, Device Device)
		{
			ImageInfo ImageInfo = new ImageInfo();
			ImageInfo.PixelFormat = AtalaClassExtension.ToPixelFormat(TwainImageInfo);
            ImageInfo.Resolution = TwainImageInfo.Resolution;
            PointF ResolutionDpm = ImageInfo.Resolution.FromSI(Basics.Unit.Resolution["dpm"]);
            // Example: at 300 dpi (about 11811 dpm), a frame 2 inches wide is 0.0508 m, which
            // gives 600 pixels across.
            RectangleF FrameMetres = Device.Frame.ToSI(Device.Units.ToUnitCast());
            ImageInfo.Frame = new Rectangle(
                new Point((FrameMetres.X * ResolutionDpm.X).ToInt(), (FrameMetres.Y * ResolutionDpm.Y).ToInt()),
                new Size((FrameMetres.Width * ResolutionDpm.X).ToInt(), (FrameMetres.Height * ResolutionDpm.Y).ToInt()));
            // The frame is taken as exact, so no inaccuracy is recorded.
            ImageInfo.FrameInaccuracy = PointF.Empty;
			ImageInfo.LightPathMode = AtalaClassExtension.ToLightPathMode(Device.LightPath);
			return ImageInfo;
		}

		public static ImageInfo.LightPathModes ToLightPathMode(this LightPathMode LightPathMode)
		{
			switch (LightPathMode) {
				case LightPathMode.Reflective: {
					return ImageInfo.LightPathModes.Reflective;
				}
				case LightPathMode.Transmissive: {
					return ImageInfo.LightPathModes.Transmissive;
				}
			}
			// Any light path other than the two handled ones yields the out-of-range value -1
			// rather than an exception.
			return unchecked((ImageInfo.LightPathModes)(-1));
		}

		/// <summary>
		/// Chooses the format from the pixel type and, for colour and grey, the bit depth. Paletted
		/// is always 8bpp whatever BitsPerPixel says.
		/// </summary>
		public static PixelFormat ToPixelFormat(this TwainImageInfo TwainImageInfo)
		{
			switch (TwainImageInfo.PixelType) {
				case ImagePixelType.BlackAndWhite: {
					return PixelFormat.Format1bppIndexed;
				}
				case ImagePixelType.ColorRGB: {
					switch (TwainImageInfo.BitsPerPixel) {
						case 4: {
							return PixelFormat.Format4bppIndexed;
						}
						case 8: {
							return PixelFormat.Format8bppIndexed;
						}
						case 24: {
							return PixelFormat.Format24bppRgb;
						}
						case 48: {
							return PixelFormat.Format48bppRgb;
						}
					}
					// Colour depths other than 4, 8, 24 or 48 fall through to Undefined.
					break;
				}
				case ImagePixelType.GrayScale: {
					switch (TwainImageInfo.BitsPerPixel) {
						case 8: {
							return PixelFormat.Format8bppIndexed;
						}
						case 16: {
							return PixelFormat.Format16bppGrayScale;
						}
					}
					break;
				}
				case ImagePixelType.Paletted: {
					return PixelFormat.Format8bppIndexed;
				}
				case ImagePixelType.RGBA64: {
					return PixelFormat.Format48bppRgb;
				}
				case ImagePixelType.RGBA: {
					return PixelFormat.Format64bppArgb;
				}
			}
			return PixelFormat.Undefined;
		}

		/// <summary>
		/// Maps on pixel type alone, so ColorRGB is always 24bpp, and GrayScale or any other type
		/// gives -1.
		/// </summary>
		[Obsolete("Bad Name", false)]
		public static PixelFormat ToPixelFormat_(this ImagePixelType ImagePixelType)
		{
			switch (ImagePixelType) {
				case ImagePixelType.BlackAndWhite: {
					return PixelFormat.Format1bppIndexed;
				}
				case ImagePixelType.ColorRGB: {
					return PixelFormat.Format24bppRgb;
				}
				case ImagePixelType.Paletted: {
					return PixelFormat.Format8bppIndexed;
				}
				case ImagePixelType.RGBA64: {
					return PixelFormat.Format48bppRgb;
				}
				case ImagePixelType.RGBA: {
					return PixelFormat.Format64bppArgb;
				}
			}
			return (PixelFormat)(-1);
		}

		/// <summary>
		/// One-to-one mapping of the six Atalasoft formats handled here. Every other format returns
		/// -1.
		/// </summary>
		public static System.Drawing.Imaging.PixelFormat ToPixelFormat(this Atalasoft.Imaging.PixelFormat PixelFormat)
		{
			switch (PixelFormat) {
				case Atalasoft.Imaging.PixelFormat.Pixel1bppIndexed:
					return System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
				case Atalasoft.Imaging.PixelFormat.Pixel24bppBgr:
					return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
				case Atalasoft.Imaging.PixelFormat.Pixel16bppGrayscale:
					return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;
				case Atalasoft.Imaging.PixelFormat.Pixel8bppIndexed:
					return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
				case Atalasoft.Imaging.PixelFormat.Pixel48bppBgr:
					return System.Drawing.Imaging.PixelFormat.Format48bppRgb;
				case Atalasoft.Imaging.PixelFormat.Pixel64bppBgra:
					return System.Drawing.Imaging.PixelFormat.Format64bppArgb;
			}
			return (System.Drawing.Imaging.PixelFormat)(-1);
		}

		/// <summary>
		/// Looks up the Basics length unit by name. An unlisted UnitType throws, which also makes
		/// ToImageInfo throw for such a device.
		/// </summary>
		public static IUnitCast ToUnitCast(this UnitType UnitType)
		{
			switch (UnitType) {
				case UnitType.Centimeters: {
					return Basics.Unit.Length["cm"];
				}
				case UnitType.Inches: {
					return Basics.Unit.Length["in"];
				}
				case UnitType.Picas: {
					return Basics.Unit.Length["pica"];
				}
				case UnitType.Points: {
					return Basics.Unit.Length["point"];
				}
				case UnitType.Twips: {
					return Basics.Unit.Length["twips"];
				}
			}
			throw new Exception("AtalaClassExtension.ToUnitCast: Unhandled UnitType = " + UnitType.ToString());
		}

		/// <summary>
		/// Only per-centimetre and per-inch resolutions are mapped. Anything else throws.
		/// </summary>
		public static IUnitCast ToUnitCast(this ResolutionUnit ResolutionUnit)
		{
			switch (ResolutionUnit) {
				case ResolutionUnit.DotsPerCentimeter: {
					return Basics.Unit.Resolution["dpcm"];
				}
				case ResolutionUnit.DotsPerInch: {
					return Basics.Unit.Resolution["dpi"];
				}
			}
			throw new Exception("AtalaClassExtension.ToUnitCast: Unhandled ResolutionUnit = " + ResolutionUnit.ToString());
		}

		/// <summary>
		/// Converts both axes through the unit cast that ToUnitCast picks for Dpi.Units, so the
		/// result is in that cast's SI form rather than in the original units.
		/// </summary>
		public static PointF ToPointDpi(this Dpi Dpi)
		{
			IUnitCast Unit = AtalaClassExtension.ToUnitCast(Dpi.Units);
			return new PointF(
				(float)Unit.ToSI(Dpi.X),
				(float)Unit.ToSI(Dpi.Y)
			);
		}
	}
}
