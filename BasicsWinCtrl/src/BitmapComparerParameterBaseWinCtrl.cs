using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base of the controls that edit a <see cref="BitmapComparerParameter"/>. The width of the
    /// unit number controls can be set from outside, so that panels stacked in a container line
    /// up.
    /// </summary>
    public abstract class BitmapComparerParameterBaseWinCtrl : BaseControl, IBitmapComparerParameterRef, IUnitNumberWinCtrlContainer
    {
        public abstract BitmapComparerParameter Parameter { get; set; }
        public abstract event EventHandler ParameterChanged;

        /// <summary>
        /// Shows the values of <see cref="Parameter"/> in the controls.
        /// </summary>
        public abstract void UpdateDataFromParameter();

        private int UnitNumberWinCtrlWidth_ = 0;
        /// <summary>
        /// Width of the unit number controls, 0 or less lets the control choose.
        /// </summary>
        public int UnitNumberWinCtrlWidth
        {
            get { return UnitNumberWinCtrlWidth_; }
            set
            {
                if (UnitNumberWinCtrlWidth_ == value) return;
                UnitNumberWinCtrlWidth_ = value;
                OnSizeChanged(EventArgs.Empty);
                if (UnitNumberWinCtrlWidthChanged != null) UnitNumberWinCtrlWidthChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthChanged;

        private int UnitNumberWinCtrlWidthAssigned_ = 0;
        /// <summary>
        /// Width the control gave its unit number controls at the last layout.
        /// </summary>
        public int UnitNumberWinCtrlWidthAssigned
        {
            get { return UnitNumberWinCtrlWidthAssigned_; }
            protected set
            {
                if (UnitNumberWinCtrlWidthAssigned_ == value) return;
                UnitNumberWinCtrlWidthAssigned_ = value;
                if (UnitNumberWinCtrlWidthAssignedChanged != null) UnitNumberWinCtrlWidthAssignedChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;
    }
}
