/*
 * Exercises the point-dose workflow against a throwaway SQLite database. It signs GafPt chip
 * labels and reads them back through QR codes, stores chips and calibrations through GafPtContext,
 * and lists active calibrations in ActiveCalibrationList. It also turns a synthetic jig scan into
 * low- and high-dose calibrations that PointReaderControl then uses to read a chip's dose. The
 * static constructor runs before any test builds a GafPtContext, so EF6 is redirected to the
 * temporary folder in time. Database rows are never removed during the run, so each test works
 * under its own lot number and deletes only that lot's directory in finally.
 */
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BasicsWinCtrl;
using FilmQaWinCtrl;
using PointDoseCtrl.Controls;
using PointDoseCtrl.Model;
using PointDoseCtrl.Workflow;
using Xunit;

namespace FilmQaPro.Tests
{
    public class PointDoseTests
    {
        // GafPtContext reads its connection string from the program's config, which the test host
        // has not; EF6's own hook hands it a temporary database instead, which
        // SQLiteInitializeDatabase makes from the seed gafpt.sqlite in the working folder.
        static readonly string DatabaseFolder = Path.Combine(Path.GetTempPath(), "PointDoseTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Ignores the name or connection string it is given and opens gafpt.sqlite in
        /// DatabaseFolder, so every GafPtContext in the process shares one database file.
        /// </summary>
        class TemporaryDatabase : IDbConnectionFactory
        {
            public System.Data.Common.DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection("Data Source=" + Path.Combine(DatabaseFolder, "gafpt.sqlite"));
            }
        }

        static PointDoseTests()
        {
            // The handler must be attached before EF6 loads its configuration for the first
            // context; from then on ReplaceService answers every request for IDbConnectionFactory
            // with this factory.
            DbConfiguration.Loaded += (sender, args) => args.ReplaceService<IDbConnectionFactory>((factory, key) => new TemporaryDatabase());
            // The folder goes at process exit, not after each test, because all tests share the
            // one database; the recursive delete takes the seeded file with it.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => { if (Directory.Exists(DatabaseFolder)) Directory.Delete(DatabaseFolder, true); };
        }

        /// <summary>
        /// Gives null instead of throwing when ZXing finds no code in the image.
        /// </summary>
        static string QrText(Bitmap qrCode) { return new ZXing.BarcodeReader().Decode(qrCode)?.Text; }

