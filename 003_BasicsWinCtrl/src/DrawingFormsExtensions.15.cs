using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public static partial class DrawingFormsExtensions
    {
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
    }
}
