using System;
using System.ComponentModel;
using Basics;
using Numerics;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    #region Special number winctrl class: AreaWinCtrl

    /// <summary>
    /// Area control allows setting/displaying in 1) pixel count, 2) area unit value, or 3) relative to a 2D dimensions.
    /// Internally the value is always an area (rectangular) value. The textbox control, however, display has switchable
    /// on how the value is interpreted: A) as absolute area units, B) relative units with respect to a 2D value,
    /// or C) pixel count unit.
    /// </summary>
    #region Class AreaWinCtrl 

    public class AreaWinCtrl : UnitNumberWinCtrl, IAxisUnitMode, IRecurSerializable
    {
        #region Construction and Disposal

        /// <summary>With default constructor: Value = 0, ValueRange = [0,0]</summary>
        public AreaWinCtrl()
            : base()
        {
			// The handler is attached before anything else so every user edit converts the
			// displayed number back into the stored area value.
			ValueEntered += new EventHandler(UpdateValueFromControl);

            ContextMenuStrip_Opening += new CancelEventHandler(this_ContextMenuStrip_Opening);
        }

        #endregion

        #region  Serialization/Cloning

        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            // Keys are the prefix plus "_1" for the base data and "_10" for the mode; changing
            // these numbers makes previously stored data unreadable.
            prefix += "_";
            base.GetObjectData(prefix + 1.ToString(), info, context);
            info.AddValue(prefix + 10.ToString(), (int)AxisUnitMode);
        }

        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 1.ToString(), info, context);
            // The mode is restored after the base data so its setter can rescale range and display
            // using the restored state.
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 10.ToString());
        }

        #endregion

        #region Axis unit mode
        /// <summary>Get/set axis unit mode.</summary>
        public AxisUnitModes AxisUnitMode
        {
            get
            {
                return AxisUnitMode_;
            }

            set
            {
                if (AxisUnitMode_ == value)
                    return;

                AxisUnitMode_ = value;

                // Unit, watched units, range and displayed value are updated together on the
                // control's thread; the range must be rescaled before the value is pushed so it is
                // not clamped against the old unit's range.
                InvokeSmart((object ss, EventArgs ee) =>
                {
                    IUnitId uid = null;

                    switch (AxisUnitMode_)
                    {
                        case AxisUnitModes.Pixel: uid = Basics.UnitId.PixelSiOnly; break;
                        case AxisUnitModes.Length: uid = Basics.UnitId.Area; break;
                        case AxisUnitModes.Relative: uid = Basics.UnitId.RelativeArea; break;
                        default: uid = Basics.UnitId.None; break;
                    }

                    base.UnitId = uid;
                    // Only the unit of the current mode is watched, so a change to another unit
                    // does not affect this control.
                    UnitsWatched = new IUnitId[] { uid };
                    UpdateValueRange();
                    UpdateValueToControl();
                });

                if (AxisUnitModeChanged != null)
                    AxisUnitModeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Starts at -1, outside the enum, so the first assignment of any mode passes the equality
        /// check and sets the unit, range and display.
        /// </summary>
        private AxisUnitModes AxisUnitMode_ = (AxisUnitModes)(-1);


        /// <summary>Event for change of AxisUnitMode</summary>
        public event EventHandler AxisUnitModeChanged;
        #endregion

        #region Overridden members

        /// <summary>Get the unit id defined by the axis unit mode. Assigning requests an exception.</summary>
        public override IUnitId UnitId
        {
            get
            {
                return base.UnitId;
            }
            set
            {
                // The unit always follows AxisUnitMode; assigning it directly would let the
                // displayed number and the stored area disagree.
                ExceptionRequest("Unit id is defined by unit mode and cannot be assigned.");
            }
        }
        #endregion

        #region Value reference
        /// <summary>Get/set value reference used in relative mode. Default: 0.</summary>
        public double ValueReference
        {
            get
            {
                return ValueReference_;
            }
            set
            {
                if (ValueReference_ == value)
                    return;

                ValueReference_ = value;

                // Only relative mode depends on the reference, so other modes skip the refresh.
                if (AxisUnitMode == AxisUnitModes.Relative)
                {
                    UpdateValueRange();
                    UpdateValueToControl();
                }

                if (ValueReferenceChanged != null)
                    ValueReferenceChanged(this, EventArgs.Empty);
            }

        }
        private double ValueReference_ = 0;

        /// <summary>Event for change in ValueReference</summary>
        public event EventHandler ValueReferenceChanged;

        #endregion

        #region Value
        /// <summary>Get/set the actual value</summary>
        public override double Value
        {
            get
            {
                return Value_;
            }

            set
            {
                if (Value_ == value)
                    return;

                Value_ = value;
                UpdateValueToControl();
            }
        }
        private double Value_ = 0;
        #endregion

        #region Value range

        /// <summary>Get/set the ValueRange which must include 0.</summary>
        public override IRangeScalar ValueRange
        {
            get
            {
                return ValueRange_;
            }

            set
            {
                // The range is clamped to [0, +inf); null means that whole range. A stored value
                // outside the new range moves to the nearest bound.
                if (value == null)
                    value = RangeScalar.Zero2PosInf;
                else
                    value = value.Restrict(RangeScalar.Zero2PosInf);

                if (ValueRange_ == value)
                    return;

                ValueRange_ = value;

                if (!ValueRange_.Includes(Value_))
                    Value = ValueRange_.Nearest(Value_);

                UpdateValueRange();
            }
        }
        private IRangeScalar ValueRange_ = RangeScalar.Zero2Zero;
        #endregion

        #region Resolution

        public PointF ResolutionDpm
        {
            get
            {
                return DrawingFormsExtensions.FromSI(ResolutionDpi_, Unit.Resolution["dpm"]);
            }
        }

        /// <summary>Resolution of the view the area is part of. Default: PointF.Empty</summary>
        public PointF ResolutionDpi
        {
            get
            {
                return ResolutionDpi_;
            }

            set
            {
                if (ResolutionDpi_ == value)
                    return;

                ResolutionDpi_ = value;

                // Only length mode uses the resolution. With the default PointF.Empty the product
                // of the dpm components is 0, so the shown value divides by zero.
                if (AxisUnitMode == AxisUnitModes.Length)
                    UpdateValueToControl();

                if (ResolutionDpiChanged != null)
                    ResolutionDpiChanged(this, EventArgs.Empty);
            }
        }
        private PointF ResolutionDpi_ = PointF.Empty;

        /// <summary>Event for a change in resolution</summary>
        public event EventHandler ResolutionDpiChanged;
        #endregion

        /// <summary>Update the textbox with current data</summary>
		void UpdateValueToControl()
		{
			// Skipped while a user edit is being converted, so the text being typed is not
			// overwritten by a recomputed value.
			if (UpdateValueFromControlActive) return;

			var ResolutionDpm = this.ResolutionDpm;
			double value;

			switch (AxisUnitMode_)
			{
				// Example: an area of 50 with reference 200 shows as 0.25. A reference of 0 gives
				// an infinite or NaN display.
				case AxisUnitModes.Relative: value = Value_ / ValueReference_; break;
				// Pixel count divided by (dots per metre X times Y) gives square metres; e.g.
				// 10000 px at 100 x 100 dpm shows 1.
				case AxisUnitModes.Length: value = Value_ / (ResolutionDpm.X * ResolutionDpm.Y); break;
				default: value = Value_; break;
			}

			base.Value = value;
		}

		/// <summary>
		/// Update data from textbox. Event text changed might lead to be
		/// called very often, recursion is limited by a flag.
		/// </summary>
		void UpdateValueFromControl()
		{
			if (UpdateValueFromControlActive)
				return;

			// The flag stops the Value setter below from writing back into the textbox during the
			// same edit.
			UpdateValueFromControlActive = true; // In a recursive circle: limit the depth to one.

			try
			{
				var ResolutionDpm = this.ResolutionDpm;
				var value = base.Value;

				switch (AxisUnitMode_)
				{
					// This is the inverse of UpdateValueToControl: the shown number times the same
					// factor gives the stored area.
					case AxisUnitModes.Relative: Value = value * ValueReference_; break;
					case AxisUnitModes.Length: Value = value * (ResolutionDpm.X * ResolutionDpm.Y); break;
					default: Value = value; break;
				}
			}
			finally
			{
				UpdateValueFromControlActive = false;
			}
		}
		bool UpdateValueFromControlActive = false;

		/// <summary>Update data from textbox with signature template</summary>
		void UpdateValueFromControl(object ss, EventArgs ee)
		{
			UpdateValueFromControl();
		}

		/// <summary>Update the ValueRange_ from the current control.</summary>
		void UpdateValueRange()
		{
			var ResolutionDpm = this.ResolutionDpm;
			var vr = ValueRange_;

			switch (AxisUnitMode_)
			{
				// Range bounds use the same divisor as the displayed value, so limits match what
				// the user sees in the current unit.
				case AxisUnitModes.Relative: vr = ValueRange_.Scale(1 / ValueReference_); break;
				case AxisUnitModes.Length: vr = ValueRange_.Scale(1 / (ResolutionDpm.X * ResolutionDpm.Y)); break;
				default: vr = ValueRange_; break;
			}

			base.ValueRange = vr;
		}

        /// <summary>Add menu to select axis unit mode</summary>
		public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic)
		{
			return AddMenuItem_AxisUnit(tsic, -1);
		}
		public int AddMenuItem_AxisUnit(ToolStripItemCollection tsic, int pos)
		{
			int m = tsic.Count;
			if (pos < 0)
				pos = m;

			// One submenu with a checked entry per enum value; selecting an entry sets
			// AxisUnitMode. The return value is the number of items inserted.
			tsic.Insert(pos++, ToolStripMenuItemNew("Unit base",
				(Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[]).Convert(aumx => ToolStripMenuItemNew(
					ClassExtensions.DisplayName(aumx).CapitalizeFirst(),
                    (object ss, EventArgs ee) => AxisUnitMode = aumx, AxisUnitMode == aumx)) as ToolStripItem[]));

			return tsic.Count - m;
		}
        #endregion

		private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			var items = (sender as ContextMenuStrip).Items;
			// The unit menu goes at the position of the first separator from the top, and start
			// moves past the inserted items.
			int start = items.SeparatorIndexFromTop(1);

			start += AddMenuItem_AxisUnit(items, start);
		}
	}
	#endregion
}
