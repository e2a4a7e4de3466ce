/*
 * Keeps the reference and registrant bitmaps in step with the user's edits. Per-channel reference
 * ranges move between three pairs of min/max unit-number controls and the reference image info, in
 * both directions. The registrant bitmap is resampled into the reference frame through the
 * registration coordinate system. The result is committed on the control's thread, where the
 * fiducial offset is refreshed and events are raised. Projection runs are requested through
 * eds_UpdateProjection, which callers invalidate or ask to validate at once. Fiducial and
 * isocenter point selectors are attached to the registrant view for editing, and base color
 * matrices are chosen per contrast mode, optionally limited to a frame.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BasicsWinCtrl {
	public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl, IGraphicsContent {

		/// <summary>
		/// Builds a new array on every read, pairing each channel's min control with its max
		/// control; nothing ties the two, so min may exceed max if the user enters it so.
		/// </summary>
		ArrayOfAnyType<ColorChannel, IRangeScalar> BitmapManagedReferenceRangeUserDef {
			get {
				ArrayOfAnyType<ColorChannel, IRangeScalar> ranges =
				new ArrayOfAnyType<ColorChannel, IRangeScalar>();
				ranges[ColorChannel.R] = new RangeScalar(un_RefRangeMinR.Value, un_RefRangeMaxR.Value);
				ranges[ColorChannel.G] = new RangeScalar(un_RefRangeMinG.Value, un_RefRangeMaxG.Value);
				ranges[ColorChannel.B] = new RangeScalar(un_RefRangeMinB.Value, un_RefRangeMaxB.Value);
				return ranges;
			}
		}

		/// <summary>
		/// Units are read from the min controls only; this matches the max controls because both
		/// are always given the same unit id together when ranges are displayed.
		/// </summary>
		ArrayOfAnyType<ColorChannel, IUnitId> BitmapManagedReferenceUnitId {
			get {
				ArrayOfAnyType<ColorChannel, IUnitId> unit_ids =
				new ArrayOfAnyType<ColorChannel, IUnitId>();
				unit_ids[ColorChannel.R] = un_RefRangeMinR.UnitId;
				unit_ids[ColorChannel.G] = un_RefRangeMinG.UnitId;
				unit_ids[ColorChannel.B] = un_RefRangeMinB.UnitId;
				return unit_ids;
			}
		}

		/// <summary>
		/// Resolves the same min-control unit ids to unit objects through the current UnitSystem
		/// lookup.
		/// </summary>
		ArrayOfAnyType<ColorChannel, IUnit> BitmapManagedReferenceUnit {
			get {
				IUnitSystem unit_system = UnitSystem;
				ArrayOfAnyType<ColorChannel, IUnit> unit_ids =
				new ArrayOfAnyType<ColorChannel, IUnit>();
				unit_ids[ColorChannel.R] = unit_system[un_RefRangeMinR.UnitId];
				unit_ids[ColorChannel.G] = unit_system[un_RefRangeMinG.UnitId];
				unit_ids[ColorChannel.B] = unit_system[un_RefRangeMinB.UnitId];
				return unit_ids;
			}
		}

		private void UpdateReferenceRangeDisplayedFromBitmapManaged() {

			// image_info stays null when there is no reference bitmap or its info is not valid;
			// the empty arrays that follow then make every channel fall back to the defaults
			// below.
			ImageInfo image_info = (BitmapManagedReference_.IsNotNullOrEmpty() && BitmapManagedReference_.ImageContext.ImageInfo.IsNotNullAndValid()) ? (BitmapManagedReference_.ImageContext.ImageInfo) : (null);
			ArrayOfAnyType<ColorChannel, IUnitId> unit_ids = (image_info != null) ? (image_info.UnitId) : (new ArrayOfAnyType<ColorChannel, IUnitId>());
			ArrayOfAnyType<ColorChannel, IRangeScalar> ranges = (image_info != null) ? (image_info.Range) : (new ArrayOfAnyType<ColorChannel, IRangeScalar>());

			ColorChannel[] color_channels = ColorsRGB.RGB.ToColorChannels();

			foreach (ColorChannel Clrix in color_channels) {

				ArrayOfAnyType<RangeScalar.Values, UnitNumberWinCtrl> number_win_ctrls = un_RefRange[Clrix];

				IRangeScalar rangex = ranges[Clrix];
				IUnitId unit_idx = unit_ids[Clrix];

				UnitNumberWinCtrl number_win_ctrl_min = number_win_ctrls[RangeScalar.Values.min];
				UnitNumberWinCtrl number_win_ctrl_max = number_win_ctrls[RangeScalar.Values.max];

				// Missing entries fall back to the ColorChannel unit and the 0..1 range, so the
				// controls always show something usable.
				if (ReferenceEquals(unit_idx, null)) unit_idx = UnitId.ColorChannel;
				if (ReferenceEquals(rangex, null)) rangex = RangeScalar.Zero2One;

				number_win_ctrl_min.UnitId = unit_idx;
				number_win_ctrl_max.UnitId = unit_idx;
				// The min control accepts any value, while the max control is limited to zero or
				// above; limits are set before the values are written.
				number_win_ctrl_min.ValueRange = RangeScalar.NegInf2PosInf;
				number_win_ctrl_max.ValueRange = RangeScalar.Zero2PosInf;
				number_win_ctrl_min.Value = rangex.Min;
				number_win_ctrl_max.Value = rangex.Max;
			}
		}

		private void UpdateReferenceRangeDisplayedToBitmapManaged() {

			if (BitmapManagedReference_.IsNotNullOrEmpty() &&
					BitmapManagedReference_.ImageContext.ImageInfo.IsNotNullAndValid()
				)
			{
				// Works on a clone of the image context and assigns it back whole, so the change
				// reaches the bitmap through its ImageContext setter rather than by editing the
				// shared object.
				ImageContext image_context = BitmapManagedReference_.ImageContext.CloneSmart();
				ArrayOfAnyType<ColorChannel, IRangeScalar> ranges = BitmapManagedReferenceRangeUserDef;
				ArrayOfAnyType<ColorChannel, IUnit> units = BitmapManagedReferenceUnit;

				image_context.ImageInfo.Range = ranges;
				BitmapManagedReference_.ImageContext = image_context;

				// Channels are concatenated without separators, e.g. "Reference range updated:
				// R=...G=...B=...." with each range formatted in its channel's standard unit.
				ProgressStatusRequest(
					"Reference range updated: " +
					"R=" + RangeScalar.ToStringConverter(ranges[ColorChannel.R], units[ColorChannel.R].Standard) +
					"G=" + RangeScalar.ToStringConverter(ranges[ColorChannel.G], units[ColorChannel.G].Standard) +
					"B=" + RangeScalar.ToStringConverter(ranges[ColorChannel.B], units[ColorChannel.B].Standard) +
					"."
				);

				// The projected registrant depends on the reference range, so a new projection is
				// requested.
				InvalidateBitmapManagedRegistrantProjected();
			}
		}

		/// <summary>
		/// Restores all six controls from the original ranges, then pushes them back to the
		/// reference bitmap; that push does nothing when no valid reference is present.
		/// </summary>
		private void ResetBitmapManagedReferenceRangeUserDef() {

			IRangeScalar range = BitmapManagedReferenceRangeOrg[ColorChannel.R];

			un_RefRangeMinR.Value = range.Min;
			un_RefRangeMaxR.Value = range.Max;

			range = BitmapManagedReferenceRangeOrg[ColorChannel.G];

			un_RefRangeMinG.Value = range.Min;
			un_RefRangeMaxG.Value = range.Max;

			range = BitmapManagedReferenceRangeOrg[ColorChannel.B];

			un_RefRangeMinB.Value = range.Min;
			un_RefRangeMaxB.Value = range.Max;

			UpdateReferenceRangeDisplayedToBitmapManaged();
		}

		/// <summary>
		/// Forces an immediate projection only when both bitmaps are present; otherwise it reports
		/// a status message and leaves the pending state alone.
		/// </summary>
		public void UpdateBitmapManagedRegistrantProjectedNow() {
			if (BitmapManagedReference_.IsNotNullOrEmpty() && BitmapManagedRegistrant_.IsNotNullOrEmpty()) {
				eds_UpdateProjection.ValidateNow();
				ProgressStatusRequest("Registrant projection update initiated.");
			} else ProgressStatusRequest("Data incomplete, unable to update registrant projection.");
		}

		/// <summary>
		/// With ResetTime true, any pending invalidation is voided before a new one is raised; with
		/// false this behaves like the parameterless overload.
		/// </summary>
		public void InvalidateBitmapManagedRegistrantProjected(bool ResetTime) {
			if (ResetTime)
				eds_UpdateProjection.VoidInvalidation();
			eds_UpdateProjection.Invalidate();
		}

		public void InvalidateBitmapManagedRegistrantProjected() {
			eds_UpdateProjection.Invalidate();
		}

		public void VoidInvalidationBitmapManagedRegistrantProjected() {
			eds_UpdateProjection.VoidInvalidation();
		}

		void UpdateBitmapManagedRegistrantProjected() {

			// A paused control returns silently, without a status message, so the pending request
			// is not reported.
			if (Pause) return;

			// Verify.

			try {

				if (BitmapManagedRegistrant_.IsNullOrEmpty()) {
					ProgressStatusRequest("Registrant bitmap not assigned.");
					return;
				}

				if (BitmapManagedReference_.IsNullOrEmpty()) {
					ProgressStatusRequest("Reference bitmap not assigned.");
					return;
				}

				// Invoke event.

				if (BitmapManagedRegistrantProjectedEventInvoking != null) {
					// The same args object is reused for every run, so Cancel is cleared first;
					// any handler that sets it aborts the projection before any work is done.
					BitmapManagedRegistrantProjectedEventInvokingArgs.Cancel = false;
					BitmapManagedRegistrantProjectedEventInvoking(this, BitmapManagedRegistrantProjectedEventInvokingArgs);
					if (BitmapManagedRegistrantProjectedEventInvokingArgs.Cancel) return;
				}

				// Create aliases.

				IBitmapF bmpF_ = BitmapManagedRegistrant_BitmapF.CloneSmart();
				// A target bitmap is allocated only when projected updates are active, at the
				// projected bitmap's current size and resolution; otherwise bmpF stays null and is
				// never used.
				IBitmapF bmpF = (BitmapManagedRegistrantProjected_UpdateActive) ? (new BitmapFloatARGB(BitmapManagedRegistrantProjected_.Size, BitmapManagedRegistrantProjected_.Resolution)) : (null);

				// Region of exclusion frames.

				BitmapRegionSelector[] frames_excl = (BitmapManagedRegistrant_.IsNotNullOrEmpty()) ? ((~BitmapManagedRegistrant_.Frames).Filter(BitmapRegionSelector.RegionTypes.RegionOfExclusion)) : (null);

				// Characteristics.

				VoidInvalidationBitmapManagedRegistrantProjected();
				// The projection system cf_pro composes a pure scaling by the
				// registrant-to-reference resolution ratio with the registration coordinate
				// system.
				PointF sizef = ir_Registrator.StretchFactorResolutionRegistrantVsReference;
				CoordinateSystemF cf_reg = ir_Registrator.CoordinateSystemRegistration;
				CoordinateSystemF cf_pro = (new CoordinateSystemF(sizef, .0F)).Composite(ir_Registrator.CoordinateSystemRegistration);

				// A null or non-regular system cannot map pixels, so the run stops with a status
				// message and nothing is committed.
				if (!cf_pro.IsNotNullAndRegular()) {
					ProgressStatusRequest("Coordinate system cannot be null or non-regular, " + cf_pro + ".");
					return;
				}

				PointF pointf = new PointF(.0F, .0F);
				PointF pos0org_reg = cf_reg.ToOrg(pointf).Multiply(sizef);
				PointF pos0org_pro = cf_pro.ToOrg(pointf);

				PointF pos0org_reg_pos0org_pro = pos0org_reg.Subtract(pos0org_pro);

				RectangleF rectf_proj_4corners = BitmapManagedRegistrant_BitmapF.Size.ToRectangle();
				PointF ptf_proj_center = rectf_proj_4corners.MiddleCenter();

				PointF[] proj_ptf = cf_pro.ToOrg(rectf_proj_4corners.Points());
				PointF ptf_proj_4c_abs = cf_pro.ToOrg(ptf_proj_center);
				RectangleF rectf_proj_envelope = cf_pro.ToOrgEnvelope(rectf_proj_4corners);
				RectangleF rectf_ref_abs = BitmapManagedReference_BitmapF.Size.ToSizeF().ToRectangleF();

				RectangleF rectf_comm_envelope_img = rectf_ref_abs.Restrict(rectf_proj_envelope);

				// Projection.

				if (BitmapManagedRegistrantProjected_UpdateActive) {

					// Only the resampling itself is timed; the elapsed span is kept in
					// ts_RegistrantUpdate.
					DateTime tmUpdateActivation = DateTime.Now;

					// Resamples a clone of the registrant through cf_pro using the selected
					// interpolation mode, so the registrant's own bitmap is left untouched.
					bmpF.Assign(bmpF_, cf_pro, BitmapInterpolationMode);

					ts_RegistrantUpdate = DateTime.Now.Subtract(tmUpdateActivation);
				}

				// Merge onto main control thread.
				InvokeSmart(new EventHandler(delegate (object ss, EventArgs ee) {

					// Commit projection.

					if (BitmapManagedRegistrantProjected_UpdateActive) {
						// Both the ARGB field and the projected bitmap receive the same bitmap
						// object built above.
						BitmapManagedRegistrantProjected_BitmapF_ARGB = bmpF;
						BitmapManagedRegistrantProjected_.BitmapF = bmpF;
						if (BitmapManagedRegistrantProjected_ProgressStatusRequest) {
							ProgressStatusRequest("" +
								"Registrant projected at " + ImageToolBase.ToStringConverter_Size(bmpF.Size) +
								" using coordinate system '" + ImageRegistrationWinCtrl.ToStringConverter_CoordinateSystemF(cf_pro) +
								"' and ' " + BitmapInterpolationMode.DisplayName() + "' interpolation.");
						}
					}

					// Upated rest.

					pt_FiducialOffset.ValueEnvelope = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.WinCtrlOffset.ValueEnvelope;
					// The fiducial offset control copies the envelope and DPI of the registrant
					// view's offset control before the fiducial offset is recomputed.
					pt_FiducialOffset.ResolutionDpi = ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.WinCtrlOffset.ResolutionDpi;
					xxx_RegistrantUpdate_Update();
					UpdateFiducialOffset();
					// Color matrices are recomputed only for modes that report frame dependence,
					// since the other modes read whole-bitmap color ranges.
					if (ColorMatrixMode.IsFrameDependent()) InvalidateColorMatrix();

					// Invoke event.

					if (BitmapManagedRegistrantProjectedEventInvoked != null) BitmapManagedRegistrantProjectedEventInvoked(this, EventArgs.Empty);
					// Both notifications fire on the control thread, after the projection and
					// dependent displays have been updated.
					if (BitmapManagedRegistrantProjectionDataChanged != null) BitmapManagedRegistrantProjectionDataChanged(this, EventArgs.Empty);
				})); // Main control thread delegate.
			}
			catch (Exception exc) { // This needs to be caught in case the registration window is already closed.
				// Errors are reported through ExceptionRequest and not rethrown, so a failed run
				// leaves the previous projection in place.
				ExceptionRequest("BitmapRegistrationWinCtrl.UpdateBitmapManagedRegistrantProjected: Exception updating registrant image projected.", exc);
			}
		}

		/// <summary>
		/// Raised before each projection with cancelable args; the Invoked event follows only after
		/// a committed run.
		/// </summary>
		public event CancelEventHandler BitmapManagedRegistrantProjectedEventInvoking;
		public event EventHandler BitmapManagedRegistrantProjectedEventInvoked;

		// Menu Tools (management):

		void UpdateBitmapPathSelector() {
			// The item is fetched the same way in both branches, so showing inserts it and hiding
			// removes it from the registrant tool strip.
			ToolStripItem bitmap_path_selector = ToolStripItemBitmapPathSelector(ToolStripMenuItemIconSize);
			if (ShowBitmapPathSelector) {
				xxx_BitmapPathSelector_Update();
				// The selector goes right after the first item whose Tag is the string "Frame".
				int index = ir_Registrator.ToolStripRegistrant.Items.ToArray().IndexOfFirst((tsix) => ("Frame".CompareTo(tsix.Tag as string) == 0)) + 1;
				ir_Registrator.ToolStripRegistrant.Items.Insert(index, bitmap_path_selector);
				// The item is also added to, or removed from, the registrant's exclusive-check
				// manager, keeping that list in step with the tool strip.
				ir_Registrator.ToolStripCheckExclusiveManagerRegistrant.Items_Add(bitmap_path_selector);
			}
			else {
				ir_Registrator.ToolStripRegistrant.Items.Remove(bitmap_path_selector);
				ir_Registrator.ToolStripCheckExclusiveManagerRegistrant.Items_Remove(bitmap_path_selector);
			}
		}

		/// <summary>
		/// Detaches every fiducial selector and the isocenter from the view and unhooks the
		/// isocenter handlers, so a later re-enable subscribes each handler once.
		/// </summary>
		void DisableFiducialIsocrossEdit() {
			BitmapManagedRegistrantFiducials.Iterate((bpsx) => {
				bpsx.PointDraggingAllowed = false;
				bpsx.ClientControl = null;
				bpsx.ClientControlWithCoordinateTransition = false;
			});
			if (BitmapManagedReferenceIsocenter != null) {
				BitmapManagedReferenceIsocenter.PointDraggingAllowed = false;
				BitmapManagedReferenceIsocenter.ClientControl = null;
				BitmapManagedReferenceIsocenter.IsPointDraggingChanged -= BitmapManagedReferenceIsocenter_IsPointDraggingChanged;
				BitmapManagedReferenceIsocenter.PointChanged -= BitmapManagedReferenceIsocenter_PointChanged;
			}
		}

		void UpdateFiducialCoordinateTransition() {
			ICoordinateTransitionF coordinate_transition =
				new CoordinateTransitionFromCoordinateSystem(ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemWithStretchImageRelative, PointF.Empty, ImageRegistrationWinCtrl.StretchFactorResolutionRegistrantVsReference).Inverse;
			BitmapManagedRegistrantFiducials.Iterate((bpsx) => bpsx.CoordinateTransition = coordinate_transition);
		}

		void UpdateFiducialIsocrossEdit() {
			BitmapPointSelector refBitmapManagedReferenceIsocross = BitmapManagedReferenceIsocenter;
			BitmapPointSelector[] refBitmapManagedRegistrantFiducials = BitmapManagedRegistrantFiducials;
			ImageAreaControl ClientControl = ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ClientControl;
			// Everything is disabled first and then re-enabled for the current mode, so switching
			// modes never leaves stale attachments or duplicate handlers.
			DisableFiducialIsocrossEdit();
			// While editing, the registrant view's own mouse handling is turned off so drags go to
			// the selectors.
			ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant_MouseEventHandlingPermitted = !this.FiducialIsocrossEditing;
			if (ClientControl != null) {
				// The client control is connected only for fiducial editing; isocenter editing and
				// the idle state disconnect it.
				if (this.FiducialIsocrossEditing && FiducialEditMode == FiducialEditModes.Fiducials) ClientControlConnect();
				else ClientControlDisconnect();
			}
			if (this.FiducialIsocrossEditing)
				switch (FiducialEditMode) {
					case FiducialEditModes.Fiducials:
						// Fiducials need the current view transition before attaching, because
						// they draw and drag through it.
						UpdateFiducialCoordinateTransition();
						refBitmapManagedRegistrantFiducials.Iterate((bpsx) => {
							bpsx.ClientControlWithCoordinateTransition = true;
							bpsx.ClientControl = ClientControl;
						});
						break;
					case FiducialEditModes.IsoCenter:
						if (refBitmapManagedReferenceIsocross != null) {
							refBitmapManagedReferenceIsocross.PointDraggingAllowed = true;
							// The isocenter may be dragged outside the frame and scales with the
							// overlay stretch factor.
							refBitmapManagedReferenceIsocross.CursorControlInFrameOnly = false;
							refBitmapManagedReferenceIsocross.ClientControl = ClientControl;
							refBitmapManagedReferenceIsocross.StretchFactor = ImageRegistrationWinCtrl.StretchFactorOverlay;
							refBitmapManagedReferenceIsocross.IsPointDraggingChanged += BitmapManagedReferenceIsocenter_IsPointDraggingChanged;
							refBitmapManagedReferenceIsocross.PointChanged += BitmapManagedReferenceIsocenter_PointChanged;
						}
						break;
				}
		}

		void InvalidateColorMatrix() {
			es_ColorMatrix.Invalidate();
		}

		/// <summary>
		/// Sets the base matrix of the registrant view and the overlay matrix of the reference view
		/// according to the given mode.
		/// </summary>
		void UpdateColorMatrix(ColorMatrixModes ColorMatrixMode) {

			BitmapManaged refBitmapManagedReference = BitmapManagedReference;
			BitmapManaged refBitmapManagedRegistrant = BitmapManagedRegistrant;
			BitmapRegionSelector frame = BitmapManagedReferenceSelectionFrame;

			// The frame is the selected reference frame, else the first inclusion-only or general
			// frame of the reference, else of the registrant.
			if (frame == null && refBitmapManagedReference.IsNotNullOrEmpty()) frame = refBitmapManagedReference.Frames.First((brsx) => (brsx.RegionType == BitmapRegionSelector.RegionTypes.InclusionOnly) || (brsx.RegionType == BitmapRegionSelector.RegionTypes.General));
			if (frame == null && refBitmapManagedRegistrant.IsNotNullOrEmpty()) frame = refBitmapManagedRegistrant.Frames.First((brsx) => (brsx.RegionType == BitmapRegionSelector.RegionTypes.InclusionOnly) || (brsx.RegionType == BitmapRegionSelector.RegionTypes.General));
			CoordinateSystemF coordinate_system = CoordinateSystemRegistrationDisplayed;

			switch (ColorMatrixMode) {

				case ColorMatrixModes.MaximumContrast:
					// Full-spread matrices stretch each bitmap's own color range; a missing bitmap
					// gets a new ColorMatrix, which is the identity.
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = (refBitmapManagedRegistrant.IsNotNullOrEmpty()) ? (refBitmapManagedRegistrant.ColorRange.ToColorMatrixFullSpread()) : (new ColorMatrix());
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBaseOverlay = (refBitmapManagedReference.IsNotNullOrEmpty()) ? (refBitmapManagedReference.ColorRange.ToColorMatrixFullSpread()) : (new ColorMatrix());
					break;

				case ColorMatrixModes.MaximumContrastRegistrantInverted:
					// Only the registrant's matrix is inverted; the reference overlay is the same
					// as in plain maximum contrast.
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = (refBitmapManagedRegistrant.IsNotNullOrEmpty()) ? (refBitmapManagedRegistrant.ColorRange.ToColorMatrixFullSpread().ColorsInverted()) : (new ColorMatrix());
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBaseOverlay = (refBitmapManagedReference.IsNotNullOrEmpty()) ? (refBitmapManagedReference.ColorRange.ToColorMatrixFullSpread()) : (new ColorMatrix());
					break;

				case ColorMatrixModes.MaximumContrastFrame:
					// Without a frame the frame mode falls back to whole-bitmap maximum contrast.
					if (frame == null) goto case ColorMatrixModes.MaximumContrast;
					// The frame is given in reference coordinates, so the registrant's copy is
					// mapped through the displayed registration system's envelope before measuring
					// its color range.
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = (refBitmapManagedRegistrant.IsNotNullOrEmpty()) ? (refBitmapManagedRegistrant.ColorRangeOf(new BitmapRegionSelector(frame) { Frame = coordinate_system.FromOrgEnvelope(frame.Frame) }).ToColorMatrixFullSpread()) : (new ColorMatrix());
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBaseOverlay = (refBitmapManagedReference.IsNotNullOrEmpty()) ? (refBitmapManagedReference.ColorRangeOf(frame).ToColorMatrixFullSpread()) : (new ColorMatrix());
					break;

				case ColorMatrixModes.MaximumContrastFrameRegistrantInverted:
					// Without a frame this falls back to the inverted whole-bitmap mode.
					if (frame == null) goto case ColorMatrixModes.MaximumContrastRegistrantInverted;
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = (refBitmapManagedRegistrant.IsNotNullOrEmpty()) ? (refBitmapManagedRegistrant.ColorRangeOf(new BitmapRegionSelector(frame) { Frame = coordinate_system.FromOrgEnvelope(frame.Frame) }).ToColorMatrixFullSpread().ColorsInverted()) : (new ColorMatrix());
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBaseOverlay = (refBitmapManagedReference.IsNotNullOrEmpty()) ? (refBitmapManagedReference.ColorRangeOf(frame).ToColorMatrixFullSpread()) : (new ColorMatrix());
					break;

				// Any other mode resets both views to identity matrices.
				default:
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Registrant.ColorMatrixBase = new ColorMatrix();
					ImageRegistrationWinCtrl.ImageAreaWithAxisWinCtrl_Reference.ColorMatrixBaseOverlay = new ColorMatrix();
					break;
			}
		}

	} // End class.

}
