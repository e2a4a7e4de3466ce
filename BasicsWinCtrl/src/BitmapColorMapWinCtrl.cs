/*
 * Lets the user pick a colour map from a list, edit its parameters and compare the image before
 * and after mapping. Choosing a list entry stores a clone in BitmapColorMap. Setting either the
 * map or the image rebuilds the parameter panel and both previews, and a data change of the
 * current map refreshes the previews again. The client area is split into a left column with the
 * list and the panel and a right column with the two previews.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Editor of a BitmapColorMap: a list of the maps in BitmapColorMapColl to choose from, the
    /// parameter panel of the chosen map, and the image before and after the map.
    /// </summary>
    public class BitmapColorMapWinCtrl : BaseControl
    {
        public BitmapColorMapWinCtrl()
        {
            cb_Maps = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            pn_Parameter = new Panel();
            pb_Original = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
            pb_Mapped = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
            Controls_Add(cb_Maps);
            Controls_Add(pn_Parameter);
            Controls_Add(pb_Original);
            Controls_Add(pb_Mapped);
            cb_Maps.SelectedIndexChanged += cb_Maps_SelectedIndexChanged;
            SizeChanged += (ss, ee) => UpdateControl();
            Load += (ss, ee) => UpdateControl();
        }

        #region properties

        private BitmapColorMap BitmapColorMap_;
        public BitmapColorMap BitmapColorMap
        {
            get { return BitmapColorMap_; }
            set
            {
                // The handler moves from the old map to the new one, so only the current map's
                // changes refresh the previews.
                if (BitmapColorMap_ != null) BitmapColorMap_.DataChangedChanged -= BitmapColorMap_DataChanged;
                BitmapColorMap_ = value;
                if (BitmapColorMap_ != null) BitmapColorMap_.DataChangedChanged += BitmapColorMap_DataChanged;
                UpdateParameterPanel();
                UpdateImages();
                if (BitmapColorMapChanged != null) BitmapColorMapChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapColorMapChanged;

        private BitmapColorMap[] BitmapColorMapColl_ = new BitmapColorMap[0];
        /// <summary>
        /// The maps to choose from.
        /// </summary>
        public BitmapColorMap[] BitmapColorMapColl
        {
            get { return BitmapColorMapColl_; }
            set
            {
                BitmapColorMapColl_ = value ?? new BitmapColorMap[0];
                cb_Maps.Items.Clear();
                // Null entries get an empty name so that list indices stay aligned with the array,
                // which cb_Maps_SelectedIndexChanged relies on.
                foreach (BitmapColorMap bcmx in BitmapColorMapColl_) cb_Maps.Items.Add(bcmx != null ? bcmx.Name : string.Empty);
                if (BitmapColorMapCollChanged != null) BitmapColorMapCollChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapColorMapCollChanged;

        private BitmapManaged BitmapManaged_;
        /// <summary>
        /// The image the map is shown on (not changed).
        /// </summary>
        public BitmapManaged BitmapManaged
        {
            get { return BitmapManaged_; }
            set
            {
                BitmapManaged_ = value;
                // A new image also rebuilds the panel, because the panel receives that image's
                // ImageInfo.
                UpdateParameterPanel();
                UpdateImages();
                if (BitmapManagedChanged != null) BitmapManagedChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler BitmapManagedChanged;

        #endregion

        #region private

        private ComboBox cb_Maps;
        private Panel pn_Parameter;
        private PictureBox pb_Original;
        private PictureBox pb_Mapped;

        private void cb_Maps_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = cb_Maps.SelectedIndex;
            if (i >= 0 && i < BitmapColorMapColl_.Length && BitmapColorMapColl_[i] != null)
                BitmapColorMap = BitmapColorMapColl_[i].Clone() as BitmapColorMap;
        }

        /// <summary>
        /// The map is this editor's own copy: its change flag is reset once the images show the
        /// change, so the next change raises the event again.
        /// </summary>
        private void BitmapColorMap_DataChanged(object sender, EventArgs e)
        {
            // Returns early while the flag is false, which also covers the event raised when the
            // reset below clears it.
            if (BitmapColorMap_ == null || !BitmapColorMap_.DataChanged) return;
            UpdateImages();
            BitmapColorMap_.DataChanged = false;
        }

        private void UpdateParameterPanel()
        {
            // Controls.Clear removes the old panel without disposing it, so a map that caches its
            // panel can hand the same panel back later.
            pn_Parameter.Controls.Clear();
            Control pc = BitmapColorMap_ != null ? BitmapColorMap_.ParameterWinCtrl(BitmapManaged_.IsNotNullOrEmpty() ? BitmapManaged_.ImageContext.ImageInfo : null) : null;
            if (pc != null)
            {
                pc.Dock = DockStyle.Fill;
                pn_Parameter.Controls.Add(pc);
            }
        }

        private void UpdateImages()
        {
            try
            {
                pb_Original.Image = BitmapManaged_.IsNotNullOrEmpty() ? BitmapManaged_.Bitmap : null;
                // The mapped preview is cleared first, so an invalid map, a missing image or an
                // exception leaves it empty rather than stale.
                pb_Mapped.Image = null;
                if (BitmapManaged_.IsNullOrEmpty() || BitmapColorMap_ == null || !BitmapColorMap_.IsValid()) return;
                IBitmapF bf = BitmapManaged_.BitmapF;
                BitmapColorMap_.Map(bf);
                // The mapped pixels go into a new BitmapManaged of the same size and resolution,
                // whose Bitmap can then be shown.
                BitmapManaged bm = BitmapManaged.New(bf.Size, bf.Resolution);
                bm.BitmapF = bf;
                pb_Mapped.Image = bm.Bitmap;
            }
            catch (Exception ex)
            { ExceptionRequest(GetType().Name + ".UpdateImages: Exception mapping the image.", ex); }
        }

        private void UpdateControl()
        {
            Rectangle r = ClientRectangle;
            // Example: a client area 400 by 300 with dX and dY of 8 gives a left column 196 wide.
            // From x 204 it places two previews, each 196 wide and 146 high, with the second
            // starting at y 154.
            int w = (r.Width - dX) / 2;
            cb_Maps.Location = new Point(r.Left, r.Top);
            cb_Maps.Width = w;
            pn_Parameter.Location = new Point(r.Left, cb_Maps.Bottom + dY);
            // Math.Max keeps sizes from going negative when the control is smaller than the list
            // and the gaps.
            pn_Parameter.Size = new Size(w, Math.Max(0, r.Bottom - pn_Parameter.Top));
            int h = Math.Max(0, (r.Height - dY) / 2);
            pb_Original.Bounds = new Rectangle(r.Left + w + dX, r.Top, r.Width - w - dX, h);
            pb_Mapped.Bounds = new Rectangle(pb_Original.Left, pb_Original.Bottom + dY, pb_Original.Width, h);
        }

        #endregion
    }
}
