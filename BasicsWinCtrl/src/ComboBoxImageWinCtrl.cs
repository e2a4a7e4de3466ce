using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Combo box drawing the image and the text of its <see cref="ComboBoxImageItem">items</see>; it can show a larger
    /// preview of an image beside the box.
    /// </summary>
    public class ComboBoxImageWinCtrl : ComboBox
    {
        public ComboBoxImageWinCtrl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
            ItemHeight = BaseControl.ComboBoxItemIconSize.ToSize().Height + BaseControl.ComboBoxImagePadding.Vertical;
            DropDownClosed += (ss, ee) => PreviewHide();
            Leave += (ss, ee) => PreviewHide();
        }

        private Padding ImagePadding_ = BaseControl.ComboBoxImagePadding;
        /// <summary>
        /// Padding around the item images.
        /// </summary>
        public Padding ImagePadding { get { return ImagePadding_; } set { ImagePadding_ = value; Invalidate(); } }

        /// <summary>
        /// Adds an item.
        /// </summary>
        /// <returns>Index of the item.</returns>
        public int Items_Add(Image Image, string Text, object Tag = null)
        {
            return Items.Add(new ComboBoxImageItem(Image, Text, Tag));
        }
        /// <summary>
        /// Selects the first item whose tag is a <typeparamref name="T"/> the condition holds for (no item if none).
        /// </summary>
        /// <returns>Index of the selected item, -1 if none.</returns>
        public int SelectIndexWithTag<T>(Func<T, bool> Condition)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ComboBoxImageItem cbii = Items[i] as ComboBoxImageItem;
                if (cbii != null && cbii.Tag is T && Condition((T)cbii.Tag))
                {
                    SelectedIndex = i;
                    return i;
                }
            }
            SelectedIndex = -1;
            return -1;
        }
        /// <summary>
        /// Sets the drop down width so that every item is seen in full.
        /// </summary>
        public void DropDownWidthSetAllVisible()
        {
            int w = Width;
            using (Graphics g = CreateGraphics())
                foreach (object ox in Items)
                {
                    ComboBoxImageItem cbii = ox as ComboBoxImageItem;
                    int wi = (int)Math.Ceiling(g.MeasureString(ox.ToString(), Font).Width) + ImageWidth(cbii) + ImagePadding_.Horizontal + SystemInformation.VerticalScrollBarWidth;
                    w = Math.Max(w, wi);
                }
            DropDownWidth = w;
        }
        private int ImageWidth(ComboBoxImageItem cbii)
        {
            if (cbii == null || cbii.Image == null) return 0;
            int h = Math.Max(1, ItemHeight - ImagePadding_.Vertical);
            return cbii.Image.Height > 0 ? h * cbii.Image.Width / cbii.Image.Height : h;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object ox = Items[e.Index];
                ComboBoxImageItem cbii = ox as ComboBoxImageItem;
                Rectangle r = e.Bounds;
                int x = r.Left + ImagePadding_.Left;
                if (cbii != null && cbii.Image != null)
                {
                    int h = Math.Max(1, r.Height - ImagePadding_.Vertical);
                    int w = ImageWidth(cbii);
                    e.Graphics.DrawImage(cbii.Image, new Rectangle(x, r.Top + ImagePadding_.Top, w, h));
                    x += w + ImagePadding_.Right;
                }
                TextRenderer.DrawText(e.Graphics, ox.ToString(), e.Font, new Rectangle(x, r.Top, Math.Max(0, r.Right - x), r.Height), e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        #region Preview

        private ToolStripDropDown Preview;
        private PictureBox PreviewPicture;
        private Size PreviewRegionSize_ = new Size(256, 256);
        /// <summary>
        /// Maximum size of the preview.
        /// </summary>
        public Size PreviewRegionSize { get { return PreviewRegionSize_; } set { PreviewRegionSize_ = value; } }
        /// <summary>
        /// Fits the preview into <see cref="PreviewRegionSize"/> keeping the aspect ratio of its image.
        /// </summary>
        public void PreviewSizeAdapt()
        {
            if (PreviewPicture == null) return;
            Size s = PreviewRegionSize_;
            Image im = PreviewPicture.Image;
            if (im != null && im.Width > 0 && im.Height > 0)
            {
                float f = Math.Min((float)s.Width / im.Width, (float)s.Height / im.Height);
                s = new Size(Math.Max(1, (int)(f * im.Width)), Math.Max(1, (int)(f * im.Height)));
            }
            PreviewPicture.Size = s;
            Preview.Size = s;
        }
        /// <summary>
        /// Shows the image as preview beside the box.
        /// </summary>
        /// <param name="Image">The image (null hides the preview).</param>
        /// <param name="Alignment">Relative location of the preview's center on the box's right edge (0..1 from top).</param>
        public void PreviewImageSet(Image Image, PointF Alignment)
        {
            if (Image == null) { PreviewHide(); return; }
            if (Preview == null)
            {
                PreviewPicture = new PictureBox() { SizeMode = PictureBoxSizeMode.Zoom, Margin = Padding.Empty };
                Preview = new ToolStripDropDown() { AutoClose = true, Padding = Padding.Empty };
                Preview.Items.Add(new ToolStripControlHost(PreviewPicture) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false });
            }
            PreviewPicture.Image = Image;
            PreviewSizeAdapt();
            if (!IsHandleCreated || !Visible) return;
            Point p = PointToScreen(new Point(Width, (int)(Alignment.Y * Height) - (int)(Alignment.Y * PreviewPicture.Height)));
            Preview.Show(p);
        }
        private void PreviewHide()
        {
            if (Preview != null && Preview.Visible) Preview.Close();
        }

        #endregion
    }
}
