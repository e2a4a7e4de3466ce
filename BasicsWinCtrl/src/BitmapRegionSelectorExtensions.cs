using System.Drawing;

namespace BasicsWinCtrl
{
    public static class BitmapRegionSelectorExtensions
    {
        /// <summary>True for no selector, an empty frame or no shape.</summary>
        public static bool IsNullOrEmpty(this BitmapRegionSelector Selector)
        {
            return Selector == null || Selector.Frame.Width <= 0 || Selector.Frame.Height <= 0 || Selector.Shape == BitmapRegionSelector.Shapes.none;
        }

        public static bool IsNotNullOrEmpty(this BitmapRegionSelector Selector) { return !Selector.IsNullOrEmpty(); }

        /// <summary>The selected frame is the one that can be dragged.</summary>
        public static bool IsSelected(this BitmapRegionSelector Selector) { return Selector != null && Selector.FrameDraggingAllowed; }

        /// <summary>True for the shapes whose every pixel of the frame belongs to them.</summary>
        public static bool IsRectangular(this BitmapRegionSelector.Shapes Shape)
        {
            return Shape == BitmapRegionSelector.Shapes.Rectangle || Shape == BitmapRegionSelector.Shapes.none;
        }

        /// <summary>True for the shapes with equal width and height.</summary>
        public static bool IsSquare(this BitmapRegionSelector.Shapes Shape)
        {
            return Shape == BitmapRegionSelector.Shapes.Square || Shape == BitmapRegionSelector.Shapes.Circle;
        }

        public static Icon ToIcon(this BitmapRegionSelector.Shapes Shape)
        {
            switch (Shape)
            {
                case BitmapRegionSelector.Shapes.Rectangle: return Resources.Icons.PreDef.FrameShapeRectangle;
                case BitmapRegionSelector.Shapes.Square: return Resources.Icons.PreDef.FrameShapeSquare;
                case BitmapRegionSelector.Shapes.Ellipse: return Resources.Icons.PreDef.FrameShapeEllipse;
                case BitmapRegionSelector.Shapes.Circle: return Resources.Icons.PreDef.FrameShapeCircle;
                default: return Resources.Icons.PreDef.Empty;
            }
        }
    }
}
