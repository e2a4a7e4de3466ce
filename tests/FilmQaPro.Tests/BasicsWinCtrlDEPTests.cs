/*
 * Tests small helpers that work without the licence: a parallel document writer, a text drawing
 * helper, alpha-weighted statistics, mirrored bitmap copies, rotate-flip and colour-matrix
 * conversions, ellipse geometry, CSV parsing, cloning, padding shifts, row filters, point
 * conversion and pen serialization. Each test builds its own objects, calls one member and
 * compares the result with a value worked out by hand. No state is shared between tests, so they
 * can run in any order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Drawing helpers, geometry and parsing of 003 (D, E, P) that run without the licence.
    /// </summary>
    public class BasicsWinCtrlDEPTests
    {
        [Fact]
        public void DocumentWriterParallel_TableColumnWithoutMaster_IsPassedOn()
        {
            // The memory writer is the only member of the parallel writer, and the parallel writer
            // has no master writer set.
            var mem = new DocumentWriterMem();
            var par = new DocumentWriterParallel();
            par.DocumentWriters.Add(mem);
            // A page is opened before the table column is drawn.
            par.NewPage(DocumentWriter.PageSizeDefault);
            Rectangle rc = par.DrawTableColumn(new Point(10, 10), new Size(50, 10), DocumentWriter.FormatTableColumnDefault, "a", "b");
            // The parallel writer is expected to return Rectangle.Empty here instead of a measured
            // rectangle.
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
                // Whatever rotation or shift the helper applies while drawing must be undone by
                // the time it returns; otherwise everything drawn on g afterwards would be
                // displaced.
                Assert.True(g.Transform.IsIdentity);
            }
        }

        [Fact]
        public void Statistics_MaskedByHalfAlpha_IsThePlainDeviation()
        {
            // Two pixels of alpha 0.5 with red 0 and 1: mean 0.5, deviation 0.5.
            var bmp = new BitmapFloatARGB(new float[][] { new float[] { 0.5f, 0f, 0f, 0f, 0.5f, 1f, 1f, 1f } }, new PointF(72f, 72f));
            var stat = bmp.ToStatistics(true)[ColorChannel.R];
            Assert.Equal(0.5, stat.Ave, 6);
            // 0.5 is the population form sqrt((0.25 + 0.25) / 2); a sample form would give about
            // 0.707.
            Assert.Equal(0.5, stat.StdDev, 6);
        }

        [Fact]
        public void CopyFromBitmap_NegativeWidth_GivesAMirroredCopy()
        {
            // Three pixels, each with alpha 1 and red values 1, 2 and 3.
            var from = new BitmapFloatARGB(new float[][] { new float[] { 1f, 1f, 0f, 0f, 1f, 2f, 0f, 0f, 1f, 3f, 0f, 0f } }, new PointF(72f, 72f));
            var to = new BitmapFloatARGB(new Size(3, 1), new PointF(72f, 72f));
            // The source rectangle starts at column 2 and has width -3, so columns 2, 1 and 0 are
            // read in that order and land at columns 0, 1 and 2 of the target.
            to.CopyFromBitmap(from, Point.Empty, new Rectangle(2, 0, -3, 1));
            Assert.Equal(new float[] { 3f, 2f, 1f }, new float[] { to[0, 0].R, to[1, 0].R, to[2, 0].R });
        }

        [Fact]
        public void ToRotateFlipModification_OfAVerticalFlip_IsFlipVertical()
        {
            // RotateNoneFlipY flips top to bottom, which is FlipVertical.
            Assert.Equal(RotateFlipModifications.FlipVertical, RotateFlipType.RotateNoneFlipY.ToRotateFlipModification());
        }

        [Fact]
        public void ColorsInverted_KeepsTheTranslationOfTheGivenMatrix()
        {
            // The given matrix adds 0.1 to red, so red after inversion is 1 - r + 0.1.
            var shift = new ColorMatrix { Matrix40 = 0.1f };
            ColorMatrix m = shift.ColorsInverted();
            Assert.Equal(-1f, m.Matrix00, 5);
            // Matrix00 is the factor on red and Matrix40 the constant term: 1 from the inversion
            // plus the 0.1 shift.
            Assert.Equal(1.1f, m.Matrix40, 5);
        }

        [Fact]
        public void EllipseFromConicCoefficients_SitsAtTheCentreGiven_AndIsWhole()
        {
            // If the coefficients are read as 0.25 x² + 0·xy + 1·y² = 1 about (10, 5), the
            // semi-axes are 1 / sqrt(0.25) = 2 and 1, and the arc is a closed ellipse.
            var e = new EllipticalArcF(0.25, 0d, 1d, new PointF(10f, 5f));
            Assert.Equal(10f, e.MiddleCenter.X, 4);
            Assert.Equal(5f, e.MiddleCenter.Y, 4);
            Assert.Equal(2f, e.RadiusMajor, 4);
            Assert.Equal(360f, e.SweepAngleDeg);
        }

        [Fact]
        public void FociDistance_SetAgain_KeepsTheFociWhereTheyAre()
        {
            var e = new EllipticalArcF(new PointF(3f, 4f), 2f, 1f, 45f);
            PointF f1 = e.Focus1, f2 = e.Focus2;
            float d = e.FociDistance;
            // Writing back the value just read must not move either focus by more than four
            // decimals.
            e.FociDistance = d;
            Assert.Equal(d, e.FociDistance, 4);
            Assert.Equal(f1.X, e.Focus1.X, 4);
            Assert.Equal(f1.Y, e.Focus1.Y, 4);
            Assert.Equal(f2.X, e.Focus2.X, 4);
            Assert.Equal(f2.Y, e.Focus2.Y, 4);
        }

        [Fact]
        public void Pixels_OfARotatedEllipse_StepAboutOneUnit()
        {
            var e = new EllipticalArcF(PointF.Empty, 20f, 10f, 45f);
            // The 45-degree tilt makes the outline run diagonally to the pixel grid, which is the
            // hard case for stepping.
            PointF[] p = e.Pixels();
            for (int i = 1; i < p.Length; i++)
                Assert.True(p[i].Subtract(p[i - 1]).NormSqr() < 2f, "step " + i);
        }

        [Fact]
        public void PointsAtXAndY_OfARotatedEllipse_LieOnIt()
        {
            var e = new EllipticalArcF(new PointF(1f, 2f), 2f, 1f, 30f);
            var conic = e.EllipseRotatedShifted;
            // The vertical line x = 1.5 lies near the centre x = 1 and crosses the ellipse twice.
            // For points on the curve, Offset is zero.
            PointF[] pts = e.PointsAtX(1.5f);
            Assert.Equal(2, pts.Length);
            foreach (PointF pt in pts)
                Assert.Equal(0d, conic.Offset(pt), 4);
            pts = e.PointsAtY(2.5f);
            Assert.Equal(2, pts.Length);
            foreach (PointF pt in pts)
                Assert.Equal(0d, conic.Offset(pt), 4);
        }

        [Fact]
        public void Circumference_OfAPartialArc_IsItsLength()
        {
            var e = new EllipticalArcF(PointF.Empty, 2f, 1f, 0f) { StartAngleDeg = 0f, SweepAngleDeg = 30f };
            double len = 0d;
            for (int i = 0; i < 3000; i++)
                len += e.PointAtAngle(i * 0.01f).Subtract(e.PointAtAngle((i + 1) * 0.01f)).NormSqr();
            Assert.Equal(len, e.Circumference, 3);
        }

        [Fact]
        public void CsvToDouble_BlankLineBetweenNumbers_KeepsItsPlace()
        {
            string nl = Environment.NewLine;
            // The three lines are "1", an empty line and "2". The empty line becomes NaN, so the 2
            // stays at index 2.
            double[] d = ParameterizedObjectGridWinCtrl.CsvToDouble("1" + nl + nl + "2", false);
            Assert.Equal(new double[] { 1d, double.NaN, 2d }, d);
        }

        [Fact]
        public void PointNDOfT_Clone_HasItsOwnCoordinates()
        {
            var p = new PointND<int>(5, 1, 2);
            var c = (PointND<int>)p.Clone();
            // If Clone shared the Coordinates array, this write would change p as well.
            c.Coordinates[0] = 9;
            Assert.Equal(1, p.Coordinates[0]);
        }

        [Fact]
        public void PaddingShift_MovesTheContentTheWayItNames_KeepingTheTotal()
        {
            var pd = new System.Windows.Forms.Padding(5);
            // Padding(5) has 5 on each side. The integer 0 gives the same result as
            // AlignmentDirection.Right. Left and right always add up to 10.
            Assert.Equal(new System.Windows.Forms.Padding(7, 5, 3, 5), pd.Shift(2, 0));
            Assert.Equal(new System.Windows.Forms.Padding(7, 5, 3, 5), pd.Shift(2, AlignmentDirection.Right));
            // Top shrinks to 3 and bottom grows to 7, which moves the content up while the total
            // stays 10.
            Assert.Equal(new System.Windows.Forms.Padding(5, 3, 5, 7), pd.Shift(2, AlignmentDirection.Top));
        }

        [Fact]
        public void DataRowsFilter_ReturnsTheRowsThatMatch()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("v", typeof(int));
            for (int i = 0; i < 4; i++) table.Rows.Add(i);
            // For the values 0 to 3, only 1 and 3 are odd, and they come back in table order.
            System.Data.DataRow[] odd = table.Rows.Filter(r => (int)r["v"] % 2 == 1);
            Assert.Equal(new[] { 1, 3 }, new[] { (int)odd[0]["v"], (int)odd[1]["v"] });
            Assert.Equal(2, odd.Length);
        }

        [Fact]
        public void PointDbl_FromAPoint_KeepsTheCoordinates()
        {
            // Assigning a Point to a PointDbl uses an implicit conversion.
            PointDbl p = new Point(510, 255);
            Assert.Equal(510, p.X);
            Assert.Equal(255, p.Y);
        }

        [Fact]
        public void Pen_SavedAndRead_KeepsItsDashStyle()
        {
            using (var pen = new Pen(Color.Red, 2f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
            {
                // The pen is written into a byte buffer under the key prefix + "pen".
                byte[] mem = Basics.RecurSerializable.SerializeFlatToMem((p, info, c) => info.AddPen(p + "pen", pen));
                Pen back = null;
                // Reading has to use the same key that was used for writing; the delegate copies
                // the pen it reads into back.
                Basics.RecurSerializable.DeserializeFlatFromMem(mem, (p, info, c) => back = info.GetPen(p + "pen"));
                Assert.Equal(System.Drawing.Drawing2D.DashStyle.Dash, back.DashStyle);
                Assert.Equal(2f, back.Width);
            }
        }
    }
}
