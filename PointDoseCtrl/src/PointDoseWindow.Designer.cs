namespace PointDoseCtrl 
{
	partial class PointDoseWindow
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			pointDoseControl = new PointDoseControl();
			SuspendLayout();
			// 
			// pointDoseControl
			// 
			pointDoseControl.Location = new System.Drawing.Point(0, 0);
			pointDoseControl.MinimumSize = new System.Drawing.Size(540, 950);
			pointDoseControl.Name = "pointDoseControl";
			pointDoseControl.Size = new System.Drawing.Size(540, 950);
			pointDoseControl.TabIndex = 0;
			// 
			// PointDoseWindow
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.FromArgb(216, 227, 237);
			ClientSize = new System.Drawing.Size(544, 951);
			Controls.Add(pointDoseControl);
			MinimumSize = new System.Drawing.Size(560, 990);
			Name = "PointDoseWindow";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Pnt-Dos";
			FormClosing += PointDoseWindow_FormClosing;
			FormClosed += PointDoseWindow_FormClosed;
			ResumeLayout(false);
		}

		#endregion

		private PointDoseControl pointDoseControl;
	}
}
