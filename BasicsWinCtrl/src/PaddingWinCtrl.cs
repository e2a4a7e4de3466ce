/*
 * Edits a Padding through four NumericUpDown boxes, each wrapped in a labelled control, laid out
 * in two rows: left and right first, then top and bottom below them. Value reads and writes all
 * four boxes together, and a reentrancy flag makes a programmatic set raise ValueChanged once
 * instead of once per box. User edits raise it through the shared box handler. UpdateControl sizes
 * and places the labelled controls on Load and on every resize, then reports the width it used
 * through UnitNumberWinCtrlWidthAssigned.
 */
namespace BasicsWinCtrl
{
  using System;
  using System.Windows.Forms;
  using System.Linq;
  using Basics;
  #region PaddingWinCtrl
  public class PaddingWinCtrl : BaseControl
                              , IUnitNumberWinCtrlContainer
  {    
    NumericUpDown nud_MarginTop;
    NumericUpDown nud_MarginBottom;
    NumericUpDown nud_MarginLeft;
    NumericUpDown nud_MarginRight;

    static Padding ValueMaximumDefault = new Padding(100);

    BaseControlLabelled bcl_MarginTop;
    BaseControlLabelled bcl_MarginBottom;
    BaseControlLabelled bcl_MarginLeft;
    BaseControlLabelled bcl_MarginRight;

    /// <summary>
    /// Stays -1 until UpdateControl first runs; afterwards it holds the per-control width last used
    /// for layout.
    /// </summary>
    int WidthAssigned_ = -1;
    /// <summary>
    /// Zero or negative means no fixed width, so UpdateControl splits the client width between the
    /// two columns instead.
    /// </summary>
    int WinCtrlWidth_ = -1;

    string LabelPrefix_ = string.Empty;


    #region Construction
    public PaddingWinCtrl() : base()
    {
      nud_MarginLeft   = new NumericUpDown();
      nud_MarginTop    = new NumericUpDown();
      nud_MarginRight  = new NumericUpDown();
      nud_MarginBottom = new NumericUpDown();
      nud_MarginLeft.Minimum   = decimal.Zero;
      nud_MarginTop.Minimum    = decimal.Zero;
      nud_MarginRight.Minimum  = decimal.Zero;
      nud_MarginBottom.Minimum = decimal.Zero;
      // Boxes accept 0 to 100 until ValueMaximum replaces the upper bounds.
      nud_MarginLeft.Maximum   = new decimal(100);
      nud_MarginTop.Maximum    = new decimal(100);
      nud_MarginRight.Maximum  = new decimal(100);
      nud_MarginBottom.Maximum = new decimal(100);

      bcl_MarginLeft   = new BaseControlLabelled(nud_MarginLeft, "left  ");
      bcl_MarginTop    = new BaseControlLabelled(nud_MarginTop, "top   ");
      bcl_MarginRight  = new BaseControlLabelled(nud_MarginRight, "right ");
      bcl_MarginBottom = new BaseControlLabelled(nud_MarginBottom, "bottom");


      bcl_MarginLeft.SizeAutoAdapt = true;
      bcl_MarginTop.SizeAutoAdapt = true;
      bcl_MarginRight.SizeAutoAdapt = true;
      bcl_MarginBottom.SizeAutoAdapt = true;

      Controls_Add(bcl_MarginLeft);
      Controls_Add(bcl_MarginTop);
      Controls_Add(bcl_MarginRight);
      Controls_Add(bcl_MarginBottom);
      // UpdateControl can change this control's Size and so raise SizeChanged again; the
      // UpdateControlActive guard stops that nested call.
      Load += UpdateControl;
      SizeChanged += UpdateControl;

      nud_MarginLeft.ValueChanged += nud_MarginXXX_ValueChanged;
      nud_MarginTop.ValueChanged  += nud_MarginXXX_ValueChanged;
      nud_MarginRight.ValueChanged  += nud_MarginXXX_ValueChanged;
      nud_MarginBottom.ValueChanged  += nud_MarginXXX_ValueChanged;
    }
    #endregion

    #region Properties
    
    bool ValueActive = false;
    public Padding Value
    {
      get
      {
        // The casts to int drop any fractional part a box may hold.
        return new Padding((int)nud_MarginLeft.Value, (int)nud_MarginTop.Value, (int)nud_MarginRight.Value, (int)nud_MarginBottom.Value);
      }
      set
      {
        // Set while the flag is on so the per-box handler skips its own event; a nested set during
        // the event is ignored.
        if (ValueActive)
          return;
        ValueActive = true;
        try
        {
          // An equal value returns without raising ValueChanged; finally still clears the flag.
          if (value == Value)
            return;
          // NumericUpDown throws for a value outside its Minimum..Maximum, so a side beyond the
          // current bound fails here, leaving earlier sides written and ValueChanged unraised.
          nud_MarginLeft.Value = (decimal)value.Left;
          nud_MarginTop.Value = (decimal)value.Top;
          nud_MarginRight.Value = (decimal)value.Right;
          nud_MarginBottom.Value = (decimal)value.Bottom;

          ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        finally
        {
          ValueActive = false;
        }
      }
    }
    public event EventHandler ValueChanged;

    public Padding ValueMaximum
    {
      get
      {
        return new Padding((int)nud_MarginLeft.Maximum, (int)nud_MarginTop.Maximum, (int)nud_MarginRight.Maximum, (int)nud_MarginBottom.Maximum);
      }
      set
      {
        // Lowering a Maximum below a box's current value makes NumericUpDown clamp that value,
        // which raises ValueChanged through the box handler.
        nud_MarginLeft.Maximum = (decimal)value.Left;
        nud_MarginTop.Maximum  = (decimal)value.Top;
        nud_MarginRight.Maximum  = (decimal)value.Right;
        nud_MarginBottom.Maximum  = (decimal)value.Bottom;
      }
    }

    /// <summary>
    /// Builds a new pairing on every read, matching each direction with its box by position: Top,
    /// Bottom, Left, Right.
    /// </summary>
    public ArrayOfAnyType<AlignmentDirection, NumericUpDown> NumericUpDown
    {
      get
      {
        return new ArrayOfAnyType<AlignmentDirection, NumericUpDown>(
          new AlignmentDirection[] {
            AlignmentDirection.Top
            , AlignmentDirection.Bottom
            , AlignmentDirection.Left
            , AlignmentDirection.Right
          }, new NumericUpDown[] {
            nud_MarginTop
            , nud_MarginBottom
            , nud_MarginLeft
            , nud_MarginRight
          }
        );
      }
    }

    public ArrayOfAnyType<AlignmentDirection, BaseControlLabelled> BaseControlLabelled
    {
      get
      {
        return new ArrayOfAnyType<AlignmentDirection, BaseControlLabelled>(
          new AlignmentDirection[] {
            AlignmentDirection.Top
            , AlignmentDirection.Bottom
            , AlignmentDirection.Left
            , AlignmentDirection.Right
          }, new BaseControlLabelled[] {
            bcl_MarginTop
            , bcl_MarginBottom
            , bcl_MarginLeft
            , bcl_MarginRight
          }
        );
      }
    }

    public string LabelPrefix
    {
      get
      {
        return LabelPrefix_;
      }
      set
      {
        if (LabelPrefix_ == value)
          return;
        LabelPrefix_ = value;
        // When IsNullOrTrimmedEmpty holds, the labels get no prefix; otherwise the prefix and a
        // space go before each side name, so "Inner" gives "Inner left  ". The side names are
        // padded to six characters each.
        var a = LabelPrefix_.IsNullOrTrimmedEmpty() ? string.Empty : LabelPrefix_ + " ";
        bcl_MarginLeft.Text   = a + "left  ";
        bcl_MarginTop.Text    = a + "top   ";
        bcl_MarginRight.Text  = a + "right ";
        bcl_MarginBottom.Text = a + "bottom";

        LabelPrefixChanged?.Invoke(this, System.EventArgs.Empty);
      }
    }
    public event EventHandler LabelPrefixChanged;

    void UpdateControl()
    {
      if (UpdateControlActive)
        return;

      UpdateControlActive = true;

      SuspendLayout();
      try
      {
        //  Position BCL Left/Right
        int ctrlWidth = 0;
        // With no fixed width, each column gets half of what remains after dX; for example, a
        // client width of 300 and dX of 10 give 145.
        if (UnitNumberWinCtrlWidth <= 0)
          ctrlWidth = (ClientRectangle.Width - dX) / 2;
        else
          ctrlWidth = UnitNumberWinCtrlWidth;
        System.Drawing.Size ctrlSize = new System.Drawing.Size(ctrlWidth, Height);
        bcl_MarginLeft.Size = ctrlSize;
        bcl_MarginTop.Size = ctrlSize;
        bcl_MarginRight.Size = ctrlSize;
        bcl_MarginBottom.Size = ctrlSize;
        bcl_MarginLeft.Location = new System.Drawing.Point(ClientRectangle.Left, ClientRectangle.Top);
        bcl_MarginRight.Location = new System.Drawing.Point(ClientRectangle.Right - ctrlSize.Width
                                     , ClientRectangle.Top);

        //  Position BCL Center
        int y = Math.Max(bcl_MarginLeft.Bottom, bcl_MarginRight.Bottom) + dY;
        // The second row starts below the lower bottom edge of the first row plus dY, so the rows
        // never overlap even if a labelled control adapted its own height.
        bcl_MarginTop.Location = new System.Drawing.Point(ClientRectangle.Left
          , y);
        bcl_MarginBottom.Location = new System.Drawing.Point(ClientRectangle.Right - ctrlSize.Width
          , y);

        //  Size
        y = Math.Max(bcl_MarginTop.Bottom, bcl_MarginBottom.Bottom);
        // Published before the resize below so listeners see the width this layout used.
        UnitNumberWinCtrlWidthAssigned = ctrlWidth;
        // SizeAutoAdapt sets both width and height; otherwise HeightAutoAdapt fits only the height
        // to the two rows.
        if (SizeAutoAdapt)
          Size = new System.Drawing.Size(2 * ctrlWidth + dX, y);
        else if (HeightAutoAdapt)
          Height = y;

      }
      finally
      {
        ResumeLayout();
        UpdateControlActive = false;
      }
    }
    bool UpdateControlActive = false;
    private void UpdateControl(object sender, System.EventArgs e)
    {
      UpdateControl();
    }

    /// <summary>
    /// Shared by all four boxes, so a user edit to any single side raises ValueChanged once.
    /// </summary>
    void nud_MarginXXX_ValueChanged(object sender, EventArgs e)
    {
      if (!ValueActive)
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A positive value fixes each column's width; zero or less restores the half-width split.
    /// </summary>
    public int UnitNumberWinCtrlWidth
    {
      get
      {
        return WinCtrlWidth_;
      }
      set
      {
        if (WinCtrlWidth_ == value)
          return;
        WinCtrlWidth_ = value;
        // The layout is rerun with the new width before UnitNumberWinCtrlWidthChanged is raised.
        InvokeSmart(UpdateControl);
        UnitNumberWinCtrlWidthChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler UnitNumberWinCtrlWidthChanged;

    public int UnitNumberWinCtrlWidthAssigned
    {
      get
      {
        return WidthAssigned_;
      }
      // Only UpdateControl writes this, and the event fires only when the width actually differs.
      private set
      {
        if (WidthAssigned_ == value)
          return;
        WidthAssigned_ = value;
        UnitNumberWinCtrlWidthAssignedChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;

    #endregion
  }
  #endregion
}