        static Bitmap QrCode(string text)
        {
            // Every label and chip image in these tests comes from here as a 200 by 200 pixel QR
            // bitmap.
            return new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 } }.Write(text);
        }

        /// <summary>
        /// A signed label whose printed QR code the chip's reader reads: each signing draws a new IV,
        /// and now and then the reader misses a generated code, as it would a badly printed label.
        /// </summary>
        static string ReadableLabel(GafPt chip)
        {
            string label;
            // The loop has no bound; it ends at the first signing that decodes and returns that
            // exact text.
            do label = chip.Sign(GafPt.DefaultKey);
            while (new ZXing.BarcodeReader().Decode(QrCode(label)) == null);
            return label;
        }

        [Fact]
        public void SignedChip_DecodesFromItsQrCode_AndVerifiesOnlyWithItsKey()
        {
            // Lot 1234567 is below 2^24, the limit noted further down, so all three values should
            // survive signing, rendering, decoding and verification.
            var chip = new GafPt { Serial = 4711, LotId = 1234567, Expiration = new DateTime(2030, 5, 17) };
            var text = QrText(QrCode(ReadableLabel(chip)));

            var read = new GafPt();
            Assert.True(read.VerifyAndPopulate(text, GafPt.DefaultKey));
            // Serial is read through .Value, so VerifyAndPopulate must have filled it; the tuple
            // compares all three fields in one assertion.
            Assert.Equal((4711L, 1234567L, new DateTime(2030, 5, 17)), (read.Serial.Value, read.LotId, read.Expiration));

            // Flipping the lowest bit of each key byte gives a key of the same length that differs
            // in every byte, so the refusal can only come from the key.
            var otherKey = GafPt.DefaultKey.Select(b => (byte)(b ^ 1)).ToArray();
            Assert.False(new GafPt().VerifyAndPopulate(text, otherKey));
            // Text that is no signed code must be refused by returning false, not by throwing.
            Assert.False(new GafPt().VerifyAndPopulate("not a code", GafPt.DefaultKey));
        }

        [Fact]
        public void Storage_KeepsChipsAndCalibrations_AndRefusesAUsedChip()
        {
            // A random lot between 90000000 and 90999999 keeps this test apart from the other lots
            // in the shared database; the directory is taken up front so finally can remove it.
            long lotId = 90000000 + new Random().Next(1000000);
            var lotDirectory = new Lot { Id = lotId }.Directory;
            var red = ColorF.FromArgb(0.6f, 0.5f, 0.4f);
            try
            {
                double dose;
                using (var context = new GafPtContext())
                {
                    var chip = new GafPt { Serial = 12, LotId = lotId, Expiration = DateTime.Now.AddDays(30) };
                    // The serial is not yet stored, so this passes; the second context checks that
                    // the same chip is refused once this one has been saved.
                    Assert.True(chip.Validate(context));
                    chip.AttachLot(context);
                    // Greys 0.9, 0.7 and 0.5 map to references 0, 40 and 80 through the index i,
                    // so the darker point gets the larger value.
                    var points = new[] { 0.9f, 0.7f, 0.5f }.Select((value, i) => new ColorCalibrationPoint { xVal = ColorF.FromArgb(value, value, value), yRef = ColorF.FromArgb(i * 40, i * 40, i * 40) }).ToArray();
                    var calibration = new Calibration { Lot = chip.Lot, Name = "test", Active = true, SinceExposure = TimeSpan.FromMinutes(75), HighDose = false, Sequence = 0, Created = DateTime.Now, CalibrationFunction = new CalibrationFunction(points) };
                    context.Calibrations.Add(calibration);
                    calibration.SaveCalibration();
                    context.SaveChanges();
                    // The dose is taken from the in-memory function, to be compared with the one
                    // loaded back from storage.
                    dose = calibration.CalibrationFunction.Dose(red);
                }
                using (var context = new GafPtContext())
                {
                    Assert.False(new GafPt { Serial = 12, LotId = lotId, Expiration = DateTime.Now.AddDays(30) }.Validate(context));
                    var stored = context.Calibrations.Include(calibration => calibration.Lot).Single(calibration => calibration.LotId == lotId);
                    Assert.Equal(TimeSpan.FromMinutes(75), stored.SinceExposure);
                    // The expected name is the lot id padded to eight digits, then a fixed middle,
                    // then "low" for HighDose = false; lot 90012345 gives
                    // 90012345-00-00011500-low.Calib.
                    Assert.Equal(string.Format("{0:00000000}-00-00011500-low.Calib", lotId), stored.Filename);
                    // Precision 9 requires the reloaded function to give the same dose for the
                    // same colour to nine decimal places.
                    Assert.Equal(dose, stored.CalibrationFunction.Dose(red), 9);
                }
            }
            finally { if (Directory.Exists(lotDirectory)) Directory.Delete(lotDirectory, true); }
        }

        [Fact]
        public void ActiveCalibrationList_ShowsTheStoredLowAndHighCalibrations()
        {
            long lotId = 80000000 + new Random().Next(1000000);
            var lotDirectory = new Lot { Id = lotId }.Directory;
            try
            {
                using (var context = new GafPtContext())
                {
                    var chip = new GafPt { Serial = 7, LotId = lotId, Expiration = DateTime.Now.AddDays(30) };
                    // The result is not asserted here; the chip only has to be validated before
                    // AttachLot, as in the storage test.
                    chip.Validate(context);
                    chip.AttachLot(context);
                    var points = new[] { 0.9f, 0.7f, 0.5f }.Select((value, i) => new ColorCalibrationPoint { xVal = ColorF.FromArgb(value, value, value), yRef = ColorF.FromArgb(i * 40, i * 40, i * 40) }).ToArray();
                    // One calibration per dose range, both with sequence 0, so this lot should
                    // show exactly two rows.
                    foreach (var highDose in new[] { false, true })
                    {
                        var calibration = new Calibration { Lot = chip.Lot, Name = "list", Active = true, SinceExposure = TimeSpan.FromMinutes(30), HighDose = highDose, Sequence = 0, Created = DateTime.Now, CalibrationFunction = new CalibrationFunction(points) };
                        context.Calibrations.Add(calibration);
                        calibration.SaveCalibration();
                    }
                    context.SaveChanges();
                }
                using (var form = new Form())
                {
                    var list = new ActiveCalibrationList();
                    form.Controls.Add(list);
                    form.Show();
                    // Find with true searches nested children; Single fails if no grid or more
                    // than one has that name.
                    var grid = list.Controls.Find("calibrationsView", true).OfType<DataGridView>().Single();
                    // Only this lot's rows are kept, because the shared database also holds other
                    // tests' lots.
                    var rows = grid.Rows.Cast<DataGridViewRow>().Select(row => (ActiveCalibration)row.DataBoundItem).Where(row => row.LotId == lotId).ToArray();
                    // Sorting the range strings makes the check independent of grid order; "High"
                    // sorts before "Low".
                    Assert.Equal(new[] { "High (>= 80 cGy)", "Low (<= 80 cGy)" }, rows.Select(row => row.DoseRange).OrderBy(range => range));
                    // Each range holds one calibration, so each row counts 1.
                    Assert.All(rows, row => Assert.Equal(("list", 1L), (row.Name, row.NumberOfCalibrations)));
                    // The chart dialog (a double click on a row) is not opened here: its
                    // CalibrationFunctionWinCtrl is a BaseControl, whose units check the licence.
                }
            }
            finally { if (Directory.Exists(lotDirectory)) Directory.Delete(lotDirectory, true); }
        }

        [Fact]
        public void ActiveCalibrationGrid_SortsDescendingThroughTheSortableList()
        {
            // ActiveCalibrationList binds its grid to a SortableBindingList and sorts it by the
            // Expires column, newest first.
            var calibrations = new SortableBindingList<ActiveCalibration>
            {
                new ActiveCalibration { Name = "a", Expires = "2026-05-01" },
                new ActiveCalibration { Name = "b", Expires = "2028-01-01" },
                new ActiveCalibration { Name = "c", Expires = "2027-03-01" },
            };
            // A fresh BindingContext lets the grid bind without a form, and AllowUserToAddRows =
            // false drops the empty new row, whose DataBoundItem would not cast.
            using (var grid = new DataGridView { BindingContext = new BindingContext(), AllowUserToAddRows = false })
            {
                grid.DataSource = new BindingSource { DataSource = calibrations };
                // The Expires strings are yyyy-MM-dd, so sorting them as text gives date order:
                // 2028, 2027, 2026.
                grid.Sort(grid.Columns["Expires"], ListSortDirection.Descending);
                Assert.Equal(new[] { "b", "c", "a" }, grid.Rows.Cast<DataGridViewRow>().Select(row => ((ActiveCalibration)row.DataBoundItem).Name));
            }
        }

        // Typed doses (cGy) of the jig slots 1 to 7 and the grey (0..1) each chip shows on the scan:
        // the more dose, the darker.
        static readonly double[] SlotDoses = { 0, 25, 50, 80, 150, 250, 400 };
        /// <summary>
        /// Grey drops 0.001 per cGy from 0.85: 0 cGy gives 0.85, 50 gives 0.80 and 400 gives 0.45,
        /// so every slot stays within 0..1.
        /// </summary>
        static float Grey(double dose) { return (float)(0.85 - dose / 1000); }

        // A scan of the jig (at the scan frames' resolution) with each slot's 16 by 16 chip region
        // filled with its grey.
        static BitmapManaged JigScan()
        {
            var scan = BitmapManaged.New(new Size(200, 800), ImageInfo.Resolution_Default);
            var pixels = scan.Bitmap64;
            for (int slot = 0; slot < SlotDoses.Length; slot++)
            {
                // JigGeometry is indexed from 1, so slot + 1 maps array slot 0 to jig slot 1; the
                // location is not needed for drawing.
                var (_, x0, y0) = ScannedChip.JigGeometry[slot + 1];
                // The grey scaled by ColorChannelMax gives the channel value; for 50 cGy that is
                // 80 % of full scale, set on R, G and B with full alpha.
                var value = (int)(Grey(SlotDoses[slot]) * Color64.ColorChannelMax);
                for (int y = y0; y < y0 + 16; y++)
                    for (int x = x0; x < x0 + 16; x++)
                        pixels[x, y] = Color64.FromArgb(Color64.ColorChannelMax, value, value, value);
            }
            scan.Bitmap64 = pixels;
            return scan;
        }

        // As FilmCalibrationControl joins them: each slot's signed chip is read from its QR code,
        // validated and saved, its dose typed, the lot's sequence taken, and one timed scan added.
        static CalibrationScanInfo CalibrateLot(long lotId, TimeSpan sinceExposure)
        {
            var info = new CalibrationScanInfo();
            using (var context = new GafPtContext())
            {
                for (int slot = 0; slot < SlotDoses.Length; slot++)
                {
                    var (location, x, y) = ScannedChip.JigGeometry[slot + 1];
                    // Serials 101 to 107, one per slot and all in the given lot, so each chip is
                    // new to this lot and can pass ValidateAndSave.
                    var label = ReadableLabel(new GafPt { Serial = 101 + slot, LotId = lotId, Expiration = DateTime.Now.AddDays(30) });
                    // The chip is built from the QR image alone; its serial and lot come from
                    // decoding it, as the next assertion checks.
                    var chip = new ScannedCalibrationChip(QrCode(label), null, location, x, y);
                    Assert.Equal((101L + slot, lotId), (chip.Serial.Value, chip.GafPt.LotId));
                    // error is the assertion message, so a refusal shows its reason.
                    Assert.True(chip.ValidateAndSave(context, out var error, out var warning), error);
                    // The typed dose, 0 to 400 cGy, is what the calibration tables pair with this
                    // chip's grey.
                    chip.Exposure = SlotDoses[slot];
                    info.Chips.Add(chip);
                }
                var lot = context.Lots.Find(lotId);
                // The next sequence is one more than the lot's highest stored sequence, or 0 when
                // the lot has none; the callers use fresh lots, so they get 0.
                info.CalibrationSequence = lot.Calibrations != null && lot.Calibrations.Any() ? lot.Calibrations.Max(calibration => calibration.Sequence) + 1 : 0;
                // AddScan gets the open context, and SaveChanges follows it, before the tests
                // reopen the database to look for the calibrations.
                info.AddScan(context, JigScan(), sinceExposure, "jig");
                context.SaveChanges();
            }
            // One AddScan must yield exactly one scan, since the callers read Scans[0].
            Assert.Single(info.Scans);
            return info;
        }

        // (Lot numbers stay below 2^24: a chip's signed code holds three bytes of it.)
        [Fact]
        public void CalibrationScan_StoresTheLowAndHighDoseCalibrationsOfTheLot()
        {
            // A fixed lot below 2^24 (16777216), and different from the next test's lot, so the
            // two tests' calibrations do not mix.
            long lotId = 12000321;
            var lotDirectory = new Lot { Id = lotId }.Directory;
            try
            {
                var scan = CalibrateLot(lotId, TimeSpan.FromMinutes(20)).Scans[0];
                // The charts' points: each chip's grey (0..1) against its dose.
                Assert.All(scan.CalibrationTableLow.Concat(scan.CalibrationTableHigh), point => Assert.Equal(Grey(point.yRef.R), point.xVal.R, 4));
                using (var context = new GafPtContext())
                {
                    // Ordering by HighDose puts the low calibration (false) first.
                    var stored = context.Calibrations.Where(calibration => calibration.LotId == lotId).OrderBy(calibration => calibration.HighDose).ToArray();
                    Assert.Equal(new[] { false, true }, stored.Select(calibration => calibration.HighDose));
                    // Sequence 0 because CalibrateLot found no earlier calibration for this fresh
                    // lot.
                    Assert.All(stored, calibration => Assert.Equal(("jig", true, TimeSpan.FromMinutes(20), 0L), (calibration.Name, calibration.Active, calibration.SinceExposure, calibration.Sequence)));
                    Assert.All(stored, calibration => Assert.True(File.Exists(Path.Combine(lotDirectory, calibration.Filename))));
                    // All seven calibration chips were saved, one per slot.
                    Assert.Equal(SlotDoses.Length, context.GafPts.Count(chip => chip.LotId == lotId));
                }
            }
            finally { if (Directory.Exists(lotDirectory)) Directory.Delete(lotDirectory, true); }
        }

        [Fact]
        public void Reader_GivesAChipsDoseThroughTheLotsCalibration()
        {
            long lotId = 13000321;
            var lotDirectory = new Lot { Id = lotId }.Directory;
            try
            {
                CalibrateLot(lotId, TimeSpan.FromMinutes(20));
                // A patient's chip of that lot in slot 3, as dark as the 50 cGy calibration chip
                // (the scan of the jig above), read 25 minutes after its exposure.
                var (location, x, y) = ScannedChip.JigGeometry[3];
                var label = ReadableLabel(new GafPt { Serial = 500, LotId = lotId, Expiration = DateTime.Now.AddDays(30) });
                using (var reader = new PointReaderControl())
                {
                    var chip = new GafPtChip(QrCode(label), null, location, x, y);
                    // The 45 to 55 band is accepted around the 50 cGy that the slot's grey was
                    // made for.
                    var dose = reader.Dose(chip, JigScan(), TimeSpan.FromMinutes(25));
                    Assert.InRange(dose.Value, 45, 55);

                    var otherLot = new GafPtChip(QrCode(ReadableLabel(new GafPt { Serial = 501, LotId = lotId + 1, Expiration = DateTime.Now.AddDays(30) })), null, location, x, y);
                    // Lot lotId + 1 has no calibrations, so Dose returns null rather than a value.
                    Assert.Null(reader.Dose(otherLot, JigScan(), TimeSpan.FromMinutes(25)));

                    // Switched off in the active calibration list, the lot's calibrations are read no more.
                    using (var form = new Form())
                    {
                        var list = new ActiveCalibrationList();
                        form.Controls.Add(list);
                        form.Show();
                        // The edit checkbox is ticked before any Active cell is changed.
                        list.Controls.Find("editCheckBox", true).OfType<CheckBox>().Single().Checked = true;
                        var grid = list.Controls.Find("calibrationsView", true).OfType<DataGridView>().Single();
                        // Only this lot's rows are switched off, so other lots keep their state.
                        foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(row => ((ActiveCalibration)row.DataBoundItem).LotId == lotId))
                            row.Cells["activeDataGridViewCheckBoxColumn"].Value = false;
                    }
                    // The same chip that gave a dose above now gets null, so the change made in
                    // the grid reached what the reader reads.
                    Assert.Null(reader.Dose(chip, JigScan(), TimeSpan.FromMinutes(25)));
                }
            }
            finally { if (Directory.Exists(lotDirectory)) Directory.Delete(lotDirectory, true); }
        }

        // The scanner check (ScannerCheckControl) is not tested here: its pass/fail runs only in
        // the handler of its TWAIN button's AcquiredImage, on the images that button acquired.
    }
}
