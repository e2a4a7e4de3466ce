/*
 * Draws a histogram as a bar chart inside fixed pixel margins, with optional chart title and
 * frequency-unit label. ChartData turns the raw cluster counts into probabilities, applies the
 * differential or cumulative mode, and then applies an optional unit conversion set by a subclass.
 * OnPaint and DrawContentToBitmap share DrawContent, so the screen and bitmap output match.
 * Setting the histogram, mode, colour or unit repaints the control. Mode, colour and the two title
 * flags are saved and restored under numbered keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Bar chart of a histogram: differential (frequency per cluster) or cumulative, the
    /// frequencies shown in a unit chosen by the subclass (probability by default).
    /// </summary>
    public class HistogramWinCtrl : BaseControl, IRecurSerializable, IGraphicsContentControl
    {
        /// <summary>
        /// Written under key 0 by GetObjectData.
        /// </summary>
        private const int ClassVersion = 0;
        /// <summary>
        /// Pixel margins between the drawing bound and the plot rectangle; the title and axis
        /// labels are drawn inside them.
        /// </summary>
        private const int MarginLeft = 50, MarginBottom = 30, MarginTop = 20, MarginRight = 10;

        public enum HistogramModes
        {
            Differential,
            CumulativeIncreasing,
            CumulativeDecreasing,
        }

        public HistogramWinCtrl()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        #region Data

        private Histogram Histogram_;
        /// <summary>
        /// The histogram shown.
        /// </summary>
        public Histogram Histogram
        {
            get { return Histogram_; }
            // There is no equality check, so assigning the same histogram again still repaints and
            // raises HistogramChanged.
            set { Histogram_ = value; Invalidate(); HistogramChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler HistogramChanged;

        private HistogramModes HistogramMode_ = HistogramModes.Differential;
        public HistogramModes HistogramMode
        {
            get { return HistogramMode_; }
            set { if (HistogramMode_ == value) return; HistogramMode_ = value; Invalidate(); }
        }

        private Color HistogramColor_ = Color.Blue;
        public Color HistogramColor
        {
            get { return HistogramColor_; }
            set { if (HistogramColor_ == value) return; HistogramColor_ = value; Invalidate(); }
        }

        public bool ShowTitleChart { get; set; } = true;
        public bool ShowAxisTitle { get; set; } = true;

        private IUnitId UnitIdValueFrequency_ = UnitId.Probability;
        /// <summary>
        /// When null, ChartData leaves the probabilities unconverted.
        /// </summary>
        private Func<double, double> ValueFrequencyFromProbability_ = null;

        /// <summary>
        /// Unit of the frequency axis and the conversion of probabilities into it (null:
        /// probabilities shown as they are).
        /// </summary>
        protected void UnitIdValueFrequency_set(IUnitId UnitId, Func<double, double> FromProbability)
        {
            UnitIdValueFrequency_ = UnitId;
            ValueFrequencyFromProbability_ = FromProbability;
            Invalidate();
        }

        /// <summary>
        /// Cluster edges, and the frequency shown for each cluster (after mode and unit conversion).
        /// </summary>
        public double[][] ChartData()
        {
            // Returns two empty arrays rather than null, so DrawContent stops after the frame and
            // titles.
            if (Histogram_ == null) return new double[][] { new double[0], new double[0] };
            HistogramData hd = Histogram_.Data();
            if (hd == null || hd.Length == 0) return new double[][] { new double[0], new double[0] };
            double sum = 0;
            for (int i = 0; i < hd.y.Length; i++) sum += hd.y[i];
            double[] y = new double[hd.y.Length];
            double acc = 0;
            for (int i = 0; i < hd.y.Length; i++)
            {
                // Normalises counts to probabilities; if the sum is 0, every p is 0. Example:
                // counts 1, 2, 1 give p = 0.25, 0.5, 0.25, and Increasing gives 0.25, 0.75, 1.
                double p = sum > 0 ? hd.y[i] / sum : 0;
                acc += p;
                switch (HistogramMode)
                {
                    case HistogramModes.CumulativeIncreasing: y[i] = acc; break;
                    // The share at or above this cluster: for the counts 1, 2, 1 this gives 1,
                    // 0.75, 0.25.
                    case HistogramModes.CumulativeDecreasing: y[i] = 1 - acc + p; break;
                    default: y[i] = p; break;
                }
                // The conversion is applied after the mode, so cumulative values are converted
                // too.
                if (ValueFrequencyFromProbability_ != null) y[i] = ValueFrequencyFromProbability_(y[i]);
            }
            return new double[][] { (double[])hd.x.Clone(), y };
        }

        #endregion

        #region Drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawContent(e.Graphics, ClientRectangle);
        }

        private void DrawContent(Graphics g, Rectangle rc)
        {
            double[][] d = ChartData();
            double[] x = d[0], y = d[1];
            // The plot rectangle is the bound minus the margins, kept at least 1×1 pixel.
            Rectangle plot = new Rectangle(rc.Left + MarginLeft, rc.Top + MarginTop, Math.Max(1, rc.Width - MarginLeft - MarginRight), Math.Max(1, rc.Height - MarginTop - MarginBottom));
            using (Pen axis = new Pen(ForeColor))
            using (Brush text = new SolidBrush(ForeColor))
            {
                g.DrawRectangle(axis, plot);
                if (ShowTitleChart && Text.Length > 0) g.DrawString(Text, Font, text, rc.Left + MarginLeft, rc.Top + 2);
                if (ShowAxisTitle) g.DrawString(UnitIdValueFrequency_ != null ? UnitIdValueFrequency_.Name : string.Empty, Font, text, rc.Left + 2, rc.Top + 2);
                if (x.Length == 0) return;
                double ymax = 0;
                foreach (double v in y) ymax = Math.Max(ymax, v);
                // If all values are 0 or below, 1 is used as the scale, which avoids division by
                // zero and leaves the bars flat.
                if (ymax <= 0) ymax = 1;
                // Each bar gets an equal share of the plot width. For example, 200 px and 10
                // clusters give 20 px per bar, filled 19 px wide to leave a 1 px gap.
                float w = (float)plot.Width / y.Length;
                using (Brush bar = new SolidBrush(HistogramColor))
                    for (int i = 0; i < y.Length; i++)
                    {
                        float h = (float)(y[i] / ymax * plot.Height);
                        g.FillRectangle(bar, plot.Left + i * w, plot.Bottom - h, Math.Max(1, w - 1), h);
                    }
                g.DrawString(x[0].ToString("G4"), Font, text, plot.Left, plot.Bottom + 2);
                // The last edge label starts 40 px left of the plot's right edge so it stays
                // inside the bound.
                g.DrawString(x[x.Length - 1].ToString("G4"), Font, text, plot.Right - 40, plot.Bottom + 2);
                g.DrawString(ymax.ToString("G3"), Font, text, rc.Left + 2, plot.Top);
            }
        }

        #endregion

        #region IGraphicsContentControl

        /// <summary>
        /// Content size equals client size, so the size conversion is the plain client-to-control
        /// one.
        /// </summary>
        public Size ContentSize => ClientSize;

        public Size SizeFromContentSize(Size ContentSize) => SizeFromClientSize(ContentSize);

        /// <summary>
        /// Fills the target bound with BackColor and then draws the same content as OnPaint, with
        /// the margins measured from the target bound.
        /// </summary>
        public void DrawContentToBitmap(Bitmap Bitmap, Rectangle BitmapTargetBound)
        {
            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                using (Brush b = new SolidBrush(BackColor)) g.FillRectangle(b, BitmapTargetBound);
                DrawContent(g, BitmapTargetBound);
            }
        }

        #endregion

        #region IRecurSerializable

        /// <summary>
        /// Keys are prefix, "_" and an index: 0 is the class version, then mode, colour, title flag
        /// and axis-title flag.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)HistogramMode);
            RecurSerializableDrawing.AddColor(info, prefix + 2.ToString(), HistogramColor);
            info.AddValue(prefix + 3.ToString(), ShowTitleChart);
            info.AddValue(prefix + 4.ToString(), ShowAxisTitle);
        }

        /// <summary>
        /// Reads back the keys GetObjectData writes; the mode and colour setters repaint only when
        /// the value differs.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            HistogramMode = (HistogramModes)info.GetInt32(prefix + 1.ToString());
            HistogramColor = RecurSerializableDrawing.GetColor(info, prefix + 2.ToString());
            ShowTitleChart = info.GetBoolean(prefix + 3.ToString());
            ShowAxisTitle = info.GetBoolean(prefix + 4.ToString());
        }

        #endregion
    }
}
