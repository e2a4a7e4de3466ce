using PointDoseCtrl.Model;

namespace PointDoseCtrl.Controls
{
  partial class ActiveCalibrationList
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
      this.components = new System.ComponentModel.Container();
      this.calibrationsGroupBox = new System.Windows.Forms.GroupBox();
      this.editCheckBox = new System.Windows.Forms.CheckBox();
      this.calibrationsView = new System.Windows.Forms.DataGridView();
      this.lotDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.nameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.activeDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.doseRangeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.createdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.expiresDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.numberOfCalibrationsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.calibrationsBindingSource = new System.Windows.Forms.BindingSource(this.components);
      this.calibrationsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.calibrationsView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.calibrationsBindingSource)).BeginInit();
      this.SuspendLayout();
      // 
      // calibrationsGroupBox
      // 
      this.calibrationsGroupBox.Controls.Add(this.editCheckBox);
      this.calibrationsGroupBox.Controls.Add(this.calibrationsView);
      this.calibrationsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.calibrationsGroupBox.Location = new System.Drawing.Point(0, 0);
      this.calibrationsGroupBox.Margin = new System.Windows.Forms.Padding(2);
      this.calibrationsGroupBox.Name = "calibrationsGroupBox";
      this.calibrationsGroupBox.Padding = new System.Windows.Forms.Padding(2);
      this.calibrationsGroupBox.Size = new System.Drawing.Size(525, 569);
      this.calibrationsGroupBox.TabIndex = 0;
      this.calibrationsGroupBox.TabStop = false;
      this.calibrationsGroupBox.Text = "Active Calibrations";
      // 
      // editCheckBox
      // 
      this.editCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.editCheckBox.AutoSize = true;
      this.editCheckBox.Location = new System.Drawing.Point(5, 547);
      this.editCheckBox.Name = "editCheckBox";
      this.editCheckBox.Size = new System.Drawing.Size(151, 17);
      this.editCheckBox.TabIndex = 1;
      this.editCheckBox.Text = "Show Inactive Calibrations";
      this.editCheckBox.UseVisualStyleBackColor = true;
      this.editCheckBox.CheckedChanged += new System.EventHandler(this.editCheckBox_CheckedChanged);
      // 
      // calibrationsView
      // 
      this.calibrationsView.AllowUserToAddRows = false;
      this.calibrationsView.AllowUserToDeleteRows = false;
      this.calibrationsView.AutoGenerateColumns = false;
      this.calibrationsView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.calibrationsView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.lotDataGridViewTextBoxColumn,
            this.nameDataGridViewTextBoxColumn,
            this.activeDataGridViewCheckBoxColumn,
            this.doseRangeDataGridViewTextBoxColumn,
            this.createdDataGridViewTextBoxColumn,
            this.expiresDataGridViewTextBoxColumn,
            this.numberOfCalibrationsDataGridViewTextBoxColumn});
      this.calibrationsView.DataSource = this.calibrationsBindingSource;
      this.calibrationsView.Dock = System.Windows.Forms.DockStyle.Top;
      this.calibrationsView.Location = new System.Drawing.Point(2, 15);
      this.calibrationsView.Margin = new System.Windows.Forms.Padding(2);
      this.calibrationsView.Name = "calibrationsView";
      this.calibrationsView.RowTemplate.Height = 24;
      this.calibrationsView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.calibrationsView.Size = new System.Drawing.Size(521, 527);
      this.calibrationsView.TabIndex = 0;
      this.calibrationsView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.calibrationsView_CellContentClick);
      this.calibrationsView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.calibrationsView_CellContentDoubleClick);
      this.calibrationsView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.calibrationsView_CellValueChanged);
      this.calibrationsView.RowHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.calibrationsView_RowHeaderMouseDoubleClick);
      // 
      // lotDataGridViewTextBoxColumn
      // 
      this.lotDataGridViewTextBoxColumn.DataPropertyName = "Lot";
      this.lotDataGridViewTextBoxColumn.HeaderText = "Lot";
      this.lotDataGridViewTextBoxColumn.Name = "lotDataGridViewTextBoxColumn";
      this.lotDataGridViewTextBoxColumn.ReadOnly = true;
      this.lotDataGridViewTextBoxColumn.Width = 75;
      // 
      // nameDataGridViewTextBoxColumn
      // 
      this.nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
      this.nameDataGridViewTextBoxColumn.HeaderText = "Name";
      this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
      this.nameDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // activeDataGridViewCheckBoxColumn
      // 
      this.activeDataGridViewCheckBoxColumn.DataPropertyName = "Active";
      this.activeDataGridViewCheckBoxColumn.HeaderText = "Active";
      this.activeDataGridViewCheckBoxColumn.Name = "activeDataGridViewCheckBoxColumn";
      this.activeDataGridViewCheckBoxColumn.Visible = false;
      this.activeDataGridViewCheckBoxColumn.Width = 40;
      // 
      // doseRangeDataGridViewTextBoxColumn
      // 
      this.doseRangeDataGridViewTextBoxColumn.DataPropertyName = "DoseRange";
      this.doseRangeDataGridViewTextBoxColumn.HeaderText = "DoseRange";
      this.doseRangeDataGridViewTextBoxColumn.Name = "doseRangeDataGridViewTextBoxColumn";
      this.doseRangeDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // createdDataGridViewTextBoxColumn
      // 
      this.createdDataGridViewTextBoxColumn.DataPropertyName = "Created";
      this.createdDataGridViewTextBoxColumn.FillWeight = 75F;
      this.createdDataGridViewTextBoxColumn.HeaderText = "Created";
      this.createdDataGridViewTextBoxColumn.Name = "createdDataGridViewTextBoxColumn";
      this.createdDataGridViewTextBoxColumn.ReadOnly = true;
      this.createdDataGridViewTextBoxColumn.Width = 75;
      // 
      // expiresDataGridViewTextBoxColumn
      // 
      this.expiresDataGridViewTextBoxColumn.DataPropertyName = "Expires";
      this.expiresDataGridViewTextBoxColumn.FillWeight = 75F;
      this.expiresDataGridViewTextBoxColumn.HeaderText = "Expires";
      this.expiresDataGridViewTextBoxColumn.Name = "expiresDataGridViewTextBoxColumn";
      this.expiresDataGridViewTextBoxColumn.ReadOnly = true;
      this.expiresDataGridViewTextBoxColumn.Width = 75;
      // 
      // numberOfCalibrationsDataGridViewTextBoxColumn
      // 
      this.numberOfCalibrationsDataGridViewTextBoxColumn.DataPropertyName = "NumberOfCalibrations";
      this.numberOfCalibrationsDataGridViewTextBoxColumn.HeaderText = "Calibrations";
      this.numberOfCalibrationsDataGridViewTextBoxColumn.Name = "numberOfCalibrationsDataGridViewTextBoxColumn";
      this.numberOfCalibrationsDataGridViewTextBoxColumn.ReadOnly = true;
      this.numberOfCalibrationsDataGridViewTextBoxColumn.Width = 50;
      // 
      // calibrationsBindingSource
      // 
      this.calibrationsBindingSource.DataSource = typeof(ActiveCalibration);
      // 
      // ActiveCalibrationList
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(227)))), ((int)(((byte)(237)))));
      this.Controls.Add(this.calibrationsGroupBox);
      this.Margin = new System.Windows.Forms.Padding(2);
      this.Name = "ActiveCalibrationList";
      this.Size = new System.Drawing.Size(525, 569);
      this.Load += new System.EventHandler(this.ActiveCalibrationList_Load);
      this.calibrationsGroupBox.ResumeLayout(false);
      this.calibrationsGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.calibrationsView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.calibrationsBindingSource)).EndInit();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox calibrationsGroupBox;
    private System.Windows.Forms.DataGridView calibrationsView;
    private System.Windows.Forms.BindingSource calibrationsBindingSource;
    private System.Windows.Forms.CheckBox editCheckBox;
    private System.Windows.Forms.DataGridViewTextBoxColumn lotDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn activeDataGridViewCheckBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn doseRangeDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn createdDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn expiresDataGridViewTextBoxColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn numberOfCalibrationsDataGridViewTextBoxColumn;
  }
}
