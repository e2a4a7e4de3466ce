using System;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Text box cell holding a double value.
    /// </summary>
    public class DataGridViewDoubleCell : DataGridViewTextBoxCell
    {
        public override Type ValueType { get { return typeof(double); } }
        public override object DefaultNewRowValue { get { return 0.0; } }
    }
}
