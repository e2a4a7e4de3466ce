/*
 * Declares a paged drawing surface: pages of a chosen size are started, then text, lines, filled
 * rectangles and images are drawn on them, text can be measured first, and the result is written
 * to a stream.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Documents
{
    public interface IDocumentWriter
    {
        void Clear();
        void NewPage(Size sz);
        Size PageSize { get;}
        int PageNumber { get;}
        Padding PageMargin { get; set;}
        void DrawString(string str, Font font, Point location, Color color);
        SizeF MeasureString(string str, Font font);                
        void DrawLine(Point p1, Point p2,Pen pen);
        void FillRectangle(Rectangle rc,Color color);
        void DrawImage(Image img, Rectangle rc);
        void Write(Stream stream);
    }
}
