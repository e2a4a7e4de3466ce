/*
 * Builds a one-page PDF with DocumentWriterPdf, holding a line of text and a small red bitmap, and
 * writes it to a temporary file. It then checks the file with the poppler command-line tools:
 * pdfinfo for the page count, pdftotext for the text and pdfimages for the embedded image. Run
 * starts each tool with redirected output and asserts a zero exit code, so a tool error fails the
 * test with the tool's stderr text.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    public class PdfTests
    {
        // Runs a poppler tool; a missing tool fails the test (Process.Start throws).
        static string Run(string tool, string args)
        {
            var psi = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                // Both streams are drained before WaitForExit, since the tool could otherwise
                // stall while writing into a full pipe.
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, tool + " failed: " + error);
                return output;
            }
        }

        [Fact]
        public void PdfWriterWritesPageTextAndImageAReaderAccepts()
        {
            // A random name in the temp folder keeps repeated or parallel runs from sharing one
            // file; finally deletes it even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            try
            {
                // As BitmapManagedDocumentor.Create does: a page, then drawing, then Write to a stream.
                using (var writer = new DocumentWriterPdf("PdfTests", "FilmQaPro.Tests"))
                using (var img = new Bitmap(16, 16))
                using (var font = new Font("Arial", 12f))
                {
                    using (Graphics g = Graphics.FromImage(img))
                        g.Clear(Color.Red);
                    writer.NewPage(DocumentWriter.PageSizeDefault);
                    Rectangle rc = writer.PageClientRectangle;
                    writer.DrawString("FilmQaPro report", font, rc.Location, Color.Black);
                    // The 16 by 16 bitmap is drawn scaled into a 64 by 64 box, 40 units below the
                    // text; pdfimages reports the image's own pixel size, not the box.
                    writer.DrawImage(img, new Rectangle(rc.Left, rc.Top + 40, 64, 64));
                    using (var fs = new FileStream(file, FileMode.Create))
                        writer.Write(fs);
                }

                // The \b after 1 keeps a count such as 12 from matching.
                Assert.Matches(@"Pages:\s+1\b", Run("/usr/bin/pdfinfo", "\"" + file + "\""));
                // The trailing "-" makes pdftotext print to standard output, which Run returns.
                Assert.Contains("FilmQaPro report", Run("/usr/bin/pdftotext", "\"" + file + "\" -"));
                // pdfimages -list: two header lines, then one line per image (16 x 16).
                Assert.Matches(@"\n\s*1\s+\d+\s+image\s+16\s+16\s", Run("/usr/bin/pdfimages", "-list \"" + file + "\""));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
