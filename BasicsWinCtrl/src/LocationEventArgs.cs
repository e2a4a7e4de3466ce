/*
 * Cancelable event data that carries a floating-point location, starting at the origin.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace BasicsWinCtrl
	{
	public class LocationEventArgs : CancelEventArgs
		{
		public PointF Location = Point.Empty;
		#region Construction
		public LocationEventArgs() { }
		#endregion
		}
	}
