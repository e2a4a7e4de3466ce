/*
 * Maps the enumeration values of the pixel statistics tool to the labels, tooltip texts, color
 * channels and icons used to present them in the Windows Forms interface. Every method is a
 * stateless extension method built from one switch, so calls need no order and share no data. Each
 * method has a fallback for values it does not list. DisplayName falls back to the enum
 * identifier, ToolTipText to an empty string, ToColorChannel to ColorChannel.Undefined and ToIcon
 * to Icons.PreDef.Empty. A new enum member without a matching case therefore gets the fallback
 * silently rather than raising an error.
 */
using Basics;
using System.Windows.Forms;
using Resources;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Holds only extension methods. The three DisplayName overloads are told apart purely by the
	/// type of their receiver: DataGridRowContent, DataSource or DisplayModes.
	/// </summary>
	public static class BitmapManagedTool_PixelStatistics_Extensions
	{
		/// <summary>
		/// Returns the short label for a statistics row, for example G_stddev yields "G std
		/// deviation". Members without a case return their identifier through ToString, so the
		/// result is never null or empty.
		/// </summary>
		public static string DisplayName(this BitmapManagedTool_PixelStatistics.DataGridRowContent dgr)
		{
            switch (dgr)
            {
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_ave:
                    return "R average";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_stddev:
                    return "R std deviation";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_min:
                    return "R min";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_max:
                    return "R max";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_ave:
                    return "G average";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_stddev:
                    return "G std deviation";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_min:
                    return "G min";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_max:
                    return "G max";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_ave:
                    return "B average";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_stddev:
                    return "B std deviation";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_min:
                    return "B min";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_max:
                    return "B max";
                // The pixel count row has no color prefix because it describes the whole sample
                // rather than one channel.
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.pixels:
                    return "Pixels";
                // Reached by any row value not listed above, so a newly added row still shows its
                // enum name.
                default:
                    return dgr.ToString();
            }
        }

		/// <summary>
		/// Returns the longer explanatory text for a statistics row, phrased as a full sentence,
		/// for example B_max yields "Maximum of Blue channel values.".
		/// </summary>
		public static string ToolTipText(this BitmapManagedTool_PixelStatistics.DataGridRowContent dgr)
		{
            switch (dgr)
            {
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_ave:
                    return "Average of Red channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_stddev:
                    return "Standard deviation of Red channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_min:
                    return "Minimum of Red channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_max:
                    return "Maximum of Red channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_ave:
                    return "Average of Green channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_stddev:
                    return "Standard deviation of Green channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_min:
                    return "Minimum of Green channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_max:
                    return "Maximum of Green channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_ave:
                    return "Average of Blue channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_stddev:
                    return "Standard deviation of Blue channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_min:
                    return "Minimum of Blue channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_max:
                    return "Maximum of Blue channel values.";
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.pixels:
                    return "Number of pixels used for statistics.";
                // Unlike DisplayName, unlisted rows get an empty string here rather than their
                // identifier, so they show no tooltip text.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Groups the four statistics of each channel under that channel: average, std deviation,
        /// min and max. For example R_min and R_ave both give ColorChannel.R.
        /// </summary>
        public static ColorChannel ToColorChannel(this BitmapManagedTool_PixelStatistics.DataGridRowContent dgr)
        {
            switch (dgr)
            {
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_ave:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_stddev:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_min:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.R_max:
                    return ColorChannel.R;
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_ave:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_stddev:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_min:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.G_max:
                    return ColorChannel.G;
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_ave:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_stddev:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_min:
                case BitmapManagedTool_PixelStatistics.DataGridRowContent.B_max:
                    return ColorChannel.B;
                // The pixels row, and any unlisted row, belongs to no channel and gets Undefined.
                // Callers that index per-channel data must handle this value.
                default:
                    return ColorChannel.Undefined;
            }
        }

        /// <summary>
        /// Returns the label for the pixel source the statistics are taken from. Frames and
        /// FramesUnion get distinct labels, "All frames" versus "Union of all frames", because
        /// their icons are identical.
        /// </summary>
        public static string DisplayName(this BitmapManagedTool_PixelStatistics.DataSource ds)
        {
            switch (ds)
            {
                case BitmapManagedTool_PixelStatistics.DataSource.Frames:
                    return "All frames";
                case BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame:
                    return "Selected, first or full frame";
                case BitmapManagedTool_PixelStatistics.DataSource.FullFrame:
                    return "Full image";
                case BitmapManagedTool_PixelStatistics.DataSource.Cursor:
                    return "Cursor region";
                case BitmapManagedTool_PixelStatistics.DataSource.FramesUnion:
                    return "Union of all frames";
                default:
                    return ds.ToString();
            }
        }

        /// <summary>
        /// Picks the predefined icon shown next to a data source.
        /// </summary>
        public static System.Drawing.Icon ToIcon(this BitmapManagedTool_PixelStatistics.DataSource ds)
        {
            switch (ds)
            {
                case BitmapManagedTool_PixelStatistics.DataSource.SelectedFirstOrFullFrame:
                    return Icons.PreDef.FrameShapeRectangle;
                case BitmapManagedTool_PixelStatistics.DataSource.FullFrame:
                    return Icons.PreDef.ImageStrech;
                case BitmapManagedTool_PixelStatistics.DataSource.Cursor:
                    return Icons.PreDef.CursorArrowDefault;
                // FramesUnion and Frames map to the same Frames icon, so only the label from
                // DisplayName tells these two sources apart.
                case BitmapManagedTool_PixelStatistics.DataSource.FramesUnion:
                    return Icons.PreDef.Frames;
                case BitmapManagedTool_PixelStatistics.DataSource.Frames:
                    return Icons.PreDef.Frames;
                // Unlisted sources get the Empty icon rather than null, so callers always receive
                // an Icon instance from this switch.
                default:
                    return Icons.PreDef.Empty;
            }
        }

        /// <summary>
        /// Returns the label for how the statistics table and histogram are laid out. The four
        /// placement modes name the side where the histogram appears.
        /// </summary>
        public static string DisplayName(this BitmapManagedTool_PixelStatistics.DisplayModes mode)
        {
            switch (mode)
            {
                case BitmapManagedTool_PixelStatistics.DisplayModes.StatisticsOnly:
                    return "Statistics only";
                case BitmapManagedTool_PixelStatistics.DisplayModes.HistogramOnly:
                    return "Histogram only";
                case BitmapManagedTool_PixelStatistics.DisplayModes.HistogramTop:
                    return "Histogram at top";
                case BitmapManagedTool_PixelStatistics.DisplayModes.HistogramBottom:
                    return "Histogram at bottom";
                case BitmapManagedTool_PixelStatistics.DisplayModes.HistogramLeft:
                    return "Histogram at left";
                case BitmapManagedTool_PixelStatistics.DisplayModes.HistogramRight:
                    return "Histogram at right";
                // Unlisted modes fall back to their enum identifier, matching the other
                // DisplayName overloads.
                default:
                    return mode.ToString();
            }
        }

    }
}
