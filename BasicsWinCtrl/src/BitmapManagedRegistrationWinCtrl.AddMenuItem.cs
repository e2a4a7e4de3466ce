/*
 * Builds the Windows Forms menu entries of the bitmap registration control for registrant updates,
 * bitmap interpolation, tool visibility and fiducial fitting. Each public method adds items to a
 * collection the caller passes in and returns how many items that collection grew by, so the
 * caller can track positions in a shared menu. Items come from ToolStripMenuItemNew. Their checked
 * state is read from the control's properties when the menu is built, while their click handlers
 * write those properties or start fits when clicked, so a menu shows the state from the moment it
 * was built. The fiducial menu picks its sections from FiducialFitType and from fit availability
 * computed from the current registrant and reference bitmaps.
 */
using Basics;
namespace BasicsWinCtrl
{
    /// <summary>
    /// Windows forms control for bitmap managed registration
    /// </summary>
    public partial class BitmapManagedRegistrationWinCtrl
    {
        /// <summary>
        /// Adds an immediate "update projection" command, a separator and one selectable entry per
        /// EventDoubleSynchronizerValidationModes value that sets
        /// BitmapManagedRegistrantProjectedUpdateMode.
        /// </summary>
        public int AddMenuItem_RegistrantUpdate(System.Windows.Forms.ToolStripItemCollection tsic)
        {
            // Count before adding; the return value is the difference, so the separator counts
            // too, e.g. three enum values give 1 + 1 + 3 = 5.
            int tsici = tsic.Count;

            tsic.Add
            (
                ToolStripMenuItemNew
                (
                    Resources.Icons.PreDef.New1Blue.ToBitmap(ToolStripMenuItemIconSize),
                    "Update registrant projection now",
                    (ss, ee) => UpdateBitmapManagedRegistrantProjectedNow()
                )
            );

            tsic.SeparatorAdd();

            // One entry per value in the order Enum.GetValues returns them; the entry whose value
            // equals the current mode at build time is shown checked, and each click handler
            // assigns its own captured value mx.
            tsic.AddTo
            (
                (System.Enum.GetValues(typeof(Basics.EventDoubleSynchronizerValidationModes)) as Basics.EventDoubleSynchronizerValidationModes[]).Convert<Basics.EventDoubleSynchronizerValidationModes, System.Windows.Forms.ToolStripMenuItem>
                (
                    mx => ToolStripMenuItemNew
                    (
                        mx.ToImage(ToolStripMenuItemIconSize),
                        mx.DisplayName(),
                        (ss, ee) => BitmapManagedRegistrantProjectedUpdateMode = mx,
                        BitmapManagedRegistrantProjectedUpdateMode == mx,
                        true,
                        BitmapManagedRegistrantProjectedUpdateModeDisplayName(mx)
                    )
                )
            );

            return tsic.Count - tsici;
        }// AddMenuItem_RegistrantUpdate (.)


        /// <summary>
        /// Adds one selectable entry per interpolation mode, each setting BitmapInterpolationMode,
        /// and returns the number of entries added.
        /// </summary>
        public int AddMenuItem_BitmapInterpolationMode(System.Windows.Forms.ToolStripItemCollection tsic)
        {
            int tsici = tsic.Count;

            // Modes whose ToMethodF() is null are filtered out, so they never appear and cannot be
            // chosen from this menu.
            tsic.AddTo
            (
                (System.Enum.GetValues(typeof(BitmapInterpolationMode)) as BitmapInterpolationMode[]).Filter<BitmapInterpolationMode>(mx => mx.ToMethodF() != null).Convert<BitmapInterpolationMode, System.Windows.Forms.ToolStripMenuItem>
                (
                    mx => ToolStripMenuItemNew
                    (
                        mx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                        mx.DisplayName().CapitalizeFirst() + " bitmap interpolation",
                        (ss, ee) => BitmapInterpolationMode = mx,
                        BitmapInterpolationMode == mx,
                        true,
                        mx.ToolTipText()
                    )
                )
            );

            return tsic.Count - tsici;
        } // AddMenuItem_BitmapInterpolationMode (..)


