using System;

namespace Basics
{
    /// <summary>
    /// Event handler for an occurred exception.
    /// </summary>
    public delegate void ExceptionOccurredEventHandler(object sender, Exception ex);
}
