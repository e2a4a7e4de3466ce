using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Dialog for the numeric input of the position of a point selector: x and y in the axis unit
  /// mode, within Envelope. OK writes the point into BitmapPointSelector. One instance is shared
  /// (BitmapManagedRegistrationWinCtrl.BitmapPointSelectorPointInputDialog); callers set the
  /// selector before ShowDialog and detach it afterwards.
  /// </summary>
  public class BitmapPointSelectorPointInputDialog : InputDialog
  {
    private readonly PointWinCtrl pt_Point;

    public BitmapPointSelectorPointInputDialog() : this(new PointWinCtrl())
    {
    }

    private BitmapPointSelectorPointInputDialog(PointWinCtrl PointWinCtrl) : base(PointWinCtrl, "Position", true)
    {
      pt_Point = PointWinCtrl;
      Text = "Numeric position input";
      AcceptButton = InputWinCtrl.ButtonOK;
      SizeAutoAdapt = true;
      FormClosed += (s, e) => { if (DialogResult == DialogResult.OK && BitmapPointSelector_ != null) BitmapPointSelector_.Point = pt_Point.Value; };
    }

    private BitmapPointSelector BitmapPointSelector_;
    /// <summary>The edited point selector; setting shows its point.</summary>
    public BitmapPointSelector BitmapPointSelector
    {
      get { return BitmapPointSelector_; }
      set
      {
        BitmapPointSelector_ = value;
        if (value != null) pt_Point.Value = value.Point;
      }
    }

    /// <summary>Range [pixel] of the point.</summary>
    public RectangleF Envelope
    {
      get { return pt_Point.ValueEnvelope; }
      set { pt_Point.ValueEnvelope = value; }
    }

    /// <summary>Resolution [dpi] of the image, for lengths.</summary>
    public PointF ResolutionDpi
    {
      get { return pt_Point.ResolutionDpi; }
      set { pt_Point.ResolutionDpi = value; }
    }

    public AxisUnitModes AxisUnitMode
    {
      get { return pt_Point.AxisUnitMode; }
      set { pt_Point.AxisUnitMode = value; }
    }
  }
}