        /// <summary>
        /// Inserts visibility toggles for the reference range and fiducial offset tools starting at
        /// pos, but only for the tool groups whose user-changeable flag is set; returns the number
        /// of inserted items, which is zero when both flags are off.
        /// </summary>
        public int AddMenuItem_ShowTools
        (
            System.Windows.Forms.ToolStripItemCollection tsic,
            int pos
        )
        {
            int tsici = tsic.Count;
            // Clamps pos into [0, Count] so Insert cannot go out of range, e.g. with 10 items pos
            // -3 becomes 0 and pos 50 becomes 10.
            pos = System.Math.Max(0, System.Math.Min(tsici, pos));

            // Range minimum, range maximum and same-for-all-channels toggles, inserted in this
            // order because pos is post-incremented after each insert.
            if (this.ToolShowRefRangeUserChangeable)
            {
                // Each handler calls ShowTools with the current values of all four flags, read
                // when clicked, and negates only its own, so the other tools keep their
                // visibility.
                tsic.Insert
                (
                    pos++,
                    ToolStripMenuItemNew
                    (
                        Resources.Icons.PreDef.RangeScalarMin.ToBitmap(ToolStripMenuItemIconSize),
                        "Range minimum of reference image",
                        (ss, ee) => ShowTools(!ShowRefRangeMin, ShowRefRangeMax, ShowRefRangeSameRGB, ShowFiducialOffset),
                        this.ShowRefRangeMin
                    )
                );

                tsic.Insert
                (
                    pos++,
                    ToolStripMenuItemNew
                    (
                        Resources.Icons.PreDef.RangeScalarMax.ToBitmap(ToolStripMenuItemIconSize),
                        "Range maximum of reference image",
                        (ss, ee) => ShowTools(this.ShowRefRangeMin, !ShowRefRangeMax, this.ShowRefRangeSameRGB, this.ShowFiducialOffset),
                        this.ShowRefRangeMax
                    )
                );

                tsic.Insert
                (
                    pos++,
                    ToolStripMenuItemNew
                    (
                        "Reference range same for all color channels",
                        (ss, ee) => ShowTools(this.ShowRefRangeMin, this.ShowRefRangeMax, !this.ShowRefRangeSameRGB, this.ShowFiducialOffset),
                        this.ShowRefRangeSameRGB
                    )
                );

                // The separator goes directly after the three range items, so it divides them from
                // the fiducial offset toggle that may follow.
                tsic.SeparatorAdd(pos++);
            }// if (flag) 

            // The fiducial offset toggle is inserted at the advanced pos, after the range block
            // when that block was added, otherwise at the clamped start.
            if (this.ToolShowFiducialOffsetUserChangeable)
            {
                tsic.Insert
                (
                    pos++,
                    ToolStripMenuItemNew
                    (
                        "Fiducial offset",
                        (ss, ee) => ShowTools(this.ShowRefRangeMin, this.ShowRefRangeMax, this.ShowRefRangeSameRGB, !this.ShowFiducialOffset),
                        this.ShowFiducialOffset
                    )
                );
            }// if (flag)

            // Counts only what was inserted here, whatever was in the collection before.
            return tsic.Count - tsici;
        } // AddMenuItem_ShowTools (...)


