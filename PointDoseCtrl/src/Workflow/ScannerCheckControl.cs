/*
 * A WinForms user control that runs a scanner check on a series of blank scans. The scan page's
 * TWAIN button acquires the images and reports progress. When the images arrive, the control
 * stores a time stamp, reduces each image to one mean colour and fills the report page with
 * per-channel statistics. It then decides pass or fail from the relative spread of the per-image
 * means. The outcome is shown in a label and raised through the Passed or Failed delegate, so a
 * host form can unlock or block later steps.
 */
using System;
using System.Windows.Forms;
using BasicsWinCtrl;
using System.IO;
using PointDoseCtrl.Model;
using System.Drawing;
using PointDoseCtrl.Controls;
using System.Linq;

namespace PointDoseCtrl.Workflow
{
    /// <summary>
    /// This class checks the scanner's color uniformity over a series of blank scans
    /// and reports whether the spread of each channel stays below the pass threshold.
    /// </summary>
    public class ScannerCheckControl : UserControl
    {
        /// <summary>
        /// Parameterless callback type used for both check outcomes.
        /// </summary>
        public delegate void Result();

        /// <summary>
        /// Public delegate fields rather than events, so a host can assign them directly; both are
        /// invoked with ?. and may stay null.
        /// </summary>
        public Result Passed, Failed;

        /// <summary>
        /// Write-only; shows the value using the standard "R" (RFC 1123) date pattern.
        /// </summary>
        public DateTime LastScan { set { lastScanLabel.Text = value.ToString("R"); } }

        /// <summary>
        /// Setting false hides the red warning that a check is required.
        /// </summary>
        public bool NeedsCheck { set { if (false == value) { scanRequiredLabel.Hide(); } } }

        /// <summary>
        /// Limit in percent on (max - min) / mean per channel, compared strictly: 3.0% exactly
        /// fails.
        /// </summary>
        public const double PassThreshold = 3;

        public ScannerCheckControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the report green, hides the required-check warning, then notifies the host.
        /// </summary>
        private void OnPass()
        {
            passFailLabel.Text = "Pass";
            passFailLabel.ForeColor = Color.Green;
            NeedsCheck = false;
            Passed?.Invoke();
        }

        private void OnFail()
        {
            passFailLabel.Text = "Fail";
            passFailLabel.ForeColor = Color.Red;
            NeedsCheck = true;
            Failed?.Invoke();
        }

        /// <summary>
        /// Writes the three channels of one statistic into a row of boxes with five decimals, for
        /// example 0.123456 shown as 0.12346.
        /// </summary>
        private void setTextBoxes(
            ColorDbl colorDbl,
            TextBox red,
            TextBox green,
            TextBox blue
            )
        {
            red.Text = string.Format("{0:F5}", colorDbl.R);
            green.Text = string.Format("{0:F5}", colorDbl.G);
            blue.Text = string.Format("{0:F5}", colorDbl.B);
        }

