/*
 * Keeps the reader and calibration tabs locked until a scanner check has passed within the last
 * day. On load it reads a Base64-encoded binary DateTime from a file under the common application
 * data folder and compares it with now. When the scanner check control reports success, the tabs
 * are unlocked and the current time is written back to that file. Tab 0 is the scanner check page,
 * tab 1 film calibration and tab 2 the point reader.
 */
using Basics;
using System;
using System.Windows.Forms;
using PointDoseCtrl.Model;

namespace PointDoseCtrl 
{
	public partial class PointDoseControl : UserControl 
		{
	public static readonly string DataDirectory = System.IO.Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FilmQAPro");

		public static readonly string ScannerCheckTimestampPath =
			System.IO.Path.Combine(PointDoseControl.DataDirectory, "scqa.chk");

		#region Constructor

		public PointDoseControl() {
			InitializeComponent();
			// Finishing a calibration makes the point reader refresh its context.
			filmCalibrationControl.CalibrationCompleted += pointReaderControl.RefreshContext;
		}

		#endregion
		#region Event handlers

		private void scannerCheckControl_Passed() {
			mainTabControl.TabPages[1].Enabled = true;
			mainTabControl.TabPages[2].Enabled = true;
			// ToBinary keeps the DateTime kind, so the load handler can rebuild the same value
			// from these eight bytes.
			byte[] dateData = BitConverter.GetBytes(DateTime.Now.ToBinary());
			string data = Convert.ToBase64String(dateData);

			DirectoryWithPermissions.CreateDirectory(DataDirectory);
			System.IO.File.WriteAllText(ScannerCheckTimestampPath, data);
		}

		private void PointDoseControl_Load(object sender, EventArgs e) {
			bool warnForScannerCheck = true;
			// Any failure here, such as a missing file, bad Base64 or fewer than eight bytes,
			// leaves the warning on and the tabs locked.
			try {
				var data = Convert.FromBase64String(System.IO.File.ReadAllText(ScannerCheckTimestampPath));
				var timestamp = DateTime.FromBinary(BitConverter.ToInt64(data, 0));
				// For example, a check 30 hours ago gives 30h > 24h, so the check is needed again.
				warnForScannerCheck = DateTime.Now.Subtract(timestamp) > TimeSpan.FromDays(1);
				scannerCheckControl.LastScan = timestamp;
				scannerCheckControl.NeedsCheck = warnForScannerCheck;
			}
			catch {
				/* No file, first usage. Do nothing. */
			}
			// With no warning the point reader tab opens directly.
			mainTabControl.SelectedIndex = warnForScannerCheck ? 0 : 2;
			mainTabControl.TabPages[1].Enabled = !warnForScannerCheck;
			mainTabControl.TabPages[2].Enabled = !warnForScannerCheck;
			scannerCheckControl.Passed = scannerCheckControl_Passed;
		}


		private void mainTabControl_Selecting(object sender, TabControlCancelEventArgs e) {
			// Blocks switching to a page that the scanner-check gate has disabled.
			e.Cancel = !e.TabPage.Enabled;
		}
		#endregion
	}
}
