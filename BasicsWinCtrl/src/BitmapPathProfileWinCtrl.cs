/*
 * Charts image values along a drawn path. PathSamples turns the selector's polyline into sample
 * points at most one pixel apart, each with its running distance from the start. Profile reads one
 * value per sample by bilinear interpolation through a colour translation, and UpdateDataNow feeds
 * one distance-value curve per translation into the embedded chart. The profile is recomputed when
 * the image is assigned, when the selector is replaced and when the selector raises PathChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Profiles of an image along the path of a path selector, one curve per colour
    /// translation, sampled once per pixel of path length with bilinear interpolation.
    /// </summary>
    public class BitmapPathProfileWinCtrl : BaseControl, IRecurSerializable, IGraphicsContentControl
    {
        /// <summary>
        /// Stored as the first value by GetObjectData; SetObjectData reads it and ignores it.
        /// </summary>
        private const int ClassVersion = 0;

        public BitmapPathProfileWinCtrl()
        {
            UnitNumberChartWinCtrl = new UnitNumberChartWinCtrl();
            Controls_Add(UnitNumberChartWinCtrl);
            // Keeps the chart filling the whole client area.
            SizeChanged += (ss, ee) => UnitNumberChartWinCtrl.Size = ClientSize;
        }

        public UnitNumberChartWinCtrl UnitNumberChartWinCtrl { get; private set; }

        private BitmapPathSelector BitmapPathSelector_;
        public BitmapPathSelector BitmapPathSelector
        {
            get { return BitmapPathSelector_; }
            set
            {
                // Unhooking the old selector first stops its later path changes from recomputing
                // this control.
                if (BitmapPathSelector_ != null) BitmapPathSelector_.PathChanged -= BitmapPathSelector_PathChanged;
                BitmapPathSelector_ = value;
                if (BitmapPathSelector_ != null) BitmapPathSelector_.PathChanged += BitmapPathSelector_PathChanged;
                UpdateDataNow();
            }
        }

        private void BitmapPathSelector_PathChanged(object sender, EventArgs e) => UpdateDataNow();

        /// <summary>
        /// Translations of the pixel colours into the profiled values (one curve each).
        /// </summary>
        public BitmapColorTranslation[] BitmapColorTranslations { get; set; } = new BitmapColorTranslation[] { new BitmapColorTranslationFromColorChannel(ColorChannel.R) };

        private BitmapManaged BitmapManaged_;
        /// <summary>
        /// Assigns the profiled image.
        /// </summary>
        public void BitmapManagedAssign(BitmapManaged BitmapManaged)
        {
            BitmapManaged_ = BitmapManaged;
            UpdateDataNow();
        }

        /// <summary>
        /// Sample points along the path (pixel coordinates), one per pixel of path length, and
        /// their distance from the path start.
        /// </summary>
        public static PointF[] PathSamples(PointF[] Path, out double[] Distance)
        {
            List<PointF> p = new List<PointF>();
            List<double> d = new List<double>();
            double acc = 0;
            // Each segment gets n = ceil(length) steps, at least one, and segments after the first
            // start at k = 1 so a shared vertex is not sampled twice. Example: (0,0)–(3,4) has
            // length 5, giving six samples at distances 0 to 5; a following segment to (3,5.5), of
            // length 1.5, adds two samples at 5.75 and 6.5.
            for (int i = 0; i + 1 < Path.Length; i++)
            {
                PointF a = Path[i], b = Path[i + 1];
                double len = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                int n = Math.Max(1, (int)Math.Ceiling(len));
                for (int k = (i == 0 ? 0 : 1); k <= n; k++)
                {
                    double f = (double)k / n;
                    p.Add(new PointF((float)(a.X + f * (b.X - a.X)), (float)(a.Y + f * (b.Y - a.Y))));
                    d.Add(acc + f * len);
                }
                acc += len;
            }
            // A single point gives one sample at distance 0, and an empty path gives none.
            if (Path.Length == 1) { p.Add(Path[0]); d.Add(0); }
            Distance = d.ToArray();
            return p.ToArray();
        }

        /// <summary>
        /// Profile of Translation along Samples of the 64 bit image, bilinear.
        /// </summary>
        public static double[] Profile(IBitmap64 Bitmap, PointF[] Samples, BitmapColorTranslation Translation)
        {
            Size S = Bitmap.Size;
            double[] r = new double[Samples.Length];
            for (int k = 0; k < Samples.Length; k++)
            {
                PointF q = Samples[k];
                // The base pixel is clamped into the image and its right and lower neighbours to
                // the last column or row, so samples on or beyond the edge use edge pixels.
                int x0 = Math.Max(0, Math.Min(S.Width - 1, (int)Math.Floor(q.X))), y0 = Math.Max(0, Math.Min(S.Height - 1, (int)Math.Floor(q.Y)));
                int x1 = Math.Min(x0 + 1, S.Width - 1), y1 = Math.Min(y0 + 1, S.Height - 1);
                // The fractions are clamped to 0..1. For example, q = (2.25, 5.5) gives x0 = 2, y0
                // = 5 and weights 0.375, 0.125, 0.375, 0.125 for pixels (2,5), (3,5), (2,6),
                // (3,6).
                double fx = Math.Max(0, Math.Min(1, q.X - x0)), fy = Math.Max(0, Math.Min(1, q.Y - y0));
                r[k] = (1 - fx) * (1 - fy) * Translation.Color64Translation(Bitmap[x0, y0]) + fx * (1 - fy) * Translation.Color64Translation(Bitmap[x1, y0])
                     + (1 - fx) * fy * Translation.Color64Translation(Bitmap[x0, y1]) + fx * fy * Translation.Color64Translation(Bitmap[x1, y1]);
            }
            return r;
        }

        /// <summary>
        /// Recomputes and charts the profiles.
        /// </summary>
        public void UpdateDataNow()
        {
            try
            {
                // Clearing first means that without an image or a non-empty path the chart is
                // updated to empty rather than keeping old curves.
                UnitNumberChartWinCtrl.DataSource_Clear();
                if (BitmapManaged_.IsNotNullOrEmpty() && BitmapPathSelector_ != null && BitmapPathSelector_.Path != null && BitmapPathSelector_.Path.Length > 0)
                {
                    double[] Distance;
                    PointF[] Samples = PathSamples(BitmapPathSelector_.Path.Points, out Distance);
                    IBitmap64 b = BitmapManaged_.Bitmap64;
                    // Each curve is named by the translation's Name, or by its ToString when Name
                    // is empty.
                    foreach (BitmapColorTranslation t in BitmapColorTranslations)
                        UnitNumberChartWinCtrl.DataSource_Value(t.Name.Length > 0 ? t.Name : t.ToString(), Distance, Profile(b, Samples, t));
                }
                UnitNumberChartWinCtrl.DataSource_Update();
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateDataNow: Exception computing profile.", e); }
        }

        public Size ContentSize => ClientSize;
        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ContentSize);
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            // Draws the control at its own size into a temporary bitmap of at least 1×1 pixels,
            // then scales that into BitmapTargetBound on the given bitmap.
            using (Bitmap b = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                using (Graphics g = Graphics.FromImage(Bitmap)) g.DrawImage(b, BitmapTargetBound);
            }
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), BitmapPathSelector);
            UnitNumberChartWinCtrl.GetObjectData(prefix + 2.ToString(), info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // Assigning through the property hooks PathChanged on the restored selector and
            // recomputes the profile.
            BitmapPathSelector = info.GetValue(prefix + 1.ToString(), typeof(BitmapPathSelector)) as BitmapPathSelector;
            UnitNumberChartWinCtrl.SetObjectData(prefix + 2.ToString(), info, context);
        }
    }
}
