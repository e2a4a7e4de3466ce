namespace Basics
{
    /// <summary>
    /// Update access.
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// Suspends data update.
        /// </summary>
        void UpdateDataSuspend();

        /// <summary>
        /// Updates were suspended with <see cref="UpdateDataSuspend"/>.
        /// </summary>
        bool UpdateDataIsSuspended
        { get; }

        /// <summary>
        /// Resumes data update.
        /// </summary>
        void UpdateDataResume();
    }
}
