using System;
using System.Drawing;
using System.Drawing.Imaging;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Drawing helpers, geometry and parsing of 003 that run without the licence: the results the
    /// mends of issue 28 (group 5) put right.
    /// </summary>
    public class BasicsWinCtrlMendsG5Tests
    {
        [Fact]
        public void DocumentWriterParallel_TableColumnWithoutMaster_IsPassedOn()
        {
            var mem = new DocumentWriterMem();
            var par = new DocumentWriterParallel();
            par.DocumentWriters.Add(mem);
            par.NewPage(DocumentWriter.PageSizeDefault);
            Rectangle rc = par.DrawTableColumn(new Point(10, 10), new Size(50, 10), DocumentWriter.FormatTableColumnDefault, "a", "b");
            Assert.Equal(Rectangle.Empty, rc);
        }

        [Fact]
        public void DrawStringRectangle_WithAPen_LeavesTheGraphicsUntransformed()
        {
            using (var bmp = new Bitmap(60, 60))
            using (var g = Graphics.FromImage(bmp))
            using (var pen = new Pen(Color.Black))
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                g.DrawStringRectangle("ab", font, pen, new PointF(30f, 30f), 30f, ContentAlignment.MiddleCenter);
                Assert.True(g.Transform.IsIdentity);
            }
        }
    }
}
