/*
 * Holds a distance in pixels while the inherited number control shows and edits it in the unit of
 * the axis unit mode. Value, ValueRange, ResolutionDpi and ValueReference are stored here, and
 * changes to them push a value and range, converted through the mode's ToAxisUnitValue, into the
 * base control. A number the user enters comes back through FromAxisUnitValue. A guard flag keeps
 * the pixel value set from an entry from being converted back into the control while that entry is
 * handled. The mode is serialized after the base state, and the context menu offers a choice of
 * mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Number input of a distance in an image. The <see cref="Value"/> is in pixels; it is shown and typed in the
    /// <see cref="AxisUnitMode">axis unit</see>: pixels, lengths (by <see cref="ResolutionDpi"/>) or relative to
    /// <see cref="ValueReference"/>.
    /// </summary>
    public class DistanceWinCtrl : UnitNumberWinCtrl, IAxisUnitMode, IRecurSerializable
    {
        public DistanceWinCtrl()
            : base()
        {
            // User entries reach the pixel Value only through this handler; without it the base
            // control's number would never flow back here.
            ValueEntered += new EventHandler(UpdateValueFromControl);
            ContextMenuStrip_Opening += new CancelEventHandler(this_ContextMenuStrip_Opening);
            // The backing field starts at -1, so this assignment is not skipped by the setter's
            // equality check and sets the base unit, range and shown value once.
            AxisUnitMode = AxisUnitModes.Pixel;
        }

        /// <summary>
        /// Keys nest under the prefix: with prefix "d" the base state is stored under "d_1" and the
        /// mode as an int under "d_10"; SetObjectData must read the same keys.
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 1.ToString(), info, context);
            info.AddValue(prefix + 10.ToString(), (int)AxisUnitMode);
        }
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 1.ToString(), info, context);
            // The mode is applied after the base state; an unchanged mode returns early in the
            // setter and converts nothing.
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 10.ToString());
        }

        #region Axis unit mode

        private AxisUnitModes AxisUnitMode_ = (AxisUnitModes)(-1);
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                // Order matters: the base unit is set first, then the range and value are written
                // in that unit.
                InvokeSmart((object ss, EventArgs ee) =>
                {
                    base.UnitId = AxisUnitMode_.ToUnitId();
                    UpdateValueRange();
                    UpdateValueToControl();
                });
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        /// <summary>
        /// The unit follows the <see cref="AxisUnitMode"/>.
        /// </summary>
        public override IUnitId UnitId
        {
            get { return base.UnitId; }
            // The base unit is set only by the AxisUnitMode setter through base.UnitId; assigning
            // here is refused through ExceptionRequest.
            set { ExceptionRequest("Unit id is defined by unit mode and cannot be assigned."); }
        }

        #endregion

        #region Reference and resolution

        private double ValueReference_ = 0;
        /// <summary>
        /// Distance [pixel] that is 1 in relative units.
        /// </summary>
        public double ValueReference
        {
            get { return ValueReference_; }
            set
            {
                if (ValueReference_ == value) return;
                ValueReference_ = value;
                // Only the relative mode depends on the reference, so other modes skip the
                // conversion but still raise the event.
                if (AxisUnitMode_ == AxisUnitModes.Relative) { UpdateValueRange(); UpdateValueToControl(); }
                ValueReferenceChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueReferenceChanged;

        private float ResolutionDpi_ = 0;
        /// <summary>
        /// Resolution [dpi] for lengths.
        /// </summary>
        public float ResolutionDpi
        {
            get { return ResolutionDpi_; }
            set
            {
                if (ResolutionDpi_ == value) return;
                ResolutionDpi_ = value;
                // Only the length mode depends on the resolution.
                if (AxisUnitMode_ == AxisUnitModes.Length) { UpdateValueRange(); UpdateValueToControl(); }
                ResolutionDpiChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ResolutionDpiChanged;

        #endregion

        #region Value

        private double Value_ = 0;
        /// <summary>
        /// Distance [pixel].
        /// </summary>
        public override double Value
        {
            get { return Value_; }
            set
            {
                // An equal value neither converts nor writes to the control.
                if (Value_ == value) return;
                Value_ = value;
                UpdateValueToControl();
            }
        }

        private IRangeScalar ValueRange_ = RangeScalar.Zero2PosInf;
        /// <summary>
        /// Range of the distance [pixel].
        /// </summary>
        public override IRangeScalar ValueRange
        {
            get { return ValueRange_; }
            set
            {
                // Null resets the range to zero to positive infinity.
                if (value == null) value = RangeScalar.Zero2PosInf;
                // Interface operands compare by reference, so a new range object with equal bounds
                // still runs the update.
                if (ValueRange_ == value) return;
                ValueRange_ = value;
                // A value outside the new range is moved by Nearest through the Value setter
                // before the base range is converted.
                if (!ValueRange_.Includes(Value_)) Value = ValueRange_.Nearest(Value_);
                UpdateValueRange();
            }
        }

        /// <summary>
        /// Relative reference as range 0..<see cref="ValueReference"/>.
        /// </summary>
        private IRangeScalar ReferenceRange { get { return new RangeScalar(0, ValueReference_); } }

        void UpdateValueToControl()
        {
            // While an entry is being handled, writing back would replace the typed number with
            // its round-tripped conversion.
            if (UpdateValueFromControlActive) return;
            base.Value = AxisUnitMode_.ToAxisUnitValue(Value_, ResolutionDpi_, ReferenceRange);
        }
        bool UpdateValueFromControlActive = false;
        void UpdateValueFromControl(object ss, EventArgs ee)
        {
            if (UpdateValueFromControlActive) return;
            // The flag is cleared in finally, so a failing conversion cannot leave it set and
            // block every later update of the control.
            UpdateValueFromControlActive = true;
            try { Value = AxisUnitMode_.FromAxisUnitValue(base.Value, ResolutionDpi_, ReferenceRange); }
            finally { UpdateValueFromControlActive = false; }
        }
        void UpdateValueRange()
        {
            // The range uses the same resolution and reference as the value, so the shown value
            // stays inside the shown range.
            base.ValueRange = AxisUnitMode_.ToAxisUnitValue(ValueRange_, ResolutionDpi_, ReferenceRange);
        }

        #endregion

        /// <summary>
        /// Adds the menu item to select the axis unit.
        /// </summary>
        public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic, int pos)
        {
            int m = tsic.Count;
            // A negative position appends at the end.
            if (pos < 0) pos = m;
            // One submenu item holds an entry for each AxisUnitModes value; the current mode is
            // checked and a click assigns that mode.
            tsic.Insert(pos++, ToolStripMenuItemNew("Unit base",
                Array.ConvertAll(Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[], aumx => (ToolStripItem)ToolStripMenuItemNew(
                    aumx.DisplayName(), (object ss, EventArgs ee) => AxisUnitMode = aumx, AxisUnitMode == aumx))));
            // The count added is measured against the count before insertion, so with one submenu
            // it is 1.
            return tsic.Count - m;
        }
        private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection items = (sender as ContextMenuStrip).Items;
            AddMenuItem_AxisUnit(items, 0);
        }
    }
}
