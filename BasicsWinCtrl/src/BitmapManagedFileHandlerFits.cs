/*
 * Reads and writes single-image FITS files for BitmapManaged. Read takes the first HDU and applies
 * BZERO, BSCALE and a BUNIT unit cast to get SI values. It derives the resolution from the linear
 * axis keywords, normalizes the pixels to 0..1 and stores the original range and unit in
 * ImageInfo. Write goes the other way: it emits one float channel in SI units with identity
 * scaling and metre axes. With these header values, Read gets back the same resolution.
 */
using Basics;
using nom.tam.fits;
using nom.tam.util;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;


// Flexible Transport System

namespace BasicsWinCtrl
{
    // https://heasarc.gsfc.nasa.gov/docs/heasarc/fits_overview.html
    // ISBN 0444503935 / ISBN-13: 978-0444502063 - FITS Handbook

    [DisplayName("Flexible Image Transport System - FITS")]
    [FileExtension("fit")]
    public class BitmapManagedFileHandlerFits : IFileHandler<BitmapManaged>
    {

        // Members fits

        private const string Key_BUnit = "BUNIT";

        /// <summary>
        /// This is standard FITS scaling: physical value = BZERO + BSCALE × stored value. Read
        /// applies it, and Write sets the identity values 0 and 1.
        /// </summary>
        private const string Key_BScale = "BSCALE";
        private const string Key_BZero = "BZERO";

        /// <summary>
        /// These keywords describe the linear world coordinate of each axis: the reference pixel
        /// (CRPIX), its value (CRVAL), the step per pixel (CDELT) and the unit short name (CTYPE).
        /// </summary>
        private const string Key_Origin = "ORIGIN";
        private const string Key_CRPix1 = "CRPIX1";
        private const string Key_CRPix2 = "CRPIX2";
        private const string Key_CDelt1 = "CDELT1";
        private const string Key_CDelt2 = "CDELT2";
        private const string Key_CType1 = "CTYPE1";
        private const string Key_CType2 = "CTYPE2";
        private const string Key_CRVal1 = "CRVAL1";
        private const string Key_CRVal2 = "CRVAL2";

        /// <summary>
        /// Write emits the observer, date and time entries. Read does not look at them.
        /// </summary>
        private const string Key_Observer = "OBSERVER";
        private const string Key_Date     = "DATE-OBS";
        private const string Key_Time     = "TIME-OBS";
        private const string Key_FName    = "FLATFILE";

        private const string Str_Origin   = "FilmQA Pro";


        // Members

        private const string Ext = ".fit";


        // Properties

        public IPathManager PathManager
        {
            get { return FileDialogs.PathManagerBitmap; }
        }

        public FileReader<BitmapManaged> Reader
        {
            get { return new FileReader<BitmapManaged>(Read); }
        }

        public FileWriter<BitmapManaged> Writer
        {
            get { return new FileWriter<BitmapManaged>(Write); }
        }


        // Methods

