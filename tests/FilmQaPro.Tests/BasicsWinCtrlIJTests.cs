/*
 * Tests image registration, the generalized Sobel convolution and the growing-region blob detector
 * on synthetic images. Spots draws filled discs at Centers, and the same discs moved by Shift (7,
 * -4) make the shifted copy. Blob centres from both images, or the Centers themselves, feed
 * RegistrationAffineLinear, which must recover the shift. The fiducial-pattern tests build point
 * selectors directly. They map the second pattern's active points back through
 * CoordinateSystem2To1.ToOrg and compare them with the first pattern's points.
 */
using System;
using System.Drawing;
using System.Linq;
using Basics;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Registration, Sobel convolution class and blob detector of 003 (clusters I and J).
    /// </summary>
    public class BasicsWinCtrlIJTests
    {
        /// <summary>Grey image of the size s with filled discs of radius r at the centers.</summary>
        static BitmapFloatGray Spots(Size s, Point[] centers, int r)
        {
            // x and y are not clipped, so each disc must lie inside s.
            var b = new BitmapFloatGray(s, new PointF(72, 72));
            foreach (var c in centers)
                for (int y = c.Y - r; y <= c.Y + r; y++)
                    for (int x = c.X - r; x <= c.X + r; x++)
                        if ((x - c.X) * (x - c.X) + (y - c.Y) * (y - c.Y) <= r * r) b[x, y] = 1f;
            return b;
        }

        /// <summary>
        /// Radius-3 discs at these centres stay inside 80 x 60 after Shift, e.g. (60, 15) moves to
        /// (67, 11) and (15, 12) to (22, 8).
        /// </summary>
        static readonly Point[] Centers = { new Point(15, 12), new Point(60, 15), new Point(30, 45) };
        static readonly Size Shift = new Size(7, -4);

        [Fact]
        public void Sobel_OnAStepImage_GivesHalfTheStepBesideTheEdgeAndZeroElsewhere()
        {
            // 16 x 8, 0 left of x = 8, 1 from x = 8 on.
            var src = new BitmapFloatARGB(new Size(16, 8), new PointF(72, 72));
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++) { float v = x >= 8 ? 1f : 0f; src[x, y] = ColorF.FromArgb(1f, v, v, v); }
            var dst = new BitmapFloatARGB(new Size(16, 8), new PointF(72, 72));
            // Default: symmetric difference (f(x+1) - f(x-1)) / 2 along x, trapezoidal
            // smoothing 1-2-1 / 4 along y, constant extrapolation at the border.
            var info = new BitmapFConvolution_GeneralizedSobel().Convolve(src, dst, null, null);
            Assert.False(info.Canceled);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                    Assert.Equal(x == 7 || x == 8 ? 0.5f : 0f, dst[x, y].R, 5);
        }

        [Fact]
        public void BlobDetector_OnAShiftedCopy_FindsTheSpotsMovedByTheShift()
        {
            var sz = new Size(80, 60);
            var det = new BlobDetectorGray_GrowingRegion();
            // Sorting by X pairs the same spots in both lists, since X = 15, 30, 60 keeps its
            // order after the shift (22, 37, 67).
            var a = det.Blobs(Spots(sz, Centers, 3), null).Select(bx => bx.Center).OrderBy(p => p.X).ToArray();
            var b = det.Blobs(Spots(sz, Centers.Select(p => p + Shift).ToArray(), 3), null).Select(bx => bx.Center).OrderBy(p => p.X).ToArray();
            Assert.Equal(3, a.Length);
            Assert.Equal(3, b.Length);
            for (int i = 0; i < 3; i++)
            {
                // A shifted disc is the same pixel set moved, so its centre moves by exactly the
                // integer shift.
                Assert.Equal(a[i].X + Shift.Width, b[i].X, 3);
                Assert.Equal(a[i].Y + Shift.Height, b[i].Y, 3);
            }
        }

        [Fact]
        public void BlobOutline_StepsDownToTheLastRowAtTheEndOfTheRowAbove()
        {
            // Row 0 spans columns 0..2, row 1 spans 0..5: the right side steps at x = 2 into row 1.
            var blob = new BlobData_HorizontalConvex(2) { Xmin = new[] { 0, 0 }, Xmax = new[] { 2, 5 } };
            Assert.Contains(new PointF(2, 1), blob.GraphicsPath.PathPoints);
        }

        [Fact]
        public void Registration_OfAShiftedCopy_IsValid_AndItsCloneKeepsTheOffset()
        {
            // Paired by index: registrant[i] is reference[i] moved by Shift.
            PointF[] reference = Centers.Select(p => (PointF)p).ToArray();
            PointF[] registrant = Centers.Select(p => (PointF)(p + Shift)).ToArray();
            var ral = new RegistrationAffineLinear(reference, registrant, new SizeF(80, 60), true, true);
            Assert.True(ral.IsValid);
            // The clone must keep its validity, a non-null offset and the image size.
            var clone = (RegistrationAffineLinear)ral.Clone();
            Assert.True(clone.IsValid);
            Assert.NotNull(clone.Offset);
            Assert.Equal(ral.ImageSize, clone.ImageSize);
        }

        [Fact]
        public void FiducialPattern_RegisteredInRelativeUnitsOntoALargerPattern_MapsItsPointsOntoThese()
        {
            PointF[] pts = { new PointF(10, 10), new PointF(80, 20), new PointF(30, 70) };
            // Builds general fiducials at pts scaled by f; the large pattern has them at twice the
            // coordinates in a 200 x 200 image.
            BitmapPointSelector[] Fiducials(float f) => pts.Select(p => new BitmapPointSelector { PointType = BitmapPointSelector.PointTypes.FiducialGeneral, Point = new PointF(p.X * f, p.Y * f) }).ToArray();
            var small = new RegistrationFiducialPattern(Fiducials(1), new Size(100, 100), new PointF(72, 72));
            var large = new RegistrationFiducialPattern(Fiducials(2), new Size(200, 200), new PointF(72, 72));
            // Relative units: the scale is 100 / 200 = 0.5 per axis.
            var rd = small.Registration(large, AxisUnitModes.Relative);
            // Maps each active point of large into small's frame, then reorders by
            // Idx2ToIdx1Active so that index i matches pts[i], e.g. (160, 40) back to (80, 20).
            PointF[] back = (~large.FiducialPointsActive).Convert(p => rd.CoordinateSystem2To1.ToOrg(p)).SortFromIndexRevers(rd.Idx2ToIdx1Active);
            for (int i = 0; i < pts.Length; i++)
            {
                Assert.Equal(pts[i].X, back[i].X, 2);
                Assert.Equal(pts[i].Y, back[i].Y, 2);
            }
        }

        [Fact]
        public void FiducialPattern_WithOrientationPoints_RegisteredOntoAShiftedReorderedCopy_MapsItsPointsOntoThese()
        {
            PointF[] pts = { new PointF(10, 10), new PointF(80, 20), new PointF(30, 70) };
            PointF orientation = new PointF(60, 60);
            // The shifted copy lists the general points in order 1, 2, 0, each moved by (5, 3),
            // plus the moved orientation point.
            int[] order = { 1, 2, 0 };
            BitmapPointSelector Point(PointF p, BitmapPointSelector.PointTypes t) => new BitmapPointSelector { PointType = t, Point = p };
            var general = BitmapPointSelector.PointTypes.FiducialGeneral;
            var orient = BitmapPointSelector.PointTypes.FiducialOrientation;
            var reference = new RegistrationFiducialPattern(pts.Select(p => Point(p, general)).Append(Point(orientation, orient)).ToArray(), new Size(100, 100), new PointF(72, 72));
            var shifted = new RegistrationFiducialPattern(order.Select(i => Point(new PointF(pts[i].X + 5, pts[i].Y + 3), general)).Append(Point(new PointF(orientation.X + 5, orientation.Y + 3), orient)).ToArray(), new Size(100, 100), new PointF(72, 72));
            // Point i of shifted must map back onto pts[order[i]], e.g. i = 0 holds (85, 23) and
            // returns to (80, 20).
            var rd = reference.Registration(shifted, AxisUnitModes.Pixel);
            for (int i = 0; i < order.Length; i++)
            {
                PointF back = rd.CoordinateSystem2To1.ToOrg((~shifted.FiducialPointsActive)[i]);
                Assert.Equal(pts[order[i]].X, back.X, 2);
                Assert.Equal(pts[order[i]].Y, back.Y, 2);
            }
        }

        [Fact]
        public void Registration_OfAShiftedCopy_FindsTheShift()
        {
            var sz = new Size(80, 60);
            var det = new BlobDetectorGray_GrowingRegion();
            PointF[] reference = det.Blobs(Spots(sz, Centers, 3), null).Select(bx => bx.Center).ToArray();
            // Reversed, so index i no longer names the same spot in both lists.
            PointF[] registrant = det.Blobs(Spots(sz, Centers.Select(p => p + Shift).ToArray(), 3), null).Select(bx => bx.Center).Reverse().ToArray();
            // Pairs the points itself (PerformIndexing); set 2 mapped onto set 1.
            var ral = new RegistrationAffineLinear(reference, registrant, true);
            CoordinateSystemF cs = ral.CoordinateSystem2To1;
            // A pure translation gives no rotation, and each shifted centre maps back onto its
            // original, e.g. (67, 11) onto (60, 15).
            Assert.Equal(0f, cs.AngleDegX, 2);
            foreach (Point c in Centers)
            {
                PointF back = cs.ToOrg(new PointF(c.X + Shift.Width, c.Y + Shift.Height));
                Assert.Equal(c.X, back.X, 2);
                Assert.Equal(c.Y, back.Y, 2);
            }
        }
    }
}
