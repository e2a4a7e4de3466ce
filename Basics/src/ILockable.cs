using System;

namespace Basics
{
    /// <summary>
    /// Interface to something locable.
    /// </summary>
    public interface ILockable
    {
        /// <summary>
        /// True if the classes <see cref="_DataModified"/> instance won't be changed by the classes own methods. Locking has no effect on external methods (e.g. the overhanded array methods which were instantiated outside the <see cref="Data"/> array) and the <see cref="Data"/> array itself is not locked. 
        /// </summary>
        bool Locked
        { get; }

        /// <summary>
        /// Fires if <see cref="Locked"/> was changed.
        /// </summary>
        event EventHandler LockedChanged;
    }
}
