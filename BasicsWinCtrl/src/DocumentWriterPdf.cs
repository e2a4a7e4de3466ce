/*
 * Turns the drawing calls of the DocumentWriter base into a sharpPDF document held in memory and
 * writes it to a stream. The constructor fills in a missing name and author, and Clear then starts
 * a new document with no current page. NewPage must be called before any draw call; without a
 * page, each draw call passes a message to ExceptionRequest. Every draw call flips the y axis by
 * subtracting from the page height, so callers pass top-down coordinates. Disposing drops the
 * document and page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    [DisplayName("Portable Document Format (PDF)"), Basics.FileExtension("pdf"),DisplayIconName("PdfRed")]
    public class DocumentWriterPdf : DocumentWriter, IDocumentWriter, IDisposable
    {
        private sharpPDF.pdfDocument pdfDoc;
        private sharpPDF.pdfPage pdfPage;
        public string Name 
        {
            get;
            private set;
        }
        public string Author 
        {
            get;
            private set;

        }
        public DocumentWriterPdf() : this (null,null)
        {
        }
        public DocumentWriterPdf (string Name) : this (Name,null)
        {
        }
        public DocumentWriterPdf (string Name, string Author)
        {
            // A missing name becomes the first space-separated token of the command line, so
            // "app.exe -v" yields "app.exe".
            if (Name.IsNullOrTrimmedEmpty ())
                Name = Environment.CommandLine.Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries)[0];
            if (Author.IsNullOrTrimmedEmpty())
                Author = Origin;
            this.Name = Name;
            this.Author = Author;
            // Clear builds pdfDoc from Name and Author, so it has to run after both are assigned.
            Clear ();
            PageMargin = DocumentWriter.PageMarginDefault;
            Disposing += this_Disposing;
        }

        public override void Clear() 
        {
            base.Clear();
            pdfDoc = new sharpPDF.pdfDocument(Name, Author);
            pdfPage = null;
        }

        public override void DrawImage(Image img, Rectangle rc) 
        {
            if (img.IsNullOrEmpty ())
                return;
            // The y value is measured from the rectangle's bottom edge, so on an 842-high page a
            // rectangle ending at 200 sits at 642.
            if (pdfPage != null)
                pdfPage.addImage(img, rc.Left, pdfPage.height - rc.Bottom, rc.Height, rc.Width);
            else
                ExceptionRequest ("DocumentWriterPdf.DrawImage: No page available.");
        }
        public override void DrawString(string str, Font font, Point location, Color color)
        {
            if (pdfPage != null) 
            {
                int fontSize = font.ToPdfSize  ();
                // The font size is also subtracted so that location marks the top of the text:
                // height 842, Y 100 and size 12 give 730.
                pdfPage.addText(str, location.X, pdfPage.height - location.Y - fontSize, font.ToPdfFont (), fontSize, color.ToPdfColor ());
            }
            else 
                ExceptionRequest ("DocumentWriterPdf.DrawString: No page available.");
        }

        public override SizeF MeasureString(string str, Font font) 
        {
            int fontSize = font.ToPdfSize  ();
            // The height returned is only the font size. Measuring goes through the document, so
            // it works before any page exists.
            return new SizeF((float)pdfDoc.MeasureStringWidth(str, fontSize, font.ToPdfFont ()), fontSize);
        }

        public override void DrawLine(Point p1, Point p2, Pen pen) 
        {
            if (pdfPage != null) 
            {
                pdfPage.drawLine(p1.X,  pdfPage.height - p1.Y, p2.X, pdfPage.height - p2.Y, pen.DashStyle.ToPdfLineStyle (), pen.Color.ToPdfColor (), pen.Width.ToIntMax ());
            }
            else 
                ExceptionRequest ("DocumentWriterPdf.DrawLine: No page available.");
        }
        public override void FillRectangle(Rectangle rc, Color color)  
        {
            if (pdfPage != null) 
            {
                sharpPDF.pdfColor pdfColor = color.ToPdfColor ();
                // The flipped top-left and bottom-right corners are passed, and the same color is
                // used for both the border and the fill.
                pdfPage.drawRectangle(rc.Left,  pdfPage.height - rc.Top, rc.Right, pdfPage.height - rc.Bottom, pdfColor, pdfColor);
            }
            else 
                ExceptionRequest ("DocumentWriterPdf.FillRectangle: No page available.");
        }
        public override void NewPage (Size sz)
        {
            base.NewPage(sz);
            // The added page becomes the target of all later draw calls.
            pdfPage = pdfDoc.addPage(sz.Height, sz.Width);
        }
        public override Size PageSize
        {
            get
            {
                // Before the first NewPage, this returns Size.Empty.
                return (pdfPage != null) ? new Size(pdfPage.width, pdfPage.height) : Size.Empty;
            }

        }
        public override Padding PageMargin 
        {
            get;
            set;
        }
        public override void Write(Stream stream) 
        {
            if (pdfDoc != null) 
                pdfDoc.createPDF(stream);
            else 
                ExceptionRequest ("DocumentWriterPdf.Write: No document available.");
        }

        /// <summary>
        /// After this runs, draw calls and Write report through ExceptionRequest.
        /// </summary>
        private void this_Disposing(object sender, EventArgs e)
        {
            pdfDoc = null;
            pdfPage = null;
        }
    }
}
