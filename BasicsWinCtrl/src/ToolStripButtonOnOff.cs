using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Tool strip button switching on and off with each click; it shows one image when on and another when off.
    /// </summary>
    public class ToolStripButtonOnOff : ToolStripButton
    {
        private Image ImageOn, ImageOff;

        /// <param name="ImageOn">Image shown when checked.</param>
        /// <param name="ImageOff">Image shown when unchecked.</param>
        public ToolStripButtonOnOff(Image ImageOn, Image ImageOff)
        {
            CheckOnClick = true;
            DisplayStyle = ToolStripItemDisplayStyle.Image;
            CheckedChanged += (ss, ee) => UpdateImage();
            Images(ImageOn, ImageOff);
        }

        /// <summary>
        /// Sets the images.
        /// </summary>
        /// <param name="ImageOn">Image shown when checked.</param>
        /// <param name="ImageOff">Image shown when unchecked.</param>
        public void Images(Image ImageOn, Image ImageOff)
        {
            this.ImageOn = ImageOn;
            this.ImageOff = ImageOff;
            UpdateImage();
        }
        private void UpdateImage() { Image = Checked ? ImageOn : ImageOff; }
    }
}
