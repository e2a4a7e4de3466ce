/*
 * Registers a registrant bitmap onto a reference bitmap by deriving a registration coordinate
 * system from their fiducial points and storing it in ir_Registrator.CoordinateSystemRegistration.
 * It offers several ways to get that system: per-mode axis fits around the registrant isocenter,
 * whole-pattern matching, a template fit anchored on isocenters, and a plain isocenter offset.
 * Results go out through ProgressStatusRequest, and failures inside the guarded fits are passed to
 * ExceptionRequest rather than thrown. The rest keeps the registrant tool strip's optional buttons
 * in step with a set of Show flags. It also copies the current registration into the registrant's
 * image info, keyed by the reference image id.
 */
using Basics;
using Numerics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl, IGraphicsContent
  {
    #region SurrogateReference

    /// <summary>
    /// True only when both bitmaps hold content, the surrogate reference fiducials and the used
    /// registrant fiducials have equal counts, and a pattern built from the registrant can be
    /// registered to a pattern built from those surrogate points. The reference pattern takes the
    /// reference bitmap's size and resolution. Example: 3 surrogate points against 4 used
    /// registrant fiducials gives false before any pattern is built.
    /// </summary>
    public bool SurrogateReferenceFiducialsApplicable
    {
      get
      {
        if (BitmapManagedReference.IsNullOrEmpty() || BitmapManagedRegistrant.IsNullOrEmpty())
          return false;

        BitmapPointSelector[] fiducialsReference = SurrogateReferenceFiducials;
        BitmapPointSelector[] fiducialsRegistrant = BitmapManagedRegistrantFiducialsUsed;
        if (!(fiducialsReference.LengthSafe() == fiducialsRegistrant.LengthSafe()))
          return false;

        RegistrationFiducialPattern rfpRegistrant = new RegistrationFiducialPattern();
        rfpRegistrant.Assign(BitmapManagedRegistrant);

        RegistrationFiducialPattern rfpReference = new RegistrationFiducialPattern();
        rfpReference.Assign(fiducialsReference, BitmapManagedReference.Size, BitmapManagedReference.Resolution);

        return rfpRegistrant.RegistrationPossibleTo(rfpReference);
      }
    }

    /// <summary>
    /// The setter ignores a value equal to the current one, so ir_Registrator is only invalidated
    /// and redrawn on a real change.
    /// </summary>
    public bool SurrogateReferenceFiduciaActive
    {
      get
      { return SurrogateReferenceFiduciaActive_; }
      set
      {
        if (SurrogateReferenceFiduciaActive_ == value)
          return;

        SurrogateReferenceFiduciaActive_ = value;
        ir_Registrator.Invalidate(true);
      }
    }

    /// <summary>
    /// Applicability is evaluated on every read, and it builds two fiducial patterns when the count
    /// check passes.
    /// </summary>
    public bool SurrogateReferenceFiduciaActiveEffective
    { get { return (SurrogateReferenceFiduciaActive && SurrogateReferenceFiducialsApplicable); } }

    /// <summary>
    /// Takes the registrant frames whose region type is in the list, at present only
    /// RegionOfExclusion, and drops null entries. It returns an empty array, not null, when there
    /// is no registrant.
    /// </summary>
    private BitmapRegionSelector[] BitmapManagedRegistrantFrames
    {
      get
      {
        BitmapRegionSelector.RegionTypes[] PointTypesRegionUsed =
          new BitmapRegionSelector.RegionTypes[] {
              BitmapRegionSelector.RegionTypes.RegionOfExclusion
            };

        return
          (BitmapManagedRegistrant != null) ?
            (~BitmapManagedRegistrant.Frames).Filter(brsx => (brsx != null) && (PointTypesRegionUsed.IndexOf(brsx.RegionType) >= 0)) :
            new BitmapRegionSelector[0];
      }
    }

    /// <summary>
    /// First IsoCenter-typed fiducial of the reference bitmap, or null when there is no reference
    /// or no isocenter.
    /// </summary>
    private BitmapPointSelector BitmapManagedReferenceIsocenter
    {
      get
      {
        if (BitmapManagedReference == null)
          return null;

        BitmapPointSelector[] isocenters = (~BitmapManagedReference.Fiducials).Filter(BitmapPointSelector.PointTypes.IsoCenter);
        return (isocenters.Length > 0) ? isocenters[0] : null;
      }
    }

    #endregion

    #region FiducialFit

    /// <summary>
    /// Returns null when the mode is None or when either bitmap is empty. The registrant fiducials
    /// are split into horizontal, vertical and general point sets, and IsApplicable decides from
    /// their counts whether the mode can run. The system returned is the inverse form;
    /// FiducialFitToIsocenter inverts it back before use.
    /// </summary>
    public CoordinateSystemF CoordinateSystemRegistrationFromMode(FiducialFitModes Mode)
    {
      BitmapManaged bitmapManagedRegistrant = BitmapManagedRegistrant;
      if (!((Mode != FiducialFitModes.None) && !bitmapManagedRegistrant.IsNullOrEmpty()) || BitmapManagedReference.IsNullOrEmpty())
        return null;

      try
      {
        BitmapPointSelector[] fiducials = BitmapManagedRegistrantFiducials;

        PointF[] fiducialsHorizontal = fiducials.Filter(bpsx => ClassExtensions.IsHorizontal(bpsx.PointType)).Convert(bpsx => bpsx.Point);
        PointF[] fiducialsVertical = fiducials.Filter(bpsx => ClassExtensions.IsVertical(bpsx.PointType)).Convert(bpsx => bpsx.Point);
        PointF[] fiducialsGeneral = fiducials.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialGeneral).Convert(bpsx => bpsx.Point);

        // Stays null when the mode is not applicable, so that case reports and then returns null.
        CoordinateSystemF csRegistrationFromMode = null;

        if (BitmapManagedRegistrationWinCtrlExtensions.IsApplicable(Mode, fiducialsHorizontal.Length, fiducialsVertical.Length, fiducialsGeneral.Length))
        {
          switch (Mode)
          {
            case FiducialFitModes.dX:
              // dX starts from a copy of the inverse of the current registration, shifted so that
              // the registrant isocenter becomes the origin. It then replaces only the X of the
              // origin. Example: horizontal fiducials at x = 10 and x = 14 give Vector0.X = 12,
              // and Y is kept.
              csRegistrationFromMode = ir_Registrator.CoordinateSystemRegistration.Inverse.CloneSmart();
              csRegistrationFromMode.ShiftSystem(IsoCenterRegistrant.Negative());
              csRegistrationFromMode.Vector0 =
                new PointF(fiducialsHorizontal.Statistics(pt => pt.X).Ave.ToFloat(), csRegistrationFromMode.Vector0.Y);
              break;
            case FiducialFitModes.dY:
              // dY mirrors dX: the origin Y becomes the average Y of the vertical fiducials, and X
              // is kept.
              csRegistrationFromMode = ir_Registrator.CoordinateSystemRegistration.Inverse.CloneSmart();
              csRegistrationFromMode.ShiftSystem(IsoCenterRegistrant.Negative());
              csRegistrationFromMode.Vector0 =
                new PointF(csRegistrationFromMode.Vector0.X, fiducialsVertical.Statistics(pt => pt.Y).Ave.ToFloat());
              break;
            case FiducialFitModes.dXdYAlpha0:
              // Fits orthonormal axes through the vertical and horizontal fiducial sets with the
              // angle held at 0.
              csRegistrationFromMode = CoordinateSystemF.OrthonormalFromAxes(fiducialsVertical, fiducialsHorizontal, 0);
              break;
            case FiducialFitModes.dXdYAlphaConst:
              // Same axis fit, with the angle held at the X-axis angle of the current inverse
              // registration, so only the offset changes.
              csRegistrationFromMode = CoordinateSystemF.OrthonormalFromAxes(fiducialsVertical, fiducialsHorizontal, ir_Registrator.CoordinateSystemRegistration.Inverse.AngleDegX);
              break;
            case FiducialFitModes.dXdYdAlpha:
              // Same axis fit, with the angle left free.
              csRegistrationFromMode = CoordinateSystemF.OrthonormalFromAxes(fiducialsVertical, fiducialsHorizontal);
              break;
            default:
              ExceptionRequest("Unhandled fiducial fit mode = '" + Mode.ToString() + "'.");
              return null;
          }
        }
        else
          ExceptionRequest("'" + Mode.DisplayName() + "' not applicable having " + fiducialsHorizontal.Length.ToString() + " horizontal and " + fiducialsVertical.Length.ToString() + " vertical fiducials.");

        return csRegistrationFromMode;
      }
      catch (Exception Exc)
      {
        ExceptionRequest("BitmapRegistrationWinCtrl.CoordinateSystemRegistrationFromMode: Exception converting fiducials into coordinate system, mode = " + Mode.DisplayName() + ".", Exc);
        return null;
      }
    }

    /// <summary>
    /// Applies the chosen fit mode to the live registration, using the same guards as
    /// CoordinateSystemRegistrationFromMode, which reports its own failures. The fiducial groups
    /// are rebuilt here only to get the counts for the applicability check and the messages.
    /// </summary>
    public void FiducialFitToIsocenter(FiducialFitModes Mode)
    {
      if (!((Mode != FiducialFitModes.None) && !BitmapManagedRegistrant.IsNullOrEmpty()) || BitmapManagedReference.IsNullOrEmpty())
        return;

      try
      {
        BitmapPointSelector[] fiducials = BitmapManagedRegistrantFiducials;

        PointF[] fiducialsVertical = fiducials.Filter(bpsx => bpsx.PointType.IsVertical()).Convert(bpsx => bpsx.Point);
        PointF[] fiducialsHorizontal = fiducials.Filter(bpsx => bpsx.PointType.IsHorizontal()).Convert(bpsx => bpsx.Point);
        PointF[] fiducialsGeneral = fiducials.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialGeneral).Convert(bpsx => bpsx.Point);

        CoordinateSystemF csRegistrationFromMode = CoordinateSystemRegistrationFromMode(Mode);

        if (BitmapManagedRegistrationWinCtrlExtensions.IsApplicable(Mode, fiducialsHorizontal.Length, fiducialsVertical.Length, fiducialsGeneral.Length))
        {
          // A null or non-regular result is reported, and the current registration is left
          // unchanged.
          if (csRegistrationFromMode.IsNotNullAndRegular())
          {
            // Undoes the inverse and the isocenter-centred shift from
            // CoordinateSystemRegistrationFromMode, so the result is expressed back in registrant
            // coordinates.
            CoordinateSystemF csRegistration = csRegistrationFromMode.Inverse;
            csRegistration.ShiftOrg(IsoCenterRegistrant);

            ir_Registrator.CoordinateSystemRegistration = csRegistration;

            // Runs only after the new registration is in place, so the zero reference is taken
            // from the fitted state.
            if (AssignFiducialZeroReferenceAfterFit)
              SurrogateReferenceFiducials_Assign();

            ProgressStatusRequest("Fiducials fitted (H=" + fiducialsHorizontal.Length.ToString() + ", V=" + fiducialsVertical.Length.ToString() + "): " + ir_Registrator.CoordinateSystemRegistration?.ToString() + (AssignFiducialZeroReferenceAfterFit ? " (zero reference assigned)" : string.Empty));

            // Raised only on a successful fit, and it carries the mode used.
            if (FiducialFitToIsocenterInvoked != null)
              FiducialFitToIsocenterInvoked(this, new EventArgsWithObj<FiducialFitModes>(Mode));
          }
          else
            ExceptionRequest("Fitted coordinate system for '" + Mode.DisplayName() + "' is not regular or null, having " + fiducialsHorizontal.Length.ToString() + " horizontal and " + fiducialsVertical.Length.ToString() + " vertical fiducials.");
        }
        else
          ExceptionRequest("'" + Mode.DisplayName() + "' not applicable having " + fiducialsHorizontal.Length.ToString() + " horizontal and " + fiducialsVertical.Length.ToString() + " vertical fiducials.");
      }
      catch (Exception Exc)
      {
        ExceptionRequest(GetType().Name + ".FiducialFitToIsocenter: Exception fitting fiducials, mode = " + Mode.DisplayName() + ".", Exc);
      }
    }

    public event EventHandlerWithObj<FiducialFitModes> FiducialFitToIsocenterInvoked;
    public event EventHandlerWithObj<FiducialFitModes> FiducialFitToIsocenterInvokedByUser;
    #endregion

    #region FiducialPattern

    /// <summary>
    /// Clears the active index map first, so an early return, a failed match or an exception leaves
    /// it null. A named pattern is built from each bitmap, and the reference pattern is registered
    /// against the registrant pattern with the configured flips.
    /// </summary>
    public void FiducialFitPatternBitmapManagedReference()
    {
      BitmapManagedRegistrant_FiducialsActiveIdxToReference = null;
      if (BitmapManagedRegistrant.IsNullOrEmpty() || BitmapManagedReference.IsNullOrEmpty())
        return;

      try
      {
        RegistrationFiducialPattern rfpRegistrant = new RegistrationFiducialPattern();
        rfpRegistrant.Name = "Registrant";
        rfpRegistrant.Assign(BitmapManagedRegistrant);

        RegistrationFiducialPattern rfpReference = new RegistrationFiducialPattern();
        rfpReference.Name = "Reference";
        rfpReference.Assign(BitmapManagedReference);

        bool registrationPossible = rfpRegistrant.RegistrationPossibleTo(rfpReference);

        if (registrationPossible)
        {
          // The value (AxisUnitModes)(-1000) is a sentinel meaning "use the registrator's current
          // axis unit mode".
          AxisUnitModes axisUnitMode = (FiducialPatternAxisUnitMode == (AxisUnitModes)(-1000)) ? ir_Registrator.AxisUnitMode : FiducialPatternAxisUnitMode;

          RegistrationFiducialPattern.RegistrationData rdFiducial =
            rfpReference.Registration(rfpRegistrant, axisUnitMode, FiducialPatternFlipping.FlipsX(), FiducialPatternFlipping.FlipsY());

          // Scales the pattern result by the registrant resolution divided by the reference
          // resolution. Example: a registrant at 2 against a reference at 1 gives a stretch of 2
          // on each axis, composited with CoordinateSystem2To1.
          PointF ptOffsetRegistration = BitmapManagedRegistrant.Resolution.Divide(BitmapManagedReference.Resolution);
          CoordinateSystemF csRegistrationStretch = new CoordinateSystemF();
          csRegistrationStretch.StretchOrigin(ptOffsetRegistration);
          CoordinateSystemF csFiducialPattern = csRegistrationStretch.Composite(rdFiducial.CoordinateSystem2To1);

          if (csFiducialPattern.IsNotNullAndRegular())
          {
            // The residual offset, the active index map and the registration are stored together,
            // and only when the composite system is regular.
            pt_FiducialOffset.Value = rdFiducial.DefectAbs;
            BitmapManagedRegistrant_FiducialsActiveIdxToReference = rdFiducial.Idx2ToIdx1Active;
            ir_Registrator.CoordinateSystemRegistration = csFiducialPattern;

            ProgressStatusRequest("Fiducial pattern matched (" + rfpRegistrant.FiducialPointsActive.Length.ToString() + " active and " + rfpRegistrant.FiducialPointsOrientation.Length.ToString() + " orientation fiducials): " + ir_Registrator.CoordinateSystemRegistration?.ToString());
          }
          else
            ExceptionRequest("Coordinate system determined matching fiducial pattern is not regular or null, having " + rfpRegistrant.FiducialPointsActive.Length.ToString() + " active and " + rfpRegistrant.FiducialPointsOrientation.Length.ToString() + " orientation fiducials.");
        }
        else
          ExceptionRequest("Pattern match not possible. " + rfpRegistrant.RegistrationImpossibleMessage(rfpReference));
      }
      catch (Exception Exc)
      {
        ExceptionRequest(GetType().Name + ".FiducialFitPattern: Exception matching fiducial pattern.", Exc);
      }
    }

    /// <summary>
    /// Fits the registrant's fiducials through its RegistrationTemplate, then moves the origin so
    /// that the template isocenter lands on the reference isocenter. The index map is cleared
    /// first, as in the pattern fit.
    /// </summary>
    public void FiducialFitPatternIsocenter()
    {
      BitmapManagedRegistrant_FiducialsActiveIdxToReference = null;
      if (BitmapManagedRegistrant.IsNullOrEmpty() || BitmapManagedReference.IsNullOrEmpty())
        return;

      try
      {
        RegistrationTemplate registrationTemplate = BitmapManagedRegistrant.RegistrationTemplate;
        if (registrationTemplate != null)
        {
          BitmapPointSelector bpsIsoReference = BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

          bool isoCenterMatch = (registrationTemplate.IsoCenter != null) && (bpsIsoReference != null);
          if (isoCenterMatch)
          {
            BitmapPointSelector.PointTypes[] pointTypes2Use =
              new BitmapPointSelector.PointTypes[]
              {
                BitmapPointSelector.PointTypes.FiducialGeneral,
                BitmapPointSelector.PointTypes.FiducialHorizontal,
                BitmapPointSelector.PointTypes.FiducialVertical
              };
            // Only general, horizontal and vertical fiducials feed the fit, so the isocenter and
            // other point types are left out.
            BitmapPointSelector[] bpsRegistrantFiducials =
              (~BitmapManagedRegistrant.Fiducials).Filter(pointTypes2Use);

            CoordinateSystemF csIsoCenter = RegistrationTemplate.CoordinateSystemFIsoCenterFit(bpsRegistrantFiducials, BitmapManagedRegistrant.RegistrationDetectionSet);

            PointF ptIsoCenterTmp = registrationTemplate.IsoCenter.Point;
            PointF ptIsoCenterReference = bpsIsoReference.Point;
            PointF ptRegistrationResolution = ir_Registrator.StretchFactorResolutionRegistrantVsReference;
            // Example: a reference isocenter at (100, 50) with a stretch factor of (2, 2) becomes
            // (50, 25). Subtracting a template isocenter at (40, 20) shifts the origin by (10, 5).
            csIsoCenter.ShiftOrg(ptIsoCenterReference.Divide(ptRegistrationResolution).Subtract(ptIsoCenterTmp));

            ir_Registrator.CoordinateSystemRegistration = csIsoCenter;
            ProgressStatusRequest("Fiducial pattern with isocenter matched (" + registrationTemplate.Templates.Length.ToString() + " active fiducials): " + ir_Registrator.CoordinateSystemRegistration?.ToString());
          }
          else
            ExceptionRequest("Isocenter match not possible." + ((registrationTemplate.IsoCenter == null) ? " Registrant registration template has no isocenter." : string.Empty) + ((bpsIsoReference == null) ? " Reference image has no isocenter." : string.Empty));
        }
        else
          ExceptionRequest("Isocenter match not possible. Registrant has no registration template assigned.");
      }
      catch (Exception Exc)
      {
        ExceptionRequest(GetType().Name + ".FiducialFitPattern: Exception matching fiducial pattern.", Exc);
      }
    }

    /// <summary>
    /// Matches only the isocenters, with no emptiness check and no exception handling here. It
    /// returns silently when either bitmap or either isocenter is missing.
    /// </summary>
    public void FiducialFitIsocenterOffsetOnly()
    {
      BitmapPointSelector bpsIsoReference = (BitmapManagedReference == null) ? null : BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
      BitmapPointSelector bpsIsoRegistrant = (BitmapManagedRegistrant == null) ? null : BitmapManagedRegistrant.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

      bool isoCenterMatch = (bpsIsoRegistrant != null) && (bpsIsoReference != null);
      if (!isoCenterMatch)
        return;

      PointF ptIsoCenterTmp = bpsIsoRegistrant.Point;
      PointF ptIsoCenterReference = bpsIsoReference.Point;
      PointF ptRegistrationResolution = ir_Registrator.StretchFactorResolutionRegistrantVsReference;
      // With KeepAngle set, the current registration is copied so its rotation and scale survive.
      // Otherwise the fit starts from a fresh CoordinateSystemF.
      CoordinateSystemF csRegistration = IsocenterOffsetAdjustment_KeepAngle ? ir_Registrator.CoordinateSystemRegistration.CloneSmart() : new CoordinateSystemF();
      // The registrant isocenter is mapped through csRegistration before subtraction, so a kept
      // rotation is respected. Example: if ToOrg returns (30, 20), a reference isocenter at (100,
      // 50) with a stretch of (2, 2) gives a shift of (20, 5).
      csRegistration.ShiftOrg(ptIsoCenterReference.Divide(ptRegistrationResolution).Subtract(csRegistration.ToOrg(ptIsoCenterTmp)));

      ir_Registrator.CoordinateSystemRegistration = csRegistration;
      ProgressStatusRequest("Isocenters matched: " + ir_Registrator.CoordinateSystemRegistration?.ToString());
    }

    #endregion

    #region ToolButtons

    /// <summary>
    /// These read-only flags mirror backing fields that change only through ShowToolButtons, which
    /// also adds or removes the matching tool strip items.
    /// </summary>
    public bool ShowRegistrantUpdate
    { get { return ShowRegistrantUpdate_; } }

    public bool ShowBitmapInterpolationMode
    { get { return ShowBitmapInterpolationMode_; } }

    public bool ShowColorMatrix
    { get { return ShowColorMatrix_; } }

    public bool ShowFiducialIsocrossEdit
    { get { return ShowFiducialIsocrossEdit_; } }

    public bool ShowFiducialsFit
    { get { return ShowFiducialsFit_; } }

    /// <summary>
    /// Forwarded straight to the registrator's tool strip setting; no local state is kept.
    /// </summary>
    public bool ShowDecelrationSpeed
    {
      get { return ir_Registrator.ToolStripShowDecelerate; }
      set { ir_Registrator.ToolStripShowDecelerate = value; }
    }


    /// <summary>
    /// Returns early when no flag differs, so the event fires only on a change. Each changed flag
    /// is stored and its item is added, inserted at its pos_ index, or removed. Items are fetched
    /// from the factory methods with the current icon size. A remove through a factory call only
    /// takes effect if that call yields the item already in the strip. Color matrix and fiducial
    /// fit removal use the cached items instead, and are skipped when those are null.
    /// </summary>
    public void ShowToolButtons(bool ShowRegistrantUpdate, bool ShowBitmapInterpolationMode, bool ShowColorMatrix, bool ShowFiducialIsocrossEdit, bool ShowFiducialsFit)
    {
      bool boolChanged = (ShowRegistrantUpdate_ != ShowRegistrantUpdate) || (ShowBitmapInterpolationMode_ != ShowBitmapInterpolationMode) || (ShowColorMatrix_ != ShowColorMatrix) || (ShowFiducialIsocrossEdit_ != ShowFiducialIsocrossEdit) || (ShowFiducialsFit_ != ShowFiducialsFit);

      if (boolChanged == false)
        return;

      if (ShowRegistrantUpdate_ != ShowRegistrantUpdate)
      {
        ShowRegistrantUpdate_ = ShowRegistrantUpdate;

        if (ShowRegistrantUpdate_)
          ir_Registrator.ToolStripRegistrant.Items.Add(ToolStripItemRegistrantUpdate(ToolStripMenuItemIconSize));
        else
          ir_Registrator.ToolStripRegistrant.Items.Remove(ToolStripItemRegistrantUpdate(ToolStripMenuItemIconSize));
      }

      if (ShowBitmapInterpolationMode_ != ShowBitmapInterpolationMode)
      {
        ShowBitmapInterpolationMode_ = ShowBitmapInterpolationMode;

        if (ShowBitmapInterpolationMode_)
          ir_Registrator.ToolStripRegistrant.Items.Insert(pos_ToolStripItemInterpolationMode, ToolStripItemBitmapInterpolationMode(ToolStripMenuItemIconSize));
        else
          ir_Registrator.ToolStripRegistrant.Items.Remove(ToolStripItemBitmapInterpolationMode(ToolStripMenuItemIconSize));
      }

      if (ShowColorMatrix_ != ShowColorMatrix)
      {
        ShowColorMatrix_ = ShowColorMatrix;

        if (ShowColorMatrix_)
        {
          ir_Registrator.ToolStripRegistrant.Items.Insert(pos_ToolStripItemColorMatrix, ToolStripItemColorMatrix(ToolStripMenuItemIconSize));
        }
        else if (tsmi_ColorMatrix != null)
        {
          ir_Registrator.ToolStripRegistrant.Items.Remove(tsmi_ColorMatrix);
        }
      }

      if (ShowFiducialIsocrossEdit_ != ShowFiducialIsocrossEdit)
      {
        ShowFiducialIsocrossEdit_ = ShowFiducialIsocrossEdit;

        if (ShowFiducialIsocrossEdit_)
        {
          // The isocross edit item is also registered with the check-exclusive manager, so
          // checking it unchecks its group peers. It is unregistered on hide.
          ir_Registrator.ToolStripRegistrant.Items.Insert(pos_ToolStripItemFiducialIsocrossEdit, ToolStripItemFiducialIsocrossEdit(ToolStripMenuItemIconSize));
          ir_Registrator.ToolStripCheckExclusiveManagerRegistrant.Items_Add(new ToolStripItem[] { tssi_FiducialIsocrossEdit });
        }
        else
        {
          ir_Registrator.ToolStripRegistrant.Items.Remove(ToolStripItemFiducialIsocrossEdit(ToolStripMenuItemIconSize));
          ir_Registrator.ToolStripCheckExclusiveManagerRegistrant.Items_Remove(new ToolStripItem[] { tssi_FiducialIsocrossEdit });
        }
      }

      if (ShowFiducialsFit_ != ShowFiducialsFit)
      {
        ShowFiducialsFit_ = ShowFiducialsFit;

        if (ShowFiducialsFit_)
          ir_Registrator.ToolStripRegistrant.Items.Add(ToolStripItemFiducialFit(ToolStripMenuItemIconSize));
        else if (tsmi_FiducialFit != null)
          ir_Registrator.ToolStripRegistrant.Items.Remove(tsmi_FiducialFit);
      }

      if (boolChanged && ShowToolButtonsInvoked != null)
        ShowToolButtonsInvoked(this, EventArgs.Empty);
    }

    public event EventHandler ShowToolButtonsInvoked;

    /// <summary>
    /// Each setting is switched to ShowAll only when its user-changeable flag allows it; otherwise
    /// the current value is passed through. Color channels and the fiducial fit button follow
    /// ShowAll regardless of those flags.
    /// </summary>
    private void ShowToolButtonsAll(bool ShowAll)
    {
      if (ir_Registrator.ToolStripShowDecelerateUserChangeable)
        ir_Registrator.ToolStripShowDecelerate = ShowAll;

      ShowToolButtons(ToolStripShowUpdateUserChangeable ? ShowAll : ShowRegistrantUpdate, ToolStripItemBitmapInterpolationModeUserChangeable ? ShowAll : ShowBitmapInterpolationMode, ToolStripItemColorMatrixUserChangeable ? ShowAll : ShowColorMatrix, ToolStripItemFiducialIsocrossEditUserChangeable ? ShowAll : ShowFiducialIsocrossEdit, ShowAll);

      ir_Registrator.ToolStripShowColorChannels = ShowAll;

      if (ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable)
        ir_Registrator.ToolStripShowImageOverlayOpacity = ShowAll;

      if (ir_Registrator.ToolStripShowFrameUserChangeable)
        ir_Registrator.ToolStripShowFrame = ShowAll;

      if (ir_Registrator.ToolStripShowPanelOptionsUserChangeable)
        ir_Registrator.ToolStripShowPanelOptions = ShowAll;

      if (ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable)
        ir_Registrator.ToolStripShowImageOverlayOpacity = ShowAll;
    }

    /// <summary>
    /// The default layout shows the color matrix and fiducial fit buttons and hides the update,
    /// interpolation and isocross buttons. Frame and decelerate controls are turned on only where
    /// the user may change them.
    /// </summary>
    private void ShowToolButtonsDefault()
    {
      ShowToolButtons(false, false, true, false, true);

      ir_Registrator.ToolStripShowColorChannels = false;

      if (ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable)
        ir_Registrator.ToolStripShowImageOverlayOpacity = false;

      if (ir_Registrator.ToolStripShowFrameUserChangeable)
        ir_Registrator.ToolStripShowFrame = true;

      if (ir_Registrator.ToolStripShowPanelOptionsUserChangeable)
        ir_Registrator.ToolStripShowPanelOptions = false;

      if (ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable)
        ir_Registrator.ToolStripShowImageOverlayOpacity = false;

      if (ir_Registrator.ToolStripShowDecelerateUserChangeable)
        ir_Registrator.ToolStripShowDecelerate = true;
    }

    /// <summary>
    /// True when every user-changeable registrator setting is on and color channels are on.
    /// Settings the user cannot change are ignored, and the Show flags handled by ShowToolButtons
    /// are not checked.
    /// </summary>
    private bool ShowToolButtonsAllIsTrue()
    {
      return
        (ir_Registrator.ToolStripShowDecelerate || !ir_Registrator.ToolStripShowDecelerateUserChangeable) &&
        (ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable) &&
        ir_Registrator.ToolStripShowColorChannels &&
        (ir_Registrator.ToolStripShowFrame || !ir_Registrator.ToolStripShowFrameUserChangeable) &&
        (ir_Registrator.ToolStripShowPanelOptions || !ir_Registrator.ToolStripShowPanelOptionsUserChangeable) &&
        (ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable);
    }

    /// <summary>
    /// Mirror of ShowToolButtonsAllIsTrue: every user-changeable setting is off and color channels
    /// are off.
    /// </summary>
    private bool ShowToolButtonsAllIsFalse()
    {
      return
        (!ir_Registrator.ToolStripShowDecelerate || !ir_Registrator.ToolStripShowDecelerateUserChangeable) &&
        (!ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable) &&
        !ir_Registrator.ToolStripShowColorChannels &&
        (!ir_Registrator.ToolStripShowFrame || !ir_Registrator.ToolStripShowFrameUserChangeable) &&
        (!ir_Registrator.ToolStripShowPanelOptions || !ir_Registrator.ToolStripShowPanelOptionsUserChangeable) &&
        (!ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable);
    }

    /// <summary>
    /// Checks the same conditions as ShowToolButtonsAllIsTrue.
    /// </summary>
    private bool ShowToolButtonsDefaultIsTrue()
    {
      return
        (ir_Registrator.ToolStripShowDecelerate || !ir_Registrator.ToolStripShowDecelerateUserChangeable) &&
        (ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable) &&
        ir_Registrator.ToolStripShowColorChannels &&
        (ir_Registrator.ToolStripShowFrame || !ir_Registrator.ToolStripShowFrameUserChangeable) &&
        (ir_Registrator.ToolStripShowPanelOptions || !ir_Registrator.ToolStripShowPanelOptionsUserChangeable) &&
        (ir_Registrator.ToolStripShowImageOverlayOpacity || !ir_Registrator.ToolStripShowImageOverlayOpacityUserChangeable);
    }
    #endregion

    /// <summary>
    /// Skipped while BitmapManagedSetActive is set. It works on the backing fields directly and
    /// needs image info on both bitmaps.
    /// </summary>
    private void UpdateCoordinateSystemToBitmap()
    {
      if (BitmapManagedSetActive)
        return;

      try
      {
        if ((BitmapManagedRegistrant_ != null) && (BitmapManagedReference_ != null))
        {
          ImageInfo ii = BitmapManagedRegistrant_.ImageContext.ImageInfo;
          ImageInfo iiReference = BitmapManagedReference_.ImageContext.ImageInfo;

          if ((ii != null) && (iiReference != null))
          {
            CoordinateSystemF csRegistration = ir_Registrator.CoordinateSystemRegistration;

            // When the registrator does not allow changes, the stored system is wrapped in a
            // locked copy, so users of the image info cannot alter it.
            if (!ir_Registrator.CoordinateSystemChangeable)
              csRegistration = new CoordinateSystemLockableF(csRegistration) { Locked = true };

            // Keyed by the reference image id as text, so one registrant can carry one
            // registration per reference. Assigning again replaces the entry.
            ii.CoordinateSystem[iiReference.Id.ToString()] = csRegistration;
          }
        }
      }
      catch (Exception Exc)
      {
        ExceptionRequest("BitmapRegistrationWinCtrl.ClientCoordinateSystemFromReference: Exception accessing coordinate system.", Exc);
      }
    }

    /// <summary>
    /// Keeps the registrator view filling the client area. The overload below gives this an
    /// event-handler signature.
    /// </summary>
    private void UpdateControl()
    {
      ir_Registrator.Size = ClientSize;
    }

    private void UpdateControl(Object sender, EventArgs args)
    {
      UpdateControl();
    }
  }
}
