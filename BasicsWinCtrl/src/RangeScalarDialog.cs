/*
 * Hosts a RangeScalarWinCtrl inside an InputDialog and forwards the control's value, unit and
 * change events, so callers use the dialog instead of reaching into the control.
 */
using System;

using Basics;

namespace BasicsWinCtrl
{
    public class RangeScalarDialog : InputDialog
    {
        /// <summary>
        /// A null description is passed to the base as an empty string, and a null label leaves the
        /// control's label unchanged.
        /// </summary>
        public RangeScalarDialog(string Description, string LabelText) : base(new RangeScalarWinCtrl(), Description == null ? string.Empty : Description)
        {
            Text = "Range input";

            if (LabelText != null)
                RangeScalarWinCtrl.LabelText = LabelText;

            InputDialog.AssignDialogDefaultBounds(this);

            // Runs after the default bounds are assigned, so this width replaces theirs: three and
            // a half times the measured width of a ten-digit string.
            Width = (int)(3.5f * BaseControl.Graphics.MeasureString("1234567890", Font).Width);
        }

        public RangeScalarDialog() : this(null, null)
        {
        }

        public RangeScalarWinCtrl RangeScalarWinCtrl
        {
            // Yields null if the hosted control is not a RangeScalarWinCtrl.
            get { return InputWinCtrl.ClientControl as RangeScalarWinCtrl; }
        }

        public IRangeScalar RangeScalar
        {
            get { return RangeScalarWinCtrl.Value; }
            set { RangeScalarWinCtrl.Value = value; }
        }

        public event EventHandler RangeScalarChanged
        {
            add { RangeScalarWinCtrl.ValueChange += value; }
            remove { RangeScalarWinCtrl.ValueChange -= value; }
        }

        public IUnitId UnitId
        {
            get { return RangeScalarWinCtrl.UnitId; }
            set { RangeScalarWinCtrl.UnitId = value; }
        }

        public event EventHandler UnitIdChanged
        {
            add { RangeScalarWinCtrl.UnitIdChanged += value; }
            remove { RangeScalarWinCtrl.UnitIdChanged -= value; }
        }
    }
}
