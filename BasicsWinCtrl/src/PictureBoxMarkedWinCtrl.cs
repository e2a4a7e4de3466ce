/*
 * Puts an image inside a marker frame: the marker base hosts a PictureBoxWinCtrl, whose Image and
 * ImageChanged are forwarded. The constructor keeps the picture box's SizeAutoAdapt in step with
 * the marker's own setting.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace BasicsWinCtrl
{
    public class PictureBoxMarkedWinCtrl: MarkerWinCtrl
    {
        private PictureBoxWinCtrl pb_Image;

        public PictureBoxMarkedWinCtrl(Image Image):
            base(new PictureBoxWinCtrl(Image))
        {
            pb_Image=ClientControl as PictureBoxWinCtrl;
            SizeAutoAdaptChanged+=(ss, ee) =>
            {
                // The picture box gets the new value before UpdateControl runs, so the update sees
                // both controls with the same setting.
                pb_Image.SizeAutoAdapt=SizeAutoAdapt;
                UpdateControl();
            };
        }

        public PictureBoxMarkedWinCtrl(Image Image,Padding Marker):this(Image)
        {
            this.Marker=Marker;
        }

        public Image Image
        {
            get { return pb_Image.Image; }
            set { pb_Image.Image=value; }
        }

        public event EventHandler ImageChanged
        {
            add { pb_Image.ImageChanged+=value; }
            remove { pb_Image.ImageChanged-=value; }
        }

	    public PictureBoxWinCtrl PictureBoxWinCtrl
	    {
		    get { return pb_Image; }
	    }
    }
}
