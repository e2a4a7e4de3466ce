using System;

namespace Basics
{
    /// <summary>
    /// Base class with a changed flag (<see cref="IChangeable"/>) that reports modifications (<see cref="IModifiable"/>).
    /// </summary>
    public class ObjectBaseChangeableModifiable : ObjectBase, IChangeable, IModifiable
    {
        /// <summary>
        /// Internal flag field.
        /// </summary>
        private bool DataChanged_ = false;
        /// <summary>
        /// Creator.
        /// </summary>
        public ObjectBaseChangeableModifiable() : base() { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="From">This instance is copied from this objects origin definition.</param>
        public ObjectBaseChangeableModifiable(ObjectBase From) : base(From) { }
        /// <summary>
        /// Checks if the data has changed. Is false at creation.
        /// Setting true reports a modification by <see cref="DataModified"/>; a change of the flag fires <see cref="DataChangedChanged"/>.
        /// </summary>
        public virtual bool DataChanged
        {
            get { return DataChanged_; }
            set
            {
                bool changed = DataChanged_ != value;
                DataChanged_ = value;
                if (changed && DataChangedChanged != null) DataChangedChanged(this, EventArgs.Empty);
                if (value && DataModified != null) DataModified(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Fires if the <see cref="DataChanged"/> has changed.
        /// </summary>
        public event EventHandler DataChangedChanged;
        /// <summary>
        /// Fires if the data was modified.
        /// </summary>
        public event EventHandler DataModified;
    }
}
