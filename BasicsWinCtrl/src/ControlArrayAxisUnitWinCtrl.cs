/*
 * Keeps one axis unit mode shared by the array and by every client control that implements
 * IAxisUnitMode. Setting the array's mode pushes it to all registered clients. When a client
 * changes its own mode, it raises an event that sets the array's mode, which then spreads to the
 * rest. Added clients take the array's current mode and are subscribed, while removed or cleared
 * clients are unsubscribed. A reentrancy flag stops the echo events raised by the push from
 * looping back.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class ControlArrayAxisUnitWinCtrl : ControlArrayWinCtrl, IAxisUnitMode
    {
        public ControlArrayAxisUnitWinCtrl()
            : base()
        {
            Initialize();
        }
        public ControlArrayAxisUnitWinCtrl(params Control[] ClientControls)
            : base(ClientControls)
        {
            Initialize();
        }
        public ControlArrayAxisUnitWinCtrl(Orientation Orientation, params Control[] ClientControls)
            : base(Orientation, ClientControls)
        {
            Initialize();
        }
        /// <summary>
        /// Clients already in Controls when this runs, such as those passed to the base
        /// constructor, are not seen by the Control_Added handler, so they are registered here by
        /// scanning Controls.
        /// </summary>
        private void Initialize()
        {
            Control_Added += new ControlsChangedEventHandler(this_Control_Added);
            Control_Removed += new ControlsChangedEventHandler(this_Control_Removed);
            Control_Cleared += new EventHandler(this_Control_Cleared);
            IAxisUnitMode _Control;

            for (int C = 0; C < Controls.Count; C++)
            {
                if (Controls[C] is IAxisUnitMode)
                {
                    _Control = Controls[C] as IAxisUnitMode;
                    lst_ClientAxisUnitModeControls.Add(_Control);
                    _Control.AxisUnitModeChanged += ControlArrayAxisUnitWinCtrl_AxisUnitModeChanged;
                }
            }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                // While a push is in progress, each client's echoed AxisUnitModeChanged calls back
                // into this setter and returns here, so a change reaches each client once and the
                // event fires once.
                if (AxisUnitModeActive) return; AxisUnitModeActive = true;
                try
                {
                    if (AxisUnitMode_ == value) return;
                    AxisUnitMode_ = value;
                    for (int C = 0; C < lst_ClientAxisUnitModeControls.Count; C++)
                        lst_ClientAxisUnitModeControls[C].AxisUnitMode = AxisUnitMode_;
                    if (AxisUnitModeChanged != null) AxisUnitModeChanged(this, EventArgs.Empty);
                }
                finally
                {
                    AxisUnitModeActive = false;
                }
            }
        }
        public event EventHandler AxisUnitModeChanged;

        List<IAxisUnitMode> lst_ClientAxisUnitModeControls = new List<IAxisUnitMode>();
        /// <summary>
        /// Returns a new array on each call, so callers cannot change the registered list.
        /// </summary>
        public IAxisUnitMode[] ClientAxisUnitModeControls { get { return lst_ClientAxisUnitModeControls.ToArray(); } }

        private void this_Control_Cleared(object sender, EventArgs e)
        {
            for (int C = 0; C < lst_ClientAxisUnitModeControls.Count; C++)
                lst_ClientAxisUnitModeControls[C].AxisUnitModeChanged -= ControlArrayAxisUnitWinCtrl_AxisUnitModeChanged;
            lst_ClientAxisUnitModeControls.Clear();
        }
        private void this_Control_Removed(object sender, Control WinCtrlChanged)
        {
            if (WinCtrlChanged is IAxisUnitMode)
            {
                IAxisUnitMode UnitClient = WinCtrlChanged as IAxisUnitMode;
                UnitClient.AxisUnitModeChanged -= ControlArrayAxisUnitWinCtrl_AxisUnitModeChanged;
                lst_ClientAxisUnitModeControls.Remove(UnitClient);
            }
        }
        private void this_Control_Added(object sender, Control WinCtrlChanged)
        {
            if (WinCtrlChanged is IAxisUnitMode)
            {
                IAxisUnitMode UnitClient = WinCtrlChanged as IAxisUnitMode;
                // The mode is assigned before subscribing, so any change event this assignment
                // raises is not handled back into the array.
                UnitClient.AxisUnitMode = AxisUnitMode;
                UnitClient.AxisUnitModeChanged += ControlArrayAxisUnitWinCtrl_AxisUnitModeChanged;
                lst_ClientAxisUnitModeControls.Add(UnitClient);
            }
        }


        private bool AxisUnitModeActive = false;
        private void ControlArrayAxisUnitWinCtrl_AxisUnitModeChanged(object sender, EventArgs e)
        {
            // The sender is the client whose mode changed; its value becomes the array's mode and
            // is pushed to the other clients.
            AxisUnitMode = (sender as IAxisUnitMode).AxisUnitMode;
        }
    }
}