        public BitmapManaged Read (string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            Fits fits = new Fits(FileName);
            ImageHDU hdu;
            object objImageData;
            try
            {
                // Only the first HDU is read, and the cast throws if it is not an image HDU. The
                // kernel is fetched before Close, and the header is read afterwards from the
                // object already loaded.
                hdu = (ImageHDU)fits.ReadHDU();
                objImageData = hdu.Kernel;
            }
            finally
            {
                fits.Close();
            }

            Header header = hdu.Header;
            string BUnit   = header.GetStringValue(Key_BUnit);

            // A NaN from the header is treated as a missing keyword and replaced by the FITS
            // defaults, zero and one.
            double BZero = header.GetDoubleValue(Key_BZero);
            double BScale = header.GetDoubleValue(Key_BScale);
            if (double.IsNaN(BZero)) BZero = 0d;
            if (double.IsNaN(BScale)) BScale = 1d;

            string CType1  = header.GetStringValue(Key_CType1);
            string CType2  = header.GetStringValue(Key_CType2);

            double CDelt1  = header.GetDoubleValue(Key_CDelt1);
            double CRPix1  = header.GetDoubleValue(Key_CRPix1);
            double CRVal1  = header.GetDoubleValue(Key_CRVal1);
            double CDelt2  = header.GetDoubleValue(Key_CDelt2);
            double CRPix2  = header.GetDoubleValue(Key_CRPix2);
            double CRVal2  = header.GetDoubleValue(Key_CRVal2);

            // This is the world coordinate of pixel 1. With the values Write emits (CRVAL 0, CRPIX
            // 0) it equals CDELT, the pixel pitch.
            double x = CRVal1 + (1 - CRPix1) * CDelt1;
            double y = CRVal2 + (1 - CRPix2) * CDelt2;

            IUnitCast Unit1 = Unit.Length.Casts.FirstOrDefault(ucx => ucx.ShortName == CType1);
            IUnitCast Unit2 = Unit.Length.Casts.FirstOrDefault(ucx => ucx.ShortName == CType2);
            // The pixel pitch in the CTYPE length unit becomes pixels per inch. For example,
            // 0.000254 m is 0.01 in, which gives 100. If CTYPE is not a known length short name,
            // that axis becomes NaN.
            PointF Resolution_RF = new PointF((Unit1 != null  ?  1d / Unit.Length["in"].FromSI(Unit1.ToSI(x)) : double.NaN).ToFloat(),
                                              (Unit2 != null  ?  1d / Unit.Length["in"].FromSI(Unit2.ToSI(y)) : double.NaN).ToFloat());


            // Image
            
            if (!((objImageData as System.Array).GetValue(0) is float[])) throw new Exception(GetType().DisplayName() + 
                                                                                              ": Image data type not supported. File: '" + FileName + "'.");

            // The unit id is kept for ImageInfo. The cast is kept only for non-SI units, so SI
            // data skips conversion.
            IUnitId UnitId_BUnit           = null;
            IUnitCast     UnitCast_BUnit   = null;
            if (!BUnit.IsNullOrTrimmedEmpty())
            {
                string unit_ShortName = BUnit.Trim();

                IUnitCast uc = null;
                // Searches the casts of every unit in the default system. The first short-name
                // match wins, and no match throws.
                foreach (IUnit u in Basics.UnitSystem.Default.Units)
                {
                    if ((uc = u.Casts.FirstOrDefault(ucx => ucx.ShortName == unit_ShortName)) != null) break;
                }

                if (uc == null) throw new Exception(GetType().DisplayName() + ": Image unit '" + unit_ShortName + "' unknown.");

                UnitId_BUnit = uc.Id;
                if (!uc.IsSI()) UnitCast_BUnit = uc;
            }


            ArrayList ImageData_List = new ArrayList(objImageData as System.Array);

            float[][] ImageData = ImageData_List.ToArray(typeof(float[])) as float[][];

            IRangeScalar srImage = null;

            // These seeds make the first pixel replace both bounds.
            float Min = float.MaxValue;
            float Max = float.MinValue;
            float[] line;
            // Scaling is done only when the header or the unit asks for it. Otherwise the loop
            // below just finds the range.
            if (BZero != 0 || BScale != 1 || UnitCast_BUnit != null)
            {
                float _zero = BZero.ToFloat();
                float _scale = BScale.ToFloat();                

                for (int yx = 0; yx < ImageData.Length; yx++)
                {
                    line = ImageData[yx];

                    if (UnitCast_BUnit != null)
                    {
                        for (int xx = 0; xx < line.Length; xx++) {
                            // Scaling is done in double before the SI conversion. For example,
                            // BZERO 32768 with stored −32768 gives 0.
                            line[xx] = UnitCast_BUnit.ToSI(BZero + BScale * line[xx]).ToFloat();
                            Min = Math.Min(Min, line[xx]);
                            Max = Math.Max(Max, line[xx]);
                        }
                    }
                    else
                    {
                        for (int xx = 0; xx < line.Length; xx++) {
                            line[xx] = _zero + _scale * line[xx];
                            Min = Math.Min(Min, line[xx]);
                            Max = Math.Max(Max, line[xx]);
                        }
                    }
                }
            }
            else
            {
                for (int yx = 0; yx < ImageData.Length; yx++)
                {
                    line = ImageData[yx];

                    for (int xx = 0; xx < line.Length; xx++)
                    {
                        Min = Math.Min(Min, line[xx]);
                        Max = Math.Max(Max, line[xx]);
                    }
                }
            }

            // The range is taken after scaling, so it is in physical SI units.
            srImage = new RangeScalar(Min, Max);

            float _min   = srImage.Min.ToFloat();
            float _range = srImage.Width.ToFloat();
            for (int yx = 0; yx < ImageData.Length; yx++)
            {
                line = ImageData[yx];

                // Each value is mapped to 0..1. With Min 10 and Max 50, the value 30 becomes 0.5.
                for (int xx = 0; xx < line.Length; xx++)
                    line[xx] = (line[xx] - _min) / _range;
            }

            IBitmapFGray GrayBitmap = new BitmapFloatGray(ImageData, Resolution_RF, false);
            BitmapManaged bm        = BitmapManaged.New(GrayBitmap.Size, GrayBitmap.Resolution);
            // The single gray channel is spread over an ARGB bitmap.
            bm.BitmapF              = new BitmapFloatARGB(GrayBitmap);

            ImageInfo ImageInfo = bm.ImageContext.ImageInfo;

            // Without BUNIT the image is labelled with the ColorChannel unit id.
            if (UnitId_BUnit == null) UnitId_BUnit = Basics.UnitId.ColorChannel;
            ImageInfo.UnitId[ColorChannel.R] = UnitId_BUnit;
            ImageInfo.UnitId[ColorChannel.G] = UnitId_BUnit;
            ImageInfo.UnitId[ColorChannel.B] = UnitId_BUnit;

            // Each channel records the range from before normalization, so the 0..1 values can be
            // mapped back.
            ImageInfo.Range[ColorChannel.R] = srImage.CloneSmart();
            ImageInfo.Range[ColorChannel.G] = srImage.CloneSmart();
            ImageInfo.Range[ColorChannel.B] = srImage.CloneSmart();


            return bm;
        }


        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;


