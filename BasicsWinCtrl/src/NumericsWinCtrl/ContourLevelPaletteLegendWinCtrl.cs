/*
 * Draws a legend for a contour level palette, showing a colored rectangle and the level value as
 * unit text for each palette entry. The legend is laid out in rows and columns that fit inside the
 * parent's client area. A vertical layout is bounded by the parent's height and a horizontal
 * layout by its width. Palette, unit, orientation, load, parent and parent-size changes all
 * recompute a LegendConfigurationData through UpdateLegendData. Its setter resizes the control
 * when SizeAutoAdapt is on and invalidates it, and OnPaint then draws only from that cached
 * layout.
 */
using System;
using System.Linq;
using Basics;
using BasicsWinCtrl;
using System.Windows.Forms;
using System.Drawing;

namespace NumericsWinCtrl
{
    public class ContourLevelPaletteLegendWinCtrl : BaseControl
    {
        #region Construction
        /// <summary>
        /// Two handlers are subscribed to ParentChanged, and they run in the order added. The
        /// second one moves the SizeChanged subscription to the new parent and recomputes the
        /// layout for its size.
        /// </summary>
        public ContourLevelPaletteLegendWinCtrl()
        {
            Load += UpdateLegendData;
            this.SizeChanged += this_SizeChanged;
            // When the watched unit's standard changes, the cached unit cast is reloaded before
            // the layout is recomputed, because label widths depend on the unit text.
            UnitsWatchedStandardChanged += (ss, ee) =>
                {
                    UnitLevelValues = UnitSystem[UnitIdLevelValues_].Standard;
                    UpdateLegendData();
                };
            this.ParentChanged += UpdateLegendData;
            this.ParentChanged += ContourLevelPaletteLegendWinCtrl_ParentChanged;
            SizeAutoAdapt = true;
            // The backing field starts out null, so this assignment always passes the setter's
            // equality check. It also sets the cast and the watched units.
            UnitIdLevelValues = Basics.UnitId.NoneSiOnly;
            // With double buffering the control paints into an off-screen buffer, which goes with
            // the empty OnPaintBackground below.
            DoubleBuffered = true;
        }
        #endregion
        #region Public data
        /// <summary>
        /// Added to both the total width and the total height of every computed layout, leaving
        /// room for the frame and the drop shadow.
        /// </summary>
        static readonly int ShadowFrameDim = 5;
        private const int ShadowDim = 3;
        #region Data
        private ContourLevelPalette Palette_ = null;
        private static int NumOfColsMaxDefault= 2; 
        /// <summary>
        /// Caps the number of columns in the vertical layout. Entries beyond NumOfColsMax times the
        /// visible rows are not drawn.
        /// </summary>
        public int NumOfColsMax = NumOfColsMaxDefault;
        private static int NumOfRowsMaxDefault = 2; 
        /// <summary>
        /// Caps the number of rows in the horizontal layout, the counterpart of NumOfColsMax.
        /// </summary>
        public int NumOfRowsMax = NumOfRowsMaxDefault;
        private IUnitId UnitIdLevelValues_ = null;
        private IUnitCast UnitLevelValues = null;
        private Orientation Orientation_ = Orientation.Vertical; 
        #endregion
        #region Configuration data
        /// <summary>
        /// Result of one layout computation. Zero row and column counts with an empty SizeTotal
        /// mean there is nothing to draw, and OnPaint then only fills the background.
        /// </summary>
        public class LegendConfigurationData
        {
            public int NumOfCols = 0;
            public int NumOfRows = 0;
            public int dY_Rows = 0;
            public int dX_Color = 0;
            public Size SizeTotal = Size.Empty;
            public Size SizeColorRectangle = Size.Empty;
            public Size SizeTag = Size.Empty;
            public Size SizeTagText = Size.Empty;
            