        /// <summary>
        /// Runs once the button has acquired its images; scanImage shows only the bitmap carried in
        /// this event.
        /// </summary>
        private void scanButton_AcquiredImage(object sender, ImageTransferEventArgs e)
        {
            /* save time stamp */
            string timeStamp = Convert.ToBase64String(BitConverter.GetBytes( DateTime.Now.ToBinary() ));
            // File.WriteAllText does not create missing folders, so the data directory must exist
            // before the stamp is written.
            DirectoryWithPermissions.CreateDirectory(DataDirectory);
            // The stamp is DateTime.ToBinary packed into 8 bytes and Base64-encoded;
            // scanButton_Click reverses exactly this encoding.
            File.WriteAllText(ScannerInterfaceCheckPath, timeStamp);

            /* update image */
            scanImage.Image = e.BitmapManaged;

            /* scroll to report */
            scannerWorkflow.SelectedIndex = 1;

            // One ColorDbl per acquired image, from that image's Mean(), so every statistic below
            // is taken across images, not across pixels.
            ColorDbl[] rois = (from image in scanButton.TwainImages.ToArray()
                               select image.Mean()).ToArray();

            ColorDbl mean = rois.Mean();
            ColorDbl minimum = rois.Minimum();
            ColorDbl maximum = rois.Maximum();
            
            setTextBoxes(mean, redAverageTextBox, greenAverageTextBox, blueAverageTextBox);
            setTextBoxes(minimum, redMinTextBox, greenMinTextBox, blueMinTextBox);
            setTextBoxes(maximum, redMaxTextBox, greenMaxTextBox, blueMaxTextBox);

            setTextBoxes(rois.InterquartileRange(), redRangeTextBox, greenRangeTextBox, blueRangeTextBox);
            setTextBoxes(rois.Variance(), redCovTextBox, greenCovTextBox, blueCovTextBox);
            setTextBoxes(rois.StandardDeviation(), redStdTextBox, greenStdTextBox, blueStdTextBox);

            // Relative spread, e.g. max 101.5, min 99.0, mean 100 gives 2.5%, which passes. A zero
            // mean yields infinity or NaN, and the strict comparison is false for both, so that
            // channel fails.
            double rPercent = 100 * ((maximum.R - minimum.R) / mean.R);
            double gPercent = 100 * ((maximum.G - minimum.G) / mean.G);
            double bPercent = 100 * ((maximum.B - minimum.B) / mean.B);
            
            bool rPass = PassThreshold > rPercent;
            bool gPass = PassThreshold > gPercent;
            bool bPass = PassThreshold > bPercent;

            redPercentTextBox.Text = string.Format("{0:F2}%", rPercent);
            redPercentTextBox.ForeColor = rPass ? Color.Green : Color.Red;
            redPercentTextBox.BackColor = redPercentTextBox.BackColor;

            greenPercentTextBox.Text = string.Format("{0:F2}%", gPercent);
            greenPercentTextBox.ForeColor = gPass ? Color.Green : Color.Red;
            greenPercentTextBox.BackColor = greenPercentTextBox.BackColor;

            bluePercentTextBox.Text = string.Format("{0:F2}%", bPercent);
            bluePercentTextBox.ForeColor = bPass ? Color.Green : Color.Red;
            bluePercentTextBox.BackColor = bluePercentTextBox.BackColor;

            // All three channels must pass; one failing channel fails the whole check.
            if ( rPass && gPass && bPass)
            {
                OnPass();
            }
            else
            {
                OnFail();
            }
        }

        /// <summary>
        /// The label counts from one, so Min 0 and Max 20 read "Scanning 1 of 20...".
        /// </summary>
        private void scanButton_ProgressStarted(object sender, ProgressEventArgs args)
        {
            scanProgressBar.Minimum = args.Min;
            scanProgressBar.Maximum = args.Max;
            scanProgressBar.Value = scanProgressBar.Minimum;
            scanProgressLabel.Text = string.Format("Scanning {0} of {1}...",
                scanProgressBar.Value + 1,
                scanProgressBar.Maximum);
        }

        private void scanButton_ProgressStatus(object sender, ProgressEventArgs args)
        {
            scanProgressBar.Value = args.Value;
            scanProgressLabel.Text = string.Format("Scanning {0} of {1}...",
                scanProgressBar.Value + 1,
                scanProgressBar.Maximum);
        }

        /// <summary>
        /// Fills the bar and clears the label so no stale count stays on screen.
        /// </summary>
        private void scanButton_ProgressFinished(object sender, ProgressEventArgs args)
        {
            scanProgressBar.Value = scanProgressBar.Maximum;
            scanProgressLabel.Text = string.Empty;
        }

        private void scanButton_Click(object sender, EventArgs e)
        {
            try /* to read scannerInterfaceCheck */
            {
                byte[] data = Convert.FromBase64String(File.ReadAllText(ScannerInterfaceCheckPath));
                DateTime accessed = DateTime.FromBinary(BitConverter.ToInt64(data, 0));
            }
            catch { /*file not yet existing, ignore it*/ }
        }

        /// <summary>
        /// Static and shared, so the stamp writer and reader use the same path under the
        /// machine-wide application data folder.
        /// </summary>
        public static readonly string DataDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
            "FilmQAPro");