            // Fits

            ImageInfo ImageInfo = BitmapManaged.ImageContext.ImageInfo;
            // Mapped images are written as SI values, and plain images as their raw float
            // channels.
            IBitmapF Image      = BitmapManaged.IsMappedImage() ? BitmapManaged.BitmapFScaledToSI() : BitmapManaged.BitmapF;
            Size ImageSize      = Image.Size;
            PointF ImageResolution_PF = BitmapManaged.Resolution;
            // This converts pixels per inch to pixels per metre. For example, 100 dpi gives 0.01
            // in, which is 0.000254 m, which gives 3937.
            PointF ImageResolution_RF = new PointF((1d / Unit.Length["in"].ToSI(1d / ImageResolution_PF.X)).ToFloat(),
                                                   (1d / Unit.Length["in"].ToSI(1d / ImageResolution_PF.Y)).ToFloat());
            // CDELT is the pixel pitch in metres (0.000254 at 100 dpi). The zero CRVAL and CRPIX
            // let Read recover it directly.
            float CRVal1 = 0, CRPix1 = 0, CDelt1 = 1 / ImageResolution_RF.X, CRVal2 = 0, CRPix2 = 0, CDelt2 = 1 / ImageResolution_RF.Y;

            string CType1 = "m", CType2 = "m";

            float[][] fits_Data = new float[ImageSize.Height][];
            float[] fits_Data_Line;
            // An image mapped to one unit is written as its gray value. Otherwise only the red
            // channel is kept.
            bool grayImage = BitmapManaged.IsMappedImageToSingleUnit();
            for (int yx = 0; yx < ImageSize.Height; yx++)
            {
                fits_Data_Line = new float[ImageSize.Width];
                fits_Data[yx] = fits_Data_Line;

                if (grayImage)
                {
                    for (int x = 0; x < ImageSize.Width; x++) fits_Data_Line[x] = Image[x, yx].GetGray();
                }
                else
                {
                    for (int x = 0; x < ImageSize.Width; x++) fits_Data_Line[x] = Image[x, yx].R;
                }
            }

            Fits fits = new Fits();

            // The jagged array becomes a 2-D image HDU, with one row per image line.
            BasicHDU fits_Image = FitsFactory.HDUFactory(fits_Data);
            Header fits_Header = fits_Image.Header;

            // BUNIT is the SI short name of the red channel's unit, which matches the SI data
            // chosen above.
            IUnitId UnitId = ImageInfo.UnitId[ColorChannel.R] != null  ? ImageInfo.UnitId[ColorChannel.R] : Basics.UnitId.ColorChannel;
            fits_Header.AddValue(Key_BUnit, ((IUnitCast)UnitId.SI).ShortName, null);

            // Identity scaling, because the stored floats are already the physical values.
            fits_Header.AddValue(Key_BZero, 0d, null);
            fits_Header.AddValue(Key_BScale, 1d, null);

            fits_Header.AddValue(Key_CType1, CType1, null);
            fits_Header.AddValue(Key_CType2, CType2, null);
            fits_Header.AddValue(Key_CDelt1, CDelt1, null);
            fits_Header.AddValue(Key_CDelt2, CDelt2, null);
            fits_Header.AddValue(Key_CRPix1, CRPix1, null);
            fits_Header.AddValue(Key_CRPix2, CRPix2, null);
            fits_Header.AddValue(Key_CRVal1, CRVal1, null);
            fits_Header.AddValue(Key_CRVal2, CRVal2, null);

            fits_Header.AddValue(Key_Origin, Str_Origin, null);
            // These are taken from the local clock in the current culture's short formats.
            fits_Header.AddValue(Key_Date, System.DateTime.Now.ToShortDateString(), null);
            fits_Header.AddValue(Key_Time, System.DateTime.Now.ToShortTimeString(), null);
            fits_Header.AddValue(Key_Observer, ObjectBase.UserName, null);

            fits.AddHDU(fits_Image);
            // FileMode.Create replaces any existing file of that name.
            Stream fits_Stream = new FileStream(FileName, FileMode.Create);
            BufferedDataStream bds = new BufferedDataStream(fits_Stream);

            fits.Write(bds);
            // The FITS object is closed before its underlying stream is disposed.
            fits.Close();

            fits_Stream.Dispose();
        }

    }

}
