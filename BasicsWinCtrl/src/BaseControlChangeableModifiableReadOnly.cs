/*
 * Adds a read-only flag to the changeable, modifiable control. Its setter ignores a repeated value
 * and raises ReadOnlyChanged only when the flag actually flips.
 */
using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// <see cref="BaseControlChangeableModifiable"/> that can be set read only.
    /// </summary>
    public class BaseControlChangeableModifiableReadOnly : BaseControlChangeableModifiable, IReadOnly
    {
        private bool ReadOnly_ = false;
        public virtual bool ReadOnly
        {
            get { return ReadOnly_; }
            set { if (ReadOnly_ == value) return; ReadOnly_ = value; ReadOnlyChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler ReadOnlyChanged;
    }
}
