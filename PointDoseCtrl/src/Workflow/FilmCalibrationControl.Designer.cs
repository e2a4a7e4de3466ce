using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BasicsWinCtrl;
using PointDoseCtrl.Controls;

namespace PointDoseCtrl.Workflow
{
	partial class FilmCalibrationControl
	{
		IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(FilmCalibrationControl));
			filmCalibrationWorkflow = new WorkflowPages();
			scanAndFindChipPage = new TabPage();
			activeCalibrationList = new ActiveCalibrationList();
			scanProgressLabel = new Label();
			scanProgressBar = new ProgressBar();
			scanButton = new TwainAcquisitionButton();
			createCalibrationPage = new TabPage();
			timespanFormatLabel = new Label();
			lateIntervalLabel = new Label();
			transitionTimeLabel = new Label();
			lateIntervalTextBox = new TextBox();
			transitionTimeTextBox = new TextBox();
			exposureTimeLabel = new Label();
			exposureTimePicker = new DateTimePicker();
			nameTextBox = new TextBox();
			nameLabel = new Label();
			backButton = new Button();
			statusLabel = new Label();
			totalTimeTextBox = new TextBox();
			totalTimeLabel = new Label();
			scanImage = new ScanImageControl();
			scanningProgressBar = new ProgressBar();
			startScanPeriodButton = new TwainAcquisitionButton();
			earlyIntervalTextBox = new TextBox();
			earlyIntervalLabel = new Label();
			chipsView = new DataGridView();
			locationDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			Serial = new DataGridViewTextBoxColumn();
			Exposure = new DataGridViewDoubleColumn();
			lockDataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
			chipsSource = new BindingSource(components);
			saveCalibrationPage = new TabPage();
			reportBox = new GroupBox();
			calibrationHighPanel = new Panel();
			restartButton = new Button();
			timeLabel = new Label();
			timeTrackBar = new TrackBar();
			calibrationLowPanel = new Panel();
			scanTimer = new Timer(components);
			scansFolderBrowserDialog = new FolderBrowserDialog();
			filmCalibrationWorkflow.SuspendLayout();
			scanAndFindChipPage.SuspendLayout();
			createCalibrationPage.SuspendLayout();
			((ISupportInitialize)chipsView).BeginInit();
			((ISupportInitialize)chipsSource).BeginInit();
			saveCalibrationPage.SuspendLayout();
			reportBox.SuspendLayout();
			((ISupportInitialize)timeTrackBar).BeginInit();
			SuspendLayout();

			// filmCalibrationWorkflow
			filmCalibrationWorkflow.Controls.Add(scanAndFindChipPage);
			filmCalibrationWorkflow.Controls.Add(createCalibrationPage);
			filmCalibrationWorkflow.Controls.Add(saveCalibrationPage);
			filmCalibrationWorkflow.Dock = DockStyle.Fill;
			filmCalibrationWorkflow.Location = new Point(0, 0);
			filmCalibrationWorkflow.Name = "filmCalibrationWorkflow";
			filmCalibrationWorkflow.SelectedIndex = 0;
			filmCalibrationWorkflow.Size = new Size(539, 943);
			filmCalibrationWorkflow.TabIndex = 0;

			// scanAndFindChipPage
			scanAndFindChipPage.BackColor = Color.FromArgb(216, 227, 237);
			scanAndFindChipPage.Controls.Add(activeCalibrationList);
			scanAndFindChipPage.Controls.Add(scanProgressLabel);
			scanAndFindChipPage.Controls.Add(scanProgressBar);
			scanAndFindChipPage.Controls.Add(scanButton);
			scanAndFindChipPage.Location = new Point(4, 22);
			scanAndFindChipPage.Name = "scanAndFindChipPage";
			scanAndFindChipPage.Size = new Size(531, 917);
			scanAndFindChipPage.TabIndex = 0;
			scanAndFindChipPage.Text = "Scan and Find Devices";

