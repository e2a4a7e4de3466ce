/*
 * Runs one automatic search for the position of an unregistered client image over a reference
 * image, as a background worker of the auto-search control. It first compares a set of candidate
 * start positions and keeps the one with the lowest objective value. It then hands an objective
 * function to an external vector optimizer, whose parameters are shifts and/or a rotation angle
 * applied on top of that start position. Each evaluation registers the client, compares it with
 * the reference and appends a SearchData record for plotting. Progress is pushed back to the
 * registration control at a throttled rate, and the optimizer wiring and busy flags are undone in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Basics;
using Numerics;
using static Basics.ClassExtensions;
using static BasicsWinCtrl.DrawingFormsExtensions;
using static BasicsWinCtrl.DrawingFormsExtensions;

namespace BasicsWinCtrl
{
    public partial class BitmapManagedComparerAutoSearchWinCtrl : BitmapManagedComparerBaseWinCtrl
    {

        private void UpdateAutoSearch_Worker(object ss, EventArgs ee)
        {
            // Guards against re-entry: a second start while a run is active is reported and
            // dropped instead of running two searches over the same shared state.
            if (UpdateAutoSearch_Worker_Active) { ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Worker thread still busy, access declined."); return; }
            UpdateAutoSearch_Worker_Active = true;
            IOptimizerVector Optimizer = null;
            // Remembers the rotation-pole visibility so the outer finally can restore it after the
            // pole is forced visible during optimization.
            var ImageAreaWithAxisWinCtrl_CoordinateSystemRotationPoleVisible_Saved = false;
            try
            {
              // The worker reads every input into locals once, using CloneSmart results for
              // bitmaps, frames and coordinate systems, so that the evaluations below work from
              // the state captured at start.
              var AutoSearchParameter = this.AutoSearchParameter;
              var BitmapManagedRegistrationWinCtrl = this.BitmapManagedRegistrationWinCtrl;
              if (BitmapManagedRegistrationWinCtrl == null) { ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Unable to access BitmapManagedRegistrationWinCtrl host control."); return; }
              var ImageAreaWithAxisWinCtrl = BitmapManagedRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant;
              ImageAreaWithAxisWinCtrl_CoordinateSystemRotationPoleVisible_Saved = BitmapManagedRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleVisible;
              ColorChannel[] ColorChannels = ColorChannelSelectorWinCtrl.ColorChannels.ToArray();
              IBitmapF Reference_BitmapF = this.Reference_BitmapF.CloneSmart();
              ImageInfo Reference_ImageInfo = Reference.IsNotNullOrEmpty() ? Reference.ImageContext.ImageInfo : null;
              // Uses the first unit id of the reference image info, or ColorChannel when there is
              // no reference image info.
              IUnitId Reference_ImageInfo_UnitId = Reference_ImageInfo != null ? Reference_ImageInfo.UnitId.ToObjectArray()[0] : UnitId.ColorChannel;
              IBitmapF ClientRegistered_BitmapF = this.ClientRegistered_BitmapF.CloneSmart();
              IBitmapF ClientUnregistered_BitmapF = this.ClientUnregistered_BitmapF.CloneSmart();
              BitmapRegionSelector Reference_Frame = this.Reference_Frame.CloneSmart();
              // Without a reference selection frame, the whole reference bitmap rectangle is the
              // comparison frame.
              RectangleF Reference_Frame_Frame = (Reference_Frame != null ? Reference_Frame.Frame : Reference_BitmapF.Size.ToRectangle().ToRectangleF());
              // Missing or invalid image info yields an empty range array instead of null, so the
              // mapping calls always get a range argument.
              var Reference_Range = (Reference.IsNotNullOrEmpty() && Reference.ImageContext.ImageInfo.IsNotNullAndValid()) ? Reference.ImageContext.ImageInfo.Range : new ArrayOfAnyType<ColorChannel, IRangeScalar>();
              var ClientRegistered_Range = (ClientRegistered.IsNotNullOrEmpty() && ClientRegistered.ImageContext.ImageInfo.IsNotNullAndValid()) ? ClientRegistered.ImageContext.ImageInfo.Range : new ArrayOfAnyType<ColorChannel, IRangeScalar>();
              var ClientUnregistered_Range = (ClientUnregistered.IsNotNullOrEmpty() && ClientUnregistered.ImageContext.ImageInfo.IsNotNullAndValid()) ? ClientUnregistered.ImageContext.ImageInfo.Range : new ArrayOfAnyType<ColorChannel, IRangeScalar>();
              ImageAreaWithAxisWinCtrl.CoordinateSystemRotationPoleOverlay = CoordinateSystemRotationPoleOverlayFromAutoSearchRotationPoleMode(AutoSearchRotationPoleMode, AutoSearchTargetMode, ColorChannels);
              // The pole is read once here; in CurrentPole mode the objective function re-reads it
              // before every evaluation, and CoordinateSystemFromParameters sees the update
              // because it captures this same local.
              var CoordinateSystemRotationPoleImagePixel = ImageAreaWithAxisWinCtrl.CoordinateSystemRotationPoleImagePixel;
              // This system is composed in front of every registration system below, so each
              // comparison uses the registrant-vs-reference stretch factor as well as the
              // registration itself.
              var cs_StretchFactorResolution = new CoordinateSystemF(BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.StretchFactorResolutionRegistrantVsReference, 0);
              var ImageRegistrationWinCtrl_CoordinateSystemRegistration = BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration.CloneSmart();
              var BitmapManagedComparer = new BitmapManagedRegistrationComparer(Reference.CloneSmart(), ClientUnregistered.CloneSmart());
                BitmapManagedComparer.BitmapComparerMapping = BitmapComparerMapping;
                BitmapManagedComparer.BitmapInterpolationMode = BitmapManagedRegistrationWinCtrl.BitmapInterpolationMode;
                BitmapManagedComparer.CoordinateSystemRegistration = cs_StretchFactorResolution.Composite(ImageRegistrationWinCtrl_CoordinateSystemRegistration);
                BitmapManagedComparer.BitmapManagedReference_Frame = BitmapManagedRegistrationWinCtrl.BitmapManagedReferenceSelectionFrame.CloneSmart();
                var AutoSearchInitialPositionSet_Worker = AutoSearchInitialPositionSet;
                // Start-position screening runs only when not suppressed and at least one
                // candidate kind is selected; the suppression flag is cleared afterwards, so it
                // applies to one run only.
                if (!AutoSearchInitialPositionSetIgnore && AutoSearchInitialPositionSet_Worker.Count > 0)
                {
                  CoordinateSystemF cf_Best = null;
                  var ObjectiveFct_ValueBest = Double.MaxValue;
                  // The cast of -1 marks that no candidate has been chosen yet.
                  var asip_Best = (AutoSearchInitialPositions)(-1);
                  // Scores one candidate: registers the client with it, maps the comparison
                  // (falling back to MapFull when Map returns null) and keeps it if its objective
                  // value is strictly lower than the best so far.
                  Action<CoordinateSystemF, AutoSearchInitialPositions> AutoSearchInitialPosition_TestPosition = (cfx, asipx) =>
                  {
                    BitmapManagedComparer.CoordinateSystemRegistration = cs_StretchFactorResolution.Composite(cfx);
                    var bf = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, BitmapManagedComparer.CoordinateSystemRegistration, BitmapManagedComparer.BitmapInterpolationMode);
                    var bc = BitmapManagedComparer.BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, bf, ClientRegistered_Range, Reference_Frame, null);
                    if (bc == null) bc = BitmapManagedComparer.BitmapComparerMapping.MapFull(Reference_BitmapF, Reference_Range, ClientUnregistered_BitmapF, ClientUnregistered_Range, Reference_Frame, BitmapManagedComparer.CoordinateSystemRegistration, null);
                    var osx = ObjectiveFct(bc, AutoSearchTargetValue, AutoSearchTargetMode, ColorChannels);
                    // Strict comparison keeps the earlier candidate on ties, so the order of the
                    // tests below decides ties; the current position is tried first.
                    if (osx < ObjectiveFct_ValueBest)
                    {
                      ObjectiveFct_ValueBest = osx;
                      cf_Best = cfx;
                      asip_Best = asipx;
                    }
                  };
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.CurrentPosition))
                  {
                    AutoSearchInitialPosition_TestPosition(ImageRegistrationWinCtrl_CoordinateSystemRegistration.CloneSmart(), AutoSearchInitialPositions.CurrentPosition);
                  }
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.CenterImages))
                  {
                    // Candidate that places the middle of the client rectangle onto the middle of
                    // the reference rectangle.
                    AutoSearchInitialPosition_TestPosition(CoordinateSystemRegistrationToMatchPoints(Reference.RectangleF.MiddleCenter(), ClientUnregistered.RectangleF.MiddleCenter()), AutoSearchInitialPositions.CenterImages);
                  }
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.MatchImageValueCenter))
                  {
                    // Candidate that matches the value centers of both bitmaps, averaged over the
                    // selected color channels.
                    AutoSearchInitialPosition_TestPosition(CoordinateSystemRegistrationToMatchPoints(PointsAverage(Reference_BitmapF.ValueCenter(), ColorChannels), PointsAverage(ClientUnregistered_BitmapF.ValueCenter(), ColorChannels)), AutoSearchInitialPositions.MatchImageValueCenter);
                  }
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.MatchIsocenters))
                  {
                    // Yields null when no fiducial is an isocenter, so the null test below skips
                    // this candidate.
                    var IsoCenterClient = ClientUnregistered.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
                    if (IsoCenterClient != null)
                    {
                      AutoSearchInitialPosition_TestPosition(CoordinateSystemRegistrationToMatchPoints(BitmapManagedRegistrationWinCtrl.IsoCenterReference, IsoCenterClient.Point), AutoSearchInitialPositions.MatchIsocenters);
                    }
                  }
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.MatchFrameValueCenter))
                  {
                    // Candidate that matches value centers inside the registration frame, or
                    // inside the whole reference rectangle when no frame is set.
                    var bpw = BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl;
                    // The client-side frame uses this control's CoordinateSystemRegistration, not
                    // the copy taken from the registration control above.
                    var cf_Projection = CoordinateSystemRegistration.CloneSmart();
                    var Frame_Frame = (bpw.Frame != null ? bpw.Frame.Frame : Reference.RectangleF);
                    var Frame_Shape_IsRectangle = (bpw.Frame != null ? bpw.Frame.Shape.IsRectangular() : true);
                    var Frame_Frame_Selector = (bpw.Frame != null ? (Func<float, float, RectangleF, bool>)bpw.Frame.InSelector : (fx, fy, recx) => recx.Contains(fx, fy));
                    // A rectangular frame uses the plain rectangle overload; any other shape tests
                    // each pixel against the frame's own selector.
                    var ValueCenter_Reference = (Frame_Shape_IsRectangle ? Reference_BitmapF.ValueCenter(Frame_Frame.ToRectangle()) : Reference_BitmapF.ValueCenter(ColorRange.FullRange, Frame_Frame.ToRectangle(), (ix, iy) => Frame_Frame_Selector(ix, iy, Frame_Frame)));
                    // Projects the frame corners into client pixel space to get the frame as a
                    // polygon over the client image.
                    var Frame_Frame_Registrant = cf_Projection.FromOrg(Frame_Frame.Points()).ToPolygon();
                    // For a rectangular frame a client pixel counts when it lies in the projected
                    // polygon; otherwise it is mapped back to reference space with ToOrg and
                    // tested with the frame selector.
                    var LnQ_PointIsWithinFrame = (Frame_Shape_IsRectangle ? new Func<int, int, bool>((ix, iy) => Frame_Frame_Registrant.Contains(new PointF(ix, iy))) : new Func<int, int, bool>((ix, iy) =>
                      {
                        var px = cf_Projection.ToOrg(new PointF(ix, iy));
                        return Frame_Frame_Selector(px.X, px.Y, Frame_Frame);
                      }));
                    // Only the outer bounding rectangle of the projected polygon is scanned, and
                    // the predicate narrows it to the frame.
                    var ValueCenter_ClientRegistered = ClientUnregistered_BitmapF.ValueCenter(ColorRange.FullRange, Frame_Frame_Registrant.ToOuterRectangleF().ToRectangle(), LnQ_PointIsWithinFrame);
                    AutoSearchInitialPosition_TestPosition(CoordinateSystemRegistrationToMatchPoints(PointsAverage(ValueCenter_Reference, ColorChannels), PointsAverage(ValueCenter_ClientRegistered, ColorChannels)), AutoSearchInitialPositions.MatchFrameValueCenter);
                  }
                  if (AutoSearchInitialPositionSet_Worker.Contains(AutoSearchInitialPositions.FitFiducials))
                  {
                    // Candidate from the fiducial fit; it is used only when the fitted system is
                    // regular, after inverting it and moving its origin to the registrant
                    // iso-center.
                    var CsFiducialFit = BitmapManagedRegistrationWinCtrl.CoordinateSystemRegistrationFromMode(BitmapManagedRegistrationWinCtrl.FiducialFitMode);
                    if (CsFiducialFit.IsNotNullAndRegular())
                    {
                      var cs = CsFiducialFit.Inverse;
                      cs.ShiftOrg(BitmapManagedRegistrationWinCtrl.IsoCenterRegistrant);
                      AutoSearchInitialPosition_TestPosition(cs, AutoSearchInitialPositions.FitFiducials);
                    }
                  }
                  // When a candidate won, it is written to the registration control and becomes
                  // the base that all optimizer parameters are offsets from.
                  if (cf_Best.IsNotNullAndRegular())
                  {
                    BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration = cf_Best.CloneSmart();
                    // The candidate whose enum value is 0 is reported as kept, any other as
                    // assigned.
                    ProgressStatusRequest("Optimization: Best initial position '" + asip_Best.DisplayName() + "' " + ((int)asip_Best == 0 ? "kept" : "assigned") + ".");
                    ImageRegistrationWinCtrl_CoordinateSystemRegistration = cf_Best;
                  }
                  else ProgressStatusRequest("Optimization: Initial position verification not successful, option ignored.");
                }
                AutoSearchInitialPositionSetIgnore = false;
                var CoordinateSystem_Optimism = cs_StretchFactorResolution.Composite(ImageRegistrationWinCtrl_CoordinateSystemRegistration);
                var SearchData = new List<SearchData>();
                SearchData SearchData0 = null;
                int NumberOfSucceededIterations = 0;
                // Turns an optimizer parameter vector into a registration system: the base system
                // is cloned for every call and then shifted by (p0, p1), rotated by p0 degrees
                // about the pole, or for ShiftAndRotate rotated by p2 about the pole first and
                // then shifted by (p0, p1).
                var CoordinateSystemFromParameters = new Func<double[], CoordinateSystemF>((Paramx) =>
                {
                  var cs = ImageRegistrationWinCtrl_CoordinateSystemRegistration.CloneSmart();
                  switch (AutoSearchParameter)
                  {
                    case AutoSearchParameters.ShiftOnly:
                      cs.ShiftSystem(new PointF(Paramx[0].ToFloat(), Paramx[1].ToFloat()));
                      break;
                    case AutoSearchParameters.RotateOnly:
                      cs.RotateAt(Paramx[0].ToFloat(), CoordinateSystemRotationPoleImagePixel);
                      break;
                    case AutoSearchParameters.ShiftAndRotate:
                      cs.RotateAt(Paramx[2].ToFloat(), CoordinateSystemRotationPoleImagePixel);
                      cs.ShiftSystem(new PointF(Paramx[0].ToFloat(), Paramx[1].ToFloat()));
                      break;
                    default:
                      Optimizer.cancel();
                      ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker.ObjectiveFct: Unmanged search parameter " + AutoSearchParameter.DisplayName() + ".");
                      return null;
                  }
                  return cs;
                });
                // Angle part of a parameter vector; 0 when the mode has no angle.
                var ParametersToAngleDeg = new Func<double[], float>((Paramx) =>
                {
                  switch (AutoSearchParameter)
                  {
                    case AutoSearchParameters.RotateOnly:
                      return Paramx[0].ToFloat();
                    case AutoSearchParameters.ShiftAndRotate:
                      return Paramx[2].ToFloat();
                  }
                  return 0;
                });
                // Shift part of a parameter vector; PointF.Empty when the mode has no shift.
                var ParametersToShiftPix = new Func<double[], PointF>((Paramx) =>
                {
                  switch (AutoSearchParameter)
                  {
                    case AutoSearchParameters.ShiftOnly:
                    case AutoSearchParameters.ShiftAndRotate:
                      return new PointF(Paramx[0].ToFloat(), Paramx[1].ToFloat());
                  }
                  return PointF.Empty;
                });
                // Evaluates one parameter vector: builds the full registration system, registers
                // the client and maps the comparison (MapFull when Map returns null), then wraps
                // the result in a SearchData record.
                var SearchDataGet = new Func<double[], SearchData>((Paramx) =>
                {
                  CoordinateSystem_Optimism = CoordinateSystemFromParameters(Paramx);

                  var CoordinateSystem = cs_StretchFactorResolution.Composite(CoordinateSystem_Optimism);
                  BitmapManagedComparer.CoordinateSystemRegistration = CoordinateSystem;
                  var bpr = BitmapComparerMappingBase.ClientRegistered(Reference_BitmapF, ClientUnregistered_BitmapF, BitmapManagedComparer.CoordinateSystemRegistration, BitmapManagedComparer.BitmapInterpolationMode);
                  var osr = BitmapManagedComparer.BitmapComparerMapping.Map(Reference_BitmapF, Reference_Range, bpr, ClientRegistered_Range, Reference_Frame, null);
                  if (osr == null) osr = BitmapManagedComparer.BitmapComparerMapping.MapFull(Reference_BitmapF, Reference_Range, ClientUnregistered_BitmapF, ClientUnregistered_Range, Reference_Frame, BitmapManagedComparer.CoordinateSystemRegistration, null);
                  // The comparison data is kept for plotting, so its bitmap and convolution are
                  // dropped and only sizes and resolutions are stored with it.
                  if (osr != null)
                  {
                    osr.DataChanged = true;
                    osr.BitmapF = null;
                    osr.ComparisonNoiseRelativeAdded = 0;
                    osr.BitmapConvolution = null;
                    osr.BitmapConvolutionWeight = 0;
                    osr.BitmapF_Resolution = Reference_BitmapF.Resolution;
                    osr.BitmapF_Size = Reference_BitmapF.Size;
                    osr.Client_Resolution = ClientUnregistered_BitmapF.Resolution;
                    osr.Client_Size = ClientUnregistered_BitmapF.Size;
                  }
                  // Iteration and CounterIndex start at 0 here and are set by the caller; Error is
                  // NaN until an optimizer has been assigned.
                  return new SearchData()
                  {
                    AngleDeg = ParametersToAngleDeg(Paramx),
                    ShiftPix = ParametersToShiftPix(Paramx),
                    CoordinateSystem = CoordinateSystem.CloneSmart(),
                    BitmapComparerData = osr,
                    Iteration = 0,
                    CounterIndex = 0,
                    Error = (Optimizer != null) ? Optimizer.Error : Double.NaN
                  };
                });
                // Snapshot of the search history for the plot; SearchData is converted to an
                // array, so later additions do not change an already taken block.
                var SearchDataBlockGet = new Func<SearchDataBlock>(() => new SearchDataBlock
                {
                  AutoSearchParameter = AutoSearchParameter,
                  AutoSearchTargetValue = AutoSearchTargetValue,
                  AutoSearchTargetMode = AutoSearchTargetMode,
                  SearchData = SearchData.ToArray(),
                  SearchData0 = SearchData0,
                  Colors = ColorChannels.ToColorsRGB(),
                  NumberOfSucceededIterations = NumberOfSucceededIterations
                });
                {//Assign parameters and range
                  double[] Param0 = null;
                  IRangeScalar[] ParamRange = null;

                  var CoordinateSystem_ImageArea_AngleDeg = ImageAreaWithAxisWinCtrl.CoordinateSystem_GetAngleDeg();
                  var CoordinateSystem_ImageArea_ShiftPix = ImageAreaWithAxisWinCtrl.CoordinateSystem_GetOffsetPix();

                  double[] ParamShiftMax = null;
                  // Each mode gets its search half-widths in parameter order: angle only, x and y
                  // shift, or x and y shift followed by angle.
                  switch (AutoSearchParameter)
                  {
                    case AutoSearchParameters.RotateOnly:
                      ParamShiftMax = new double[] {
                        AutoSearchAngleMax
                      };
                      break;
                    case AutoSearchParameters.ShiftOnly:
                      ParamShiftMax = new double[] {
                        AutoSearchShiftMax.X,
                        AutoSearchShiftMax.Y
                      };
                      break;
                    case AutoSearchParameters.ShiftAndRotate:
                      ParamShiftMax = new double[] {
                        AutoSearchShiftMax.X,
                        AutoSearchShiftMax.Y,
                        AutoSearchAngleMax
                      };
                      break;
                    default:
                      Optimizer.cancel();
                      ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Unmanged search parameter " + AutoSearchParameter.DisplayName() + ".");
                      return;
                  }
                  // The half-width array must have exactly as many entries as the mode has
                  // parameters and must not be empty, or the run ends here.
                  if (AutoSearchParameter.NumberOfParameters() != ParamShiftMax.LengthSafe() || ParamShiftMax.LengthSafe() == 0)
                  {
                    Optimizer.cancel();
                    ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Parameter array size mismatch at " + AutoSearchParameter.DisplayName() + " mode (ParamShiftMax.Length=" + ParamShiftMax.LengthSafe() + ").");
                    return;
                  }
                  // Parameters start at zero because they are offsets from the base system; each
                  // range is therefore symmetric, e.g. half-widths {5, 5, 2} give [-5, 5], [-5, 5]
                  // and [-2, 2].
                  Param0 = new double[ParamShiftMax.Length].AssignConst(0.0);
                  ParamRange = new IRangeScalar[Param0.Length];
                  for (int i = 0; i < ParamRange.Length; i++) ParamRange[i] = new RangeScalar(Param0[i] - ParamShiftMax[i], Param0[i] + ParamShiftMax[i]);

                  // Both timers start at DateTime(0), so the first plot and the first
                  // coordinate-system push pass the 2000 ms test at once.
                  var dt_LastPlot = new DateTime(0); var UpdatePlot_ms = 2000.0;
                  var dt_LastCoordinateSystem = new DateTime(0); var UpdateCoordinateSystem_ms = 2000.0;
                  var ObjectiveFctValueBest = Double.MaxValue;
                  var Count_FailedIteration = 0;
                  // Both counters start at 1: the first improving evaluation gets Iteration 1 and
                  // the first evaluation gets CounterIndex 1.
                  var SearchData_CountValuesReduced = 1;
                  var SearchData_CountValues = 1;
                  // Holds an improved system whose push to the registration control was held back
                  // by the throttle.
                  CoordinateSystemF CoordinateSystemProjection_ObjectiveFctValueReduced = null;

                  // Objective function called by the optimizer once per parameter vector; it
                  // returns the comparison objective plus a penalty for leaving the search range.
                  var Optimizer_F = new Numerics.NumericFunction.Vector2Scalar(dx =>
                  {
                    // Clearing AutoSearch from outside stops the run: the optimizer is cancelled
                    // and a default value is returned instead of evaluating.
                    if (!AutoSearch) { Optimizer.cancel(); return ObjectiveFctValueUsedDefault; }
                    // A call arriving while an evaluation is still running cancels the whole
                    // optimization rather than evaluating twice at once.
                    if (UpdateAutoSearch_Worker_ObjectiveFct_Active)
                    {
                      Optimizer.cancel();
                      ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker.ObjectiveFct: Function overrun, optimization cancelled.");
                      return ObjectiveFctValueUsedDefault;
                    }
                    try
                    {
                      UpdateAutoSearch_Worker_ObjectiveFct_Active = true;
                      if (AutoSearchRotationPoleMode == AutoSearchRotationPoleModes.CurrentPole) CoordinateSystemRotationPoleImagePixel = ImageAreaWithAxisWinCtrl.CoordinateSystemRotationPoleImagePixel;

                      var Paramx = new double[Param0.Length];
                      double Offpenalty = 0;
                      for (int i = 0; i < dx.Length; i++)
                      {
                        // Each component is moved onto its range with Nearest and the distance is
                        // penalized: with dx = (12, 4) and Nearest giving (10, 4), the penalty is
                        // sqrt(2² + 0²) = 2 times ObjectiveFct_PenaltyWeight.
                        Paramx[i] = ParamRange[i].Nearest(dx[i]);
                        double diff = Math.Abs(Paramx[i] - dx[i]);
                        Offpenalty += diff * diff;
                      }
                      Offpenalty = Math.Sqrt(Offpenalty) * ObjectiveFct_PenaltyWeight;

                      CoordinateSystem_Optimism = CoordinateSystemFromParameters(Paramx);
                      BitmapManagedComparer.CoordinateSystemRegistration = cs_StretchFactorResolution.Composite(CoordinateSystem_Optimism);
                      var osr = SearchDataGet(Paramx);
                      // AngleDeg and ShiftPix set by SearchDataGet are replaced with the
                      // AutoSearchParameter extension conversions.
                      osr.AngleDeg = AutoSearchParameter.ToAngleDeg(Paramx);
                      osr.ShiftPix = AutoSearchParameter.ToShiftPix(Paramx);
                      osr.ObjectiveFctValueUsed = ObjectiveFct(osr.BitmapComparerData, AutoSearchTargetValue, AutoSearchTargetMode, ColorChannels) + Offpenalty;
                      // A record is improving only when strictly below the best so far; Iteration
                      // numbers the improvements, so after best 5, a 4 gets Iteration 1 and a
                      // following 6 gets Iteration 2, while CounterIndex counts every evaluation.
                      osr.ObjectiveFctValueReduced = osr.ObjectiveFctValueUsed < ObjectiveFctValueBest;
                      osr.Iteration = osr.ObjectiveFctValueReduced ? SearchData_CountValuesReduced++ : SearchData_CountValuesReduced;
                      osr.CounterIndex = SearchData_CountValues++;
                      if (osr.ObjectiveFctValueReduced) NumberOfSucceededIterations++;
                      ObjectiveFctValueBest = Math.Min(ObjectiveFctValueBest, osr.ObjectiveFctValueUsed);
                      SearchData.Add(osr);
                      // The history is capped at three times the chart maximum: with a maximum of
                      // 100, the 301st record removes the first non-improving record; only when
                      // too few of those exist are the oldest records removed.
                      if (SearchData.Count > ChartMaxNumberOfShownValues * 3)
                      {
                        var TrimCount = SearchData.Count - ChartMaxNumberOfShownValues * 3;
                        for (int i = 0; i < SearchData.Count; i++)
                        {
                          if (!SearchData[i].ObjectiveFctValueReduced) { SearchData.RemoveAt(i); TrimCount--; i--; if (TrimCount <= 0) break; }
                        }
                        if (TrimCount > 0) SearchData.RemoveRange(0, TrimCount);
                      }
                      // The shared block is refreshed on every evaluation, but a redraw is
                      // requested on the UI thread at most every 2000 ms and not while one is
                      // still running.
                      SearchDataBlock_ = SearchDataBlockGet();
                      if (!UpdateAutoSearch_Plot_Active && (DateTime.Now.Subtract(dt_LastPlot).TotalMilliseconds > UpdatePlot_ms))
                      {
                        dt_LastPlot = DateTime.Now;
                        InvokeSmart(UpdateAutoSearch_Plot);
                      }
                      // Counts consecutive non-improving evaluations and cancels once that count
                      // exceeds StopOptimizerFailedIterationMax; one improvement resets it to 0.
                      Count_FailedIteration = (osr.ObjectiveFctValueReduced) ? 0 : (Count_FailedIteration + 1);
                      if (Count_FailedIteration > StopOptimizerFailedIterationMax && !Optimizer.Cancelled)
                      {
                        Optimizer.cancel(); ProgressStatusRequest("Optimization: Maximum number of " + StopOptimizerFailedIterationMax + " failed iterations reached - optimization canceled.");
                      }
                      // An improvement is shown in the registration control at once when 2000 ms
                      // have passed since the last push; otherwise it is parked and pushed by a
                      // later evaluation once the interval has elapsed.
                      if (osr.ObjectiveFctValueReduced)
                      {
                        if (DateTime.Now.Subtract(dt_LastCoordinateSystem).TotalMilliseconds > UpdateCoordinateSystem_ms)
                        {
                          dt_LastCoordinateSystem = DateTime.Now;
                          BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration = CoordinateSystem_Optimism;
                          CoordinateSystemProjection_ObjectiveFctValueReduced = null;
                        }
                        else
                        {
                          CoordinateSystemProjection_ObjectiveFctValueReduced = CoordinateSystem_Optimism;
                        }
                      }
                      else if (CoordinateSystemProjection_ObjectiveFctValueReduced != null && DateTime.Now.Subtract(dt_LastCoordinateSystem).TotalMilliseconds > UpdateCoordinateSystem_ms)
                      {
                        dt_LastCoordinateSystem = DateTime.Now;
                        BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration = CoordinateSystemProjection_ObjectiveFctValueReduced;
                        CoordinateSystemProjection_ObjectiveFctValueReduced = null;
                      }
                      return osr.ObjectiveFctValueUsed;
                    }
                    catch (Exception ex)
                    {
                      // Any exception inside an evaluation is reported, cancels the optimizer and
                      // gives the optimizer the default value.
                      ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker_ObjectiveFct: Exception invoking ObjectiveFct.", ex);
                      Optimizer.cancel();
                      return ObjectiveFctValueUsedDefault;
                    }
                    finally
                    {
                      // The overrun flag is cleared on every exit path so the next evaluation is
                      // accepted.
                      UpdateAutoSearch_Worker_ObjectiveFct_Active = false;
                    }
                  });
                  // Lets the optimizer stop between iterations when AutoSearch has been switched
                  // off.
                  var Optimizer_solveIterated = new CancelEventHandler((sender, e) => { if (!AutoSearch) e.Cancel = true; });
                  // Takes the optimizer from the control, attaches the objective function, the
                  // iteration handler and the exception relay, and mutes progress messages of the
                  // projected registrant while optimizing.
                  Action EvoStart = new Action(() =>
                  {
                    Optimizer = this.Optimizer;
                    if (Optimizer == null) { ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Optimizer not assigned."); AutoSearch = false; return; }
                    Optimizer.F = Optimizer_F;
                    Optimizer.solveIterated += Optimizer_solveIterated;
                    ExceptionInvoker_Add(Optimizer as IExceptionRequester);
                    BitmapManagedRegistrationWinCtrl.BitmapManagedRegistrantProjected_ProgressStatusRequest = false;
                  });
                  // Undoes each step of EvoStart in reverse and re-enables those progress
                  // messages; it runs in a finally after solve.
                  Action EvoTerminate = new Action(() =>
                  {
                    if (Optimizer == null) return;
                    Optimizer.F = null;
                    Optimizer.solveIterated -= Optimizer_solveIterated;
                    ExceptionInvoker_Remove(Optimizer as IExceptionRequester);
                    Optimizer = null;
                    BitmapManagedRegistrationWinCtrl.BitmapManagedRegistrantProjected_ProgressStatusRequest = true;
                  });
                  if (AutoSearch)
                  {
                    if (ShowRotationPoleWhenOptimizing) BitmapManagedRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleVisible = true;
                    if (AssignFiducialZeroReferenceWhenOptimizerStarts) { BitmapManagedRegistrationWinCtrl.SurrogateReferenceFiducials_Assign(); ProgressStatusRequest("Fiducial zero reference assigned."); }
                    // Parameter vector Param0 is all zeros, so this is the base system itself.
                    CoordinateSystem_Optimism = CoordinateSystemFromParameters(Param0);
                    BitmapManagedComparer.CoordinateSystemRegistration = cs_StretchFactorResolution.Composite(CoordinateSystem_Optimism);
                    // When data is kept from the previous run, the history, its first record and
                    // the improvement count continue from the stored block, and the best value and
                    // counters are rebuilt from it.
                    if ((AutoSearchKeepData || (AutoSearchKeepDataAlways && !AutoSearchKeepDataAlwaysVoid)) && SearchDataBlock_.IsNotNullOrEmpty())
                    {
                      NumberOfSucceededIterations = SearchDataBlock_.NumberOfSucceededIterations;
                      SearchData.AddRange(SearchDataBlock_.SearchData);
                      SearchData0 = SearchDataBlock_.SearchData0;

                      ObjectiveFctValueBest = SearchData0.ObjectiveFctValueUsed;
                      for (int i = 0; i < SearchData.Count; i++)
                      {
                        ObjectiveFctValueBest = ObjectiveFctValueBest.Min(SearchData[i].ObjectiveFctValueUsed);
                        if (SearchData[i].ObjectiveFctValueReduced) SearchData_CountValuesReduced++;
                      }
                      // CounterIndex continues after the last stored record so indices keep
                      // growing across runs.
                      SearchData_CountValues = SearchData.Last().CounterIndex + 1;

                      var osr = SearchDataGet(Param0);
                      SearchData.Add(osr);
                      // The record for the current start position is added to the kept history and
                      // marked as an improvement only if it beats every stored value.
                      osr.ObjectiveFctValueUsed = ObjectiveFct(SearchData[0].BitmapComparerData, AutoSearchTargetValue, AutoSearchTargetMode, ColorChannels);
                      osr.ObjectiveFctValueReduced = osr.ObjectiveFctValueUsed < ObjectiveFctValueBest;
                      osr.Iteration = osr.ObjectiveFctValueReduced ? SearchData_CountValuesReduced++ : SearchData_CountValuesReduced;
                      osr.CounterIndex = SearchData_CountValues++;
                    }
                    else
                    {
                      // A fresh start evaluates the zero offset once; that record becomes
                      // SearchData0 and sets the first best value.
                      NumberOfSucceededIterations = 0;
                      SearchData.Add(SearchDataGet(Param0));
                      SearchData0 = SearchData[0];
                      SearchData0.ObjectiveFctValueUsed = ObjectiveFct(SearchData[0].BitmapComparerData, AutoSearchTargetValue, AutoSearchTargetMode, ColorChannels);
                      ObjectiveFctValueBest = SearchData[0].ObjectiveFctValueUsed;
                    }
                    // Both keep-data flags only cover a single run and are cleared before the
                    // optimizer starts.
                    AutoSearchKeepData = false;
                    AutoSearchKeepDataAlwaysVoid = false;
                    EvoStart();
                    ProgressStatusRequest("Optimization started at offset = " + SearchData.First().ShiftPix + ", angle = " + SearchData.First().AngleDeg + " °. optimizer = " + Optimizer);
                    try
                    {
                      // Runs the optimizer from zero offsets; a returned parameter vector is
                      // turned into a system and written to the registration control.
                      var osx = Optimizer.solve(Param0);
                      if (osx != null) BitmapManagedRegistrationWinCtrl.ImageRegistrationWinCtrl.CoordinateSystemRegistration = CoordinateSystemFromParameters(osx);
                      // The run counts as optimized only when not cancelled and the optimizer
                      // error is within its Eps.
                      if (!Optimizer.Cancelled && Optimizer.Error <= Optimizer.Eps) ProgressStatusRequest("Position optimized, offset = " + SearchData.Last().ShiftPix + ", angle = " + SearchData.Last().AngleDeg + " °, iterations=" + SearchData.Last().Iteration + ".");
                      else ProgressStatusRequest("Optimization " + (Optimizer.Cancelled ? "cancelled" : "finished") + " at offset = " + SearchData.Last().ShiftPix + ", angle = " + SearchData.Last().AngleDeg + " °.");
                    }
                    finally
                    {
                      EvoTerminate();
                    }
                  }
                  // Final redraw so the plot shows the last state even when the throttle skipped
                  // the last evaluations.
                  InvokeSmart(UpdateAutoSearch_Plot);
                }
            }
            catch (Exception ex)
            {
              ExceptionRequest(GetType().Name + ".UpdateAutoSearch_Worker: Exception optimizing client position.", ex);
            }
            finally
            {
              // Cleanup runs on every exit, including early returns: the optimizer is disposed
              // when disposable, the busy flag and AutoSearch are cleared, and the saved pole
              // visibility is restored if it was forced on.
              if (Optimizer is IDisposable) (Optimizer as IDisposable).Dispose();
              Optimizer = null;
              UpdateAutoSearch_Worker_Active = false;
              AutoSearch = false;
              if (ShowRotationPoleWhenOptimizing && this.BitmapManagedRegistrationWinCtrl != null) this.BitmapManagedRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemRotationPoleVisible = ImageAreaWithAxisWinCtrl_CoordinateSystemRotationPoleVisible_Saved;
            }
        }
    }
}
