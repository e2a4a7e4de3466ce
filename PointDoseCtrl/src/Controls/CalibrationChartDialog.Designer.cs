namespace PointDoseCtrl.Controls
{
  partial class CalibrationChartDialog
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
      this.okButton = new System.Windows.Forms.Button();
      this.timeTrackBar = new System.Windows.Forms.TrackBar();
      this.timeLabel = new System.Windows.Forms.Label();
      this.timeSinceExposureLabel = new System.Windows.Forms.Label();
      this.chartPanel = new System.Windows.Forms.Panel();
      this.mainLayout.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.timeTrackBar)).BeginInit();
      this.SuspendLayout();
      // 
      // mainLayout
      // 
      this.mainLayout.ColumnCount = 2;
      this.mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.mainLayout.Controls.Add(this.okButton, 1, 3);
      this.mainLayout.Controls.Add(this.timeTrackBar, 0, 2);
      this.mainLayout.Controls.Add(this.timeLabel, 0, 1);
      this.mainLayout.Controls.Add(this.timeSinceExposureLabel, 1, 1);
      this.mainLayout.Controls.Add(this.chartPanel, 0, 0);
      this.mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mainLayout.Location = new System.Drawing.Point(0, 0);
      this.mainLayout.Name = "mainLayout";
      this.mainLayout.RowCount = 4;
      this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.mainLayout.Size = new System.Drawing.Size(800, 450);
      this.mainLayout.TabIndex = 0;
      // 
      // okButton
      // 
      this.okButton.Dock = System.Windows.Forms.DockStyle.Right;
      this.okButton.Location = new System.Drawing.Point(722, 424);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 6;
      this.okButton.Text = "OK";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // timeTrackBar
      // 
      this.mainLayout.SetColumnSpan(this.timeTrackBar, 2);
      this.timeTrackBar.Dock = System.Windows.Forms.DockStyle.Fill;
      this.timeTrackBar.Location = new System.Drawing.Point(3, 373);
      this.timeTrackBar.Name = "timeTrackBar";
      this.timeTrackBar.Size = new System.Drawing.Size(794, 45);
      this.timeTrackBar.TabIndex = 3;
      this.timeTrackBar.Scroll += new System.EventHandler(this.timeTrackBar_Scroll);
      // 
      // timeLabel
      // 
      this.timeLabel.AutoSize = true;
      this.timeLabel.Location = new System.Drawing.Point(3, 357);
      this.timeLabel.Name = "timeLabel";
      this.timeLabel.Size = new System.Drawing.Size(110, 13);
      this.timeLabel.TabIndex = 4;
      this.timeLabel.Text = "Time Since Exposure:";
      // 
      // timeSinceExposureLabel
      // 
      this.timeSinceExposureLabel.AutoSize = true;
      this.timeSinceExposureLabel.Location = new System.Drawing.Point(119, 357);
      this.timeSinceExposureLabel.Name = "timeSinceExposureLabel";
      this.timeSinceExposureLabel.Size = new System.Drawing.Size(0, 13);
      this.timeSinceExposureLabel.TabIndex = 7;
      // 
      // chartPanel
      // 
      this.mainLayout.SetColumnSpan(this.chartPanel, 2);
      this.chartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chartPanel.Location = new System.Drawing.Point(3, 3);
      this.chartPanel.Name = "chartPanel";
      this.chartPanel.Size = new System.Drawing.Size(794, 351);
      this.chartPanel.TabIndex = 8;
      // 
      // CalibrationChartDialog
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.okButton;
      this.ClientSize = new System.Drawing.Size(800, 450);
      this.Controls.Add(this.mainLayout);
      this.Name = "CalibrationChartDialog";
      this.Text = "Calibration";
      this.mainLayout.ResumeLayout(false);
      this.mainLayout.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.timeTrackBar)).EndInit();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.TableLayoutPanel mainLayout;
    private System.Windows.Forms.TrackBar timeTrackBar;
    private System.Windows.Forms.Label timeLabel;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Label timeSinceExposureLabel;
    private System.Windows.Forms.Panel chartPanel;
  }
}
