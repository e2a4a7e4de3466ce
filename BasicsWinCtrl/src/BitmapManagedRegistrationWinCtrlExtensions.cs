/*
 * Maps the registration control's mode enums (fiducial edit, fit, auto-fit, color matrix and fit
 * type) to display labels, multi-line descriptions with \n breaks, and icons. It also provides two
 * checks: whether a fit mode has enough fiducials, and whether a color mode depends on the
 * selection frame. Each method is a stateless switch over one enum value. The only shared resource
 * is the predefined icon set brought in through the static using of Resources.Icons. Icons are
 * built from those predefined icons at the requested IconSize, sometimes layered, recolored or
 * faded. Enum values without a case fall back to the enum's own text or to a placeholder icon.
 */
namespace BasicsWinCtrl { 
    using System;
    using System.Drawing;
    using static Resources.Icons;
    using static BasicsWinCtrl.BitmapManagedRegistrationWinCtrl;

    /// <summary>
    /// Methods are grouped per enum as label, icon and description, plus the two checks. Adding an
    /// enum member means visiting every switch for that enum, because a missed member silently
    /// takes the default branch instead of failing.
    /// </summary>
    public static class BitmapManagedRegistrationWinCtrlExtensions {

        /// <summary>
        /// Returns the label for an edit mode. A value without a case, including an undefined value
        /// cast to the enum, yields the enum's ToString text: the member name or, for an undefined
        /// value, its number.
        /// </summary>
        public static string DisplayName(this FiducialEditModes Mode) {
            switch (Mode) {
                case FiducialEditModes.Fiducials:
                return "Edit fiducials";
                case FiducialEditModes.IsoCenter:
                return "Edit isocenter";
                default:
                return $"{Mode}";
            }
        }

        /// <summary>
        /// Renders the edit-mode icon at the requested size. Unhandled modes get the predefined
        /// empty icon, so this method never returns null itself.
        /// </summary>
        public static Bitmap ToIconBitmap(this FiducialEditModes Mode, IconSize Size) {
            switch (Mode) {
                case FiducialEditModes.Fiducials:
                    return PreDef.Fiducials.ToBitmap(Size: Size);
                case FiducialEditModes.IsoCenter:
                    return PreDef.PointerStyleCrossCircle.ToBitmap(Size: Size);
                default:
                    return PreDef.Empty.ToBitmap(Size: Size);
            }
        }

