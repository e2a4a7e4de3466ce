/*
 * Draws unit number series as a line chart on a double-buffered panel inside a labelled frame.
 * Callers fill the private state through the DataSource_ methods: titles and units, series, fixed
 * ranges and widening. Most of these methods only store their values. DataSource_Update or a
 * property setter invalidates the panel, and its Paint handler runs Draw. Draw converts SI values
 * to each axis unit's standard, works out ranges and ticks, lays out the title, legend and axes,
 * then plots the series and the pointer cross. The same Draw renders into a bitmap for the copy
 * menu item, and three display settings are saved and restored through GetObjectData and
 * SetObjectData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Labelled line chart of unit number series: values [SI] are drawn in the standard units of the x and y units, with
    /// axes, titles and legend. The data are given by <see cref="DataSource_Label"/>, <see cref="DataSource_Value"/> and
    /// shown by <see cref="DataSource_Update"/>.
    /// </summary>
    public class UnitNumberChartWinCtrl : BaseControl, IRecurSerializable
    {
        #region Nested types

        /// <summary>
        /// What a title shows.
        /// </summary>
        public enum TitleModes { None, UserDef, UnitNameLong, UnitNameShort, UserDefAndUnitShort }
        /// <summary>
        /// What is drawn.
        /// </summary>
        public enum DisplayModes { ChartOnly, ChartWithGrid }
        /// <summary>
        /// Colors of the series.
        /// </summary>
        public enum ColorModes { Default, UserDefined }
        /// <summary>
        /// Where the legend stands.
        /// </summary>
        public enum LegendAlignments { None, Left, Right, Top, Bottom }
        /// <summary>
        /// Pointer over the chart.
        /// </summary>
        public enum PointerModes { None, Cross }

        /// <summary>
        /// One added series: X and Y hold SI values paired by index, and only the first
        /// min(X.Length, Y.Length) pairs are drawn.
        /// </summary>
        private class Series
        {
            public string Name;
            public double[] X, Y;
            /// <summary>
            /// If true the series gets dots and no line, whatever LineStyle is.
            /// </summary>
            public bool Points;
        }
        /// <summary>
        /// Double buffering keeps the repaint on every mouse move from flickering, and ResizeRedraw
        /// repaints the whole panel on resize because the whole layout depends on its size.
        /// </summary>
        private class ChartPanel : Panel { public ChartPanel() { DoubleBuffered = true; ResizeRedraw = true; } }

        #endregion

        #region Static

        /// <summary>
        /// Series colors cycle through this list by series index when no user colors apply.
        /// </summary>
        private static readonly Color[] ColorsDefault = new Color[] { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal, Color.Magenta, Color.Olive, Color.Navy };
        /// <summary>
        /// Draw uses only the 2D font; both setters ignore null, so neither font is ever null.
        /// </summary>
        private static Font FontChart2DDefault_ = SystemFonts.DefaultFont;
        private static Font FontChart3DDefault_ = SystemFonts.DefaultFont;
        /// <summary>
        /// Font of two-dimensional charts.
        /// </summary>
        public static Font FontChart2DDefault { get { return FontChart2DDefault_; } set { if (value != null) FontChart2DDefault_ = value; } }
        /// <summary>
        /// Font of three-dimensional charts.
        /// </summary>
        public static Font FontChart3DDefault { get { return FontChart3DDefault_; } set { if (value != null) FontChart3DDefault_ = value; } }

        private const int ClassVersion = 0;

        #endregion

        #region Construction

        private ChartPanel pn_Chart;
        private BaseControlLabelled bcl_Chart;

        public UnitNumberChartWinCtrl()
        {
            pn_Chart = new ChartPanel();
            bcl_Chart = new BaseControlLabelled(pn_Chart) { Dock = DockStyle.Fill };
            Controls_Add(bcl_Chart);
            pn_Chart.Paint += pn_Chart_Paint;
            // Mouse moves store the location and repaint only when a pointer mode is set; leaving
            // the panel clears the location so the cross disappears.
            pn_Chart.MouseMove += (ss, ee) => { if (PointerMode_ != PointerModes.None) { PointerLocation = ee.Location; pn_Chart.Invalidate(); } };
            pn_Chart.MouseLeave += (ss, ee) => { PointerLocation = null; pn_Chart.Invalidate(); };
            // The control shares the panel's context menu, so right-clicking anywhere on it opens
            // the same menu, and that menu is rebuilt on each opening.
            pn_Chart.ContextMenuStrip = ContextMenuStripNew(pn_Chart_ContextMenuStrip_Opening);
            ContextMenuStrip = pn_Chart.ContextMenuStrip;
            // A change of a watched unit's standard changes the displayed numbers, so the chart is
            // repainted.
            UnitsWatchedStandardChanged += (ss, ee) => pn_Chart.Invalidate();
        }

        #endregion

        #region Controls and appearance

        /// <summary>
        /// The labelled chart.
        /// </summary>
        public BaseControlLabelled BaseControlLabelledChart { get { return bcl_Chart; } }
        /// <summary>
        /// Label above the chart.
        /// </summary>
        public Label LabelChart { get { return bcl_Chart.Label; } }

        private TitleModes TitleModeChart_ = TitleModes.UserDef, TitleModeAxis_ = TitleModes.UserDefAndUnitShort;
        public TitleModes TitleModeChart { get { return TitleModeChart_; } set { TitleModeChart_ = value; pn_Chart.Invalidate(); } }
        public TitleModes TitleModeAxis { get { return TitleModeAxis_; } set { TitleModeAxis_ = value; pn_Chart.Invalidate(); } }

        private DisplayModes DisplayMode_ = DisplayModes.ChartWithGrid;
        public DisplayModes DisplayMode { get { return DisplayMode_; } set { DisplayMode_ = value; pn_Chart.Invalidate(); } }
        /// <summary>
        /// If true the display mode is offered in the context menu.
        /// </summary>
        public bool DisplayModeUserChangable { get; set; } = true;

        private ColorModes ColorMode_ = ColorModes.Default;
        public ColorModes ColorMode { get { return ColorMode_; } set { ColorMode_ = value; pn_Chart.Invalidate(); } }
        private Color[] ColorsUserDef_ = new Color[0];
        /// <summary>
        /// Colors of the series in <see cref="ColorModes.UserDefined"/> mode.
        /// </summary>
        public Color[] ColorsUserDef { get { return ColorsUserDef_; } set { ColorsUserDef_ = value ?? new Color[0]; pn_Chart.Invalidate(); } }
        /// <summary>
        /// Picks the color for series index i and wraps around the palette; user colors count only
        /// in UserDefined mode with at least one color given. Example: i = 12 with the ten default
        /// colors gives index 2, green.
        /// </summary>
        private Color SeriesColor(int i)
        {
            Color[] cs = ColorMode_ == ColorModes.UserDefined && ColorsUserDef_.Length > 0 ? ColorsUserDef_ : ColorsDefault;
            return cs[i % cs.Length];
        }

        private DashStyle LineStyle_ = DashStyle.Solid;
        /// <summary>
        /// Dash style of the lines; <see cref="DashStyle.Custom"/> draws the points only.
        /// </summary>
        public DashStyle LineStyle { get { return LineStyle_; } set { LineStyle_ = value; pn_Chart.Invalidate(); } }

        private LegendAlignments LegendAlignment_ = LegendAlignments.Right;
        public LegendAlignments LegendAlignment { get { return LegendAlignment_; } set { LegendAlignment_ = value; pn_Chart.Invalidate(); } }
        private PointerModes PointerMode_ = PointerModes.Cross;
        public PointerModes PointerMode { get { return PointerMode_; } set { PointerMode_ = value; pn_Chart.Invalidate(); } }
        private Point? PointerLocation;

        #endregion

        #region Data source

        /// <summary>
        /// Painting state filled by the DataSource_ methods; Draw reads all of it on every paint.
        /// </summary>
        private List<Series> Data = new List<Series>();
        private string ChartTitle = string.Empty, NameX = string.Empty, NameY = string.Empty, ShortNameX = string.Empty, ShortNameY = string.Empty;
        private IUnit UnitX, UnitY;
        private IRangeScalar RangeX, RangeY;
        private string MessageNoData = string.Empty;

        /// <summary>
        /// Removes titles, units, ranges and series.
        /// </summary>
        public void DataSource_Clear() { DataSource_Clear(string.Empty); }
        /// <summary>
        /// Removes titles, units, ranges and series and shows the message.
        /// </summary>
        public void DataSource_Clear(string Message)
        {
            // Everything is reset and the panel repainted; with a non-empty message and no series,
            // Draw shows only the message.
            Data.Clear();
            ChartTitle = NameX = NameY = ShortNameX = ShortNameY = string.Empty;
            UnitX = UnitY = null;
            RangeX = RangeY = null;
            MessageNoData = Message ?? string.Empty;
            pn_Chart.Invalidate();
        }
        /// <summary>
        /// Removes the series.
        /// </summary>
        public void DataSource_ValueClear() { Data.Clear(); }
        /// <summary>
        /// Titles and units of the chart.
        /// </summary>
        public void DataSource_Label(string ChartTitle, IUnit UnitX, IUnit UnitY, string NameX, string NameY, string ShortNameX, string ShortNameY)
        {
            // Unlike DataSource_Clear, this only stores its values: nothing is redrawn until
            // DataSource_Update or another invalidation.
            this.ChartTitle = ChartTitle ?? string.Empty;
            this.UnitX = UnitX;
            this.UnitY = UnitY;
            this.NameX = NameX ?? string.Empty;
            this.NameY = NameY ?? string.Empty;
            this.ShortNameX = ShortNameX ?? string.Empty;
            this.ShortNameY = ShortNameY ?? string.Empty;
            // The ids of the non-null x and y units are set as UnitsWatched.
            UnitsWatched = new IUnit[] { UnitX, UnitY }.Where(ux => ux != null).Select(ux => ux.Id).ToArray();
        }
        /// <summary>
        /// Adds a series of points [SI].
        /// </summary>
        public void DataSource_Value(string Name, double[] X, double[] Y)
        {
            DataSource_Value(Name, X, Y, false);
        }
        /// <param name="Points">If true the series is drawn as points only, without a line.</param>
        public void DataSource_Value(string Name, double[] X, double[] Y, bool Points)
        {
            // The arrays are kept as given, not copied, and null becomes empty; the series appears
            // only at the next repaint.
            Data.Add(new Series() { Name = Name ?? string.Empty, X = X ?? new double[0], Y = Y ?? new double[0], Points = Points });
        }
        /// <summary>
        /// Fixed ranges [SI] of the axes (null: from the data).
        /// </summary>
        public void DataSource_Range(IRangeScalar RangeX, IRangeScalar RangeY)
        {
            // Stored only; a non-null range replaces the data range of that axis and is not
            // widened.
            this.RangeX = RangeX;
            this.RangeY = RangeY;
        }
        /// <summary>
        /// Draws the chart anew.
        /// </summary>
        public void DataSource_Update()
        {
            // Clearing the message makes an empty chart show axes instead of the text given to
            // DataSource_Clear.
            MessageNoData = string.Empty;
            pn_Chart.Invalidate();
        }

        /// <summary>
        /// The defaults widen the data range by 5 % of its width at each end.
        /// </summary>
        private double WideningX = 0.05, WideningY = 0.05;
        private bool IncludeZeroX = false, IncludeZeroY = false;
        /// <summary>
        /// Relative widening of the x range found in the data.
        /// </summary>
        public double DataSource_RangeWideningFac_2D_UserDefX { get { return WideningX; } }
        /// <summary>
        /// Relative widening of the y range found in the data.
        /// </summary>
        public double DataSource_RangeWideningFac_2D_UserDefY { get { return WideningY; } }
        /// <summary>
        /// Widening of the ranges found in the data.
        /// </summary>
        /// <param name="FactorX">Relative widening of the x range.</param>
        /// <param name="FactorY">Relative widening of the y range.</param>
        /// <param name="IncludeZeroX">If true the x range includes 0.</param>
        /// <param name="IncludeZeroY">If true the y range includes 0.</param>
        public void DataSource_RangeWideningFac_2D(double FactorX, double FactorY, bool IncludeZeroX, bool IncludeZeroY)
        {
            // Unlike the other DataSource_ setters, this one repaints at once.
            WideningX = FactorX;
            WideningY = FactorY;
            this.IncludeZeroX = IncludeZeroX;
            this.IncludeZeroY = IncludeZeroY;
            pn_Chart.Invalidate();
        }

        #endregion

        #region Drawing

        /// <summary>
        /// A null unit leaves the SI value as it is, so an axis without a unit shows SI numbers.
        /// </summary>
        private static double ToUnit(IUnit u, double v) { return u == null ? v : u.Standard.FromSI(v); }
        /// <summary>
        /// Returns [min, max] in the display unit: a fixed range is converted as given; otherwise
        /// the finite data values are converted, optionally stretched to include 0, then widened at
        /// both ends by widening times their width.
        /// </summary>
        private static double[] Range(IEnumerable<double> vals, IRangeScalar fixedRange, double widening, bool includeZero, IUnit u)
        {
            if (fixedRange != null) return new double[] { ToUnit(u, fixedRange.Min), ToUnit(u, fixedRange.Max) };
            double[] v = vals.Where(x => !double.IsNaN(x) && !double.IsInfinity(x)).Select(x => ToUnit(u, x)).ToArray();
            // With no finite values the range falls back to [0, 1], so the pixel mappings never
            // divide by zero.
            if (v.Length == 0) return new double[] { 0, 1 };
            double min = v.Min(), max = v.Max();
            if (includeZero) { min = Math.Min(min, 0); max = Math.Max(max, 0); }
            double w = max - min;
            // A zero width (one distinct value) widens around the value by its own magnitude, or
            // by 1 if it is 0. Example: only 5 with widening 0.05 gives [4.75, 5.25]; values 2 to
            // 10 give [1.6, 10.4].
            if (w <= 0) w = Math.Abs(max) > 0 ? Math.Abs(max) : 1;
            return new double[] { min - widening * w, max + widening * w };
        }
        /// <summary>
        /// Rounds span/count to 1, 2, 5 or 10 times a power of ten. Example: span 8.8 and count 5
        /// give raw 1.76, mag 1, n 1.76, so step 2; span 0.5 and count 4 give raw 0.125, mag 0.1, n
        /// 1.25, so step 0.1.
        /// </summary>
        private static double TickStep(double span, int count)
        {
            double raw = span / Math.Max(1, count);
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double n = raw / mag;
            return (n < 1.5 ? 1 : n < 3 ? 2 : n < 7 ? 5 : 10) * mag;
        }
        /// <summary>
        /// Unit names come from the unit's current standard; UserDefAndUnitShort yields "text
        /// [short]", or the plain text when the unit is null or has no short name.
        /// </summary>
        private string Title(TitleModes mode, string userDef, IUnit u, bool axis)
        {
            string us = u == null ? string.Empty : u.Standard.ShortName, ul = u == null ? string.Empty : u.Standard.Name;
            switch (mode)
            {
                case TitleModes.UserDef: return userDef;
                case TitleModes.UnitNameLong: return ul;
                case TitleModes.UnitNameShort: return us;
                case TitleModes.UserDefAndUnitShort: return us.Length > 0 ? userDef + " [" + us + "]" : userDef;
                default: return string.Empty;
            }
        }

        private void Draw(Graphics g, Rectangle area)
        {
            // The layout goes background, title band, legend, margins, plot rectangle; each step
            // shrinks r, so later parts fit in the space left over.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush bb = new SolidBrush(BackColor)) g.FillRectangle(bb, area);
            Font f = FontChart2DDefault_;
            // The message replaces the chart only while there are no series; with no series and no
            // message, empty axes over [0, 1] are drawn.
            if (Data.Count == 0 && MessageNoData.Length > 0)
            {
                TextRenderer.DrawText(g, MessageNoData, f, area, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                return;
            }
            // Ranges are in display units, which is what the X and Y mappings and the tick labels
            // expect.
            double[] rx = Range(Data.SelectMany(sx => sx.X), RangeX, WideningX, IncludeZeroX, UnitX);
            double[] ry = Range(Data.SelectMany(sx => sx.Y), RangeY, WideningY, IncludeZeroY, UnitY);
            int th = f.Height;
            Rectangle r = Rectangle.Inflate(area, -4, -4);
            // The chart title's unit modes use the y unit.
            string title = Title(TitleModeChart_, ChartTitle, UnitY, false);
            if (title.Length > 0) { TextRenderer.DrawText(g, title, f, new Rectangle(r.Left, r.Top, r.Width, th), ForeColor, TextFormatFlags.HorizontalCenter); r = Rectangle.FromLTRB(r.Left, r.Top + th + 2, r.Right, r.Bottom); }
            // legend
            string[] names = Data.Select(sx => sx.Name).ToArray();
            if (LegendAlignment_ != LegendAlignments.None && names.Any(nx => nx.Length > 0))
            {
                // Legend width is the widest name plus 24 px: an 18 px color line and a gap before
                // the text at +22. There is one text row per series, unnamed ones included.
                int lw = names.Max(nx => TextRenderer.MeasureText(nx, f).Width) + 24, lh = names.Length * th;
                Rectangle lr;
                switch (LegendAlignment_)
                {
                    case LegendAlignments.Left: lr = new Rectangle(r.Left, r.Top, lw, lh); r = Rectangle.FromLTRB(r.Left + lw + 4, r.Top, r.Right, r.Bottom); break;
                    case LegendAlignments.Top: lr = new Rectangle(r.Left, r.Top, lw, lh); r = Rectangle.FromLTRB(r.Left, r.Top + lh + 4, r.Right, r.Bottom); break;
                    case LegendAlignments.Bottom: lr = new Rectangle(r.Left, r.Bottom - lh, lw, lh); r = Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom - lh - 4); break;
                    // Right and any other alignment put the legend at the right edge.
                    default: lr = new Rectangle(r.Right - lw, r.Top, lw, lh); r = Rectangle.FromLTRB(r.Left, r.Top, r.Right - lw - 4, r.Bottom); break;
                }
                for (int i = 0; i < names.Length; i++)
                {
                    using (Pen p = new Pen(SeriesColor(i), 2)) g.DrawLine(p, lr.Left, lr.Top + i * th + th / 2, lr.Left + 18, lr.Top + i * th + th / 2);
                    TextRenderer.DrawText(g, names[i], f, new Point(lr.Left + 22, lr.Top + i * th), ForeColor);
                }
            }
            // axes titles and tick labels
            string tx = Title(TitleModeAxis_, NameX, UnitX, true), ty = Title(TitleModeAxis_, NameY, UnitY, true);
            // The left margin reserves one text height for the rotated y title plus the width of a
            // sample tick label; the bottom reserves two text rows, for the x tick labels and the
            // x title.
            int left = r.Left + th + 2 + TextRenderer.MeasureText("-0.000E+00", f).Width, bottom = r.Bottom - 2 * th - 4;
            Rectangle pr = Rectangle.FromLTRB(left, r.Top + th / 2, r.Right - 4, bottom);
            // When the plot would be too small, the title and legend stay but the axes and series
            // are left out.
            if (pr.Width < 10 || pr.Height < 10) return;
            // These map display values to pixels, with Y inverted because screen y grows downward.
            // Example: rx = [0, 10], pr.Left = 50 and width 200 put v = 2.5 at x = 100.
            Func<double, float> X = v => pr.Left + (float)((v - rx[0]) / (rx[1] - rx[0]) * pr.Width);
            Func<double, float> Y = v => pr.Bottom - (float)((v - ry[0]) / (ry[1] - ry[0]) * pr.Height);
            using (Pen pa = new Pen(ForeColor))
            using (Pen pg = new Pen(Color.FromArgb(60, ForeColor)) { DashStyle = DashStyle.Dot })
            {
                g.DrawRectangle(pa, pr);
                // Aims for about one x tick per 80 px and one y tick per 40 px, with at least two
                // of each.
                double sx = TickStep(rx[1] - rx[0], Math.Max(2, pr.Width / 80)), sy = TickStep(ry[1] - ry[0], Math.Max(2, pr.Height / 40));
                // Ticks start at the first multiple of the step not below the range minimum:
                // minimum 1.6 with step 2 starts at 2.
                for (double v = Math.Ceiling(rx[0] / sx) * sx; v <= rx[1]; v += sx)
                {
                    float x = X(v);
                    if (DisplayMode_ == DisplayModes.ChartWithGrid) g.DrawLine(pg, x, pr.Top, x, pr.Bottom);
                    g.DrawLine(pa, x, pr.Bottom, x, pr.Bottom + 3);
                    string s = v.ToString("g4");
                    int w = TextRenderer.MeasureText(s, f).Width;
                    TextRenderer.DrawText(g, s, f, new Point((int)x - w / 2, pr.Bottom + 3), ForeColor);
                }
                for (double v = Math.Ceiling(ry[0] / sy) * sy; v <= ry[1]; v += sy)
                {
                    float y = Y(v);
                    if (DisplayMode_ == DisplayModes.ChartWithGrid) g.DrawLine(pg, pr.Left, y, pr.Right, y);
                    g.DrawLine(pa, pr.Left - 3, y, pr.Left, y);
                    string s = v.ToString("g4");
                    Size ts = TextRenderer.MeasureText(s, f);
                    TextRenderer.DrawText(g, s, f, new Point(pr.Left - 3 - ts.Width, (int)y - ts.Height / 2), ForeColor);
                }
            }
            if (tx.Length > 0) TextRenderer.DrawText(g, tx, f, new Rectangle(pr.Left, pr.Bottom + th + 4, pr.Width, th), ForeColor, TextFormatFlags.HorizontalCenter);
            if (ty.Length > 0)
            {
                GraphicsState gs = g.Save();
                // Moves the origin to the left edge at the plot's vertical middle and turns by
                // -90°, so the text reads upward; the -width/2 offset centers it. Restore undoes
                // the transform before the series are drawn.
                g.TranslateTransform(r.Left, pr.Top + pr.Height / 2f);
                g.RotateTransform(-90f);
                Size ts = TextRenderer.MeasureText(ty, f);
                using (Brush b = new SolidBrush(ForeColor)) g.DrawString(ty, f, b, -ts.Width / 2f, 0);
                g.Restore(gs);
            }
            // series
            g.SetClip(pr);
            // The clip set just before keeps points outside a fixed range inside the plot frame.
            for (int i = 0; i < Data.Count; i++)
            {
                Series sx = Data[i];
                // Unmatched trailing values are ignored, and non-finite points are dropped, so the
                // line joins their neighbors.
                int n = Math.Min(sx.X.Length, sx.Y.Length);
                List<PointF> pts = new List<PointF>();
                for (int k = 0; k < n; k++)
                {
                    double vx = ToUnit(UnitX, sx.X[k]), vy = ToUnit(UnitY, sx.Y[k]);
                    if (double.IsNaN(vx) || double.IsNaN(vy) || double.IsInfinity(vx) || double.IsInfinity(vy)) continue;
                    pts.Add(new PointF(X(vx), Y(vy)));
                }
                using (Pen p = new Pen(SeriesColor(i), 1.5f))
                using (Brush b = new SolidBrush(SeriesColor(i)))
                {
                    // A line needs two points and is skipped for points-only series and for the
                    // Custom style.
                    if (!sx.Points && LineStyle_ != DashStyle.Custom && pts.Count > 1) { p.DashStyle = LineStyle_; g.DrawLines(p, pts.ToArray()); }
                    // Dots mark every point in points mode, in Custom style, or when the series
                    // has fewer than 20 drawable points.
                    if (sx.Points || LineStyle_ == DashStyle.Custom || pts.Count < 20) foreach (PointF px in pts) g.FillEllipse(b, px.X - 2, px.Y - 2, 4, 4);
                }
            }
            // The clip is reset so the pointer's value text may reach outside the plot.
            g.ResetClip();
            // pointer
            if (PointerMode_ == PointerModes.Cross && PointerLocation.HasValue && pr.Contains(PointerLocation.Value))
            {
                // The value shown is the inverse of the X and Y mappings. Example: rx = [0, 10],
                // left 50 and width 200 turn mouse x = 150 into 5.
                Point pl = PointerLocation.Value;
                using (Pen p = new Pen(Color.FromArgb(120, ForeColor)) { DashStyle = DashStyle.Dash })
                {
                    g.DrawLine(p, pr.Left, pl.Y, pr.Right, pl.Y);
                    g.DrawLine(p, pl.X, pr.Top, pl.X, pr.Bottom);
                }
                double vx = rx[0] + (pl.X - pr.Left) * (rx[1] - rx[0]) / pr.Width, vy = ry[0] + (pr.Bottom - pl.Y) * (ry[1] - ry[0]) / pr.Height;
                TextRenderer.DrawText(g, vx.ToString("g4") + "; " + vy.ToString("g4"), f, new Point(pl.X + 4, pl.Y - th - 2), ForeColor);
            }
        }
        private void pn_Chart_Paint(object sender, PaintEventArgs e)
        {
            // Exceptions go to ExceptionRequest instead of leaving the paint handler.
            try { Draw(e.Graphics, pn_Chart.ClientRectangle); }
            catch (Exception ex) { ExceptionRequest(GetType().Name + ".Paint: Exception drawing the chart.", ex); }
        }

        #endregion

        #region Context menu

        /// <summary>
        /// Fires when the context menu of the chart opens.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Chart_Opening;
        private void pn_Chart_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The menu is rebuilt on each opening so its checks match the current settings.
            // Subscribers of ContextMenuStrip_Chart_Opening get the same arguments after the
            // built-in items and may add items or cancel; an empty menu is cancelled.
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            e.Cancel = false;
            AddMenuItem_CopyChart(tsic);
            if (DisplayModeUserChangable)
                tsic.Add(ToolStripMenuItemNew("Grid", (ss, ee) => DisplayMode = DisplayMode == DisplayModes.ChartWithGrid ? DisplayModes.ChartOnly : DisplayModes.ChartWithGrid, DisplayMode == DisplayModes.ChartWithGrid));
            // The click handler parses the clicked item's text back into the enum, so the item
            // texts have to be the enum names.
            tsic.Add(ToolStripMenuItemNew_NameSelector("Legend", Enum.GetNames(typeof(LegendAlignments)), LegendAlignment_.ToString(),
                (ss, ee) => LegendAlignment = (LegendAlignments)Enum.Parse(typeof(LegendAlignments), (ss as ToolStripMenuItem).Text)));
            tsic.Add(new ToolStripSeparator());
            ContextMenuStrip_Chart_Opening?.Invoke(sender, e);
            if (tsic.Count == 0) e.Cancel = true;
        }
        /// <summary>
        /// Adds the menu item copying the chart as image to the clipboard.
        /// </summary>
        public int AddMenuItem_CopyChart(ToolStripItemCollection tsic)
        {
            // Returns the number of items added.
            int n = tsic.Count;
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize), "Copy chart", (ss, ee) =>
            {
                // Renders with Draw into a bitmap the size of the panel, so the copy matches the
                // screen layout; a zero-sized panel copies nothing.
                Size s = pn_Chart.ClientSize;
                if (s.Width <= 0 || s.Height <= 0) return;
                using (Bitmap bm = new Bitmap(s.Width, s.Height))
                {
                    using (Graphics g = Graphics.FromImage(bm)) Draw(g, new Rectangle(Point.Empty, s));
                    Clipboard.SetImage(bm);
                }
            }));
            return tsic.Count - n;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The keys are prefix_0 to prefix_3: class version, display mode, legend alignment and
        /// pointer mode, stored as ints. SetObjectData reads the same keys, so the key numbers must
        /// stay in step.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, (int)DisplayMode_);
            info.AddValue(prefix + 2, (int)LegendAlignment_);
            info.AddValue(prefix + 3, (int)PointerMode_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The version is read but not used; the property setters repaint the chart.
            info.GetInt32(prefix + 0);
            DisplayMode = (DisplayModes)info.GetInt32(prefix + 1);
            LegendAlignment = (LegendAlignments)info.GetInt32(prefix + 2);
            PointerMode = (PointerModes)info.GetInt32(prefix + 3);
        }

        #endregion
    }
}
