/*
 * Declares a grid column whose cells are created from a DataGridViewDoubleCell template.
 */
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public class DataGridViewDoubleColumn : DataGridViewColumn
    {
        public DataGridViewDoubleColumn()
            : base()
        {
            this.CellTemplate = new DataGridViewDoubleCell();
        }
    }
}