			// activeCalibrationList
			activeCalibrationList.BackColor = Color.FromArgb(216, 227, 237);
			activeCalibrationList.Location = new Point(2, 2);
			activeCalibrationList.Margin = new Padding(2);
			activeCalibrationList.Name = "activeCalibrationList";
			activeCalibrationList.Size = new Size(525, 569);
			activeCalibrationList.TabIndex = 7;

			// scanProgressLabel
			scanProgressLabel.AutoSize = true;
			scanProgressLabel.Location = new Point(7, 715);
			scanProgressLabel.Name = "scanProgressLabel";
			scanProgressLabel.Size = new Size(0, 13);
			scanProgressLabel.TabIndex = 6;

			// scanProgressBar
			scanProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			scanProgressBar.Location = new Point(7, 731);
			scanProgressBar.Name = "scanProgressBar";
			scanProgressBar.Size = new Size(518, 23);
			scanProgressBar.TabIndex = 5;

			// scanButton
			scanButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			scanButton.AutoSize = true;
			scanButton.Averages = 1;
			scanButton.IdleImage = (Image)resources.GetObject("scanButton.IdleImage");
			scanButton.Image = (Image)resources.GetObject("scanButton.Image");
			scanButton.ImageAlign = ContentAlignment.TopCenter;
			scanButton.LastScanInfo = null;
			scanButton.Location = new Point(7, 760);
			scanButton.Name = "scanButton";
			scanButton.ScanQrCodes = true;
			scanButton.Size = new Size(518, 151);
			scanButton.StartText = "Scan Calibration Devices Preview";
			scanButton.TabIndex = 1;
			scanButton.Text = "Scan Calibration Devices Preview";
			scanButton.TextAlign = ContentAlignment.BottomCenter;
			scanButton.TextImageRelation = TextImageRelation.ImageAboveText;
			scanButton.UseVisualStyleBackColor = true;
			scanButton.ProgressStarted += scanButton_ProgressStarted;
			scanButton.ProgressStatus += scanButton_ProgressStatus;
			scanButton.ProgressFinished += scanButton_ProgressFinished;
			scanButton.AcquiredImage += scanButton_AcquiredImage;
			scanButton.AcquiredQrCodesImage += scanButton_AcquiredQrCodesImage;

			// createCalibrationPage
			createCalibrationPage.BackColor = Color.FromArgb(216, 227, 237);
			createCalibrationPage.Controls.Add(timespanFormatLabel);
			createCalibrationPage.Controls.Add(lateIntervalLabel);
			createCalibrationPage.Controls.Add(transitionTimeLabel);
			createCalibrationPage.Controls.Add(lateIntervalTextBox);
			createCalibrationPage.Controls.Add(transitionTimeTextBox);
			createCalibrationPage.Controls.Add(exposureTimeLabel);
			createCalibrationPage.Controls.Add(exposureTimePicker);
			createCalibrationPage.Controls.Add(nameTextBox);
			createCalibrationPage.Controls.Add(nameLabel);
			createCalibrationPage.Controls.Add(backButton);
			createCalibrationPage.Controls.Add(statusLabel);
			createCalibrationPage.Controls.Add(totalTimeTextBox);
			createCalibrationPage.Controls.Add(totalTimeLabel);
			createCalibrationPage.Controls.Add(scanImage);
			createCalibrationPage.Controls.Add(scanningProgressBar);
			createCalibrationPage.Controls.Add(startScanPeriodButton);
			createCalibrationPage.Controls.Add(earlyIntervalTextBox);
			createCalibrationPage.Controls.Add(earlyIntervalLabel);
			createCalibrationPage.Controls.Add(chipsView);
			createCalibrationPage.Location = new Point(4, 22);
			createCalibrationPage.Name = "createCalibrationPage";
			createCalibrationPage.Size = new Size(531, 917);
			createCalibrationPage.TabIndex = 1;
			createCalibrationPage.Text = "Create Calibration";

