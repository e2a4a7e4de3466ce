/*
 * Holds two widths for unit number controls. One is requested from outside, and the setter reports
 * a change both as a size change and through its own event. The other is the width the control
 * actually used, which only derived classes can set.
 */
using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control holding unit number controls whose width a container can request (<see cref="UnitNumberWinCtrlWidth"/>,
    /// 0: the control picks it) and reads back (<see cref="UnitNumberWinCtrlWidthAssigned"/>).
    /// </summary>
    public class BaseControlUnitNumberWinCtrlContainer : BaseControl, IUnitNumberWinCtrlContainer
    {
        private int UnitNumberWinCtrlWidth_ = 0;
        public int UnitNumberWinCtrlWidth
        {
            get { return UnitNumberWinCtrlWidth_; }
            set
            {
                if (UnitNumberWinCtrlWidth_ == value) return;
                UnitNumberWinCtrlWidth_ = value;
                // Raising a size change first lets size-dependent layout run with the new width
                // before UnitNumberWinCtrlWidthChanged listeners see it.
                OnSizeChanged(EventArgs.Empty);
                UnitNumberWinCtrlWidthChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthChanged;

        private int UnitNumberWinCtrlWidthAssigned_ = 0;
        public int UnitNumberWinCtrlWidthAssigned
        {
            get { return UnitNumberWinCtrlWidthAssigned_; }
            // Protected, so only the control itself reports the width it applied. Unchanged values
            // raise no event.
            protected set
            {
                if (UnitNumberWinCtrlWidthAssigned_ == value) return;
                UnitNumberWinCtrlWidthAssigned_ = value;
                UnitNumberWinCtrlWidthAssignedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitNumberWinCtrlWidthAssignedChanged;
    }
}
