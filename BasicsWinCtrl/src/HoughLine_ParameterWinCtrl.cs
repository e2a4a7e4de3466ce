/*
 * Edits a HoughLine's ranges and table lengths through pairs of NumericUpDown fields laid out in
 * five labelled rows. Changes flow both ways. Any field edit writes every field back into the
 * HoughLine. A DataChangedChanged event from the HoughLine reloads all fields, with the
 * UpdateActive flag preventing that reload from writing back. Field limits clip the loaded values
 * so that out-of-range settings can still be shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Parameter panel of a HoughLine (HoughLine.ParameterPanel): threshold, line angle range,
  /// relative distance range, point distance range and the two table lengths. A field edit is
  /// written straight into the HoughLine; a change of the HoughLine is shown in the fields.
  /// </summary>
  public class HoughLine_ParameterWinCtrl : BaseControl
  {
    private readonly HoughLine HoughLine_;
    private Label lb_Threshold, lb_ThetaDeg, lb_RadiusRel, lb_PointDistance, lb_Length;
    private NumericUpDown un_ThresholdMin, un_ThresholdMax, un_ThetaMin, un_ThetaMax, un_RadiusMin, un_RadiusMax,
      un_PointDistanceMin, un_PointDistanceMax, un_LengthTheta, un_LengthRadius;
    /// <summary>
    /// True while UpdateDataFromParameter fills the fields, so their ValueChanged events do not
    /// write back.
    /// </summary>
    private bool UpdateActive;

    public HoughLine_ParameterWinCtrl(HoughLine HoughLine)
    {
      // A null argument gets a new HoughLine, so HoughLine_ is never null and the panel edits that
      // new instance.
      HoughLine_ = HoughLine ?? new HoughLine();
      SuspendLayout();
      lb_Threshold = new Label { Text = "Threshold", AutoSize = true };
      lb_ThetaDeg = new Label { Text = "Line angle θ (°)", AutoSize = true };
      lb_RadiusRel = new Label { Text = "Distance to origin (relative)", AutoSize = true };
      lb_PointDistance = new Label { Text = "Point distance (pixel)", AutoSize = true };
      lb_Length = new Label { Text = "Table length θ, r", AutoSize = true };
      un_ThresholdMin = NumberField(0, 1, 3, 0.01m);
      un_ThresholdMax = NumberField(0, 1, 3, 0.01m);
      un_ThetaMin = NumberField(-720, 720, 1, 1);
      un_ThetaMax = NumberField(-720, 720, 1, 1);
      un_RadiusMin = NumberField(0, 5000, 3, 0.01m);
      un_RadiusMax = NumberField(0, 5000, 3, 0.01m);
      un_PointDistanceMin = NumberField(0, 100000, 0, 1);
      un_PointDistanceMax = NumberField(0, 100000, 0, 1);
      // The table-length fields are bounded by the HoughLine's own length limits.
      un_LengthTheta = NumberField(HoughLine.LengthTheta_Min, HoughLine.LengthTheta_Max, 0, 1);
      un_LengthRadius = NumberField(HoughLine.LengthRadius_Min, HoughLine.LengthRadius_Max, 0, 1);
      Controls.AddRange(new Control[] { lb_Threshold, lb_ThetaDeg, lb_RadiusRel, lb_PointDistance, lb_Length,
        un_ThresholdMin, un_ThresholdMax, un_ThetaMin, un_ThetaMax, un_RadiusMin, un_RadiusMax,
        un_PointDistanceMin, un_PointDistanceMax, un_LengthTheta, un_LengthRadius });
      // Layout depends on the label preferred widths, so it is redone on Load and on every resize.
      Load += (s, e) => UpdateLayout();
      SizeChanged += (s, e) => UpdateLayout();
      // A change made elsewhere reloads the fields; a reload caused by this panel's own write-back
      // does not write again because of UpdateActive.
      HoughLine_.DataChangedChanged += (s, e) => UpdateDataFromParameter();
      ResumeLayout(false);
      // Fills the fields from the HoughLine before the first layout.
      UpdateDataFromParameter();
    }

    /// <summary>The edited HoughLine.</summary>
    public HoughLine HoughLine => HoughLine_;

    NumericUpDown NumberField(decimal Min, decimal Max, int Decimals, decimal Increment)
    {
      var nud = new NumericUpDown { Minimum = Min, Maximum = Max, DecimalPlaces = Decimals, Increment = Increment, Width = 70 };
      // Any single edit rewrites all ranges and lengths from the current field values.
      nud.ValueChanged += (s, e) => { if (!UpdateActive) UpdateDataToParameter(); };
      return nud;
    }

    static decimal Clip(NumericUpDown nud, double v)
    {
      // NaN cannot be shown by a NumericUpDown, so it shows as the field minimum.
      if (double.IsNaN(v)) return nud.Minimum;
      // Clamps to the field's limits before the decimal cast. For example, θ = 900° in the −720 …
      // 720 field shows as 720, and −5 in a 0-based field shows as 0.
      return (decimal)Math.Max((double)nud.Minimum, Math.Min((double)nud.Maximum, v));
    }

    void UpdateLayout()
    {
      int LabelWidth = 0;
      foreach (Label lb in new[] { lb_Threshold, lb_ThetaDeg, lb_RadiusRel, lb_PointDistance, lb_Length })
        LabelWidth = Math.Max(LabelWidth, lb.PreferredWidth);
      int w = un_ThresholdMin.Width, h = un_ThresholdMin.PreferredSize.Height;
      // Labels sit at x 0, min fields at the widest label + 6, and max fields a field width + 6
      // further. For example, a 150 px label gives x0 = 156 and x1 = 232.
      int x0 = LabelWidth + 6, x1 = x0 + w + 6, y = 0;
      Action<Label, Control, Control> Row = (lb, c0, c1) =>
      {
        lb.Location = new Point(0, y + (h - lb.PreferredHeight) / 2);
        c0.Bounds = new Rectangle(x0, y, w, h);
        c1.Bounds = new Rectangle(x1, y, w, h);
        // Rows are one field height apart plus a 3 px gap.
        y += h + 3;
      };
      Row(lb_Threshold, un_ThresholdMin, un_ThresholdMax);
      Row(lb_ThetaDeg, un_ThetaMin, un_ThetaMax);
      Row(lb_RadiusRel, un_RadiusMin, un_RadiusMax);
      Row(lb_PointDistance, un_PointDistanceMin, un_PointDistanceMax);
      Row(lb_Length, un_LengthTheta, un_LengthRadius);
      // Subtracting 3 drops the gap after the last row, so five rows need 5h + 12 px in height and
      // x1 + 70 px in width.
      MinimumSize = new Size(x1 + w, y - 3);
    }

    /// <summary>Shows the settings of the HoughLine in the fields.</summary>
    public void UpdateDataFromParameter()
    {
      // Set before any Value assignment and cleared in finally, so an exception cannot leave
      // write-back disabled.
      UpdateActive = true;
      try
      {
        un_ThresholdMin.Value = Clip(un_ThresholdMin, HoughLine_.RangeThreshold.Min);
        un_ThresholdMax.Value = Clip(un_ThresholdMax, HoughLine_.RangeThreshold.Max);
        un_ThetaMin.Value = Clip(un_ThetaMin, HoughLine_.RangeThetaDeg.Min);
        un_ThetaMax.Value = Clip(un_ThetaMax, HoughLine_.RangeThetaDeg.Max);
        un_RadiusMin.Value = Clip(un_RadiusMin, HoughLine_.RangeRadiusRelPix.Min);
        un_RadiusMax.Value = Clip(un_RadiusMax, HoughLine_.RangeRadiusRelPix.Max);
        un_PointDistanceMin.Value = Clip(un_PointDistanceMin, HoughLine_.RangePointDistancePix.Min);
        un_PointDistanceMax.Value = Clip(un_PointDistanceMax, HoughLine_.RangePointDistancePix.Max);
        un_LengthTheta.Value = Clip(un_LengthTheta, HoughLine_.LengthTheta);
        un_LengthRadius.Value = Clip(un_LengthRadius, HoughLine_.LengthRadius);
      }
      finally
      {
        UpdateActive = false;
      }
    }

    /// <summary>Writes the fields into the HoughLine.</summary>
    public void UpdateDataToParameter()
    {
      // Each range is rebuilt from its min and max field pair.
      HoughLine_.RangeThreshold = new RangeScalar((double)un_ThresholdMin.Value, (double)un_ThresholdMax.Value);
      HoughLine_.RangeThetaDeg = new RangeScalar((double)un_ThetaMin.Value, (double)un_ThetaMax.Value);
      HoughLine_.RangeRadiusRelPix = new RangeScalar((double)un_RadiusMin.Value, (double)un_RadiusMax.Value);
      HoughLine_.RangePointDistancePix = new RangeScalar((double)un_PointDistanceMin.Value, (double)un_PointDistanceMax.Value);
      // The decimal-to-int cast drops fractions, but these fields have 0 decimal places, so their
      // values are already whole.
      HoughLine_.LengthTheta = (int)un_LengthTheta.Value;
      HoughLine_.LengthRadius = (int)un_LengthRadius.Value;
    }
  }
}
