/*
 * Provides user-interface text and icons for each edge mode: a short display name, a longer
 * tooltip sentence and a predefined icon. Each is chosen by a switch over the three enum values.
 */
using System.Drawing;
using Basics;
using Resources;

namespace BasicsWinCtrl
{
    public static class BitmapFilterEdgeModeExtensions
    {
        public static string DisplayName(this BitmapFilterEdgeMode EdgeMode)
        {
            switch (EdgeMode)
            {
                case BitmapFilterEdgeMode.ConstExtrapolation:
                    return "Constant extrapolation";

                case BitmapFilterEdgeMode.BiLinear:
                    return "Bi-linear";

                case BitmapFilterEdgeMode.BiQuadratic:
                    return "Bi-quadratic";

                // A value outside the three named cases falls back to the enum's own ToString
                // text, which for an undefined value is its number.
                default:
                    return EdgeMode.ToString();
            } // switch
        } // DisplayName

        public static string ToolTipText(this BitmapFilterEdgeMode EdgeMode)
        {
            switch (EdgeMode)
            {
                case BitmapFilterEdgeMode.ConstExtrapolation:
                    return "Last pixel value is used to approximate pixel beyond the image edge.";

                case BitmapFilterEdgeMode.BiLinear:
                    return "Linear approximations of pixel values both in horizontal and vertical direction are used beyond the image edges.";

                case BitmapFilterEdgeMode.BiQuadratic:
                    return "Quadratic approximations of pixel values both in horizontal and vertical direction are used beyond the image edges.";

                default:
                    // Same fallback as DisplayName, so an unknown mode's tooltip is the same text
                    // as its name.
                    return EdgeMode.ToString();
            } // switch
        } // ToolTipText

        public static Icon ToIcon(this BitmapFilterEdgeMode EdgeMode)
        {
            switch (EdgeMode)
            {
                case BitmapFilterEdgeMode.ConstExtrapolation:
                    return Icons.PreDef.EdgeInterpolationConst;

                case BitmapFilterEdgeMode.BiLinear:
                    return Icons.PreDef.EdgeInterpolationLinear;

                case BitmapFilterEdgeMode.BiQuadratic:
                    return Icons.PreDef.EdgeInterpolationQuadratic;

                // Unknown modes get Icons.PreDef.Empty instead of one of the three edge icons.
                default:
                    return Icons.PreDef.Empty;
            } // switch
        } // ToIcon

    } //  BitmapFilterEdgeModeExtensions

} // BasicsWinCtrl
