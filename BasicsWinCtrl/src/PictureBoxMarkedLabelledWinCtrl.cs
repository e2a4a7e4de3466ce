/*
 * Shows an image inside a marker frame with a label: the constructor nests a PictureBoxWinCtrl in
 * a MarkerWinCtrl and passes that to the labelled base, then reads both back from ClientControl.
 * Image and ImageChanged forward to the inner picture box, so this wrapper holds no image state
 * itself.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace BasicsWinCtrl
{
    public class PictureBoxMarkedLabelledWinCtrl: BaseControlLabelled
    {
        private MarkerWinCtrl ma_Marker;
        private PictureBoxWinCtrl pb_Image;

        public PictureBoxMarkedLabelledWinCtrl(Image Image):
            base(new MarkerWinCtrl(new PictureBoxWinCtrl(Image)))
        {
            // These casts recover the controls built in the base call, and every member below goes
            // through these fields.
            ma_Marker=ClientControl as MarkerWinCtrl;
            pb_Image=ma_Marker.ClientControl as PictureBoxWinCtrl;
        }

        public PictureBoxMarkedLabelledWinCtrl(Image Image,Padding Marker):this(Image)
        {
            // This runs after this(Image) has finished, so the marker field is already set.
            MarkerWinCtrl.Marker=Marker;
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

        public MarkerWinCtrl MarkerWinCtrl
        {
            get { return ma_Marker; }
        }

        public PictureBoxWinCtrl PictureBoxWinCtrl
        {
            get { return pb_Image; }
        }
    }
}
