/*
 * Edits a private list of bitmap filters: the list box picks one, and the name box, size box and
 * grid show it and write changes back into that same BitmapFilter object. UpdateDataToPanel copies
 * the selected filter into the controls, while UpdateDataFromPanel and nud_Size_ValueChanged copy
 * control changes into it. The UpdateActive flag stops those two directions from triggering each
 * other. Edits raise BitmapFilterCollChanged, and UpdatePreview shows the filter applied to a
 * clone of BitmapManaged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Editor of a list of bitmap filters: the list, the name and kernel of the selected filter
  /// (one grid cell per weight, [x, y] = column, row), and a preview of the image filtered by it.
  /// </summary>
  public class BitmapFilterWinCtrl : BaseControl
  {
    private ListBox lb_Filters;
    private Button bt_New, bt_Delete;
    private TextBox tb_Name;
    private NumericUpDown nud_Size;
    private DataGridView dgv_Matrix;
    private PictureBox pb_Preview;
    /// <summary>
    /// True while code is filling the controls, so the change events this raises neither write back
    /// into the filter nor start another refill.
    /// </summary>
    private bool UpdateActive;

    public BitmapFilterWinCtrl()
    {
      SuspendLayout();
      lb_Filters = new ListBox { IntegralHeight = false };
      bt_New = new Button { Text = "New" };
      bt_Delete = new Button { Text = "Delete" };
      tb_Name = new TextBox();
      // From 3, steps of 2 give 5, 7, …, 15. A typed even value is made odd in
      // nud_Size_ValueChanged.
      nud_Size = new NumericUpDown { Minimum = 1, Maximum = 15, Increment = 2, Value = 3 };
      dgv_Matrix = new DataGridView { AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, ColumnHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
      pb_Preview = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
      Controls_AddRange(new Control[] { lb_Filters, bt_New, bt_Delete, tb_Name, nud_Size, dgv_Matrix, pb_Preview });

      lb_Filters.SelectedIndexChanged += (s, e) => UpdateDataToPanel();
      bt_New.Click += bt_New_Click;
      bt_Delete.Click += bt_Delete_Click;
      tb_Name.TextChanged += (s, e) => UpdateDataFromPanel();
      nud_Size.ValueChanged += nud_Size_ValueChanged;
      dgv_Matrix.CellValueChanged += (s, e) => UpdateDataFromPanel();
      SizeChanged += (s, e) => UpdateLayout();
      Load += (s, e) => UpdateLayout();
      ResumeLayout(false);
    }

    #region Properties

    private List<BitmapFilter> BitmapFilterColl_ = new List<BitmapFilter>();
    public BitmapFilter[] BitmapFilterColl
    {
      // Returns a new array on each call, but its elements are the same BitmapFilter objects this
      // control edits.
      get { return BitmapFilterColl_.ToArray(); }
      set
      {
        // A null value is treated as an empty list. Selecting index 0 on an empty list ends up as
        // -1 in UpdateList, so nothing is selected.
        BitmapFilterColl_ = new List<BitmapFilter>(value ?? new BitmapFilter[0]);
        UpdateList(0);
        BitmapFilterCollChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapFilterCollChanged;

    private BitmapManaged BitmapManaged_;
    /// <summary>
    /// Image the selected filter is previewed on.
    /// </summary>
    public BitmapManaged BitmapManaged
    {
      get { return BitmapManaged_; }
      set
      {
        if (BitmapManaged_ == value) return;
        BitmapManaged_ = value;
        UpdatePreview();
        BitmapManagedChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    public event EventHandler BitmapManagedChanged;

    BitmapFilter BitmapFilterSelected
    {
      // Null when nothing is selected (index -1) or the index lies outside the list.
      get { int i = lb_Filters.SelectedIndex; return i >= 0 && i < BitmapFilterColl_.Count ? BitmapFilterColl_[i] : null; }
    }

    #endregion

    void UpdateLayout()
    {
      int W = ClientSize.Width, H = ClientSize.Height;
      // The list column is a quarter of the width but at least 120: W = 400 gives 100, which is
      // raised to 120.
      int wl = Math.Max(120, W / 4), bh = bt_New.PreferredSize.Height;
      lb_Filters.Bounds = new Rectangle(0, 0, wl, Math.Max(0, H - bh - dY));
      bt_New.Bounds = new Rectangle(0, H - bh, (wl - dX) / 2, bh);
      bt_Delete.Bounds = new Rectangle(bt_New.Right + dX, H - bh, (wl - dX) / 2, bh);
      // The rest of the width, less two gaps, is split evenly between the editor column and the
      // preview.
      int x = wl + dX, wm = Math.Max(0, (W - x - dX) / 2);
      tb_Name.Bounds = new Rectangle(x, 0, Math.Max(0, wm - 60 - dX), tb_Name.PreferredHeight);
      // The size box takes the right 60 pixels of the editor column, and the name box fills what
      // remains left of it.
      nud_Size.Bounds = new Rectangle(x + Math.Max(0, wm - 60), 0, 60, tb_Name.PreferredHeight);
      dgv_Matrix.Bounds = new Rectangle(x, tb_Name.Bottom + dY, wm, Math.Max(0, H - tb_Name.Bottom - dY));
      pb_Preview.Bounds = new Rectangle(x + wm + dX, 0, wm, H);
    }

    void UpdateList(int Selected)
    {
      UpdateActive = true;
      // Clearing the list resets its selection; the guard keeps that event from refilling the
      // panel from a half-built list.
      try
      {
        lb_Filters.Items.Clear();
        foreach (var bfx in BitmapFilterColl_)
          lb_Filters.Items.Add(bfx.Name);
      }
      finally
      {
        UpdateActive = false;
      }
      // Set after the guard is cleared so selection events take effect. The explicit call that
      // follows also refreshes the panel when the index did not change.
      lb_Filters.SelectedIndex = Math.Min(Selected, BitmapFilterColl_.Count - 1);
      UpdateDataToPanel();
    }

    void UpdateDataToPanel()
    {
      if (UpdateActive) return;
      UpdateActive = true;
      try
      {
        BitmapFilter bf = BitmapFilterSelected;
        // The grid is cleared even when nothing is selected; the return inside try still resets
        // the flag in finally.
        tb_Name.Enabled = nud_Size.Enabled = dgv_Matrix.Enabled = bt_Delete.Enabled = bf != null;
        dgv_Matrix.Rows.Clear();
        dgv_Matrix.Columns.Clear();
        if (bf == null) return;
        tb_Name.Text = bf.Name;
        float[,] m = bf.Matrix;
        // Clamped to 1–15, but the grid below still shows every column of the matrix.
        nud_Size.Value = Math.Max(nud_Size.Minimum, Math.Min(nud_Size.Maximum, m.GetLength(0)));
        for (int x = 0; x < m.GetLength(0); x++)
          dgv_Matrix.Columns.Add("x" + x, "x" + x);
        for (int y = 0; y < m.GetLength(1); y++)
        {
          object[] row = new object[m.GetLength(0)];
          // Column x, row y holds m[x, y], matching the [x, y] = column, row layout.
          for (int x = 0; x < m.GetLength(0); x++) row[x] = m[x, y];
          dgv_Matrix.Rows.Add(row);
        }
      }
      finally
      {
        UpdateActive = false;
      }
      UpdatePreview();
    }

    void UpdateDataFromPanel()
    {
      if (UpdateActive) return;
      BitmapFilter bf = BitmapFilterSelected;
      if (bf == null) return;
      int w = dgv_Matrix.Columns.Count, h = dgv_Matrix.Rows.Count;
      float[,] m = new float[w, h];
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          float.TryParse(Convert.ToString(dgv_Matrix.Rows[y].Cells[x].Value), out m[x, y]);
      bf.Name = tb_Name.Text;
      // Every grid or name edit replaces the matrix with a new array and rewrites the name too.
      bf.Matrix = m;
      UpdateActive = true;
      // Guarded so that any selection event raised by replacing the list item does not refill the
      // panel.
      try { lb_Filters.Items[lb_Filters.SelectedIndex] = bf.Name; }
      finally { UpdateActive = false; }
      UpdatePreview();
      BitmapFilterCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void nud_Size_ValueChanged(object sender, EventArgs e)
    {
      if (UpdateActive) return;
      BitmapFilter bf = BitmapFilterSelected;
      if (bf == null) return;
      // Odd sizes only; the old weights keep their place around the centre.
      int n = (int)nud_Size.Value | 1;
      float[,] o = bf.Matrix, m = new float[n, n];
      // Growing 3→5 gives dx = 1, so the old weights sit at 1..3 inside a zero border. Shrinking
      // 5→3 gives dx = -1, and the bounds check drops the outer ring.
      int dx = (n - o.GetLength(0)) / 2, dy = (n - o.GetLength(1)) / 2;
      for (int x = 0; x < o.GetLength(0); x++)
        for (int y = 0; y < o.GetLength(1); y++)
          if (x + dx >= 0 && x + dx < n && y + dy >= 0 && y + dy < n)
            m[x + dx, y + dy] = o[x, y];
      bf.Matrix = m;
      UpdateDataToPanel();
      BitmapFilterCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void bt_New_Click(object sender, EventArgs e)
    {
      // Named from the count, so deleting and then adding can repeat a name (two filters, delete
      // one, add gives "Filter 2" again). The new filter is selected.
      BitmapFilterColl_.Add(new BitmapFilter { Name = "Filter " + (BitmapFilterColl_.Count + 1) });
      UpdateList(BitmapFilterColl_.Count - 1);
      BitmapFilterCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void bt_Delete_Click(object sender, EventArgs e)
    {
      int i = lb_Filters.SelectedIndex;
      if (i < 0) return;
      BitmapFilterColl_.RemoveAt(i);
      // Selects the previous item. Deleting index 0 keeps index 0, which becomes the following
      // item, or -1 when the list is empty.
      UpdateList(Math.Max(0, i - 1));
      BitmapFilterCollChanged?.Invoke(this, EventArgs.Empty);
    }

    void UpdatePreview()
    {
      BitmapFilter bf = BitmapFilterSelected;
      if (BitmapManaged_ == null || BitmapManaged_.IsEmpty)
      {
        pb_Preview.Image = null;
        return;
      }
      // The filter runs on the result of Clone, not on BitmapManaged_ directly.
      BitmapManaged bm = BitmapManaged_.Clone() as BitmapManaged;
      if (bf != null)
      {
        IBitmap64 b64 = bm.Bitmap64;
        // The call's result is not used; the filtered pixels are read back from b64 and stored
        // into bm through the Bitmap64 setter.
        BitmapFiltering.Filter(b64, bf);
        bm.Bitmap64 = b64;
      }
      pb_Preview.Image = bm.Bitmap;
    }
  }
}
