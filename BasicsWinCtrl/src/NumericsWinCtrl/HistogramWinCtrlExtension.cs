/*
 * Gives each histogram mode a fixed English label, a longer description and an icon bitmap at the
 * requested size. Values outside the three listed modes fall back to their enum text or an empty
 * icon.
 */
using System.Drawing;

namespace NumericsWinCtrl
{
    public static class HistogramWinCtrlExtension
    {
        public static string DisplayName(this HistogramWinCtrl.HistogramModes Mode)
        {
            switch (Mode)
            {
                // DisplayName, Description and ToIconBitmap list the same three modes. A new
                // HistogramModes member therefore needs a case in each method, or it shows its
                // enum name and an empty icon.
                case HistogramWinCtrl.HistogramModes.Differential: return "Differential histogram";
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing: return "Cumulative increasing historgram";
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing: return "Cumulative decreasing historgram";
            }
            return Mode.ToString();
        }
        public static string Description(this HistogramWinCtrl.HistogramModes Mode)
        {
            switch (Mode)
            {
                case HistogramWinCtrl.HistogramModes.Differential: return "Differential histogram showing probability (frequency) per histogram cluster.";
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing: return "Cumulative increasing historgram, cumulative probability (frequency) incresing from 0%.";
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing: return "Cumulative decreasing historgram, cumulative probability (frequency) decreasing from 100%.";
            }
            return Mode.ToString();
        }
        /// <summary>
        /// Each call builds a new bitmap at the requested IconSize.
        /// </summary>
        public static Bitmap ToIconBitmap(this HistogramWinCtrl.HistogramModes Mode, BasicsWinCtrl.IconSize Size)
        {
            switch (Mode)
            {
                case HistogramWinCtrl.HistogramModes.Differential: return Resources.Icons.PreDef.HistogramDensity.ToBitmap(Size);
                case HistogramWinCtrl.HistogramModes.CumulativeIncreasing: return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size);
                // The decreasing mode reuses the cumulative icon mirrored horizontally, so two
                // icon resources serve the three modes.
                case HistogramWinCtrl.HistogramModes.CumulativeDecreasing: return Resources.Icons.PreDef.HistogramCumulative.ToBitmap(Size, RotateFlipType.RotateNoneFlipX);
            }
            // Unknown modes get the empty icon instead of null.
            return Resources.Icons.PreDef.Empty.ToBitmap(Size);
        }
    }
}
