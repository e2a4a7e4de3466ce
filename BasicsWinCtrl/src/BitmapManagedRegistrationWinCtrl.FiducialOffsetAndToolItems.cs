/*
 * Computes the fiducial offset between the registrant and reference images, shows it in
 * pt_FiducialOffset, and refreshes the icons and tooltips of the registration tool strip items.
 * UpdateFiducialOffset reads ir_Registrator's current registration transform and maps registrant
 * fiducials or isocentres into reference coordinates. It compares them with their reference
 * counterparts, in a way chosen by the surrogate flag and the effective fiducial fit type.
 * MatchValueCenters and MatchPoints work the other way: they shift the origin of that transform so
 * that one registrant point lands on one reference point, and store it back. ClientControlConnect
 * and ClientControlDisconnect attach and detach input handlers on the registrant image area, and
 * AssignFiducials detaches before it swaps fiducials. Each xxx_*_Update builds its image and
 * tooltip first, applies them in an InvokeSmart callback, and has an (object, EventArgs) overload
 * for event wiring.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Drawing;

using Basics;
using BasicsWinCtrl;
using Resources;
using static Resources.Icons.PreDef;
using static System.Math;

#pragma warning disable 169
#pragma warning disable 67

namespace BasicsWinCtrl
{
    /// <summary>
    /// Register two images towards each other
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(BaseLicenseProvider))]
    public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl, IGraphicsContent
    {
        /// <summary>
        /// Returns without touching the display unless the offset is shown, the control is loaded
        /// and a registrant exists. Otherwise it fills pt_FiducialOffset's value and tooltips for
        /// the active fit type. Some early returns inside the branches also leave the previous
        /// value in place, while other failures write NaN.
        /// </summary>
        private void UpdateFiducialOffset()
        {
            if (!ShowFiducialOffset || !Loaded || BitmapManagedRegistrant == null) return;
            try
            {
                BitmapManaged BitmapOf1 = BitmapManagedRegistrant;
                // The caption switches between the reference text and the normal text, depending
                // on whether the surrogate reference fiducials are in effect.
                pt_FiducialOffset.Text = SurrogateReferenceFiduciaActiveEffective ? pt_FiducialOffset_TextRef : pt_FiducialOffset_Text;
                // Envelope and DPI are copied from the registrant axis offset control, so this
                // display uses the same limits and unit conversion.
                pt_FiducialOffset.ValueEnvelope = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.WinCtrlOffset.ValueEnvelope;
                pt_FiducialOffset.ResolutionDpi = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.WinCtrlOffset.ResolutionDpi;

                // Per-axis ratio of registrant to reference resolution. For example, a 200 dpi
                // registrant against a 100 dpi reference gives (2, 2).
                PointF ResolutionRegistrantVsReferenceApprox = DrawingFormsExtensions.Divide(BitmapOf1.Resolution, BitmapManagedReference.Resolution);
                // Results are multiplied by this factor at the end. It stays (1, 1), and so leaves
                // values unchanged, unless the registrant axis scales in Image mode, where it
                // becomes the resolution ratio.
                PointF ValueStretchRegistrantVsReference = new PointF(1, 1);
                if (ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.AxisScalingMode == ImageAreaWithAxisWinCtrl.AxisScalingModes.Image)
                    ValueStretchRegistrantVsReference = ResolutionRegistrantVsReferenceApprox;

                // Surrogate branch: the used registrant fiducials are paired by index with the
                // surrogate reference fiducials.
                if (SurrogateReferenceFiduciaActiveEffective)
                {
                    // Builds the inverse of a pure resolution stretch and composes it with the
                    // registration transform. ToOrg then maps registrant points into reference
                    // coordinates with the resolution difference removed.
                    CoordinateSystemF CoordinateRegistrantReflected = new CoordinateSystemF();
                    CoordinateRegistrantReflected.StretchOrigin(ResolutionRegistrantVsReferenceApprox);
                    CoordinateRegistrantReflected = CoordinateRegistrantReflected.Inverse.Composite(ir_Registrator.CoordinateSystemRegistration);
                    var FiducialsAverage = BitmapManagedRegistrantFiducialsUsed.Convert(bpsx => CoordinateRegistrantReflected.ToOrg(bpsx.Point));
                    var FiducialsAverageReference = SurrogateReferenceFiducials.Convert(bpsx => bpsx.Point);
                    // Pairing is by position, so arrays of different length return early and keep
                    // the old value and tooltips.
                    if (FiducialsAverage.LengthSafe() != FiducialsAverageReference.LengthSafe()) return;

                    // Averages the absolute per-axis differences, so signs cancel nothing. X
                    // differences of +2 and -4 give dx = 3. Two empty arrays give 0f/0, which is
                    // NaN.
                    float dx = 0, dy = 0;
                    for (int i = 0; i < FiducialsAverage.Length; i++)
                    {
                        dx += Abs(FiducialsAverage[i].X - FiducialsAverageReference[i].X);
                        dy += Abs(FiducialsAverage[i].Y - FiducialsAverageReference[i].Y);
                    }
                    dx /= FiducialsAverage.Length; dy /= FiducialsAverage.Length;

                    // The averaged offset is scaled by the stretch factor chosen above before it
                    // is shown.
                    PointF dPoint = new PointF(dx, dy); dPoint = dPoint.Multiply(ValueStretchRegistrantVsReference);
                    pt_FiducialOffset.Value = dPoint;
                    pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal offset between fiducials and Zero reference.\n" + "Pixel unit is with respect to reference image.";
                    pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical offset between fiducials and Zero reference.\n" + "Pixel unit is with respect to reference image.";
                    pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Average offset between fiducials and Zero reference.\n" + "Pixel unit is with respect to reference image.";
                }
                else
                {
                    // Each fit type sets both the value and the three tooltips. The default case
                    // shows NaN.
                    switch (FiducialFitTypeEffective)
                    {
                        case FiducialFitTypes.IsocrossFit:
                            {
                                // An empty registrant returns early and keeps the previous value.
                                if (BitmapOf1.IsNullOrEmpty()) return;

                                BitmapPointSelector[] bpsFiducials = BitmapManagedRegistrantFiducials;
                                // Vertical-type fiducials form the Y-axis set and horizontal-type
                                // fiducials form the X-axis set. Only their points are kept.
                                var FiducialsYAxis = bpsFiducials.Filter(bpsx => bpsx.PointType.IsVertical()).Convert(bpsx => bpsx.Point);
                                var FiducialsXAxis = bpsFiducials.Filter(bpsx => bpsx.PointType.IsHorizontal()).Convert(bpsx => bpsx.Point);

                                // Works on a clone so the registration transform itself is not
                                // changed. It is shifted by the negated registrant isocentre so
                                // that offsets are measured relative to that isocentre.
                                CoordinateSystemF CoordinateRegistrationInverseShifted = ir_Registrator.CoordinateSystemRegistration.Inverse.CloneSmart();
                                CoordinateRegistrationInverseShifted.ShiftSystem(IsoCenterRegistrant.Negative());

                                // Only horizontal-type points (Y-axis set empty) give dY, only
                                // vertical-type points give dX, both give Both, and neither gives
                                // the value -1 cast to the enum.
                                var mode = FiducialsYAxis.Length == 0 ? FiducialsXAxis.Length == 0 ? (FiducialFitModes)(-1) : FiducialFitModes.dY : FiducialsXAxis.Length == 0 ? FiducialFitModes.dX : FiducialFitModes.Both;
                                // Only whether this is null matters here. Null makes the offset
                                // NaN in both components; otherwise the absolute average offset of
                                // the axis sets is used.
                                CoordinateSystemF mat = CoordinateSystemRegistrationFromMode(mode);
                                PointF dAlignmentApprox = mat != null ? CoordinateRegistrationInverseShifted.OffsetAxesAbsAve(FiducialsXAxis, FiducialsYAxis) : new PointF(float.NaN, float.NaN);
                                dAlignmentApprox = dAlignmentApprox.Multiply(ValueStretchRegistrantVsReference);
                                // In dX mode only X is shown and Y is NaN, and in dY mode the
                                // reverse. Both, and the -1 case, show both components.
                                switch (mode)
                                {
                                    case FiducialFitModes.dX: pt_FiducialOffset.Value = new PointF(dAlignmentApprox.X, float.NaN); break;
                                    case FiducialFitModes.dY: pt_FiducialOffset.Value = new PointF(float.NaN, dAlignmentApprox.Y); break;
                                    default: pt_FiducialOffset.Value = dAlignmentApprox; break;
                                }
                                pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal offset between fiducials and isocenter.\n" + "Pixels and relative unit are with respect to reference image.";
                                pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical offset between fiducials and isocenter.\n" + "Pixels and relative unit are with respect to reference image.";
                                pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Perpendicalur offset between fiducial and isocenter axes.\n" + "Pixels and relative unit are with respect to reference image.";
                            }
                            break;

                        // Compares only the isocentre fiducial of each image, and needs the
                        // registrant to have a registration template.
                        case FiducialFitTypes.IsocenterOffsetAdjustment:

                            // An empty registrant returns early and keeps the previous value.
                            if (BitmapOf1.IsNullOrEmpty()) return;
                            RegistrationTemplate BitmapOf1RegistrationTemplate = BitmapOf1.RegistrationTemplate;
                            if (BitmapOf1RegistrationTemplate != null)
                            {
                                // A missing isocentre fiducial gives null, which the check that
                                // follows turns into a NaN offset.
                                BitmapPointSelector bpsOf2IsoCenter = BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
                                // Registrant isocentre fiducial, matched on the IsoCenter point
                                // type.
                                BitmapPointSelector bpsOf1IsoCenter = BitmapOf1.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

                                // Both isocentres must exist. Otherwise the offset is NaN.
                                bool NotNull = !(bpsOf1IsoCenter == null || bpsOf2IsoCenter == null);
                                if (NotNull)
                                {
                                    // Same stretch-inverse composite as in the surrogate branch,
                                    // so ToOrg gives reference coordinates.
                                    CoordinateSystemF CoordinateSystemStretch = new CoordinateSystemF();
                                    CoordinateSystemStretch.StretchOrigin(ResolutionRegistrantVsReferenceApprox);            // Scale by approximate resolution
                                    CoordinateSystemF CoordinateRegistrant = CoordinateSystemStretch.Inverse.Composite(ir_Registrator.CoordinateSystemRegistration);

                                    var bpsOf1IsoCenterReflectedPoint = BitmapOf1.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter).Point;
                                    PointF FiducialsAverage = bpsOf2IsoCenter.Point;
                                    // Signed difference, reference isocentre minus mapped
                                    // registrant isocentre, unlike the absolute averages of the
                                    // other branches. A reference at (100, 50) and a mapped
                                    // registrant at (98, 53) give (2, -3).
                                    PointF dAlignmentApprox = FiducialsAverage.Subtract(CoordinateRegistrant.ToOrg(bpsOf1IsoCenterReflectedPoint));
                                    dAlignmentApprox = dAlignmentApprox.Multiply(ValueStretchRegistrantVsReference);
                                    pt_FiducialOffset.Value = dAlignmentApprox;
                                }
                                else
                                    pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            }
                            else
                                pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Average offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            break;

                        // Pattern branch: builds a named fiducial pattern from each image, matches
                        // their active fiducials, then averages the per-pair absolute differences.
                        case FiducialFitTypes.Pattern:

                            if (BitmapOf1.IsNullOrEmpty()) return;
                            RegistrationFiducialPattern rfp1 = new RegistrationFiducialPattern();
                            rfp1.Name = "Registrant";
                            rfp1.Assign(BitmapOf1);
                            RegistrationFiducialPattern rfp2 = new RegistrationFiducialPattern();
                            rfp2.Name = "Reference";
                            rfp2.Assign(BitmapManagedReference);
                            bool PatternRegistrationPossible = rfp1.RegistrationPossibleTo(rfp2);
                            // The index mapping is computed only while the stored mapping is
                            // empty. On later calls the stored
                            // BitmapManagedRegistrant_FiducialsActiveIdxToReference is reused.
                            if (PatternRegistrationPossible && BitmapManagedRegistrant_FiducialsActiveIdxToReference.LengthSafe() == 0)
                            {
                                // The value -1000 acts as a marker that falls back to the
                                // registrator's axis unit mode.
                                AxisUnitModes autm = FiducialPatternAxisUnitMode == (AxisUnitModes)(-1000) ? ir_Registrator.AxisUnitMode : FiducialPatternAxisUnitMode;
                                RegistrationFiducialPattern.RegistrationData rdp = rfp2.Registration(rfp1, autm, FiducialPatternFlipping.FlipsX(), FiducialPatternFlipping.FlipsY());
                                // A null registration result leaves the mapping empty, so the
                                // length check below normally fails and NaN is shown.
                                if (rdp != null)
                                    BitmapManagedRegistrant_FiducialsActiveIdxToReference = rdp.Idx2ToIdx1Active;
                            }
                            // The mapping must have exactly one entry per active registrant
                            // fiducial. With zero active fiducials both lengths are 0, the loop
                            // does not run, and the averages become 0f/0, which is NaN.
                            if (PatternRegistrationPossible
                                && BitmapManagedRegistrant_FiducialsActiveIdxToReference.LengthSafe() == rfp1.FiducialPointsActive.LengthSafe())
                            {
                                CoordinateSystemF CoordinateRegistrantReflected = new CoordinateSystemF();
                                CoordinateRegistrantReflected.StretchOrigin(ResolutionRegistrantVsReferenceApprox);
                                CoordinateRegistrantReflected = CoordinateRegistrantReflected.Inverse.Composite(ir_Registrator.CoordinateSystemRegistration);
                                // The active registrant points are mapped into reference
                                // coordinates through the stretch-inverse composite.
                                var FiducialsActiveRefl = (~rfp1.FiducialPointsActive).Convert(px => CoordinateRegistrantReflected.ToOrg(px));
                                // Reorders the mapped points through the index mapping so that
                                // element i pairs with reference element i in the loop.
                                var FiducialsActiveReordered = FiducialsActiveRefl.SortFromIndexRevers(BitmapManagedRegistrant_FiducialsActiveIdxToReference);
                                var FiducialsActiveReference = ~rfp2.FiducialPointsActive;

                                // Mean absolute per-axis difference over the matched pairs, as in
                                // the surrogate branch.
                                float dx = 0, dy = 0;
                                for (int i = 0; i < FiducialsActiveReordered.Length; i++)
                                {
                                    dx += Abs(FiducialsActiveReordered[i].X - FiducialsActiveReference[i].X);
                                    dy += Abs(FiducialsActiveReordered[i].Y - FiducialsActiveReference[i].Y);
                                }
                                dx /= FiducialsActiveReordered.Length; dy /= FiducialsActiveReordered.Length;
                                PointF dPoint = new PointF(dx, dy); dPoint = dPoint.Multiply(ValueStretchRegistrantVsReference);
                                pt_FiducialOffset.Value = dPoint;
                            }
                            else
                                pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal offset between matching fiducials.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical offset between matching fiducials.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Average offset between matching fiducial.\n" + "Pixel unit is with respect to reference image.";
                            break;

                        // Like IsocenterOffsetAdjustment, but it also needs the template's own
                        // isocentre to be non-null. That isocentre is checked but not used in the
                        // computation.
                        case FiducialFitTypes.PatternIsocenter:

                            // An empty registrant returns early and keeps the previous value.
                            if (BitmapOf1.IsNullOrEmpty()) return;
                            RegistrationTemplate rt = BitmapOf1.RegistrationTemplate;
                            // With a template but no isocentre, the offset is shown as NaN.
                            if (rt != null)
                            {
                                BitmapPointSelector bpsRefIsoCenter = BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
                                BitmapPointSelector bpsOf1IsoCenter = BitmapOf1.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

                                // The template isocentre and both isocentre fiducials are checked
                                // for null.
                                bool NotNull = !(rt.IsoCenter == null || bpsRefIsoCenter == null || bpsOf1IsoCenter == null);
                                // Any of the three being null gives a NaN offset.
                                if (NotNull)
                                {
                                    CoordinateSystemF CoordinateSystemStretch = new CoordinateSystemF();
                                    CoordinateSystemStretch.StretchOrigin(ResolutionRegistrantVsReferenceApprox);            // Scale by approximate resolution
                                    CoordinateSystemF CoordinateRegistrant = CoordinateSystemStretch.Inverse.Composite(ir_Registrator.CoordinateSystemRegistration);

                                    var bpsOf1IsoCenterReflectedPoint = bpsOf1IsoCenter.Point;
                                    PointF FiducialsAverage = bpsRefIsoCenter.Point;
                                    // Signed difference: reference isocentre minus registrant
                                    // isocentre mapped into reference coordinates, then scaled by
                                    // the stretch factor.
                                    PointF dAlignmentApprox = FiducialsAverage.Subtract(CoordinateRegistrant.ToOrg(bpsOf1IsoCenterReflectedPoint));
                                    dAlignmentApprox = dAlignmentApprox.Multiply(ValueStretchRegistrantVsReference);
                                    pt_FiducialOffset.Value = dAlignmentApprox;
                                }
                                else
                                    pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            }
                            else
                                pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Average offset between isocenter of reference and registrant.\n" + "Pixel unit is with respect to reference image.";
                            break;

                        // Fit types without a handled case always show NaN in both components,
                        // with generic tooltips.
                        default:
                            pt_FiducialOffset.Value = new PointF(float.NaN, float.NaN);
                            pt_FiducialOffset.UnitNumberWinCtrlX.BaseControlLabelled.ToolTip_Caption = "Average horizontal fiducial offset.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlY.BaseControlLabelled.ToolTip_Caption = "Average vertical fiducial offset.\n" + "Pixel unit is with respect to reference image.";
                            pt_FiducialOffset.UnitNumberWinCtrlNorm.BaseControlLabelled.ToolTip_Caption = "Average fiducial offset.\n" + "Pixel unit is with respect to reference image.";
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is reported instead of being passed up to the UI event that called
                // this.
                ExceptionRequest("BitmapRegistrationWinCtrl.UpdateFiducialOffset: Exception assigning fiducial offset.", exc);
            }
        }

        /// <summary>
        /// Event-handler overload, so the recalculation can be wired to events directly.
        /// </summary>
        private void UpdateFiducialOffset(object ss, EventArgs ee)
        { UpdateFiducialOffset(); }

        private void UpdateFiducialOffset(PointF FiducialOffset) { }



        /// <summary>
        /// Subscribes the registrant image area's mouse, key and size handlers. It does nothing
        /// when that area has no client control. Calling it twice without a disconnect subscribes
        /// each handler twice, because C# events allow duplicates.
        /// </summary>
        private void ClientControlConnect()
        {
            ImageAreaControl ClientControl = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ClientControl;
            if (ClientControl != null)
            {
                ClientControl.MouseDown += ClientControl_MouseDown;
                ClientControl.MouseUp += ClientControl_MouseUp;
                ClientControl.MouseMove += ClientControl_MouseMove;
                ClientControl.KeyDown += ClientControl_KeyDown;
                ClientControl.SizeChanged += ClientControl_SizeChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the same five handlers. Removing a handler that is not subscribed is a
        /// no-op for C# events, so an extra call is harmless.
        /// </summary>
        private void ClientControlDisconnect()
        {
            ImageAreaControl ClientControl = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.ClientControl;
            if (ClientControl != null)
            {
                ClientControl.MouseDown -= ClientControl_MouseDown;
                ClientControl.MouseUp -= ClientControl_MouseUp;
                ClientControl.MouseMove -= ClientControl_MouseMove;
                ClientControl.KeyDown -= ClientControl_KeyDown;
                ClientControl.SizeChanged -= ClientControl_SizeChanged;
            }
        }


        /// <summary>
        /// The current fiducials are released from dragging and from the client control before the
        /// array is replaced. If the order were reversed, the new fiducials would be reset instead.
        /// </summary>
        private void AssignFiducials(params BitmapPointSelector[] Fiducials)
        {
            foreach (var bpsx in BitmapManagedRegistrantFiducials)
            {
                bpsx.PointDraggingAllowed = false;
                bpsx.ClientControl = null;
                bpsx.ClientControlWithCoordinateTransition = false;
            }

            // The input handlers are detached before the new fiducials are stored and
            // UpdateFiducialIsocrossEdit runs, so that call sees the new array.
            ClientControlDisconnect();
            BitmapManagedRegistrant.Fiducials = Fiducials;
            UpdateFiducialIsocrossEdit();
        }



        /// <summary>
        /// Shifts the registration so that the registrant's ValueCenter for channel cc maps onto
        /// the reference's. Both centres can be limited to the reference selection frame, or taken
        /// over the whole bitmaps.
        /// </summary>
        public void MatchValueCenters(ColorChannel cc, bool FrameAreaOnly)
        {
            // The transform is cloned and changed locally. The registrator's transform is only
            // replaced by the assignment below, and only when both transforms are regular.
            CoordinateSystemF CoordinateRegistrant = ir_Registrator.CoordinateSystemRegistration.CloneSmart();
            var ResolutionRegistrantVsReferenceApprox = ir_Registrator.StretchFactorResolutionRegistrantVsReference;
            // Composite of the resolution stretch with the registration. It maps between reference
            // coordinates and registrant pixels.
            CoordinateSystemF CoordinateStretchApprox = new CoordinateSystemF(ResolutionRegistrantVsReferenceApprox, 0).Composite(CoordinateRegistrant);
            if (CoordinateRegistrant.IsNotNullAndRegular() && CoordinateStretchApprox.IsNotNullAndRegular())
            {
                // Without a frame, the whole reference rectangle is used and the selector counts
                // as rectangular.
                RectangleF FrameReferenceFrame = ir_Registrator.Frame?.Frame ?? BitmapManagedReference.RectangleF;
                bool InSelectorIsRectangle = ir_Registrator.Frame?.Shape.IsRectangular() ?? true;
                // Without a frame, the selector is a plain rectangle containment test.
                Func<float, float, RectangleF, bool> InSelector = ir_Registrator.Frame != null ? new Func<float, float, RectangleF, bool>(ir_Registrator.Frame.InSelector) : (fx, fy, recx) => recx.Contains(fx, fy);
                // Reference centre, one of three cases: the frame rectangle alone, the frame
                // rectangle filtered by the shape selector, or the full bitmap.
                var bvReference = FrameAreaOnly ?
                    InSelectorIsRectangle ? BitmapManagedReference_BitmapF.ValueCenter(FrameReferenceFrame.ToRectangle()) : BitmapManagedReference_BitmapF.ValueCenter(ColorRange.FullRange, FrameReferenceFrame.ToRectangle(), (ix, iy) => InSelector(ix, iy, FrameReferenceFrame)) :
                    BitmapManagedReference_BitmapF.ValueCenter();

                // The reference frame corners are mapped into registrant pixel space as a polygon,
                // so a rotated registration still covers the same area.
                PolygonF FrameReferenceRegistrant = CoordinateStretchApprox.FromOrg(FrameReferenceFrame.Points()).ToPolygon();
                // For rectangular frames, registrant pixels are tested against the mapped polygon.
                // For other shapes, each pixel is mapped back to reference coordinates and tested
                // with the frame's own selector.
                Func<int, int, bool> SelectorReference =
                    InSelectorIsRectangle ?
                    (ix, iy) => FrameReferenceRegistrant.Contains(new PointF(ix, iy)) :
                    (Func<int, int, bool>)((ix, iy) =>
                    {
                        PointF ptRefOrg = CoordinateStretchApprox.ToOrg(new PointF(ix, iy));
                        return InSelector(ptRefOrg.X, ptRefOrg.Y, FrameReferenceFrame);
                    });
                // Registrant pixels are scanned over the polygon's outer rectangle and filtered by
                // SelectorReference.
                var bvRegistrant = FrameAreaOnly ? BitmapManagedRegistrant_BitmapF.ValueCenter(ColorRange.FullRange, FrameReferenceRegistrant.ToOuterRectangleF().ToRectangle(), SelectorReference) : BitmapManagedRegistrant_BitmapF.ValueCenter();

                PointF ptRegistrant = bvRegistrant[cc];
                // The reference centre is divided by the stretch factor. With a factor of (2, 2),
                // a centre at (200, 100) becomes (100, 50).
                PointF ptReference = bvReference[cc].Divide(ir_Registrator.StretchFactorResolutionRegistrantVsReference);

                // Shifts the origin by the gap between the reference centre and where the
                // registrant centre currently maps.
                CoordinateRegistrant.ShiftOrg(ptReference.Subtract(CoordinateRegistrant.ToOrg(ptRegistrant)));
                ir_Registrator.CoordinateSystemRegistration = CoordinateRegistrant;

                ProgressStatusRequest("Value centers matched: " + ir_Registrator.CoordinateSystemRegistration?.ToString());
            }
            else
                ExceptionRequest("Coordinate transform is null or non-regular, unab;e to match value centers.");
        }

        /// <summary>
        /// Same origin shift as MatchValueCenters, for one given point pair, but without the
        /// regularity check.
        /// </summary>
        public void MatchPoints(PointF ReferencePoint, PointF RegistrantPoint)
        {
            // The reference point is divided by the stretch factor first, as in MatchValueCenters.
            ReferencePoint = ReferencePoint.Divide(ir_Registrator.StretchFactorResolutionRegistrantVsReference);

            CoordinateSystemF CoordinateFromRegistrant = ir_Registrator.CoordinateSystemRegistration.CloneSmart();

            CoordinateFromRegistrant.ShiftOrg(ReferencePoint.Subtract(CoordinateFromRegistrant.ToOrg(RegistrantPoint)));
            ir_Registrator.CoordinateSystemRegistration = CoordinateFromRegistrant;
        }



        private Bitmap xxx_RegistrantUpdate_Image(IconSize IconSize)
        { return BitmapManagedRegistrantProjectedUpdateMode.ToImage(IconSize); }

        /// <summary>
        /// Update mode 0 shows the click-to-update hint; other modes show only the settings hint.
        /// The update time line appears only when ts_RegistrantUpdate is non-zero.
        /// </summary>
        private void xxx_RegistrantUpdate_Update()
        {
            Bitmap Image = xxx_RegistrantUpdate_Image(ComboBoxItemIconSize);
            string ToolTipText = "Registrant update\n"
                              + "Select when and how the registrant image projection is updated - automated and manual mode.\n"
                              + (BitmapManagedRegistrantProjectedUpdateMode == 0 ? "Click to update registrant image projection\nRight click to change settings" : "Click to change settings")
                              + "\n\nSelected update: " + BitmapManagedRegistrantProjectedUpdateMode.DisplayName()
                              + "\n  " + BitmapManagedRegistrantProjectedUpdateModeDisplayName(BitmapManagedRegistrantProjectedUpdateMode)
                              + (ts_RegistrantUpdate != TimeSpan.Zero ? "\nUpdate time: " + ts_RegistrantUpdate.TotalSeconds.ToString("0.# s") : string.Empty);
            // The item may be null, and then nothing is applied. The image and text are built
            // before the InvokeSmart callback, which only assigns them.
            if (tsmi_RegistrantUpdate != null)
            {
                InvokeSmart((ss, ee) =>
                   {
                       tsmi_RegistrantUpdate.Image = Image;
                       tsmi_RegistrantUpdate.Invalidate();
                       tsmi_RegistrantUpdate.ToolTipText = ToolTipText;
                   });
            }
        }

        private void xxx_RegistrantUpdate_Update(object sender, EventArgs args)
        { xxx_RegistrantUpdate_Update(); }



        private Bitmap xxx_BitmapInterpolationMode_Image(IconSize IconSize)
        { return BitmapInterpolationMode.ToIcon().ToBitmap(IconSize); }

        /// <summary>
        /// The tooltip is the fixed stem plus the display name of the interpolation mode.
        /// </summary>
        private void xxx_BitmapInterpolationMode_Update()
        {
            Bitmap Image = xxx_BitmapInterpolationMode_Image(ComboBoxItemIconSize);
            const string ToolTipTextStem = "Bitmap interpolation\nSelect method to interpolate (project) bitmap.\nClick to change settings\n\nSelected interpolation: ";
            string ToolTipText = ToolTipTextStem + BitmapInterpolationMode.DisplayName();
            if (tsmi_BitmapInterpolationMode != null)
                InvokeSmart((ss, ee) =>
                   {
                       tsmi_BitmapInterpolationMode.Image = Image;
                       tsmi_BitmapInterpolationMode.Invalidate();
                       tsmi_BitmapInterpolationMode.ToolTipText = ToolTipText;
                   });
        }

        private void xxx_BitmapInterpolationMode_Update(object sender, EventArgs args)
        { xxx_BitmapInterpolationMode_Update(); }



        /// <summary>
        /// Draws the general fiducial pointer icon. When the fit mode is not None, it overlays a
        /// marker recoloured from yellow to red at 0.5 transparency; the None mode overlays Empty
        /// instead.
        /// </summary>
        private Bitmap xxx_FiducialFit_Image(IconSize IconSize)
        {
            return BitmapPointSelector.PointTypes.FiducialGeneral.ToPointerStyle().ToIcon().ToBitmap(IconSize)
                   .Overlay((FiducialFitMode == FiducialFitModes.None ? Empty : OverlayNew1).ToBitmap(IconSize).TransformHue(Color.Yellow, Color.Red).MakeTransparent(0.5f));
        }

        /// <summary>
        /// The tooltip lists the number of available fiducials and the auto fit mode.
        /// </summary>
        private void xxx_FiducialFit_Update()
        {
            int Fiducials = BitmapManagedRegistrantFiducials.Length;
            Image Image = xxx_FiducialFit_Image(ComboBoxItemIconSize);
            const string ToolTipTextStem = "Fiducial fit\nCorrelate coordinate system based on fiducial points.\nClick to assign coordinate system\n\n";
            string ToolTipText = ToolTipTextStem + "Available fiducials: " + Fiducials.ToLongString().CapitalizeFirst() + "\n" + "Auto fit mode: " + FiducialFitMode.DisplayName();
            if (tsmi_FiducialFit != null)
                InvokeSmart((ss, ee) =>
                   {
                       tsmi_FiducialFit.Image = Image;
                       tsmi_FiducialFit.Invalidate();
                       tsmi_FiducialFit.ToolTipText = ToolTipText;
                   });
        }

        private void xxx_FiducialFit_Update(object sender, EventArgs args)
        { xxx_FiducialFit_Update(); }



        private Bitmap xxx_FiducialIsocrossEdit_Image(IconSize IconSize)
        { return FiducialEditMode.ToIconBitmap(IconSize); }

        /// <summary>
        /// Only the Fiducials and IsoCenter edit modes set a tooltip. Any other mode leaves it
        /// empty.
        /// </summary>
        private void xxx_FiducialIsocrossEdit_Update()
        {
            int Fiducials = BitmapManagedRegistrantFiducials.Length;
            Image Image = xxx_FiducialIsocrossEdit_Image(ComboBoxItemIconSize);
            string ToolTipText = string.Empty;
            switch (FiducialEditMode)
            {
                case FiducialEditModes.Fiducials:
                    ToolTipText = "Fiducial edit\nRight click to change editing mode.\n\n" + "Available fiducials: " + Fiducials.ToLongString().CapitalizeFirst();
                    break;
                case FiducialEditModes.IsoCenter:
                    ToolTipText = "Center cross edit\nRight click to change editing mode.\n\n" + "Available fiducials: " + Fiducials.ToLongString().CapitalizeFirst();
                    break;
            }
            if (tssi_FiducialIsocrossEdit != null)
                InvokeSmart((ss, ee) =>
                   {
                       tssi_FiducialIsocrossEdit.Images(Image);
                       tssi_FiducialIsocrossEdit.Invalidate();
                       tssi_FiducialIsocrossEdit.ToolTipText = ToolTipText;
                   });
        }

        private void xxx_FiducialIsocrossEdit_Update(object sender, EventArgs args)
        { xxx_FiducialIsocrossEdit_Update(); }



        /// <summary>
        /// With no selection frame, the shape argument falls back to 0.
        /// </summary>
        private Bitmap xxx_ColorMatrix_Image(IconSize IconSize)
        {
            BitmapRegionSelector Frame = BitmapManagedReferenceSelectionFrame;
            return ColorMatrixMode.ToIconBitmap(IconSize, Frame?.Shape ?? 0);
        }

        private void xxx_ColorMatrix_Update()
        {
            Image Image = xxx_ColorMatrix_Image(ComboBoxItemIconSize);
            string ToolTipText = "Color leveling\nClick to assign color leveling mode\n\n" + "Selected: " + ColorMatrixMode.DisplayName();

            if (tsmi_ColorMatrix != null)
                InvokeSmart((ss, ee) =>
                   {
                       tsmi_ColorMatrix.Image = Image;
                       tsmi_ColorMatrix.Invalidate();
                       tsmi_ColorMatrix.ToolTipText = ToolTipText;
                       // Enabled is evaluated when the callback runs, and is true only when both
                       // reference and registrant are non-empty.
                       tsmi_ColorMatrix.Enabled = BitmapManagedReference.IsNotNullOrEmpty() && BitmapManagedRegistrant.IsNotNullOrEmpty();
                   });
        }

        private void xxx_ColorMatrix_Update(object sender, EventArgs args)
        { xxx_ColorMatrix_Update(); }



        /// <summary>
        /// A null path selector shows the PanCenter icon and disables the item. The tooltip is the
        /// fixed stem only.
        /// </summary>
        private void xxx_BitmapPathSelector_Update()
        {
            Image Image = (BitmapPathSelector?.Shape ?? BitmapPathSelector.Shapes.PanCenter).ToIcon().ToBitmap(ComboBoxItemIconSize);
            const string ToolTipTextStem = "Path selector\nAssign image path.\nClick to enable path editing.\n\n";
            string ToolTipText = ToolTipTextStem;
            if (tssi_BitmapPathSelector != null)
                InvokeSmart((ss, ee) =>
                   {
                       tssi_BitmapPathSelector.Images(Image);
                       tssi_BitmapPathSelector.Invalidate();
                       tssi_BitmapPathSelector.ToolTipText = ToolTipText;
                       tssi_BitmapPathSelector.Enabled = BitmapPathSelector != null;
                   });
        }

        private void xxx_BitmapPathSelector_Update(object sender, EventArgs args)
        { xxx_BitmapPathSelector_Update(); }
    }
}
