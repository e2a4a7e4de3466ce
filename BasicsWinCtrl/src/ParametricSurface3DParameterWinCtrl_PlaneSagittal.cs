/*
 * Edits the depth of a sagittal-plane parametric surface through a single length-mode track bar,
 * keeping the surface's Depth_m and the track bar in step in both directions. The constructor
 * builds the track bar and subscribes to the surface's DataModified event and the track bar's
 * ValueEntered event. On a model change, UpdateParentToData rebuilds the track bar's range and
 * value from the hull's Y extent and Y resolution. A value entered by the user goes back through
 * UpdateParentFromData. Boolean flags stop each path from re-entering itself, and the model
 * subscription is removed on disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public class ParametricSurface3DParameterWinCtrl_PlaneSagittal : BaseControlChangeableModifiable, IAxisUnitMode, IDisposable
    {
        private UnitNumberAxisUnitTrackBarWinCtrl untb_Depth;
        private ParametricSurface3D_PlaneSagittal ParametricSurface3D;


        public ParametricSurface3DParameterWinCtrl_PlaneSagittal(ParametricSurface3D_PlaneSagittal ParametricSurface3D)
        {
            // The surface is both read and written for the whole life of the control, and its
            // DataModified event is the only route by which outside changes reach the track bar.
            this.ParametricSurface3D = ParametricSurface3D;

            untb_Depth = new UnitNumberAxisUnitTrackBarWinCtrl();
            untb_Depth.SizeAutoAdapt = true;
            untb_Depth.SplitRatioHorizontal = 0.25f;
            untb_Depth.TextX = "depth";
            untb_Depth.UnitNumberWinCtrlX.LabelText = "depth";
            untb_Depth.AxisUnitMode = AxisUnitModes.Length;
            untb_Depth.ShowTickLabel = true;
            untb_Depth.ShowAxisLabel = true;
            untb_Depth.TrackBarWinCtrlX.TickStyle = TickStyle.BottomRight;
            untb_Depth.PanelOrientation = SplitContainerWinCtrl.PanelOrientation.LeftRight;
            // Starting envelope only; the UpdateParentToData call at the end of the constructor
            // replaces it with the range derived from the hull.
            untb_Depth.ValueEnvelope = RangeScalar.Zero2One;
            Controls_Add(untb_Depth);

            Load += UpdateControl;
            SizeChanged += UpdateControl;
            Disposed += this_Disposed;

            ParametricSurface3D.DataModified += ParametricSurface3D_DataModified;
            untb_Depth.ValueEntered += untb_Depth_ValueEntered;

            SizeAutoAdapt = true;

            // Runs last so the track bar already exists and is configured before it receives the
            // model's range and value.
            UpdateParentToData();
        }

        /// <summary>
        /// Set only while UpdateParentFromData writes into the model; UpdateParentToData checks it
        /// too, so a change notification arriving during that write does not push the model back
        /// into the track bar mid-edit.
        /// </summary>
        private bool UpdateParentFromDataActive = false;
        private bool UpdateControlActive = false;


        private void UpdateParentToData()
        {
            if (UpdateParentFromDataActive) return;

            // The hull's Y resolution is used for every conversion in both directions, so the
            // range, the shown value and the value written back share one conversion factor.
            untb_Depth.ResolutionDpi = ParametricSurface3D.HullResolution_dpi.Y;

            untb_Depth.ValueReferenceRange = ClassExtensions.FromAxisUnitValue(AxisUnitModes.Length, ParametricSurface3D.Hull_m.RangeY,
                ResolutionDpi: ParametricSurface3D.HullResolution_dpi.Y);

            // The allowed values become exactly the reference range, which is the hull's Y extent
            // converted to track bar units.
            untb_Depth.ValueEnvelope = untb_Depth.ValueReferenceRange;

            untb_Depth.Value = ClassExtensions.FromAxisUnitValue(
                AxisUnitModes.Length, ParametricSurface3D.Depth_m,
                ResolutionDpi: ParametricSurface3D.HullResolution_dpi.Y);

            untb_Depth.UpdateControl();
        }


        private void UpdateParentFromData()
        {
            if (UpdateParentFromDataActive) return;
            UpdateParentFromDataActive = true;
            try
            {
                // Runs only on ValueEntered, so intermediate track bar movements are not written
                // into the model.
                ParametricSurface3D.Depth_m = ClassExtensions.ToAxisUnitValue(AxisUnitModes.Length, untb_Depth.Value,
                    ResolutionDpi: ParametricSurface3D.HullResolution_dpi.Y);
            }
            finally
            {
                UpdateParentFromDataActive = false;
            }
        }

        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            UpdateControlActive = true;

            try
            {
                // The track bar fills the client area; with HeightAutoAdapt the control then takes
                // the track bar's resulting height.
                untb_Depth.Size = ClientSize;
                if (HeightAutoAdapt) Height = untb_Depth.Height;
            }
            finally
            {
                UpdateControlActive = false;
            }
        }

        private void UpdateControl(object sender, EventArgs args)
        {
            UpdateControl();
        }

        /// <summary>
        /// Both the unit mode and its change event belong to the track bar; this control keeps no
        /// separate copy, so handlers are attached to the track bar's event itself.
        /// </summary>
        public AxisUnitModes AxisUnitMode { get => untb_Depth.AxisUnitMode; set => untb_Depth.AxisUnitMode = value; }

        public event EventHandler AxisUnitModeChanged
        {
            add
            {
                untb_Depth.AxisUnitModeChanged += value;
            }
            remove
            {
                untb_Depth.AxisUnitModeChanged -= value;
            }
        }


        /// <summary>
        /// Declared with new, so it does not override the base Dispose. A call through a base-class
        /// reference skips the unsubscription here, which is why the Disposed event also routes
        /// into this method.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            ParametricSurface3D.DataModified -= ParametricSurface3D_DataModified;

        }

        private bool ParametricSurface3D_DataModified_Active = false;
        private void ParametricSurface3D_DataModified(object sender, EventArgs e)
        {
            if (ParametricSurface3D_DataModified_Active) return;
            ParametricSurface3D_DataModified_Active = true;
            try
            {
                UpdateParentToData();
                // Raised after the track bar has been re-synced, so listeners reading the control
                // see the new values.
                DataChanged = true;
            }
            finally
            {
                ParametricSurface3D_DataModified_Active = false;
            }
        }

        /// <summary>
        /// Makes disposal through the base class also unsubscribe from the surface.
        /// </summary>
        private void this_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

 
        private void untb_Depth_ValueEntered(object sender, EventArgs e)
        {
            UpdateParentFromData();
        }
    }
}
