using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Menu item with a check state; its check mark is <see cref="IconChecked"/>.
    /// </summary>
    public class ToolStripMenuItemCheckable : ToolStripMenuItem
    {
        /// <summary>
        /// Icon marking a checked item.
        /// </summary>
        public static Icon IconChecked { get { return Resources.Icons.PreDef.OKGraySmall; } }
    }
}
