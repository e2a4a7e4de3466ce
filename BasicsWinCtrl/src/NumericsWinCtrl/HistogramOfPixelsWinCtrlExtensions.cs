/*
 * Maps each pixel-histogram unit mode to a display name and a unit id from the Basics unit tables.
 * For values outside the three defined modes, DisplayName returns the enum text and ToUnitId
 * returns null.
 */
using System.Windows.Forms;
using BasicsWinCtrl;

namespace NumericsWinCtrl
{
    public static class HistogramOfPixelsWinCtrlExtensions
    {
        public static string DisplayName(this HistogramOfPixelsWinCtrl.UnitModes mode)
        {
            switch (mode)
            {
                case HistogramOfPixelsWinCtrl.UnitModes.Area: return Basics.Unit.Area.Id.Name;
                case HistogramOfPixelsWinCtrl.UnitModes.Pixel: return Basics.Unit.Pixel.Id.Name;
                case HistogramOfPixelsWinCtrl.UnitModes.Probability: return Basics.Unit.Probability.Id.Name;
            }
            return mode.ToString();
        }
        /// <summary>
        /// Callers must handle a null result for undefined mode values.
        /// </summary>
        public static Basics.IUnitId ToUnitId(this HistogramOfPixelsWinCtrl.UnitModes mode)
        {
            switch (mode)
            {
                case HistogramOfPixelsWinCtrl.UnitModes.Area: return Basics.UnitId.Area;
                case HistogramOfPixelsWinCtrl.UnitModes.Pixel: return Basics.UnitId.Pixel;
                case HistogramOfPixelsWinCtrl.UnitModes.Probability: return Basics.UnitId.RelativeArea;
            }
            return null;
        }
    }}
