/*
 * Maps each histogram mode to a display name, a one-sentence description and an icon bitmap,
 * through extension methods on the mode enum. Each method switches over the three named modes:
 * differential, cumulative increasing and cumulative decreasing. Any other value falls back to the
 * enum's own ToString text for the two strings, and to an empty icon for the bitmap. The icon size
 * is passed through unchanged to the resource bitmaps.
 */
using Basics;
using System;
using static BasicsWinCtrl.DrawingFormsExtensions;
using NUM = System.Double;

namespace BasicsWinCtrl
{
    public static class HistogramWinCtrlExtension
    {
        public static String DisplayName(this HistogramWinCtrl.HistogramModes Mode)
        {
            switch (Mode)
            {
                case HistogramWinCtrl.HistogramModes.Differential:
                    return "Differential histogram";
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return "Cumulative increasing historgram";
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing:
                    return "Cumulative decreasing historgram";
                default:
                    // Values outside the three named modes show their raw enum name.
                    return Mode.ToString();
            }
        }

        public static String Description(this HistogramWinCtrl.HistogramModes Mode)
        {
            switch (Mode)
            {
                case HistogramWinCtrl.HistogramModes.Differential:
                    return "Differential histogram showing probability (frequency) per histogram cluster.";
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return "Cumulative increasing historgram, cumulative probability (frequency) incresing from 0%.";
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing:
                    return "Cumulative decreasing historgram, cumulative probability (frequency) decreasing from 100%.";
                default:
                    // Same fallback as DisplayName, so unknown modes have matching name and
                    // description.
                    return Mode.ToString();
            }
        }

        public static System.Drawing.Bitmap ToIconBitmap(this HistogramWinCtrl.HistogramModes Mode, IconSize Size)
        {
            switch (Mode)
            {
                case HistogramWinCtrl.HistogramModes.Differential:
                    return Resources.Icons.PreDef.HistogramDensity.ToBitmap(Size);
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing:
                    return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size);
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing:
                    // No separate icon exists for this mode, so the cumulative icon is mirrored
                    // left to right to show a decreasing curve.
                    return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size, System.Drawing.RotateFlipType.RotateNoneFlipX);
                default:
                    // Unknown modes still get a bitmap of the requested size, never a null.
                    return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
    }

}
