namespace BasicsWinCtrl
{
    partial class EmptyWinCtrl
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonScan = new System.Windows.Forms.Button();
            this.buttonFromDicomFile = new System.Windows.Forms.Button();
            this.buttonFromFile = new System.Windows.Forms.Button();
            this.buttonTreatmentPlan = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonCalibrationData = new System.Windows.Forms.Button();
            this.buttonLoading = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonScan
            // 
            this.buttonScan.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonScan.AutoSize = true;
            this.buttonScan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonScan.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonScan.FlatAppearance.BorderSize = 0;
            this.buttonScan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonScan.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonScan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonScan.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonScan.ForeColor = System.Drawing.Color.Black;
            this.buttonScan.Location = new System.Drawing.Point(4, 55);
            this.buttonScan.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(660, 123);
            this.buttonScan.TabIndex = 20;
            this.buttonScan.TabStop = false;
            this.buttonScan.Text = "Scan \'dose film\'";
            this.buttonScan.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonScan.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonScan.UseVisualStyleBackColor = true;
            this.buttonScan.Visible = false;
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // buttonFromDicomFile
            // 
            this.buttonFromDicomFile.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonFromDicomFile.AutoSize = true;
            this.buttonFromDicomFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonFromDicomFile.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonFromDicomFile.FlatAppearance.BorderSize = 0;
            this.buttonFromDicomFile.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonFromDicomFile.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonFromDicomFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonFromDicomFile.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonFromDicomFile.ForeColor = System.Drawing.Color.Black;
            this.buttonFromDicomFile.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonFromDicomFile.Location = new System.Drawing.Point(4, 601);
            this.buttonFromDicomFile.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonFromDicomFile.Name = "buttonFromDicomFile";
            this.buttonFromDicomFile.Size = new System.Drawing.Size(660, 123);
            this.buttonFromDicomFile.TabIndex = 19;
            this.buttonFromDicomFile.Text = "Open \'dose film\' from DICOM RD file";
            this.buttonFromDicomFile.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonFromDicomFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonFromDicomFile.UseVisualStyleBackColor = true;
            this.buttonFromDicomFile.Visible = false;
            this.buttonFromDicomFile.Click += new System.EventHandler(this.buttonFromDicomFile_Click);
            // 
            // buttonFromFile
            // 
            this.buttonFromFile.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonFromFile.AutoSize = true;
            this.buttonFromFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonFromFile.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonFromFile.FlatAppearance.BorderSize = 0;
            this.buttonFromFile.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonFromFile.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonFromFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonFromFile.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonFromFile.ForeColor = System.Drawing.Color.Black;
            this.buttonFromFile.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonFromFile.Location = new System.Drawing.Point(672, 55);
            this.buttonFromFile.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonFromFile.Name = "buttonFromFile";
            this.buttonFromFile.Size = new System.Drawing.Size(660, 123);
            this.buttonFromFile.TabIndex = 18;
            this.buttonFromFile.Text = "Open \'dose film\' from file";
            this.buttonFromFile.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonFromFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonFromFile.UseVisualStyleBackColor = true;
            this.buttonFromFile.Visible = false;
            this.buttonFromFile.Click += new System.EventHandler(this.buttonFromFile_Click);
            // 
            // buttonTreatmentPlan
            // 
            this.buttonTreatmentPlan.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonTreatmentPlan.AutoSize = true;
            this.buttonTreatmentPlan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonTreatmentPlan.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonTreatmentPlan.FlatAppearance.BorderSize = 0;
            this.buttonTreatmentPlan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonTreatmentPlan.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonTreatmentPlan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonTreatmentPlan.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonTreatmentPlan.ForeColor = System.Drawing.Color.Black;
            this.buttonTreatmentPlan.Location = new System.Drawing.Point(4, 237);
            this.buttonTreatmentPlan.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonTreatmentPlan.Name = "buttonTreatmentPlan";
            this.buttonTreatmentPlan.Size = new System.Drawing.Size(660, 123);
            this.buttonTreatmentPlan.TabIndex = 21;
            this.buttonTreatmentPlan.Text = "Open treatment plan";
            this.buttonTreatmentPlan.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonTreatmentPlan.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonTreatmentPlan.UseVisualStyleBackColor = true;
            this.buttonTreatmentPlan.Visible = false;
            this.buttonTreatmentPlan.Click += new System.EventHandler(this.buttonTreatmentPlan_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.flowLayoutPanel1.Controls.Add(this.buttonScan);
            this.flowLayoutPanel1.Controls.Add(this.buttonTreatmentPlan);
            this.flowLayoutPanel1.Controls.Add(this.buttonCalibrationData);
            this.flowLayoutPanel1.Controls.Add(this.buttonFromDicomFile);
            this.flowLayoutPanel1.Controls.Add(this.buttonFromFile);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(-15, 31);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(674, 764);
            this.flowLayoutPanel1.TabIndex = 19;
            // 
            // buttonCalibrationData
            // 
            this.buttonCalibrationData.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCalibrationData.AutoSize = true;
            this.buttonCalibrationData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonCalibrationData.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonCalibrationData.FlatAppearance.BorderSize = 0;
            this.buttonCalibrationData.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonCalibrationData.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonCalibrationData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCalibrationData.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonCalibrationData.ForeColor = System.Drawing.Color.Black;
            this.buttonCalibrationData.Location = new System.Drawing.Point(4, 419);
            this.buttonCalibrationData.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonCalibrationData.Name = "buttonCalibrationData";
            this.buttonCalibrationData.Size = new System.Drawing.Size(660, 123);
            this.buttonCalibrationData.TabIndex = 22;
            this.buttonCalibrationData.Text = "Open calibration data";
            this.buttonCalibrationData.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonCalibrationData.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonCalibrationData.UseVisualStyleBackColor = true;
            this.buttonCalibrationData.Visible = false;
            this.buttonCalibrationData.Click += new System.EventHandler(this.buttonCalibrationData_Click);
            // 
            // buttonLoading
            // 
            this.buttonLoading.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonLoading.AutoSize = true;
            this.buttonLoading.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.buttonLoading.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonLoading.FlatAppearance.BorderSize = 0;
            this.buttonLoading.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonLoading.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonLoading.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLoading.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.buttonLoading.ForeColor = System.Drawing.Color.Black;
            this.buttonLoading.Location = new System.Drawing.Point(13, 369);
            this.buttonLoading.Margin = new System.Windows.Forms.Padding(4, 55, 4, 4);
            this.buttonLoading.Name = "buttonLoading";
            this.buttonLoading.Size = new System.Drawing.Size(660, 123);
            this.buttonLoading.TabIndex = 21;
            this.buttonLoading.Text = "Dose map being generated ...";
            this.buttonLoading.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonLoading.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonLoading.UseVisualStyleBackColor = true;
            // 
            // EmptyWinCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.buttonLoading);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "EmptyWinCtrl";
            this.Size = new System.Drawing.Size(674, 880);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button buttonScan;
        private System.Windows.Forms.Button buttonFromFile;
        private System.Windows.Forms.Button buttonFromDicomFile;
        private System.Windows.Forms.Button buttonTreatmentPlan;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button buttonCalibrationData;
        private System.Windows.Forms.Button buttonLoading;
    }
}
