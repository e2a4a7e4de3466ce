using Basics;
using Numerics;
using System.Windows.Forms;
using Timers = System.Timers;

namespace BasicsWinCtrl {
	/// <summary>
	/// Fiducial registration tool to fit fiducial marks to isocenter or fiducial pattern.
	/// </summary>
	public partial class BitmapManagedTool_Registration: BitmapManagedToolBase, IBitmapManagedTool {
		#region construction

		/// <summary>
		/// The modes the registration tool can run in. Only the order and names are defined here.
		/// </summary>
		public enum RegistrationModes { DetectFiducials, Idle, EditTemplateRegion, EditFiducials, EditAxisOrigin }
		#endregion
	}
}
