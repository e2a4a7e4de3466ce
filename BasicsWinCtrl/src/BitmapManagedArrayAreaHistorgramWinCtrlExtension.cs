/*
 * Supplies the menu text, description and icon for each histogram mode, and the display text and
 * description for each range mode of the area histogram control, as extension methods on its two
 * nested enums. The control's chart context menu calls ToIconBitmap, DisplayName and Description
 * for every histogram mode each time the menu opens. Each method is a plain switch on the mode; a
 * value without its own case falls back to the enum name or, for icons, to the empty icon.
 */
using Resources;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static class BitmapManagedArrayAreaHistorgramWinCtrlExtension
    {
        /// <summary>
        /// HistogramModes Display name
        /// </summary>
        /// <param name="Mode">HistogramModes</param>
        /// <returns>string</returns>
        public static string DisplayName(this BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes Mode)
        {
            // Used as the text of the mode's context menu item; every histogram mode has its own
            // case here.
            switch (Mode)
            {
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.DifferentialPerImage:
                    return "Differential per image";
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.DifferentialPerReference:
                    return "Differential with respect to reference image";
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return "Cumulative increasing historgram";
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeDecreasing:
                    return "Cumulative decreasing historgram";
                default:
                    // Reached only by values outside the four named modes, for example an integer
                    // cast to the enum, and returns the enum's own text for that value.
                    return Mode.ToString();
            }
        } 

        /// <summary>
        /// HistogramModes Description
        /// </summary>
        /// <param name="Mode">HistogramModes</param>
        /// <returns>string</returns>
        public static string Description(this BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes Mode)
        {
            // Used as the menu item's description. Modes without a case here, such as
            // DifferentialPerReference, return their enum name.
            switch (Mode)
            {
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.DifferentialPerImage:
                    return "Differential histogram showing probability (frequency) per histogram cluster.";
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return "Cumulative increasing historgram, cumulative probability (frequency) incresing from 0%.";
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeDecreasing:
                    return "Cumulative decreasing historgram, cumulative probability (frequency) decreasing from 100%.";
                default:
                    return Mode.ToString();
            }
        }

        /// <summary>
        /// HistogramModes Icon Bitmap
        /// </summary>
        /// <param name="Mode">HistogramModes</param>
        /// <param name="Size">IconSize</param>
        /// <returns>Bitmap</returns>
        public static Bitmap ToIconBitmap(this BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes Mode, IconSize Size)
        {
            // Each call builds a bitmap at the requested icon size from the predefined icon set.
            switch (Mode)
            {
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.DifferentialPerImage:
                    return Resources.Icons.PreDef.HistogramDensity.ToBitmap(Size);
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.DifferentialPerReference:
                    return Resources.Icons.PreDef.HistogramDensityReferenced.ToBitmap(Size);
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size);
                case BitmapManagedArrayAreaHistorgramWinCtrl.HistogramModes.CumulativeDecreasing:
                    // Both cumulative modes share one icon; the decreasing one is mirrored left to
                    // right to tell the two apart.
                    return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size, RotateFlipType.RotateNoneFlipX);
                default:
                    // Values outside the four modes get the empty icon, so a menu item still
                    // receives an image of the requested size.
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }


        /// <summary>
        /// RangeModes Display name
        /// </summary>
        /// <param name="Mode">RangeModes</param>
        /// <returns>string</returns>
        public static string DisplayName(this BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes Mode)
        {
            // Short names for the range modes: the envelope is the span from the lowest to the
            // highest value over all images, the intersection the span shared by all images.
            switch (Mode)
            {
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.FixedRange:
                    return "User defined range";
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.AutoRangeEnvelope:
                    return "Envelope of all image ranges";
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.AutoRangeIntersection:
                    return "Intersection of all image ranges";
                default:
                    return Mode.ToString();
            }
        }

        /// <summary>
        /// RangeModes Description
        /// </summary>
        /// <param name="Mode">RangeModes</param>
        /// <returns>string</returns>
        public static string Description(this BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes Mode)
        {
            // Longer texts for the same three range modes; any other value returns its enum name.
            switch (Mode)
            {
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.FixedRange:
                    return "Fixed range defined by user.";
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.AutoRangeEnvelope:
                    return "Envelope of all image ranges, maximum range used by any data.";
                case BitmapManagedArrayAreaHistorgramWinCtrl.RangeModes.AutoRangeIntersection:
                    return "Intersection of all image ranges, minimum range used by all data.";
                default:
                    return Mode.ToString();
            }
        }

    }
}
