using System;
using System.Collections.Generic;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Extension methods on the colour and image types (ColorChannel, ColorsRGB, ColorChartingModes,
    /// BitmapTypes, ImageInfo, BitmapManaged, IBitmap64, IBitmapF).
    /// </summary>
    public static partial class ClassExtensions
    {
        #region ColorChannel

        /// <summary>
        /// Lower-case name of the channel, e.g. "red"; "R/B" style for the ratios.
        /// </summary>
        public static string DisplayName(this ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.R: return "red";
                case ColorChannel.G: return "green";
                case ColorChannel.B: return "blue";
                case ColorChannel.A: return "alpha";
                case ColorChannel.C: return "cyan";
                case ColorChannel.M: return "magenta";
                case ColorChannel.Y: return "yellow";
                case ColorChannel.K: return "black";
                case ColorChannel.Brightness: return "brightness";
                case ColorChannel.Gray: return "gray";
                case ColorChannel.Hue: return "hue";
                case ColorChannel.Saturation: return "saturation";
                case ColorChannel.RoverB: return "red/blue";
                case ColorChannel.RoverG: return "red/green";
                case ColorChannel.GoverR: return "green/red";
                case ColorChannel.GoverB: return "green/blue";
                case ColorChannel.BoverG: return "blue/green";
                case ColorChannel.BoverR: return "blue/red";
            }
            return "undefined";
        }

        /// <summary>
        /// Short name of the channel: its enum name ("R", "Gray", "RoverB").
        /// </summary>
        public static string DisplayShortName(this ColorChannel ColorChannel)
        {
            return ColorChannel.ToString();
        }

        public static Icon ToIcon(this ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.R: return Resources.Icons.PreDef.ColorConeHalfR;
                case ColorChannel.G: return Resources.Icons.PreDef.ColorConeHalfG;
                case ColorChannel.B: return Resources.Icons.PreDef.ColorConeHalfB;
                case ColorChannel.C: return Resources.Icons.PreDef.ColorConeHalfC;
                case ColorChannel.M: return Resources.Icons.PreDef.ColorConeHalfM;
                case ColorChannel.Y: return Resources.Icons.PreDef.ColorConeHalfY;
                case ColorChannel.K: return Resources.Icons.PreDef.ColorConeHalfK;
                case ColorChannel.Brightness: return Resources.Icons.PreDef.ColorConeHalfBrightness;
                case ColorChannel.Gray: return Resources.Icons.PreDef.ColorConeHalfGray;
                case ColorChannel.Hue: return Resources.Icons.PreDef.ColorConeHalfHue;
                case ColorChannel.Saturation: return Resources.Icons.PreDef.ColorConeHalfSaturation;
            }
            return Resources.Icons.PreDef.ColorConeHalfUndefined;
        }

        /// <summary>
        /// The colour that shows the channel (red for R, ...); gray for the others.
        /// </summary>
        public static Color ToColor(this ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.R: return Color.Red;
                case ColorChannel.G: return Color.Green;
                case ColorChannel.B: return Color.Blue;
                case ColorChannel.C: return Color.Cyan;
                case ColorChannel.M: return Color.Magenta;
                case ColorChannel.Y: return Color.Yellow;
                case ColorChannel.K: return Color.Black;
            }
            return Color.Gray;
        }

        public static bool IsRGB(this ColorChannel ColorChannel)
        {
            return ColorChannel == ColorChannel.R || ColorChannel == ColorChannel.G || ColorChannel == ColorChannel.B;
        }

        /// <summary>
        /// Reads the channel value of a ColorF (0 for channels a ColorF does not hold).
        /// </summary>
        public static Func<ColorF, double> ToColorFFilter(this ColorChannel ColorChannel)
        {
            return cf => cf.Get(ColorChannel);
        }

        /// <summary>
        /// Reads the channel value of a Color64 (<see cref="Color64.Get"/>), the pixel value function
        /// <see cref="Histogram_Bitmap64.ColorFilter"/> takes.
        /// </summary>
        public static Func<Color64, int> ToColor64Filter(this ColorChannel ColorChannel)
        {
            return c64 => c64.Get(ColorChannel);
        }

        #endregion

        #region ColorsRGB

        /// <summary>
        /// The channels kept, e.g. "RGB", "R-B"; the differences as "R-G difference" etc.
        /// </summary>
        public static string DisplayName(this ColorsRGB ColorsRGB)
        {
            switch (ColorsRGB)
            {
                case ColorsRGB.xxx: return "none";
                case ColorsRGB.dRG: return "R-G difference";
                case ColorsRGB.dGB: return "G-B difference";
                case ColorsRGB.dBR: return "B-R difference";
                case ColorsRGB.All: return "all";
            }
            if (!ColorsRGB.IsRegularRGB()) return ColorsRGB.ToString();
            return ((ColorsRGB & ColorsRGB.Rxx) != 0 ? "R" : "-") + ((ColorsRGB & ColorsRGB.xGx) != 0 ? "G" : "-") + ((ColorsRGB & ColorsRGB.xxB) != 0 ? "B" : "-");
        }

        /// <summary>
        /// The channels R, G and B contained in the selection, in this order.
        /// </summary>
        public static ColorChannel[] ToColorChannels(this ColorsRGB ColorsRGB)
        {
            List<ColorChannel> ccs = new List<ColorChannel>(3);
            if ((ColorsRGB & ColorsRGB.Rxx) != 0) ccs.Add(ColorChannel.R);
            if ((ColorsRGB & ColorsRGB.xGx) != 0) ccs.Add(ColorChannel.G);
            if ((ColorsRGB & ColorsRGB.xxB) != 0) ccs.Add(ColorChannel.B);
            return ccs.ToArray();
        }

        /// <summary>
        /// The selection of the R, G and B channels among ColorChannels (other channels are
        /// ignored).
        /// </summary>
        public static ColorsRGB ToColorsRGB(this ColorChannel[] ColorChannels)
        {
            ColorsRGB ret = ColorsRGB.xxx;
            if (ColorChannels == null) return ret;
            foreach (ColorChannel ccx in ColorChannels)
            {
                if (ccx == ColorChannel.R) ret |= ColorsRGB.Rxx;
                else if (ccx == ColorChannel.G) ret |= ColorsRGB.xGx;
                else if (ccx == ColorChannel.B) ret |= ColorsRGB.xxB;
            }
            return ret;
        }

        /// <summary>
        /// The letters of the channels kept ("RGB", "RB"), or the difference ("dRG").
        /// </summary>
        public static string DisplayShortName(this ColorsRGB ColorsRGB)
        {
            if (!ColorsRGB.IsRegularRGB()) return ColorsRGB.ToString();
            return ((ColorsRGB & ColorsRGB.Rxx) != 0 ? "R" : string.Empty) + ((ColorsRGB & ColorsRGB.xGx) != 0 ? "G" : string.Empty) + ((ColorsRGB & ColorsRGB.xxB) != 0 ? "B" : string.Empty);
        }

        /// <summary>
        /// The colour of the channels kept mixed (red and green give yellow); black for all three,
        /// gray for none or a difference.
        /// </summary>
        public static Color ToColor(this ColorsRGB ColorsRGB)
        {
            switch (ColorsRGB)
            {
                case ColorsRGB.Rxx: return Color.Red;
                case ColorsRGB.xGx: return Color.Green;
                case ColorsRGB.xxB: return Color.Blue;
                case ColorsRGB.RGx: return Color.Yellow;
                case ColorsRGB.xGB: return Color.Cyan;
                case ColorsRGB.RxB: return Color.Magenta;
                case ColorsRGB.RGB: return Color.Black;
            }
            return Color.Gray;
        }

        /// <summary>
        /// The selection holding just the channel (R, G or B; none for others).
        /// </summary>
        public static ColorsRGB ToColorsRGB(this ColorChannel ColorChannel)
        {
            return new[] { ColorChannel }.ToColorsRGB();
        }

        public static Icon ToIcon(this ColorsRGB ColorsRGB)
        {
            switch (ColorsRGB)
            {
                case ColorsRGB.Rxx: return Resources.Icons.PreDef.ColorConeR;
                case ColorsRGB.xGx: return Resources.Icons.PreDef.ColorConeG;
                case ColorsRGB.xxB: return Resources.Icons.PreDef.ColorConeB;
                case ColorsRGB.RGx: return Resources.Icons.PreDef.ColorConeRG;
                case ColorsRGB.xGB: return Resources.Icons.PreDef.ColorConeGB;
                case ColorsRGB.RxB: return Resources.Icons.PreDef.ColorConeBR;
                case ColorsRGB.RGB: return Resources.Icons.PreDef.ColorConeRGB;
                case ColorsRGB.dRG:
                case ColorsRGB.dGB:
                case ColorsRGB.dBR: return Resources.Icons.PreDef.Differential;
            }
            return Resources.Icons.PreDef.ColorConeHalfUndefined;
        }

        /// <summary>
        /// True when the selection keeps the channel (R, G or B).
        /// </summary>
        public static bool Contains(this ColorsRGB ColorsRGB, ColorChannel ColorChannel)
        {
            return Array.IndexOf(ColorsRGB.ToColorChannels(), ColorChannel) >= 0;
        }

        /// <summary>
        /// The icon of the selection as a bitmap of the icon size, in gray (luminance weights
        /// 0.3086, 0.6094, 0.0820) and/or with inverted colours when asked.
        /// </summary>
        public static Bitmap ToBitmap(this ColorsRGB ColorsRGB, IconSize Size, bool Gray, bool Invert)
        {
            Bitmap src = ColorsRGB.ToIcon().ToBitmap(Size);
            if (!Gray && !Invert) return src;
            float[][] m = new float[][] { new float[] { 1, 0, 0, 0, 0 }, new float[] { 0, 1, 0, 0, 0 }, new float[] { 0, 0, 1, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 } };
            if (Gray)
            {
                float[] w = { 0.3086f, 0.6094f, 0.0820f };
                for (int i = 0; i < 3; i++) m[i] = new float[] { w[i], w[i], w[i], 0, 0 };
            }
            if (Invert)
            {
                // 1 - value on R, G and B: the colour rows change sign, the offset row adds 1.
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i][j] = -m[i][j];
                m[4] = new float[] { 1, 1, 1, 0, 1 };
            }
            Bitmap ret = new Bitmap(src.Width, src.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(ret))
            using (System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes())
            {
                ia.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(m));
                g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel, ia);
            }
            src.Dispose();
            return ret;
        }

        /// <summary>
        /// True for a plain selection of R, G and B channels (no channel difference).
        /// </summary>
        public static bool IsRegularRGB(this ColorsRGB ColorsRGB)
        {
            return (ColorsRGB & ~ColorsRGB.RGB) == 0;
        }

        #endregion

        #region ColorRange

        /// <summary>
        /// True for null or a range covering 0..1 on every channel.
        /// </summary>
        public static bool IsEmptyOrFullRange(this ColorRange ColorRange)
        {
            return ColorRange == null || ColorRange.IsFullRange;
        }

        #endregion

        #region ColorChartingModes

        public static bool IncludesCombined(this ColorChartingModes ColorChartingMode)
        {
            return (ColorChartingMode & ColorChartingModes.Combined) != 0;
        }

        public static bool IncludesSingle(this ColorChartingModes ColorChartingMode)
        {
            return (ColorChartingMode & ColorChartingModes.Single) != 0;
        }

        #endregion

        #region BitmapTypes, LightPathModes

        public static string DisplayName(this BitmapTypes BitmapType)
        {
            switch (BitmapType)
            {
                case BitmapTypes.Film: return "film";
                case BitmapTypes.Plan: return "plan";
            }
            return "unknown";
        }

        public static Icon ToIcon(this BitmapTypes BitmapType)
        {
            switch (BitmapType)
            {
                case BitmapTypes.Film: return Resources.Icons.PreDef.Film;
                case BitmapTypes.Plan: return Resources.Icons.PreDef.Plan;
            }
            return Resources.Icons.PreDef.Empty;
        }

        public static string DisplayName(this ImageInfo.LightPathModes LightPathMode)
        {
            switch (LightPathMode)
            {
                case ImageInfo.LightPathModes.Reflective: return "reflective";
                case ImageInfo.LightPathModes.Transmissive: return "transmissive";
            }
            return "undefined";
        }

        public static Icon ToIcon(this ImageInfo.LightPathModes LightPathMode)
        {
            switch (LightPathMode)
            {
                case ImageInfo.LightPathModes.Reflective: return Resources.Icons.PreDef.BeamReflective;
                case ImageInfo.LightPathModes.Transmissive: return Resources.Icons.PreDef.BeamTransmissive;
            }
            return Resources.Icons.PreDef.Empty;
        }

        #endregion

        #region ImageInfo, BitmapManaged

        public static bool IsNotNullAndValid(this ImageInfo ImageInfo)
        {
            return ImageInfo != null && ImageInfo.IsValid;
        }

        public static bool IsNullOrNotValid(this ImageInfo ImageInfo)
        {
            return ImageInfo == null || !ImageInfo.IsValid;
        }

        public static bool IsNotNullOrEmpty(this BitmapManaged BitmapManaged)
        {
            return BitmapManaged != null && !BitmapManaged.IsEmpty;
        }

        public static bool IsNotNull(this BitmapManaged BitmapManaged)
        {
            return BitmapManaged != null;
        }

        public static bool IsNullOrEmpty(this BitmapManaged BitmapManaged)
        {
            return BitmapManaged == null || BitmapManaged.IsEmpty;
        }

        #endregion

        #region IBitmap64, IBitmapF

        /// <summary>
        /// Turns the bitmap upside down (row order reversed), in place.
        /// </summary>
        public static void FlipVertical(this IBitmap64 Bitmap64)
        {
            int w = Bitmap64.Size.Width, h = Bitmap64.Size.Height;
            for (int y = 0; y < h / 2; y++)
                for (int x = 0; x < w; x++)
                {
                    Color64 c = Bitmap64[x, y];
                    Bitmap64[x, y] = Bitmap64[x, h - 1 - y];
                    Bitmap64[x, h - 1 - y] = c;
                }
        }

        public static ArrayOfAnyType<ColorChannel, Numerics.ArrayStatistics> Statistics(this IBitmap64 Bitmap64, Rectangle Frame)
        {
            return Statistics(Bitmap64, Frame, null);
        }

        /// <summary>
        /// Per channel R, G, B the statistics of the values (fractions 0..1 of the channel
        /// maximum) of the pixels in Frame (clipped to the bitmap) for which InSelector (null: all)
        /// is true.
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, Numerics.ArrayStatistics> Statistics(this IBitmap64 Bitmap64, Rectangle Frame, Func<int, int, bool> InSelector)
        {
            Rectangle rc = Rectangle.Intersect(Frame, new Rectangle(Point.Empty, Bitmap64.Size));
            List<double> r = new List<double>(), g = new List<double>(), b = new List<double>();
            double f = 1.0 / Color64.ColorChannelMax;
            for (int y = rc.Top; y < rc.Bottom; y++)
                for (int x = rc.Left; x < rc.Right; x++)
                {
                    if (InSelector != null && !InSelector(x, y)) continue;
                    Color64 c = Bitmap64[x, y];
                    r.Add(c.R * f); g.Add(c.G * f); b.Add(c.B * f);
                }
            var ret = new ArrayOfAnyType<ColorChannel, Numerics.ArrayStatistics>();
            ret[ColorChannel.R] = new Numerics.ArrayStatistics(r.ToArray());
            ret[ColorChannel.G] = new Numerics.ArrayStatistics(g.ToArray());
            ret[ColorChannel.B] = new Numerics.ArrayStatistics(b.ToArray());
            return ret;
        }

        public static int Width(this IBitmap64 Bitmap64) { return Bitmap64.Size.Width; }

        public static int Height(this IBitmap64 Bitmap64) { return Bitmap64.Size.Height; }

        /// <summary>
        /// A context for the bitmap alone: a 48-bit RGB image of its size and resolution, no
        /// source.
        /// </summary>
        public static ImageContext ToImageContext(this IBitmap64 Bitmap64)
        {
            return new ImageContext(new ImageInfo(Bitmap64.Size, System.Drawing.Imaging.PixelFormat.Format48bppRgb, Bitmap64.Resolution), new SourceInfo());
        }

        /// <summary>
        /// True for a bitmap with at least one pixel.
        /// </summary>
        public static bool IsNotNullOrEmpty(this IBitmapF BitmapF)
        {
            return BitmapF != null && BitmapF.Size.Width > 0 && BitmapF.Size.Height > 0;
        }

        /// <summary>
        /// The size, Size.Empty for null.
        /// </summary>
        public static Size SizeSafe(this IBitmapF BitmapF)
        {
            return BitmapF == null ? Size.Empty : BitmapF.Size;
        }

        /// <summary>
        /// Per channel R, G, B the smallest and largest value (NaN values skipped).
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, IRangeScalar> Range(this IBitmapF BitmapF)
        {
            var ret = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
            float[] min = { float.MaxValue, float.MaxValue, float.MaxValue };
            float[] max = { float.MinValue, float.MinValue, float.MinValue };
            int w = BitmapF.Size.Width, h = BitmapF.Size.Height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    ColorF c = BitmapF[x, y];
                    float[] v = { c.R, c.G, c.B };
                    for (int i = 0; i < 3; i++)
                    {
                        if (float.IsNaN(v[i])) continue;
                        if (v[i] < min[i]) min[i] = v[i];
                        if (v[i] > max[i]) max[i] = v[i];
                    }
                }
            ColorChannel[] ccs = { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            for (int i = 0; i < 3; i++)
                ret[ccs[i]] = min[i] <= max[i] ? new RangeScalar(min[i], max[i]) : new RangeScalar(0, 0);
            return ret;
        }

        /// <summary>
        /// A copy of the bitmap with each channel mapped from its Range to 0..1 (a zero-width
        /// range maps to 0).
        /// </summary>
        public static IBitmapF Normalize(this IBitmapF BitmapF, ArrayOfAnyType<ColorChannel, IRangeScalar> Range)
        {
            IBitmapF ret = BitmapF.Clone() as IBitmapF;
            IRangeScalar rR = Range[ColorChannel.R], rG = Range[ColorChannel.G], rB = Range[ColorChannel.B];
            int w = ret.Size.Width, h = ret.Size.Height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    ColorF c = ret[x, y];
                    ret[x, y] = ColorF.FromArgb(c.A, NormalizeValue(c.R, rR), NormalizeValue(c.G, rG), NormalizeValue(c.B, rB));
                }
            return ret;
        }

        private static float NormalizeValue(float Value, IRangeScalar Range)
        {
            if (Range == null) return Value;
            double wid = Range.Max - Range.Min;
            return wid != 0 ? (float)((Value - Range.Min) / wid) : 0f;
        }

        /// <summary>
        /// Per channel R, G, B the centre of the values: the mean pixel position weighted by the
        /// pixel value.
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, PointF> ValueCenter(this IBitmapF BitmapF)
        {
            return ValueCenter(BitmapF, null, new Rectangle(Point.Empty, BitmapF.Size), null);
        }

        public static ArrayOfAnyType<ColorChannel, PointF> ValueCenter(this IBitmapF BitmapF, Rectangle Frame)
        {
            return ValueCenter(BitmapF, null, Frame, null);
        }

        /// <summary>
        /// The value centre over the pixels of Frame for which InSelector (null: all) is true;
        /// the values are first mapped from the ColorRange (null: 0..1) to 0..1 and truncated.
        /// </summary>
        public static ArrayOfAnyType<ColorChannel, PointF> ValueCenter(this IBitmapF BitmapF, ColorRange ColorRange, Rectangle Frame, Func<int, int, bool> InSelector)
        {
            Rectangle rc = Rectangle.Intersect(Frame, new Rectangle(Point.Empty, BitmapF.Size));
            ColorChannel[] ccs = { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            double[] sw = new double[3], sx = new double[3], sy = new double[3];
            for (int y = rc.Top; y < rc.Bottom; y++)
                for (int x = rc.Left; x < rc.Right; x++)
                {
                    if (InSelector != null && !InSelector(x, y)) continue;
                    ColorF c = BitmapF[x, y];
                    float[] v = { c.R, c.G, c.B };
                    for (int i = 0; i < 3; i++)
                    {
                        double wv = v[i];
                        if (ColorRange != null) wv = NormalizeValue(v[i], ColorRange[ccs[i]]);
                        if (double.IsNaN(wv)) continue;
                        wv = Math.Max(0, Math.Min(1, wv));
                        sw[i] += wv; sx[i] += wv * x; sy[i] += wv * y;
                    }
                }
            var ret = new ArrayOfAnyType<ColorChannel, PointF>();
            for (int i = 0; i < 3; i++)
                ret[ccs[i]] = sw[i] > 0 ? new PointF((float)(sx[i] / sw[i]), (float)(sy[i] / sw[i])) : new PointF(float.NaN, float.NaN);
            return ret;
        }

        #endregion
    }
}
