using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A scale drawn along a horizontal or vertical line: major and minor ticks over the <see cref="Range"/> [SI], tick labels in
    /// the standard unit of <see cref="Unit"/> and the axis text. Ticks and texts stand below a horizontal and right of a
    /// vertical line, or at the other side if <see cref="MirrorAxis"/>.
    /// </summary>
    public class AxisScale : ICloneable, IDisposable
    {
        public AxisScale()
        {
        }
        /// <summary>
        /// Copy of the scale's settings.
        /// </summary>
        /// <param name="From">Scale to copy.</param>
        /// <param name="CopyLine">If true the line (start and length) is copied too.</param>
        public AxisScale(AxisScale From, bool CopyLine) : this()
        {
            if (From == null) return;
            Range = From.Range;
            Unit = From.Unit;
            Text = From.Text;
            TicksMajor = From.TicksMajor;
            TicksMinor = From.TicksMinor;
            TicksMajorLength = From.TicksMajorLength;
            TicksMinorLength = From.TicksMinorLength;
            TickMajorForced = From.TickMajorForced;
            ShowAxisText = From.ShowAxisText;
            ShowTickLabel = From.ShowTickLabel;
            MirrorAxis = From.MirrorAxis;
            FlipText = From.FlipText;
            FlipAxisText = From.FlipAxisText;
            PenColor = From.PenColor;
            FontTick = From.FontTick;
            FontAxis = From.FontAxis;
            if (CopyLine) { LineStart = From.LineStart; LineLength = From.LineLength; LineIsVertical = From.LineIsVertical; }
        }
        public object Clone() { return new AxisScale(this, true); }
        /// <summary>
        /// Raised when a tick label is formatted; a handler may set the format of the unit.
        /// </summary>
        public event UnitFormatRequestedEventHandler UnitFormatRequested;
        public void Dispose() { }

        #region Settings

        /// <summary>
        /// Range of the scale [SI].
        /// </summary>
        public IRangeScalar Range { get; set; } = new RangeScalar(0, 1);
        /// <summary>
        /// Unit of the values.
        /// </summary>
        public IUnit Unit { get; set; }
        /// <summary>
        /// Axis text.
        /// </summary>
        public string Text { get; set; } = string.Empty;
        /// <summary>
        /// Number of major ticks.
        /// </summary>
        public int TicksMajor { get; set; } = 5;
        /// <summary>
        /// Number of minor ticks between two major ticks.
        /// </summary>
        public int TicksMinor { get; set; } = 4;
        public int TicksMajorLength { get; set; } = 6;
        public int TicksMinorLength { get; set; } = 3;
        /// <summary>
        /// Value [SI] a major tick must stand at (NaN: the range minimum).
        /// </summary>
        public double TickMajorForced { get; set; } = double.NaN;
        public bool ShowAxisText { get; set; } = true;
        public bool ShowTickLabel { get; set; } = true;
        /// <summary>
        /// If true ticks and texts stand at the other side of the line.
        /// </summary>
        public bool MirrorAxis { get; set; } = false;
        /// <summary>
        /// If true tick labels of a vertical line are written along the line.
        /// </summary>
        public bool FlipText { get; set; } = false;
        /// <summary>
        /// If true the axis text of a vertical line is turned the other way.
        /// </summary>
        public bool FlipAxisText { get; set; } = false;
        public Color PenColor { get; set; } = SystemColors.ControlText;
        public Font FontTick { get; set; } = SystemFonts.DefaultFont;
        public Font FontAxis { get; set; } = SystemFonts.DefaultFont;

        #endregion

        #region Line

        private PointF LineStart = PointF.Empty;
        private float LineLength = 100;
        private bool LineIsVertical = false;

        /// <summary>
        /// Line from the start point to the right (left for a negative length).
        /// </summary>
        public void LineHorizontal(PointF Start, float Length) { LineStart = Start; LineLength = Length; LineIsVertical = false; }
        /// <summary>
        /// Line from the start point downwards (upwards for a negative length).
        /// </summary>
        public void LineVertical(PointF Start, float Length) { LineStart = Start; LineLength = Length; LineIsVertical = true; }

        #endregion

        #region Geometry

        private double[] MajorValues()
        {
            IRangeScalar r = Range;
            if (r == null || double.IsNaN(r.Min) || double.IsNaN(r.Max) || r.Width <= 0 || double.IsInfinity(r.Width) || TicksMajor < 2) return new double[0];
            double step = r.Width / (TicksMajor - 1);
            double origin = double.IsNaN(TickMajorForced) ? r.Min : TickMajorForced;
            double first = origin - Math.Floor((origin - r.Min) / step) * step;
            System.Collections.Generic.List<double> l = new System.Collections.Generic.List<double>();
            for (double v = first; v <= r.Max + 1e-9 * r.Width; v += step) l.Add(v);
            return l.ToArray();
        }
        private string Label(double v)
        {
            IUnitCast uc = Unit == null ? null : Unit.Standard;
            double x = uc == null ? v : uc.FromSI(v);
            string fmt = uc != null && !string.IsNullOrEmpty(uc.Format) ? uc.Format : "g4";
            if (uc != null && UnitFormatRequested != null)
            {
                UnitFormatRequestedEventArgs a = new UnitFormatRequestedEventArgs(uc);
                UnitFormatRequested(this, a);
                if (!string.IsNullOrEmpty(a.Format)) fmt = a.Format;
            }
            return x.ToString(fmt);
        }
        private string AxisText
        {
            get
            {
                string u = Unit == null ? string.Empty : Unit.Standard.ShortName;
                return u.Length > 0 ? (Text ?? string.Empty) + " [" + u + "]" : Text ?? string.Empty;
            }
        }
        private SizeF MaxLabelSize
        {
            get
            {
                SizeF s = SizeF.Empty;
                foreach (double v in MajorValues())
                {
                    Size ts = TextRenderer.MeasureText(Label(v), FontTick);
                    s = new SizeF(Math.Max(s.Width, ts.Width), Math.Max(s.Height, ts.Height));
                }
                return s;
            }
        }
        /// <summary>
        /// Extent of the scale: <see cref="SizeF.Width"/> along the line, <see cref="SizeF.Height"/> across it (ticks and texts).
        /// </summary>
        public SizeF Size
        {
            get
            {
                SizeF ls = MaxLabelSize;
                float depth = TicksMajorLength;
                if (ShowTickLabel) depth += LineIsVertical && !FlipText ? ls.Width : ls.Height;
                if (ShowAxisText && AxisText.Length > 0) depth += TextRenderer.MeasureText(AxisText, FontAxis).Height;
                return new SizeF(Math.Abs(LineLength), depth);
            }
        }
        /// <summary>
        /// Distance [pixel] between two major ticks along the line: in X for a horizontal line, in Y for a vertical one; empty without two ticks.
        /// </summary>
        public PointF TickMajorOffset
        {
            get
            {
                double[] major = MajorValues();
                if (major.Length < 2) return PointF.Empty;
                float d = (float)((major[1] - major[0]) / Range.Width * Math.Abs(LineLength));
                return LineIsVertical ? new PointF(0, d) : new PointF(d, 0);
            }
        }
        /// <summary>
        /// How far the tick labels reach beyond the ends of the line.
        /// </summary>
        public float LineLengthExcess
        {
            get
            {
                if (!ShowTickLabel) return 0;
                SizeF ls = MaxLabelSize;
                return (LineIsVertical && !FlipText ? ls.Height : ls.Width) / 2f;
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the scale.
        /// </summary>
        public void DrawAxis(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            IRangeScalar r = Range;
            PointF end = LineIsVertical ? new PointF(LineStart.X, LineStart.Y + LineLength) : new PointF(LineStart.X + LineLength, LineStart.Y);
            // unit normal pointing to the tick side: right of a vertical line, below a horizontal one
            float nx = LineIsVertical ? 1 : 0, ny = LineIsVertical ? 0 : 1;
            if (MirrorAxis) { nx = -nx; ny = -ny; }
            using (Pen p = new Pen(PenColor))
            using (Brush b = new SolidBrush(PenColor))
            {
                g.DrawLine(p, LineStart, end);
                if (r == null || r.Width <= 0 || double.IsInfinity(r.Width)) return;
                Func<double, PointF> At = v =>
                {
                    float f = (float)((v - r.Min) / r.Width) * LineLength;
                    return LineIsVertical ? new PointF(LineStart.X, LineStart.Y + f) : new PointF(LineStart.X + f, LineStart.Y);
                };
                double[] major = MajorValues();
                double step = major.Length > 1 ? major[1] - major[0] : r.Width;
                for (int i = 0; i < major.Length; i++)
                {
                    PointF pt = At(major[i]);
                    g.DrawLine(p, pt, new PointF(pt.X + nx * TicksMajorLength, pt.Y + ny * TicksMajorLength));
                    for (int k = 1; k <= TicksMinor && i < major.Length - 1; k++)
                    {
                        PointF pm = At(major[i] + k * step / (TicksMinor + 1));
                        g.DrawLine(p, pm, new PointF(pm.X + nx * TicksMinorLength, pm.Y + ny * TicksMinorLength));
                    }
                    if (!ShowTickLabel) continue;
                    string s = Label(major[i]);
                    Size ts = TextRenderer.MeasureText(s, FontTick);
                    PointF c = new PointF(pt.X + nx * TicksMajorLength, pt.Y + ny * TicksMajorLength);
                    if (LineIsVertical && FlipText)
                    {
                        GraphicsState gs = g.Save();
                        g.TranslateTransform(c.X + (nx < 0 ? -ts.Height : 0), c.Y);
                        g.RotateTransform(-90f);
                        g.DrawString(s, FontTick, b, -ts.Width / 2f, 0);
                        g.Restore(gs);
                    }
                    else if (LineIsVertical)
                        g.DrawString(s, FontTick, b, nx < 0 ? c.X - ts.Width : c.X, c.Y - ts.Height / 2f);
                    else
                        g.DrawString(s, FontTick, b, c.X - ts.Width / 2f, ny < 0 ? c.Y - ts.Height : c.Y);
                }
                if (!ShowAxisText || AxisText.Length == 0) return;
                SizeF ls = ShowTickLabel ? MaxLabelSize : SizeF.Empty;
                float off = TicksMajorLength + (ShowTickLabel ? (LineIsVertical && !FlipText ? ls.Width : ls.Height) : 0);
                Size at = TextRenderer.MeasureText(AxisText, FontAxis);
                PointF mid = new PointF((LineStart.X + end.X) / 2f + nx * off, (LineStart.Y + end.Y) / 2f + ny * off);
                if (LineIsVertical)
                {
                    GraphicsState gs = g.Save();
                    g.TranslateTransform(mid.X + (nx < 0 ? -at.Height : 0), mid.Y);
                    if (FlipAxisText) { g.RotateTransform(90f); g.DrawString(AxisText, FontAxis, b, -at.Width / 2f, -at.Height); }
                    else { g.RotateTransform(-90f); g.DrawString(AxisText, FontAxis, b, -at.Width / 2f, 0); }
                    g.Restore(gs);
                }
                else
                    g.DrawString(AxisText, FontAxis, b, mid.X - at.Width / 2f, ny < 0 ? mid.Y - at.Height : mid.Y);
            }
        }

        #endregion
    }
}
