using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    public class LateralCorrectionTests
    {
        [Fact]
        public void ToolFormOpens_ListsTheShippedScanner_WhoseCoefficientsCorrectAnImage()
        {
            // The folder beside the assemblies (the runner's -noappdomain base directory is its own).
            string pathName = LateralCorrectionToolForm.pathName;
            LateralCorrectionToolForm.pathName = Path.Combine(Path.GetDirectoryName(typeof(LateralCorrectionToolForm).Assembly.Location), "Lateral_Correction_Coefficients");
            try
            {
                using (var f = new LateralCorrectionToolForm())
                {
                    ComboBox scanners = f.Controls.OfType<ComboBox>().Single();
                    Assert.Equal(new object[] { "Identity" }, scanners.Items.Cast<object>().ToArray());

                    // The correction by the listed name (parse, coefficients per column, applied); on
                    // any failure it hands back the image given.
                    BitmapManaged image = BitmapManaged.New(new Size(40, 30), new PointF(72, 72));
                    IBitmap64 b64 = image.Bitmap64;
                    b64[5, 3] = Color64.FromArgb(1000, 2000, 3000);
                    image.Bitmap64 = b64;
                    Assert.NotSame(image, LateralCorrectionToolForm.correctImageWithLateralCorretionFactor(image, (string)scanners.Items[0]));
                }
            }
            finally
            {
                LateralCorrectionToolForm.pathName = pathName;
            }
        }
    }
}
