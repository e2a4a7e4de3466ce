/*
 * Shows a 3D plane selector control inside an input dialog and routes its data, results and change
 * events through the dialog, so callers never touch the control directly. The constructor builds
 * the control, configures it and sizes the dialog to the primary monitor. The control runs only
 * while the dialog is visible: showing sets its Pause flag to false, and closing sets it back to
 * true. Extension methods on the control's plane definition modes supply a display name, a
 * description and an icon for each mode, and fall back for any other value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Basics;
namespace BasicsWinCtrl
{
    public class Plane3DPerpendicularSelectorDialog : InputDialog
    {
        /// <summary>
        /// Holds the same instance that was passed to the base constructor, so every member below
        /// acts on the control the dialog displays.
        /// </summary>
        private Plane3DPerpendicularSelectorWinCtrl Plane3DPerpendicularSelectorWinCtrl_;

        public Plane3DPerpendicularSelectorDialog()
            : base(new Plane3DPerpendicularSelectorWinCtrl(), string.Empty, true)
        {
            // The control is created in the base-call argument, so it can only be read back here
            // through ClientControl.
            Plane3DPerpendicularSelectorWinCtrl_ = InputWinCtrl.ClientControl as Plane3DPerpendicularSelectorWinCtrl;
            Plane3DPerpendicularSelectorWinCtrl_.ShowAxisLabel = false;
            Plane3DPerpendicularSelectorWinCtrl_.ShowTickLabel = false;
            Plane3DPerpendicularSelectorWinCtrl_.Size = new System.Drawing.Size(300, 300);

            Text = "3D Cube Dialog";
            // Width is 40% of the monitor width. Height is the larger of three control-block
            // heights and 70% of the monitor height, then passed through Min with the monitor
            // height minus 10. For example, on a 1920x1080 monitor with a 200-pixel block, the
            // width is 768 and the height is max(600, 756) = 756, checked against 1070.
            Size = new System.Drawing.Size((0.4f * SystemInformation.PrimaryMonitorSize.Width).ToInt(), (new int[] { (3d * Plane3DPerpendicularSelectorWinCtrl_.SizeControlBlock.Height).ToInt(), (0.7f * SystemInformation.PrimaryMonitorSize.Height).ToInt() }).Max().Min(SystemInformation.PrimaryMonitorSize.Height - 10));

            // These handlers toggle Pause, so the control runs only between showing and closing.
            Shown += this_Shown;
            FormClosing += this_FormClosing;
        }

        public Plane3DPerpendicularSelectorWinCtrl Plane3DPerpendicularSelectorWinCtrl
        {
            get
            {
                return Plane3DPerpendicularSelectorWinCtrl_;
            }
        }
        public void Clear()
        {
            Plane3DPerpendicularSelectorWinCtrl_.Clear();
        }

        public BitmapManaged BitmapInterpolated
        {
            get
            {
                return Plane3DPerpendicularSelectorWinCtrl_.BitmapInterpolated;
            }
        }
        /// <summary>
        /// Handlers are attached to and removed from the inner control itself, so subscribing here
        /// is the same as subscribing on the control.
        /// </summary>
        public event EventHandler BitmapInterpolatedChanged
        {
            add
            {
                Plane3DPerpendicularSelectorWinCtrl_.BitmapInterpolatedChanged += value;
            }
            remove
            {
                Plane3DPerpendicularSelectorWinCtrl_.BitmapInterpolatedChanged -= value;
            }
        }

        public IBitmapF[] BitmapCube3D
        {
            get
            {
                return Plane3DPerpendicularSelectorWinCtrl_.BitmapCube3D;
            }
        }

        public event EventHandler BitmapCube3DChanged
        {
            add
            {
                Plane3DPerpendicularSelectorWinCtrl_.BitmapCube3DChanged += value;
            }
            remove
            {
                Plane3DPerpendicularSelectorWinCtrl_.BitmapCube3DChanged -= value;
            }
        }

        /// <summary>
        /// Forwards unchanged. This overload takes one distance value, while the next one takes a
        /// float array of Z values, one per bitmap.
        /// </summary>
        public void Assign(IBitmapF[] BitmapCube3D, double BitmapCube3DDistance_m, PointDbl3D BitmapCube3D_X, PointDbl3D BitmapCube3D_Y, PointF InterpolationResolutionDpi, PointDbl3D IsoCenter, IUnitId BitmapCube3DUnitId)
        {
            Plane3DPerpendicularSelectorWinCtrl_.Assign(BitmapCube3D, BitmapCube3DDistance_m, BitmapCube3D_X, BitmapCube3D_Y, InterpolationResolutionDpi, IsoCenter, BitmapCube3DUnitId);
        }

        public void Assign(IBitmapF[] BitmapCube3D, float[] BitmapCube3D_Z_m, PointDbl3D BitmapCube3D_X, PointDbl3D BitmapCube3D_Y, PointF InterpolationResolutionDpi, PointDbl3D IsoCenter, IUnitId BitmapCube3DUnitId)
        {
            Plane3DPerpendicularSelectorWinCtrl_.Assign(BitmapCube3D, BitmapCube3D_Z_m, BitmapCube3D_X, BitmapCube3D_Y, InterpolationResolutionDpi, IsoCenter, BitmapCube3DUnitId);
        }

        private void this_Shown(object sender, EventArgs e)
        {
            // Resumes the control only once the dialog is actually on screen.
            Plane3DPerpendicularSelectorWinCtrl_.Pause = false;
        }

        private void this_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close attempt, even one that another FormClosing handler cancels, so
            // the control stays paused until the dialog is shown again.
            Plane3DPerpendicularSelectorWinCtrl_.Pause = true;
        }
    }

    internal static class Plane3DWinCtrlExtensions
    {
        public static string DisplayName(this Plane3DWinCtrl.PlaneDefinitionModes Mode)
        {
            switch (Mode)
            {
                case Plane3DWinCtrl.PlaneDefinitionModes.TriplePoints: return "triple plane point";
                case Plane3DWinCtrl.PlaneDefinitionModes.LineAndAngle: return "line and rotation angle around line";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndDirections: return "origin offset and plane directions";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndNormal: return "origin offset and plane normal";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndAngles: return "origin offset and rotation angles";
                // Any mode without its own entry shows its raw enum name.
                default: return Mode.ToString();
            }
        }

        public static string Description(this Plane3DWinCtrl.PlaneDefinitionModes Mode)
        {
            switch (Mode)
            {
                case Plane3DWinCtrl.PlaneDefinitionModes.TriplePoints: return "Plane defined by 3 point of the plane.";
                case Plane3DWinCtrl.PlaneDefinitionModes.LineAndAngle: return "Plane defined by origin offset, plane direction and the angle the plane is rotated around this direction.\nHorizontal angle alignment defines zero angle.";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndDirections: return "Plane defined by origin offset and plane coordinate directions.";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndNormal: return "Plane defined by origin offset and plane normal direction.";
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndAngles: return "Plane defined by origin offset and vertical and horizontal rotation angles.";
                default: return Mode.ToString();
            }
        }

        public static Image ToIconBitmap(this Plane3DWinCtrl.PlaneDefinitionModes mode, IconSize IconSize)
        {
            switch (mode)
            {
                case Plane3DWinCtrl.PlaneDefinitionModes.TriplePoints: return Resources.Icons.PreDef.PlaneTriplePoints.ToBitmap(IconSize);
                case Plane3DWinCtrl.PlaneDefinitionModes.LineAndAngle: return Resources.Icons.PreDef.PlaneLineAndAngle.ToBitmap(IconSize);
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndAngles: return Resources.Icons.PreDef.PlaneOffsetAndAngles.ToBitmap(IconSize);
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndDirections: return Resources.Icons.PreDef.PlaneOffsetAndDirections.ToBitmap(IconSize);
                case Plane3DWinCtrl.PlaneDefinitionModes.OffsetAndNormal: return Resources.Icons.PreDef.PlaneOffsetAndNormal.ToBitmap(IconSize);
                // Any other mode gets the empty icon at the requested size rather than no image.
                default: return Resources.Icons.PreDef.Empty.ToBitmap(IconSize);
            }
        }
    }
}
