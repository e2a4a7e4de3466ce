/*
 * Shows the values of the pixels around the cursor, for one colour channel, in a read-only grid on
 * its own tab page. The ClientControl setter hooks a MouseMove handler that converts the cursor to
 * an image pixel through IImageHitTest, stores it in CursorLocation and rebuilds the table.
 * Changing Radius or ColorChannel rebuilds it too. UpdateTable does nothing until TabPages has
 * created the grid and a valid cursor position has been seen. Neighborhood does the numeric work
 * and scales the channel values into the image's value range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Shows the values of the pixels around the cursor in a table.
    /// </summary>
    [DisplayName("Cursor neighborhood")]
    [DisplayIconName("CursorArrowDefault")]
    [Description("Shows the pixel values in the neighborhood of the cursor.")]
    [ImageToolReadOnly]
    public class BitmapManagedTool_CursorNeighborhood : BitmapManagedToolBase, IBitmapManagedTool, IImageToolWithTabPage
    {
        private const int ClassVersion = 0;

        /// <summary>
        /// Half width of the square, not counting the centre; 2 gives 5 x 5 cells.
        /// </summary>
        private int Radius_ = 2;
        private ColorChannel ColorChannel_ = ColorChannel.R;
        /// <summary>
        /// A negative X means that no cursor position has been seen yet; UpdateTable waits until it
        /// is set.
        /// </summary>
        private Point CursorLocation = new Point(-1, -1);

        public BitmapManagedTool_CursorNeighborhood() { }
        public BitmapManagedTool_CursorNeighborhood(BitmapManagedTool_CursorNeighborhood From)
        {
            Radius_ = From.Radius_;
            ColorChannel_ = From.ColorChannel_;
        }

        /// <summary>
        /// The table shows (2 Radius + 1)² pixels.
        /// </summary>
        public int Radius
        {
            get { return Radius_; }
            // Clamped to 0..10, so the table has 1 x 1 up to 21 x 21 cells; for example, 15
            // becomes 10.
            set { value = Math.Max(0, Math.Min(10, value)); if (Radius_ == value) return; Radius_ = value; UpdateTable(); }
        }

        public ColorChannel ColorChannel
        {
            get { return ColorChannel_; }
            set { if (ColorChannel_ == value) return; ColorChannel_ = value; UpdateTable(); }
        }

        /// <summary>
        /// Values (in the units of the image value range) of the pixels within Radius of Center,
        /// [column, row]; NaN outside the image.
        /// </summary>
        public double[,] Neighborhood(Point Center)
        {
            int n = 2 * Radius_ + 1;
            double[,] r = new double[n, n];
            // A channel value is taken as a fraction of the channel's range: with Min 0 and Max
            // 4095, 0.5 gives 2047.5. Without an image or range, Min 0 and Width 1 leave the value
            // unchanged.
            IRangeScalar rs = BitmapManaged.IsNotNullOrEmpty() && BitmapManaged.ImageContext.ImageInfo.Range != null ? BitmapManaged.ImageContext.ImageInfo.Range[ColorChannel_] : null;
            double Min = rs != null ? rs.Min : 0, Width = rs != null ? rs.Max - rs.Min : 1;
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    // i runs along x and j along y, so r[i, j] is column i, row j; at Center (3,
                    // 4) with Radius 2, r[0, 0] is pixel (1, 2).
                    int x = Center.X - Radius_ + i, y = Center.Y - Radius_ + j;
                    // Cells outside the image, or all cells when there is no image, are NaN, and
                    // the table shows them empty.
                    if (BitmapManaged.IsNullOrEmpty() || x < 0 || y < 0 || x >= BitmapManaged.Size.Width || y >= BitmapManaged.Size.Height) { r[i, j] = double.NaN; continue; }
                    ColorF c = BitmapManaged.BitmapF[x, y];
                    // Any channel other than G or B reads R.
                    float v = ColorChannel_ == ColorChannel.G ? c.G : ColorChannel_ == ColorChannel.B ? c.B : c.R;
                    r[i, j] = Min + v * Width;
                }
            return r;
        }

        #region Table

        private DataGridView dgv_Table;
        private TabPageWinCtrl tp_Neighborhood;
        private TabPageWinCtrl[] TabPages_;

        public TabPageWinCtrl[] TabPages(IconSize ImageSize)
        {
            // The grid and page are built on the first call only, and TabPagesChanged reports them
            // with no old pages; later calls just set the icon for the requested size.
            if (TabPages_ == null)
            {
                dgv_Table = new DataGridView { ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
                tp_Neighborhood = new TabPageWinCtrl { Text = "neighborhood", ClientControl = dgv_Table };
                TabPages_ = new TabPageWinCtrl[] { tp_Neighborhood };
                TabPagesChanged?.Invoke(this, new EventArgsWithObjReplacement<TabPageWinCtrl[]> { OldData = null, NewData = TabPages_ });
            }
            tp_Neighborhood.Image = Resources.Icons.PreDef.CursorArrowDefault.ToBitmap(ImageSize);
            return TabPages_;
        }
        public event EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;

        private void UpdateTable()
        {
            // Nothing to show before the grid exists or before a valid cursor position is known.
            if (dgv_Table == null || CursorLocation.X < 0) return;
            double[,] v = Neighborhood(CursorLocation);
            int n = v.GetLength(0);
            // Rows and columns are rebuilt on every update because Radius can change the cell
            // count; column headers are image x values and row headers image y values.
            dgv_Table.Rows.Clear();
            dgv_Table.Columns.Clear();
            for (int i = 0; i < n; i++) dgv_Table.Columns.Add("c" + i, (CursorLocation.X - Radius_ + i).ToString());
            for (int j = 0; j < n; j++)
            {
                int row = dgv_Table.Rows.Add();
                dgv_Table.Rows[row].HeaderCell.Value = (CursorLocation.Y - Radius_ + j).ToString();
                // G5 keeps five significant digits; NaN cells stay empty.
                for (int i = 0; i < n; i++) dgv_Table.Rows[row].Cells[i].Value = double.IsNaN(v[i, j]) ? string.Empty : v[i, j].ToString("G5");
            }
        }

        #endregion

        #region Client control and tool strip

        private Control ClientControl_;
        public override Control ClientControl
        {
            get { return ClientControl_; }
            set
            {
                if (ClientControl_ == value) return;
                if (ClientControl_ != null) ClientControl_.MouseMove -= ClientControl_MouseMove;
                ClientControl_ = value;
                if (ClientControl_ != null) ClientControl_.MouseMove += ClientControl_MouseMove;
                ClientControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public override event EventHandler ClientControlChanged;

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Cursor positions are only taken from controls that map to image coordinates.
            if (!(ClientControl_ is IImageHitTest)) return;
            ImageHitTestInfo hti = (ClientControl_ as IImageHitTest).ImageHitTest(e.Location);
            if (!hti.Valid) return;
            // Floor maps a point inside a pixel to that pixel, for example 12.7 to 12, and -0.3 to
            // -1 rather than 0, which keeps UpdateTable from running.
            CursorLocation = new Point((int)Math.Floor(hti.ImageLocation.X), (int)Math.Floor(hti.ImageLocation.Y));
            UpdateTable();
        }

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(Resources.Icons.PreDef.CursorArrowDefault.ToBitmap(ImageSize)) { ToolTipText = "Cursor neighborhood" + "\n" + ToolTipText_RightClick };
            // Rebuilt on each opening so the check marks show the current radius and channel.
            mi.DropDownOpening += (ss, ee) =>
            {
                mi.DropDownItems.Clear();
                // The offered radii give 3 x 3, 5 x 5, 7 x 7 and 11 x 11 tables.
                foreach (int r in new int[] { 1, 2, 3, 5 })
                {
                    int rx = r;
                    mi.DropDownItems.Add(new ToolStripMenuItem((2 * rx + 1) + " x " + (2 * rx + 1) + " pixels", null, (s, e) => Radius = rx) { Checked = Radius == rx });
                }
                foreach (ColorChannel cc in new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
                {
                    ColorChannel ccx = cc;
                    mi.DropDownItems.Add(new ToolStripMenuItem(ccx.DisplayName(), null, (s, e) => ColorChannel = ccx) { Checked = ColorChannel == ccx });
                }
            };
            mi.DropDownItems.Add(new ToolStripMenuItem("..."));
            return new ToolStripItem[] { mi };
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Radius);
            info.AddValue(prefix + 2.ToString(), (int)ColorChannel);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // Assigned through the properties, so a stored radius is clamped again and an open
            // table is refreshed.
            Radius = info.GetInt32(prefix + 1.ToString());
            ColorChannel = (ColorChannel)info.GetInt32(prefix + 2.ToString());
        }

        #endregion
    }
}
