/*
 * Event data carrying a split ratio's previous and new values.
 */
using System;
namespace BasicsWinCtrl
{
    public class SplitRatioEventArgs : EventArgs
    {
        public float SplitRatioOld;
        public float SplitRatioNew;
    }
}