            public override string ToString()
            {
                return base.ToString() + ".Rows=" + NumOfRows.ToString() + ".Columns=" + NumOfCols.ToString()
                    + ".Size=W" + SizeTotal.Width.ToString() + "xH" + SizeTotal.Height.ToString();
            }
        }
        private LegendConfigurationData LegendData_ = new LegendConfigurationData();
        private Control Parent_ = null;
        #endregion
        public ContourLevelPalette Palette 
        { 
            get 
            {
                return Palette_;
            }
            set
            {
                // A failure while switching palettes is reported through ExceptionRequest rather
                // than thrown to the caller.
                try
                {
                    if (value == Palette_)
                        return;
                    // Moves the exception-invoker registration from the old palette to the new one
                    // before recomputing the layout.
                    ExceptionInvoker_Remove(Palette_);
                    Palette_ = value;
                    ExceptionInvoker_Add(Palette_);
                    UpdateLegendData();
                    PaletteChanged?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ExceptionRequest("ContourLevelPaletteWinCtrl.Palette_set: Exception assigning palette.", e);
                }
            }
        }
        public event EventHandler PaletteChanged;
        public IUnitId UnitIdLevelValues
        {
            get
            {
                return UnitIdLevelValues_;
            }
            set
            {
                // Null is replaced by NoneSiOnly, so the backing field is never null after
                // construction.
                if (value == null)
                    value = Basics.UnitId.NoneSiOnly;
                if (value == UnitIdLevelValues_)
                    return;
                UnitIdLevelValues_ = value;
                UnitLevelValues = UnitSystem[UnitIdLevelValues_].Standard;
                // Watching only this unit id is what makes UnitsWatchedStandardChanged fire for
                // it.
                UnitsWatched = new IUnitId[] { UnitIdLevelValues_ };
                // The cached layout is cleared before it is recomputed, so no stale layout
                // survives the unit change.
                LegendData_ = null;
                UpdateLegendData();
                UnitIdLevelValuesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitIdLevelValuesChanged;
        public Orientation Orientation
        {
            get
            {
                return Orientation_;
            }
            set
            {
                if (value == Orientation_)
                    return;
                Orientation_ = value;
                UpdateLegendData();
                OrientationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler OrientationChanged;
        private bool SizeAutoAdaptToParent_ = true;
        public bool SizeAutoAdaptToParent
        {
            get
            {
                return SizeAutoAdaptToParent_;
            }
            set
            {
                if (value == SizeAutoAdaptToParent_)
                    return;
                // Only stores the flag; it takes effect the next time the parent's size changes.
                SizeAutoAdaptToParent_ = value;
                SizeAutoAdaptToParentChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler SizeAutoAdaptToParentChanged;
        #endregion
        #region Private properties
        private Size SizeMaxLegendTagText // maximum size of number+unit strings
        {
            // Measures every limit value as trimmed unit text in FontLabel and keeps the largest
            // width and height. The width is rounded up with one extra pixel, so 41.3 becomes 43,
            // and a height of 13.2 becomes 14.
            get
            {
                if (Palette_ == null)
                    return Size.Empty;
                SizeF ContourLevelText = SizeF.Empty;
                double[] LimitValues = Palette_.LimitValues;
                Font fnt = FontLabel;
                IUnitCast uc = UnitSystem[UnitIdLevelValues_].Standard;
                Graphics gfx = Graphics;
                for (int i = 0; i < LimitValues.Length; i++)
                    ContourLevelText = ContourLevelText.Max(gfx.MeasureString(Unit.UnitStringFromSI(LimitValues[i], uc).Trim(), fnt));
                return new Size((int)(ContourLevelText.Width + 0.99f)+1, (int)(ContourLevelText.Height + 0.99f));
            }
        }
        private Size SizeColorRectangle // size of rectangle surrounding color
        {
            get
            {
                if (Palette_ == null)
                    return Size.Empty;
                Size sz = SizeMaxLegendTagText;
                // Derived from the text height and floored at 4. For a text height of 14 this
                // gives a width of max(4, 21-7)=14 and a height of max(4, 9)=9.
                return new Size(Math.Max(4,(int)(1.5f * sz.Height - 7)), Math.Max(4,sz.Height-5));
            }
        }
        private Size SizeLegendTagRectangle // size of rectangle surrounding (color,text)
        {
            get
            {
                if (Palette_ == null)
                    return Size.Empty;
                Size szMaxText = SizeMaxLegendTagText;
                Size szColorR = SizeColorRectangle;
                return new Size(szColorR.Width + dX + szMaxText.Width, Math.Max(szColorR.Height, szMaxText.Height));
            }
        }
        private LegendConfigurationData LegendDataHeightLimited(int HeightMax)
        {
            LegendConfigurationData LC = new LegendConfigurationData();
            if (Palette_ == null)
                return LC;
            LC.SizeTagText = SizeMaxLegendTagText;
            LC.SizeColorRectangle = SizeColorRectangle;
            LC.SizeTag = SizeLegendTagRectangle;
            LC.dY_Rows = 0;
            LC.dX_Color = 2;
            // Number of tag rows that fit in the available height. If this is zero, the empty
            // configuration is returned and nothing is drawn.
            int NumOfVisRows = (HeightMax - ShadowFrameDim - 2 * dY) / (LC.SizeTag.Height + LC.dY_Rows);
            if (NumOfVisRows == 0 || Palette_.Length == 0)
                return LC;
            LC.NumOfCols = 1;
            // Columns are added only when the entries overflow one column, and never more than
            // NumOfColsMax. For example, with 4 visible rows, 10 entries and a cap of 2, columns =
            // min(2, 13/4=3) = 2 and rows = min(4, 11/2=5) = 4, so 8 entries are shown.
            if (Palette_.Length > NumOfVisRows)
                LC.NumOfCols = Math.Min(NumOfColsMax, (Palette_.Length + NumOfVisRows - 1) / NumOfVisRows);
            LC.NumOfRows = Math.Min(NumOfVisRows, (Palette_.Length + LC.NumOfCols - 1) / LC.NumOfCols);
            LC.SizeTotal = new Size((LC.SizeTag.Width + LC.dX_Color) * LC.NumOfCols + dX + ShadowFrameDim,
                (SizeMaxLegendTagText.Height + LC.dY_Rows) * LC.NumOfRows - LC.dY_Rows + 2 * dY - 1 + ShadowFrameDim);
            return LC;
        }
        private LegendConfigurationData LegendDataWidthLimited(int WidthMax)
        {
            LegendConfigurationData LC = new LegendConfigurationData();
            if (Palette_ == null)
                return LC;
            LC.SizeTagText = SizeMaxLegendTagText;
            LC.SizeColorRectangle = SizeColorRectangle;
            LC.SizeTag = SizeLegendTagRectangle;
            LC.dY_Rows = 0;
            LC.dX_Color = 2;
            // Mirror of LegendDataHeightLimited with rows and columns swapped. Here the usable
            // width determines how many tags fit side by side.
            int nUsableWidth = WidthMax - 3 - dX;
            int NumOfVisCols = nUsableWidth / (LC.SizeTag.Width + dX);
            if (NumOfVisCols == 0 || Palette_.Length == 0)
                return LC;
            LC.NumOfRows = 1;
            // For example, with 3 visible columns, 10 entries and NumOfRowsMax 2, rows = min(2,
            // 12/3=4) = 2 and columns = min(3, 11/2=5) = 3, so 6 entries are shown.
            if (Palette_.Length > NumOfVisCols)
                LC.NumOfRows = Math.Min(NumOfRowsMax, (Palette_.Length + NumOfVisCols - 1) / NumOfVisCols);
            LC.NumOfCols = Math.Min(NumOfVisCols, (Palette_.Length + LC.NumOfRows - 1) / LC.NumOfRows);
            LC.SizeTotal = new Size((LC.SizeTag.Width + LC.dX_Color) * LC.NumOfCols + dX + ShadowFrameDim,
                (SizeMaxLegendTagText.Height + LC.dY_Rows) * LC.NumOfRows - LC.dY_Rows + 2 * dY - 1 + ShadowFrameDim);
            return LC;
        }
        public LegendConfigurationData LegendData 
        {
            get
            {
                // Lazily recomputes after any code path that has set the backing field to null.
                if (LegendData_ == null)
                    UpdateLegendData();
                return LegendData_;
            }
            private set
            {
                if (value == LegendData_)
                    return;
                LegendData_ = value;
                if (LegendData_ != null)
                {
                    // The resize and repaint go through InvokeSmart, which takes the same handler
                    // shape as a Control event. The control is only resized when SizeAutoAdapt is
                    // set.
                    InvokeSmart((ss, ee) =>
                    {
                        if (Size != LegendData_.SizeTotal && SizeAutoAdapt)
                            Size = LegendData_.SizeTotal;
                        Invalidate();
                    });
                }
                LegendDataChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler LegendDataChanged;
        private void UpdateLegendData()
        {
            Control pc = Parent;
            // Without a parent the limit is effectively unbounded, which gives a single column
            // (vertical) or a single row (horizontal) holding every entry.
            Size szPlacementLimit = new Size( int.MaxValue, int.MaxValue);
            if (pc != null)
                szPlacementLimit = pc.ClientSize.Deflate(2);
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    LegendData = LegendDataWidthLimited(szPlacementLimit.Width);
                    break;
                case Orientation.Vertical:
                // Any orientation value other than Horizontal gets the height-limited layout.
                default:
                    LegendData = LegendDataHeightLimited(szPlacementLimit.Height);
                    break;
            }
        }
        private void UpdateLegendData(object sender, EventArgs args)
        {
            UpdateLegendData();
        }
        #endregion
        #region Private stuff
        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Graphics gfx = e.Graphics;
                LegendConfigurationData LC = LegendData;
                Brush br = new SolidBrush(BackColor);
                // Because OnPaintBackground does nothing, this path must paint the clip area
                // itself or it would keep stale pixels.
                if (LC.SizeTotal.IsEmpty)
                {
                    gfx.FillRectangle(br, e.ClipRectangle);
                    return;
                }
                Rectangle rct = LC.SizeTotal.ToRectangle();
                // The top-right and bottom-left 3x3 corners lie outside the frame and outside the
                // offset shadow, so they are filled with BackColor here.
                gfx.FillRectangle(br, rct.TopRight().ToRectangle(new Size(3, 3), ContentAlignment.TopRight));
                gfx.FillRectangle(br, rct.BottomLeft().ToRectangle(new Size(3, 3), ContentAlignment.BottomLeft));
                br.Dispose();
                Rectangle rctFrame = LC.SizeTotal.Deflate(4).ToRectangle();
                gfx.FillRectangle(Brushes.White, rctFrame.Shrink(1));
                double[] LimitValues = Palette_.LimitValues;
                Color[] Colors = Palette_.Colors;
                int dYtmp = dY;

                Point pt = new Point(dX, dYtmp);
                Brush brl;
                Font fntL = FontLabel;
                //> The color rectangle doesn't start at the beginning of the "Legend".
                Point ptColorStart = new Point(2, (int)((LC.SizeTag.Height - LC.SizeColorRectangle.Height + 1) * 0.5f));
                Point ptTextDisplacement = new Point(ptColorStart.X + LC.SizeColorRectangle.Width + LC.dX_Color, 0);
                // Only as many entries as the layout has cells are drawn. Entries are taken from
                // the end of the arrays backwards, each color paired with the limit value at the
                // same index.
                int nl = Math.Min(LimitValues.Length, LC.NumOfCols * LC.NumOfRows);
                for (int i = 0; i < nl; i++)
                {
                    brl = new SolidBrush(Colors[LimitValues.Length-(i+1)]);//color[Length...1]
                    gfx.FillRectangle(brl, pt.Add(ptColorStart).ToRectangle(LC.SizeColorRectangle));
                    brl.Dispose();
                    gfx.DrawString(Unit.UnitStringFromSI(LimitValues[LimitValues.Length-(i+1)], UnitLevelValues).Trim(), fntL, Brushes.Black, pt.Add(ptTextDisplacement).ToRectangle(LC.SizeTagText));
                    // Fills column by column: Y moves down until NumOfRows entries are placed,
                    // then Y resets to the top and X advances one tag width.
                    if ((i + 1) % LC.NumOfRows != 0)
                        pt.Y += LC.SizeTag.Height + LC.dY_Rows;
                    else
                    {
                        pt.Y = dYtmp;
                        pt.X += LC.SizeTag.Width + dX;
                    }
                }
                gfx.DrawRectangle(Pens.Black, rctFrame);
                // Two 3-pixel strips along the bottom and right edges form a drop shadow offset by
                // 3 from the frame.
                gfx.FillRectangle(br_Shadow, rct.BottomRight().ToRectangle(new Size(LC.SizeTotal.Width - 3, 3), ContentAlignment.BottomRight));
                gfx.FillRectangle(br_Shadow, rct.BottomRight().ToRectangle(new Size(3, LC.SizeTotal.Height - 3), ContentAlignment.BottomRight));

            }
            catch (Exception exception)
            {
                ExceptionRequest("ContourLevelPaletteLegendWinCtrl.OnPaint: Exeption drawing legend.", exception);
            }
        }
        Brush br_Shadow = new SolidBrush(Color.Black.Lighten(16));
        /// <summary>
        /// Intentionally empty; OnPaint covers every pixel it needs, including the corners and the
        /// empty-layout case.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        private void ContourLevelPaletteLegendWinCtrl_ParentChanged(object sender, EventArgs e)
        {
            // Unsubscribes from the previous parent so that only the current parent's resizes
            // reach this control.
            if (Parent_ != null) Parent_.SizeChanged -= Parent_SizeChanged;
            Parent_ = Parent;
            if(Parent_ != null)
            {
                Parent_.SizeChanged += Parent_SizeChanged;
                // Runs once right away so the layout matches the new parent's current size.
                Parent_SizeChanged(Parent_, EventArgs.Empty);
            }
        }
        private void Parent_SizeChanged(object sender, EventArgs e)
        {
            if (SizeAutoAdaptToParent_)
            {
                Size sz = Size.Empty;
                if (LegendData_ != null) sz = LegendData_.SizeTotal;
                // Clearing the cache makes the LegendData getter recompute against the new parent
                // size, and the setter resizes the control. Invalidate is called only when the
                // total size actually changed.
                LegendData_ = null; if(LegendData.SizeTotal != sz) Invalidate();
            }
        }
        private bool this_SizeChanged_Active = false;
        private void this_SizeChanged(object sender, EventArgs e)
        {
            // Assigning Size raises SizeChanged again. This flag stops that nested call, and the
            // finally block clears it even if the assignment throws.
            if (this_SizeChanged_Active)
                return;
            this_SizeChanged_Active = true;
            try
            {
                if (SizeAutoAdapt)
                {
                    // Any outside resize is snapped back to the computed legend size while
                    // SizeAutoAdapt is on.
                    Size = LegendData.SizeTotal;
                }
            }
            finally
            {
                this_SizeChanged_Active = false;
            }
        }
        #endregion
        #endregion
    }
}
