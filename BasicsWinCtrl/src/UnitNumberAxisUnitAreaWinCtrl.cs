/*
 * Shows an area value in one of several axis unit modes, while the value and its range are kept in
 * square pixels. A change to the pixel value, the pixel range, the mode, the reference range or
 * the resolution goes through UpdateDataFromPix. That method converts the pixel data into the
 * mode's unit and writes the base control's Value and ValueRange. When the user types a number,
 * the ValueEntered handler runs UpdateDataFromAxisUnit, which converts the base value back into
 * square pixels. Two flags block each direction while the other is running, so a conversion never
 * echoes back into the base control.
 */
using Basics;
using NumericsBasics = Basics;
using static Numerics.ClassExtensions;
using static System.Console;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class UnitNumberAxisUnitAreaWinCtrl : UnitNumberWinCtrl, IAxisUnitMode
    {
        /// <summary>
        /// Starts at -1 so that the constructor's assignment of Pixel differs from it and is not
        /// skipped by the setter's early return.
        /// </summary>
        AxisUnitModes AxisUnitMode_ = (AxisUnitModes)(-1);
        /// <summary>
        /// ResolutionDpi_ starts at 0, so Length mode needs it set to give finite numbers: double
        /// division by zero square dpi yields infinity or NaN, not an exception.
        /// </summary>
        Basics.IRangeScalar ValueReferenceRange_ = Basics.RangeScalar.Null; Double ResolutionDpi_ = 0;
        /// <summary>
        /// These pixel values are the source of truth; whatever the base control shows is derived
        /// from them.
        /// </summary>
        Double ValuePix_ = Double.NaN; Basics.IRangeScalar ValueRangePix_ = Basics.RangeScalar.Null;
        /// <summary>
        /// While either flag is set, both update methods return at once. UpdateDataFromAxisUnit
        /// sets Value, whose setter calls UpdateDataFromPix; the flag stops that call from
        /// overwriting the number the user just typed.
        /// </summary>
        bool UpdateDataFromPixActive = false; bool UpdateDataFromAxisUnitActive = false;

        // Ctor
        public UnitNumberAxisUnitAreaWinCtrl()
        {
            // Adds the unit type submenu whenever the base context menu opens.
            ContextMenuStrip_Opening += new CancelEventHandler(this_ContextMenuStrip_UnitNumber_Opening);
            // User entry is the only path that carries a base value back into pixels.
            ValueEntered += new EventHandler(base_ValueEntered);
            base.ValueRangeChanged += new EventHandler(base_ValueRangeChanged);
            // Runs the full setter so the base unit id, watched units and display are set up; the
            // setter reaches the base UnitId implementation, because this class's own UnitId
            // setter refuses changes.
            AxisUnitMode = AxisUnitModes.Pixel;// Tacit implementation of AxisUnitMode must take place first before unchangeable unit type
        }

        #region IAxisUnitMode Members

        // Scalar range properties
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                // Same mode: nothing is updated and no event is raised.
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                InvokeSmart((System.EventHandler)((ss, ee) =>{
                    // Maps the mode to its area unit id, which both the base unit and the watched
                    // units take.
                    Basics.IUnitId UnitId_ = ClassExtensions.ToAreaUnitId(AxisUnitMode);
                    // base.UnitId calls the inherited setter directly, bypassing the override
                    // below that routes outside callers to ExceptionRequest.
                    base.UnitId = UnitId_; // Update underlying unit id
                    UnitsWatched = new Basics.IUnitId[] { UnitId_ }; // Implicitly calling UpdateControl()
                    UpdateControl();
                    // Re-expresses the stored pixel data in the new mode's unit.
                    UpdateDataFromPix();
                }));
                if (AxisUnitModeChanged != null) AxisUnitModeChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler AxisUnitModeChanged;

        // Unchangeable unit id
        public override Basics.IUnitId UnitId { set { ExceptionRequest(this.GetType().Name + ".UnitId.set: object implements IAxisUnitMode, UnitId setter not accessible."); } }

        public Basics.IRangeScalar ValueReferenceRange
        {
            get { return ValueReferenceRange_; }
            set
            {
                // The operands are interface references, so this compares identity; a distinct but
                // equal range still counts as a change.
                if (ValueReferenceRange_ == value) return;
                ValueReferenceRange_ = value;
                // Only Relative mode depends on the reference range, so other modes skip the
                // refresh; the event is raised either way.
                if (AxisUnitMode == AxisUnitModes.Relative) // Potentially asynchronous
                    InvokeSmart((EventHandler)((ss, ee) => {
                        UpdateDataFromPix();
                    }));
                if (ValueReferenceRangeChanged != null) ValueReferenceRangeChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler ValueReferenceRangeChanged;

        public Double ResolutionDpi
        {
            get { return ResolutionDpi_; }
            set
            {
                if (ResolutionDpi_ == value) return;
                ResolutionDpi_ = value;
                // Only Length mode uses the resolution; the event below is raised in every mode.
                if (AxisUnitMode == AxisUnitModes.Length) { // Potentially asynchronous
                    InvokeSmart((EventHandler)((ss, ee) => {
                        UpdateDataFromPix();
                    }));
                }
                // Update Envelope and Value property
                if (ResolutionDpiChanged != null) ResolutionDpiChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler ResolutionDpiChanged;

        //
        // Value
        //

        // Value in pixel
        public double Value
        {
            get { return ValuePix_; }
            set
            {
                // Computed before the assignment. Because NaN != NaN, writing NaN over NaN counts
                // as a change and raises ValueChanged. The base is refreshed even when the value
                // is unchanged.
                bool bValueChanged = (ValuePix_ != value);
                ValuePix_ = value;
                UpdateDataFromPix();
                if (bValueChanged && ValueChanged != null) ValueChanged(this, EventArgs.Empty); // Raise event
            }
        }
        /// <summary>
        /// Square pixels divided by dpi squared give square inches, and this cast turns them into
        /// SI square metres.
        /// </summary>
        static Basics.IUnitCast uc_Inch2 = Basics.Unit.Area["in²"];
        // Value in length, SI base units
        public double ValueLength
        {
            // Works the same in every mode. For example, at 96 dpi, 9216 px² / 9216 = 1 in²,
            // returned as 0.00064516 m²; the setter reverses the steps.
            get { return uc_Inch2.ToSI(Value / (ResolutionDpi_ * ResolutionDpi_)); } // Eigenvalue dependent
            set { Value = uc_Inch2.FromSI(value * ResolutionDpi_ * ResolutionDpi_); } // Eigenvalue dependent
        }
        // Value in axis unit. In case of AxisUnitModes.Length, SI base units
        public double ValueAxisUnit
        {
            get
            {
                // Uses the same conversions UpdateDataFromPix writes to the base value; any other
                // mode, such as the initial -1, gives NaN.
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                        return ValuePix_;

                    case AxisUnitModes.Length:
                        return uc_Inch2.ToSI(ValuePix_ / (ResolutionDpi_ * ResolutionDpi_)); // Eigenvalue dependent

                    case AxisUnitModes.Relative:
                        return ValueReferenceRange.ToRelativeValue(ValuePix_);

                    default:
                        return Double.NaN;
                }
            }
        }
        // Event
        public event System.EventHandler ValueChanged;

        //
        // Value range
        //

        // Value range in pixel
        public Basics.IRangeScalar ValueRange
        {
            get { return ValueRangePix_; }
            set
            {
                if (ValueRangePix_ == value) return;
                ValueRangePix_ = value;
                UpdateDataFromPix();
                if (ValueRangeChanged != null) ValueRangeChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler ValueRangeChanged;

        #endregion

        // Update relevant data according to new pixel value
        void UpdateDataFromPix()
        {
            // Either flag set means a conversion is already in progress, so the call is ignored.
            if (UpdateDataFromPixActive || UpdateDataFromAxisUnitActive) return;
            UpdateDataFromPixActive = true;
            try
            {
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel: // Pixels
                        // Value range
                        base.ValueRange = ValueRangePix_;
                        // Value
                        base.Value = ValuePix_;
                        break;

                    case AxisUnitModes.Length: // SI base units
                        // Value range
                        base.ValueRange = ValueRangePix_.Multiply(1.0 / (ResolutionDpi_ * ResolutionDpi_)).ToSI(uc_Inch2); // Eigenvalue dependent
                        // Value
                        base.Value = uc_Inch2.ToSI(ValuePix_ / (ResolutionDpi_ * ResolutionDpi_)); // Eigenvalue dependent
                        break;

                    case AxisUnitModes.Relative:
                        // Value range
                        base.ValueRange = new Basics.RangeScalar(ValueReferenceRange.ToRelativeValue(ValueRangePix_.Min), ValueReferenceRange.ToRelativeValue(ValueRangePix_.Max));
                        // Value
                        base.Value = ValueReferenceRange.ToRelativeValue(ValuePix_);
                        break;

                    // For an unknown mode the base is cleared rather than left showing stale
                    // numbers.
                    default:
                        // Value range
                        base.ValueRange = Basics.RangeScalar.Null;
                        // Value
                        base.Value = Double.NaN;
                        break;
                }
            }

            finally { UpdateDataFromPixActive = false; }
        }

        // Update relevant data according to unit entering
        void UpdateDataFromAxisUnit()
        {
            if (UpdateDataFromPixActive || UpdateDataFromAxisUnitActive) return;
            UpdateDataFromAxisUnitActive = true;
            try
            {
                // Holds the number just entered, in the current axis unit.
                double dValue = base.Value;
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                        // The Value setter re-enters UpdateDataFromPix, which returns at once
                        // because this method's flag is set, so the base keeps the typed number.
                        // ValueChanged is still raised if the pixel value changed.
                        Value = dValue; // Implicit update
                        break;

                    case AxisUnitModes.Length:
                        // Reverses the Length conversion. For example, 0.00064516 m² at 96 dpi
                        // becomes 9216 px².
                        Value = uc_Inch2.FromSI(dValue * ResolutionDpi_ * ResolutionDpi_); // Eigenvalue dependent // Implicit update
                        break;

                    case AxisUnitModes.Relative:
                        // With no default case, an unknown mode leaves Value untouched.
                        Value = ValueReferenceRange.FromRelativeValue(dValue); // Implicit update
                        break;

                }
            }
            finally { UpdateDataFromAxisUnitActive = false; }
        }

        // Add a context menu strip item about axis unit mode
        public int AddMenuItem_AxisUnitMode(ToolStripItemCollection tsic, int pos)
        {
            // Clamps pos into 0..Count so Insert stays in range; for example -3 becomes 0, and 50
            // becomes 10 with ten items.
            pos = Math.Min(Math.Max(pos, 0), tsic.Count);
            // One parent item holds a checkable child for every enum value. Clicking a child sets
            // AxisUnitMode, and the checked child is the mode at the time the menu is built.
            tsic.Insert(pos, ToolStripMenuItemNew( // Set of checkable menu items to select axis unit mode
                image: ClassExtensions.ToAreaIcon(AxisUnitMode).ToBitmap(ToolStripMenuItemIconSize)
                .MakeTransparent(0.15f).Overlay(Resources.Icons.PreDef.Settings2.ToBitmap(ToolStripMenuItemIconSize), 0.65f, System.Drawing.ContentAlignment.BottomLeft),
                text: "Unit type", // Name of containing menu item
                dropDownItems: (Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[]) // Contained checkable menu items
                    .Convert((AxisUnitModes aumx) => ToolStripMenuItemNew(image: ClassExtensions.ToAreaIcon(aumx).ToBitmap(ToolStripMenuItemIconSize),
                        text: ClassExtensions.DisplayNameArea(aumx).CapitalizeFirst(), onClicked: (ss, ee) => AxisUnitMode = aumx, check: AxisUnitMode == aumx))
            ));
            // Always reports exactly one inserted item.
            return 1; // Count of added context menu items
        }

        void this_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection menuItems = (sender as ContextMenuStrip).Items;
            // Inserts at the index SeparatorIndexFromBottom(1) returns; the clamp in
            // AddMenuItem_AxisUnitMode keeps any returned index in range.
            AddMenuItem_AxisUnitMode(menuItems, menuItems.SeparatorIndexFromBottom(1));
        }
        void base_ValueEntered(object sender, EventArgs e)
        { UpdateDataFromAxisUnit(); }

        /// <summary>
        /// Subscribed in the constructor but has no effect.
        /// </summary>
        void base_ValueRangeChanged(object sender, System.EventArgs e)
        {
            // Nothing to do right now...
        }
    }
}
