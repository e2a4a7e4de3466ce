/*
 * Draws a framed legend with a drop shadow that shows each contour level's color beside its limit
 * value, converted from SI into the unit selected by UnitIdLevelValues. Changes to the palette,
 * unit, orientation, parent or parent size all lead to UpdateLegendData. It measures the value
 * texts, fits them into rows and columns within the parent's client area and stores the result in
 * LegendData. Storing a new layout passes a resize to SizeTotal and a repaint to InvokeSmart.
 * OnPaint reads only that cached layout plus the palette, so the layout must be recomputed
 * whenever anything it measures changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
  public class ContourLevelPaletteLegendWinCtrl : BaseControl
  {
    /// <summary>
    /// Margin in pixels added to both dimensions of SizeTotal and subtracted from the available
    /// height, leaving room for the frame and shadow.
    /// </summary>
    private static readonly int ShadowFrameDim = 5;

    #region Properties
    /// <summary>
    /// Thickness of the shadow strips and of the corner squares painted in the back color; also
    /// sets the left inset of the color rectangles.
    /// </summary>
    private const int ShadowDim = 3;
    private ContourLevelPalette Palette_ = null;
    public ContourLevelPalette Palette 
    { 
      get { return Palette_; } 
      set
      {
        try
        {
          // Skipping the same instance avoids re-registering it and raising PaletteChanged when
          // nothing changed.
          if ( ReferenceEquals(value, Palette_) ) return;

          // The old palette goes to ExceptionInvoker_Remove before the swap and the new one to
          // ExceptionInvoker_Add after it.
          ExceptionInvoker_Remove(Palette_);
          Palette_ = value;
          ExceptionInvoker_Add(Palette_);

          UpdateLegendData();

          // Inform designer that color palette has changed
          PaletteChanged?.Invoke ( this, EventArgs.Empty );
        }
        catch ( Exception exc )
        {
          // Errors during assignment are reported through ExceptionRequest instead of reaching the
          // caller.
          ExceptionRequest("ContourLevelPaletteWinCtrl.Palette_set: Exception assigning palette.", exc);
        }
      }
    }
    public event EventHandler PaletteChanged;

    private IUnitId UnitIdLevelValues_ = null;
    private IUnitCast UnitLevelValues = null;
    public IUnitId UnitIdLevelValues
    {
      get { return UnitIdLevelValues_; }
      set
      {
        // Null becomes UnitId.NoneSiOnly, so after the constructor's assignment the getter does
        // not return null.
        if ( value == null )
          value = UnitId.NoneSiOnly;

        if ( ReferenceEquals ( value, UnitIdLevelValues_ ) ) return;

        UnitIdLevelValues_ = value;
        // The cast is cached for OnPaint; the constructor's UnitsWatchedStandardChanged handler
        // refreshes it when the unit's standard changes.
        UnitLevelValues = UnitSystem [ UnitIdLevelValues_ ].Standard;
        UnitsWatched = new IUnitId [] { UnitIdLevelValues_ };

        LegendData_ = null;
        UpdateLegendData ();

        // Inform designer that unit has changed
        UnitIdLevelValuesChanged?.Invoke ( this, EventArgs.Empty );
      }
    }
    public event EventHandler UnitIdLevelValuesChanged;

    private Orientation Orientation_ = Orientation.Vertical;
    public Orientation Orientation
    {
      get { return Orientation_; }
      set
      {
        if ( value == Orientation_ ) return;

        Orientation_ = value;

        UpdateLegendData();

        // Inform designer that something has changed
        OrientationChanged?.Invoke ( this, EventArgs.Empty );
      }
    }
    public event EventHandler OrientationChanged;

    private LegendConfigurationData LegendData_ = new LegendConfigurationData();
    /// <summary>
    /// When true, a parent resize discards and recomputes the layout; toggling it does not itself
    /// recompute anything.
    /// </summary>
    private bool SizeAutoAdaptToParent_ = true;
    public bool SizeAutoAdaptToParent
    {
      get { return SizeAutoAdaptToParent_; }
      set 
      {
        if ( value == SizeAutoAdaptToParent_ ) return;
        SizeAutoAdaptToParent_ = value;

        // Inform designer that something has changed
        SizeAutoAdaptToParentChanged?.Invoke ( this, EventArgs.Empty );
      }
    }
    public event EventHandler SizeAutoAdaptToParentChanged;
    #endregion Properties

    #region Protected methods
    //---------------------------------------------------------------------------
    // Determines max size of tag texts.
    //---------------------------------------------------------------------------
    private Size SizeMaxLegendTagText 
    {
      get
      {
        if ( Palette_ == null ) return Size.Empty;

        // Each limit value is formatted in the current unit and trimmed; the largest width and the
        // largest height are kept separately, so they may come from different values.
        SizeF sizeMax = SizeF.Empty;
        double [ ] a = Palette_.LimitValues;
        Font font = FontLabel;
        IUnitCast unitLevel = UnitSystem [ UnitIdLevelValues_ ].Standard;
        Graphics gr = Graphics;
        for ( int i = 0; i < a.Length; i++ )
          sizeMax = DrawingFormsExtensions.Max ( sizeMax, gr.MeasureString ( Unit.UnitStringFromSI ( a [ i ], unitLevel ).Trim(), font ) );

        // Rounds up by adding 0.99 before truncating and adds one pixel of width, e.g. 37.2 x 13.6
        // becomes 39 x 14.
        return new Size ( ( int ) ( sizeMax.Width + 0.99f ) + 1, ( int ) ( sizeMax.Height + 0.99f ) );
      }
    }

    //--- Determines size of color rectangle on a tag --------------
    private Size SizeColorRectangle
    {
      get
      {
        if ( Palette_ == null ) return Size.Empty;

        Size sizeTags = SizeMaxLegendTagText;
        // Derived from text height h: width 1.5h-7, height h-5, each at least 4. For h = 14 that
        // gives 14 x 9, and for h = 8 it gives 5 x 4.
        return new Size ( Math.Max ( 4, (int) (1.5f*sizeTags.Height-7) ), Math.Max ( 4, sizeTags.Height - 5 ) );
      }
    }

    //--- Determines size of tag (= legend sizoe for one color level) ----
    private Size SizeLegendTagRectangle
    {
      get
      {
        if ( Palette_ == null ) return Size.Empty;

        Size sizeTags = SizeMaxLegendTagText;
        Size c = SizeColorRectangle;
        // Color box, gap dX and widest text placed side by side; since the box height max(4, h-5)
        // never exceeds h once h is 4 or more, the tag height then equals the text height.
        return new Size ( c.Width + dX + sizeTags.Width, Math.Max ( c.Height, sizeTags.Height ) );
      }
    }

    //------ Configures with maximum height (parameter HeightMax)
    private LegendConfigurationData LegendDataHeightLimited(int HeightMax)
    {
      if ( Palette_ == null )
        return new LegendConfigurationData();

      var sizeTag = SizeLegendTagRectangle;
      var sizeTagText = SizeMaxLegendTagText;
      var sizeColor = SizeColorRectangle;

      var dy_Rows = 0;
      var dx_Color = 2;
      var leg = new LegendConfigurationData()
      {
        SizeTagText = sizeTagText,
        SizeColorRectangle = sizeColor,
        SizeTag = sizeTag,
        dY_Rows = dy_Rows,
        dX_Color = dx_Color,
      };

      // Rows that fit after removing the shadow margin and dY padding above and below, e.g.
      // HeightMax 200, dY 4 and tag height 14 give (200-5-8)/14 = 13 rows.
      int nRowsMax = (HeightMax - ShadowFrameDim - 2 * dY) / (sizeTag.Height + dy_Rows);
      // With no room for a row or no levels, the result keeps zero rows and columns and an empty
      // SizeTotal, which OnPaint treats as nothing to draw.
      if ( nRowsMax == 0 || Palette_.Length == 0 )
        return leg;

      // Number of columns is limited by maximal number of columns.
      if ( Palette_.Length > nRowsMax )
        leg.NumOfCols = Math.Min ( NumOfColsMax, ( Palette_.Length + nRowsMax - 1 ) / nRowsMax );
      else
        leg.NumOfCols = 1;
      // Columns are ceil(levels/rows) capped at NumOfColsMax, then rows are rebalanced: 25 levels
      // with 13 rows give 2 columns and ceil(25/2) = 13 rows. 40 levels still give 2 columns of
      // 13, and OnPaint draws only 26 of them.
      leg.NumOfRows = Math.Min ( nRowsMax, ( Palette_.Length + leg.NumOfCols - 1 ) / leg.NumOfCols );
      // Width adds dX_Color per column plus dX and the shadow margin; height stacks text heights
      // with 2*dY padding, minus one, plus the shadow margin.
      leg.SizeTotal = new Size ( ( sizeTag.Width + dx_Color ) * leg.NumOfCols + dX + ShadowFrameDim, ( sizeTagText.Height + dy_Rows ) * leg.NumOfRows - dy_Rows + 2 * dY - 1 + ShadowFrameDim );

      return leg;
    }
    private static int NumOfColsMaxDefault = 2;
    /// <summary>
    /// Caps columns only in vertical orientation; as a plain field, a change takes effect at the
    /// next layout update.
    /// </summary>
    public int NumOfColsMax = NumOfColsMaxDefault;

    //------ Configures with maximum width (parameter WidthMax)
    private LegendConfigurationData LegendDataWidthLimited ( int WidthMax )
    {
      if ( Palette_ == null )
        return new LegendConfigurationData();

      var sizeTag = SizeLegendTagRectangle;
      var sizeTagText = SizeMaxLegendTagText;
      var sizeColor = SizeColorRectangle;

      var dy_Rows = 0;
      var dx_Color = 2;
      LegendConfigurationData leg = new LegendConfigurationData()
      {
        SizeTagText = sizeTagText,
        SizeColorRectangle = sizeColor,
        SizeTag = sizeTag,
        dY_Rows = dy_Rows,
        dX_Color = dx_Color,
      };

      // Columns that fit after a 3-pixel margin and dX, each taking a tag width plus dX, e.g.
      // WidthMax 300, dX 4 and tag width 60 give (300-7)/64 = 4 columns.
      int nColsMax = ( WidthMax - 3 - dX ) / ( sizeTag.Width + dX );
      if ( nColsMax == 0 || Palette_.Length == 0 )
        return leg;

      // Number of rows is limited by maximal number of rows.
      if ( Palette_.Length > nColsMax )
        leg.NumOfRows = Math.Min ( NumOfRowsMax, ( Palette_.Length + nColsMax - 1 ) / nColsMax );
      else
        leg.NumOfRows = 1;
      // Mirrors the height-limited case: 6 levels in at most 4 columns give ceil(6/4) = 2 rows,
      // then ceil(6/2) = 3 columns.
      leg.NumOfCols = Math.Min ( nColsMax, ( Palette_.Length + leg.NumOfRows - 1 ) / leg.NumOfRows );
      leg.SizeTotal = new Size ( ( sizeTag.Width + dx_Color ) * leg.NumOfCols + dX + ShadowFrameDim, ( sizeTagText.Height + dy_Rows ) * leg.NumOfRows - dy_Rows + 2 * dY - 1 + ShadowFrameDim );

      return leg;
    }
    private static int NumOfRowsMaxDefault = 2;
    /// <summary>
    /// Caps rows only in horizontal orientation; as a plain field, a change takes effect at the
    /// next layout update.
    /// </summary>
    public int NumOfRowsMax = NumOfRowsMaxDefault;

    public LegendConfigurationData LegendData
    {
      // Recomputes lazily when the cache was cleared, as Parent_SizeChanged and the unit setter
      // do.
      get { if ( LegendData_ == null ) UpdateLegendData (); return LegendData_; }
      private set
      {
        // Both layout methods return a new object, so this only skips assigning the identical
        // instance again.
        if ( ReferenceEquals ( value, LegendData_ ) ) return;

        LegendData_ = value;

        // Inform designer that something has changed (maybe, that I myself have changed color palette)
        // No effect with SuspendUpdate.
        if ( LegendData_ != null )
        {
          // The resize and repaint are handed to InvokeSmart as a delegate rather than run inline;
          // Size changes only when it differs and SizeAutoAdapt is set.
          InvokeSmart ( ( ss, ee ) => 
          { 
            if ( Size != LegendData_.SizeTotal && SizeAutoAdapt )
              Size = LegendData_.SizeTotal; 
            Invalidate(); 
          } );
        }

        LegendDataChanged ?.Invoke ( this, EventArgs.Empty );
      }
    }
    public event EventHandler LegendDataChanged;

    /// <summary>
    /// Result of one layout pass: grid dimensions, spacing, per-tag sizes and the total control
    /// size, produced by the layout methods and read by OnPaint.
    /// </summary>
    public class LegendConfigurationData
    {
      public override string ToString ()
      {
        return base.ToString () + ".Rows=" + NumOfRows.ToString () + ".Columns=" + NumOfCols.ToString () + ".Size=W" + SizeTotal.Width.ToString () + "xH" + SizeTotal.Height.ToString ();
      }
      public int NumOfCols = 0;
      public int NumOfRows = 0;
      public int dY_Rows = 0;
      public int dX_Color = 0;
      public Size SizeTotal = Size.Empty;
      public Size SizeColorRectangle = Size.Empty;
      public Size SizeTag = Size.Empty;
      public Size SizeTagText = Size.Empty;
    }

    private void UpdateLegendData()
    {
      Control parent = Parent;
      // Without a parent the available space is unbounded, so every level fits in a single column
      // (vertical) or row (horizontal).
      Size clientSize = new Size ( int.MaxValue, int.MaxValue );
      if ( parent != null ) clientSize = parent.ClientSize.Deflate ( 2 );

      switch ( Orientation )
      {
        case Orientation.Horizontal: LegendData = LegendDataWidthLimited ( clientSize.Width ); break;
        // Any orientation other than Horizontal falls through to the height-limited layout.
        default:
        case Orientation.Vertical: LegendData = LegendDataHeightLimited ( clientSize.Height ); break;
      }
    }
    /// <summary>
    /// Handler signature so the recomputation can be attached to Load and ParentChanged.
    /// </summary>
    private void UpdateLegendData ( object sender, EventArgs args )
    {
      UpdateLegendData ();
    }
    #endregion Protected methods

    #region Overrides
    protected override void OnPaint ( PaintEventArgs e )
    {
      try
      {
        Graphics gr = e.Graphics;
        LegendConfigurationData legdata = LegendData;

        Brush brush = new SolidBrush ( BackColor );
        // An empty total size means no palette or no room for a row; the area is then just filled
        // with the back color.
        if ( legdata.SizeTotal.IsEmpty )
        {
          gr.FillRectangle ( brush, e.ClipRectangle );
          return;
        }

        var rectDraw = legdata.SizeTotal.ToRectangle ();

        // The top-right and bottom-left ShadowDim squares lie outside the offset shadow strips
        // drawn at the end; since OnPaintBackground does nothing, they are painted in the back
        // color here.
        gr.FillRectangle ( brush, rectDraw.TopRight().ToRectangle ( new Size ( ShadowDim, ShadowDim ), ContentAlignment.TopRight ) );
        gr.FillRectangle ( brush, rectDraw.BottomLeft().ToRectangle ( new Size ( ShadowDim, ShadowDim ), ContentAlignment.BottomLeft ) );
        brush.Dispose();

        // Frame inset 4 pixels from the layout size and shrunk again before the white fill; the
        // black outline is drawn after the tags so it lies on top.
        var rectFrame = legdata.SizeTotal.Deflate ( 4 ).ToRectangle();
        gr.FillRectangle ( Brushes.White, rectFrame.Shrink ( ShadowDim - 2 ) );

        // the legend tag rectangles
        double [] values = Palette_.LimitValues;
        Color [ ] a = Palette_.Colors;

        int dY0 = dY;
        Point pos = new Point ( dX, dY0 );
        Brush b;
        var fontText = FontLabel;
        // The color box starts ShadowDim-1 pixels into the tag and is centered vertically: tag
        // height 14 and box height 9 give (14-9+1)*0.5 = 3. Text starts after the box plus
        // dX_Color.
        Point pos0 = new Point ( ShadowDim-1, (int) ( ( legdata.SizeTag.Height - legdata.SizeColorRectangle.Height + 1 ) * 0.5f ) );
        Point pos1 = new Point ( pos0.X + legdata.SizeColorRectangle.Width + legdata.dX_Color, 0 );
        // Levels beyond NumOfCols*NumOfRows are not drawn.
        int N = Math.Min ( values.Length, legdata.NumOfCols * legdata.NumOfRows );
        for ( int i = 0; i < N; i++ )
        {
          // Indices run from N-1 down to 0, so the highest drawn index appears at the top of the
          // first column.
          b = new SolidBrush ( a [ N - (i+1) ] );
          gr.FillRectangle( b, pos.Add ( pos0 ).ToRectangle ( legdata.SizeColorRectangle ) );
          b.Dispose();

          gr.DrawString ( Unit.UnitStringFromSI ( values [ N - (i+1) ], UnitLevelValues ).Trim(), fontText, Brushes.Black, pos.Add ( pos1 ).ToRectangle ( legdata.SizeTagText ) );

          // Fills column by column: with 3 rows, entries 0 and 1 step down, entry 2 ends the
          // column, and entry 3 starts at the top of the next column, a tag width plus dX to the
          // right.
          if ( ( i + 1 ) % legdata.NumOfRows != 0 )
            pos.Y += legdata.SizeTag.Height + legdata.dY_Rows;
          else
          {
            pos.Y = dY0;
            pos.X += legdata.SizeTag.Width + dX;
          }
        }

        gr.DrawRectangle ( Pens.Black, rectFrame );

        // The bottom strip spans all but the leftmost 3 pixels and the right strip all but the top
        // 3, both flush to the bottom-right corner, forming the offset shadow.
        gr.FillRectangle ( br_Shadow, rectDraw.BottomRight().ToRectangle ( new Size ( legdata.SizeTotal.Width - 3, ShadowDim ), ContentAlignment.BottomRight ) );
        gr.FillRectangle ( br_Shadow, rectDraw.BottomRight().ToRectangle ( new Size ( ShadowDim, legdata.SizeTotal.Height - 3 ), ContentAlignment.BottomRight ) );

      }
      catch ( Exception exc )
      {
        ExceptionRequest("ContourLevelPaletteLegendWinCtrl.OnPaint: Exeption drawing legend.", exc);
      }
    }
    /// <summary>
    /// Left empty so no background is erased before OnPaint; OnPaint fills the back color only in
    /// the corner squares and the empty case.
    /// </summary>
    protected override void OnPaintBackground ( PaintEventArgs e )
    {
    }

    Control Parent_ = null;
    /// <summary>
    /// Moves the SizeChanged subscription from the previous parent to the new one and runs the
    /// handler once, so the layout fits the new parent right away.
    /// </summary>
    private void ContourLevelPaletteLegendWinCtrl_ParentChanged(object sender, EventArgs e)
    {
      if ( Parent_ != null ) Parent_.SizeChanged -= Parent_SizeChanged;
      Parent_ = Parent;
      if ( Parent_ != null )
      {
        Parent_.SizeChanged += Parent_SizeChanged;
        Parent_SizeChanged(Parent_, EventArgs.Empty);
      }
    }
    private void Parent_SizeChanged(object sender, EventArgs e)
    {
      if ( SizeAutoAdaptToParent_ )
      {
        // Clearing LegendData_ makes the LegendData getter rerun UpdateLegendData against the
        // parent's new client size; the control invalidates only if SizeTotal changed.
        Size lastClientSize = Size.Empty;
        if ( LegendData_ != null ) lastClientSize = LegendData_.SizeTotal;
        LegendData_ = null;
        if ( LegendData.SizeTotal != lastClientSize )
          Invalidate();
      }
    }

    /// <summary>
    /// Reentrancy guard: setting Size inside the handler raises SizeChanged again.
    /// </summary>
    bool this_SizeChanged_Active = false;
    private void this_SizeChanged(object sender, EventArgs e)
    {
      if ( this_SizeChanged_Active )
        return;

      this_SizeChanged_Active = true;
      try
      {
        // With SizeAutoAdapt, a resize from outside is set back to the layout's SizeTotal.
        if ( SizeAutoAdapt )
        {
          Size = LegendData.SizeTotal;
        }
      }
      finally
      {
        this_SizeChanged_Active = false;
      }
    }
    #endregion Overrides

    public ContourLevelPaletteLegendWinCtrl ()
    {
      // ParentChanged gets two handlers in this order: one recomputes the layout, the other moves
      // the parent resize subscription and recomputes again.
      Load += UpdateLegendData;
      SizeChanged += this_SizeChanged;
      UnitsWatchedStandardChanged += ( ss, ee ) => { UnitLevelValues = UnitSystem [ UnitIdLevelValues_ ].Standard; UpdateLegendData (); };
      ParentChanged += UpdateLegendData;
      ParentChanged += ContourLevelPaletteLegendWinCtrl_ParentChanged;

      SizeAutoAdapt = true;
      // UnitIdLevelValues_ starts null, so this assignment passes the identity check and sets
      // UnitLevelValues, UnitsWatched and a first layout without a palette.
      UnitIdLevelValues = UnitId.NoneSiOnly;
      DoubleBuffered = true;
    }

    /// <summary>
    /// Brush for the two shadow strips painted at the end of OnPaint.
    /// </summary>
    System.Drawing.Brush br_Shadow = new SolidBrush ( Color.Black.Lighten(16) );
  }
}
