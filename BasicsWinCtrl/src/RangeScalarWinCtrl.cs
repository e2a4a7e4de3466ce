/*
 * Holds a range [SI] as Value and shows it as two rows, minimum then maximum, of a
 * UnitNumberArrayGridWinCtrl. Setting Value pushes both numbers into the grid. A user entry in the
 * grid comes back through ValueFromControl, which sorts the pair into a new range. Unit, label,
 * allowed range and serialization are passed through to the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of a range: minimum and maximum [SI] in the rows of a <see cref="UnitNumberArrayGridWinCtrl"/>.
    /// </summary>
    public class RangeScalarWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// Written ahead of the grid data; SetObjectData reads it and goes on with the grid.
        /// </summary>
        private const int ClassVersion = 0;
        private UnitNumberArrayGridWinCtrl una_Value;

        public RangeScalarWinCtrl()
        {
            // Two value lines give the two rows, minimum and maximum.
            una_Value = new UnitNumberArrayGridWinCtrl() { ValueLines = 2 };
            Controls_Add(una_Value);
            una_Value.ValueEntered += (ss, ee) => ValueFromControl();
            una_Value.UnitIdChanged += (ss, ee) => UnitIdChanged?.Invoke(this, EventArgs.Empty);
            una_Value.ContextMenuStrip.Opening += (ss, ee) => ContextMenuStrip_Opening?.Invoke(ss, ee);
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            HeightAutoAdaptChanged += (ss, ee) => UpdateControl();
            una_Value.SizeChanged += (ss, ee) => UpdateControl();
            UpdateValueToControl();
            UpdateControl();
        }
        /// <summary>
        /// Range input with the unit and appearance of the number input.
        /// </summary>
        public RangeScalarWinCtrl(UnitNumberWinCtrl From) : this()
        {
            // A null source leaves the default control.
            if (From == null) return;
            // Takes the unit and look of the given number; the range is then written to the grid
            // again so it shows this control's Value.
            una_Value.CopyFrom(From);
            UnitSystem = From.UnitSystem;
            UpdateValueToControl();
        }

        /// <summary>
        /// The grid of minimum and maximum.
        /// </summary>
        public UnitNumberArrayGridWinCtrl UnitNumberArrayWinCtrl { get { return una_Value; } }
        public Label Label { get { return una_Value.Label; } }
        public string LabelText { get { return una_Value.LabelText; } set { una_Value.LabelText = value; } }
        public IUnitId UnitId { get { return una_Value.UnitId; } set { una_Value.UnitId = value; } }
        public event EventHandler UnitIdChanged;
        /// <summary>
        /// Fires when the context menu opens.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;

        private IRangeScalar Value_ = new RangeScalar(0, 1);
        /// <summary>
        /// The range [SI].
        /// </summary>
        public IRangeScalar Value
        {
            get { return Value_; }
            set
            {
                if (value == null) value = new RangeScalar(0, 1);
                // An equal range does nothing, so there is no grid write and no event.
                if (Value_ != null && Value_.SameAs(value)) return;
                Value_ = value;
                UpdateValueToControl();
                ValueChange?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueChange;
        /// <summary>
        /// Fires when the user entered minimum or maximum.
        /// </summary>
        public event EventHandler ValueEntered;
        /// <summary>
        /// Range minimum and maximum must lie in [SI].
        /// </summary>
        public IRangeScalar ValueRange { get { return una_Value.ValueRange; } set { una_Value.ValueRange = value; } }

        private void UpdateValueToControl()
        {
            una_Value.Value = new double[] { Value_.Min, Value_.Max };
        }
        private void ValueFromControl()
        {
            double[] v = una_Value.Value;
            // A grid holding fewer than two values leaves the range unchanged and fires nothing.
            if (v == null || v.Length < 2) return;
            // Sorted the same way as the slider's numbers: entries 5 and 2 give 2..5. Value_ is
            // set directly, bypassing the setter, and both events fire after every entry.
            Value_ = new RangeScalar(Math.Min(v[0], v[1]), Math.Max(v[0], v[1]));
            ValueChange?.Invoke(this, EventArgs.Empty);
            ValueEntered?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateControl()
        {
            if (una_Value == null) return;
            Rectangle cr = ClientRectangle;
            if (SizeAutoAdapt || HeightAutoAdapt)
            {
                // With auto-size the grid gets the height that shows all its rows and the control
                // fits to it; otherwise the grid fills the client area.
                una_Value.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, una_Value.HeightAllRowsVisible());
                Height = SizeFromClientSize(new Size(cr.Width, una_Value.Height)).Height;
            }
            else una_Value.Bounds = cr;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys become prefix_0 for the version and prefix_1 as the grid's own prefix, so the
            // range is stored inside the grid's data.
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            una_Value.GetObjectData(prefix + 1, info, context);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            una_Value.SetObjectData(prefix + 1, info, context);
        }
    }
}
