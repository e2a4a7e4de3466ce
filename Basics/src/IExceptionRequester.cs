using System;

namespace Basics
{
	/// <summary>
	/// If an exception raises the <see cref="ExceptionOccurred"/> is fired and if <see cref="ThrowException"/> is true, a new exception will be thrown of the old one.
	/// </summary>
	public interface IExceptionRequester
	{
		/// <summary>
		/// Throws a new exception (deprecated) with the content of the <see cref="Exception.Message"/> of the specified exception and adds the exception as <see cref="Exception.InnerException"/> of the new one.
		/// </summary>
		/// <param name="ex">Inner exception of the new exception.</param>
		void ExceptionRequest(System.Exception ex);
			
		/// <summary>
		/// Throws a new exception (deprecated) with the same content of <see cref="Exception.Message"/> and with an custom inner exception.
		/// </summary>
		/// <param name="message">Message content of the new exception.</param>
		/// <param name="InnerException">Inner exception of the new exception.</param>
		void ExceptionRequest(string message, System.Exception InnerException);
        
		/// <summary>
		/// Throws a new exception (deprecated) with the same content of <see cref="Exception.Message"/> and with an custom inner exception.
		/// </summary>
		/// <param name="message">Message content of the new exception.</param>
		void ExceptionRequest(string message);

		/// <summary>
		/// If true it will throw a new exception (deprecated) after firing the <see cref="ExceptionOccurred"/>, otherwise just the <see cref="ExceptionOccurred"/> will be fired.
		/// </summary>
		bool ThrowException
        {get; set;}
		
        /// <summary>
		/// Event if the <see cref="ThrowException"/> value changed.
		/// </summary>			
		event EventHandler ThrowExceptionChange;
        
        /// <summary>
		/// Fires if an exception occurs.
		/// </summary>			
		event ExceptionOccurredEventHandler ExceptionOccurred;
	}
}
