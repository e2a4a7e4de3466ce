/*
 * Reads a shift and a rotation from three number inputs and, on Apply, changes the registration of
 * the image registration control inside the given registration control. Apply starts from a clone
 * of the current registration, rotates it about the reference centre when the angle is non-zero,
 * then shifts its origin and assigns the result back. The inputs keep their values after Apply, so
 * each press adds the same step again. The inputs and the button are stacked top to bottom on load
 * and on each resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of a registration step by hand: a shift (pixels of the reference) and a rotation
    /// (degrees, about the reference centre) applied to the registration of a registration
    /// control.
    /// </summary>
    [DisplayName("Manual search")]
    public class BitmapManagedComparerManualSearchWinCtrl : BaseControl
    {
        private UnitNumberWinCtrl un_ShiftX, un_ShiftY, un_Angle;
        private ButtonWinCtrl bt_Apply;

        public BitmapManagedComparerManualSearchWinCtrl(BitmapManagedRegistrationWinCtrl BitmapManagedRegistrationWinCtrl)
        {
            this.BitmapManagedRegistrationWinCtrl = BitmapManagedRegistrationWinCtrl;
            // Shifts are limited to plus or minus 10000 pixels and the rotation to plus or minus
            // 180 degrees.
            un_ShiftX = new UnitNumberWinCtrl { UnitId = UnitId.PixelLocation, LabelText = "shift x", ValueRange = new RangeScalar(-10000, 10000), SizeAutoAdapt = true, Value = 0 };
            un_ShiftY = new UnitNumberWinCtrl { UnitId = UnitId.PixelLocation, LabelText = "shift y", ValueRange = new RangeScalar(-10000, 10000), SizeAutoAdapt = true, Value = 0 };
            un_Angle = new UnitNumberWinCtrl { UnitId = UnitId.Angle, LabelText = "rotation", ValueRange = new RangeScalar(-180, 180), SizeAutoAdapt = true, Value = 0 };
            bt_Apply = new ButtonWinCtrl { Text = "Apply", SizeAutoAdapt = true };
            bt_Apply.Click += (ss, ee) => Apply();
            Controls_Add(un_ShiftX);
            Controls_Add(un_ShiftY);
            Controls_Add(un_Angle);
            Controls_Add(bt_Apply);
            Load += UpdateControl;
            SizeChanged += UpdateControl;
        }

        public BitmapManagedRegistrationWinCtrl BitmapManagedRegistrationWinCtrl { get; private set; }

        /// <summary>
        /// Shifts and rotates the registration by the entered values.
        /// </summary>
        public void Apply()
        {
            try
            {
                // Without a registration control Apply does nothing.
                if (BitmapManagedRegistrationWinCtrl == null) return;
                var irw = BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl;
                // Works on a clone and assigns it back, so the control receives the changed system
                // through its setter.
                CoordinateSystemF cs = irw.CoordinateSystemRegistration.CloneSmart();
                BitmapManaged Reference = BitmapManagedRegistrationWinCtrl.BitmapManagedReference;
                // The centre of the reference rectangle; without a reference image the rotation
                // centre is PointF.Empty.
                PointF Center = Reference.IsNotNullOrEmpty() ? Reference.RectangleF.MiddleCenter() : PointF.Empty;
                // The rotation is done before the shift, and only for a non-zero angle.
                if (un_Angle.Value != 0) cs.RotateSystemAt(un_Angle.Value.ToFloat(), cs.FromOrg(Center));
                cs.ShiftOrg(new PointF(un_ShiftX.Value.ToFloat(), un_ShiftY.Value.ToFloat()));
                irw.CoordinateSystemRegistration = cs;
                ProgressStatusRequest("Registration shifted by (" + un_ShiftX.Value + ", " + un_ShiftY.Value + ") pixel and rotated by " + un_Angle.Value + "°.");
            }
            catch (Exception e) { ExceptionRequest(GetType().Name + ".Apply: Exception changing registration.", e); }
        }

        /// <summary>
        /// Stacks the four controls at the left edge, each dY below the previous bottom: with top
        /// 0, a first control 20 high and dY 5, the second starts at y 25.
        /// </summary>
        private void UpdateControl(object sender, EventArgs e)
        {
            int x = ClientRectangle.Left, y = ClientRectangle.Top;
            foreach (Control c in new Control[] { un_ShiftX, un_ShiftY, un_Angle, bt_Apply })
            {
                c.Location = new Point(x, y);
                y = c.Bottom + dY;
            }
        }
    }
}