        /// <summary>
        /// Builds the fiducial menu from sections chosen by FiducialFitType. With AutoSwitch, each
        /// section is shown when the current bitmaps allow its fit, so several sections may appear
        /// together. Then it adds the fit type chooser, the display toggles and, for pattern fits,
        /// the unit chooser. Returns the number of items added.
        /// </summary>
        public int AddMenuItem_Fiducials(System.Windows.Forms.ToolStripItemCollection tsic)
        {
            if (true)
            {
                int tsici = tsic.Count;

                // When the registrator's coordinate system is not changeable, the fit commands and
                // auto fit submenus below are disabled rather than hidden.
                bool flagCoordinateSystemChangeable = ir_Registrator.CoordinateSystemChangeable;
                // Fit modes other than None; used both for the direct fit commands and for
                // choosing FiducialFitMode.
                FiducialFitModes[] fimxA = (System.Enum.GetValues(typeof(FiducialFitModes)) as FiducialFitModes[]).Remove(FiducialFitModes.None);
                FiducialAutoFitModes[] fafmxA = System.Enum.GetValues(typeof(FiducialAutoFitModes)) as FiducialAutoFitModes[];

                BitmapPointSelector[] bpsra_Registrant = BitmapManagedRegistrantFiducials, bpsra_Reference = BitmapManagedReferenceFiducials;
                // Counts of the registrant's fiducials by orientation; IsApplicable uses them to
                // enable only the fit modes that can be computed from these points.
                int RegistrantFiducialsHorizontalCount = bpsra_Registrant.Count(bpsx => bpsx.PointType.IsHorizontal());
                int RegistrantFiducialsVerticalCount = bpsra_Registrant.Count(bpsx => bpsx.PointType.IsVertical());
                int RegistrantFiducialsGeneralCount = bpsra_Registrant.Count(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialGeneral);

                // Patterns are built from both bitmaps; pattern fit counts as available only when
                // the registrant pattern can be registered to the reference pattern.
                RegistrationFiducialPattern fp_Registrant = new RegistrationFiducialPattern(); fp_Registrant.Assign(BitmapManagedRegistrant);
                RegistrationFiducialPattern fp_Reference = new RegistrationFiducialPattern(); fp_Reference.Assign(BitmapManagedReference);
                bool flagPatternFitAvailable = fp_Registrant.RegistrationPossibleTo(fp_Reference);

                // Registrant template only for a non-empty registrant; its isocenter is one of the
                // conditions for the isocenter pattern fit.
                RegistrationTemplate rt_Registrant = BitmapManagedRegistrant.IsNotNullOrEmpty() ? BitmapManagedRegistrant.RegistrationTemplate : null;
                // A non-null bitmap without an isocenter fiducial yields null here.
                BitmapPointSelector bps_Reference = BitmapManagedReference.IsNotNull() ? BitmapManagedReference.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : null;
                // Registrant isocenter, looked up the same way as the reference one above.
                BitmapPointSelector bps_Registrant = BitmapManagedRegistrant.IsNotNull() ? BitmapManagedRegistrant.Fiducials.First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : null;
                // Isocenter pattern fit needs a registrant template isocenter plus a reference
                // isocenter fiducial; plain isocenter fit needs isocenter fiducials in both
                // bitmaps.
                bool flagIsocenterPatternFitAvailable = rt_Registrant != null && rt_Registrant.IsoCenter != null && bps_Reference != null;
                bool flagIsocenterFitAvailable = bps_Registrant != null && bps_Reference != null;

                // Makes sure only one auto fit submenu is added even when several sections apply;
                // the first applicable section adds its own variant and later ones skip it.
                bool flag_AddedSurrogateForFiducialFitMode = false;

                // Fiducial fit section; with AutoSwitch it stands in for the pattern section,
                // because the two AutoSwitch conditions exclude each other.
                if (FiducialFitType == FiducialFitTypes.None || (FiducialFitType == FiducialFitTypes.AutoSwitch && !flagPatternFitAvailable))
                {
                    // Built with every fit mode first; its first entry is then moved to the top
                    // level below.
                    var tsmiFiducialFitOthers = ToolStripMenuItemNew("Other fiducial fits");
                    tsmiFiducialFitOthers.Enabled = flagCoordinateSystemChangeable;
                    // A mode is enabled only when both bitmaps are non-empty and the registrant's
                    // fiducial counts make it applicable.
                    tsmiFiducialFitOthers.AddTo
                    (
                        fimxA
                        .Remove(FiducialFitModes.None)
                        .Convert<FiducialFitModes, System.Windows.Forms.ToolStripMenuItem>
                        (
                            ffmx => ToolStripMenuItemNew
                            (
                                ffmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                                ffmx.DisplayName(),
                                (ss, ee) =>
                                {
                                    // Runs the fit first, then raises
                                    // FiducialFitToIsocenterInvokedByUser with the chosen mode so
                                    // listeners learn the fit was started from the menu and not by
                                    // code.
                                    FiducialFitToIsocenter(ffmx);
                                    if (FiducialFitToIsocenterInvokedByUser != null) FiducialFitToIsocenterInvokedByUser(this, new Basics.EventArgsWithObj<FiducialFitModes>(ffmx));
                                }
                            ,
                                enabled:
                                    BitmapManagedRegistrant.IsNotNullOrEmpty() && BitmapManagedReference.IsNotNullOrEmpty() &&
                                    ffmx.IsApplicable(RegistrantFiducialsHorizontalCount, RegistrantFiducialsVerticalCount, RegistrantFiducialsGeneralCount),
                                toolTipText: ffmx.Description()
                            )
                        )
                    );

                    // Moves the first mode's item out of the submenu to the top level, so the
                    // first fit mode is a direct command and the rest stay under "Other fiducial
                    // fits".
                    int pos = 0;
                    var tsiFiducialFit = tsmiFiducialFitOthers.DropDownItems[pos];
                    tsmiFiducialFitOthers.DropDownItems.RemoveAt(pos);
                    // The moved item keeps its applicability state and is also disabled when the
                    // coordinate system is not changeable.
                    tsiFiducialFit.Enabled = tsiFiducialFit.Enabled && flagCoordinateSystemChangeable;
                    tsic.Add(tsiFiducialFit);
                    
                    tsic.Add(tsmiFiducialFitOthers);

                    // Always true here, since this is the first section; the flag is set so the
                    // later sections do not add a second auto fit submenu.
                    if (!flag_AddedSurrogateForFiducialFitMode)
                    {
                        flag_AddedSurrogateForFiducialFitMode = true;

                        // The icon shows the current FiducialFitMode.
                        System.Windows.Forms.ToolStripMenuItem tsmiFiducialFitSurrogate = ToolStripMenuItemNew(FiducialFitMode.ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Fiducial auto fit");
                        tsmiFiducialFitSurrogate.Enabled = flagCoordinateSystemChangeable;
                        tsic.Add(tsmiFiducialFitSurrogate);

                        // Selectable fit modes set FiducialFitMode, then after a separator the
                        // auto fit modes set FiducialAutoFitMode; checked marks reflect values at
                        // build time.
                        tsmiFiducialFitSurrogate.AddTo
                        (
                            fimxA.Convert<FiducialFitModes, System.Windows.Forms.ToolStripMenuItem>
                            (
                                ffmx => ToolStripMenuItemNew
                                (
                                    ffmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                                    ffmx.DisplayName(),
                                    (ss, ee) => FiducialFitMode = ffmx,
                                    FiducialFitMode == ffmx,
                                    true,
                                    ffmx.Description()
                                )
                            )
                        );

                        tsmiFiducialFitSurrogate.DropDownItems.SeparatorAdd();

                        tsmiFiducialFitSurrogate.AddTo
                        (
                            fafmxA.Convert<FiducialAutoFitModes, System.Windows.Forms.ToolStripMenuItem>
                            (
                                fafmx => ToolStripMenuItemNew
                                (
                                    fafmx.ToIconBitmap(ToolStripMenuItemIconSize),
                                    fafmx.DisplayName(),
                                    (ss, ee) => FiducialAutoFitMode = fafmx,
                                    FiducialAutoFitMode == fafmx,
                                    true,
                                    fafmx.Description()
                                )
                            )
                        );
                    }// if (!flag_AddedSurrogateForFiducialFitMode)

                    // Each section ends with a separator; any surplus ones are tidied at the end.
                    tsic.SeparatorAdd();
                }// if (FiducialFitType == FiducialFitTypes.None || (FiducialFitType == FiducialFitTypes.AutoSwitch && !flagPatternFitAvailable))
                
                // Pattern section; commands to match the pattern now, choose pattern flipping, set
                // auto match and copy the registrant pattern to the reference.
                if (FiducialFitType == FiducialFitTypes.Pattern || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagPatternFitAvailable))
                {
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            Resources.Icons.PreDef.New1Blue.ToBitmap(ToolStripMenuItemIconSize),
                            "Match fiducial pattern",
                            (ss, ee) => FiducialFitPatternBitmapManagedReference()
                        )
                    );

                    // Submenu with one entry per FlipType value; its icon shows the current
                    // flipping.
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            FiducialPatternFlipping.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                            "Fiducial pattern flipping",
                            (System.Enum.GetValues(typeof(FlipType)) as FlipType[]).Convert<FlipType, System.Windows.Forms.ToolStripMenuItem>
                            (
                                ftx => ToolStripMenuItemNew
                                (
                                    ftx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                                    ftx.DisplayName(),
                                    (ss, ee) => FiducialPatternFlipping = ftx,
                                    FiducialPatternFlipping == ftx
                                )
                            )
                        )
                    );

