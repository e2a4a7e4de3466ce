/*
 * Dialog that hosts a BitmapFilterWinCtrl inside an InputDialog and re-exposes the control's
 * filter list, preview image and their change events, so callers can set up and read the editor
 * through the dialog alone. Every member forwards to the one control held in BitmapFilterWinCtrl_.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BasicsWinCtrlUnsafe;

namespace BasicsWinCtrl
{
    /// <summary>Summary description for BitmapFilterDialog.</summary>
    public class BitmapFilterDialog : InputDialog
    {

        private BitmapFilterWinCtrl BitmapFilterWinCtrl_;


        public BitmapFilterDialog()
            : base(new BitmapFilterWinCtrl())
        {
            // Takes the hosted control back from the base class with a cast; every property and
            // event below reads through this field.
            BitmapFilterWinCtrl_ = InputWinCtrl.ClientControl as BitmapFilterWinCtrl;

            Text = "Bitmap Filter Editor";
            Size = new Size(1100, 450);
        }

        public BitmapFilterWinCtrl BitmapFilterWinCtrl
        {
            get
            {
                return BitmapFilterWinCtrl_;
            }
        }


        public BitmapFilter[] BitmapFilterColl { get { return BitmapFilterWinCtrl_.BitmapFilterColl; }
                                                 set { BitmapFilterWinCtrl_.BitmapFilterColl = value;} }

        public event EventHandler BitmapFilterCollChanged
        {
            // Handlers are attached to the inner control, so the sender they receive is the
            // BitmapFilterWinCtrl, not the dialog.
            add { BitmapFilterWinCtrl_.BitmapFilterCollChanged += value; }
            remove { BitmapFilterWinCtrl_.BitmapFilterCollChanged -= value; }
        }

        public BitmapManaged BitmapManaged { get { return BitmapFilterWinCtrl_.BitmapManaged; } set { BitmapFilterWinCtrl_.BitmapManaged = value; } }

        public event EventHandler BitmapManagedChanged
        {
            add { BitmapFilterWinCtrl_.BitmapManagedChanged += value; }
            remove { BitmapFilterWinCtrl_.BitmapManagedChanged -= value; }
        }


    }


}
