using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        // ---------------- buttons, menus, tool strips

        /// <summary>The size the button needs for its text (at least the standard 75 x 23).</summary>
        public static Size SizeDefault(this Button Button)
        {
            Size text = TextRenderer.MeasureText(Button.Text ?? string.Empty, Button.Font);
            return new Size(Math.Max(75, text.Width + Button.Padding.Horizontal + 16), Math.Max(23, text.Height + Button.Padding.Vertical + 8));
        }

        /// <summary>The greater of the size the button needs and <paramref name="SizeOther"/>, so that buttons can share one size.</summary>
        public static Size SizeDefault(this Button Button, Size SizeOther)
        {
            Size s = Button.SizeDefault();
            return new Size(Math.Max(s.Width, SizeOther.Width), Math.Max(s.Height, SizeOther.Height));
        }

        /// <summary>Gives the button the size it needs for its text.</summary>
        public static void SizeAssignDefault(this Button Button) { Button.Size = Button.SizeDefault(); }

        /// <summary>The colour made fully opaque.</summary>
        public static Color NonTranparent(this Color Color) { return System.Drawing.Color.FromArgb(255, Color); }

        /// <summary>Adds the items to the collection and returns them.</summary>
        public static T[] AddTo<T>(this T[] Items, ToolStripItemCollection Collection) where T : ToolStripItem
        {
            if (Items != null) foreach (T tsi in Items) if (tsi != null) Collection.Add(tsi);
            return Items;
        }

        /// <summary>Adds the item to the collection and returns it.</summary>
        public static ToolStripMenuItem AddTo(this ToolStripMenuItem Item, ToolStripItemCollection Collection)
        {
            Collection.Add(Item);
            return Item;
        }

        /// <summary>The item at the client location; null if none.</summary>
        public static ToolStripItem HitTestItem(this ToolStrip ToolStrip, Point ptClient) { return ToolStrip.GetItemAt(ptClient); }

        // ---------------- alignments

        /// <summary>Names of the alignments, separated by commas.</summary>
        public static string DisplayName(this ContentAlignment[] Aligns) { return string.Join(", ", Aligns.Convert(cax => cax.DisplayName())); }

        /// <summary>Arrow pointing to the alignment.</summary>
        public static Icon ToArrowIcon(this ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft: return Resources.Icons.PreDef.MoveNW;
                case System.Drawing.ContentAlignment.TopCenter: return Resources.Icons.PreDef.MoveUp;
                case System.Drawing.ContentAlignment.TopRight: return Resources.Icons.PreDef.MoveNE;
                case System.Drawing.ContentAlignment.MiddleLeft: return Resources.Icons.PreDef.MoveLeft;
                case System.Drawing.ContentAlignment.MiddleRight: return Resources.Icons.PreDef.MoveRight;
                case System.Drawing.ContentAlignment.BottomLeft: return Resources.Icons.PreDef.MoveSW;
                case System.Drawing.ContentAlignment.BottomCenter: return Resources.Icons.PreDef.MoveDown;
                case System.Drawing.ContentAlignment.BottomRight: return Resources.Icons.PreDef.MoveSE;
                default: return Resources.Icons.PreDef.MoveReset;
            }
        }

        /// <summary>Stretch icon with the fixed point at the alignment (see <see cref="ToBitmapStretch(VerticalAlignment, HorizontalAlignment, IconSize)"/>).</summary>
        public static Bitmap ToBitmapStretch(this ContentAlignment Align, IconSize Size) { return Align.VerticalAlignment().ToBitmapStretch(Align.HorizontalAlignment(), Size); }

        /// <summary>Stretch icon with the fixed point at the horizontal alignment and <paramref name="VerticalAlignment"/>.</summary>
        public static Bitmap ToBitmapStretch(this HorizontalAlignment HorizontalAlignment, VerticalAlignment VerticalAlignment, IconSize Size) { return VerticalAlignment.ToBitmapStretch(HorizontalAlignment, Size); }

        /// <summary>The tick style that puts ticks at that side.</summary>
        public static TickStyle ToTickStyle(this AlignmentDirection Direction)
        {
            switch (Direction)
            {
                case AlignmentDirection.Left:
                case AlignmentDirection.Top: return TickStyle.TopLeft;
                default: return TickStyle.BottomRight;
            }
        }

        /// <summary>Icon of an axis name at that side.</summary>
        public static Icon ToIconAxisText(this AlignmentDirection Direction)
        {
            switch (Direction)
            {
                case AlignmentDirection.Left: return Resources.Icons.PreDef.AxisTextLeft;
                case AlignmentDirection.Top: return Resources.Icons.PreDef.AxisTextTop;
                case AlignmentDirection.Right: return Resources.Icons.PreDef.AxisTextRight;
                case AlignmentDirection.Bottom: return Resources.Icons.PreDef.AxisTextBottom;
                default: return Resources.Icons.PreDef.Empty;
            }
        }

        /// <summary>The axis icons of the sides in the set, laid over each other.</summary>
        public static Bitmap ToImage(this EnumSet<AlignmentDirection> Set, IconSize Size) { return Overlays(Set, Size, adx => adx.ToIconAxis(), Resources.Icons.PreDef.AxisNone); }

        /// <summary>The axis name icons of the sides in the set, laid over each other.</summary>
        public static Bitmap ToImageAxisText(this EnumSet<AlignmentDirection> Set, IconSize Size) { return Overlays(Set, Size, adx => adx.ToIconAxisText(), Resources.Icons.PreDef.Empty); }

        static Bitmap Overlays(EnumSet<AlignmentDirection> Set, IconSize Size, Func<AlignmentDirection, Icon> ToIcon, Icon IconNone)
        {
            AlignmentDirection[] a = Set == null ? new AlignmentDirection[0] : Set.ToArray();
            if (a.Length == 0) return IconNone.ToBitmap(Size);
            Bitmap bmp = ToIcon(a[0]).ToBitmap(Size);
            for (int i = 1; i < a.Length; i++) bmp = bmp.Overlay(ToIcon(a[i]).ToBitmap(Size));
            return bmp;
        }

        /// <summary>Names of the sides in the set, separated by commas; "none" for an empty set.</summary>
        public static string DisplayName(this EnumSet<AlignmentDirection> Set)
        {
            AlignmentDirection[] a = Set == null ? new AlignmentDirection[0] : Set.ToArray();
            return a.Length == 0 ? "none" : string.Join(", ", a.Convert(adx => adx.DisplayName()));
        }

        // ---------------- rotations of points

        /// <summary>
        /// The point mapped as an image of the size of <paramref name="ScaleReference"/> (at its
        /// location) is mapped by <see cref="Image.RotateFlip"/>: the result in the rotated image.
        /// </summary>
        public static PointF RotateFlip(this PointF pt, RotateFlipType RotateFlipType, RectangleF ScaleReference) { return pt.RotateFlip(RotateFlipType, ScaleReference, false); }

        /// <summary>
        /// As <see cref="RotateFlip(PointF, RotateFlipType, RectangleF)"/>; with <paramref name="RotateWithScaleReference"/>
        /// the location of <paramref name="ScaleReference"/> is rotated with it: the image reaches from (0, 0) to its bottom right corner.
        /// </summary>
        public static PointF RotateFlip(this PointF pt, RotateFlipType RotateFlipType, RectangleF ScaleReference, bool RotateWithScaleReference)
        {
            RectangleF r = RotateWithScaleReference ? new RectangleF(0, 0, ScaleReference.Right, ScaleReference.Bottom) : ScaleReference;
            float w = r.Width, h = r.Height;
            float x = pt.X - r.X, y = pt.Y - r.Y;
            int rot = (int)RotateFlipType & 3;
            bool flipX = (int)RotateFlipType >= 4;
            float rx, ry;
            switch (rot)
            {
                case 1: rx = h - y; ry = x; break;          // 90 degree clockwise
                case 2: rx = w - x; ry = h - y; break;      // 180 degree
                case 3: rx = y; ry = w - x; break;          // 270 degree clockwise
                default: rx = x; ry = y; break;
            }
            if (flipX) rx = (rot % 2 == 1 ? h : w) - rx;
            return new PointF(rx + r.X, ry + r.Y);
        }

        /// <summary>The length (m) turned into pixels, given the resolution (dpi) of each axis.</summary>
        public static PointF ToPixelFromLength(this PointF pt, PointF ResolutionDpi)
        {
            PointF res = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
            return new PointF(pt.X * res.X, pt.Y * res.Y);
        }

        // ---------------- RotateType

        public static string DisplayName(this RotateType Rotate)
        {
            switch (Rotate)
            {
                case RotateType.RotateNone: return "No rotation";
                case RotateType.Rotate90: return "Rotate 90°";
                case RotateType.Rotate180: return "Rotate 180°";
                case RotateType.Rotate270: return "Rotate 270°";
                default: return Rotate.ToString();
            }
        }

        public static Icon ToIcon(this RotateType Rotate)
        {
            switch (Rotate)
            {
                case RotateType.RotateNone: return Resources.Icons.PreDef.RotateNone;
                case RotateType.Rotate90: return Resources.Icons.PreDef.RotateRight90;
                case RotateType.Rotate180: return Resources.Icons.PreDef.RotateFull;
                case RotateType.Rotate270: return Resources.Icons.PreDef.RotateLeft90;
                default: return Resources.Icons.PreDef.Empty;
            }
        }

        /// <summary>The rotation (clockwise) combined with <paramref name="Flip"/>.</summary>
        public static RotateFlipType ToRotateFlipType(this RotateType Rotate, FlipType Flip = FlipType.FlipNone) { return Flip.ToRotateFlipType(Rotate); }

        // ---------------- selectors

        public static string DisplayName(this BitmapRegionSelector.Shapes Shape)
        {
            switch (Shape)
            {
                case BitmapRegionSelector.Shapes.none: return "None";
                case BitmapRegionSelector.Shapes.Rectangle: return "Rectangle";
                case BitmapRegionSelector.Shapes.Square: return "Square";
                case BitmapRegionSelector.Shapes.Ellipse: return "Ellipse";
                case BitmapRegionSelector.Shapes.Circle: return "Circle";
                default: return Shape.ToString();
            }
        }

        public static Bitmap ToIconBitmap(this BitmapRegionSelector.RegionTypes RegionType, IconSize Size)
        {
            switch (RegionType)
            {
                case BitmapRegionSelector.RegionTypes.RegionOfExclusion: return Resources.Icons.PreDef.RegionModeCut.ToBitmap(Size);
                case BitmapRegionSelector.RegionTypes.InclusionOnly: return Resources.Icons.PreDef.RegionModeFullOnly.ToBitmap(Size);
                case BitmapRegionSelector.RegionTypes.DoseRegion: return Resources.Icons.PreDef.RegionModeBase.ToBitmap(Size);
                default: return Resources.Icons.PreDef.FrameShapeRectangle.ToBitmap(Size);
            }
        }
    }
}
