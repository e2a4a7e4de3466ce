using System;

namespace Basics
{
    /// <summary>
    /// <see cref="ObjectBaseChangeableModifiable"/> that makes the exception requests public (<see cref="IExceptionRequester"/>).
    /// </summary>
    public class ObjectBaseChangeableModifiableExceptionRequester : ObjectBaseChangeableModifiable, IExceptionRequester
    {
        /// <summary>
        /// Creator.
        /// </summary>
        public ObjectBaseChangeableModifiableExceptionRequester() : base() { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="From">This instance is copied from this objects origin definition.</param>
        public ObjectBaseChangeableModifiableExceptionRequester(ObjectBase From) : base(From) { }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="ex">The exception to be thrown.</param>
        public new void ExceptionRequest(Exception ex) { base.ExceptionRequest(ex); }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="InnerException">The inner exception.</param>
        public new void ExceptionRequest(string message, Exception InnerException) { base.ExceptionRequest(message, InnerException); }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        public new void ExceptionRequest(string message) { base.ExceptionRequest(message); }
    }
}