        public static readonly string ScannerInterfaceCheckPath = Path.Combine(DataDirectory, "scif.chk");

        /// <summary>
        /// Returns to the scan page; the report keeps its last values until the next acquisition
        /// overwrites them.
        /// </summary>
        private void rescanButton_Click(object sender, EventArgs e)
        {
            scannerWorkflow.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two tab pages (scan, then report) and wires the button events;
        /// scanButton.Averages is set to 20 here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScannerCheckControl));
            this.scannerWorkflow = new WorkflowPages();
            this.scanPage = new TabPage();
            this.scanRequiredLabel = new Label();
            this.lastScanLabel = new Label();
            this.lastScanLabelLabel = new Label();
            this.scanProgressLabel = new Label();
            this.scanProgressBar = new ProgressBar();
            this.scanButton = new TwainAcquisitionButton();
            this.reportPage = new TabPage();
            this.reportGroupBox = new GroupBox();
            this.bluePercentTextBox = new TextBox();
            this.greenPercentTextBox = new TextBox();
            this.percentLabel = new Label();
            this.redPercentTextBox = new TextBox();
            this.blueAverageTextBox = new TextBox();
            this.greenAverageTextBox = new TextBox();
            this.redAverageTextBox = new TextBox();
            this.blueStdTextBox = new TextBox();
            this.greenStdTextBox = new TextBox();
            this.blueCovTextBox = new TextBox();
            this.greenCovTextBox = new TextBox();
            this.blueRangeTextBox = new TextBox();
            this.greenRangeTextBox = new TextBox();
            this.blueMaxTextBox = new TextBox();
            this.greenMaxTextBox = new TextBox();
            this.blueMinTextBox = new TextBox();
            this.greenMinTextBox = new TextBox();
            this.blueLabel = new Label();
            this.greenLabel = new Label();
            this.redLabel = new Label();
            this.stdLabel = new Label();
            this.covLabel = new Label();
            this.rangeLabel = new Label();
            this.maxLabel = new Label();
            this.minLabel = new Label();
            this.redStdTextBox = new TextBox();
            this.redCovTextBox = new TextBox();
            this.redRangeTextBox = new TextBox();
            this.redMaxTextBox = new TextBox();
            this.redMinTextBox = new TextBox();
            this.averageLabel = new Label();
            this.passFailLabel = new Label();
            this.scanImage = new ScanImageControl();
            this.rescanButton = new Button();
            this.scannerWorkflow.SuspendLayout();
            this.scanPage.SuspendLayout();
            this.reportPage.SuspendLayout();
            this.reportGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // scannerWorkflow
            // 
            this.scannerWorkflow.Controls.Add(this.scanPage);
            this.scannerWorkflow.Controls.Add(this.reportPage);
            this.scannerWorkflow.Dock = DockStyle.Fill;
            this.scannerWorkflow.Location = new Point(0, 0);
            this.scannerWorkflow.Name = "scannerWorkflow";
            this.scannerWorkflow.SelectedIndex = 0;
            this.scannerWorkflow.Size = new Size(539, 943);
            this.scannerWorkflow.TabIndex = 0;
            // 
            // scanPage
            // 
            this.scanPage.BackColor = Color.FromArgb(216, 227, 237);
            this.scanPage.Controls.Add(this.scanRequiredLabel);
            this.scanPage.Controls.Add(this.lastScanLabel);
            this.scanPage.Controls.Add(this.lastScanLabelLabel);
            this.scanPage.Controls.Add(this.scanProgressLabel);
            this.scanPage.Controls.Add(this.scanProgressBar);
            this.scanPage.Controls.Add(this.scanButton);
            this.scanPage.Location = new Point(4, 22);
            this.scanPage.Name = "scanPage";
            this.scanPage.Padding = new Padding(3);
            this.scanPage.Size = new Size(531, 917);
            this.scanPage.TabIndex = 0;
            this.scanPage.Text = "Scan";
            // 
            // scanRequiredLabel
            // 
            this.scanRequiredLabel.AutoSize = true;
            this.scanRequiredLabel.ForeColor = Color.Red;
            this.scanRequiredLabel.Location = new Point(7, 25);
            this.scanRequiredLabel.Name = "scanRequiredLabel";
            this.scanRequiredLabel.Size = new Size(394, 13);
            this.scanRequiredLabel.TabIndex = 7;
            this.scanRequiredLabel.Text = "Scanner Check required before Film Calibration and Pnt-Dos Reader are available!";
            // 
            // lastScanLabel
            // 
            this.lastScanLabel.AutoSize = true;
            this.lastScanLabel.Location = new Point(145, 3);
            this.lastScanLabel.Name = "lastScanLabel";
            this.lastScanLabel.Size = new Size(0, 13);
            this.lastScanLabel.TabIndex = 6;
            // 
            // lastScanLabelLabel
            // 
            this.lastScanLabelLabel.AutoSize = true;
            this.lastScanLabelLabel.Location = new Point(7, 3);
            this.lastScanLabelLabel.Name = "lastScanLabelLabel";
            this.lastScanLabelLabel.Size = new Size(132, 13);
            this.lastScanLabelLabel.TabIndex = 5;
            this.lastScanLabelLabel.Text = "Last Scanner Check Was:";
            // 
            // scanProgressLabel
            // 
            this.scanProgressLabel.AutoSize = true;
            this.scanProgressLabel.Location = new Point(7, 715);
            this.scanProgressLabel.Name = "scanProgressLabel";
            this.scanProgressLabel.Size = new Size(0, 13);
            this.scanProgressLabel.TabIndex = 4;
            // 
            // scanProgressBar
            // 
            this.scanProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scanProgressBar.Location = new Point(7, 731);
            this.scanProgressBar.Name = "scanProgressBar";
            this.scanProgressBar.Size = new Size(518, 23);
            this.scanProgressBar.TabIndex = 3;
            // 
            // scanButton
            // 
            this.scanButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scanButton.AutoSize = true;
            this.scanButton.Averages = 20;
            this.scanButton.IdleImage = (Image)resources.GetObject("scanButton.IdleImage");
            this.scanButton.Image = (Image)resources.GetObject("scanButton.Image");
            this.scanButton.ImageAlign = ContentAlignment.TopCenter;
            this.scanButton.LastScanInfo = null;
            this.scanButton.Location = new Point(7, 760);
            this.scanButton.Name = "scanButton";
            this.scanButton.ScanQrCodes = false;
            this.scanButton.Size = new Size(518, 151);
            this.scanButton.StartText = "Scan Blank Image";
            this.scanButton.TabIndex = 2;
            this.scanButton.Text = "Scan Blank Image";
            this.scanButton.TextAlign = ContentAlignment.BottomCenter;
            this.scanButton.TextImageRelation = TextImageRelation.ImageAboveText;
            this.scanButton.UseVisualStyleBackColor = true;
            this.scanButton.ProgressStarted += new ProgressEventHandler(this.scanButton_ProgressStarted);
            this.scanButton.ProgressStatus += new ProgressEventHandler(this.scanButton_ProgressStatus);
            this.scanButton.ProgressFinished += new ProgressEventHandler(this.scanButton_ProgressFinished);
            this.scanButton.AcquiredImage += new EventHandler<ImageTransferEventArgs>(this.scanButton_AcquiredImage);
            this.scanButton.Click += new EventHandler(this.scanButton_Click);
            // 
            // reportPage
            // 
            this.reportPage.BackColor = Color.FromArgb(216, 227, 237);
            this.reportPage.Controls.Add(this.reportGroupBox);
            this.reportPage.Location = new Point(4, 22);
            this.reportPage.Name = "reportPage";
            this.reportPage.Padding = new Padding(3);
            this.reportPage.Size = new Size(531, 917);
            this.reportPage.TabIndex = 1;
            this.reportPage.Text = "Report";
            // 
            // reportGroupBox
            // 
            this.reportGroupBox.AutoSize = true;
            this.reportGroupBox.Controls.Add(this.rescanButton);
            this.reportGroupBox.Controls.Add(this.bluePercentTextBox);
            this.reportGroupBox.Controls.Add(this.greenPercentTextBox);
            this.reportGroupBox.Controls.Add(this.percentLabel);
            this.reportGroupBox.Controls.Add(this.redPercentTextBox);
            this.reportGroupBox.Controls.Add(this.blueAverageTextBox);
            this.reportGroupBox.Controls.Add(this.greenAverageTextBox);
            this.reportGroupBox.Controls.Add(this.redAverageTextBox);
            this.reportGroupBox.Controls.Add(this.blueStdTextBox);
            this.reportGroupBox.Controls.Add(this.greenStdTextBox);
            this.reportGroupBox.Controls.Add(this.blueCovTextBox);
            this.reportGroupBox.Controls.Add(this.greenCovTextBox);
            this.reportGroupBox.Controls.Add(this.blueRangeTextBox);
            this.reportGroupBox.Controls.Add(this.greenRangeTextBox);
            this.reportGroupBox.Controls.Add(this.blueMaxTextBox);
            this.reportGroupBox.Controls.Add(this.greenMaxTextBox);
            this.reportGroupBox.Controls.Add(this.blueMinTextBox);
            this.reportGroupBox.Controls.Add(this.greenMinTextBox);
            this.reportGroupBox.Controls.Add(this.blueLabel);
            this.reportGroupBox.Controls.Add(this.greenLabel);
            this.reportGroupBox.Controls.Add(this.redLabel);
            this.reportGroupBox.Controls.Add(this.stdLabel);
            this.reportGroupBox.Controls.Add(this.covLabel);
            this.reportGroupBox.Controls.Add(this.rangeLabel);
            this.reportGroupBox.Controls.Add(this.maxLabel);
            this.reportGroupBox.Controls.Add(this.minLabel);
            this.reportGroupBox.Controls.Add(this.redStdTextBox);
            this.reportGroupBox.Controls.Add(this.redCovTextBox);
            this.reportGroupBox.Controls.Add(this.redRangeTextBox);
            this.reportGroupBox.Controls.Add(this.redMaxTextBox);
            this.reportGroupBox.Controls.Add(this.redMinTextBox);
            this.reportGroupBox.Controls.Add(this.averageLabel);
            this.reportGroupBox.Controls.Add(this.passFailLabel);
            this.reportGroupBox.Controls.Add(this.scanImage);
            this.reportGroupBox.Location = new Point(3, 3);
            this.reportGroupBox.Name = "reportGroupBox";
            this.reportGroupBox.Size = new Size(534, 934);
            this.reportGroupBox.TabIndex = 0;
            this.reportGroupBox.TabStop = false;
            this.reportGroupBox.Text = "Scanner Report";
            // 
            // bluePercentTextBox
            // 
            this.bluePercentTextBox.Location = new Point(207, 234);
            this.bluePercentTextBox.Name = "bluePercentTextBox";
            this.bluePercentTextBox.ReadOnly = true;
            this.bluePercentTextBox.Size = new Size(50, 20);
            this.bluePercentTextBox.TabIndex = 39;
            // 
            // greenPercentTextBox
            // 
            this.greenPercentTextBox.Location = new Point(151, 234);
            this.greenPercentTextBox.Name = "greenPercentTextBox";
            this.greenPercentTextBox.ReadOnly = true;
            this.greenPercentTextBox.Size = new Size(50, 20);
            this.greenPercentTextBox.TabIndex = 38;
            // 
            // percentLabel
            // 
            this.percentLabel.Location = new Point(7, 234);
            this.percentLabel.Name = "percentLabel";
            this.percentLabel.Size = new Size(82, 20);
            this.percentLabel.TabIndex = 37;
            this.percentLabel.Text = "Percent:";
            this.percentLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // redPercentTextBox
            // 
            this.redPercentTextBox.Location = new Point(95, 234);
            this.redPercentTextBox.Name = "redPercentTextBox";
            this.redPercentTextBox.ReadOnly = true;
            this.redPercentTextBox.Size = new Size(50, 20);
            this.redPercentTextBox.TabIndex = 36;
            // 
            // blueAverageTextBox
            // 
            this.blueAverageTextBox.Location = new Point(207, 54);
            this.blueAverageTextBox.Name = "blueAverageTextBox";
            this.blueAverageTextBox.ReadOnly = true;
            this.blueAverageTextBox.Size = new Size(50, 20);
            this.blueAverageTextBox.TabIndex = 25;
            // 
            // greenAverageTextBox
            // 
            this.greenAverageTextBox.Location = new Point(151, 54);
            this.greenAverageTextBox.Name = "greenAverageTextBox";
            this.greenAverageTextBox.ReadOnly = true;
            this.greenAverageTextBox.Size = new Size(50, 20);
            this.greenAverageTextBox.TabIndex = 24;
            // 
            // redAverageTextBox
            // 
            this.redAverageTextBox.Location = new Point(95, 54);
            this.redAverageTextBox.Name = "redAverageTextBox";
            this.redAverageTextBox.ReadOnly = true;
            this.redAverageTextBox.Size = new Size(50, 20);
            this.redAverageTextBox.TabIndex = 10;
            // 
            // blueStdTextBox
            // 
            this.blueStdTextBox.Location = new Point(207, 184);
            this.blueStdTextBox.Name = "blueStdTextBox";
            this.blueStdTextBox.ReadOnly = true;
            this.blueStdTextBox.Size = new Size(50, 20);
            this.blueStdTextBox.TabIndex = 35;
            // 
            // greenStdTextBox
            // 
            this.greenStdTextBox.Location = new Point(151, 184);
            this.greenStdTextBox.Name = "greenStdTextBox";
            this.greenStdTextBox.ReadOnly = true;
            this.greenStdTextBox.Size = new Size(50, 20);
            this.greenStdTextBox.TabIndex = 34;
            // 
            // blueCovTextBox
            // 
            this.blueCovTextBox.Location = new Point(207, 158);
            this.blueCovTextBox.Name = "blueCovTextBox";
            this.blueCovTextBox.ReadOnly = true;
            this.blueCovTextBox.Size = new Size(50, 20);
            this.blueCovTextBox.TabIndex = 33;
            // 
            // greenCovTextBox
            // 
            this.greenCovTextBox.Location = new Point(151, 158);
            this.greenCovTextBox.Name = "greenCovTextBox";
            this.greenCovTextBox.ReadOnly = true;
            this.greenCovTextBox.Size = new Size(50, 20);
            this.greenCovTextBox.TabIndex = 32;
            // 
            // blueRangeTextBox
            // 
            this.blueRangeTextBox.Location = new Point(207, 132);
            this.blueRangeTextBox.Name = "blueRangeTextBox";
            this.blueRangeTextBox.ReadOnly = true;
            this.blueRangeTextBox.Size = new Size(50, 20);
            this.blueRangeTextBox.TabIndex = 31;
            // 
            // greenRangeTextBox
            // 
            this.greenRangeTextBox.Location = new Point(151, 132);
            this.greenRangeTextBox.Name = "greenRangeTextBox";
            this.greenRangeTextBox.ReadOnly = true;
            this.greenRangeTextBox.Size = new Size(50, 20);
            this.greenRangeTextBox.TabIndex = 30;
            // 
            // blueMaxTextBox
            // 
            this.blueMaxTextBox.Location = new Point(207, 106);
            this.blueMaxTextBox.Name = "blueMaxTextBox";
            this.blueMaxTextBox.ReadOnly = true;
            this.blueMaxTextBox.Size = new Size(50, 20);
            this.blueMaxTextBox.TabIndex = 29;
            // 
            // greenMaxTextBox
            // 
            this.greenMaxTextBox.Location = new Point(151, 106);
            this.greenMaxTextBox.Name = "greenMaxTextBox";
            this.greenMaxTextBox.ReadOnly = true;
            this.greenMaxTextBox.Size = new Size(50, 20);
            this.greenMaxTextBox.TabIndex = 28;
            // 
            // blueMinTextBox
            // 
            this.blueMinTextBox.Location = new Point(207, 80);
            this.blueMinTextBox.Name = "blueMinTextBox";
            this.blueMinTextBox.ReadOnly = true;
            this.blueMinTextBox.Size = new Size(50, 20);
            this.blueMinTextBox.TabIndex = 27;
            // 
            // greenMinTextBox
            // 
            this.greenMinTextBox.Location = new Point(151, 80);
            this.greenMinTextBox.Name = "greenMinTextBox";
            this.greenMinTextBox.ReadOnly = true;
            this.greenMinTextBox.Size = new Size(50, 20);
            this.greenMinTextBox.TabIndex = 26;
            // 
            // blueLabel
            // 
            this.blueLabel.Location = new Point(207, 36);
            this.blueLabel.Name = "blueLabel";
            this.blueLabel.Size = new Size(50, 20);
            this.blueLabel.TabIndex = 23;
            this.blueLabel.Text = "Blue";
            this.blueLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // greenLabel
            // 
            this.greenLabel.Location = new Point(151, 36);
            this.greenLabel.Name = "greenLabel";
            this.greenLabel.Size = new Size(50, 20);
            this.greenLabel.TabIndex = 22;
            this.greenLabel.Text = "Green";
            this.greenLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // redLabel
            // 
            this.redLabel.Location = new Point(95, 36);
            this.redLabel.Name = "redLabel";
            this.redLabel.Size = new Size(50, 20);
            this.redLabel.TabIndex = 21;
            this.redLabel.Text = "Red";
            this.redLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // stdLabel
            // 
            this.stdLabel.Location = new Point(7, 184);
            this.stdLabel.Name = "stdLabel";
            this.stdLabel.Size = new Size(82, 20);
            this.stdLabel.TabIndex = 20;
            this.stdLabel.Text = "Std Deviation:";
            this.stdLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // covLabel
            // 
            this.covLabel.Location = new Point(7, 158);
            this.covLabel.Name = "covLabel";
            this.covLabel.Size = new Size(82, 20);
            this.covLabel.TabIndex = 19;
            this.covLabel.Text = "Variance:";
            this.covLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // rangeLabel
            // 
            this.rangeLabel.Location = new Point(7, 132);
            this.rangeLabel.Name = "rangeLabel";
            this.rangeLabel.Size = new Size(82, 20);
            this.rangeLabel.TabIndex = 18;
            this.rangeLabel.Text = "IQRange:";
            this.rangeLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // maxLabel
            // 
            this.maxLabel.Location = new Point(7, 106);
            this.maxLabel.Name = "maxLabel";
            this.maxLabel.Size = new Size(82, 20);
            this.maxLabel.TabIndex = 17;
            this.maxLabel.Text = "Maximum:";
            this.maxLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // minLabel
            // 
            this.minLabel.Location = new Point(7, 80);
            this.minLabel.Name = "minLabel";
            this.minLabel.Size = new Size(82, 20);
            this.minLabel.TabIndex = 16;
            this.minLabel.Text = "Minimum:";
            this.minLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // redStdTextBox
            // 
            this.redStdTextBox.Location = new Point(95, 184);
            this.redStdTextBox.Name = "redStdTextBox";
            this.redStdTextBox.ReadOnly = true;
            this.redStdTextBox.Size = new Size(50, 20);
            this.redStdTextBox.TabIndex = 15;
            // 
            // redCovTextBox
            // 
            this.redCovTextBox.Location = new Point(95, 158);
            this.redCovTextBox.Name = "redCovTextBox";
            this.redCovTextBox.ReadOnly = true;
            this.redCovTextBox.Size = new Size(50, 20);
            this.redCovTextBox.TabIndex = 14;
            // 
            // redRangeTextBox
            // 
            this.redRangeTextBox.Location = new Point(95, 132);
            this.redRangeTextBox.Name = "redRangeTextBox";
            this.redRangeTextBox.ReadOnly = true;
            this.redRangeTextBox.Size = new Size(50, 20);
            this.redRangeTextBox.TabIndex = 13;
            // 
            // redMaxTextBox
            // 
            this.redMaxTextBox.Location = new Point(95, 106);
            this.redMaxTextBox.Name = "redMaxTextBox";
            this.redMaxTextBox.ReadOnly = true;
            this.redMaxTextBox.Size = new Size(50, 20);
            this.redMaxTextBox.TabIndex = 12;
            // 
            // redMinTextBox
            // 
            this.redMinTextBox.Location = new Point(95, 80);
            this.redMinTextBox.Name = "redMinTextBox";
            this.redMinTextBox.ReadOnly = true;
            this.redMinTextBox.Size = new Size(50, 20);
            this.redMinTextBox.TabIndex = 11;
            // 
            // averageLabel
            // 
            this.averageLabel.Location = new Point(7, 54);
            this.averageLabel.Name = "averageLabel";
            this.averageLabel.Size = new Size(82, 20);
            this.averageLabel.TabIndex = 9;
            this.averageLabel.Text = "Average:";
            this.averageLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // passFailLabel
            // 
            this.passFailLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passFailLabel.ForeColor = Color.Red;
            this.passFailLabel.Location = new Point(6, 16);
            this.passFailLabel.Name = "passFailLabel";
            this.passFailLabel.Size = new Size(230, 20);
            this.passFailLabel.TabIndex = 8;
            this.passFailLabel.Text = "Fail";
            this.passFailLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // scanImage
            // 
            this.scanImage.BorderStyle = BorderStyle.Fixed3D;
            this.scanImage.Image = null;
            this.scanImage.Location = new Point(269, 0);
            this.scanImage.MinimumSize = new Size(259, 915);
            this.scanImage.Name = "scanImage";
            this.scanImage.Size = new Size(259, 915);
            this.scanImage.TabIndex = 7;
            // 
            // rescanButton
            // 
            this.rescanButton.Location = new Point(7, 19);
            this.rescanButton.Name = "rescanButton";
            this.rescanButton.Size = new Size(75, 23);
            this.rescanButton.TabIndex = 40;
            this.rescanButton.Text = "<- Rescan";
            this.rescanButton.UseVisualStyleBackColor = true;
            this.rescanButton.Click += new EventHandler(this.rescanButton_Click);
            // 
            // ScannerCheckControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(216, 227, 237);
            this.Controls.Add(this.scannerWorkflow);
            this.Name = "ScannerCheckControl";
            this.Size = new Size(539, 943);
            this.scannerWorkflow.ResumeLayout(false);
            this.scanPage.ResumeLayout(false);
            this.scanPage.PerformLayout();
            this.reportPage.ResumeLayout(false);
            this.reportPage.PerformLayout();
            this.reportGroupBox.ResumeLayout(false);
            this.reportGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private WorkflowPages scannerWorkflow;
        private TabPage scanPage;
        private TabPage reportPage;
        private GroupBox reportGroupBox;
        /// <summary>
        /// Source of the blank images, the progress events and the AcquiredImage event that drives
        /// the check.
        /// </summary>
        private TwainAcquisitionButton scanButton;
        private ScanImageControl scanImage;
        private Label passFailLabel;
        private TextBox redStdTextBox;
        private TextBox redCovTextBox;
        private TextBox redRangeTextBox;
        private TextBox redMaxTextBox;
        private TextBox redMinTextBox;
        private TextBox redAverageTextBox;
        private Label averageLabel;
        private Label stdLabel;
        private Label covLabel;
        private Label rangeLabel;
        private Label maxLabel;
        private Label minLabel;
        private Label redLabel;
        private Label blueLabel;
        private Label greenLabel;
        private TextBox blueCovTextBox;
        private TextBox greenCovTextBox;
        private TextBox blueRangeTextBox;
        private TextBox greenRangeTextBox;
        private TextBox blueMaxTextBox;
        private TextBox greenMaxTextBox;
        private TextBox blueMinTextBox;
        private TextBox greenMinTextBox;
        private TextBox blueAverageTextBox;
        private TextBox greenAverageTextBox;
        private TextBox blueStdTextBox;
        private TextBox greenStdTextBox;
        private TextBox bluePercentTextBox;
        private TextBox greenPercentTextBox;
        private Label percentLabel;
        private TextBox redPercentTextBox;
        private ProgressBar scanProgressBar;
        private Label scanProgressLabel;
        private Label scanRequiredLabel;
        private Label lastScanLabel;
        private Label lastScanLabelLabel;
        private Button rescanButton;
    }
}