                    // Reached with the flag unset under AutoSwitch, since the fiducial fit section
                    // above is then skipped.
                    if (!flag_AddedSurrogateForFiducialFitMode)
                    {
                        flag_AddedSurrogateForFiducialFitMode = true;

                        var tsmiSItem = ToolStripMenuItemNew("Fiducial pattern auto match");
                        tsmiSItem.Enabled = flagCoordinateSystemChangeable;
                        tsic.Add(tsmiSItem);

                        tsmiSItem.AddTo
                        (
                            fafmxA.Convert<FiducialAutoFitModes, System.Windows.Forms.ToolStripMenuItem>
                            (
                                fafmx => ToolStripMenuItemNew
                                (
                                    fafmx.ToIconBitmap(ToolStripMenuItemIconSize),
                                    fafmx.DisplayName(),
                                    (ss, ee) => FiducialAutoFitMode = fafmx,
                                    FiducialAutoFitMode == fafmx,
                                    true,
                                    fafmx.Description()
                                )
                            )
                        );
                    }// if (!flag_AddedSurrogateForFiducialFitMode)

                    tsic.SeparatorAdd();

                    // Copies the registrant's used fiducials into the reference bitmap, scaled
                    // into reference coordinates.
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            Resources.Icons.PreDef.Fiducials.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.8f, System.Drawing.ContentAlignment.TopRight).Overlay
                            (
                                Resources.Icons.PreDef.New1.ToBitmap(ToolStripMenuItemIconSize), 0.5f, System.Drawing.ContentAlignment.BottomLeft
                            ),

                            "Replace reference pattern by current client pattern",
                            (ss, ee) =>
                            {
                                // Coordinate system of the registrant view used to convert the
                                // displayed points back to origin coordinates.
                                CoordinateSystemF cs = this.ir_Registrator.ImageAreaWithAxisWinCtrl_Registrant.CoordinateSystemWithStretchImageRelative;

                                // Each copy keeps the original's other data; its point is
                                // converted to origin coordinates, multiplied by the registrant vs
                                // reference resolution factor and divided by the overlay stretch
                                // factor, e.g. origin point (100, 50) with factors 2 and 4 becomes
                                // (50, 25).
                                var bpsa_Registrant = BitmapManagedRegistrantFiducialsUsed.Convert<BitmapPointSelector, BitmapPointSelector>
                                (
                                    bpsx =>
                                        new BitmapPointSelector(bpsx) { Point = cs.ToOrg(bpsx.Point).Multiply(this.ir_Registrator.StretchFactorResolutionRegistrantVsReference).Divide(this.ir_Registrator.StretchFactorOverlay) }
                                );

                                // The reference keeps only its isocenter fiducials; all its other
                                // fiducials are replaced by the copied points.
                                BitmapManagedReference.Fiducials = bpsa_Registrant.Append(BitmapManagedReference.Fiducials.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter));
                                // The count is worded by ToLongString and capitalized; "s" is
                                // added only for counts above one, so zero and one both use the
                                // singular.
                                ProgressStatusRequest(bpsa_Registrant.LengthSafe().ToLongString().CapitalizeFirst() + " fiducial" + "s".If(bpsa_Registrant.LengthSafe() > 1) + " assigned to reference bitmap.");

                                // The view is redrawn and the fiducial offset updated only once
                                // the control is loaded.
                                if (Loaded)
                                {
                                    ir_Registrator.Invalidate(true);
                                    InvokeSmart(new System.EventHandler(UpdateFiducialOffset));
                                }
                            }
                        )
                    );

                    tsic.SeparatorAdd();
                }// if (FiducialFitType == FiducialFitTypes.Pattern || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagPatternFitAvailable))

                // Isocenter pattern section; adds only the auto match submenu, and only when no
                // earlier section added one.
                if (FiducialFitType == FiducialFitTypes.PatternIsocenter || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagIsocenterPatternFitAvailable))
                {
                    if (!flag_AddedSurrogateForFiducialFitMode)
                    {
                        flag_AddedSurrogateForFiducialFitMode = true;

                        var tsmiSItem = ToolStripMenuItemNew("Auto match of fiducial pattern isocenter");
                        tsmiSItem.Enabled = flagCoordinateSystemChangeable;
                        tsic.Add(tsmiSItem);

                        tsmiSItem.AddTo
                            (
                                fafmxA.Convert<FiducialAutoFitModes, System.Windows.Forms.ToolStripMenuItem>
                                (
                                    fafmx => ToolStripMenuItemNew
                                    (
                                        fafmx.ToIconBitmap(ToolStripMenuItemIconSize),
                                        fafmx.DisplayName(),
                                        (ss, ee) => FiducialAutoFitMode = fafmx,
                                        FiducialAutoFitMode == fafmx,
                                        true,
                                        fafmx.Description()
                                    )
                                )
                            );
                    }// if (!flag_AddedSurrogateForFiducialFitMode)

                    tsic.SeparatorAdd();
                }// if (FiducialFitTypes.PatternIsocenter)
                
                // Isocenter offset section; adds the match command, possibly the auto match
                // submenu and the keep-rotation toggle.
                if (FiducialFitType == FiducialFitTypes.IsocenterOffsetAdjustment || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagIsocenterFitAvailable))
                {
                    // Icon combines two isocenter pointer icons at half size in opposite corners.
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmapOverlay(ToolStripMenuItemIconSize, 0.5f, System.Drawing.ContentAlignment.TopRight).Overlay
                            (
                                BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.5f, System.Drawing.ContentAlignment.BottomLeft
                            ),
                            txt_MatchIsocenters,
                            (ss, ee) => FiducialFitIsocenterOffsetOnly()
                        )
                    );

                    if (!flag_AddedSurrogateForFiducialFitMode)
                    {
                        flag_AddedSurrogateForFiducialFitMode = true;

                        var tsmiSItem = ToolStripMenuItemNew("Auto match both isocenters");
                        tsmiSItem.Enabled = flagCoordinateSystemChangeable;
                        tsic.Add(tsmiSItem);

                        tsmiSItem.AddTo
                        (
                            fafmxA.Convert<FiducialAutoFitModes, System.Windows.Forms.ToolStripMenuItem>
                            (
                                fafmx => ToolStripMenuItemNew
                                (
                                    fafmx.ToIconBitmap(ToolStripMenuItemIconSize),
                                    fafmx.DisplayName(),
                                    (ss, ee) => FiducialAutoFitMode = fafmx,
                                    FiducialAutoFitMode == fafmx,
                                    true,
                                    fafmx.Description()
                                )
                            )
                        );
                    }// if (!flag_AddedSurrogateForFiducialFitMode)

                    // Toggles IsocenterOffsetAdjustment_KeepAngle; the tooltip states the value at
                    // build time.
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            Resources.Icons.PreDef.Angle_090p.ToBitmap(ToolStripMenuItemIconSize), "Keep rotation",
                            (ss, ee) => IsocenterOffsetAdjustment_KeepAngle = !IsocenterOffsetAdjustment_KeepAngle,
                            IsocenterOffsetAdjustment_KeepAngle,
                            true,
                            "Flag indicating whether rotation is kept when isocenters are matched.\nIf not enbled rotation angle is set to zero.\n\n" +
                            "Selected: " + (IsocenterOffsetAdjustment_KeepAngle ? "Keep rotation" : "Set to 0")
                        )
                    );
                    tsic.SeparatorAdd();
                }// if (FiducialFitType == FiducialFitTypes.IsocenterOffsetAdjustment || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagIsocenterFitAvailable))

                // Fit type chooser, built whatever sections were shown; PatternIsocenter is
                // removed from the choices, and the parent icon shows the current FiducialFitType.
                tsic.Add
                (
                    ToolStripMenuItemNew
                    (
                        FiducialFitType.ToIconBitmap(ToolStripMenuItemIconSize),
                        txt_RegistrationType,
                        (System.Enum.GetValues(typeof(FiducialFitTypes)) as FiducialFitTypes[]).Remove(FiducialFitTypes.PatternIsocenter).Convert<FiducialFitTypes, System.Windows.Forms.ToolStripMenuItem>
                        (
                        fftx => ToolStripMenuItemNew
                        (
                            fftx.ToIconBitmap(ToolStripMenuItemIconSize),
                            fftx.DisplayName(),
                            (ss, ee) =>
                            {
                                // The switch reads FiducialFitTypeEffective after this assignment,
                                // so the fit that runs follows the effective type and not always
                                // fftx; types without a case run no fit here.
                                FiducialFitType = fftx;
                                switch (FiducialFitTypeEffective)
                                {
                                    case FiducialFitTypes.IsocrossFit: FiducialFitToIsocenter(FiducialFitMode); break;
                                    case FiducialFitTypes.Pattern: FiducialFitPatternBitmapManagedReference(); break;
                                    case FiducialFitTypes.PatternIsocenter: FiducialFitPatternIsocenter(); break;
                                }// switch
                            },
                            FiducialFitType == fftx
                        ))
                    )
                );
                tsic.SeparatorAdd();

                // Toggles whether fiducials are displayed; the tooltip shows the setting when the
                // menu was built.
                tsic.Add
                (
                    ToolStripMenuItemNew
                    (
                        "Show fiducials",
                        (ss, ee) => ShowFiducials = !ShowFiducials,
                        ShowFiducials,
                        true,
                        "Flag indicating whether fiducials are displayed.\n\n" +
                        "Selected: " + (ShowFiducials ? "Show" : "Hide")
                    )
                );
                // Toggles whether a fiducial zero reference is assigned automatically after a fit.
                tsic.Add
                (
                    ToolStripMenuItemNew
                    (
                        "Assign fiducial zero reference after fit",
                        (ss, ee) => AssignFiducialZeroReferenceAfterFit = !AssignFiducialZeroReferenceAfterFit,
                        AssignFiducialZeroReferenceAfterFit,
                        true,
                        "Flag indicating whether fiducial zero reference is automatically assigned after fiducials were fitted.\n\n" +
                        "Selected: " + (AssignFiducialZeroReferenceAfterFit ? "Assign zero reference" : "None")
                    )
                );

                // Same condition as the pattern section, so the unit chooser appears only when
                // pattern matching is offered.
                if (FiducialFitType == FiducialFitTypes.Pattern || (FiducialFitType == FiducialFitTypes.AutoSwitch && flagPatternFitAvailable))
                {
                    tsic.SeparatorAdd();
                    string ToolTipText = "Unit used to scale fiducial coordinates\nThis options is only relevant if registrant and reference have different resolution.\nLength unit is most common setting.";
                    // (AxisUnitModes)(-1000) is the value the "Use chart unit" entry stores; when
                    // it is set, the parent icon shows the registrator's AxisUnitMode with a
                    // red-tinted badge instead of a unit icon.
                    tsic.Add
                    (
                        ToolStripMenuItemNew
                        (
                            FiducialPatternAxisUnitMode == (AxisUnitModes)(-1000)
                             ? ir_Registrator.AxisUnitMode.ToIcon().ToBitmapOverlay(ToolStripMenuItemIconSize, 0.8f, System.Drawing.ContentAlignment.TopRight).Overlay
                             (
                                Resources.Icons.PreDef.New1Blue.ToBitmap(ToolStripMenuItemIconSize).TransformHue(System.Drawing.Color.Blue, System.Drawing.Color.Red), 0.5f, System.Drawing.ContentAlignment.BottomLeft
                             )
                             : FiducialPatternAxisUnitMode.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                            "Pattern matching unit",
                            (System.Enum.GetValues(typeof(AxisUnitModes)) as AxisUnitModes[]).Convert<AxisUnitModes, System.Windows.Forms.ToolStripMenuItem>
                            (
                                aumx => ToolStripMenuItemNew
                                (
                                    aumx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
                                    aumx.DisplayName().CapitalizeFirst(),
                                    (ss, ee) => FiducialPatternAxisUnitMode = aumx,
                                    FiducialPatternAxisUnitMode == aumx,
                                    true,
                                    ToolTipText
                                )
                            )
                            .Append
                            (
                                new System.Windows.Forms.ToolStripMenuItem[]
                                {
                                    ToolStripMenuItemNew
                                    (
                                        Resources.Icons.PreDef.New1Blue.ToBitmap(ToolStripMenuItemIconSize).TransformHue(System.Drawing.Color.Blue, System.Drawing.Color.Red),
                                        "Use chart unit",
                                        (ss, ee) => this.FiducialPatternAxisUnitMode = (AxisUnitModes)(-1000),
                                        FiducialPatternAxisUnitMode == (AxisUnitModes)(-1000),
                                        true,
                                        ToolTipText
                                    )
                                }
                            )
                        )
                    );
                }// if (flag)

                // Every section appends a separator whether or not something follows, so the
                // separators are tidied once here before counting.
                tsic.SeparatorRemoveAllOdds();

                // Count difference measured after the separator pass, so it includes only the
                // separators that remain.
                return tsic.Count - tsici;
            }// if (true)
        }// AddMenuItem_Fiducials (.)


        /// <summary>
        /// Forwards to the three-argument overload with false as the last argument.
        /// </summary>
        public int AddMenuItem_FiducialsSurrogate(System.Windows.Forms.ToolStripItemCollection tsic, int pos)
        {
            return AddMenuItem_FiducialsSurrogate(tsic, pos, false);
        }
    } // partial class BitmapManagedRegistrationWinCtrl
} // namespace 
