/*
 * Shows a slider value in one of several axis unit modes, while the value, the envelope and a
 * forced axis value are kept in pixels. UpdateDataFromPix and UpdateAxisValueForced convert the
 * pixel data into the base trackbar's unit. Pixel mode passes values through, Length divides by
 * dpi to get inches and then SI metres, and Relative maps them through ValueReferenceRange.
 * Numbers the user types come back through the ValueEntered handler and UpdateDataFromAxisUnit.
 * Two flags stop either value direction from running inside the other. Changing the mode, the
 * reference range or the resolution re-runs both pushes, so the base value, envelope and forced
 * value match the new unit.
 */
using Basics;
using NumericsBasics = Basics;
using static Numerics.ClassExtensions;
using static System.Console;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class UnitNumberAxisUnitTrackBarWinCtrl : UnitNumberTrackBarWinCtrl, IAxisUnitMode
    {
        /// <summary>
        /// The mode starts at -1 so the constructor's assignment of Pixel is not skipped by the
        /// setter's equality check. The forced pixel value is NaN until it is set.
        /// </summary>
        AxisUnitModes AxisUnitMode_ = (AxisUnitModes)(-1); double AxisValueForcedPix_ = Double.NaN;
        /// <summary>
        /// With ResolutionDpi_ at 0, Length conversions divide by zero and give infinity or NaN, so
        /// the resolution needs setting before Length mode shows finite numbers.
        /// </summary>
        Basics.IRangeScalar ValueReferenceRange_ = Basics.RangeScalar.Null; Double ResolutionDpi_ = 0;
        /// <summary>
        /// The pixel value and envelope are the source of truth that the base control's numbers are
        /// derived from.
        /// </summary>
        Double ValuePix_ = Double.NaN; Basics.IRangeScalar ValueRangePix_ = Basics.RangeScalar.Null;
        /// <summary>
        /// Reentrancy guards shared by UpdateDataFromPix and UpdateDataFromAxisUnit; while either
        /// is set, both return at once. UpdateAxisValueForced does not check them.
        /// </summary>
        bool UpdateDataFromPixActive = false; bool UpdateDataFromAxisUnitActive = false;

        // Ctor
        public UnitNumberAxisUnitTrackBarWinCtrl()
        {
            // Both context menus receive the unit type submenu. The slider menu gets it appended
            // at the end, the number field menu at a separator index.
            ContextMenuStrip_Slider_Opening += new CancelEventHandler(this_ContextMenuStrip_Slider_Opening);
            ContextMenuStrip_UnitNumber_Opening += new CancelEventHandler(this_ContextMenuStrip_UnitNumber_Opening);
            ValueEntered += new EventHandler(base_ValueEntered);
            base.ValueEnvelopeChanged += new EventHandler(base_ValueEnvelopeChanged);
            // Runs the full setter so the base unit, display, values, forced value and tooltip are
            // set up. The setter reaches the base UnitId implementation, which this class's
            // override refuses to outside callers.
            AxisUnitMode = AxisUnitModes.Pixel;// Tacit implementation of AxisUnitMode must take place first before unchangeable unit type
        }

        #region IAxisUnitMode Members

        // Scalar range properties
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                InvokeSmart((System.EventHandler)((ss, ee) =>
                {
                    // Unlike the area variant, this maps the mode to a length unit id.
                    Basics.IUnitId UnitId_ = ClassExtensions.ToUnitId(AxisUnitMode);
                    // base.UnitId calls the inherited setter directly, bypassing the override
                    // below.
                    base.UnitId = UnitId_; // Update underlying unit id
                    UnitsWatched = new Basics.IUnitId[] { UnitId_ }; // Implicitly calling UpdateControl()
                    UpdateControl();
                    UpdateDataFromPix();
                    // The forced value is pushed separately because UpdateDataFromPix leaves it
                    // alone.
                    UpdateAxisValueForced();
                    // Refreshes the slider tooltip after the values have been converted into the
                    // new unit.
                    TrackBarWinCtrlX.UpdateSliderToolTip();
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
                if (ValueReferenceRange_ == value) return;
                ValueReferenceRange_ = value;
                // Only Relative mode reads the reference range. Both the value and the forced
                // value are re-mapped; the event is raised in every mode.
                if (AxisUnitMode == AxisUnitModes.Relative) // Potentially asynchronous
                    InvokeSmart((EventHandler)((ss, ee) => {
                        UpdateDataFromPix();
                        UpdateAxisValueForced();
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
                // Only Length mode reads the resolution, and it refreshes both pushes.
                if (AxisUnitMode == AxisUnitModes.Length) { // Potentially asynchronous
                    InvokeSmart((EventHandler)((ss, ee) =>
                    {
                        UpdateDataFromPix();
                        UpdateAxisValueForced();
                    }));
                }
                // Update Envelope and Value property
                if (ResolutionDpiChanged != null) ResolutionDpiChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler ResolutionDpiChanged;

        //
        // Updating AxisValueForced
        //

        // Just a little notch, the thumb is never fixed
        // AxisValueForced setter may have been called because AxisUnitMode has changed
        public double AxisValueForced
        {
            get { return AxisValueForcedPix_; }
            set
            {
                // Compares through the getter. Since NaN == NaN is false, assigning NaN while the
                // value is NaN still passes, re-pushes and raises the event.
                if (AxisValueForced == value) return;
                AxisValueForcedPix_ = value;
                // Pushes the new pixel value, converted to the current unit, to the base trackbar.
                UpdateAxisValueForced();
                if (AxisValueForcedChanged != null) AxisValueForcedChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler AxisValueForcedChanged;

        /// <summary>
        /// Pixels divided by dpi give inches, and this cast turns inches into SI metres.
        /// </summary>
        static Basics.IUnitCast uc_Inch = Basics.Unit.Length["in"];
        // AxisValueForcedLength getter
        public double AxisValueForcedLength
        {
            // Works the same in any mode. For example, 48 px at 96 dpi is 0.5 in, returned as
            // 0.0127 m; the setter multiplies by dpi and assigns through AxisValueForced.
            get { return uc_Inch.ToSI(AxisValueForced / ResolutionDpi_); }
            set { AxisValueForced = uc_Inch.FromSI(value * ResolutionDpi_); }
        }

        // AxisValueForcedAxisUnit getter
        public double AxisValueForcedAxisUnit
        {
            get
            {
                // Matches the conversion UpdateAxisValueForced writes to the base; an unknown
                // mode, such as the initial -1, yields NaN.
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                        return AxisValueForcedPix_;

                    case AxisUnitModes.Length:
                        return uc_Inch.ToSI(AxisValueForcedPix_ / ResolutionDpi_);

                    case AxisUnitModes.Relative:
                        return ValueReferenceRange.ToRelativeValue(AxisValueForcedPix_);

                    default:
                        return Double.NaN;
                }
            }
        }

        //
        // Value
        //

        // Value in pixel
        public double Value
        {
            get { return ValuePix_; }
            set
            {
                // Computed before the assignment; NaN over NaN counts as a change. The base is
                // refreshed even if the value did not change.
                bool bValueChanged = (ValuePix_ != value);
                ValuePix_ = value;
                UpdateDataFromPix();
                if (bValueChanged && ValueChanged != null) ValueChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Value in length, SI base units
        public double ValueLength
        {
            // For example, 96 px at 96 dpi is 1 in, returned as 0.0254 m; the setter applies the
            // inverse and goes through Value.
            get { return uc_Inch.ToSI(Value / ResolutionDpi_); } // Eigenvalue dependent
            set { Value = uc_Inch.FromSI(value * ResolutionDpi_); } // Eigenvalue dependent
        }
        // Value in axis unit. In case of AxisUnitModes.Length, SI base units
        public double ValueAxisUnit
        {
            get
            {
                // Uses the same mode switch as UpdateDataFromPix uses for the base value; other
                // modes give NaN.
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                        return ValuePix_;

                    case AxisUnitModes.Length:
                        return uc_Inch.ToSI(ValuePix_ / ResolutionDpi_); // Eigenvalue dependent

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
        public Basics.IRangeScalar ValueEnvelope
        {
            get { return ValueRangePix_; }
            set
            {
                // Reference comparison on the interface, so a distinct but equal range still
                // counts as a change.
                if (ValueRangePix_ == value) return;
                ValueRangePix_ = value;
                UpdateDataFromPix();
                if (ValueEnvelopeChanged != null) ValueEnvelopeChanged(this, EventArgs.Empty); // Raise event
            }
        }
        // Event
        public event System.EventHandler ValueEnvelopeChanged;
        #endregion

        // Update relevant data according to new pixel value
        void UpdateDataFromPix()
        {
            // Ignored while either conversion is running, so entered values are not overwritten.
            if (UpdateDataFromPixActive || UpdateDataFromAxisUnitActive) return;
            UpdateDataFromPixActive = true;
            try
            {
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel: // Pixels
                        // Value range
                        base.ValueEnvelope = ValueRangePix_;
                        // Value
                        base.Value = ValuePix_;
                        break;

                    case AxisUnitModes.Length: // SI base units
                        // Value range
                        base.ValueEnvelope = ValueRangePix_.Multiply(1.0 / ResolutionDpi_).ToSI(uc_Inch); // Eigenvalue dependent
                        // Value
                        base.Value = uc_Inch.ToSI(ValuePix_ / ResolutionDpi_); // Eigenvalue dependent
                        break;

                    case AxisUnitModes.Relative:
                        // Value range
                        base.ValueEnvelope = new Basics.RangeScalar(ValueReferenceRange.ToRelativeValue(ValueRangePix_.Min), ValueReferenceRange.ToRelativeValue(ValueRangePix_.Max));
                        // Value
                        base.Value = ValueReferenceRange.ToRelativeValue(ValuePix_);
                        break;

                    default:
                        // Value range
                        base.ValueEnvelope = Basics.RangeScalar.Null;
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
                // The number just entered, in the current axis unit.
                double dValue = base.Value;
                switch (AxisUnitMode_)
                {
                    case AxisUnitModes.Pixel:
                        // The Value setter calls UpdateDataFromPix, which returns at once under
                        // this method's flag, so the typed number stays in the base control.
                        Value = dValue; // Implicit update
                        break;

                    case AxisUnitModes.Length:
                        // Reverses the Length conversion. For example, 0.0254 m × 96 gives 2.4384,
                        // and FromSI turns that into 96 px.
                        Value = uc_Inch.FromSI(dValue * ResolutionDpi_); // Eigenvalue dependent // Implicit update
                        break;

                    case AxisUnitModes.Relative:
                        // With no default case, an unknown mode leaves Value unchanged.
                        Value = ValueReferenceRange.FromRelativeValue(dValue); // Implicit update
                        break;

                }
            }
            finally { UpdateDataFromAxisUnitActive = false; }
        }

        // Update axis unit forced
        void UpdateAxisValueForced()
        {
            // Has no early return and no guard, so every call re-pushes the forced value; an
            // unknown mode writes NaN.
            switch (AxisUnitMode_)
            {
                case AxisUnitModes.Pixel:
                    base.AxisValueForced = AxisValueForcedPix_;
                    break;

                case AxisUnitModes.Length:
                    // Same pixel-to-metre path as the value: divide by dpi, then inches to SI.
                    base.AxisValueForced = uc_Inch.ToSI(AxisValueForcedPix_ / ResolutionDpi_); // Eigenvalue dependent
                    break;

                case AxisUnitModes.Relative:
                    base.AxisValueForced = ValueReferenceRange.ToRelativeValue(AxisValueForcedPix_);
                    break;

                default:
                    base.AxisValueForced = Double.NaN;
                    break;
            }
        }

        // Add a context menu strip item about axis unit mode
        public int AddMenuItem_AxisUnitMode(ToolStripItemCollection tsic, int pos)
        {
            // Clamps pos into 0..Count so Insert stays in range.
            pos = Math.Min(Math.Max(pos, 0), tsic.Count);
            // One parent item holds a checkable child for each enum value. Clicking a child sets
            // AxisUnitMode, and the checked child is the mode when the menu is built.
            tsic.Insert(pos, ToolStripMenuItemNew( // Set of checkable menu items to select axis unit mode
                image: ClassExtensions.ToIcon(AxisUnitMode).ToBitmap(ToolStripMenuItemIconSize),
                text: "Unit type", // Name of containing menu item
                dropDownItems: (Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[]) // Contained checkable menu items
                    .Convert((AxisUnitModes aumx) => ToolStripMenuItemNew(image: ClassExtensions.ToIcon(aumx).ToBitmap(ToolStripMenuItemIconSize),
                        text: ClassExtensions.DisplayName(aumx).CapitalizeFirst(), onClicked: (ss, ee) => AxisUnitMode = aumx, check: AxisUnitMode == aumx))
            ));
            // Always one item is inserted.
            return 1; // Count of added context menu items
        }

        void this_ContextMenuStrip_UnitNumber_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection menuItems = (sender as ContextMenuStrip).Items;
            // Inserts at the index SeparatorIndexFromBottom(1) returns, kept in range by the
            // clamp.
            AddMenuItem_AxisUnitMode(menuItems, menuItems.SeparatorIndexFromBottom(1));
        }
        void this_ContextMenuStrip_Slider_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection menuItems = (sender as ContextMenuStrip).Items;
            // Passing Count appends the submenu after all existing slider menu items.
            AddMenuItem_AxisUnitMode(menuItems, menuItems.Count);
        }
        void base_ValueEntered(object sender, EventArgs e)
        { UpdateDataFromAxisUnit(); }

        /// <summary>
        /// Subscribed in the constructor but does nothing.
        /// </summary>
        void base_ValueEnvelopeChanged(object sender, System.EventArgs e)
        {
            // Nothing to do right now...
        }
    }
}
