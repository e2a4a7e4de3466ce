using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Basics;
using BasicsWinCtrl;
using FilmQaWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Dose map comparison: a one-plane RT dose opens, the film becomes a dose map (its dose and
    /// unit kept) through the default calibration. (The plane selector, the DICOM reader
    /// DicomOpenDicom and the comparison controls check the licence, so the tests go through the
    /// code they hand their data to.)
    /// </summary>
    public class DoseComparisonTests
    {
        static BitmapFloatARGB Plane(params float[] Values)
        {
            var b = new BitmapFloatARGB(new Size(Values.Length, 1), new PointF(72, 72));
            for (int x = 0; x < Values.Length; x++) b[x, 0] = ColorF.FromArgb(1f, Values[x], Values[x], Values[x]);
            return b;
        }

        /// <summary>An RT dose as the DICOM reader hands it over: planes and the Grid Frame Offset Vector (a scalar when one-valued).</summary>
        class RtDose : IDicom
        {
            public IBitmapF[] Planes;
            public object Offsets;
            public BitmapManaged[] Read(Stream Stream) { return null; }
            public IBitmapF[] ReadF(Stream Stream) { return Planes; }
            public DicomTagDefinition[] ParseTagsAvailable(Stream Stream) { return new[] { DicomTags.Tag("Grid Frame Offset Vector") }; }
            public DicomTagData[] ParseTags(Stream Stream, params DicomTagDefinition[] Tags) { return Tags.Select(t => new DicomTagData(t) { Data = Offsets }).ToArray(); }
            public void Write(Stream Stream, BitmapManaged[] Bitmaps, params DicomTagData[] Tags) { }
        }

        [Fact]
        public void DicomRead_OnePlaneAndThree_GivesThePlaneHeightsFromTheOffsets()
        {
            var one = DicomPlane3DSelectorWinCtrl.DicomRead(null, new RtDose { Planes = new IBitmapF[] { Plane(2f) }, Offsets = 5m }, null);
            Assert.Equal(new[] { 5.0 }, one.BitmapCube3D_Z_m.Select(z => Math.Round(1000.0 * z, 4)));
            var three = DicomPlane3DSelectorWinCtrl.DicomRead(null, new RtDose { Planes = new IBitmapF[] { Plane(0f), Plane(1f), Plane(2f) }, Offsets = new object[] { 0m, 2.5m, 5m } }, null);
            Assert.Equal(new[] { 0, 2.5, 5 }, three.BitmapCube3D_Z_m.Select(z => Math.Round(1000.0 * z, 4)));
        }

        [Fact]
        public void Film_ThroughTheDefaultCalibrationFunctionFile_BecomesItsDoseMap()
        {
            string dir = Path.Combine(Path.GetTempPath(), "DoseComparisonTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            FileDialogsFilmQa.PathManagerCalibrationFunction.Directory = dir;
            try
            {
                // Dose = 2 x scanned value, saved as the default calibration function.
                Func<float, float, ColorCalibrationPoint> P = (x, d) => new ColorCalibrationPoint { xVal = ColorF.FromArgb(1f, x, x, x), yRef = ColorF.FromArgb(1f, d, d, d) };
                new CalibrationFunction(new[] { P(0.2f, 0.4f), P(0.8f, 1.6f) }).Serialize(FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null));
                BitmapManaged film = BitmapManaged.New(new Size(2, 1), new PointF(72, 72));
                film.BitmapF = Plane(0.5f, 0.75f);
                BitmapManaged dose = new CalibrationFunction(FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null)).DoseMap(film);
                IBitmapF si = dose.BitmapFScaledToSI();
                Assert.Equal(1.0f, si[0, 0].R, 3);
                Assert.Equal(1.5f, si[1, 0].G, 3);
                Assert.Equal(UnitId.RadiationAbsorbedDose, dose.ImageContext.ImageInfo.UnitId[ColorChannel.R]);
            }
            finally
            {
                FileDialogsFilmQa.PathManagerCalibrationFunction.Directory = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
