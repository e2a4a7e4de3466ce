using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace BasicsWinCtrl
{
    #region BitmapPathSelector Extensions

    /// <summary>
    /// Extension methods for enums from BitmapPathSelector
    /// </summary>
    public static class BitmapPathSelectorExtensions
    {
        /// <summary>
        /// Converts a Shape to an Icon
        /// </summary>
        /// <param name="Shape">The shape</param>
        /// <returns>The icon</returns>
        public static Icon ToIcon( this BitmapPathSelector.Shapes Shape )
        {
            switch ( Shape )
            {
                case BitmapPathSelector.Shapes.Line:
                    return Resources.Icons.PreDef.PathShapeLine;
                case BitmapPathSelector.Shapes.LineHorizontal:
                    return Resources.Icons.PreDef.PathShapeLineHorizontal;
                case BitmapPathSelector.Shapes.LineVertical:
                    return Resources.Icons.PreDef.PathShapeLineVertical;
                case BitmapPathSelector.Shapes.LineFullHorizontal:
                    return Resources.Icons.PreDef.PathShapeLineFullHorizontal;
                case BitmapPathSelector.Shapes.LineFullVertical:
                    return Resources.Icons.PreDef.PathShapeLineFullVertical;
                case BitmapPathSelector.Shapes.MultiLine:
                    return Resources.Icons.PreDef.PathShapeMultiLine;
                case BitmapPathSelector.Shapes.Circular:
                    return Resources.Icons.PreDef.PathShapeCircle;
                case BitmapPathSelector.Shapes.Elliptical:
                    return Resources.Icons.PreDef.PathShapeEllipse;
            }
            // Shapes not listed above fall through to the Empty icon instead of throwing, so a new
            // enum value needs its own case to get a real icon.
            return Resources.Icons.PreDef.Empty;
        }

        /// <summary>
        /// Converts a shape to its display name
        /// </summary>
        /// <param name="Shape">The shape</param>
        /// <returns>The display name</returns>
        public static string DisplayName( this BitmapPathSelector.Shapes Shape )
        {
            switch ( Shape )
            {
                case BitmapPathSelector.Shapes.Line:
                    return "Line";
                case BitmapPathSelector.Shapes.LineHorizontal:
                    return "Horizontal line";
                case BitmapPathSelector.Shapes.LineVertical:
                    return "Vertical line";
                case BitmapPathSelector.Shapes.LineFullHorizontal:
                    return "Full horizontal line";
                case BitmapPathSelector.Shapes.LineFullVertical:
                    return "Full vertical line";
                case BitmapPathSelector.Shapes.MultiLine:
                    return "Multiple lines";
                case BitmapPathSelector.Shapes.Circular:
                    return "Circle";
                case BitmapPathSelector.Shapes.Elliptical:
                    return "Ellipse";
            }
            // Unlisted shapes fall back to the raw enum name, so the UI always has some text to
            // show.
            return Shape.ToString();
        }

        /// <summary>
        /// Analyzes if a shape specifies a sequence of lines
        /// </summary>
        /// <param name="Shape">Shape to check</param>
        /// <returns>true if it is a multi-line shape</returns>
        public static bool IsMultiLine( this BitmapPathSelector.Shapes Shape )
        {
            switch ( Shape )
            {
                case BitmapPathSelector.Shapes.MultiLine:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Analyzes if a DraggingMode is an envelope mode
        /// </summary>
        /// <param name="PathDraggingMode">Mode to examine</param>
        /// <returns>true if its an envelope mode</returns>
        public static bool IsEnvelopeMode( this BitmapPathSelector.PathDraggingModes PathDraggingMode )
        {
            switch ( PathDraggingMode )
            {
                // MoveEnvelope is the only dragging mode that counts as an envelope mode. Every
                // other mode, including any added later, returns false.
                case BitmapPathSelector.PathDraggingModes.MoveEnvelope:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a PathType to its display name
        /// </summary>
        /// <param name="Type">The type</param>
        /// <returns>The display name</returns>
        public static string DisplayName( this BitmapPathSelector.PathTypes Type )
        {
            switch ( Type )
            {
                case BitmapPathSelector.PathTypes.General: return "General path";
                case BitmapPathSelector.PathTypes.Profile: return "Profile path";
                case BitmapPathSelector.PathTypes.AnalysisCircular: return "Circular anaysis path";
                case BitmapPathSelector.PathTypes.AnalysisLinear: return "Linear anaysis path";
            }
            // Unlisted path types show their enum name.
            return Type.ToString();
        }

        /// <summary>
        /// Converts a PathType to its path color
        /// </summary>
        /// <param name="Type">The type</param>
        /// <returns>The path color</returns>
        public static Color ToPathColor( this BitmapPathSelector.PathTypes Type )
        {
            switch ( Type )
            {
                // Both analysis path types share orange, so colour alone cannot tell circular from
                // linear analysis paths apart.
                case BitmapPathSelector.PathTypes.AnalysisCircular: return Color.Orange;
                case BitmapPathSelector.PathTypes.AnalysisLinear: return Color.Orange;
                case BitmapPathSelector.PathTypes.Profile: return Color.Blue;
                case BitmapPathSelector.PathTypes.General: return Color.Red;
            }
            // Any type without its own case gets the first predefined path colour. This relies on
            // PathColorPreDef holding at least one entry.
            return BitmapPathSelector.PathColorPreDef[ 0 ];
        }

        /// <summary>
        /// Converts a PathType an icon bitmap
        /// </summary>
        /// <param name="Type">The Path type</param>
        /// <param name="Size">The size of the bitmap</param>
        /// <returns>The icon bitmap</returns>
        public static Bitmap ToIconBitmap( this BitmapPathSelector.PathTypes Type, IconSize Size )
        {
            switch ( Type )
            {
                // Only General has its own icon. It reuses the multi-line shape icon, rendered at
                // the requested size with saturation set to 0.
                case BitmapPathSelector.PathTypes.General: return Resources.Icons.PreDef.PathShapeMultiLine.ToBitmap( Size ).TransformSaturation( 0 ) as Bitmap;
            }
            // All other path types get the Empty icon, still at the requested size, so callers
            // always receive a bitmap of consistent dimensions.
            return Resources.Icons.PreDef.Empty.ToBitmap( Size );
        }
    }

    #endregion
}
