/*
 * Shows four unit numbers in a 2×2 grid, the current and new value for two points, and turns them
 * into a linear function through those pairs via ConversionFct. The defaults 0→0 and 1→1 start as
 * the identity. ValueName and UnitId are copied to all four numbers. The values themselves live
 * only in the numbers, so the From/To properties read and write them directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of a linear rescaling by two value pairs: <see cref="From1"/> maps to <see cref="To1"/>, <see cref="From2"/> to
    /// <see cref="To2"/> (all [SI] in the unit <see cref="UnitId"/>).
    /// </summary>
    public class RangeScalarRescaleWinCtrl : BaseControl
    {
        private UnitNumberWinCtrl un_From1, un_To1, un_From2, un_To2;

        public RangeScalarRescaleWinCtrl()
        {
            SuspendLayout();
            un_From1 = new UnitNumberWinCtrl() { SizeAutoAdapt = true, Value = 0 };
            un_To1 = new UnitNumberWinCtrl() { SizeAutoAdapt = true, Value = 0 };
            un_From2 = new UnitNumberWinCtrl() { SizeAutoAdapt = true, Value = 1 };
            un_To2 = new UnitNumberWinCtrl() { SizeAutoAdapt = true, Value = 1 };
            // A number that resizes itself reflows the grid.
            foreach (UnitNumberWinCtrl unx in Numbers) { Controls_Add(unx); unx.SizeChanged += (ss, ee) => UpdateControl(); }
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            ResumeLayout();
            UpdateLabels();
            UpdateControl();
        }
        /// <summary>
        /// A fresh array on each call, in the order From1, To1, From2, To2; it is used to apply one
        /// setting to all four numbers.
        /// </summary>
        private UnitNumberWinCtrl[] Numbers { get { return new UnitNumberWinCtrl[] { un_From1, un_To1, un_From2, un_To2 }; } }

        private string ValueName_ = "value";
        /// <summary>
        /// Name of the rescaled quantity, used in the labels.
        /// </summary>
        public string ValueName { get { return ValueName_; } set { ValueName_ = value ?? string.Empty; UpdateLabels(); } }
        private void UpdateLabels()
        {
            un_From1.LabelText = "current " + ValueName_ + " 1";
            un_To1.LabelText = "new " + ValueName_ + " 1";
            un_From2.LabelText = "current " + ValueName_ + " 2";
            un_To2.LabelText = "new " + ValueName_ + " 2";
        }

        private IUnitId UnitId_ = Basics.UnitId.None;
        /// <summary>
        /// Unit of the values.
        /// </summary>
        public IUnitId UnitId
        {
            get { return UnitId_; }
            // Null becomes UnitId.None before it reaches the numbers.
            set { UnitId_ = value ?? Basics.UnitId.None; foreach (UnitNumberWinCtrl unx in Numbers) unx.UnitId = UnitId_; }
        }

        public double From1 { get { return un_From1.Value; } set { un_From1.Value = value; } }
        public double To1 { get { return un_To1.Value; } set { un_To1.Value = value; } }
        public double From2 { get { return un_From2.Value; } set { un_From2.Value = value; } }
        public double To2 { get { return un_To2.Value; } set { un_To2.Value = value; } }

        /// <summary>
        /// The linear function through the two value pairs.
        /// </summary>
        public IDifferentiableScalarFunction ConversionFct
        {
            // Built anew from the current numbers on every read, with new arrays, so later edits
            // leave an earlier function unchanged. E.g. the pairs (0, 32) and (100, 212) describe
            // y = 1.8·x + 32.
            get { return new DifferentiableScalarFunction_Linear(new double[] { From1, From2 }, new double[] { To1, To2 }); }
        }

        private void UpdateControl()
        {
            // un_To2 is created last, so this skips layouts requested before all four numbers
            // exist.
            if (un_To2 == null) return;
            Rectangle cr = ClientRectangle;
            int w = Math.Max(0, (cr.Width - dX) / 2);
            un_From1.Bounds = new Rectangle(cr.Left, cr.Top, w, un_From1.Height);
            un_To1.Bounds = new Rectangle(cr.Left + w + dX, cr.Top, w, un_To1.Height);
            // The second row starts below the taller number of the first row.
            int top = Math.Max(un_From1.Bottom, un_To1.Bottom) + dY;
            un_From2.Bounds = new Rectangle(cr.Left, top, w, un_From2.Height);
            un_To2.Bounds = new Rectangle(cr.Left + w + dX, top, w, un_To2.Height);
            // The client height runs from the top to the lower edge of the taller second-row
            // number.
            if (SizeAutoAdapt || HeightAutoAdapt) Height = SizeFromClientSize(new Size(cr.Width, Math.Max(un_From2.Bottom, un_To2.Bottom) - cr.Top)).Height;
        }
    }
}
