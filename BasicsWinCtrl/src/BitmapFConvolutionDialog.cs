/*
 * Hosts a BitmapFConvolutionWinCtrl inside an InputDialog and exposes its bitmap, current
 * convolution and convolution collection. The constructor creates the control, reads it back from
 * the base dialog, gives it a generalized Sobel convolution and no bitmap, then sizes the window
 * from the monitor's working area. Every property and event afterwards forwards to that control,
 * so the dialog keeps no state of its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl {
    public class BitmapFConvolutionDialog: InputDialog {
        BitmapFConvolutionWinCtrl BitmapFConvolutionWinCtrl_;

        public BitmapFConvolutionDialog(): base(new BitmapFConvolutionWinCtrl(), string.Empty, true) {
            // The control built in the base-constructor argument is only reachable here through
            // InputWinCtrl.ClientControl, and the defaults below need this field set first.
            BitmapFConvolutionWinCtrl_ = InputWinCtrl.ClientControl as BitmapFConvolutionWinCtrl;
            BitmapFConvolutionWinCtrl_.BitmapConvolution = new BitmapFConvolution_GeneralizedSobel();
            BitmapFConvolutionWinCtrl_.BitmapManaged = null;
            Icon = BaseControl.IconDefault;
            Text = "Bitmap Convolution Editor";
            // The size starts from 900 by 520, is raised with Max against 40 percent of this
            // monitor's working area, then capped with Min at the whole working area.
            Rectangle rectangle = Screen.GetWorkingArea(BitmapFConvolutionWinCtrl_);
            /// Based on the actual working area of this monitor.
            Size =
                new Size(900, 520).Max(
                    new Size((0.4f * rectangle.Width).ToInt(), (0.4f * rectangle.Height).ToInt())).Min(
                        rectangle.Size);
        }

        public BitmapFConvolutionWinCtrl BitmapFConvolutionWinCtrl => BitmapFConvolutionWinCtrl_;

        #region BitmapManaged
        public BitmapManaged BitmapManaged { 
            get => BitmapFConvolutionWinCtrl_.BitmapManaged;
            set => BitmapFConvolutionWinCtrl_.BitmapManaged = value;
        }
        /// <summary>
        /// Handlers attach straight to the control's event, so the dialog never raises it itself.
        /// </summary>
        public event EventHandler BitmapManagedChanged {
            add => BitmapFConvolutionWinCtrl_.BitmapManagedChanged += value;
            remove => BitmapFConvolutionWinCtrl_.BitmapManagedChanged -= value;
        }
        #endregion

        #region BitmapConvolution
        public IBitmapFConvolution BitmapConvolution {
            get =>BitmapFConvolutionWinCtrl_.BitmapConvolution;
            set => BitmapFConvolutionWinCtrl_.BitmapConvolution = value;
        }
        public event EventHandler BitmapConvolutionChanged {
            add => BitmapFConvolutionWinCtrl_.BitmapConvolutionChanged += value;
            remove => BitmapFConvolutionWinCtrl_.BitmapConvolutionChanged -= value;
        }
        #region BitmapConvolutionColl
        public IBitmapFConvolution[] BitmapConvolutionColl {
            get => BitmapFConvolutionWinCtrl_.BitmapConvolutionColl;
            set => BitmapFConvolutionWinCtrl_.BitmapConvolutionColl = value;
        }
        public event EventHandler BitmapConvolutionCollChanged {
            add => BitmapFConvolutionWinCtrl_.BitmapConvolutionCollChanged += value;
            remove => BitmapFConvolutionWinCtrl_.BitmapConvolutionCollChanged -= value;
        }
        #endregion

        #endregion
    }
}
