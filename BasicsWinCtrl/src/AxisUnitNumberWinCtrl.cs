/*
 * Number input whose value and range are kept in pixels and shown in the base number control
 * converted to the chosen axis unit. Setting the pixel value, the range, the mode, the dpi or the
 * reference range pushes the converted numbers to the base through UpdateDataFromPix. A value
 * typed by the user comes back through ValueEntered and UpdateDataFromAxisUnit and is stored as
 * pixels. Two flags stop each direction of conversion from re-entering the other. The context menu
 * gets a submenu for picking the unit type each time it opens.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Number input of an image axis value. The <see cref="Value"/> is in pixels; it is shown and typed in the
    /// <see cref="AxisUnitMode">axis unit</see>: pixels, lengths (by <see cref="ResolutionDpi"/>) or relative to
    /// <see cref="ValueReferenceRange"/>.
    /// </summary>
    public class AxisUnitNumberWinCtrl : UnitNumberWinCtrl, IAxisUnitMode
    {
        /// <summary>
        /// The initial -1 is not a named mode, so the constructor's assignment of Pixel passes the
        /// equality check in the setter and runs the first conversion.
        /// </summary>
        AxisUnitModes AxisUnitMode_ = (AxisUnitModes)(-1);
        IRangeScalar ValueReferenceRange_ = RangeScalar.Null;
        double ResolutionDpi_ = 0;
        /// <summary>
        /// The pixel value is NaN until one is set.
        /// </summary>
        double ValuePix_ = double.NaN;
        IRangeScalar ValueRangePix_ = RangeScalar.NegInf2PosInf;
        /// <summary>
        /// While one of these flags is set, both update methods return at once, so a conversion
        /// cannot trigger the opposite one.
        /// </summary>
        bool UpdateDataFromPixActive = false;
        bool UpdateDataFromAxisUnitActive = false;

        public AxisUnitNumberWinCtrl()
        {
            ContextMenuStrip_Opening += new CancelEventHandler(this_ContextMenuStrip_UnitNumber_Opening);
            ValueEntered += new EventHandler(base_ValueEntered);
            AxisUnitMode = AxisUnitModes.Pixel;
        }

        /// <summary>
        /// True for the pixel unit ids (the unit of an axis value in pixels).
        /// </summary>
        public static bool IsAxisUnit(IUnitId UnitId)
        {
            if (UnitId == null) return false;
            return UnitId.SameAs(Basics.UnitId.Pixel) || UnitId.SameAs(Basics.UnitId.PixelSiOnly) ||
                UnitId.SameAs(Basics.UnitId.PixelLocation) || UnitId.SameAs(Basics.UnitId.PixelSmall);
        }

        #region IAxisUnitMode

        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                InvokeSmart((ss, ee) =>
                {
                    // The base unit is switched before UpdateDataFromPix, so the pixel data is
                    // converted into the new unit.
                    IUnitId UnitId_ = AxisUnitMode_.ToUnitId();
                    // This uses the base setter directly, because this class's own UnitId setter
                    // rejects every assignment.
                    base.UnitId = UnitId_;
                    UpdateDataFromPix();
                });
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        /// <summary>
        /// The unit follows the <see cref="AxisUnitMode"/>.
        /// </summary>
        public override IUnitId UnitId { set { ExceptionRequest(GetType().Name + ".UnitId.set: object implements IAxisUnitMode, UnitId setter not accessible."); } }

        #endregion

        /// <summary>
        /// Pixel range that is 0..1 in relative units.
        /// </summary>
        public IRangeScalar ValueReferenceRange
        {
            get { return ValueReferenceRange_; }
            set
            {
                // IRangeScalar is an interface, so == compares references. An equal but distinct
                // range object still triggers the update and the event.
                if (ValueReferenceRange_ == value) return;
                ValueReferenceRange_ = value;
                // Only relative units depend on the reference range, so other modes need no
                // refresh.
                if (AxisUnitMode_ == AxisUnitModes.Relative) InvokeSmart((ss, ee) => UpdateDataFromPix());
                ValueReferenceRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueReferenceRangeChanged;

        /// <summary>
        /// Resolution [dpi] for lengths.
        /// </summary>
        public double ResolutionDpi
        {
            get { return ResolutionDpi_; }
            set
            {
                if (ResolutionDpi_ == value) return;
                ResolutionDpi_ = value;
                // Only length units use the resolution.
                if (AxisUnitMode_ == AxisUnitModes.Length) InvokeSmart((ss, ee) => UpdateDataFromPix());
                ResolutionDpiChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ResolutionDpiChanged;

        /// <summary>
        /// Value [pixel].
        /// </summary>
        public new double Value
        {
            get { return ValuePix_; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN twice raises no event.
                // The display is refreshed either way.
                bool changed = !ValuePix_.Equals(value);
                ValuePix_ = value;
                UpdateDataFromPix();
                if (changed) ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public new event EventHandler ValueChanged;

        /// <summary>
        /// Sets the value given in the axis unit of <paramref name="UnitId"/>.
        /// </summary>
        public void ValueSet(double value, IUnitId UnitId)
        {
            // The value is converted from the axis unit of UnitId, which may differ from the
            // control's current AxisUnitMode.
            Value = UnitId.ToAxisUnitMode().FromAxisUnitValue(value, ResolutionDpi_, ValueReferenceRange_);
        }
        /// <summary>
        /// The value in the axis unit of <paramref name="UnitId"/>.
        /// </summary>
        public double ValueGet(IUnitId UnitId)
        {
            return UnitId.ToAxisUnitMode().ToAxisUnitValue(ValuePix_, ResolutionDpi_, ValueReferenceRange_);
        }

        /// <summary>
        /// Range of the value [pixel].
        /// </summary>
        public new IRangeScalar ValueRange
        {
            get { return ValueRangePix_; }
            set
            {
                // A null range is stored as the unbounded range.
                if (value == null) value = RangeScalar.NegInf2PosInf;
                if (ValueRangePix_ == value) return;
                ValueRangePix_ = value;
                UpdateDataFromPix();
                ValueRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public new event EventHandler ValueRangeChanged;

        /// <summary>
        /// Shows the pixel value and range in the axis unit.
        /// </summary>
        void UpdateDataFromPix()
        {
            if (UpdateDataFromPixActive || UpdateDataFromAxisUnitActive) return;
            UpdateDataFromPixActive = true;
            try
            {
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                    case AxisUnitModes.Length:
                    case AxisUnitModes.Relative:
                        // A mode outside the three named ones, such as the initial -1, shows an
                        // empty range and NaN instead.
                        base.ValueRange = AxisUnitMode_.ToAxisUnitValue(ValueRangePix_, ResolutionDpi_, ValueReferenceRange_);
                        base.Value = AxisUnitMode_.ToAxisUnitValue(ValuePix_, ResolutionDpi_, ValueReferenceRange_);
                        break;
                    default:
                        base.ValueRange = RangeScalar.Null;
                        base.Value = double.NaN;
                        break;
                }
            }
            finally { UpdateDataFromPixActive = false; }
        }
        /// <summary>
        /// Takes over the entered axis unit value as pixel value.
        /// </summary>
        void UpdateDataFromAxisUnit()
        {
            if (UpdateDataFromPixActive || UpdateDataFromAxisUnitActive) return;
            UpdateDataFromAxisUnitActive = true;
            try
            {
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                    case AxisUnitModes.Length:
                    case AxisUnitModes.Relative:
                        // The Value setter calls UpdateDataFromPix, but that call returns at once
                        // because this method's flag is set. The entered number therefore stays
                        // shown as typed.
                        Value = AxisUnitMode_.FromAxisUnitValue(base.Value, ResolutionDpi_, ValueReferenceRange_);
                        break;
                }
            }
            finally { UpdateDataFromAxisUnitActive = false; }
        }

        /// <summary>
        /// Adds the menu item to select the axis unit.
        /// </summary>
        public int AddMenuItem_AxisUnitMode(ToolStripItemCollection tsic, int pos)
        {
            // The position is clamped to 0..Count. For example, -3 becomes 0, and 10 with 4 items
            // becomes 4.
            pos = Math.Min(Math.Max(pos, 0), tsic.Count);
            // The submenu lists every AxisUnitModes value, checks the current one, and sets that
            // mode when clicked.
            tsic.Insert(pos, ToolStripMenuItemNew(
                image: AxisUnitMode.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                text: "Unit type",
                dropDownItems: Array.ConvertAll(Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[], (AxisUnitModes aumx) => (ToolStripItem)ToolStripMenuItemNew(image: aumx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                    text: aumx.DisplayName(), onClicked: (ss, ee) => AxisUnitMode = aumx, check: AxisUnitMode == aumx))));
            // Returns the number of items inserted, which is always one.
            return 1;
        }

        void this_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection menuItems = (sender as ContextMenuStrip).Items;
            AddMenuItem_AxisUnitMode(menuItems, 0);
        }
        /// <summary>
        /// Raised by the base control when the user enters a value; the value is then converted
        /// back to pixels.
        /// </summary>
        void base_ValueEntered(object sender, EventArgs e) { UpdateDataFromAxisUnit(); }
    }
}
