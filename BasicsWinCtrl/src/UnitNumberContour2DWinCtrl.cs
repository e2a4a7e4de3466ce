using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Contour chart of two-dimensional unit number data: titles of chart and axes, legend and the flip of the data.
    /// </summary>
    public class UnitNumberContour2DWinCtrl : BaseControl
    {
        /// <summary>
        /// What a title shows.
        /// </summary>
        public enum TitleModes
        {
            None,
            UserDef,
            UnitNameLong,
            UnitNameShort,
            UserDefAndUnitShort
        }
        /// <summary>
        /// Where the legend stands.
        /// </summary>
        public enum LegendAlignments
        {
            None,
            Left,
            Right,
            Top,
            Bottom
        }
        /// <summary>
        /// What the legend shows.
        /// </summary>
        public enum LegendModes
        {
            FunctionName,
            Palette
        }

        private TitleModes TitleModeChart_ = TitleModes.UserDef, TitleModeAxis_ = TitleModes.UserDefAndUnitShort;
        private FlipType FlipType_ = FlipType.FlipNone;

        /// <summary>
        /// What the chart title shows.
        /// </summary>
        public TitleModes TitleModeChart { get { return TitleModeChart_; } set { if (TitleModeChart_ == value) return; TitleModeChart_ = value; Invalidate(); } }
        /// <summary>
        /// What the axis titles show.
        /// </summary>
        public TitleModes TitleModeAxis { get { return TitleModeAxis_; } set { if (TitleModeAxis_ == value) return; TitleModeAxis_ = value; Invalidate(); } }
        /// <summary>
        /// Flip of the data in the chart.
        /// </summary>
        public FlipType FlipType { get { return FlipType_; } set { if (FlipType_ == value) return; FlipType_ = value; Invalidate(); } }
    }
}
