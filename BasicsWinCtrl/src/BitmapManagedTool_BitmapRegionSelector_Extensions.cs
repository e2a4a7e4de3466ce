/*
 * Maps frame adjustment directions to their icon bitmap, display text and a recentred frame
 * rectangle, through extension methods that each switch on the direction value.
 */
using System.Drawing;


namespace BasicsWinCtrl
{
    using static Resources.Icons;
    using static Resources.Icons.PreDef;
    using static BitmapManagedTool_BitmapRegionSelector;

    public static class BitmapManagedTool_BitmapRegionSelector_Extensions
    {
        /// <summary>
        /// Vertical reuses the horizontal icon rotated 90 degrees, the combined direction overlays
        /// both orientations, and any other value yields the empty icon at the requested size.
        /// </summary>
        public static Bitmap ToIconBitmap( this FrameAdjustmentDirections Direction, IconSize Size)
        {
            switch (Direction)
            {
                case FrameAdjustmentDirections.Horizontal:
                    return HorizontalContraction.ToBitmap(Size);

                case FrameAdjustmentDirections.Vertical:
                    return HorizontalContraction.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);

                case FrameAdjustmentDirections.HorizontalVertical:
                    return DrawingFormsExtensions.Overlay( HorizontalContraction.ToBitmap(Size), HorizontalContraction.ToBitmap(Size, RotateFlipType.Rotate90FlipNone)); 

                default:
                    return Empty.ToBitmap(Size);
            }
        }
        /// <summary>
        /// Only the combined value gets a custom label; every other value falls back to its enum
        /// member name, for example "Vertical".
        /// </summary>
        public static string DisplayName(this FrameAdjustmentDirections Direction)
        {
            switch (Direction)
            {
                case FrameAdjustmentDirections.HorizontalVertical:
                    return "Horizontal and vertical";

                default:
                    return Direction.ToString();
            }
        }

        /// <summary>
        /// Each adjusted axis takes half the bitmap dimension (a 200x100 bitmap gives 100 and 50),
        /// the unadjusted axis comes from the frame, the frame size is kept, and unknown directions
        /// return the frame unchanged.
        /// </summary>
        public static RectangleF AdjustToCenter(this FrameAdjustmentDirections Direction, RectangleF Frame, Size BitmapSize )
        {
            switch (Direction)
            {
                case FrameAdjustmentDirections.HorizontalVertical:
                    return (new PointF( 0.5f * BitmapSize.Width , 0.5f * BitmapSize.Height )).ToRectangle( Frame.Size);
                case FrameAdjustmentDirections.Horizontal:
                    return (new PointF(0.5f * BitmapSize.Width, Frame.Middle() )).ToRectangle( Frame.Size);
                case FrameAdjustmentDirections.Vertical:
                    return (new PointF(Frame.Center(), 0.5f * BitmapSize.Height)).ToRectangle(Frame.Size);
                default:
                    return Frame;
            }
        }
    }
 }
