/*
 * A form that hosts the point dose control and asks for confirmation before it closes. When
 * ParentFormFromControl is set, no prompt is shown and that parent form is closed after this one.
 * Otherwise closing calls OnApplicationExit. That method raises the initiating handler, asks the
 * user, then raises the initiated handler, and the close is cancelled if it returns false.
 */
using System;
using System.Windows.Forms;

using Basics;
using MessageBox = System.Windows.Forms.MessageBox;
using Icons = Resources.Icons;

namespace PointDoseCtrl 
{
	[System.ComponentModel.DisplayName("FilmQA Pro Pnt-Dos")]
	public partial class PointDoseWindow : Form {
		public bool AskBeforeExiting { get; set; } = true;
		private static readonly string ApplicationName = typeof(PointDoseWindow).DisplayName();
		public BasicsWinCtrl.FormFromControl ParentFormFromControl { get; set; }

		public PointDoseWindow() {
			InitializeComponent();
			// Before noon the plain icon is used, otherwise the framed one.
			Icon = DateTime.Now.Hour < 12 ? Icons.PreDef.GafChromic : Icons.PreDef.GafChromicFramed;
		}

		public System.ComponentModel.CancelEventHandler OnApplicationExitInitiating;

		public System.ComponentModel.CancelEventHandler OnApplicationExitInitiated;

		/// <summary>
		/// Returns true only when closing may go ahead.
		/// </summary>
		protected virtual bool OnApplicationExit() {
			bool forced = false;
			var args = new System.ComponentModel.CancelEventArgs(false);
			if(OnApplicationExitInitiating != null) {
				OnApplicationExitInitiating(this, args);
				if(args.Cancel) {
					if(DialogResult.Yes != MessageBox.Show(
							"Some of the on exit action failed, exit '" + Name + "' anyway?", "Exit " + Name, MessageBoxButtons.YesNo)) {
						Update();
						return false;
					}
					// The user already confirmed the exit, so the normal exit prompt is skipped.
					forced = true;
				}
			}
			if(AskBeforeExiting && !forced) {
				if((DialogResult.Yes != MessageBox.Show("Exit '" + ApplicationName + "'?", "Exit " + ApplicationName, MessageBoxButtons.YesNo))) {
					Update();
					return false;
				}
			}
			// New args stop a cancel from the initiating handlers from carrying over into the
			// initiated result.
			args = new System.ComponentModel.CancelEventArgs(false);
			OnApplicationExitInitiated?.Invoke(this, args);
			return !args.Cancel;
		}

		private void PointDoseWindow_FormClosed(object sender, FormClosedEventArgs e) {
			ParentFormFromControl?.Close();
		}

		private void PointDoseWindow_FormClosing(object sender, FormClosingEventArgs e) {
			if(ParentFormFromControl != null) { return; }
			e.Cancel = !OnApplicationExit();
		}
	}
}
