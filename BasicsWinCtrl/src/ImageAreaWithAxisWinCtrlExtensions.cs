/*
 * Extension methods turn a coordinate-system tool mode into the text, icon and pointer style shown
 * for it, and switch between the two modes. Each method handles Move and Rotate in a switch and
 * gives a fixed fallback for any other value, so none of them throws on an unlisted mode.
 */
using Basics;
using System.Drawing;

namespace BasicsWinCtrl
{
    public static class ImageAreaWithAxisWinCtrlExtensions
    {
        /// <summary>
        /// Any mode besides Move and Rotate shows its enum name through ToString.
        /// </summary>
        public static string DisplayName(this ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes Mode)
        {
            switch (Mode)
            {
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Move:
                    return "Drag image vertically and horizontally";
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Rotate:
                    return "Rotate image around pole";
            }
            return Mode.ToString();
        }

        /// <summary>
        /// Unlisted modes get the predefined Empty icon, not null.
        /// </summary>
        public static Icon ToIcon(this ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes Mode)
        {
            switch (Mode)
            {
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Move:
                    return Resources.Icons.PreDef.MoveHorizontalVertical;
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Rotate:
                    return Resources.Icons.PreDef.MoveLeftRightRotation;
            }
            return Resources.Icons.PreDef.Empty;
        }

        /// <summary>
        /// Unlisted modes get the plain Cross pointer.
        /// </summary>
        public static BitmapPointSelector.PointerStyles ToPointerStyle(this ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes Mode)
        {
            switch (Mode)
            {
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Move:
                    return BitmapPointSelector.PointerStyles.SquareCross;
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Rotate:
                    return BitmapPointSelector.PointerStyles.DoubleCircle;
            }
            return BitmapPointSelector.PointerStyles.Cross;
        }

        /// <summary>
        /// Move gives Rotate and Rotate gives Move; other values come back unchanged, so flipping
        /// twice always returns the starting mode.
        /// </summary>
        public static ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes Flip(this ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes Mode)
        {
            switch (Mode)
            {
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Move:
                    return ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Rotate;
                case ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Rotate:
                    return ImageAreaWithAxisWinCtrl.CoordinateSystemToolModes.Move;
            }
            return Mode;
        }
    }
}
