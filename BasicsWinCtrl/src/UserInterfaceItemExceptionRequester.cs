using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A <see cref="UserInterfaceItem"/> whose exception requests are public (<see cref="IExceptionRequester"/>).
    /// </summary>
    public class UserInterfaceItemExceptionRequester : UserInterfaceItem, IExceptionRequester
    {
        public UserInterfaceItemExceptionRequester() : base() { }

        public UserInterfaceItemExceptionRequester(UserInterfaceItem From) : base(From) { }

        /// <summary>
        /// The new members only make the base exception requests public; they forward unchanged.
        /// </summary>
        public new void ExceptionRequest(Exception ex) { base.ExceptionRequest(ex); }

        public new void ExceptionRequest(string message, Exception InnerException) { base.ExceptionRequest(message, InnerException); }

        public new void ExceptionRequest(string message) { base.ExceptionRequest(message); }
    }
}
