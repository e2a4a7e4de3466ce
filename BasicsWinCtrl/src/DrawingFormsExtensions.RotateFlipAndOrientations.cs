/*
 * Extension methods that translate orientation, flip and alignment values into the icons, labels,
 * related enum values and coordinates that stand for them. RotateFlipType values can be composed
 * and mapped to a modification value. Scan positions, split-container panel orders, trackbar tick
 * styles and vertical alignments are each turned into bitmaps or icons, display text, other enum
 * values or positions. Every method is a stateless switch over one or two enum values, so they can
 * be called in any order. Unhandled values come back as a cast -1, NaN, an empty icon, a blank
 * bitmap, the enum's own text or, for TickStyle.Flip, the unchanged input, so callers need to
 * check for these.
 */
using Resources;
using Numerics;
using BasicsWinCtrlUnsafe;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// Returns the single RotateFlipType equal to performing RotateFlipTypeFirst and then
        /// RotateFlipTypeSecond, found in a nested table keyed first by the second operation. For
        /// example, Rotate90FlipNone after Rotate90FlipNone gives Rotate180FlipNone, and
        /// RotateNoneFlipX after RotateNoneFlipX gives RotateNoneFlipNone. Order matters once a
        /// flip is involved: Rotate90FlipNone after RotateNoneFlipX gives Rotate270FlipX, while
        /// RotateNoneFlipX after Rotate90FlipNone gives Rotate90FlipX.
        /// </summary>
        public static RotateFlipType Composite(this RotateFlipType RotateFlipTypeSecond, RotateFlipType RotateFlipTypeFirst)
        {
            // The sixteen named RotateFlipType members share only eight distinct values
            // (Rotate180FlipXY equals RotateNoneFlipNone, for instance), so the eight labels in
            // each switch cover every named member.
            switch (RotateFlipTypeSecond)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    return RotateFlipTypeFirst;
                case RotateFlipType.Rotate90FlipNone:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.Rotate180FlipX;
                    }
                    // Each inner switch lists all eight values, so these breaks are reached only
                    // when RotateFlipTypeFirst is not a defined value.
                    break;
                case RotateFlipType.Rotate180FlipNone:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.Rotate90FlipX;
                    }
                    break;
                case RotateFlipType.Rotate270FlipNone:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.RotateNoneFlipX;
                    }
                    break;
                case RotateFlipType.RotateNoneFlipX:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.Rotate270FlipNone;
                    }
                    break;
                case RotateFlipType.Rotate90FlipX:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.Rotate180FlipNone;
                    }
                    break;
                case RotateFlipType.Rotate180FlipX:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.RotateNoneFlipNone;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.Rotate90FlipNone;
                    }
                    break;
                case RotateFlipType.Rotate270FlipX:
                    switch (RotateFlipTypeFirst)
                    {
                        case RotateFlipType.RotateNoneFlipNone:
                            return RotateFlipType.Rotate270FlipX;
                        case RotateFlipType.Rotate90FlipNone:
                            return RotateFlipType.RotateNoneFlipX;
                        case RotateFlipType.Rotate180FlipNone:
                            return RotateFlipType.Rotate90FlipX;
                        case RotateFlipType.Rotate270FlipNone:
                            return RotateFlipType.Rotate180FlipX;
                        case RotateFlipType.RotateNoneFlipX:
                            return RotateFlipType.Rotate90FlipNone;
                        case RotateFlipType.Rotate90FlipX:
                            return RotateFlipType.Rotate180FlipNone;
                        case RotateFlipType.Rotate180FlipX:
                            return RotateFlipType.Rotate270FlipNone;
                        case RotateFlipType.Rotate270FlipX:
                            return RotateFlipType.RotateNoneFlipNone;
                    }
                    break;
            }
            // An undefined value in either argument ends here. -1 matches no RotateFlipType
            // member, so callers can tell it apart from every real result.
            return (RotateFlipType)(-1);
        }

        /// <summary>
        /// Only six inputs have a named counterpart. Rotate90FlipX and Rotate270FlipX, and
        /// anything undefined, fall through to the default branch and return -1.
        /// </summary>
        public static RotateFlipModifications ToRotateFlipModification(this RotateFlipType RotateFlipType)
        {
            switch (RotateFlipType)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    // The identity has no named modification and is reported as a cast number.
                    // This keeps it apart from the -1 returned for unmapped inputs.
                    return (RotateFlipModifications)9999;
                case RotateFlipType.RotateNoneFlipX:
                    return RotateFlipModifications.FlipHorizontal;
                case RotateFlipType.Rotate90FlipNone:
                    return RotateFlipModifications.RotateRight90;
                case RotateFlipType.Rotate180FlipX:
                    // Rotate180FlipX is the same operation as RotateNoneFlipY. That is why it is
                    // reported as a vertical flip.
                    return RotateFlipModifications.FlipVertical;
                case RotateFlipType.Rotate180FlipNone:
                    return RotateFlipModifications.Rotate180;
                case RotateFlipType.Rotate270FlipNone:
                    return RotateFlipModifications.RotateLeft90;
                default:
                    return (RotateFlipModifications)(-1);
            }
        }

        /// <summary>
        /// Draws the marker for a scan position. The four plain rotations use the blue marker
        /// turned clockwise by the named angle, and the four flipped positions use the orange
        /// marker. Bitmap.RotateFlip changes the bitmap in place, so each case creates BMP first
        /// and then turns it before it is returned.
        /// </summary>
        public static Bitmap ToBitmap(this ScanPositions ScanPosition, IconSize Size)
        {
            Bitmap BMP;
            switch (ScanPosition)
            {
                case ScanPositions.Rotate000:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopBlue.ToBitmap(Size);
                    break;
                case ScanPositions.Rotate090:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopBlue.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case ScanPositions.Rotate180:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopBlue.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case ScanPositions.Rotate270:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopBlue.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
                // Each RotateFlipType in the flipped cases equals a vertical flip followed by the
                // named rotation, which matches the labels in DisplayName. Rotate180FlipX is a
                // pure vertical flip, and RotateNoneFlipX is a vertical flip followed by 180
                // degrees. Rotate90FlipX and Rotate270FlipX are a vertical flip followed by 90 or
                // 270 degrees.
                case ScanPositions.Rotate000Flip:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopOrange.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;
                case ScanPositions.Rotate090Flip:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopOrange.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate90FlipX);
                    break;
                case ScanPositions.Rotate180Flip:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopOrange.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case ScanPositions.Rotate270Flip:
                    BMP = Icons.PreDef.PositionMarkerMiddleLeftTopOrange.ToBitmap(Size);
                    BMP.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;
                default:
                    // Undefined positions get a new, blank 32-bit ARGB bitmap instead of a marker,
                    // sized by Width and Height for Size.
                    BMP = new Bitmap(Width(Size), Height(Size), PixelFormat.Format32bppArgb);
                    break;
            }
            return BMP;
        }



        /// <summary>
        /// Labels each scan position for display. As in ToBitmap, a flipped position is described
        /// as a vertical flip followed by the rotation.
        /// </summary>
        public static string DisplayName(this ScanPositions ScanPosition)
        {
            switch (ScanPosition)
            {
                case ScanPositions.Rotate000:
                    return "Original position";
                case ScanPositions.Rotate090:
                    return "90 deg rotated";
                case ScanPositions.Rotate180:
                    return "180 deg rotated";
                case ScanPositions.Rotate270:
                    return "270 deg rotated";
                case ScanPositions.Rotate000Flip:
                    return "Vertically flipped, not rotated";
                case ScanPositions.Rotate090Flip:
                    return "Vertically flipped, 90 deg rotated";
                case ScanPositions.Rotate180Flip:
                    return "Vertically flipped, 180 deg rotated";
                case ScanPositions.Rotate270Flip:
                    return "Vertically flipped, 270 deg rotated";
                // Values outside the eight named positions show their enum text, which for an
                // undefined value is its number.
                default:
                    return ScanPosition.ToString();
            }
        }

        /// <summary>
        /// Maps the two vertical panel orders to Orientation.Vertical and the two horizontal ones
        /// to Orientation.Horizontal. The direction along the axis is dropped, so a value and its
        /// Flip give the same Orientation. Undefined values give a cast -1.
        /// </summary>
        public static Orientation ToOrientation(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return Orientation.Vertical;
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return Orientation.Vertical;
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return Orientation.Horizontal;
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return Orientation.Horizontal;
                default:
                    return (Orientation)(-1);
            }
        }

        /// <summary>
        /// Returns the side a panel order ends on, the second word of its name: BottomTop ends at
        /// Top. For all four named orders, ToEndAlignment(x) equals ToStartAlignment(x.Flip()). For
        /// example, LeftRight ends at Right, and its flip RightLeft starts at Right.
        /// </summary>
        public static AlignmentDirection ToEndAlignment(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return AlignmentDirection.Top;
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return AlignmentDirection.Bottom;
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return AlignmentDirection.Left;
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return AlignmentDirection.Right;
                default:
                    return (AlignmentDirection)(-1);
            }
        }

        /// <summary>
        /// Returns the side a panel order starts from, the first word of its name: BottomTop starts
        /// at Bottom and LeftRight at Left. Undefined values give a cast -1.
        /// </summary>
        public static AlignmentDirection ToStartAlignment(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return AlignmentDirection.Bottom;
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return AlignmentDirection.Top;
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return AlignmentDirection.Right;
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return AlignmentDirection.Left;
                default:
                    return (AlignmentDirection)(-1);
            }
        }

        /// <summary>
        /// Reverses the direction of a panel order on the same axis, so applying it twice gives
        /// back each of the four named values. Undefined values give a cast -1 rather than being
        /// returned unchanged.
        /// </summary>
        public static SplitContainerWinCtrl.PanelOrientation Flip(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return SplitContainerWinCtrl.PanelOrientation.TopBottom;
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return SplitContainerWinCtrl.PanelOrientation.BottomTop;
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return SplitContainerWinCtrl.PanelOrientation.LeftRight;
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return SplitContainerWinCtrl.PanelOrientation.RightLeft;
                default:
                    return (SplitContainerWinCtrl.PanelOrientation)(-1);
            }
        }

        /// <summary>
        /// Picks the arrow icon for the side the order ends on, the same side ToEndAlignment
        /// returns; TopBottom, for example, gets the bottom icon. Undefined values get the empty
        /// icon.
        /// </summary>
        public static Icon ToIcon(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return Icons.PreDef.PanelAlignmentDirectionTop;
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return Icons.PreDef.PanelAlignmentDirectionBottom;
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return Icons.PreDef.PanelAlignmentDirectionLeft;
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return Icons.PreDef.PanelAlignmentDirectionRight;
                default:
                    return Icons.PreDef.Empty;
            }
        }


        /// <summary>
        /// Spells out the panel order in words; undefined values fall back to the enum text.
        /// </summary>
        public static string DisplayName(this SplitContainerWinCtrl.PanelOrientation PanelOrientation)
        {
            switch (PanelOrientation)
            {
                case SplitContainerWinCtrl.PanelOrientation.BottomTop:
                    return "Bottom to top";
                case SplitContainerWinCtrl.PanelOrientation.TopBottom:
                    return "Top to bottom";
                case SplitContainerWinCtrl.PanelOrientation.RightLeft:
                    return "Right to left";
                case SplitContainerWinCtrl.PanelOrientation.LeftRight:
                    return "Left to right";
                default:
                    return PanelOrientation.ToString();
            }
        }

        /// <summary>
        /// Turns a single-sided tick style into the side it names for the given orientation. With
        /// Orientation.Horizontal, BottomRight becomes Right and TopLeft becomes Left. With any
        /// other orientation value, including an undefined one, they become Bottom and Top.
        /// </summary>
        public static AlignmentDirection ToAlignmentDirection(this TickStyle Tick, Orientation Orientation)
        {
            switch (Tick)
            {
                case TickStyle.BottomRight:
                    if (Orientation == Orientation.Horizontal) return AlignmentDirection.Right;
                    return AlignmentDirection.Bottom;
                case TickStyle.TopLeft:
                    if (Orientation == Orientation.Horizontal) return AlignmentDirection.Left;
                    return AlignmentDirection.Top;
            }

            // Both, None and undefined tick styles name no single side and give a cast -1.
            return (AlignmentDirection)(-1);
        }

        /// <summary>
        /// Counts the sides a tick style draws on: 1 for TopLeft or BottomRight, 2 for Both and 0
        /// for None. -1 marks an undefined value.
        /// </summary>
        public static int NumberOfAlignments(this TickStyle Tick)
        {
            switch (Tick)
            {
                case TickStyle.TopLeft:
                case TickStyle.BottomRight:
                    return 1;
                case TickStyle.Both:
                    return 2;
                case TickStyle.None:
                    return 0;
                default:
                    break;
            }
            return -1;
        }


        /// <summary>
        /// Replaces the set of tick sides by its complement: TopLeft and BottomRight swap, and Both
        /// and None swap. NumberOfAlignments of the result is therefore 2 minus that of the input;
        /// Both (2), for example, becomes None (0).
        /// </summary>
        public static TickStyle Flip(this TickStyle Tick)
        {
            switch (Tick)
            {
                case TickStyle.BottomRight:
                    return TickStyle.TopLeft;
                case TickStyle.TopLeft:
                    return TickStyle.BottomRight;
                case TickStyle.Both:
                    return TickStyle.None;
                case TickStyle.None:
                    return TickStyle.Both;
                default:
                    break;
            }
            // Unlike the other mapping methods here, Flip returns an undefined tick style
            // unchanged rather than as -1.
            return Tick;
        }


        /// <summary>
        /// Lets a ContentAlignment be built starting from the vertical value by forwarding to the
        /// overload that takes the horizontal value first, with the arguments swapped. Enum
        /// variables of different types don't convert implicitly, so the call resolves to that
        /// other overload and doesn't recurse.
        /// </summary>
        public static ContentAlignment ContentAlignment(this VerticalAlignment VerticalAlignment, HorizontalAlignment HorizontalAlignment)
        {
            return ContentAlignment(HorizontalAlignment, VerticalAlignment);
        }

        /// <summary>
        /// Top and Bottom get up and down arrows, and Middle gets the vertical-centering icon.
        /// Anything else gets the empty icon.
        /// </summary>
        public static Icon ToIconArrow(this VerticalAlignment VerticalAlignment)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return Icons.PreDef.MoveUp;
                case VerticalAlignment.Middle:
                    return Icons.PreDef.CenterVertical;
                case VerticalAlignment.Bottom:
                    return Icons.PreDef.MoveDown;
                default:
                    return Icons.PreDef.Empty;
            }
        }

        /// <summary>
        /// Builds the vertical dot icons from the horizontal ones. Rotate90FlipNone turns the left
        /// edge into the top edge, so Top uses the turned left-dot icon and Middle the turned
        /// center-dot icon.
        /// </summary>
        public static Bitmap ToBitmapDot(this VerticalAlignment VerticalAlignment, IconSize Size)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return Icons.PreDef.DotHorizontalLeft.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Middle:
                    return Icons.PreDef.DotHorizontalCenter.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Bottom:
                    // Rotate270FlipX moves the left edge to the bottom and equals a top-to-bottom
                    // mirror of the Rotate90FlipNone result. The Bottom icon is therefore the Top
                    // icon mirrored, not just turned the other way.
                    return Icons.PreDef.DotHorizontalLeft.ToBitmap(Size, RotateFlipType.Rotate270FlipX);
                default:
                    // Undefined alignments get a new, blank 32-bit ARGB bitmap sized by Width and
                    // Height for Size.
                    return new Bitmap(Width(Size), Height(Size), PixelFormat.Format32bppArgb);
            }
        }

        /// <summary>
        /// Uses the same scheme as ToBitmapDot with the frame icons. The left frame is turned by
        /// Rotate90FlipNone for Top and by Rotate270FlipX for Bottom, and the center frame is
        /// turned for Middle. Undefined values get a blank bitmap.
        /// </summary>
        public static Bitmap ToBitmapFrame(this VerticalAlignment VerticalAlignment, IconSize Size)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return Icons.PreDef.FrameAlignmentLeft.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Middle:
                    return Icons.PreDef.FrameAlignmentCenter.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Bottom:
                    return Icons.PreDef.FrameAlignmentLeft.ToBitmap(Size, RotateFlipType.Rotate270FlipX);
                default:
                    return new Bitmap(Width(Size), Height(Size), PixelFormat.Format32bppArgb);
            }
        }

        /// <summary>
        /// Uses the same scheme again for the stretch icons. The stretch-from-left image becomes
        /// the Top and Bottom icons, and the stretch-from-center image is turned for Middle.
        /// </summary>
        public static Bitmap ToBitmapStretch(this VerticalAlignment VerticalAlignment, IconSize Size)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return Icons.PreDef.StretchHorizontallyFromLeft.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Middle:
                    return Icons.PreDef.StretchHorizontallyFromCenter.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                case VerticalAlignment.Bottom:
                    return Icons.PreDef.StretchHorizontallyFromLeft.ToBitmap(Size, RotateFlipType.Rotate270FlipX);
                default:
                    return new Bitmap(Width(Size), Height(Size), PixelFormat.Format32bppArgb);
            }
        }

        /// <summary>
        /// Chooses one of nine stretch icons from the vertical and horizontal alignments by placing
        /// four source images. The corners come from StretchTopLeftH, and the top and bottom
        /// centers from StretchMiddleLeftH. The left and right middles come from
        /// StretchMiddleLeftV, and the center from StretchMiddleCenterH.
        /// </summary>
        public static Bitmap ToBitmapStretch(this VerticalAlignment VerticalAlignment, HorizontalAlignment HorizontalAlignment, IconSize Size)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            // Each corner moves the source's top-left mark to where it is needed.
                            // Rotate90FlipX sends the top-left corner to the top-right and flips
                            // it back, leaving it in place but transposed. Rotate90FlipNone moves
                            // it to the top-right, Rotate270FlipNone to the bottom-left and
                            // Rotate270FlipX to the bottom-right.
                            return Icons.PreDef.StretchTopLeftH.ToBitmap(Size, RotateFlipType.Rotate90FlipX);
                        case HorizontalAlignment.Center:
                            // Rotate90FlipNone carries the middle of the left edge to the middle
                            // of the top edge. The Bottom case uses Rotate270FlipX to carry it to
                            // the middle of the bottom edge instead.
                            return Icons.PreDef.StretchMiddleLeftH.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                        case HorizontalAlignment.Right:
                            return Icons.PreDef.StretchTopLeftH.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                    }
                    break;
                case VerticalAlignment.Middle:
                    switch (HorizontalAlignment)
                    {
                        // The left and right middles use the V image unturned and mirrored with
                        // RotateNoneFlipX.
                        case HorizontalAlignment.Left:
                            return Icons.PreDef.StretchMiddleLeftV.ToBitmap(Size, RotateFlipType.RotateNoneFlipNone);
                        case HorizontalAlignment.Center:
                            return Icons.PreDef.StretchMiddleCenterH.ToBitmap(Size, RotateFlipType.Rotate90FlipNone);
                        case HorizontalAlignment.Right:
                            return Icons.PreDef.StretchMiddleLeftV.ToBitmap(Size, RotateFlipType.RotateNoneFlipX);
                    }
                    break;
                case VerticalAlignment.Bottom:
                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return Icons.PreDef.StretchTopLeftH.ToBitmap(Size, RotateFlipType.Rotate270FlipNone);
                        case HorizontalAlignment.Center:
                            return Icons.PreDef.StretchMiddleLeftH.ToBitmap(Size, RotateFlipType.Rotate270FlipX);
                        case HorizontalAlignment.Right:
                            return Icons.PreDef.StretchTopLeftH.ToBitmap(Size, RotateFlipType.Rotate270FlipX);
                    }
                    break;
            }
            // Combinations with an undefined value in either argument end here with a new, blank
            // 32-bit ARGB bitmap.
            return new Bitmap(Width(Size), Height(Size), PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Top and Bottom map to the tick style on that side. Middle, which has no side of its own,
        /// and undefined values map to TickStyle.None.
        /// </summary>
        public static TickStyle ToTickStyle(this VerticalAlignment VerticalAlignment)
        {
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    return TickStyle.TopLeft;
                case VerticalAlignment.Bottom:
                    return TickStyle.BottomRight;
            }
            return TickStyle.None;
        }

        /// <summary>
        /// Uses the lowercased enum name, so Top becomes "top". ToLower follows the current
        /// culture, and an undefined value shows as its number.
        /// </summary>
        public static string DisplayName(this VerticalAlignment VerticalAlignment)
        {
            return VerticalAlignment.ToString().ToLower();
        }

        /// <summary>
        /// Gives the alignment as a fraction of a height measured from the top: 0, 0.5 or 1. For a
        /// height of 200, Middle sits at 100.
        /// </summary>
        public static float ToPositionRelative(this VerticalAlignment Alignment)
        {
            switch (Alignment)
            {
                case BasicsWinCtrl.VerticalAlignment.Top:
                    return 0;
                case BasicsWinCtrl.VerticalAlignment.Middle:
                    return 0.5f;
                case BasicsWinCtrl.VerticalAlignment.Bottom:
                    return 1;
                default:
                    break;
            }
            // NaN, unlike 0, can't be mistaken for Top. It carries through any arithmetic and
            // fails every comparison, so an undefined alignment yields NaN positions.
            return float.NaN;
        }

        /// <summary>
        /// Returns the absolute y coordinate of the alignment within rec. For rec at Y = 10 with
        /// Height = 40, Top is 10 and Bottom is 50, because RectangleF.Bottom is Y + Height. Middle
        /// is taken from the Middle helper.
        /// </summary>
        public static float ToPosition(this VerticalAlignment Alignment, RectangleF rec)
        {
            switch (Alignment)
            {
                case BasicsWinCtrl.VerticalAlignment.Top:
                    return rec.Top;
                case BasicsWinCtrl.VerticalAlignment.Middle:
                    return Middle(rec);
                case BasicsWinCtrl.VerticalAlignment.Bottom:
                    return rec.Bottom;
                default:
                    break;
            }
            // Undefined alignments give NaN, as ToPositionRelative does.
            return float.NaN;
        }

    }

}
