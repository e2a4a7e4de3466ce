using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Scanner colour calibration set-up: the scanner (header, resolution, light path), the grid of
    /// calibrator positions in scanner pixels, the size of the region averaged around each
    /// calibrator and how that region is fitted into a calibration region, the default reference
    /// region, and the image colour calibration computed from it.
    /// </summary>
    public class ScannerColorCalibration
    {
        /// <summary>
        /// How the averaging region around a calibrator is fitted into the calibration region.
        /// </summary>
        public enum AverageRegionModes
        {
            /// <summary>The region as it is.</summary>
            Base,
            /// <summary>The part of the region inside the calibration region.</summary>
            Cut,
            /// <summary>The region only where it lies fully inside the calibration region, else empty.</summary>
            FullOnly,
            /// <summary>The region moved into the calibration region (cut where it is larger).</summary>
            Move,
            /// <summary>The region moved horizontally only into the calibration region, then cut.</summary>
            ProjectHorizontally,
            /// <summary>The region moved vertically only into the calibration region, then cut.</summary>
            ProjectVertically,
        }

        public bool IsInitialized { get; private set; }

        public bool ReadOnly { get; set; }

        public ScannerHeader ScannerHeader { get; private set; }

        /// <summary>
        /// Resolution of the scans in dpi.
        /// </summary>
        public PointF ScannerResolution { get; private set; }

        public ImageInfo.LightPathModes ScannerLightPathMode { get; private set; }

        /// <summary>
        /// Calibrator columns and rows, in scanner pixels.
        /// </summary>
        public ArrayReadOnlyScalar<int> GridX { get; private set; } = new int[0];
        public ArrayReadOnlyScalar<int> GridY { get; private set; } = new int[0];

        /// <summary>
        /// Size of the region averaged around each calibrator, in pixels.
        /// </summary>
        public Size SizeAverageRegion { get; set; }

        public AverageRegionModes AverageRegionMode { get; set; }

        /// <summary>
        /// Size of the default reference region relative to the scanner frame.
        /// </summary>
        public SizeF ReferenceRegionDefaultSizeRelative { get; set; } = new SizeF(0.10f, 1.0f);

        /// <summary>
        /// Default reference region in scanner pixels: ReferenceRegionDefaultSizeRelative of the
        /// frame, at the left edge, centred vertically.
        /// </summary>
        public Rectangle ReferenceRegionDefault
        {
            get
            {
                if (!IsInitialized) return Rectangle.Empty;
                var sf = ScannerHeader.FramePix(ScannerResolution);
                var sz = new Size(
                    (int)Math.Round(sf.Width * ReferenceRegionDefaultSizeRelative.Width),
                    (int)Math.Round(sf.Height * ReferenceRegionDefaultSizeRelative.Height));
                return new Rectangle(sf.Left, sf.Top + (sf.Height - sz.Height) / 2, sz.Width, sz.Height);
            }
        }

        /// <summary>
        /// The colour calibration computed for this set-up.
        /// </summary>
        public IImageColorCalibration ImageColorCalibration { get; set; }

        public void Initialize(
            ScannerHeader ScannerHeader,
            PointF ScannerResolution,
            ImageInfo.LightPathModes ScannerLightPathMode,
            int[] GridX,
            int[] GridY,
            Size SizeAverageRegion)
        {
            this.ScannerHeader = ScannerHeader;
            this.ScannerResolution = ScannerResolution;
            this.ScannerLightPathMode = ScannerLightPathMode;
            this.GridX = GridX;
            this.GridY = GridY;
            this.SizeAverageRegion = SizeAverageRegion;
            IsInitialized = ScannerHeader != null && ScannerHeader.IsValid;
        }

        /// <summary>
        /// The averaging region fitted into the calibration region by the mode.
        /// </summary>
        public Rectangle AverageRegionAdapted(Rectangle AverageRegion, Rectangle CalibrationRegion, AverageRegionModes Mode)
        {
            switch (Mode)
            {
                case AverageRegionModes.Base:
                    return AverageRegion;
                case AverageRegionModes.Cut:
                    return Rectangle.Intersect(AverageRegion, CalibrationRegion);
                case AverageRegionModes.FullOnly:
                    return CalibrationRegion.Contains(AverageRegion) ? AverageRegion : Rectangle.Empty;
                case AverageRegionModes.Move:
                    return Rectangle.Intersect(MovedInto(AverageRegion, CalibrationRegion, true, true), CalibrationRegion);
                case AverageRegionModes.ProjectHorizontally:
                    return Rectangle.Intersect(MovedInto(AverageRegion, CalibrationRegion, true, false), CalibrationRegion);
                case AverageRegionModes.ProjectVertically:
                    return Rectangle.Intersect(MovedInto(AverageRegion, CalibrationRegion, false, true), CalibrationRegion);
            }
            return AverageRegion;
        }

        static Rectangle MovedInto(Rectangle rc, Rectangle Into, bool X, bool Y)
        {
            if (X)
            {
                if (rc.Right > Into.Right) rc.X -= rc.Right - Into.Right;
                if (rc.Left < Into.Left) rc.X = Into.Left;
            }
            if (Y)
            {
                if (rc.Bottom > Into.Bottom) rc.Y -= rc.Bottom - Into.Bottom;
                if (rc.Top < Into.Top) rc.Y = Into.Top;
            }
            return rc;
        }
    }

    public static class ScannerColorCalibrationExtensions
    {
        public static string DisplayName(this ScannerColorCalibration.AverageRegionModes Mode)
        {
            switch (Mode)
            {
                case ScannerColorCalibration.AverageRegionModes.Base: return "Average region as set";
                case ScannerColorCalibration.AverageRegionModes.Cut: return "Average region cut to calibration region";
                case ScannerColorCalibration.AverageRegionModes.FullOnly: return "Average region only when fully inside";
                case ScannerColorCalibration.AverageRegionModes.Move: return "Average region moved into calibration region";
                case ScannerColorCalibration.AverageRegionModes.ProjectHorizontally: return "Average region moved horizontally";
                case ScannerColorCalibration.AverageRegionModes.ProjectVertically: return "Average region moved vertically";
            }
            return Mode.ToString();
        }

        public static string Description(this ScannerColorCalibration.AverageRegionModes Mode)
        {
            switch (Mode)
            {
                case ScannerColorCalibration.AverageRegionModes.Base: return "The average region is used as set, also where it leaves the region of interest.";
                case ScannerColorCalibration.AverageRegionModes.Cut: return "Only the part of the average region inside the region of interest is used.";
                case ScannerColorCalibration.AverageRegionModes.FullOnly: return "A calibrator is used only when its average region lies fully inside the region of interest.";
                case ScannerColorCalibration.AverageRegionModes.Move: return "The average region is moved into the region of interest.";
                case ScannerColorCalibration.AverageRegionModes.ProjectHorizontally: return "The average region is moved horizontally into the region of interest.";
                case ScannerColorCalibration.AverageRegionModes.ProjectVertically: return "The average region is moved vertically into the region of interest.";
            }
            return Mode.ToString();
        }

        public static Icon ToIcon(this ScannerColorCalibration.AverageRegionModes Mode)
        {
            switch (Mode)
            {
                case ScannerColorCalibration.AverageRegionModes.Base: return Resources.Icons.PreDef.RegionModeBase;
                case ScannerColorCalibration.AverageRegionModes.Cut: return Resources.Icons.PreDef.RegionModeCut;
                case ScannerColorCalibration.AverageRegionModes.FullOnly: return Resources.Icons.PreDef.RegionModeFullOnly;
                case ScannerColorCalibration.AverageRegionModes.Move: return Resources.Icons.PreDef.RegionModeMove;
                case ScannerColorCalibration.AverageRegionModes.ProjectHorizontally: return Resources.Icons.PreDef.RegionModeProjectHorizontally;
                case ScannerColorCalibration.AverageRegionModes.ProjectVertically: return Resources.Icons.PreDef.RegionModeProjectVertically;
            }
            return Resources.Icons.PreDef.Empty;
        }
    }
}
