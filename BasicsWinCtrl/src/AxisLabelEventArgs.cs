using System;

namespace BasicsWinCtrl
{
    #region Class AxisLabelEventArgs
    /// <summary>
    /// Lets a handler replace the text of one axis label; Number or Index says which label is being
    /// made.
    /// </summary>
    public class AxisLabelEventArgs : EventArgs
    {
        #region Construction and Internals

        public AxisLabelEventArgs() : base() { }

        /// <summary>
        /// The axis value for explicit-axis-sampling label generation.
        /// </summary>
        public double Number;

        /// <summary>
        /// The point index for explicit-labels label generation.
        /// </summary>
        public int Index;
        
        /// <summary>
        /// Overwrite here the label to be shown. If left to null,
        /// the axis control will generate a text label from Number
        /// or Labels[i].
        /// </summary>
        public string Text;

        #endregion
    }
    #endregion
}
