/*
 * Tests WinForms base controls. FormFromControl must save and reload its ini through registered
 * flat-data callbacks. A licence profile control in a simple dialog must show request data, and
 * its Save button must write a request file and a .bytes.txt companion. The second test drives a
 * real modal dialog and its file dialog from a WinForms timer, so it needs a desktop session and a
 * message loop. Both tests delete the files they write in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BasicsWinCtrl;
using Xunit;

namespace FilmQaPro.Tests
{
    /// <summary>
    /// Base controls, dialogs and main form of 003 (clusters E and F).
    /// </summary>
    public class BasicsWinCtrlEFTests
    {
        /// <summary>
        /// Walks the control tree depth first, each control before its own children, so First()
        /// takes the earliest match in that order.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls) { yield return x; foreach (Control y in All(x)) yield return y; }
        }

        [Fact]
        public void FormFromControl_SavesItsIniThroughRegisteredGetObjectData_AndLoadsItBack()
        {
            string name = "BasicsWinCtrlEFTests_" + Guid.NewGuid().ToString("N");
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".ini");
            try
            {
                int saved = 0, loaded = 0;
                // With this set of flags, closing the form calls the save callback once and writes
                // <Name>.ini in the application base folder, as the asserts check.
                using (var f = new FormFromControl(new Panel(), true, false, true) { Name = name })
                {
                    // The first callback writes and the second reads; this form needs only the
                    // writer.
                    f.ObjectDataFlatInvokingAdd((p, info, ctx) => { saved++; info.AddValue(p + "_x", 42); }, (p, info, ctx) => { });
                    f.Show();
                    f.Close();
                }
                Assert.Equal(1, saved);
                Assert.True(File.Exists(ini));

                // Same Name, so this form finds the ini just written and its read callback
                // receives 42.
                using (var f = new FormFromControl(new Panel(), true, true, false) { Name = name })
                {
                    f.ObjectDataFlatInvokingAdd((p, info, ctx) => { }, (p, info, ctx) => loaded = info.GetInt32(p + "_x"));
                    f.Show();
                    f.Close();
                }
                Assert.Equal(42, loaded);
            }
            finally { if (File.Exists(ini)) File.Delete(ini); }
        }

        [Fact]
        public void ProfileWinCtrl_InFormFromControlSimple_ShowsRequestData_AndSaveWritesTheTwoFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "BasicsWinCtrlEFTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var pwc = new ProfileWinCtrl() { Buttons_Visible = true, Size = new System.Drawing.Size(300, 320) };
                var dlg = new FormFromControl_Simple(pwc, "Local License data") { Size = new System.Drawing.Size(500, 620) };
                string shown = null;
                int step = 0;
                bool saved = false;
                // Ticks every 200 ms on the UI thread while ShowDialog runs. step > 50 (about 10
                // s) ends the test if the save dialog never appears or never closes.
                var timer = new Timer() { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    step++;
                    if (step == 1)
                    {
                        shown = All(pwc).OfType<TextBox>().First().Text;
                        // Save opens a modal file dialog; it is started after this tick returns.
                        dlg.BeginInvoke(new Action(() => pwc.Button_Save.PerformClick()));
                        return;
                    }
                    // Types the file name with the folder into the save dialog, as a user does.
                    Form fd = Application.OpenForms.Cast<Form>().FirstOrDefault(fx => fx != dlg && fx.Modal);
                    if (fd != null && !saved)
                    {
                        // A full path in the first drop-down combo box makes the dialog save into
                        // dir.
                        All(fd).OfType<ComboBox>().First(cx => cx.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(dir, "request.txt");
                        All(fd).OfType<Button>().First(bx => bx.Text.Contains("Save")).PerformClick();
                        saved = true;
                    }
                    else if (fd == null && saved || step > 50)
                    {
                        timer.Stop();
                        dlg.Close();
                    }
                };
                dlg.Load += (s, e) => timer.Start();
                // Blocks until dlg closes; starting the timer in Load makes the ticks begin only
                // once the dialog is showing.
                dlg.ShowDialog();
                timer.Dispose();

                Assert.Contains("FullName;", shown);
                Assert.Contains("License files:", shown);
                Assert.True(File.Exists(Path.Combine(dir, "request.txt")));
                // Saving request.txt also writes request.bytes.txt beside it.
                Assert.True(File.Exists(Path.Combine(dir, "request.bytes.txt")));
                Assert.Contains("FullName;", File.ReadAllText(Path.Combine(dir, "request.txt")));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
