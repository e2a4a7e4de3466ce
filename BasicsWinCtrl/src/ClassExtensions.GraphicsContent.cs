using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        /// <summary>
        /// The content of a view (chart, iso map, profile, histogram) drawn into a new bitmap of the
        /// view's <see cref="IGraphicsContent.ContentSize"/> (at least 1 x 1 pixel), as the documentor
        /// puts it into a report.
        /// </summary>
        public static Bitmap GetContentBitmap(this IGraphicsContent Content)
        {
            Size sz = Content.ContentSize;
            var bmp = new Bitmap(System.Math.Max(1, sz.Width), System.Math.Max(1, sz.Height));
            Content.DrawContentToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            return bmp;
        }

        /// <summary>
        /// Resizes the view so that its content gets the size <paramref name="ContentSize"/>: first to
        /// <see cref="IGraphicsContentControl.SizeFromContentSize"/>, then, because the layout of axes
        /// and labels can change with the size, corrected by the remaining difference until the
        /// content size matches or 10 steps are done. A view that is no control is left alone.
        /// </summary>
        public static void SizeIteratedFromContentSize(this IGraphicsContentControl Content, Size ContentSize)
        {
            var ctl = Content as Control;
            if (ctl == null) return;
            ctl.Size = Content.SizeFromContentSize(ContentSize);
            for (int i = 0; i < 10; i++)
            {
                Size now = Content.ContentSize;
                int dw = ContentSize.Width - now.Width, dh = ContentSize.Height - now.Height;
                if (dw == 0 && dh == 0) break;
                Size next = new Size(System.Math.Max(1, ctl.Width + dw), System.Math.Max(1, ctl.Height + dh));
                if (next == ctl.Size) break;
                ctl.Size = next;
            }
        }

        /// <summary>The object serialized to bytes by <see cref="RecurSerializable.SerializeToMem(object)"/> (the documentor keeps its views so).</summary>
        public static byte[] SerializeToMem(this IRecurSerializable Obj) { return RecurSerializable.SerializeToMem(Obj); }
    }
}
