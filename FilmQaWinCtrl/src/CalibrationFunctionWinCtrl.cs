using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Chart of a film calibration: for each colour channel the curve of the calibration
    /// function (dose against channel value) and the measured calibration points.
    /// The doses of the function and points are in cGy; the chart shows them in SI (Gy).
    /// </summary>
    public class CalibrationFunctionWinCtrl : BaseControl
    {
        /// <summary>101 channel values on 0..1, a step of 0.01.</summary>
        private const int NumOfFctVal = 101;
        private const double GyPercGy = 0.01;

        private readonly UnitNumberChartWinCtrl unc_Chart;
        private readonly BaseControlLabelled bcl_Chart;

        private CalibrationFunction CalibrationFunction_;
        private ColorCalibrationPoint[] CalibrationPoints_ = new ColorCalibrationPoint[0];
        private IRangeScalar RangeX_;

        public CalibrationFunctionWinCtrl()
        {
            unc_Chart = new UnitNumberChartWinCtrl
            {
                DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly,
                LegendAlignment = UnitNumberChartWinCtrl.LegendAlignments.Right,
                PointerMode = UnitNumberChartWinCtrl.PointerModes.None,
                Dock = DockStyle.Fill,
            };
            bcl_Chart = new BaseControlLabelled(unc_Chart) { Text = "Calibration", Dock = DockStyle.Fill };
            Controls_Add(bcl_Chart);
            Load += (ss, ee) => UpdateChart();
        }

        /// <summary>Title shown above the chart.</summary>
        public string Label
        {
            get { return bcl_Chart.Text; }
            set { bcl_Chart.Text = value; }
        }

        /// <summary>The calibration function whose curves are shown.</summary>
        public CalibrationFunction CalibrationFunction
        {
            get { return CalibrationFunction_; }
            set { CalibrationFunction_ = value; UpdateChart(); }
        }

        /// <summary>The measured points: channel values read (xVal) against doses in cGy (yRef).</summary>
        public ColorCalibrationPoint[] CalibrationPoints
        {
            get { return CalibrationPoints_; }
            set { CalibrationPoints_ = value ?? new ColorCalibrationPoint[0]; UpdateChart(); }
        }

        /// <summary>Fixes the dose axis to a range [Gy] instead of the range of the data.</summary>
        public void ForceRangeX(IRangeScalar Range)
        {
            RangeX_ = Range;
            UpdateChart();
        }

        private void UpdateChart()
        {
            try
            {
                unc_Chart.DataSource_Clear();
                unc_Chart.DataSource_Label(string.Empty, UnitSystem[UnitId.RadiationAbsorbedDose], UnitSystem[UnitId.ColorChannel], "dose", "scanned color", "D", "color");
                unc_Chart.DataSource_Range(RangeX_, RangeScalar.Zero2One);
                List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
                foreach (ColorChannel ccx in CalibrationFunction.ColorChannelsDefault)
                {
                    Numerics.IDifferentiableScalarFunction f = CalibrationFunction_ == null ? null : CalibrationFunction_[ccx];
                    if (f == null) continue;
                    // the curve through the channel values, ordered by dose; values where the function has no finite dose are left out
                    var curve = RangeScalar.Zero2One.ToNodes(NumOfFctVal)
                        .Select(cx => new { D = f.Fct(cx) * GyPercGy, C = cx })
                        .Where(px => !double.IsNaN(px.D) && !double.IsInfinity(px.D) && (RangeX_ == null || (px.D >= RangeX_.Min && px.D <= RangeX_.Max)))
                        .OrderBy(px => px.D).ToArray();
                    unc_Chart.DataSource_Value(ccx.DisplayName(), curve.Select(px => px.D).ToArray(), curve.Select(px => px.C).ToArray());
                    colors.Add(ccx.ToColor());
                }
                foreach (ColorChannel ccx in CalibrationFunction.ColorChannelsDefault)
                {
                    if (CalibrationPoints_.Length == 0) break;
                    var points = CalibrationPoints_.Where(px => px != null)
                        .Select(px => new { D = FilmQaWinCtrl.CalibrationFunction.Channel(px.yRef, ccx) * GyPercGy, C = (double)FilmQaWinCtrl.CalibrationFunction.Channel(px.xVal, ccx) })
                        .OrderBy(px => px.D).ToArray();
                    unc_Chart.DataSource_Value(ccx.DisplayName() + " (measured)", points.Select(px => px.D).ToArray(), points.Select(px => px.C).ToArray());
                    colors.Add(ccx.ToColor());
                }
                unc_Chart.ColorsUserDef = colors.ToArray();
                unc_Chart.DataSource_Update();
            }
            catch (Exception ex) { ExceptionRequest("CalibrationFunctionWinCtrl.UpdateChart: Exception assigning chart data.", ex); }
        }
    }
}
