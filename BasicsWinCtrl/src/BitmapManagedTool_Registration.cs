/*
 * Fiducial registration for a managed bitmap: one routine rebuilds the list of active point
 * selectors for the current registration mode and, in detection mode, finds fiducials from
 * template regions, maps them onto the template's reference pattern and writes the result back to
 * the bitmap. A second routine then sets lock, visibility and appearance on every active selector,
 * so it must run after that list is rebuilt. Shared state is the registration mode, the active
 * selector array, the hide-when-locked flags and the fiducial and template appearance objects. The
 * remaining members move or resize active selectors and build an options menu that changes these
 * flags.
 */
using Basics;
using Numerics;   // .SortFromIndexRevers()

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedTool_Registration: BitmapManagedToolBase,
        IBitmapManagedTool, IImageTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef,
        Basics.IRecurSerializable, System.ICloneable, IPausable
    {
        #region Methods

        /// <summary>
        /// Rebuilds FiducialsActive from the bitmap's fiducials and the registration template
        /// according to RegistrationMode, runs detection when that mode is DetectFiducials, and
        /// always finishes by refreshing selector visibility via UpdateData_Fiducials.
        /// </summary>
        private void UpdateData()
        {
            // Re-entrancy guard: a call made while one is running returns at once. The flag is
            // cleared in the outer finally, so an exception cannot leave it set and block later
            // updates.
            if (UpdateDataActive) return;
            UpdateDataActive = true;
            try
            {
                // Fiducial point filter presets
                EnumSet<BitmapPointSelector.PointTypes> PointTypesFiducials = new EnumSet<BitmapPointSelector.PointTypes>(PointTypesFiducialsFromBitmapManaged(BitmapManaged).ToArray());
                // Read once so every step below works on the same template instance.
                RegistrationTemplate rt = RegistrationTemplate;

                // Always scale to bitmap resolution and center - also to update rotated/flipped versions
                if (BitmapManaged != null && rt != null)
                    rt.RegionTemplateRescaleTemplatesAndMarkers(BitmapManaged.Size.ToRectangle(), BitmapManaged.Resolution, ContentAlignment.TopLeft);  // Explicit default: top-left aligned

                // Available fiducial/template data
                var Fiducials = (BitmapManaged != null) ? ~BitmapManaged.Fiducials : new BitmapPointSelector[0];
                // Everything on the bitmap except template-type points. This is captured before
                // detection clears BitmapManaged.Fiducials, so the non-fiducial entries it holds
                // can be restored or kept afterwards.
                var FiducialsDetected = Fiducials.Filter(bps => bps.PointType != BitmapPointSelector.PointTypes.FiducialTemplate);
                var FiducialTemplates = (rt != null && rt.Templates != null) ? (~rt.Templates).Filter(BitmapPointSelector.PointTypes.FiducialTemplate) : new BitmapPointSelector[0];
                var FiducialMarkers = (rt != null && rt.Markers != null) ? (~rt.Markers).Filter(BitmapPointSelector.PointTypes.FiducialOrientation) : new BitmapPointSelector[0];

                // Mode values without a case leave FiducialsActive unchanged, but
                // UpdateData_Fiducials still runs on it.
                switch (RegistrationMode)
                {
                    case RegistrationModes.Idle:
                    case RegistrationModes.EditFiducials:
                        // Fiducials + templates + markers + exclude
                        FiducialsActive = Fiducials.Append(FiducialTemplates);
                        break;
                    // Uses the bitmap's points without any template-type entries, then appends the
                    // template's own template regions, so each template appears only once.
                    case RegistrationModes.EditTemplateRegion:
                        // Detected fiducials + templates + marker + exclude
                        FiducialsActive = FiducialsDetected.Append(FiducialTemplates);
                        break;
                    // Detection is a one-shot mode: whatever happens, the finally block below
                    // switches RegistrationMode away from DetectFiducials again.
                    case RegistrationModes.DetectFiducials:
                        try
                        {
                            // Prerequisits
                            if (BitmapManaged.IsNullOrEmpty()) ExceptionRequest("BitmapManagedTool_Registration.UpdateData: No image data available to detect fiducials.");
                            else if (rt == null) ExceptionRequest("BitmapManagedTool_Registration.UpdateData: No registration template available to detect fiducials.");
                            else if (FiducialTemplates.Length == 0) ExceptionRequest("BitmapManagedTool_Registration.UpdateData: No template regions assigned to detect fiducials.");
                            else
                            {
                                // Clear fiducial data before detection
                                BitmapManaged.Fiducials = null;
                                FiducialsActive = FiducialTemplates;

                                // Fiducial detection info
                                var FiducialTemplates_Fids = FiducialTemplates.Filter(BitmapPointSelector.PointTypes.FiducialTemplate);
                                ProgressStatusRequest($"Detecting fiducials using {FiducialTemplates_Fids.Length.ToLongString()} template region{FiducialTemplates_Fids.Length.IsPlural("s")}.");

                                // Fiducial detection...
                                DateTime TimeDetectionStart = DateTime.Now;
                                // The time measured covers both the detection over all cases and
                                // the choice of the best set, which is reported in the status
                                // message.
                                var rdss = rt.Detect(BitmapManaged.Bitmap64);
                                RegistrationDetectionSet rds = rt.DetectionSetBest(rdss);   // Get best set in list
                                TimeSpan TimeDetection = DateTime.Now.Subtract(TimeDetectionStart);

                                // A null set means no candidate was accepted; the else branch
                                // restores the earlier points and clears the stored detection set.
                                if (rds != null)
                                {
                                    BitmapPointSelector[] FiducialsAvailable = null;
                                    RectangleF ImageRectangle = BitmapManaged.Size.ToRectangle();

                                    // Compute fiducial pattern related data
                                    if (rt.IsoCenter != null)   // IsoCenter is pattern
                                    {
                                        // Map detected fiducial points to available fiducials frame (e.g. 1000x1500)
                                        var rals = new RegistrationAffineLinear(
                                            rds.FiducialsAndMarkers.Remove(BitmapPointSelector.PointTypes.IsoCenter).Convert(bps => bps.Point),  // From detected sample positions
                                            (~rt.TemplatesAndMarkers).Remove(BitmapPointSelector.PointTypes.IsoCenter).Convert(bps => bps.Point),  // To reference pattern positions
                                            rds.BitmapRectangle.Size,   // ...mapped ro rett frame
                                            true, true, true);  // Ignore marker

                                        // Orientation marker mapping
                                        var ptfsOriMarker1To2 = rds.FiducialsAndMarkers.Remove(BitmapPointSelector.PointTypes.IsoCenter).SortFromIndex(rals.Idx2ToIdx1).Remove(BitmapPointSelector.PointTypes.FiducialOrientation).Convert(bps => bps.Point);   // Sort by To-Indexing
                                        var ptfsOriMarker2 = (~rt.TemplatesAndMarkers).Remove(BitmapPointSelector.PointTypes.IsoCenter, BitmapPointSelector.PointTypes.FiducialOrientation).Convert(bps => bps.Point);  // Use converted marker point for comparison

                                        // Set up coordinate system mapping...
                                        var csys21 = rals.CoordinateSystem2To1;
                                        BitmapPointSelector FiducialIsoCenter = rt.IsoCenter;
                                        var Markers = (~rt.TemplatesAndMarkers).Filter(BitmapPointSelector.PointTypes.FiducialOrientation);
                                        // True only when removing orientation markers shortened
                                        // the detected list, i.e. at least one marker was found.
                                        // The mapping is then rebuilt from the marker-free
                                        // correspondences, reusing the first mapping's image size,
                                        // flip types and rotation flag.
                                        if (rds.FiducialsAndMarkers.Remove(BitmapPointSelector.PointTypes.IsoCenter).Length > ptfsOriMarker1To2.Length)
                                        {
                                            // Update mapping for orientation marker
                                            var ralsOld = rals;
                                            rals = new RegistrationAffineLinear();
                                            rals.AssignSpecific(ptfsOriMarker1To2, ptfsOriMarker2, ralsOld.ImageSize, ralsOld.FlipTypeHorizontally, ralsOld.FlipTypeVertically, false, ralsOld.IsRotated180);
                                            csys21 = rals.CoordinateSystem2To1;

                                            // Equivalent 180 degree rotation?
                                            if (ptfsOriMarker1To2.Length == 2)
                                            {
                                                RegistrationAffineLinear rals_Rot180 = new RegistrationAffineLinear();
                                                rals_Rot180.AssignSpecific(ptfsOriMarker1To2.Reverse(), ptfsOriMarker2, ralsOld.ImageSize, ralsOld.FlipTypeHorizontally, ralsOld.FlipTypeVertically, false, ralsOld.IsRotated180);

                                                // Midpoint of the two detected points, e.g. (100,
                                                // 200) and (300, 400) give (200, 300).
                                                var ptfsCenter = ptfsOriMarker1To2[0].Add(ptfsOriMarker1To2[1]).Multiply(0.5f);
                                                // The rotation is applied to the inverse system at
                                                // the midpoint, and the result is inverted back, so
                                                // csys21_Rot180 maps in the same direction as
                                                // csys21.
                                                CoordinateSystemF csys21_Rot180 = csys21.Inverse;
                                                csys21_Rot180.RotateSystemAt(180, ptfsCenter);
                                                csys21_Rot180 = csys21_Rot180.Inverse;

                                                // Choose better match
                                                var DistanceIMs = Markers.Convert(mrk => Temp1To2(mrk)).Convert(pt => (double)pt.NormSquared()).Statistics();
                                                var DistanceCorners = Markers.Convert(mrk => Temp1To2Rot180(mrk)).Convert(pt => (double)pt.NormSquared()).Statistics();
                                                if (DistanceCorners.Ave < DistanceIMs.Ave)
                                                {
                                                    // Correct markers mapping with rotation 180°
                                                    rals = rals_Rot180;
                                                    csys21 = csys21_Rot180;
                                                }   // if (DistanceCorners.Ave < DistanceIMs.Ave)

                                                // Local mapping function for 180° rotation
                                                PointF Temp1To2Rot180(BitmapPointSelector bps) => csys21_Rot180.ToOrg(bps.Point);
                                            }   // if (ptfsOriMarker1To2.Length == 2)
                                        }   // if (...Length > ptfsOriMarker1To2.Length)

                                        // Transform isocenter...
                                        FiducialIsoCenter = new BitmapPointSelector(rt.IsoCenter) { Point = csys21.ToOrg(rt.IsoCenter.Point) };

                                        // Transform orientation markers
                                        FiducialMarkers = Markers.Convert(mrk => new BitmapPointSelector(mrk) { Point = Temp1To2(mrk) });

                                        // Quasi background fiducial frame and points in image coordinates
                                        RectangleF rtBkg = ImageRectangle;
                                        // The frame is square, with a side of 1.8 times the
                                        // returned border distance, and centred on the mapped
                                        // isocenter point. Example: a distance of 400 gives a 720
                                        // x 720 frame.
                                        float NormDist = rtBkg.NormDistanceToBorder(FiducialIsoCenter.Point);
                                        // Frame for the synthetic background points of the pattern
                                        // modes below.
                                        var FiducialFrameSys = FiducialIsoCenter.Point.ToRectangle(new SizeF(1.8f * NormDist, 1.8f * NormDist), ContentAlignment.MiddleCenter);

                                        // Background: Available image fiducials and isocenter
                                        switch (rt.PatternAssignmentMode)
                                        {
                                            case RegistrationTemplate.PatternAssignmentModes.IsoCenterHorizontalVerticalMarker:
                                                // Adds the four edge midpoints of the frame. For
                                                // example, a 720 × 720 frame centred at (500, 600)
                                                // gives (500, 240), (860, 600), (500, 960) and (140,
                                                // 600).
                                                FiducialsAvailable = rds.Fiducials.Remove(BitmapPointSelector.PointTypes.IsoCenter, BitmapPointSelector.PointTypes.FiducialOrientation).Convert(bps => new BitmapPointSelector(bps)).Append(
                                                    new PointF[]    {
                                                                        FiducialFrameSys.TopCenter(), FiducialFrameSys.MiddleRight(),
                                                                        FiducialFrameSys.BottomCenter(), FiducialFrameSys.MiddleLeft()
                                                                    }.Convert(pt => new BitmapPointSelector(new BitmapPointSelector_Fiducial(BitmapPointSelector.PointTypes.FiducialImage, pt)))).Append(FiducialIsoCenter);
                                                if (!FiducialMarkers.IsNullOrEmpty()) FiducialsAvailable = FiducialsAvailable.Append(FiducialMarkers);
                                                break;
                                            case RegistrationTemplate.PatternAssignmentModes.IsoCenterCornerMarker:
                                                // Adds the frame's own points, as returned by
                                                // Points(), as background fiducials instead of the
                                                // edge midpoints.
                                                FiducialsAvailable = rds.Fiducials.Remove(BitmapPointSelector.PointTypes.IsoCenter, BitmapPointSelector.PointTypes.FiducialOrientation).Convert(bps => new BitmapPointSelector(bps)).Append(
                                                    FiducialFrameSys.Points().Convert(pt => new BitmapPointSelector(new BitmapPointSelector_Fiducial(BitmapPointSelector.PointTypes.FiducialImage, pt)))).Append(FiducialIsoCenter);
                                                if (!FiducialMarkers.IsNullOrEmpty()) FiducialsAvailable = FiducialsAvailable.Append(FiducialMarkers);
                                                break;
                                            default:    // No pattern: background stores all fiducial samples
                                                // Detected samples are kept as they are, without
                                                // copies, and the isocenter is appended only when
                                                // one is set.
                                                FiducialsAvailable = rds.Fiducials.Remove(bps => bps.PointType == BitmapPointSelector.PointTypes.IsoCenter || bps.PointType == BitmapPointSelector.PointTypes.FiducialOrientation);
                                                if (FiducialIsoCenter != null) FiducialsAvailable = FiducialsAvailable.Append(FiducialIsoCenter);
                                                if (!FiducialMarkers.IsNullOrEmpty()) FiducialsAvailable = FiducialsAvailable.Append(FiducialMarkers);
                                                break;
                                        }

                                        // Add available pattern etc...
                                        BitmapManaged.Fiducials = FiducialsDetected.Remove(PointTypesFiducials.ToArray().Append(BitmapPointSelector.PointTypes.IsoCenter)).Append(FiducialsAvailable);

                                        // Local mapping function
                                        PointF Temp1To2(BitmapPointSelector bps) => rals.CoordinateSystem1To2.ToOrg(bps.Point);
                                    }
                                    else    // No pattern: background stores all fiducial samples
                                    {
                                        // Same rule as in the pattern case: drop the earlier
                                        // fiducial and isocenter entries, keep the rest, and
                                        // append every detected fiducial and marker unmapped.
                                        FiducialsAvailable = FiducialsDetected.Remove(FiducialsDetected.Filter(PointTypesFiducials.ToArray().Append(BitmapPointSelector.PointTypes.IsoCenter))).Append(rds.FiducialsAndMarkers);
                                        BitmapManaged.Fiducials = FiducialsAvailable;
                                    }   // if (rt.IsoCenter != null) else


                                    // Keep final fiducial mapping
                                    BitmapManaged.RegistrationDetectionSet = rds.CloneSmart();

                                    // Fiducial detection info
                                    ProgressStatusRequest(
                                        (FiducialsAvailable.Length != 0 ? FiducialsAvailable.Length.ToLongString().CapitalizeFirst() : "No") + $" fiducial point{FiducialsAvailable.Length.IsPlural("s")} detected in " + TimeDetection.TotalSeconds.ToString("0.##") + " s" +
                                            ((rdss.Length > 1) ? $" ({rdss.Length.ToString()} cases)" : String.Empty) + $" using {rds.RotateFlipCase.DisplayName().CapitalizeFirst()}, {rds.RegionTemplateContentAlignment.DisplayName().CapitalizeFirst()}.");
                                }
                                else
                                {
                                    // Restores the non-template points captured before the clear,
                                    // so a failed detection removes only the fiducial results.
                                    BitmapManaged.Fiducials = FiducialsDetected;
                                    BitmapManaged.RegistrationDetectionSet = null;

                                    // No detection result
                                    int Length_rdss = rdss.LengthSafe();
                                    // The message gives the candidate count and the comparer type,
                                    // or "not assigned" when none is set, since that comparer
                                    // decides which set counts as best.
                                    ExceptionRequest(
                                        "BitmapManagedTool_Registration.UpdateData: Unable to find valid set in " +
                                        Length_rdss.ToString() + $" detected set{"s".If(Length_rdss != 1)}" +
                                        $", RegistrationDetectionSetComparerType {(rt.RegistrationDetectionSetComparerType != null ? "= '" + rt.RegistrationDetectionSetComparerType?.ToString() + "'" : " not assigned")}.");
                                }   // if (rds != null)
                            }   // if (BitmapManaged.IsNullOrEmpty() || rt == null || FiducialTemplates.Length == 0) else
                        }
                        catch (Exception e)
                        {
                            // Exceptions from detection are reported here; the finally block still
                            // leaves detection mode.
                            ExceptionRequest("BitmapManagedTool_Registration.UpdateData: Exception detecting fiducial data.", e);
                        }
                        finally
                        {
                            // Exit detection mode
                            switch (RegistrationMode)
                            {
                                case RegistrationModes.DetectFiducials:
                                    RegistrationMode =
                                        (RegistrationModeAfterDetect != RegistrationMode && Enum.IsDefined(typeof(RegistrationModes), RegistrationModeAfterDetect)) ? RegistrationModeAfterDetect :
                                        (RegistrationModePrev != RegistrationMode && Enum.IsDefined(typeof(RegistrationModes), RegistrationModePrev)) ? RegistrationModePrev :
                                        RegistrationModes.Idle;
                                    break;
                                // Reached when RegistrationMode changed during detection; only the
                                // previous mode or Idle is considered then.
                                default:
                                    RegistrationMode
                                        = (RegistrationModePrev != RegistrationMode && Enum.IsDefined(typeof(RegistrationModes), RegistrationModePrev)) ? RegistrationModePrev :
                                          RegistrationModes.Idle;
                                    break;
                            }
                        }   // try catch finally
                        break;
                }   // switch (RegistrationMode)

                // Runs for every mode, after FiducialsActive has been set.
                UpdateData_Fiducials();
            }
            catch (Exception e)
            {
                ExceptionRequest("BitmapManagedTool_Registration.UpdateData: Exception updating fiducial data.", e);
            }
            finally
            {
                UpdateDataActive = false;
            }
        }
        /// <summary>
        /// Adapter with the event-handler signature so this can be attached to events.
        /// </summary>
        private void UpdateData(object ss, EventArgs ee) { UpdateData(); }

        /// <summary>
        /// True when at least one of the three point categories stays visible while the tool is
        /// locked.
        /// </summary>
        private bool SomethingShownWhenLocked
        { get { return !HideFiducialsWhenLocked || !HideTemplatesWhenLocked || !HideOthersWhenLocked; } }

        /// <summary>
        /// Walks the active selectors and sets lock, visibility and pointer, region and envelope
        /// flags by mode and by point-type category. It then copies the shared appearance templates
        /// onto fiducial and template entries. It reads FiducialsActive, so UpdateData must have
        /// set that array first.
        /// </summary>
        private void UpdateData_Fiducials()
        {
            // Fiducial point filter presets
            EnumSet<BitmapPointSelector.PointTypes> PointTypesFiducials = PointTypesFiducialsFromBitmapManaged(BitmapManaged);

            // Hiding options
            bool HideTemplates = this.Hide || (HideTemplatesWhenLocked_ && this.Lock);
            bool HideFiducials = this.Hide || (HideFiducialsWhenLocked && this.Lock);
            bool HideOthers = this.Hide || (HideOthersWhenLocked_ && this.Lock);

            BitmapPointSelector[] fsa = FiducialsActive;
            switch (RegistrationMode)
            {
                // During detection, fiducials follow the shared fiducial region setting and
                // templates show as fixed regions without pointers. Any other type is hidden.
                case RegistrationModes.DetectFiducials:
                    for (int pos = 0; pos < fsa.Length; pos++)
                    {
                        fsa[pos].Lock = Lock;
                        if (PointTypesFiducials.Contains(fsa[pos].PointType))
                        {
                            fsa[pos].Hide = HideFiducials;
                            fsa[pos].RegionVisible = FiducialObjectTemplate_.RegionVisible;
                        }
                        else if (PointTypesTemplates.Contains(fsa[pos].PointType))
                        {
                            // No pointers for points
                            fsa[pos].Hide = HideTemplates;
                            fsa[pos].PointerVisible = false;
                            fsa[pos].RegionVisible = true;
                            fsa[pos].RegionEnvelopeChangeable = false;
                        }
                        else fsa[pos].Hide = true;
                    }
                    break;
                // Editing fiducials shows only fiducial-type entries; templates and every other
                // type are hidden.
                case RegistrationModes.EditFiducials:
                    for (int pos = 0; pos < fsa.Length; pos++)
                    {
                        fsa[pos].Lock = Lock;
                        if (PointTypesFiducials.Contains(fsa[pos].PointType))
                        {
                            fsa[pos].Hide = HideFiducials;
                            fsa[pos].RegionVisible = FiducialObjectTemplate_.RegionVisible;
                        }
                        else fsa[pos].Hide = true;
                    }
                    break;
                // Editing template regions shows only templates, with pointer, region and envelope
                // visible and the envelope resizable. Every other entry is hidden.
                case RegistrationModes.EditTemplateRegion:
                    for (int pos = 0; pos < fsa.Length; pos++)
                    {
                        FiducialsActive_[pos].Lock = Lock;
                        if (PointTypesTemplates.Contains(fsa[pos].PointType))
                        {
                            FiducialsActive_[pos].Hide = Hide;
                            fsa[pos].PointerVisible = true;
                            fsa[pos].RegionVisible = true;
                            fsa[pos].EnvelopeVisible = true;
                            fsa[pos].RegionEnvelopeChangeable = true;
                        }
                        else fsa[pos].Hide = true;
                    }
                    break;
                // Idle and any other mode show all three categories, each governed by its own
                // hide-when-locked flag.
                default:
                    for (int pos = 0; pos < fsa.Length; pos++)
                    {
                        fsa[pos].Lock = Lock;
                        if (PointTypesFiducials.Contains(fsa[pos].PointType))
                        {
                            fsa[pos].Hide = HideFiducials;
                            fsa[pos].RegionVisible = FiducialObjectTemplate_.RegionVisible;
                        }
                        else if (PointTypesTemplates.Contains(fsa[pos].PointType))
                        {
                            // No pointers for points
                            fsa[pos].Hide = HideTemplates;
                            fsa[pos].PointerVisible = false;
                        }
                        else
                        {
                            fsa[pos].Hide = HideOthers;
                        }
                    }
                    break;
            }   // switch (RegistrationMode)

            // Apply appearance
            for (int pos = 0; pos < fsa.Length; pos++)
            {
                BitmapPointSelector bps = fsa[pos];
                if (PointTypesFiducials.Contains(bps.PointType))
                    bps.CopyAppearance(FiducialObjectTemplate_);
                else if (PointTypesTemplates.Contains(bps.PointType))
                    bps.CopyAppearance(TemplateObjectTemplate_);
            }
        }   // private void UpdateData_Fiducials()
        private void UpdateData_Fiducials(object ss, EventArgs ee) { UpdateData_Fiducials(); }

        private void RemoveInvalidFiducials()
        {
        }   // private void RemoveInvalidFiducials()

        /// <summary>
        /// Applies one edit request to the active selector at idx. A negative index or no client
        /// control does nothing. The entry at idx is read before the switch, so idx must lie inside
        /// FiducialsActive even for MoveAll.
        /// </summary>
        private void FiducialsActive_Modify(int idx, int Dx, int Dy, PointModification mod)
        {
            // Request for modification of fiducial point at index idx
            if (idx >= 0 && ClientControl != null)
            {
                BitmapPointSelector bps = FiducialsActive[idx];
                switch (mod)
                {
                    // Resizing works only in EditTemplateRegion and only on points that have a
                    // region. The region is rescaled into a rectangle centred on the point, with
                    // its outer size inflated by Dx and Dy, or deflated for ShrinkRegion.
                    case PointModification.GrowRegion:
                        if (RegistrationMode == RegistrationModes.EditTemplateRegion && bps.Region != null) bps.Region =
                             bps.Region.ScaleTo(
                                bps.Point.ToRectangle(bps.Region.ToOuterRectangleF().Size.Inflate(Dx, Dy), ContentAlignment.MiddleCenter));
                        break;
                    case PointModification.ShrinkRegion:
                        if (RegistrationMode == RegistrationModes.EditTemplateRegion && bps.Region != null) bps.Region =
                             bps.Region.ScaleTo(
                                bps.Point.ToRectangle(bps.Region.ToOuterRectangleF().Size.Inflate(-Dx, -Dy), ContentAlignment.MiddleCenter));
                        break;
                    // Shifts every template (template editing) or every bitmap fiducial (fiducial
                    // editing) by the same offset. In any other mode bpss stays null and the
                    // method returns without change.
                    case PointModification.MoveAll:
                        BitmapPointSelector[] bpss = null;
                        switch (RegistrationMode)
                        {
                            case RegistrationModes.EditTemplateRegion: bpss = (RegistrationTemplate != null) ? ~RegistrationTemplate.Templates : null; break;
                            case RegistrationModes.EditFiducials: bpss = (BitmapManaged != null) ? ~BitmapManaged.Fiducials : null; break;
                        }
                        if (bpss.IsNullOrEmpty()) return;
                        for (int pos = 0; pos < bpss.Length; pos++) bpss[pos].Point = bpss[pos].Point.Add(Dx, Dy);
                        break;
                    // Any other request moves just the one point, e.g. (10, 20) with Dx = 3 and Dy
                    // = −1 becomes (13, 19).
                    default:
                        bps.Point = bps.Point.Add(Dx, Dy);
                        break;
                }   // switch (mod)
            }   // if (idx >= 0 && ClientControl != null)
        }   // private void FiducialsActive_Modify(int idx, int Dx, int Dy, PointModification mod)
        
        #endregion

        #region Display Interactions

        /// <summary>
        /// Inserts one Options submenu at pos and returns the number of items added: 1 on success,
        /// or 0 when an exception occurs before the insert.
        /// </summary>
        public int AddMenuItem_Options(ToolStripItemCollection tsic, int pos)
        {
            int pos1 = tsic.Count;
            // Clamps pos into [0, Count]. For example, with 5 items, pos 9 becomes 5 and pos −2
            // becomes 0.
            pos = Math.Max(0, Math.Min(pos1, pos));
            try
            {
                // Filters
                EnumSet<BitmapPointSelector.PointTypes> PointTypesFiducials = PointTypesFiducialsFromBitmapManaged(BitmapManaged);

                // Fiducial selectors: Fiducials, isocenter,...
                BitmapPointSelector[] FiducialsActive = this.FiducialsActive;

                // ToolStrip menu to set options
                ToolStripMenuItem tsmiMain = BaseControl.ToolStripMenuItemNew(
                    Resources.Icons.PreDef.Settings1.ToBitmap(ToolStripMenuItemIconSize), BaseControl.ToolStripMenuItemText_Options);

                // Hide option - Template regions
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DeleteGrey.ToBitmap(ToolStripMenuItemIconSize), $"Hide all fiducials and templates when tool not selected", (ss, ee) =>
                        {
                            // Sets all three flags at once; the item shows as checked only when
                            // all three were already set when the menu was built.
                            HideTemplatesWhenLocked = true;
                            HideFiducialsWhenLocked = true;
                            HideOthersWhenLocked = true;
                            ProgressStatusRequest($"All fiducials and templates will be hidden when tool is not selected.");
                        }, (HideTemplatesWhenLocked && HideFiducialsWhenLocked && HideOthersWhenLocked), true,
                            $"All fiducials and templates will be hidden when tool is not selected."));
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(ToolStripMenuItemIconSize).TransformHue(Color.Green, TemplateObjectTemplateDefault().RegionColor),
                        $"Always show template regions", (ss, ee) =>
                        {
                            // Each "Always show" item toggles one flag; its checked state is the
                            // inverse of that flag when the menu was built.
                            HideTemplatesWhenLocked = !HideTemplatesWhenLocked;
                            ProgressStatusRequest(HideTemplatesWhenLocked ? "Template regions only shown when tool selected." : "Template regions always shown.");
                        }, !HideTemplatesWhenLocked, true,
                            "Flag indicating whether template regions are always shown, i.e. also when fiducial tool is not slected.\nTemplate regions indicate image regions where fiducials are detected."));
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.PointerStyleMarkerCross.ToBitmap(ToolStripMenuItemIconSize), $"Always show fiducials", (ss, ee) =>
                        {
                            HideFiducialsWhenLocked = !HideFiducialsWhenLocked;
                            ProgressStatusRequest(HideFiducialsWhenLocked ? "Fiducials only shown when tool selected." : "Fiducials always shown.");
                        }, !HideFiducialsWhenLocked, true,
                            "Flag indicating whether fiducials are always shown, i.e. also when fiducial tool is not slected."));
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.Fiducials.ToBitmap(ToolStripMenuItemIconSize), $"Always show other point selectors", (ss, ee) =>
                        {
                            HideOthersWhenLocked = !HideOthersWhenLocked;
                            ProgressStatusRequest(HideOthersWhenLocked ? "Other point selectors only shown when tool selected." : "Other point selectors always shown.");
                        }, !HideOthersWhenLocked, true,
                            "Flag indicating whether other point selectors - e.g. isocenter - are always shown, \ni.e. also when fiducial tool is not slected."));
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.OverlayAll.ToBitmap(ToolStripMenuItemIconSize), $"Always show all", (ss, ee) =>
                        {
                            HideTemplatesWhenLocked = false;
                            HideFiducialsWhenLocked = false;
                            HideOthersWhenLocked = false;
                            ProgressStatusRequest($"All fiducials and templates are always shown.");
                        }, !HideTemplatesWhenLocked && !HideFiducialsWhenLocked && !HideOthersWhenLocked, true,
                            $"All image fiducial and template regions are always shown."));

                // Environment
                tsmiMain.DropDownItems.SeparatorAdd();

                // Show region of fiducial point
                tsmiMain.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.BitmapPointerRegion.ToBitmap(ToolStripMenuItemIconSize), $"Show fiducial regions", (ss, ee) =>
                        {
                            // Toggles the shared fiducial region setting and applies it to the
                            // active array and type filter captured when the menu was built, not
                            // to a list rebuilt later.
                            bool RegionVisible = !FiducialObjectTemplate_.RegionVisible;
                            FiducialObjectTemplate_.RegionVisible = RegionVisible;
                            FiducialsActive.Iterate(bpsx =>
                            {
                                if (PointTypesFiducials.Contains(bpsx.PointType)) bpsx.RegionVisible = RegionVisible;
                            });
                            ProgressStatusRequest("Fiducial region visibility changed to " + RegionVisible.ToString() + ".");
                        }, FiducialObjectTemplate_.RegionVisible, true,
                            "Flag indicating whether region of fiducial points are shown.\nFiducial region is the image area detected as coherent pixel blob belonging to the fiducial"));

                // Add new overall menu strip
                tsic.Insert(pos++, tsmiMain);   // ToolStripItemCollection
            }
            catch (Exception e) { ExceptionRequest("BitmapManagedTool_Registration.AddMenuItem_Options: Exception generating ToolStrip menu items.", e); }
            // Counted against the item count taken before insertion, so a failed build returns 0.
            int ChangedCount = (tsic.Count - pos1);
            return ChangedCount;
        }   // public int AddMenuItem_Options(ToolStripItemCollection tsic, int pos)

        #endregion

    }   // class BitmapManagedTool_Registration
}   // namespace BasicsWinCtrl
