using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control reporting changes of its data: setting <see cref="DataChanged"/> true reports a modification by
    /// <see cref="DataModified"/>; a change of the flag fires <see cref="DataChangedChanged"/>.
    /// </summary>
    public class BaseControlChangeableModifiable : BaseControl, IChangeable, IModifiable
    {
        private bool DataChanged_ = false;
        public virtual bool DataChanged
        {
            get { return DataChanged_; }
            set
            {
                bool changed = DataChanged_ != value;
                DataChanged_ = value;
                if (changed) DataChangedChanged?.Invoke(this, EventArgs.Empty);
                if (value) DataModified?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler DataChangedChanged;
        public event EventHandler DataModified;
    }
}
