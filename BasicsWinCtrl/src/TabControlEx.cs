using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Tab control drawing image and text of its tabs (the tab pages' tags are <see cref="TabPageWinCtrl"/>s).
    /// The tab layout (image size, text and image shown, content alignment, tab alignment) can follow shared defaults:
    /// with <see cref="TabPropertyOnChangeUpdateDefault"/> a change of one control sets the default, with
    /// <see cref="TabPropertyOnDefaultChangeUpdate"/> every control takes over a changed default.
    /// </summary>
    public class TabControlEx : TabControl
    {
        #region Static defaults

        /// <summary>
        /// If true a change of a tab property of any control sets the default.
        /// </summary>
        public static bool TabPropertyOnChangeUpdateDefault = false;
        /// <summary>
        /// If true every control takes over a changed default.
        /// </summary>
        public static bool TabPropertyOnDefaultChangeUpdate = false;
        /// <summary>
        /// Image size of the tabs as delivered (the default <see cref="ImageSizeDefault"/> may follow changes).
        /// </summary>
        public static Size ImageSizeDefaultDefault { get { return new Size(24, 24); } }
        /// <summary>
        /// Default image size of the tabs.
        /// </summary>
        public static Size ImageSizeDefault { get { return ImageSizeDefault_; } }
        private static Size ImageSizeDefault_ = ImageSizeDefaultDefault;
        private static bool ShowTextDefault = true, ShowImageDefault = true, RotateVerticalTextDefault = true, RotateTabDefault = false;
        private static TabWinCtrl.TabContentAlignments TabContentAlignmentDefault = TabWinCtrl.TabContentAlignmentDefault;
        private static TabAlignment AlignmentDefault = TabAlignment.Top;
        private static event EventHandler DefaultChanged;

        private void SetDefaults()
        {
            if (!TabPropertyOnChangeUpdateDefault || DefaultAdopt_Active) return;
            ImageSizeDefault_ = ImageSize_;
            ShowTextDefault = ShowText_;
            ShowImageDefault = ShowImage_;
            RotateVerticalTextDefault = RotateVerticalText_;
            RotateTabDefault = RotateTab_;
            TabContentAlignmentDefault = TabContentAlignment_;
            AlignmentDefault = Alignment;
            DefaultChanged?.Invoke(this, EventArgs.Empty);
        }
        private bool DefaultAdopt_Active = false;
        private void TabControlEx_DefaultChanged(object sender, EventArgs e)
        {
            if (sender == this || !TabPropertyOnDefaultChangeUpdate) return;
            DefaultAdopt_Active = true;
            try
            {
                ImageSize_ = ImageSizeDefault_;
                ShowText_ = ShowTextDefault;
                ShowImage_ = ShowImageDefault;
                RotateVerticalText_ = RotateVerticalTextDefault;
                RotateTab_ = RotateTabDefault;
                TabContentAlignment_ = TabContentAlignmentDefault;
                Alignment = AlignmentDefault;
                UpdateTabSize();
            }
            finally { DefaultAdopt_Active = false; }
        }

        #endregion

        public TabControlEx()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
            SizeMode = TabSizeMode.Fixed;
            ImageSize_ = ImageSizeDefault_;
            ShowText_ = ShowTextDefault;
            ShowImage_ = ShowImageDefault;
            RotateVerticalText_ = RotateVerticalTextDefault;
            RotateTab_ = RotateTabDefault;
            TabContentAlignment_ = TabContentAlignmentDefault;
            DefaultChanged += TabControlEx_DefaultChanged;
        }
        protected override void Dispose(bool disposing)
        {
            DefaultChanged -= TabControlEx_DefaultChanged;
            base.Dispose(disposing);
        }

        #region Properties

        private Padding ImagePadding_ = new Padding(2);
        private Size ImageSize_;
        private Color TabColor_ = SystemColors.Control;
        private bool ShowText_, ShowImage_, RotateVerticalText_, RotateTab_;
        private TabWinCtrl.TabContentAlignments TabContentAlignment_;

        public Padding ImagePadding { get { return ImagePadding_; } set { ImagePadding_ = value; UpdateTabSize(); } }
        public Size ImageSize { get { return ImageSize_; } set { ImageSize_ = value; UpdateTabSize(); SetDefaults(); } }
        /// <summary>
        /// Color of the unselected tabs.
        /// </summary>
        public Color TabColor { get { return TabColor_; } set { TabColor_ = value; Invalidate(); } }
        public bool ShowText { get { return ShowText_; } set { ShowText_ = value; UpdateTabSize(); SetDefaults(); } }
        public bool ShowImage { get { return ShowImage_; } set { ShowImage_ = value; UpdateTabSize(); SetDefaults(); } }
        /// <summary>
        /// Arrangement of image and text in a tab.
        /// </summary>
        public TabWinCtrl.TabContentAlignments TabContentAlignment { get { return TabContentAlignment_; } set { TabContentAlignment_ = value; UpdateTabSize(); SetDefaults(); } }
        /// <summary>
        /// If true the text of tabs at the left or right side is written vertically.
        /// </summary>
        public bool RotateVerticalText { get { return RotateVerticalText_; } set { RotateVerticalText_ = value; UpdateTabSize(); SetDefaults(); } }
        /// <summary>
        /// If true the content of tabs at the left or right side is turned by 90°.
        /// </summary>
        public bool RotateTab { get { return RotateTab_; } set { RotateTab_ = value; UpdateTabSize(); SetDefaults(); } }

        #endregion

        #region Layout and painting

        private bool SideTabs { get { return Alignment == TabAlignment.Left || Alignment == TabAlignment.Right; } }
        private bool ContentVertical
        {
            get { return TabContentAlignment_ == TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered || TabContentAlignment_ == TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered; }
        }
        private bool TextFirst
        {
            get { return TabContentAlignment_ == TabWinCtrl.TabContentAlignments.HorizontalTextAndImage || TabContentAlignment_ == TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered; }
        }
        private static TabPageWinCtrl PageWinCtrl(TabPage tp) { return tp == null ? null : tp.Tag as TabPageWinCtrl; }

        /// <summary>
        /// Size of the content (image and text) of the tab in its own (unrotated) orientation.
        /// </summary>
        private Size ContentSize(TabPage tp)
        {
            Size st = ShowText_ && !string.IsNullOrEmpty(tp.Text) ? TextRenderer.MeasureText(tp.Text, Font) : Size.Empty;
            Size si = ShowImage_ ? new Size(ImageSize_.Width + ImagePadding_.Horizontal, ImageSize_.Height + ImagePadding_.Vertical) : Size.Empty;
            return ContentVertical ? new Size(Math.Max(st.Width, si.Width), st.Height + si.Height) : new Size(st.Width + si.Width, Math.Max(st.Height, si.Height));
        }
        /// <summary>
        /// Sets the tab size to the largest content of the tabs.
        /// </summary>
        public void UpdateTabSize()
        {
            Size s = new Size(ImageSize_.Width + ImagePadding_.Horizontal, ImageSize_.Height + ImagePadding_.Vertical);
            foreach (TabPage tpx in TabPages)
            {
                Size c = ContentSize(tpx);
                s = new Size(Math.Max(s.Width, c.Width), Math.Max(s.Height, c.Height));
            }
            s = new Size(s.Width + 6, s.Height + 4);
            // the item size is given for tabs at the top; side tabs are turned
            ItemSize = SideTabs && !(RotateTab_ || RotateVerticalText_) ? new Size(s.Height, s.Width) : s;
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (e.Index < 0 || e.Index >= TabPages.Count) return;
            TabPage tp = TabPages[e.Index];
            TabPageWinCtrl tpw = PageWinCtrl(tp);
            bool selected = e.Index == SelectedIndex;
            Graphics g = e.Graphics;
            Rectangle r = e.Bounds;
            using (Brush b = new SolidBrush(selected ? SystemColors.ControlLightLight : TabColor_)) g.FillRectangle(b, r);
            Image im = tpw == null ? null : (selected && tpw.ImageSelected != null ? tpw.ImageSelected : tpw.Image);
            GraphicsState gs = g.Save();
            bool turn = SideTabs && (RotateTab_ || RotateVerticalText_);
            if (turn)
            {
                g.TranslateTransform(r.Left + r.Width / 2f, r.Top + r.Height / 2f);
                g.RotateTransform(Alignment == TabAlignment.Left ? -90f : 90f);
                r = new Rectangle(-r.Height / 2, -r.Width / 2, r.Height, r.Width);
            }
            Size si = ShowImage_ && im != null ? ImageSize_ : Size.Empty;
            string txt = ShowText_ ? tp.Text : string.Empty;
            Size st = txt.Length > 0 ? TextRenderer.MeasureText(txt, Font) : Size.Empty;
            Rectangle ri, rt;
            if (ContentVertical)
            {
                int h = si.Height + (si.IsEmpty ? 0 : ImagePadding_.Vertical) + st.Height;
                int y = r.Top + (r.Height - h) / 2;
                if (TextFirst) { rt = new Rectangle(r.Left, y, r.Width, st.Height); ri = new Rectangle(r.Left + (r.Width - si.Width) / 2, rt.Bottom + ImagePadding_.Top, si.Width, si.Height); }
                else { ri = new Rectangle(r.Left + (r.Width - si.Width) / 2, y + ImagePadding_.Top, si.Width, si.Height); rt = new Rectangle(r.Left, ri.Bottom + ImagePadding_.Bottom, r.Width, st.Height); }
            }
            else
            {
                int w = si.Width + (si.IsEmpty ? 0 : ImagePadding_.Horizontal) + st.Width;
                int x = r.Left + (r.Width - w) / 2;
                if (TextFirst) { rt = new Rectangle(x, r.Top, st.Width, r.Height); ri = new Rectangle(rt.Right + ImagePadding_.Left, r.Top + (r.Height - si.Height) / 2, si.Width, si.Height); }
                else { ri = new Rectangle(x + ImagePadding_.Left, r.Top + (r.Height - si.Height) / 2, si.Width, si.Height); rt = new Rectangle(ri.Right + ImagePadding_.Right, r.Top, st.Width, r.Height); }
            }
            if (!si.IsEmpty) g.DrawImage(im, ri);
            if (txt.Length > 0) TextRenderer.DrawText(g, txt, Font, rt, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            g.Restore(gs);
        }

        #endregion
    }
}
