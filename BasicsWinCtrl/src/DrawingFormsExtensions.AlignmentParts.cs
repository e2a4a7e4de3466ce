/*
 * Splits a content alignment into its horizontal and vertical parts, tells which axes a flip
 * mirrors, and adds small rectangle and menu helpers. The centre and middle cases are the
 * defaults, so any alignment not listed, such as a combination of flags, falls there.
 */
using System;
using System.Drawing;
using Basics;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
        /// <summary>
        /// The left column maps to Left and the right column to Right; the centre column and any
        /// other value give Center.
        /// </summary>
        public static HorizontalAlignment HorizontalAlignment(this ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                case System.Drawing.ContentAlignment.MiddleLeft:
                case System.Drawing.ContentAlignment.BottomLeft: return System.Windows.Forms.HorizontalAlignment.Left;
                case System.Drawing.ContentAlignment.TopRight:
                case System.Drawing.ContentAlignment.MiddleRight:
                case System.Drawing.ContentAlignment.BottomRight: return System.Windows.Forms.HorizontalAlignment.Right;
                default: return System.Windows.Forms.HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// The top row maps to Top and the bottom row to Bottom; the middle row and any other value
        /// give Middle.
        /// </summary>
        public static VerticalAlignment VerticalAlignment(this ContentAlignment Align)
        {
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                case System.Drawing.ContentAlignment.TopCenter:
                case System.Drawing.ContentAlignment.TopRight: return BasicsWinCtrl.VerticalAlignment.Top;
                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.BottomCenter:
                case System.Drawing.ContentAlignment.BottomRight: return BasicsWinCtrl.VerticalAlignment.Bottom;
                default: return BasicsWinCtrl.VerticalAlignment.Middle;
            }
        }

        /// <summary>Mirrors the X coordinate: FlipX and FlipXY.</summary>
        public static bool FlipsX(this FlipType Flip) { return Flip == FlipType.FlipX || Flip == FlipType.FlipXY; }

        /// <summary>Mirrors the Y coordinate: FlipY and FlipXY.</summary>
        public static bool FlipsY(this FlipType Flip) { return Flip == FlipType.FlipY || Flip == FlipType.FlipXY; }

        /// <summary>The rectangle made smaller by <paramref name="Amount"/> on every side.</summary>
        public static System.Drawing.Rectangle Deflate(this System.Drawing.Rectangle rec, int Amount) { return rec.Deflate(Amount, Amount, Amount, Amount); }

        /// <summary>Adds the items to the drop-down of the menu item and returns them.</summary>
        public static T[] AddTo<T>(this System.Windows.Forms.ToolStripMenuItem MenuItem, T[] Items) where T : System.Windows.Forms.ToolStripItem { return Items.AddTo(MenuItem.DropDownItems); }
    }
}
