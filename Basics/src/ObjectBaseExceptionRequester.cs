using System;

namespace Basics
{
    /// <summary>
    /// Base class that makes the exception requests of <see cref="ObjectBase"/> public (<see cref="IExceptionRequester"/>).
    /// </summary>
    public class ObjectBaseExceptionRequester : ObjectBase, IExceptionRequester
    {
        /// <summary>
        /// Creator.
        /// </summary>
        public ObjectBaseExceptionRequester() : base() { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="From">This instance is copied from this objects origin definition.</param>
        public ObjectBaseExceptionRequester(ObjectBase From) : base(From) { }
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
