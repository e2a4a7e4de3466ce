/*
 * A labelled control whose client is a MarkerWinCtrl wrapping the given control; ClientControl is
 * overridden to return the marker's inner client instead of the marker.
 */
using System.Windows.Forms;
namespace BasicsWinCtrl
	{
	public class MarkerLabelledWinCtrl : BaseControlLabelled
		{
		#region Construction
		public MarkerLabelledWinCtrl(Control WinCtrl) : base(new MarkerWinCtrl(WinCtrl))
			{
			}
		public MarkerLabelledWinCtrl(Control WinCtrl, Control LabelCounterWinCtrl) : base(new MarkerWinCtrl(WinCtrl), LabelCounterWinCtrl)
			{
			}
		#endregion
		#region Interface locations
		public override Control ClientControl { get { return MarkerWinCtrl.ClientControl ; } }
		#endregion
		public MarkerWinCtrl MarkerWinCtrl { get { return base.ClientControl as MarkerWinCtrl; } }
		}
	}
