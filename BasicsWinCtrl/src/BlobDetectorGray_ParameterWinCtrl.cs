/*
 * Edits the parameters of a grey blob detector in a panel of number fields and a check box.
 * UpdateDataFromParameter fills the fields with UpdateActive set, so filling raises no
 * DataChanged. Any later user edit sets DataChanged, and UpdateDataToParameter writes the fields
 * back through the detector's setters. UpdateLayout places the rows on Load, on each resize and
 * when the field width changes, and sizes the control to them when SizeAutoAdapt is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Fields of the parameters every grey blob detector has (IBlobDetectorGray): threshold range,
  /// blobs inside or outside it, minimal blob distance, aspect ratio range and size range. One
  /// row per parameter, a label and one or two number fields of UnitNumberWinCtrlWidth.
  /// </summary>
  public class BlobDetectorGray_ParameterWinCtrl : BaseControlChangeableModifiableReadOnly, IAxisUnitMode
  {
    private Label lb_Threshold, lb_BlobDistanceMin, lb_AspectRatioRange, lb_SizeRange;
    private NumericUpDown un_ThresholdMin, un_ThresholdMax, un_BlobDistanceMin, un_AspectRatioMin, un_AspectRatioMax, un_SizeMin, un_SizeMax;
    private CheckBox cb_BlobInsideThreshold;
    /// <summary>
    /// True only while UpdateDataFromParameter assigns the fields; it keeps those assignments from
    /// being reported as user changes.
    /// </summary>
    private bool UpdateActive;

    public BlobDetectorGray_ParameterWinCtrl()
    {
      // Layout is suspended while the children are created; their positions come from
      // UpdateLayout, which runs on Load and SizeChanged.
      SuspendLayout();
      lb_Threshold = new Label { Text = "Threshold", AutoSize = true };
      lb_BlobDistanceMin = new Label { Text = "Blob distance min. (pixel)", AutoSize = true };
      lb_AspectRatioRange = new Label { Text = "Aspect ratio", AutoSize = true };
      lb_SizeRange = new Label { Text = "Size (pixel)", AutoSize = true };
      un_ThresholdMin = NumberField(0, 1, 3, 0.01m);
      un_ThresholdMax = NumberField(0, 1, 3, 0.01m);
      un_BlobDistanceMin = NumberField(0, 100000, 0, 1);
      un_AspectRatioMin = NumberField(0.001m, 1000, 3, 0.1m);
      un_AspectRatioMax = NumberField(0.001m, 1000, 3, 0.1m);
      un_SizeMin = NumberField(0, int.MaxValue, 0, 1);
      un_SizeMax = NumberField(0, int.MaxValue, 0, 1);
      cb_BlobInsideThreshold = new CheckBox { Text = "Blob inside threshold", AutoSize = true };
      cb_BlobInsideThreshold.CheckedChanged += Field_ValueChanged;
      Controls_AddRange(new Control[] { lb_Threshold, lb_BlobDistanceMin, lb_AspectRatioRange, lb_SizeRange,
        un_ThresholdMin, un_ThresholdMax, un_BlobDistanceMin, un_AspectRatioMin, un_AspectRatioMax, un_SizeMin, un_SizeMax,
        cb_BlobInsideThreshold });
      Load += (s, e) => UpdateLayout();
      SizeChanged += (s, e) => UpdateLayout();
      ReadOnlyChanged += (s, e) => UpdateReadOnly();
      ResumeLayout(false);
    }

    /// <summary>
    /// Creates a number field with the given range, decimals and step, and routes its changes to
    /// Field_ValueChanged.
    /// </summary>
    NumericUpDown NumberField(decimal Min, decimal Max, int Decimals, decimal Increment)
    {
      var nud = new NumericUpDown { Minimum = Min, Maximum = Max, DecimalPlaces = Decimals, Increment = Increment };
      nud.ValueChanged += Field_ValueChanged;
      return nud;
    }

    void Field_ValueChanged(object sender, EventArgs e)
    {
      if (UpdateActive) return;
      DataChanged = true;
    }

    private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
    /// <summary>
    /// Distances and sizes are edited in pixels.
    /// </summary>
    public AxisUnitModes AxisUnitMode
    {
      get { return AxisUnitMode_; }
      set
      {
        if (AxisUnitMode_ == value) return;
        AxisUnitMode_ = value;
        AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler AxisUnitModeChanged;

    private int UnitNumberWinCtrlWidth_ = 80;
    /// <summary>
    /// Width of each number field; 0 lets the fields take their preferred width.
    /// </summary>
    public int UnitNumberWinCtrlWidth
    {
      get { return UnitNumberWinCtrlWidth_; }
      set
      {
        if (UnitNumberWinCtrlWidth_ == value) return;
        UnitNumberWinCtrlWidth_ = value;
        UpdateLayout();
      }
    }

    /// <summary>
    /// Widest number field that fits two to a row of width W beside the labels.
    /// </summary>
    public int UnitNumberWinCtrlWidthMax(int W)
    {
      // The label column is as wide as the widest label, so the fields of all rows line up.
      int LabelWidth = Math.Max(Math.Max(lb_Threshold.PreferredWidth, lb_BlobDistanceMin.PreferredWidth), Math.Max(lb_AspectRatioRange.PreferredWidth, lb_SizeRange.PreferredWidth));
      // Subtracts the label column and three gaps of dX, then halves the rest: with W = 300,
      // labels 120 wide and dX = 5, each field may be (300 - 120 - 15) / 2 = 82 pixels; a W that
      // is too small gives 0.
      return Math.Max(0, (W - LabelWidth - 3 * dX) / 2);
    }

    void UpdateLayout()
    {
      int LabelWidth = Math.Max(Math.Max(lb_Threshold.PreferredWidth, lb_BlobDistanceMin.PreferredWidth), Math.Max(lb_AspectRatioRange.PreferredWidth, lb_SizeRange.PreferredWidth));
      // A width of 0 or less takes the preferred width of a number field; all fields share width w
      // and height h.
      int w = UnitNumberWinCtrlWidth_ > 0 ? UnitNumberWinCtrlWidth_ : un_ThresholdMin.PreferredSize.Width;
      int h = un_ThresholdMin.PreferredSize.Height;
      // x0 is the first field column and x1 the second, each after a gap of dX.
      int x0 = LabelWidth + dX, x1 = x0 + w + dX;
      int y = 0;
      Action<Label, Control, Control> Row = (lb, c0, c1) =>
      {
        // Centres the label vertically on its row of field height h; each row advances y by h +
        // dY.
        lb.Location = new Point(0, y + (h - lb.PreferredHeight) / 2);
        c0.Bounds = new Rectangle(x0, y, w, h);
        if (c1 != null) c1.Bounds = new Rectangle(x1, y, w, h);
        y += h + dY;
      };
      Row(lb_Threshold, un_ThresholdMin, un_ThresholdMax);
      // The check box has no label of its own and sits under the threshold fields, in the first
      // field column.
      cb_BlobInsideThreshold.Location = new Point(x0, y);
      y += cb_BlobInsideThreshold.PreferredSize.Height + dY;
      Row(lb_BlobDistanceMin, un_BlobDistanceMin, null);
      Row(lb_AspectRatioRange, un_AspectRatioMin, un_AspectRatioMax);
      Row(lb_SizeRange, un_SizeMin, un_SizeMax);
      // The trailing dY is taken off the height; the width always includes the second column, even
      // though the distance row has only one field.
      if (SizeAutoAdapt)
        ClientSize = new Size(x1 + w, y - dY);
    }

    void UpdateReadOnly()
    {
      // Labels stay enabled; only the inputs follow ReadOnly.
      foreach (Control c in new Control[] { un_ThresholdMin, un_ThresholdMax, un_BlobDistanceMin, un_AspectRatioMin, un_AspectRatioMax, un_SizeMin, un_SizeMax, cb_BlobInsideThreshold })
        c.Enabled = !ReadOnly;
    }

    static decimal Clip(NumericUpDown nud, double v)
    {
      // NumericUpDown.Value throws for values outside Minimum to Maximum, so stored values are
      // clamped first: a threshold maximum of 1.5 shows as 1.
      return (decimal)Math.Max((double)nud.Minimum, Math.Min((double)nud.Maximum, v));
    }

    /// <summary>
    /// Shows the parameters of the detector.
    /// </summary>
    public void UpdateDataFromParameter(IBlobDetectorGray Parameter)
    {
      if (Parameter == null) return;
      // The finally block resets UpdateActive even if an assignment throws, so later edits are
      // reported again.
      UpdateActive = true;
      try
      {
        un_ThresholdMin.Value = Clip(un_ThresholdMin, Parameter.Threshold.Min);
        un_ThresholdMax.Value = Clip(un_ThresholdMax, Parameter.Threshold.Max);
        cb_BlobInsideThreshold.Checked = Parameter.BlobInsideThreshold;
        un_BlobDistanceMin.Value = Clip(un_BlobDistanceMin, Parameter.BlobDistanceMin);
        un_AspectRatioMin.Value = Clip(un_AspectRatioMin, Parameter.AspectRatioRange.Min);
        un_AspectRatioMax.Value = Clip(un_AspectRatioMax, Parameter.AspectRatioRange.Max);
        un_SizeMin.Value = Clip(un_SizeMin, Parameter.SizeRange.Min);
        un_SizeMax.Value = Clip(un_SizeMax, Parameter.SizeRange.Max);
      }
      finally
      {
        UpdateActive = false;
      }
    }

    /// <summary>
    /// Writes the fields into the detector.
    /// </summary>
    public void UpdateDataToParameter(IBlobDetectorGray Parameter)
    {
      if (Parameter == null) return;
      // Values shown clamped are written back clamped, so a threshold maximum of 1.5 becomes 1
      // after a round trip; the (int) casts drop any fraction.
      Parameter.Threshold = new RangeScalar<float>((float)un_ThresholdMin.Value, (float)un_ThresholdMax.Value);
      Parameter.BlobInsideThreshold = cb_BlobInsideThreshold.Checked;
      Parameter.BlobDistanceMin = (int)un_BlobDistanceMin.Value;
      Parameter.AspectRatioRange = new RangeScalar<float>((float)un_AspectRatioMin.Value, (float)un_AspectRatioMax.Value);
      Parameter.SizeRange = new RangeScalar<int>((int)un_SizeMin.Value, (int)un_SizeMax.Value);
    }
  }
}