			// timespanFormatLabel
			timespanFormatLabel.AutoSize = true;
			timespanFormatLabel.Location = new Point(116, 596);
			timespanFormatLabel.Name = "timespanFormatLabel";
			timespanFormatLabel.Size = new Size(114, 13);
			timespanFormatLabel.TabIndex = 19;
			timespanFormatLabel.Text = "Time Units (D.HH:MM)";

			// lateIntervalLabel
			lateIntervalLabel.AutoSize = true;
			lateIntervalLabel.Location = new Point(11, 667);
			lateIntervalLabel.Name = "lateIntervalLabel";
			lateIntervalLabel.Size = new Size(97, 13);
			lateIntervalLabel.TabIndex = 18;
			lateIntervalLabel.Text = "Late Scan Interval:";

			// transitionTimeLabel
			transitionTimeLabel.AutoSize = true;
			transitionTimeLabel.Location = new Point(11, 641);
			transitionTimeLabel.Name = "transitionTimeLabel";
			transitionTimeLabel.Size = new Size(82, 13);
			transitionTimeLabel.TabIndex = 17;
			transitionTimeLabel.Text = "Transition Time:";

			// lateIntervalTextBox
			lateIntervalTextBox.Location = new Point(116, 664);
			lateIntervalTextBox.Name = "lateIntervalTextBox";
			lateIntervalTextBox.Size = new Size(144, 20);
			lateIntervalTextBox.TabIndex = 16;
			lateIntervalTextBox.Text = "0:15";
			lateIntervalTextBox.TextChanged += lateIntervalTextBox_TextChanged;

			// transitionTimeTextBox
			transitionTimeTextBox.Location = new Point(116, 638);
			transitionTimeTextBox.Name = "transitionTimeTextBox";
			transitionTimeTextBox.Size = new Size(144, 20);
			transitionTimeTextBox.TabIndex = 15;
			transitionTimeTextBox.Text = "1:00";
			transitionTimeTextBox.TextChanged += transitionTimeTextBox_TextChanged;

			// exposureTimeLabel
			exposureTimeLabel.AutoSize = true;
			exposureTimeLabel.Location = new Point(11, 547);
			exposureTimeLabel.Name = "exposureTimeLabel";
			exposureTimeLabel.Size = new Size(80, 13);
			exposureTimeLabel.TabIndex = 14;
			exposureTimeLabel.Text = "Exposure Time:";

			// exposureTimePicker
			exposureTimePicker.Format = DateTimePickerFormat.Time;
			exposureTimePicker.Location = new Point(116, 544);
			exposureTimePicker.Name = "exposureTimePicker";
			exposureTimePicker.ShowUpDown = true;
			exposureTimePicker.Size = new Size(144, 20);
			exposureTimePicker.TabIndex = 13;

			// nameTextBox
			nameTextBox.Location = new Point(116, 570);
			nameTextBox.Name = "nameTextBox";
			nameTextBox.Size = new Size(144, 20);
			nameTextBox.TabIndex = 12;
			nameTextBox.TextChanged += nameTextBox_TextChanged;

			// nameLabel
			nameLabel.AutoSize = true;
			nameLabel.Location = new Point(11, 573);
			nameLabel.Name = "nameLabel";
			nameLabel.Size = new Size(90, 13);
			nameLabel.TabIndex = 11;
			nameLabel.Text = "Calibration Name:";

			// backButton
			backButton.Location = new Point(3, 3);
			backButton.Name = "backButton";
			backButton.Size = new Size(75, 23);
			backButton.TabIndex = 10;
			backButton.Text = "<- Back";
			backButton.UseVisualStyleBackColor = true;
			backButton.Click += backButton_Click;

