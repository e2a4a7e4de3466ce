/*
 * Tests the calibration function fitted to synthetic scans of known doses, the saving and
 * reopening of treatment cases, the startup form's mode choice, and a start without a licence.
 * Calibration points come from Scanned, which turns a dose into a colour through a separate
 * rational curve per channel, so a fit is checked by asking it for the dose of a scan whose dose
 * is known. Calibration functions and cases go to uniquely named temporary files that each test
 * deletes in finally. The form tests find and click buttons through AllControls.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;
using FilmQaWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    public class FilmQaProTests
    {
        // Each channel answers the dose D [cGy] with the value c = (a - C·D)/(D - b), i.e.
        // D = (a + b·c)/(c + C): R a=400 b=-400 C=0.1, G a=300 b=-300 C=0.2, B a=200 b=-200 C=0.05.
        static float Channel(double D, double a, double b, double C) { return (float)((a - C * D) / (D - b)); }
        /// <summary>
        /// Each channel gets its own coefficients, so every channel has a distinct curve to fit; at
        /// D = 0 all three give 1, and at D = 100 red gives (400 - 10) / 500 = 0.78.
        /// </summary>
        static ColorF Scanned(double D) { return ColorF.FromArgb(Channel(D, 400, -400, 0.1), Channel(D, 300, -300, 0.2), Channel(D, 200, -200, 0.05)); }
        /// <summary>
        /// The scan of D paired with the reference dose D in all three channels is one calibration
        /// point.
        /// </summary>
        static ColorCalibrationPoint Point(double D) { return new ColorCalibrationPoint { xVal = Scanned(D), yRef = ColorF.FromArgb((float)D, (float)D, (float)D) }; }

        static string TempFile(string ext) { return Path.Combine(Path.GetTempPath(), "FilmQaProTests_" + Guid.NewGuid().ToString("N") + ext); }

        [Fact]
        public void CalibrationFunctionFitsEachChannelAndGivesTheDoseOfAScan()
        {
            var cf = new CalibrationFunction(new[] { 0.0, 50, 100, 200, 400 }.Select(Point).ToArray());

            Assert.Equal(new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B }, cf.ColorChannels);
            // 150 lies between the calibration doses 100 and 200 and is none of them, so the fit
            // itself must give it, to two decimals.
            Assert.Equal(150, cf.Dose(Scanned(150)), 2);
        }

        [Fact]
        public void CalibrationFunctionSavedToAFileGivesTheSameDoses()
        {
            var cf = new CalibrationFunction(new[] { 0.0, 50, 100, 200, 400 }.Select(Point).ToArray());
            string fn = TempFile(".Calib");
            try
            {
                cf.Serialize(fn);
                var read = new CalibrationFunction(fn);

                Assert.Equal(cf.ColorChannels, read.ColorChannels);
                // 75 is not a calibration dose either; agreement to nine decimals checks that the
                // reopened function computes what the saved one did.
                Assert.Equal(cf.Dose(Scanned(75)), read.Dose(Scanned(75)), 9);
            }
            finally { File.Delete(fn); }
        }

        [Fact]
        public void CalibrationFunctionWithTooFewPointsFitsALineOrNothing()
        {
            // two points: a straight line per channel
            var line = new CalibrationFunction(new[] { 0.0, 100 }.Select(Point).ToArray());
            // mid is the channel-wise average of the scans at 0 and 100, which a straight line per
            // channel maps to the halfway dose 50.
            ColorF mid = ColorF.FromArgb((Scanned(0).R + Scanned(100).R) / 2, (Scanned(0).G + Scanned(100).G) / 2, (Scanned(0).B + Scanned(100).B) / 2);
            Assert.Equal(50, line.Dose(mid), 3);

            // one point: no channel has a function, so there is no dose
            var none = new CalibrationFunction(new[] { Point(100) });
            Assert.Empty(none.ColorChannels);
            Assert.True(double.IsNaN(none.Dose(Scanned(100))));
        }

        /// <summary>A treatment object with only the data a case keeps of it.</summary>
        public class NamedObject : ITreatmentObject
        {
            public string Name { get; set; } = "named";
            public Control Control { get { return null; } }
            /// <summary>
            /// Only the name is written, under prefix + "_0", the same key SetObjectData reads
            /// back.
            /// </summary>
            public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) { info.AddValue(prefix + "_0", Name); }
            public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) { Name = info.GetString(prefix + "_0"); }
        }

        [Fact]
        public void TreatmentCaseSavedAndOpenedAgainHoldsItsObjects()
        {
            var tc = new TreatmentCase(new NamedObject { Name = "first" });
            ((NamedObject)tc.TObjAdd(typeof(NamedObject))).Name = "second";
            string fn = TempFile(FileDialogsFilmQa.PathManagerTreatmentCase.Ext);
            try
            {
                tc.Save(fn);
                var read = TreatmentCase.Open(fn);

                // The object given to the constructor comes first and the added one second, and
                // both come back as NamedObject.
                Assert.Equal(new[] { "first", "second" }, read.TObjs.Select(tox => tox.Name).ToArray());
                Assert.All(read.TObjs, tox => Assert.IsType<NamedObject>(tox));
                Assert.Equal(fn, read.FileName);
            }
            finally { File.Delete(fn); }
        }

        [Fact]
        public void TreatmentCaseOpenRefusesAFileOfAnotherKind()
        {
            string fn = TempFile(FileDialogsFilmQa.PathManagerTreatmentCase.Ext);
            try
            {
                // A serialized string array with the case extension; Assert.Throws needs exactly
                // Exception, not a subclass.
                RecurSerializable.SerializeToFile(fn, new[] { "not a case" });

                Assert.Throws<Exception>(() => TreatmentCase.Open(fn));
            }
            finally { File.Delete(fn); }
        }

        [Fact]
        public void StartupFormReturnsTheModeClicked()
        {
            using (var sf = new StartupForm { recentCases = new string[0], recentDidSet = true })
            {
                sf.Shown += (ss, ee) =>
                {
                    // The button is found by its Tag, not its text, and clicked from Shown, while
                    // GetSelection is still running.
                    Button bt = AllControls(sf).OfType<Button>().First(bx => Equals(bx.Tag, StartupMode.StarShot));
                    bt.PerformClick();
                };
                Assert.Equal(StartupMode.StarShot, sf.GetSelection());
            }
        }

        [Fact]
        public void StartupFormClosedWithoutAChoiceIsCancel()
        {
            using (var sf = new StartupForm())
            {
                // Closing without a click must yield Cancel.
                sf.Shown += (ss, ee) => sf.Close();
                Assert.Equal(StartupMode.Cancel, sf.GetSelection());
            }
        }

        [Fact]
        public void WithoutLicenceTheStartOffersTheLicenceRequestAndExits()
        {
            var seen = new System.Collections.Generic.List<string>();
            Exception failure = null;
            // Main runs on its own thread so the test thread can wait with a timeout; failure
            // carries an exception from Main back to the assertions.
            var t = new System.Threading.Thread(() =>
            {
                // A Windows Forms timer ticks on this thread's message loop, so it keeps firing
                // while dialogs opened by Main are up.
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form fx in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Each visible form is handled once, keyed by title and hash code, so a
                        // dialog still open on the next tick is not clicked twice.
                        if (!fx.Visible || seen.Contains(fx.Text + "#" + fx.GetHashCode())) continue;
                        seen.Add(fx.Text + "#" + fx.GetHashCode());
                        var p = AllControls(fx).OfType<ProfileWinCtrl>().FirstOrDefault();
                        if (p != null) { p.Button_Ok.PerformClick(); continue; }
                        // Ampersands are removed so a mnemonic such as "&Yes" still matches.
                        AllControls(fx).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") is "Yes" or "OK")?.PerformClick();
                    }
                };
                timer.Start();
                try { global::FilmQaPro.FilmQaPro.Main(new string[0]); } catch (Exception ex) { failure = ex; }
                timer.Dispose();
            });
            // Windows Forms needs a single-threaded apartment.
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(60000));
            Assert.Null(failure);
            // Passes only if a form titled "Local License data" was shown along the way.
            Assert.Contains(seen, s => s.StartsWith("Local License data#"));
        }

        static System.Collections.Generic.IEnumerable<Control> AllControls(Control c)
        {
            // Depth first, each control before its children.
            foreach (Control cx in c.Controls) { yield return cx; foreach (Control ccx in AllControls(cx)) yield return ccx; }
        }
    }
}
