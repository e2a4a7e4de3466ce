using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        #region AxisUnitModes

        /// <summary>
        /// Meters per inch.
        /// </summary>
        private const double MeterPerInch = 0.0254;

        /// <summary>
        /// Unit id of the axis values of the mode.
        /// </summary>
        public static IUnitId ToUnitId(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length: return Basics.UnitId.Length;
                case AxisUnitModes.Relative: return Basics.UnitId.RelativeLength;
                default: return Basics.UnitId.Pixel;
            }
        }
        /// <summary>
        /// Converts a pixel value into an axis value of the mode.
        /// </summary>
        /// <param name="AxisUnitMode">Axis unit of the result.</param>
        /// <param name="Value_pix">Value [pixel].</param>
        /// <param name="ResolutionDpi">Resolution [dpi] for lengths.</param>
        /// <param name="Range_pix">Pixel range that is 0..1 in relative units.</param>
        public static double ToAxisUnitValue(this AxisUnitModes AxisUnitMode, double Value_pix, double ResolutionDpi, IRangeScalar Range_pix = null)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length: return Value_pix * MeterPerInch / ResolutionDpi;
                case AxisUnitModes.Relative: return Range_pix == null ? double.NaN : (Value_pix - Range_pix.Min) / Range_pix.Width;
                default: return Value_pix;
            }
        }
        /// <summary>
        /// Converts an axis value of the mode into a pixel value.
        /// </summary>
        /// <param name="AxisUnitMode">Axis unit of the value.</param>
        /// <param name="Value">Value in axis units.</param>
        /// <param name="ResolutionDpi">Resolution [dpi] for lengths.</param>
        /// <param name="Range_pix">Pixel range that is 0..1 in relative units.</param>
        public static double FromAxisUnitValue(this AxisUnitModes AxisUnitMode, double Value, double ResolutionDpi, IRangeScalar Range_pix = null)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length: return Value * ResolutionDpi / MeterPerInch;
                case AxisUnitModes.Relative: return Range_pix == null ? double.NaN : Range_pix.Min + Value * Range_pix.Width;
                default: return Value;
            }
        }
        /// <summary>
        /// Converts a pixel range into a range of the mode.
        /// </summary>
        public static IRangeScalar ToAxisUnitValue(this AxisUnitModes AxisUnitMode, IRangeScalar Range, double ResolutionDpi, IRangeScalar Range_pix = null)
        {
            if (Range == null) return null;
            return new RangeScalar(AxisUnitMode.ToAxisUnitValue(Range.Min, ResolutionDpi, Range_pix), AxisUnitMode.ToAxisUnitValue(Range.Max, ResolutionDpi, Range_pix));
        }
        /// <summary>
        /// Converts a range of the mode into a pixel range.
        /// </summary>
        public static IRangeScalar FromAxisUnitValue(this AxisUnitModes AxisUnitMode, IRangeScalar Range, double ResolutionDpi, IRangeScalar Range_pix = null)
        {
            if (Range == null) return null;
            return new RangeScalar(AxisUnitMode.FromAxisUnitValue(Range.Min, ResolutionDpi, Range_pix), AxisUnitMode.FromAxisUnitValue(Range.Max, ResolutionDpi, Range_pix));
        }

        /// <summary>
        /// Name of the axis unit.
        /// </summary>
        public static string DisplayName(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Pixel: return "pixel";
                case AxisUnitModes.Length: return "length";
                case AxisUnitModes.Relative: return "relative";
                default: return AxisUnitMode.ToString();
            }
        }
        /// <summary>
        /// Name of the area unit of the axis unit.
        /// </summary>
        public static string DisplayNameArea(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Pixel: return "pixel area";
                case AxisUnitModes.Length: return "absolute area";
                case AxisUnitModes.Relative: return "relative area";
                default: return AxisUnitMode.ToString();
            }
        }
        /// <summary>
        /// Icon of the axis unit.
        /// </summary>
        public static Icon ToIcon(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Pixel: return Resources.Icons.PreDef.RangePixel;
                case AxisUnitModes.Length: return Resources.Icons.PreDef.RangeAbsoluteMm;
                case AxisUnitModes.Relative: return Resources.Icons.PreDef.RangeRelative;
                default: return Resources.Icons.PreDef.Empty;
            }
        }
        /// <summary>
        /// Icon of the area unit of the axis unit.
        /// </summary>
        public static Icon ToAreaIcon(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Pixel: return Resources.Icons.PreDef.AreaPixel;
                case AxisUnitModes.Length: return Resources.Icons.PreDef.AreaAbsoluteMm;
                case AxisUnitModes.Relative: return Resources.Icons.PreDef.AreaRelative;
                default: return Resources.Icons.PreDef.Empty;
            }
        }
        /// <summary>
        /// Unit id of the area values of the mode.
        /// </summary>
        public static IUnitId ToAreaUnitId(this AxisUnitModes AxisUnitMode)
        {
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Pixel: return Basics.UnitId.PixelSiOnly;
                case AxisUnitModes.Length: return Basics.UnitId.Area;
                case AxisUnitModes.Relative: return Basics.UnitId.RelativeArea;
                default: return Basics.UnitId.None;
            }
        }

        #endregion
    }
}