			// statusLabel
			statusLabel.Location = new Point(11, 899);
			statusLabel.Name = "statusLabel";
			statusLabel.Size = new Size(249, 13);
			statusLabel.TabIndex = 9;
			statusLabel.Text = "Previewing";
			statusLabel.TextAlign = ContentAlignment.MiddleCenter;

			// totalTimeTextBox
			totalTimeTextBox.Location = new Point(116, 690);
			totalTimeTextBox.Name = "totalTimeTextBox";
			totalTimeTextBox.Size = new Size(144, 20);
			totalTimeTextBox.TabIndex = 2;
			totalTimeTextBox.Text = "1.00:00";
			totalTimeTextBox.TextChanged += totalTimeTextBox_TextChanged;

			// totalTimeLabel
			totalTimeLabel.AutoSize = true;
			totalTimeLabel.Location = new Point(11, 693);
			totalTimeLabel.Name = "totalTimeLabel";
			totalTimeLabel.Size = new Size(88, 13);
			totalTimeLabel.TabIndex = 7;
			totalTimeLabel.Text = "Total Scan Time:";

			// scanImage
			scanImage.BorderStyle = BorderStyle.Fixed3D;
			scanImage.Image = null;
			scanImage.Location = new Point(270, 0);
			scanImage.MinimumSize = new Size(259, 915);
			scanImage.Name = "scanImage";
			scanImage.Size = new Size(259, 915);
			scanImage.TabIndex = 6;

			// scanningProgressBar
			scanningProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			scanningProgressBar.Location = new Point(11, 873);
			scanningProgressBar.Name = "scanningProgressBar";
			scanningProgressBar.Size = new Size(249, 23);
			scanningProgressBar.TabIndex = 5;

			// startScanPeriodButton
			startScanPeriodButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			startScanPeriodButton.Averages = 3;
			startScanPeriodButton.IdleImage = (Image)resources.GetObject("startScanPeriodButton.IdleImage");
			startScanPeriodButton.Image = (Image)resources.GetObject("startScanPeriodButton.Image");
			startScanPeriodButton.ImageAlign = ContentAlignment.TopCenter;
			startScanPeriodButton.LastScanInfo = null;
			startScanPeriodButton.Location = new Point(11, 716);
			startScanPeriodButton.Name = "startScanPeriodButton";
			startScanPeriodButton.ScanQrCodes = false;
			startScanPeriodButton.Size = new Size(249, 151);
			startScanPeriodButton.StartText = "Start Scan Period";
			startScanPeriodButton.TabIndex = 3;
			startScanPeriodButton.Text = "Start Scan Period";
			startScanPeriodButton.TextAlign = ContentAlignment.BottomCenter;
			startScanPeriodButton.TextImageRelation = TextImageRelation.ImageAboveText;
			startScanPeriodButton.UseVisualStyleBackColor = true;
			startScanPeriodButton.AcquiredImage += startScanPeriodButton_AcquiredImage;
			startScanPeriodButton.Click += startScanPeriodButton_Click;

			// earlyIntervalTextBox
			earlyIntervalTextBox.Location = new Point(116, 612);
			earlyIntervalTextBox.Name = "earlyIntervalTextBox";
			earlyIntervalTextBox.Size = new Size(144, 20);
			earlyIntervalTextBox.TabIndex = 1;
			earlyIntervalTextBox.Text = "0:05";
			earlyIntervalTextBox.TextChanged += earlyIntervalTextBox_TextChanged;

			// earlyIntervalLabel
			earlyIntervalLabel.AutoSize = true;
			earlyIntervalLabel.Location = new Point(11, 615);
			earlyIntervalLabel.Name = "earlyIntervalLabel";
			earlyIntervalLabel.Size = new Size(99, 13);
			earlyIntervalLabel.TabIndex = 1;
			earlyIntervalLabel.Text = "Early Scan Interval:";

