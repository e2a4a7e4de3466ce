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
using Xunit;

namespace FilmQaPro.Tests
{
    public class PointDoseTests
    {
        // GafPtContext reads its connection string from the program's config, which the test host
        // has not; EF6's own hook hands it a temporary database instead, which
        // SQLiteInitializeDatabase makes from the seed gafpt.sqlite in the working folder.
        static readonly string DatabaseFolder = Path.Combine(Path.GetTempPath(), "PointDoseTests_" + Guid.NewGuid().ToString("N"));

        class TemporaryDatabase : IDbConnectionFactory
        {
            public System.Data.Common.DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection("Data Source=" + Path.Combine(DatabaseFolder, "gafpt.sqlite"));
            }
        }

        static PointDoseTests()
        {
            DbConfiguration.Loaded += (sender, args) => args.ReplaceService<IDbConnectionFactory>((factory, key) => new TemporaryDatabase());
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => { if (Directory.Exists(DatabaseFolder)) Directory.Delete(DatabaseFolder, true); };
        }

        static string QrText(Bitmap qrCode) { return new ZXing.BarcodeReader().Decode(qrCode)?.Text; }

        static Bitmap QrCode(string text)
        {
            return new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 } }.Write(text);
        }

        [Fact]
        public void SignedChip_DecodesFromItsQrCode_AndVerifiesOnlyWithItsKey()
        {
            var chip = new GafPt { Serial = 4711, LotId = 1234567, Expiration = new DateTime(2030, 5, 17) };
            var text = QrText(QrCode(chip.Sign(GafPt.DefaultKey)));

            var read = new GafPt();
            Assert.True(read.VerifyAndPopulate(text, GafPt.DefaultKey));
            Assert.Equal((4711L, 1234567L, new DateTime(2030, 5, 17)), (read.Serial.Value, read.LotId, read.Expiration));

            var otherKey = GafPt.DefaultKey.Select(b => (byte)(b ^ 1)).ToArray();
            Assert.False(new GafPt().VerifyAndPopulate(text, otherKey));
            Assert.False(new GafPt().VerifyAndPopulate("not a code", GafPt.DefaultKey));
        }

        [Fact]
        public void Storage_KeepsChipsAndCalibrations_AndRefusesAUsedChip()
        {
            long lotId = 90000000 + new Random().Next(1000000);
            var lotDirectory = new Lot { Id = lotId }.Directory;
            var red = ColorF.FromArgb(0.6f, 0.5f, 0.4f);
            try
            {
                double dose;
                using (var context = new GafPtContext())
                {
                    var chip = new GafPt { Serial = 12, LotId = lotId, Expiration = DateTime.Now.AddDays(30) };
                    Assert.True(chip.Validate(context));
                    chip.AttachLot(context);
                    var points = new[] { 0.9f, 0.7f, 0.5f }.Select((value, i) => new ColorCalibrationPoint { xVal = ColorF.FromArgb(value, value, value), yRef = ColorF.FromArgb(i * 40, i * 40, i * 40) }).ToArray();
                    var calibration = new Calibration { Lot = chip.Lot, Name = "test", Active = true, SinceExposure = TimeSpan.FromMinutes(75), HighDose = false, Sequence = 0, Created = DateTime.Now, CalibrationFunction = new CalibrationFunction(points) };
                    context.Calibrations.Add(calibration);
                    calibration.SaveCalibration();
                    context.SaveChanges();
                    dose = calibration.CalibrationFunction.Dose(red);
                }
                using (var context = new GafPtContext())
                {
                    Assert.False(new GafPt { Serial = 12, LotId = lotId, Expiration = DateTime.Now.AddDays(30) }.Validate(context));
                    var stored = context.Calibrations.Include(calibration => calibration.Lot).Single(calibration => calibration.LotId == lotId);
                    Assert.Equal(TimeSpan.FromMinutes(75), stored.SinceExposure);
                    Assert.Equal(string.Format("{0:00000000}-00-00011500-low.Calib", lotId), stored.Filename);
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
                    chip.Validate(context);
                    chip.AttachLot(context);
                    var points = new[] { 0.9f, 0.7f, 0.5f }.Select((value, i) => new ColorCalibrationPoint { xVal = ColorF.FromArgb(value, value, value), yRef = ColorF.FromArgb(i * 40, i * 40, i * 40) }).ToArray();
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
                    var grid = list.Controls.Find("calibrationsView", true).OfType<DataGridView>().Single();
                    var rows = grid.Rows.Cast<DataGridViewRow>().Select(row => (ActiveCalibration)row.DataBoundItem).Where(row => row.LotId == lotId).ToArray();
                    Assert.Equal(new[] { "High (>= 80 cGy)", "Low (<= 80 cGy)" }, rows.Select(row => row.DoseRange).OrderBy(range => range));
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
            using (var grid = new DataGridView { BindingContext = new BindingContext(), AllowUserToAddRows = false })
            {
                grid.DataSource = new BindingSource { DataSource = calibrations };
                grid.Sort(grid.Columns["Expires"], ListSortDirection.Descending);
                Assert.Equal(new[] { "b", "c", "a" }, grid.Rows.Cast<DataGridViewRow>().Select(row => ((ActiveCalibration)row.DataBoundItem).Name));
            }
        }
    }
}
