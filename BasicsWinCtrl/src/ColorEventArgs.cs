/*
 * Event data carrying one System.Drawing.Color, set by the constructor.
 */
using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    public class ColorEventArgs : EventArgs
    {
        public Color Color;

        public ColorEventArgs(Color Color)
        {
            this.Color = Color;
        }
    }
}