			// chipsView
			chipsView.AllowUserToAddRows = false;
			chipsView.AllowUserToDeleteRows = false;
			chipsView.AutoGenerateColumns = false;
			chipsView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			chipsView.Columns.AddRange(new DataGridViewColumn[] { locationDataGridViewTextBoxColumn, Serial, Exposure, lockDataGridViewCheckBoxColumn });
			chipsView.DataSource = chipsSource;
			chipsView.Location = new Point(0, 29);
			chipsView.Name = "chipsView";
			chipsView.Size = new Size(270, 511);
			chipsView.TabIndex = 0;
			chipsView.CellEndEdit += chipsView_CellEndEdit;
			chipsView.CurrentCellChanged += chipsView_CurrentCellChanged;

			// locationDataGridViewTextBoxColumn
			locationDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			locationDataGridViewTextBoxColumn.DataPropertyName = "Location";
			locationDataGridViewTextBoxColumn.HeaderText = "Location";
			locationDataGridViewTextBoxColumn.MinimumWidth = 58;
			locationDataGridViewTextBoxColumn.Name = "locationDataGridViewTextBoxColumn";
			locationDataGridViewTextBoxColumn.ReadOnly = true;
			locationDataGridViewTextBoxColumn.Resizable = DataGridViewTriState.True;
			locationDataGridViewTextBoxColumn.Width = 58;

			// Serial
			Serial.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			Serial.DataPropertyName = "Serial";
			Serial.HeaderText = "Serial";
			Serial.MinimumWidth = 50;
			Serial.Name = "Serial";
			Serial.ReadOnly = true;
			Serial.Width = 50;

			// Exposure
			Exposure.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			Exposure.DataPropertyName = "Exposure";
			Exposure.HeaderText = "Exposure (cGy)";
			Exposure.Name = "Exposure";
			Exposure.Width = 77;

			// lockDataGridViewCheckBoxColumn
			lockDataGridViewCheckBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			lockDataGridViewCheckBoxColumn.DataPropertyName = "Lock";
			lockDataGridViewCheckBoxColumn.HeaderText = "Lock";
			lockDataGridViewCheckBoxColumn.Name = "lockDataGridViewCheckBoxColumn";
			lockDataGridViewCheckBoxColumn.Resizable = DataGridViewTriState.False;
			lockDataGridViewCheckBoxColumn.Width = 37;

			// chipsSource
			chipsSource.AllowNew = false;
			chipsSource.DataSource = typeof(ScannedCalibrationChip);

			// saveCalibrationPage
			saveCalibrationPage.BackColor = Color.FromArgb(216, 227, 237);
			saveCalibrationPage.Controls.Add(reportBox);
			saveCalibrationPage.Location = new Point(4, 22);
			saveCalibrationPage.Name = "saveCalibrationPage";
			saveCalibrationPage.Size = new Size(531, 917);
			saveCalibrationPage.TabIndex = 2;
			saveCalibrationPage.Text = "Save Calibration";

			// reportBox
			reportBox.Controls.Add(calibrationHighPanel);
			reportBox.Controls.Add(restartButton);
			reportBox.Controls.Add(timeLabel);
			reportBox.Controls.Add(timeTrackBar);
			reportBox.Controls.Add(calibrationLowPanel);
			reportBox.Dock = DockStyle.Fill;
			reportBox.Location = new Point(0, 0);
			reportBox.Name = "reportBox";
			reportBox.Size = new Size(531, 917);
			reportBox.TabIndex = 0;
			reportBox.TabStop = false;
			reportBox.Text = "Calibration Report";

			// calibrationHighPanel
			calibrationHighPanel.Location = new Point(3, 418);
			calibrationHighPanel.Name = "calibrationHighPanel";
			calibrationHighPanel.Size = new Size(522, 400);
			calibrationHighPanel.TabIndex = 4;

