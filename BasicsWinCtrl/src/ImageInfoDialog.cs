using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Dialog editing an <see cref="BasicsWinCtrl.ImageInfo"/> in an <see cref="BasicsWinCtrl.ImageInfoWinCtrl"/>.
    /// </summary>
    public class ImageInfoDialog : InputDialog
    {
        private ImageInfoWinCtrl ImageInfoWinCtrl_;

        public ImageInfoDialog() : base(new ImageInfoWinCtrl())
        {
            ImageInfoWinCtrl_ = InputWinCtrl.ClientControl as ImageInfoWinCtrl;
            ImageInfoWinCtrl_.ImageInfoDataModified += (ss, ee) => UpdateButtons(true);
            ImageInfoWinCtrl_.ImageInfoChanged += (ss, ee) => UpdateButtons(false);
            Text = "Image information";
        }

        /// <summary>
        /// The editing control.
        /// </summary>
        public ImageInfoWinCtrl ImageInfoWinCtrl { get { return ImageInfoWinCtrl_; } }
        /// <summary>
        /// The edited image info.
        /// </summary>
        public ImageInfo ImageInfo
        {
            get { return ImageInfoWinCtrl_.ImageInfo; }
            set { ImageInfoWinCtrl_.ImageInfo = value; }
        }

        private bool ButtonAutoEnable_ = false;
        /// <summary>
        /// If true OK and Apply are enabled only after the image info was modified.
        /// </summary>
        public bool ButtonAutoEnable
        {
            get { return ButtonAutoEnable_; }
            set { ButtonAutoEnable_ = value; UpdateButtons(!value); }
        }
        private void UpdateButtons(bool Modified)
        {
            bool enabled = !ButtonAutoEnable_ || Modified;
            InputWinCtrl.ButtonOK_Enabled = enabled;
            InputWinCtrl.ButtonApply_Enabled = enabled;
        }
    }
}
