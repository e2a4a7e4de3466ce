/*
 * Computes the per-channel average, population standard deviation, minimum, maximum and pixel
 * count of the managed image over a chosen set of pixels, and shows them in a read-only
 * DataGridView on a tab page. The data source picks the pixels: each frame separately, the first
 * frame, the union of all frames, the whole image, or the single pixel under the mouse.
 * UpdateTable recomputes everything through StatisticsOfDataSource and rebuilds the grid. It runs
 * on image, content and frame changes, on a data source change and, in cursor mode, on each mouse
 * move. The grid exists only after TabPages has been called once; before that UpdateTable does
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Average, standard deviation, minimum and maximum of the pixel values per colour channel
    /// inside the frames, the whole image or at the cursor, shown in a table.
    /// </summary>
    [DisplayName("Pixel statistics")]
    [DisplayIconName("StatisticsRed")]
    [Description("Statistics of the pixel values inside frames, the full image or at the cursor.")]
    [ImageToolReadOnly]
    public class BitmapManagedTool_PixelStatistics : BitmapManagedToolBase, IBitmapManagedTool, IImageToolWithTabPage
    {
        /// <summary>
        /// Written first by GetObjectData; SetObjectData reads it but does not act on it.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Rows of the statistics table (and indices of the arrays <see cref="Statistics(BitmapRegionSelector)"/> returns).
        /// </summary>
        public enum DataGridRowContent
        {
            /// <summary>
            /// Each channel takes four consecutive indices (average, deviation, minimum, maximum),
            /// and Statistics finds a channel's block at 4 * channel index. R, G and B must
            /// therefore stay at indices 0 to 11 in this order.
            /// </summary>
            R_ave, R_stddev, R_min, R_max,
            G_ave, G_stddev, G_min, G_max,
            B_ave, B_stddev, B_min, B_max,
            pixels,
        }

        /// <summary>
        /// Pixels the statistics are taken of.
        /// </summary>
        public enum DataSource
        {
            Frames,
            SelectedFirstOrFullFrame,
            FullFrame,
            Cursor,
            FramesUnion,
        }

        public enum DisplayModes
        {
            StatisticsOnly,
            HistogramOnly,
            HistogramTop,
            HistogramBottom,
            HistogramLeft,
            HistogramRight,
        }

        private DataSource DataSourceMode_ = DataSource.Frames;
        private DisplayModes DisplayMode_ = DisplayModes.StatisticsOnly;
        /// <summary>
        /// (-1, -1) means no pixel is under the cursor.
        /// </summary>
        private Point CursorLocation = new Point(-1, -1);

        public BitmapManagedTool_PixelStatistics()
        {
            // These handlers cost nothing before the tab page exists, since UpdateTable returns at
            // once without a grid.
            BitmapManagedChanged += (ss, ee) => UpdateTable();
            BitmapManagedContentChanged += (ss, ee) => UpdateTable();
            FramesChanged += (ss, ee) => UpdateTable();
        }
        public BitmapManagedTool_PixelStatistics(BitmapManagedTool_PixelStatistics From) : this()
        {
            // Only the modes are copied; the cursor position and the grid belong to each instance.
            DataSourceMode_ = From.DataSourceMode_;
            DisplayMode_ = From.DisplayMode_;
        }

        public DataSource DataSourceMode
        {
            get { return DataSourceMode_; }
            // An unchanged value returns early, so neither a recompute nor the event happens.
            set { if (DataSourceMode_ == value) return; DataSourceMode_ = value; UpdateTable(); DataSourceModeChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler DataSourceModeChanged;

        public DisplayModes DisplayMode
        {
            get { return DisplayMode_; }
            // DisplayMode only raises its event; nothing in this class reads it when filling the
            // table.
            set { if (DisplayMode_ == value) return; DisplayMode_ = value; DisplayModeChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler DisplayModeChanged;

        #region Statistics

        /// <summary>
        /// Statistics of the pixels inside Frame (null: the whole image), indexed by
        /// <see cref="DataGridRowContent"/>. The values are in the units of the image value range.
        /// </summary>
        public double[] Statistics(BitmapRegionSelector Frame)
        {
            // A null frame stays a null entry, which the array overload reads as the whole image.
            return Statistics(new BitmapRegionSelector[] { Frame });
        }

        /// <summary>
        /// Statistics of the pixels inside any of Frames (a null entry: the whole image).
        /// </summary>
        public double[] Statistics(BitmapRegionSelector[] Frames)
        {
            // Every entry starts as NaN. An empty image therefore yields NaN everywhere, including
            // the pixel count, while an empty selection yields NaN for all but a pixel count of 0.
            double[] r = new double[Enum.GetValues(typeof(DataGridRowContent)).Length];
            for (int i = 0; i < r.Length; i++) r[i] = double.NaN;
            if (BitmapManaged.IsNullOrEmpty()) return r;
            IBitmapF bmp = BitmapManaged.BitmapF;
            Size S = bmp.Size;
            Rectangle Full = S.ToRectangle();
            ColorChannel[] Channels = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };
            // Stored values are fractions of the channel range and are mapped to Min + value *
            // (Max - Min). For example, a stored 0.25 on a range of 0..400 becomes 100. Without a
            // range the stored value is used as is (Min 0, Width 1).
            ArrayOfAnyType<ColorChannel, IRangeScalar> Range = BitmapManaged.ImageContext.ImageInfo.Range;
            double[] Min = new double[3], Width = new double[3];
            for (int c = 0; c < 3; c++)
            {
                IRangeScalar rs = Range != null ? Range[Channels[c]] : null;
                Min[c] = rs != null ? rs.Min : 0; Width[c] = rs != null ? rs.Max - rs.Min : 1;
            }
            Rectangle[] Rects = new Rectangle[Frames.Length];
            Func<float, float, RectangleF, bool>[] Selectors = new Func<float, float, RectangleF, bool>[Frames.Length];
            Rectangle Envelope = Rectangle.Empty;
            for (int f = 0; f < Frames.Length; f++)
            {
                BitmapRegionSelector brs = Frames[f];
                // A null or empty frame means the whole image; any other frame is turned into a
                // whole-pixel rectangle and clipped to the image.
                Rects[f] = brs.IsNullOrEmpty() ? Full : brs.Frame.ToRectangle().Restrict(Full);
                // Rectangular shapes need no per-pixel test; other shapes use the frame's
                // InSelector to decide membership inside the rectangle.
                Selectors[f] = brs.IsNullOrEmpty() || brs.Shape.IsRectangular() ? (Func<float, float, RectangleF, bool>)((ix, iy, rx) => true) : brs.InSelector;
                // Only the envelope of all rectangles is scanned, so the cost follows the selected
                // area rather than the image size.
                Envelope = f == 0 ? Rects[f] : Rectangle.Union(Envelope, Rects[f]);
            }
            // Minimum and maximum start at the opposite extremes, so the first pixel inside
            // replaces both.
            double[] Sum = new double[3], Sum2 = new double[3], Mn = new double[] { double.MaxValue, double.MaxValue, double.MaxValue }, Mx = new double[] { double.MinValue, double.MinValue, double.MinValue };
            long N = 0;
            for (int x = Envelope.Left; x < Envelope.Right; x++)
                for (int y = Envelope.Top; y < Envelope.Bottom; y++)
                {
                    bool inside = false;
                    // The search stops at the first frame containing the pixel, so a pixel inside
                    // several frames is counted once; this makes FramesUnion a union rather than a
                    // sum.
                    for (int f = 0; f < Frames.Length && !inside; f++)
                        inside = Rects[f].Contains(x, y) && Selectors[f](x, y, Rects[f]);
                    if (!inside) continue;
                    ColorF cf = bmp[x, y];
                    // Values are converted to range units before summing, so every result is in
                    // range units.
                    double[] v = new double[] { Min[0] + cf.R * Width[0], Min[1] + cf.G * Width[1], Min[2] + cf.B * Width[2] };
                    for (int c = 0; c < 3; c++)
                    {
                        Sum[c] += v[c]; Sum2[c] += v[c] * v[c];
                        Mn[c] = Math.Min(Mn[c], v[c]); Mx[c] = Math.Max(Mx[c], v[c]);
                    }
                    N++;
                }
            // The count is written before the N == 0 return, so an empty selection still reports 0
            // pixels.
            r[(int)DataGridRowContent.pixels] = N;
            if (N == 0) return r;
            for (int c = 0; c < 3; c++)
            {
                int o = 4 * c;
                double ave = Sum[c] / N;
                r[o + 0] = ave;
                // The pixels are the whole population, so the deviation is divided by N.
                r[o + 1] = Math.Sqrt(Math.Max(0, Sum2[c] / N - ave * ave));
                r[o + 2] = Mn[c];
                r[o + 3] = Mx[c];
            }
            return r;
        }

        /// <summary>
        /// Statistics of the data source: one column per frame for <see cref="DataSource.Frames"/>,
        /// one column otherwise.
        /// </summary>
        public double[][] StatisticsOfDataSource()
        {
            // Without an image an empty array stands in for the frames, so the cases below need no
            // null check.
            BitmapRegionSelector[] frames = BitmapManaged.IsNotNullOrEmpty() ? ~BitmapManaged.Frames : new BitmapRegionSelector[0];
            switch (DataSourceMode)
            {
                case DataSource.Frames:
                    // With no frames, Frames mode shows the whole image as a single column rather
                    // than an empty table.
                    if (frames.LengthSafe() == 0) return new double[][] { Statistics((BitmapRegionSelector)null) };
                    return frames.Convert(fx => Statistics(fx));
                case DataSource.SelectedFirstOrFullFrame:
                    return new double[][] { Statistics(frames.LengthSafe() > 0 ? frames[0] : null) };
                case DataSource.FramesUnion:
                    return new double[][] { frames.LengthSafe() > 0 ? Statistics(frames) : Statistics((BitmapRegionSelector)null) };
                case DataSource.Cursor:
                    // Outside the image, the empty selector array gives a column of NaN with a
                    // pixel count of 0 when an image is loaded.
                    if (CursorLocation.X < 0 || CursorLocation.Y < 0) return new double[][] { Statistics(new BitmapRegionSelector[0]) };
                    // A 1 x 1 rectangle at the floored cursor pixel.
                    return new double[][] { Statistics(new BitmapRegionSelector { Frame = new RectangleF(CursorLocation.X, CursorLocation.Y, 1, 1), Shape = BitmapRegionSelector.Shapes.Rectangle }) };
                case DataSource.FullFrame:
                default:
                    return new double[][] { Statistics((BitmapRegionSelector)null) };
            }
        }

        #endregion

        #region Table

        private DataGridView dgv_Table;
        private TabPageWinCtrl tp_Statistics;
        private TabPageWinCtrl[] TabPages_;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The controls are built once, on the first call; later calls only refresh the icon
            // for the requested size.
            if (TabPages_ == null)
            {
                dgv_Table = new DataGridView
                {
                    ReadOnly = true,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                };
                tp_Statistics = new TabPageWinCtrl { Text = "statistics", ClientControl = dgv_Table };
                TabPages_ = new TabPageWinCtrl[] { tp_Statistics };
                // The grid is filled right away, because UpdateTable ignored every change made
                // before the grid existed.
                UpdateTable();
                TabPagesChanged?.Invoke(this, new EventArgsWithObjReplacement<TabPageWinCtrl[]> { OldData = null, NewData = TabPages_ });
            }
            tp_Statistics.Image = Resources.Icons.PreDef.StatisticsRed.ToBitmap(ImageSize);
            return TabPages_;
        }
        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        private void UpdateTable()
        {
            // There is no grid until TabPages has been called.
            if (dgv_Table == null) return;
            try
            {
                double[][] data = StatisticsOfDataSource();
                // The grid is rebuilt from scratch because the number of columns changes with the
                // data source and the frame count.
                dgv_Table.Rows.Clear();
                dgv_Table.Columns.Clear();
                for (int k = 0; k < data.Length; k++)
                    dgv_Table.Columns.Add("c" + k, data.Length > 1 ? "frame " + (k + 1) : DataSourceMode.DisplayName());
                foreach (DataGridRowContent rc in Enum.GetValues(typeof(DataGridRowContent)))
                {
                    int row = dgv_Table.Rows.Add();
                    dgv_Table.Rows[row].HeaderCell.Value = rc.DisplayName();
                    dgv_Table.Rows[row].HeaderCell.ToolTipText = rc.ToolTipText();
                    for (int k = 0; k < data.Length; k++)
                        dgv_Table.Rows[row].Cells[k].Value = rc == DataGridRowContent.pixels ? data[k][(int)rc].ToString("0") : data[k][(int)rc].ToString("G5");
                }
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".UpdateTable: Exception updating statistics.", e); }
        }

        #endregion

        #region Client control and tool strip

        private Control ClientControl_;
        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                // The early return prevents a double subscription, and the old control stops
                // feeding cursor positions once it is replaced.
                if (ClientControl_ == value) return;
                if (ClientControl_ != null) ClientControl_.MouseMove -= ClientControl_MouseMove;
                ClientControl_ = value;
                if (ClientControl_ != null) ClientControl_.MouseMove += ClientControl_MouseMove;
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are only tracked in cursor mode, so other modes do not recompute on every
            // move. On switching into cursor mode, the last stored position is used until the
            // mouse moves again.
            if (DataSourceMode != DataSource.Cursor || !(ClientControl_ is IImageHitTest)) return;
            ImageHitTestInfo hti = (ClientControl_ as IImageHitTest).ImageHitTest(e.Location);
            // The location is floored to the pixel containing it; for example, an image location
            // of (12.7, 3.2) selects pixel (12, 3). A miss resets the position to (-1, -1).
            CursorLocation = hti.Valid ? new Point((int)Math.Floor(hti.ImageLocation.X), (int)Math.Floor(hti.ImageLocation.Y)) : new Point(-1, -1);
            UpdateTable();
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.StatisticsRed.ToBitmap(ImageSize)) { ToolTipText = "Pixel statistics" + "\n" + ToolTipText_RightClick };
            mi.DropDownOpening += (ss, ee) =>
            {
                // The entries are rebuilt on every opening so the check mark follows the current
                // data source.
                mi.DropDownItems.Clear();
                foreach (DataSource ds in Enum.GetValues(typeof(DataSource)))
                {
                    DataSource dsx = ds;
                    mi.DropDownItems.Add(new ToolStripMenuItem(dsx.DisplayName(), dsx.ToIcon().ToBitmap(ToolStripMenuItemIconSize), (s, e) => DataSourceMode = dsx) { Checked = DataSourceMode == dsx });
                }
            };
            // This entry gives the item a drop-down to open before any real entries exist; the
            // opening handler clears it and adds them.
            mi.DropDownItems.Add(new ToolStripMenuItem("..."));
            return new ToolStripItem[] { mi };
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix plus _0, _1 and _2, and SetObjectData reads the same keys.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)DataSourceMode);
            info.AddValue(prefix + 2.ToString(), (int)DisplayMode);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The class version is read but not used.
            info.GetInt32(prefix + 0.ToString());
            // Assigning through the properties raises their change events; the data source
            // assignment also refreshes the table.
            DataSourceMode = (DataSource)info.GetInt32(prefix + 1.ToString());
            DisplayMode = (DisplayModes)info.GetInt32(prefix + 2.ToString());
        }

        #endregion
    }
}