			// restartButton
			restartButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			restartButton.AutoSize = true;
			restartButton.Location = new Point(401, 888);
			restartButton.Name = "restartButton";
			restartButton.Size = new Size(124, 23);
			restartButton.TabIndex = 3;
			restartButton.Text = "Restart Film Calibration";
			restartButton.UseVisualStyleBackColor = true;
			restartButton.Click += restartButton_Click;

			// timeLabel
			timeLabel.AutoSize = true;
			timeLabel.Location = new Point(3, 821);
			timeLabel.Name = "timeLabel";
			timeLabel.Size = new Size(110, 13);
			timeLabel.TabIndex = 2;
			timeLabel.Text = "Time Since Exposure:";

			// timeTrackBar
			timeTrackBar.Location = new Point(3, 837);
			timeTrackBar.Name = "timeTrackBar";
			timeTrackBar.Size = new Size(522, 45);
			timeTrackBar.TabIndex = 1;
			timeTrackBar.Scroll += timeTrackBar_Scroll;

			// calibrationLowPanel
			calibrationLowPanel.Location = new Point(3, 19);
			calibrationLowPanel.Name = "calibrationLowPanel";
			calibrationLowPanel.Size = new Size(522, 400);
			calibrationLowPanel.TabIndex = 0;

			// scanTimer
			scanTimer.Interval = 1000;
			scanTimer.Tick += scanTimer_Tick;

			// scansFolderBrowserDialog
			scansFolderBrowserDialog.Description = "Select a folder to save scan images";

			// FilmCalibrationControl
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.FromArgb(216, 227, 237);
			Controls.Add(filmCalibrationWorkflow);
			Name = "FilmCalibrationControl";
			Size = new Size(539, 943);
			filmCalibrationWorkflow.ResumeLayout(false);
			scanAndFindChipPage.ResumeLayout(false);
			scanAndFindChipPage.PerformLayout();
			createCalibrationPage.ResumeLayout(false);
			createCalibrationPage.PerformLayout();
			((ISupportInitialize)chipsView).EndInit();
			((ISupportInitialize)chipsSource).EndInit();
			saveCalibrationPage.ResumeLayout(false);
			reportBox.ResumeLayout(false);
			reportBox.PerformLayout();
			((ISupportInitialize)timeTrackBar).EndInit();
			ResumeLayout(false);
		}

		#endregion

		WorkflowPages filmCalibrationWorkflow;
		TabPage scanAndFindChipPage;
		TabPage createCalibrationPage;
		TabPage saveCalibrationPage;
		TwainAcquisitionButton scanButton;
		Label earlyIntervalLabel;
		DataGridView chipsView;
		TextBox earlyIntervalTextBox;
		TwainAcquisitionButton startScanPeriodButton;
		GroupBox reportBox;
		ProgressBar scanningProgressBar;
		ScanImageControl scanImage;
		TextBox totalTimeTextBox;
		Label totalTimeLabel;
		Timer scanTimer;
		Label statusLabel;
		BindingSource chipsSource;
		Label timeLabel;
		TrackBar timeTrackBar;
		Panel calibrationLowPanel;
		Button backButton;
		Button restartButton;
		FolderBrowserDialog scansFolderBrowserDialog;
		Panel calibrationHighPanel;
		DataGridViewTextBoxColumn locationDataGridViewTextBoxColumn;
		DataGridViewTextBoxColumn Serial;
		DataGridViewDoubleColumn Exposure;
		DataGridViewCheckBoxColumn lockDataGridViewCheckBoxColumn;
		Label scanProgressLabel;
		ProgressBar scanProgressBar;
		ActiveCalibrationList activeCalibrationList;
		TextBox nameTextBox;
		Label nameLabel;
		Label exposureTimeLabel;
		DateTimePicker exposureTimePicker;
		Label lateIntervalLabel;
		Label transitionTimeLabel;
		TextBox lateIntervalTextBox;
		TextBox transitionTimeTextBox;
		Label timespanFormatLabel;
	}
}
