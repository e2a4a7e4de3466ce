namespace PointDoseCtrl
{
	partial class PointDoseControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			mainTabControl = new System.Windows.Forms.TabControl();
			filmCalibrationPage = new System.Windows.Forms.TabPage();
			filmCalibrationControl = new PointDoseCtrl.Workflow.FilmCalibrationControl();
			pointReaderPage = new System.Windows.Forms.TabPage();
			pointReaderControl = new PointDoseCtrl.Workflow.PointReaderControl();
			scannerCheckPage = new System.Windows.Forms.TabPage();
			scannerCheckControl = new PointDoseCtrl.Workflow.ScannerCheckControl();
			mainTabControl.SuspendLayout();
			filmCalibrationPage.SuspendLayout();
			pointReaderPage.SuspendLayout();
			scannerCheckPage.SuspendLayout();
			SuspendLayout();
			// 
			// mainTabControl
			// 
			mainTabControl.Controls.Add(scannerCheckPage);
			mainTabControl.Controls.Add(filmCalibrationPage);
			mainTabControl.Controls.Add(pointReaderPage);
			mainTabControl.Location = new System.Drawing.Point(0, 0);
			mainTabControl.MinimumSize = new System.Drawing.Size(540, 950);
			mainTabControl.Name = "mainTabControl";
			mainTabControl.SelectedIndex = 0;
			mainTabControl.Size = new System.Drawing.Size(540, 950);
			mainTabControl.TabIndex = 0;
			mainTabControl.Selecting += mainTabControl_Selecting;
			// 
			// filmCalibrationPage
			// 
			filmCalibrationPage.BackColor = System.Drawing.Color.FromArgb(216, 227, 237);
			filmCalibrationPage.Controls.Add(filmCalibrationControl);
			filmCalibrationPage.Location = new System.Drawing.Point(4, 22);
			filmCalibrationPage.Name = "filmCalibrationPage";
			filmCalibrationPage.Padding = new System.Windows.Forms.Padding(3);
			filmCalibrationPage.Size = new System.Drawing.Size(532, 924);
			filmCalibrationPage.TabIndex = 0;
			filmCalibrationPage.Text = "Film Calibration";
			// 
			// filmCalibrationControl
			// 
			filmCalibrationControl.AutoSize = true;
			filmCalibrationControl.Dock = System.Windows.Forms.DockStyle.Fill;
			filmCalibrationControl.Location = new System.Drawing.Point(3, 3);
			filmCalibrationControl.Name = "filmCalibrationControl";
			filmCalibrationControl.Size = new System.Drawing.Size(526, 918);
			filmCalibrationControl.TabIndex = 0;
			// 
			// pointReaderPage
			// 
			pointReaderPage.BackColor = System.Drawing.Color.FromArgb(216, 227, 237);
			pointReaderPage.Controls.Add(pointReaderControl);
			pointReaderPage.Location = new System.Drawing.Point(4, 22);
			pointReaderPage.Name = "pointReaderPage";
			pointReaderPage.Padding = new System.Windows.Forms.Padding(3);
			pointReaderPage.Size = new System.Drawing.Size(532, 924);
			pointReaderPage.TabIndex = 1;
			pointReaderPage.Text = "Pnt-Dos Reader";
			// 
			// pointReaderControl
			// 
			pointReaderControl.AutoSize = true;
			pointReaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
			pointReaderControl.Location = new System.Drawing.Point(3, 3);
			pointReaderControl.Name = "pointReaderControl";
			pointReaderControl.Size = new System.Drawing.Size(526, 918);
			pointReaderControl.TabIndex = 0;
			// 
			// scannerCheckPage
			// 
			scannerCheckPage.BackColor = System.Drawing.Color.FromArgb(216, 227, 237);
			scannerCheckPage.Controls.Add(scannerCheckControl);
			scannerCheckPage.Location = new System.Drawing.Point(4, 22);
			scannerCheckPage.Name = "scannerCheckPage";
			scannerCheckPage.Size = new System.Drawing.Size(532, 924);
			scannerCheckPage.TabIndex = 2;
			scannerCheckPage.Text = "Scanner Check (QA)";
			// 
			// scannerCheckControl
			// 
			scannerCheckControl.AutoSize = true;
			scannerCheckControl.Dock = System.Windows.Forms.DockStyle.Fill;
			scannerCheckControl.Location = new System.Drawing.Point(0, 0);
			scannerCheckControl.Name = "scannerCheckControl";
			scannerCheckControl.Size = new System.Drawing.Size(532, 924);
			scannerCheckControl.TabIndex = 0;
			// 
			// PointDoseControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.FromArgb(216, 227, 237);
			Controls.Add(mainTabControl);
			MinimumSize = new System.Drawing.Size(540, 950);
			Name = "PointDoseControl";
			Size = new System.Drawing.Size(540, 950);
			Load += PointDoseControl_Load;
			mainTabControl.ResumeLayout(false);
			filmCalibrationPage.ResumeLayout(false);
			filmCalibrationPage.PerformLayout();
			pointReaderPage.ResumeLayout(false);
			pointReaderPage.PerformLayout();
			scannerCheckPage.ResumeLayout(false);
			scannerCheckPage.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TabControl mainTabControl;
		private System.Windows.Forms.TabPage filmCalibrationPage;
		private System.Windows.Forms.TabPage pointReaderPage;
		private Workflow.FilmCalibrationControl filmCalibrationControl;
		private Workflow.PointReaderControl pointReaderControl;
		private System.Windows.Forms.TabPage scannerCheckPage;
		private Workflow.ScannerCheckControl scannerCheckControl;
	}
}
