/*
 * Shows an about box: a banner image at the top, a read-only scrolling text box in the middle, and
 * a logo and an OK button sharing a bottom row. UpdateControl recomputes the whole layout from the
 * client size and runs on resize, on load, on logo and font changes. Colour changes flow to the
 * text box through UpdateColor. AboutDialog hosts the control in a form and closes that form when
 * OK is clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Basics;

namespace BasicsWinCtrl
{
    public class AboutWinCtrl: BaseControl
    {
        public const string CopyRightText = "This computer program is protected by copyright law and international treaties. " +
                "\r\nUnauthorised reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and violators will be prosecuted to the maximum extent possible under the law.";

        public static string Disclaimer(string CompanyName) =>
            "For properties and data provided by this propgram, " + CompanyName + " does not warrant or assume any legal liability or responsibility for accuracy, completeness, or usefulness of any type or for any purpose.";

        PictureBox pb_Logo;
        PictureBox pb_Banner;
        TextBox tb_Text;
        Button bt_OK;

        /// <summary>
        /// Banner image preassigned to every new control; SizeDefault reads its size, so it must be
        /// in place before the constructor sets Size.
        /// </summary>
        public static Image Banner => Resources.Images.PreDef.GafChromicBannerProV8;

        public AboutWinCtrl(string Text) 
        {
            pb_Logo = new PictureBox();
            pb_Logo.SizeMode = PictureBoxSizeMode.Zoom;
            pb_Logo.Image = null;

            pb_Banner = new PictureBox();
            pb_Banner.SizeMode = PictureBoxSizeMode.Zoom;
            pb_Banner.Image = Banner;

            tb_Text = new TextBox();
            tb_Text.Text = Text;
            tb_Text.Multiline = true;
            // Clears the selection so the text is not shown highlighted.
            tb_Text.Select(0, 0);
            tb_Text.BackColor = this.BackColor;
            tb_Text.ReadOnly = true;
            tb_Text.ScrollBars = ScrollBars.Vertical;

            bt_OK = new Button();
            bt_OK.Text = "OK";
            bt_OK.TextAlign = ContentAlignment.MiddleCenter;
    
            this.Controls.Add(bt_OK);
            this.Controls.Add(tb_Text);
            this.Controls.Add(pb_Banner);
            this.Controls.Add(pb_Logo);

            this.SizeChanged += UpdateControl;
            Load += UpdateControl;
            this.BackColorChanged += UpdateColor;
            this.ForeColorChanged += UpdateColor;
            this.FontChanged += UpdateFont;
            this.FontLabelChanged += UpdateFont;
            Text = "About";
            // Set before Size so the default size is held to at least 100 by 150.
            this.MinimumSize = new Size(100, 150);
            this.Size = SizeFromClientSize(SizeDefault);
        }

        /// <summary>
        /// Width is the banner's DPI-scaled width, clamped to 20%–70% of the primary monitor width.
        /// Height is 2.618034 times the banner height at that width. Example: a 600x100 scaled
        /// banner (ratio 6) on a 1920-wide monitor keeps width 600 (bounds 384–1344), and height is
        /// 2.618034*600/6 = 261.
        /// </summary>
        public Size SizeDefault 
        { 
            get 
            {
                Size size = BannerImage.Size.ToSizeF().Stretch(BaseControl.ScreeResolutionDpiScaling).ToSize();
                float AR = size.AspectRatio();
                int MaxWidth = (int)(0.7f * SystemInformation.PrimaryMonitorSize.Width);
                int MinWidth = (int)(0.2f * SystemInformation.PrimaryMonitorSize.Width);
                int width = Math.Max(MinWidth, Math.Min(MaxWidth, size.Width));
                int height = (int)(2.618034f * width / AR);
                return new Size(width, height);
            } 
        }

        /// <summary>
        /// Forwards subscriptions straight to the OK button's Click, so handlers run on every
        /// button click.
        /// </summary>
        public event EventHandler ButtonOK_Click
        {
            add { bt_OK.Click += value; }
            remove { bt_OK.Click -= value; }
        }

        [DefaultValue("")]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                // Skipping equal values avoids resetting the text box and its scroll position.
                if (Text == value) return;
                tb_Text.Text = value;
                base.Text = value;
            }
        }

        [Category("Appearance")]
        [Description("Icon on the bottom left corner of the window. Only visible when BanneImage is null. In that case, its size determines the size of the text box and preserves its aspect ratio.")]
        [DefaultValue(null)]
        public Image LogoImage
        {
            get { return pb_Logo.Image; }
            // The logo box takes the image's native size, or zero size when null, so a missing
            // logo takes no room in the bottom row; the layout is then redone.
            set
            {
                pb_Logo.Image = value;
                if (pb_Logo.Image != null)
                    pb_Logo.Size = pb_Logo.Image.Size;
                else pb_Logo.Size = Size.Empty;
                UpdateControl();
            }
        }

        [Category("Appearance")]
        [Description("Size of the logo image in pixels. Overrides the actual size of the image. If value = Size.Zero, then actual image size is used.")]
        [DefaultValue(typeof(Size), "0,0")]
        public Size LogoSize
        {
            get => pb_Logo.Size;
            set
            {
                pb_Logo.Size = value;
                UpdateControl(); 
            }
        }

        [Category("Appearance")]
        [Description("Banner image on the top of the window. Note that banner can hide the logo image on the bottom left corner. If null, banner is not displayed.")]
        [DefaultValue(null)]
        public Image BannerImage
        {
            get { return pb_Banner.Image; }
            // A non-null banner sizes its box to the image and sets the control width to the
            // banner width; a null banner leaves sizes unchanged.
            set
            {
                pb_Banner.Image = value;
                if (pb_Banner.Image != null)
                {
                    pb_Banner.Size = pb_Banner.Image.Size;
                    this.Width = pb_Banner.Width;
                }
            }
        }

        private void UpdateControl(object ss, EventArgs ee) => UpdateControl();
        private void UpdateControl()
        {
            int itop = 0;
            int ibottom = ClientSize.Height;    // y (or Bottom+1) coordinate of the bottom of logo or button

            if (pb_Banner.Image != null)
            {
                // Banner spans the client width and keeps the image's aspect ratio. Example: a
                // 600x100 image in a 400-wide client gets height 400/6 = 66.
                float AR = (float)pb_Banner.Image.Width / (float)pb_Banner.Image.Height;
                pb_Banner.Location = new Point(0, 0);
                pb_Banner.Size = new Size(ClientSize.Width, (int)(ClientSize.Width / AR));
                itop = pb_Banner.Bottom + dY;
            }
            else pb_Banner.Location = new Point(Right + 1, 0);

            bt_OK.SizeAssignDefault();
            // The bottom band is as tall as the taller of button and logo, and each is centred
            // vertically in it. Example: client height 300, logo 40, button 23: logo top =
            // 300-80/2 = 260, button top = 300-63/2 = 269.
            int lower = Math.Max(bt_OK.Height, pb_Logo.Height);
            pb_Logo.Location = new Point(0, ibottom - (lower + pb_Logo.Height) / 2);
            // Button is centred, but pushed at least dX right of the logo and never past the right
            // edge.
            bt_OK.Location = new Point(Math.Min(ClientSize.Width - bt_OK.Width, Math.Max(pb_Logo.Right + dX, (ClientSize.Width - bt_OK.Width) / 2)), ibottom - (lower + bt_OK.Height) / 2);

            // Text box fills the gap from below the banner to dY above the higher of button and
            // logo.
            ibottom = Math.Min(bt_OK.Top, pb_Logo.Top) - dY;

            tb_Text.Size = new Size(ClientSize.Width, ibottom - itop);
            tb_Text.Location = new Point(0, itop);
        }

        private void UpdateColor(object ss, EventArgs ee) { UpdateColor(); }
        private void UpdateColor()
        {
            tb_Text.BackColor = this.BackColor;
            tb_Text.ForeColor = this.ForeColor;
            // Button keeps system colours whatever the control's colours are.
            bt_OK.BackColor = SystemColors.Control;
            bt_OK.ForeColor = SystemColors.WindowText;
        }

        private void UpdateFont(object ss, EventArgs ee) { UpdateFont(); }
        private void UpdateFont()
        {
            bt_OK.Font = FontLabel;
            // Relayout, since a new font can change the button's default size.
            UpdateControl();
            return;
        }
    }

    public class AboutDialog : FormFromControl
    {
        public AboutDialog() : this(CopyRightText) { }

        public AboutDialog(string Text) : base(new AboutWinCtrl(Text))
        {
            // Kept so the wrapper properties below reach the hosted control.
            AboutControl_ = ClientControl as AboutWinCtrl;
            Icon = BaseControl.IconDefault.CloneSmart();
            this.Text = "About";
            // OK closes only this dialog.
            AboutControl_.ButtonOK_Click += (object s, EventArgs e) => { Close(); };
            
        }

        AboutWinCtrl AboutControl_;
        public AboutWinCtrl AboutControl => AboutControl_;
        public Image LogoImage { get => AboutControl_.LogoImage; set => AboutControl_.LogoImage = value; }
        public Image BannerImage { get => AboutControl_.BannerImage; set => AboutControl_.BannerImage = value; }

        protected override bool OnApplicationExit() => true;

        public static readonly string CopyRightText = AboutWinCtrl.CopyRightText;
    }
}
