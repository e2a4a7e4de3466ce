/*
 * Extension methods that map AlignmentDirection and FlipType values to Windows Forms orientations,
 * display texts, predefined icons and System.Drawing RotateFlipType values. Each method is a
 * switch over the enum, and values outside the named cases fall to a default branch.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static class AlignmentDirectionExtensions
    {
        /// <summary>
        /// Left and Right lie on the horizontal axis, Top and Bottom on the vertical one.
        /// </summary>
        public static Orientation ToOrientation(this AlignmentDirection Direction)
        {
            // Only Top and Bottom are vertical; Left, Right and any unnamed value give Horizontal.
            switch (Direction)
            {
                case AlignmentDirection.Top:
                case AlignmentDirection.Bottom:
                    return Orientation.Vertical;
                default:
                    return Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Returns the enum name in lower case, for example "left".
        /// </summary>
        public static string DisplayName(this AlignmentDirection Direction)
        {
            // For example, AlignmentDirection.Bottom gives "bottom".
            return Direction.ToString().ToLower();
        }

        /// <summary>
        /// Icon of an axis drawn at that side.
        /// </summary>
        public static Icon ToIconAxis(this AlignmentDirection Direction)
        {
            switch (Direction)
            {
                case AlignmentDirection.Left: return Resources.Icons.PreDef.AxisLeft;
                case AlignmentDirection.Top: return Resources.Icons.PreDef.AxisTop;
                case AlignmentDirection.Right: return Resources.Icons.PreDef.AxisRight;
                case AlignmentDirection.Bottom: return Resources.Icons.PreDef.AxisBottom;
                // Only values outside the four named sides reach this branch.
                default: return Resources.Icons.PreDef.AxisNone;
            }
        }
    }

    public static class FlipTypeExtensions
    {
        public static string DisplayName(this FlipType Flip)
        {
            switch (Flip)
            {
                case FlipType.FlipNone: return "No flip";
                case FlipType.FlipX: return "Flip horizontally";
                case FlipType.FlipY: return "Flip vertically";
                case FlipType.FlipXY: return "Flip horizontally and vertically";
                // For values other than the four named flips, the enum's own name is shown.
                default: return Flip.ToString();
            }
        }

        public static Icon ToIcon(this FlipType Flip)
        {
            switch (Flip)
            {
                case FlipType.FlipNone: return Resources.Icons.PreDef.FlipNone;
                case FlipType.FlipX: return Resources.Icons.PreDef.FlipHorizontal;
                case FlipType.FlipY: return Resources.Icons.PreDef.FlipVertical;
                case FlipType.FlipXY: return Resources.Icons.PreDef.MoveHorizontalVertical;
                default: return Resources.Icons.PreDef.Empty;
            }
        }

        /// <summary>
        /// Combines the rotation with this flip; flipping X and Y together equals a rotation by 180 degree.
        /// </summary>
        public static RotateFlipType ToRotateFlipType(this FlipType Flip, RotateType Rotate = RotateType.RotateNone)
        {
            // The RotateType integer is used as the quarter-turn index of RotateFlipType, whose
            // values 0 to 3 rotate without flipping and 4 to 7 rotate with FlipX.
            int rot = (int)Rotate;
            switch (Flip)
            {
                case FlipType.FlipX: return (RotateFlipType)(4 + rot);
                // A flip in Y equals a flip in X plus half a turn. With rot 1, this gives 4 + 3 %
                // 4 = 7, which is Rotate270FlipX.
                case FlipType.FlipY: return (RotateFlipType)(4 + (rot + 2) % 4);
                // Flipping both axes adds half a turn. With rot 3, this gives (3 + 2) % 4 = 1,
                // which is Rotate90FlipNone.
                case FlipType.FlipXY: return (RotateFlipType)((rot + 2) % 4);
                default: return (RotateFlipType)rot;
            }
        }
    }
}
