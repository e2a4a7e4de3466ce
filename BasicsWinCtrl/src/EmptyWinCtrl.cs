/*
 * A user control shows a set of source buttons: scan, file, DICOM file, treatment plan and
 * calibration data. Their clicks go out through static events, so a subscriber hears clicks from
 * every instance and tells them apart by sender. A mode method picks which buttons are visible,
 * and all of them start hidden. The static CalculationInProgress and CalculationFinished calls
 * reach every live instance, hiding the button panel to reveal the loading button behind it and
 * later restoring the panel.
 */
using System;
using System.Windows.Forms;
using Basics;
using System.Drawing;

namespace BasicsWinCtrl
{
    public partial class EmptyWinCtrl : UserControl
    {
        /// <summary>
        /// Each static event starts with an empty delegate, so raising it never needs a null check
        /// even with no subscribers. Clicks pass this control as sender and null as event args.
        /// </summary>
        public static event EventHandler FromFileButtonClicked = delegate { };
        public static event EventHandler FromCalibrationButtonClicked = delegate { };
        public static event EventHandler FromDicomFileButtonClicked = delegate { };
        public static event EventHandler ScanButtonClicked = delegate { };
        public static event EventHandler TreatmentButtonClicked = delegate { };

        /// <summary>
        /// These are private, so only the static methods below raise them, and every constructed
        /// instance subscribes its own show and hide handlers.
        /// </summary>
        private static event EventHandler CalculationStarted = delegate { };
        private static event EventHandler CalculationCompleted = delegate { };

        /// <summary>
        /// UpdateText fills these format strings, putting the object name at {0}.
        /// </summary>
        private string fromFileString = "Open '{0}' from file";
        private string fromDicomFileString = "Open '{0}' from DICOM RD file";
        private string fromScannerString = "Scan '{0}'";
        

        public EmptyWinCtrl()
        {
            InitializeComponent();
            buttonFromDicomFile.Image = Resources.Icons.PreDef.DicomHand.ToBitmap(IconSize.s64);
            buttonFromFile.Image = Resources.Icons.PreDef.FolderOpenFilm.ToBitmap(IconSize.s64);
            buttonCalibrationData.Image = Resources.Icons.PreDef.FolderOpenFilm.ToBitmap(IconSize.s64);
            buttonScan.Image = Resources.Icons.PreDef.ScannerBlue.ToBitmap(IconSize.s64);
            buttonTreatmentPlan.Image = Resources.Icons.PreDef.FolderOpenRadiation.ToBitmap(IconSize.s64);
            buttonLoading.Image = Resources.Icons.PreDef.New1Blue.ToBitmap(IconSize.s64);
            CalculationStarted += ShowLoading;
            CalculationCompleted += HideLoading;
            // Unsubscribing on dispose stops the static events from holding on to disposed
            // controls and calling them.
            Disposed += (s, e) =>
            {
                CalculationStarted -= ShowLoading;
                CalculationCompleted -= HideLoading;
            };
        }

        /// <summary>
        /// Raised with a null sender and null args, so every instance not yet disposed hides its
        /// button panel at once.
        /// </summary>
        public static void CalculationInProgress()
        {
            CalculationStarted(null, null);
        }

        public static void CalculationFinished()
        {
            CalculationCompleted(null, null);
        }



        private void HideLoading(object sender, EventArgs e)
        {
            flowLayoutPanel1.Show();
            // BringToFront puts the panel back above the loading button, which occupies the same
            // area.
            flowLayoutPanel1.BringToFront();
        }

        private void ShowLoading(object sender, EventArgs e)
        {
            flowLayoutPanel1.Hide();
        }

        /// <summary>
        /// For example, "dose film" yields "Open 'dose film' from file". The calibration and
        /// treatment plan buttons keep their designer texts.
        /// </summary>
        public void UpdateText(string treatmentObjectName)
        {
            buttonFromFile.Text = String.Format(fromFileString, treatmentObjectName);
            buttonFromDicomFile.Text = String.Format(fromDicomFileString, treatmentObjectName);
            buttonScan.Text = String.Format(fromScannerString, treatmentObjectName);
        }

        /// <summary>
        /// Each mode method sets the visibility of all five buttons, so calling one fully replaces
        /// whatever another mode left.
        /// </summary>
        public void FilmCalibrationMode()
        {
            buttonScan.Show();
            buttonFromFile.Show();
            buttonCalibrationData.Show();
            buttonFromDicomFile.Hide();
            buttonTreatmentPlan.Hide();
        }

        /// <summary>
        /// This shows the same two buttons as LateralCorrectionnMode: scan and file.
        /// </summary>
        public void DoseMapMode()
        {
            buttonScan.Show();
            buttonFromFile.Show();
            buttonCalibrationData.Hide();
            buttonFromDicomFile.Hide();
            buttonTreatmentPlan.Hide();
        }

        public void FilmComparisonMode()
        {
            buttonScan.Hide();
            buttonFromFile.Show();
            buttonCalibrationData.Hide();
            buttonFromDicomFile.Show();
            buttonTreatmentPlan.Show();
        }

        public void LateralCorrectionnMode()
        {
            buttonScan.Show();
            buttonFromFile.Show();
            buttonCalibrationData.Hide();
            buttonFromDicomFile.Hide();
            buttonTreatmentPlan.Hide();
        }

        void buttonFromFile_Click(object sender, EventArgs e)
        {
            FromFileButtonClicked(this, null);
        }

        void buttonFromDicomFile_Click(object sender, EventArgs e)
        {
            FromDicomFileButtonClicked(this, null);
        }

        private void buttonScan_Click(object sender, EventArgs e)
        {
            ScanButtonClicked(this, null);
        }

        private void buttonTreatmentPlan_Click(object sender, EventArgs e)
        {
            TreatmentButtonClicked(this, null);
        }

        private void buttonCalibrationData_Click(object sender, EventArgs e)
        {
            FromCalibrationButtonClicked(this, null);
        }
    }
}
