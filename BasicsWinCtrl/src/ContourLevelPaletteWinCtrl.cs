/*
 * Shows a ContourLevelPalette as a two-column grid of limit values and colours, and writes user
 * edits back into it. A palette change, from the Palette setter, a parsed cell edit, the colour
 * dialog or the context menu, alters Palette_, rebuilds every row through UpdateToControl and
 * raises PaletteChanged. Limit values are stored in SI and go through the standard unit cast of
 * UnitIdLevelValues only for display and parsing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Editor of a ContourLevelPalette: a table of the limit values (shown in the standard unit of
    /// UnitIdLevelValues in the control's unit system) and their colours. A value is edited in
    /// its cell, a colour by double-clicking its cell; the context menu adds and removes levels.
    /// </summary>
    public class ContourLevelPaletteWinCtrl : BaseControl
    {
        public ContourLevelPaletteWinCtrl()
        {
            dg_Levels = new DataGridView();
            dg_Levels.AllowUserToAddRows = false;
            dg_Levels.AllowUserToDeleteRows = false;
            dg_Levels.RowHeadersVisible = false;
            dg_Levels.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dg_Levels.Columns.Add("Value", "Limit value");
            dg_Levels.Columns.Add("Color", "Color");
            // Colours cannot be typed; they change only through the dialog opened by a
            // double-click, and the cell shows the colour as its background.
            dg_Levels.Columns[1].ReadOnly = true;
            dg_Levels.CellEndEdit += dg_Levels_CellEndEdit;
            dg_Levels.CellDoubleClick += dg_Levels_CellDoubleClick;
            // The menu items are rebuilt in the Opening handler each time, so Remove level follows
            // the current row.
            dg_Levels.ContextMenuStrip = ContextMenuStripNew(dg_Levels_ContextMenuStrip_Opening);
            Controls_Add(dg_Levels);
            // Keeps the grid filling the whole client area.
            SizeChanged += (ss, ee) => dg_Levels.Bounds = ClientRectangle;
            // Fills the grid from the palette created by the field initializer.
            UpdateToControl();
        }

        #region properties

        private ContourLevelPalette Palette_ = new ContourLevelPalette();
        public ContourLevelPalette Palette
        {
            get { return Palette_; }
            set
            {
                // Null is replaced by a new palette, so Palette_ is never null for the methods
                // below.
                Palette_ = value ?? new ContourLevelPalette();
                UpdateToControl();
                OnPaletteChanged();
            }
        }
        public event EventHandler PaletteChanged;

        private IUnitId UnitIdLevelValues_ = UnitId.None;
        /// <summary>
        /// The quantity of the limit values (they are kept in SI).
        /// </summary>
        public IUnitId UnitIdLevelValues
        {
            get { return UnitIdLevelValues_; }
            set
            {
                // Null becomes UnitId.None; the rows are rebuilt because the header unit and the
                // shown numbers depend on it, while PaletteChanged is not raised since the stored
                // SI values stay as they are.
                UnitIdLevelValues_ = value ?? UnitId.None;
                UpdateToControl();
                if (UnitIdLevelValuesChanged != null) UnitIdLevelValuesChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitIdLevelValuesChanged;

        #endregion

        #region private

        private DataGridView dg_Levels;
        /// <summary>
        /// Set while the grid is rebuilt; it stops nested rebuilds and keeps CellEndEdit from
        /// writing rows back during that time.
        /// </summary>
        private bool UpdateToControlActive = false;

        /// <summary>
        /// Cast between SI and the standard unit of UnitIdLevelValues in this control's UnitSystem:
        /// FromSI when showing a value, ToSI when parsing an edit.
        /// </summary>
        private IUnitCast UnitCast
        {
            get { return UnitSystem[UnitIdLevelValues_].Standard; }
        }

        private void OnPaletteChanged()
        {
            if (PaletteChanged != null) PaletteChanged(this, EventArgs.Empty);
        }

        private void UpdateToControl()
        {
            if (UpdateToControlActive) return;
            UpdateToControlActive = true;
            try
            {
                IUnitCast uc = UnitCast;
                dg_Levels.Columns[0].HeaderText = "Limit value [" + uc.ShortName + "]";
                // All rows are recreated from the palette, so afterwards row index i always
                // matches level i.
                dg_Levels.Rows.Clear();
                for (int i = 0; i < Palette_.Length; i++)
                {
                    // Formatted with the current culture, the same culture used for parsing in
                    // dg_Levels_CellEndEdit.
                    int r = dg_Levels.Rows.Add(uc.FromSI(Palette_.LimitValue(i)).ToString(CultureInfo.CurrentCulture), string.Empty);
                    dg_Levels.Rows[r].Cells[1].Style.BackColor = Palette_.Color(i);
                    // Setting the selection colour too keeps a selected colour cell showing its
                    // own colour instead of the highlight.
                    dg_Levels.Rows[r].Cells[1].Style.SelectionBackColor = Palette_.Color(i);
                }
            }
            catch (Exception ex)
            { ExceptionRequest(GetType().Name + ".UpdateToControl: Exception showing the palette.", ex); }
            finally { UpdateToControlActive = false; }
        }

        private void dg_Levels_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only finished edits in the value column of a real row are taken; an edit ending
            // during a rebuild is ignored.
            if (UpdateToControlActive || e.RowIndex < 0 || e.ColumnIndex != 0) return;
            double v;
            string txt = Convert.ToString(dg_Levels.Rows[e.RowIndex].Cells[0].Value);
            // Text that does not parse leaves the palette unchanged and raises no event; the
            // rebuild below then shows the stored value again.
            if (double.TryParse(txt, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
            {
                // The level keeps its colour; only its limit value is replaced, converted back to
                // SI.
                Palette_.SubstituteAt(e.RowIndex, UnitCast.ToSI(v), Palette_.Color(e.RowIndex));
                OnPaletteChanged();
            }
            // Rebuilding also reformats the entered number from the stored SI value.
            UpdateToControl();
        }

        private void dg_Levels_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the colour column of a real row opens the dialog.
            if (e.RowIndex < 0 || e.ColumnIndex != 1) return;
            using (ColorDialog cd = new ColorDialog { Color = Palette_.Color(e.RowIndex) })
            {
                // Cancelling returns before any change, so there is neither a rebuild nor an
                // event.
                if (cd.ShowDialog(this) != DialogResult.OK) return;
                // Keeps the limit value and replaces only the colour.
                Palette_.SubstituteAt(e.RowIndex, Palette_.LimitValue(e.RowIndex), cd.Color);
            }
            UpdateToControl();
            OnPaletteChanged();
        }

        private void dg_Levels_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip cms = sender as ContextMenuStrip;
            cms.Items.Clear();
            // The row is read once when the menu opens; Remove level acts on this index even if
            // the current cell moves later.
            int row = dg_Levels.CurrentCell != null ? dg_Levels.CurrentCell.RowIndex : -1;
            cms.Items.Add(ToolStripMenuItemNew("Add level", (ss, ee) =>
            {
                // A new level goes one step above the last (or at 0 for an empty palette), with
                // the last colour.
                int n = Palette_.Length;
                // Extrapolates the last step: limits 10 and 20 give 30, a single limit 5 gives 6,
                // and an empty palette starts at 0.
                double v = n == 0 ? 0 : n == 1 ? Palette_.LimitValue(0) + 1 : 2 * Palette_.LimitValue(n - 1) - Palette_.LimitValue(n - 2);
                // An empty palette takes ContourLevelPalette.ColorDefaultFirst; otherwise the last
                // level's colour is repeated.
                Palette_.Add(v, n == 0 ? ContourLevelPalette.ColorDefaultFirst : Palette_.Color(n - 1));
                UpdateToControl();
                OnPaletteChanged();
            }));
            // The condition passed last checks that the row captured above lies within the
            // palette.
            cms.Items.Add(ToolStripMenuItemNew("Remove level", (ss, ee) =>
            {
                Palette_.RemoveAt(row);
                UpdateToControl();
                OnPaletteChanged();
            }, false, row >= 0 && row < Palette_.Length));
            // Lets the menu open with the items just built.
            e.Cancel = false;
        }

        #endregion
    }
}