        public static string Description(this FiducialEditModes Mode) {
            switch (Mode) {
                case FiducialEditModes.Fiducials:
                    return "Edit registrant fiducials to correlate coordiante system.";
                case FiducialEditModes.IsoCenter:
                    return "Edit reference center cross.";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// Labels each fit mode. None has its own label here, while values outside the six cases
        /// fall back to the enum text.
        /// </summary>
        public static string DisplayName(this FiducialFitModes Mode) {
            switch (Mode) {
                case FiducialFitModes.None:
                    return "Do not fit fiducials";
                case FiducialFitModes.dX:
                    return "Fit fiducials horizontally";
                case FiducialFitModes.dY:
                    return "Fit fiducials vertically";
                case FiducialFitModes.dXdYAlpha0:
                    return "Fit fiducials horizontally and vertically, no rotation";
                case FiducialFitModes.dXdYAlphaConst:
                    return "Fit fiducials horizontally and vertically, keep rotation";
                case FiducialFitModes.dXdYdAlpha:
                    return "Fit fiducials horizontally, vertically and rotationally";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// Unlike the other icon helpers, this returns the predefined Icon object itself rather
        /// than a bitmap rendered at a given size. None reuses the red delete icon. An unmatched
        /// value leaves the switch and reaches the empty icon after it.
        /// </summary>
        public static Icon ToIcon(this FiducialFitModes Mode) {
            switch (Mode) {
                case FiducialFitModes.None:
                    return PreDef.DeleteRed;
                case FiducialFitModes.dX:
                    return PreDef.FiducialFitHorizontal;
                case FiducialFitModes.dY:
                    return PreDef.FiducialFitVertical;
                case FiducialFitModes.dXdYAlpha0:
                    return PreDef.FiducialFitShift;
                case FiducialFitModes.dXdYAlphaConst:
                    return PreDef.FiducialFitShiftRotateConst;
                case FiducialFitModes.dXdYdAlpha:
                    return PreDef.FiducialFitShiftRotate;
            }
            return PreDef.Empty;
        }

        /// <summary>
        /// None returns an empty string rather than the enum text, so a caller showing this
        /// description gets nothing for that mode.
        /// </summary>
        public static string Description(this FiducialFitModes Mode) {
            switch (Mode) {
                case FiducialFitModes.None:
                    return string.Empty;
                case FiducialFitModes.dX:
                    // The "Minimum" lines here match the checks in IsApplicable.
                    return "Horizontal alignment is fitted to match x component of the isocross.\nMinimum: One horizontal fiducial.";
                case FiducialFitModes.dY:
                    return "Vertical alignment is fitted to match y component of the isocross.\nMinimum: One vertical fiducial.";
                case FiducialFitModes.dXdYAlpha0:
                    return "Horizontal and vertical alignment is fitted to match\nx and y component of the isocross, rotationn is reset to none.\nMinimum: One horizontal and one vertical fiducial.";
                case FiducialFitModes.dXdYAlphaConst:
                    return "Horizontal and vertical alignment is fitted to match\nx and y component of the isocross, current rotation is kept.\nMinimum: One horizontal and one vertical fiducial.";
                case FiducialFitModes.dXdYdAlpha:
                    return "Horizontal, vertical and rotational alignment is fitted\nto match x and y component of the isocross.\nMinimum: Three fiducials including one horizontal and one vertical.";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// Checks whether the current fiducial counts suffice for a fit mode. None and any
        /// unhandled value reach the default branch and return false, so None is never reported
        /// applicable. Negative counts are not rejected separately; they simply fail the
        /// greater-than-zero tests.
        /// </summary>
        public static bool IsApplicable(this FiducialFitModes Mode, int HorizontalCount, int VerticalCount, int GeneralCount) {
            switch (Mode) {
                // The dX fit averages the horizontal fiducials and the dY fit the vertical ones
                // (CoordinateSystemRegistrationFromMode), as the description texts say.
                case FiducialFitModes.dX:
                    return HorizontalCount > 0;
                case FiducialFitModes.dY:
                    return VerticalCount > 0;
                // Both two-axis shift modes need at least one fiducial per axis; resetting or
                // keeping the rotation does not change the minimum.
                case FiducialFitModes.dXdYAlpha0:
                case FiducialFitModes.dXdYAlphaConst:
                    return HorizontalCount > 0 && VerticalCount > 0;
                case FiducialFitModes.dXdYdAlpha:
                    // Needs one fiducial of each axis and a total of at least three, counting only
                    // horizontal and vertical fiducials. For example, 2 horizontal and 1 vertical
                    // gives 2+1=3 and passes. 1 and 1 gives 2 and fails. 3 horizontal with 0
                    // vertical fails the vertical check despite the total.
                    return HorizontalCount > 0 && VerticalCount > 0 && HorizontalCount + VerticalCount >= 3;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Labels the automatic fit policy. The four labels go from never fitting, to unregistered
        /// images only, to also unlocked registrations, to always.
        /// </summary>
        public static string DisplayName(this FiducialAutoFitModes Mode) {
            switch (Mode) {
                case FiducialAutoFitModes.Never:
                return "Do not fit fiducials";
                case FiducialAutoFitModes.UnregisteredImages:
                return "Only fit unregistered images";
                case FiducialAutoFitModes.UnlockedRegistrations:
                return "Fit unregistered images and images with unlocked registrations";
                case FiducialAutoFitModes.Always:
                return "Always fit fiducials";
                default:
                return $"{Mode}";
            }
        }

        public static string Description(this FiducialAutoFitModes Mode) {
            switch (Mode) {
                case FiducialAutoFitModes.Never:
                    return "Never fit any fiducials automatically.";
                case FiducialAutoFitModes.UnregisteredImages:
                    return "Fit fiducials only automatically when image is still unregistered.";
                case FiducialAutoFitModes.UnlockedRegistrations:
                    return "Fit fiducials both when  image is still unregistered or image has unlocked registration.";
                case FiducialAutoFitModes.Always:
                    return "Always fit fiducials automatically.";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// Declared as Image, unlike the Bitmap-returning icon helpers of the other enums, so
        /// callers receive the base type.
        /// </summary>
        public static Image ToIconBitmap(this FiducialAutoFitModes Mode, IconSize Size) {
            switch (Mode) {
                case FiducialAutoFitModes.Never:
                    return PreDef.DeleteRed.ToBitmap(Size: Size);
                case FiducialAutoFitModes.UnregisteredImages:
                    // MakeTransparent(0.25f) is called on the registration icon before Overlay, so
                    // the fading applies to that base icon and not to the red delete overlay. The
                    // next mode uses the same faded base with an unlocked-lock overlay instead.
                    return PreDef.FiducialRegistration.ToBitmap(Size: Size).MakeTransparent(0.25f).Overlay(PreDef.OverlayDeleteRed.ToBitmap(Size: Size));
                case FiducialAutoFitModes.UnlockedRegistrations:
                    return PreDef.FiducialRegistration.ToBitmap(Size: Size).MakeTransparent(0.25f).Overlay(PreDef.LockUnlockedSmall.ToBitmap(Size: Size));
                case FiducialAutoFitModes.Always:
                    // Takes the blue new icon and shifts its blue hue to red; the AutoSwitch fit
                    // type icon starts from this same recolored image.
                    return PreDef.New1Blue.ToBitmap(Size: Size).TransformHue(Color.Blue, Color.Red);
                default:
                    return PreDef.Empty.ToBitmap(Size: Size);
            }
        }

        /// <summary>
        /// Labels the color modes. The two Frame variants are the only ones IsFrameDependent
        /// reports true for.
        /// </summary>
        public static string DisplayName(this ColorMatrixModes Mode) {
            switch (Mode) {
                case ColorMatrixModes.Neutral:
                    return "No color translation";
                case ColorMatrixModes.MaximumContrast:
                    return "Maximum contrast";
                case ColorMatrixModes.MaximumContrastRegistrantInverted:
                    return "Maximum contrast, registrant inverted";
                case ColorMatrixModes.MaximumContrastFrame:
                    return "Maximum contrast across selection frame";
                case ColorMatrixModes.MaximumContrastFrameRegistrantInverted:
                    return "Maximum contrast across selection frame, registrant inverted";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// True only for the two modes whose contrast is spread across the selection frame. All
        /// others, including undefined values, fall through to false. These are also the only modes
        /// whose icon reads the FrameShape argument of ToIconBitmap.
        /// </summary>
        public static bool IsFrameDependent(this ColorMatrixModes Mode) {
            switch (Mode) {
                case ColorMatrixModes.MaximumContrastFrame:
                case ColorMatrixModes.MaximumContrastFrameRegistrantInverted:
                    return true;
            }
            return false;
        }


        public static string Description(this ColorMatrixModes Mode) {
            switch (Mode) {
                case ColorMatrixModes.Neutral:
                    return "Original pixel color values are displayed both for registrant and reference.";
                case ColorMatrixModes.MaximumContrast:
                    return "Spreads color range of registrant and reference to the maximum,\ni.e. maximum contrast for both images displayed.";
                case ColorMatrixModes.MaximumContrastRegistrantInverted:
                    return "Spreads color range of registrant and reference to the maximum, registrant colors are inverted.\nIn case of perfect match resulting image becomnes homogeneous gray.";
                case ColorMatrixModes.MaximumContrastFrame:
                    return "Spreads color range of registrant and reference to the maximum across selection frame,\ni.e. maximum contrast for both images displayed.";
                case ColorMatrixModes.MaximumContrastFrameRegistrantInverted:
                    return "Spreads color range of registrant and reference to the maximum across selection frame, registrant colors are inverted.\nIn case of perfect match resulting image becomnes homogeneous gray.";
                default:
                    return $"{Mode}";
            }
        }

        /// <summary>
        /// Composes the color-mode icon from the gray leveling icon. FrameShape is read only for
        /// the two frame modes. For those, the shape's own icon is overlaid at the top-left corner,
        /// at a size derived from the icon size through Stretch(0.6f).
        /// </summary>
        public static Bitmap ToIconBitmap(this ColorMatrixModes Mode, IconSize Size, BitmapRegionSelector.Shapes FrameShape) {
            switch (Mode) {
                case ColorMatrixModes.Neutral:
                    return PreDef.LevelingOff.ToBitmap(Size: Size);
                case ColorMatrixModes.MaximumContrast:
                    return PreDef.LevelingGray.ToBitmap(Size: Size);
                case ColorMatrixModes.MaximumContrastRegistrantInverted:
                    return PreDef.LevelingGray.ToBitmap(Size: Size).Overlay(PreDef.OverlayColorInvertBottomRight.ToBitmap(Size: Size));
                case ColorMatrixModes.MaximumContrastFrame:
                    return PreDef.LevelingGray.ToBitmap(Size: Size).Overlay(FrameShape.ToIcon().ToBitmap(Size: Size), Size.ToSize().ToSizeF().Stretch(0.6f), ContentAlignment.TopLeft);
                case ColorMatrixModes.MaximumContrastFrameRegistrantInverted:
                    // Combines the two preceding cases: the invert badge of the inverted mode is
                    // overlaid first, then the frame shape, exactly as for MaximumContrastFrame.
                    return PreDef.LevelingGray.ToBitmap(Size: Size).Overlay(PreDef.OverlayColorInvertBottomRight.ToBitmap(Size: Size)).Overlay(FrameShape.ToIcon().ToBitmap(Size: Size), Size.ToSize().ToSizeF().Stretch(0.6f), ContentAlignment.TopLeft);
            }
            // Values not covered above get the leveling-off icon with a red delete overlay. This
            // keeps them visibly different from Neutral, which shows the plain leveling-off icon.
            return PreDef.LevelingOff.ToBitmap(Size: Size).Overlay(PreDef.OverlayDeleteRed.ToBitmap(Size: Size));
        }

        /// <summary>
        /// Labels each fit type, with the enum text as the fallback for values without a case.
        /// </summary>
        public static string DisplayName(this FiducialFitTypes Type) {
            switch (Type) {
                case FiducialFitTypes.AutoSwitch:
                    return "Auto switch";
                case FiducialFitTypes.IsocrossFit:
                    return "Fit registrant fiducials to isocross of reference";
                case FiducialFitTypes.IsocenterOffsetAdjustment:
                    return "Adjust isocenter offset only";
                case FiducialFitTypes.Pattern:
                    return "Fit registrant fiducial pattern to pattern of reference";
                case FiducialFitTypes.PatternIsocenter:
                    return "Fit registrant fiducial pattern isocenter to isocross of reference";
                default:
                    return $"{Type}";
            }
        }

        public static Bitmap ToIconBitmap(this FiducialFitTypes Type, IconSize Size) {
            switch (Type) {
                case FiducialFitTypes.IsocrossFit:
                    return PreDef.FiducialRegistration.ToBitmap(Size: Size);
                case FiducialFitTypes.IsocenterOffsetAdjustment:
                    // Builds a two-part icon from the isocenter pointer style. First, a copy is
                    // placed with factor 0.6 at the top-left and its red hue is shifted to blue.
                    // Then an unrecolored copy, also with factor 0.6, is overlaid at the
                    // bottom-right. The hue shift is applied before the second overlay, so only
                    // the first copy is recolored.
                    return BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmapOverlay(Size, 0.6f, ContentAlignment.TopLeft).TransformHue(Color.Red, Color.Blue).Overlay(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(Size: Size), 0.6f, ContentAlignment.BottomRight);
                case FiducialFitTypes.Pattern:
                    return PreDef.FiducialPatternFit.ToBitmap(Size: Size);
                case FiducialFitTypes.PatternIsocenter:
                    // Uses the plain isocenter pointer icon at full size, the same source the
                    // offset adjustment icon above is built from.
                    return BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(Size: Size);
                case FiducialFitTypes.AutoSwitch:
                    // Same blue-to-red recolored icon as the Always auto-fit mode, additionally
                    // faded with MakeTransparent(0.6f).
                    return PreDef.New1Blue.ToBitmap(Size: Size).TransformHue(Color.Blue, Color.Red).MakeTransparent(0.6f);
            }
            return PreDef.Empty.ToBitmap(Size: Size);
        }

        /// <summary>
        /// The PatternIsocenter text names prerequisites: isocenter locations on both sides and a
        /// registration template on the registrant. This method only reports them and does not
        /// check them.
        /// </summary>
        public static string Description(this FiducialFitTypes Type) {
            switch (Type) {
                case FiducialFitTypes.AutoSwitch:
                    return "Automated switch to fiducial pattern fit if registrant and reference image\ncarry compatible fiducial pattern, i.e. matching number of general fiducials and\norientation fiducials. ";
                case FiducialFitTypes.IsocrossFit:
                    return "Any number of general, horizontal and vertical fiducials of the registrant\nimage is fitted to the isocross of the reference image.";
                case FiducialFitTypes.IsocenterOffsetAdjustment:
                    return "Offset of registrant isocenter and reference isocenter is adjusted.\nNo angular correction, other fiducials are ignored.";
                case FiducialFitTypes.Pattern:
                    return "Fiducial pattern of registrant and reference images are matched.\nBoth fiducial pattern must be compatible, i.e. must have the same number\nof general and orientation fiducials.";
                case FiducialFitTypes.PatternIsocenter:
                    return "Isocenter of fiducial pattern of registrant and isocross of reference images are matched.\nBoth fiducial pattern and reference must have isocenter location assigned.\nIsocenter of the fiducial pattern is defined by the isocenter of its registration template,\ni.e. registrant must have a registration template assigned.";
                default:
                    return $"{Type}";
            }
        }

    }

}
