/*
 * Event argument types that carry one convolution, an array of them, or an existing and a new
 * convolution together with a Replace flag that defaults to true.
 */
using System;

namespace BasicsWinCtrl
{
    public class BitmapFConvolutionEventArgs : EventArgs
    {
        public IBitmapFConvolution BitmapFConvolution;
    }

    public class BitmapFConvolutionArrayEventArgs : EventArgs
    {
        public IBitmapFConvolution[] BitmapFConvolutionArray;
    }

    public class BitmapFConvolutionReplaceEventArgs : EventArgs
    {
        public IBitmapFConvolution BitmapFConvolutionExcisting;
        public IBitmapFConvolution BitmapFConvolutionNew;
        public bool Replace = true;
    }
}
