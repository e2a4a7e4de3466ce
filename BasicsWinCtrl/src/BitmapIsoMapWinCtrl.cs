/*
 * Draws an iso-map of one colour channel of a BitmapManaged, with pixel counts per value band.
 * Values() turns the float pixels of the chosen channel into doubles according to BitmapValueMode.
 * UpdateDataNow() sorts each value into a band of Palette, or of a default palette spread over the
 * value range. It then paints each pixel in its band's colour into a new Bitmap shown by
 * ImageWithAxisWinCtrl, and rebuilds the statistics table. Setting BitmapManaged, ColorChannel,
 * BitmapValueMode or FlipVertically recomputes at once; setting Palette does not, so
 * UpdateDataNow() has to be called after it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Iso-map of one colour channel of an image: every pixel painted in the colour of the value
    /// band of a contour palette it falls into, with the pixel statistics per band.
    /// </summary>
    public class BitmapIsoMapWinCtrl : BaseControl, IRecurSerializable, IGraphicsContentControl
    {
        /// <summary>
        /// Written under key 0 by GetObjectData.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Values the bands apply to: the image values (in the units of its value range), the
        /// stored channel values, or values relative to [min, max] or [0, max].
        /// </summary>
        public enum BitmapValueModes
        {
            Bitmap,
            ColorChannel,
            /// <summary>
            /// The relative modes start from the same range-scaled values as Bitmap. They then
            /// shift and divide them so the lowest value (MinMax) or zero (ZeroMax) becomes 0 and
            /// the highest becomes 1.
            /// </summary>
            RelativeRangeMinMax,
            RelativeRangeZeroMax,
        }

        private BaseControlLabelled bcl_Chart;
        private ControlArrayWinCtrl ca_ButtonBar;
        private ButtonWinCtrl bt_ContourPalette;

        public BitmapIsoMapWinCtrl()
        {
            ImageWithAxisWinCtrl = new ImageWithAxisWinCtrl();
            bt_ContourPalette = new ButtonWinCtrl(Resources.Icons.PreDef.IsoMap) { ImagePadding = ButtonImagePadding };
            // The menu's handler passes its sender and arguments on to
            // ContextMenuStrip_ButtonContourPalette_Opening, so the owner of this control decides
            // what the menu does.
            bt_ContourPalette.ContextMenuStrip = ContextMenuStripNew((ss, ee) => ContextMenuStrip_ButtonContourPalette_Opening?.Invoke(ss, ee));
            // A left click opens the same menu at the mouse position.
            bt_ContourPalette.Click += (ss, ee) => bt_ContourPalette.ContextMenuStrip.Show(Control.MousePosition);
            ca_ButtonBar = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[] { bt_ContourPalette });
            bcl_Chart = new BaseControlLabelled(ImageWithAxisWinCtrl, ca_ButtonBar) { Text = "iso-map" };
            Controls_Add(bcl_Chart);
            // Keeps the labelled chart filling the whole client area.
            SizeChanged += (ss, ee) => bcl_Chart.Size = ClientSize;
        }

        #region Data

        public ImageWithAxisWinCtrl ImageWithAxisWinCtrl { get; private set; }
        public Label Label => bcl_Chart.Label;

        public bool ButtonBarVisible
        {
            get { return ca_ButtonBar.Visible; }
            set { ca_ButtonBar.Visible = value; }
        }

        /// <summary>
        /// Raised when the menu of the palette button opens.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_ButtonContourPalette_Opening;

        private bool FlipVertically_ = false;
        public bool FlipVertically
        {
            get { return FlipVertically_; }
            set { if (FlipVertically_ == value) return; FlipVertically_ = value; UpdateDataNow(); }
        }

        private BitmapManaged BitmapManaged_;
        public BitmapManaged BitmapManaged
        {
            get { return BitmapManaged_; }
            // There is no equality check here, so assigning the same object again recomputes the
            // map after its pixels have changed.
            set { BitmapManaged_ = value; UpdateDataNow(); }
        }

        private ColorChannel ColorChannel_ = ColorChannel.R;
        public ColorChannel ColorChannel
        {
            get { return ColorChannel_; }
            set { if (ColorChannel_ == value) return; ColorChannel_ = value; UpdateDataNow(); }
        }

        private BitmapValueModes BitmapValueMode_ = BitmapValueModes.Bitmap;
        public BitmapValueModes BitmapValueMode
        {
            get { return BitmapValueMode_; }
            set { if (BitmapValueMode_ == value) return; BitmapValueMode_ = value; UpdateDataNow(); }
        }

        /// <summary>
        /// Band limits and colours; null: ten bands over the range of the values.
        /// </summary>
        public ContourLevelPalette Palette { get; set; }

        /// <summary>
        /// Per band: value range, number of pixels and their share of the image (columns of a
        /// table, the first row is the header).
        /// </summary>
        public string[][] BitmapManaged_Statistics_Unit { get; private set; } = new string[][] { new string[0] };

        /// <summary>
        /// The values [x, y] the bands apply to (see <see cref="BitmapValueMode"/>).
        /// </summary>
        public double[,] Values()
        {
            if (BitmapManaged_.IsNullOrEmpty()) return null;
            IBitmapF b = BitmapManaged_.BitmapF;
            // This is null when the image info has no Range; the scaling below then falls back to
            // the raw 0..1 value.
            IRangeScalar rs = BitmapManaged_.ImageContext.ImageInfo.Range != null ? BitmapManaged_.ImageContext.ImageInfo.Range[ColorChannel_] : null;
            bool scaled = BitmapValueMode_ != BitmapValueModes.ColorChannel;
            // Example: with a channel range of [20, 80], a stored value of 0.5 gives 20 + 0.5 * 60
            // = 50. In ColorChannel mode it stays 0.5.
            double Min = scaled && rs != null ? rs.Min : 0, Width = scaled && rs != null ? rs.Max - rs.Min : 1;
            Size S = b.Size;
            double[,] v = new double[S.Width, S.Height];
            double lo = double.MaxValue, hi = double.MinValue;
            for (int x = 0; x < S.Width; x++)
                for (int y = 0; y < S.Height; y++)
                {
                    ColorF c = b[x, y];
                    // Any channel other than G or B is read from R.
                    double d = Min + (ColorChannel_ == ColorChannel.G ? c.G : ColorChannel_ == ColorChannel.B ? c.B : c.R) * Width;
                    v[x, y] = d; lo = Math.Min(lo, d); hi = Math.Max(hi, d);
                }
            if (BitmapValueMode_ == BitmapValueModes.RelativeRangeMinMax || BitmapValueMode_ == BitmapValueModes.RelativeRangeZeroMax)
            {
                // Example: values from 50 to 90 in MinMax mode give o = 50 and w = 40, so 70 maps
                // to 0.5. In ZeroMax mode o = 0 and w = 90, so 70 maps to about 0.78. If w is 0,
                // every value becomes 0.
                double o = BitmapValueMode_ == BitmapValueModes.RelativeRangeMinMax ? lo : 0, w = hi - o;
                for (int x = 0; x < S.Width; x++)
                    for (int y = 0; y < S.Height; y++)
                        v[x, y] = w != 0 ? (v[x, y] - o) / w : 0;
            }
            return v;
        }

        /// <summary>
        /// Recomputes the map and the band statistics.
        /// </summary>
        public void UpdateDataNow()
        {
            try
            {
                double[,] v = Values();
                // With no image, the map is cleared and the table is reset to a single empty
                // column.
                if (v == null) { ImageWithAxisWinCtrl.Image = null; BitmapManaged_Statistics_Unit = new string[][] { new string[0] }; return; }
                int W = v.GetLength(0), H = v.GetLength(1);
                double lo = double.MaxValue, hi = double.MinValue;
                foreach (double d in v) { lo = Math.Min(lo, d); hi = Math.Max(hi, d); }
                // If every pixel has the same value, for example 5, the default palette spans [5,
                // 6] so that its range is not zero wide.
                ContourLevelPalette p = Palette ?? new ContourLevelPalette(ContourLevelPalette.LimitValueArray(ContourLevelPalette.LengthDefault, new RangeScalar(lo, hi > lo ? hi : lo + 1)), null);
                // A palette of Length limits separates Length + 1 bands.
                int nb = p.Length + 1;
                int[] count = new int[nb];
                Bitmap bmp = new Bitmap(W, H);
                for (int x = 0; x < W; x++)
                    for (int y = 0; y < H; y++)
                    {
                        int i = p.IndexOf(v[x, y]);
                        // Indices from IndexOf are clamped into 0..p.Length, so each pixel is
                        // counted in exactly one band.
                        int band = i < 0 ? 0 : i > p.Length ? p.Length : i;
                        count[band]++;
                        // The top band, index p.Length, takes the colour of index p.Length - 1.
                        Color c = p.Color(Math.Min(band, p.Length - 1));
                        // When flipped, row y is written to H - 1 - y; for example, with H = 100,
                        // row 0 lands on row 99.
                        bmp.SetPixel(x, FlipVertically_ ? H - 1 - y : y, c);
                    }
                ImageWithAxisWinCtrl.Image = bmp;
                // Each column holds its header at index 0 and bands 0..nb-1 at indices 1..nb.
                string[] cRange = new string[nb + 1], cPixels = new string[nb + 1], cArea = new string[nb + 1];
                cRange[0] = "range"; cPixels[0] = "pixels"; cArea[0] = "area";
                for (int k = 0; k < nb; k++)
                {
                    IRangeScalar r = p.Range(k);
                    // Open band ends at infinity or at the double extremes show as ∞ signs; the
                    // other limits use four significant digits.
                    cRange[k + 1] = "[" + (double.IsInfinity(r.Min) || r.Min == double.MinValue ? "-∞" : r.Min.ToString("G4")) + ", " + (double.IsInfinity(r.Max) || r.Max == double.MaxValue ? "∞" : r.Max.ToString("G4")) + "]";
                    cPixels[k + 1] = count[k].ToString();
                    // Example: 250 of 1000 pixels gives "25 %".
                    cArea[k + 1] = (100.0 * count[k] / (W * H)).ToString("0.##") + " %";
                }
                BitmapManaged_Statistics_Unit = new string[][] { cRange, cPixels, cArea };
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateDataNow: Exception computing iso-map.", e); }
        }

        #endregion

        #region IGraphicsContentControl

        public Size ContentSize => ImageWithAxisWinCtrl.ContentSize;
        /// <summary>
        /// This is the size the inner chart needs for that content, plus the border of this
        /// control.
        /// </summary>
        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ImageWithAxisWinCtrl.SizeFromContentSize(ContentSize));
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound) => ImageWithAxisWinCtrl.DrawContentToBitmap(Bitmap, BitmapTargetBound);

        #endregion

        #region IRecurSerializable

        /// <summary>
        /// Keys are the prefix with "_" and 0 to 4 appended; the chart writes its own keys under
        /// the prefix with "_5".
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)ColorChannel);
            info.AddValue(prefix + 2.ToString(), (int)BitmapValueMode);
            info.AddValue(prefix + 3.ToString(), FlipVertically);
            info.AddValue(prefix + 4.ToString(), Palette);
            ImageWithAxisWinCtrl.GetObjectData(prefix + 5.ToString(), info, context);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // The setters below each recompute the map when their value changes. Palette is
            // assigned last and, like any Palette assignment, does not trigger a recompute.
            ColorChannel = (ColorChannel)info.GetInt32(prefix + 1.ToString());
            BitmapValueMode = (BitmapValueModes)info.GetInt32(prefix + 2.ToString());
            FlipVertically = info.GetBoolean(prefix + 3.ToString());
            Palette = info.GetValue(prefix + 4.ToString(), typeof(ContourLevelPalette)) as ContourLevelPalette;
            ImageWithAxisWinCtrl.SetObjectData(prefix + 5.ToString(), info, context);
        }

        #endregion
    }
}
