using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Basics
{
    /// <summary>
    /// Collects all exceptions thrown by invokers.
    /// </summary>
    public class ExceptionCollector : ObjectBase, IExceptionRequester
    {
        /// <summary>
        /// ExceptionOccurred event handler that rethrows the request exception.
        /// </summary>
        public static ExceptionOccurredEventHandler ExceptionThrower { get { return new ExceptionOccurredEventHandler((sender, ex) => { throw ex; }); } }
        /// <summary>
        /// List of all occurrred exceptions.
        /// </summary>
        private List<Exception> al_Exceptions = new List<Exception>();
        /// <summary>
        /// Maximum number of exceptions able to be stored.
        /// </summary>
        int Length_Max = Int32.MaxValue - 1; // max bulk size
        /// <summary>
        /// Creator.
        /// </summary>
        public ExceptionCollector()
            : base()
        {
            // Newest exceptions go to index 0, so trimming from Length_Max onward drops the oldest
            // ones.
            ExceptionOccurred += new ExceptionOccurredEventHandler((sender, ex) =>
            {
                // Any failure while storing is swallowed so that recording an exception never
                // raises a second one.
                try
                {
                    al_Exceptions.Insert(0, ex);
                    // The list is capped at Length_Max; with the default of Int32.MaxValue - 1
                    // this trim is practically never reached.
                    if (al_Exceptions.Count > Length_Max) al_Exceptions.RemoveRange(Length_Max, al_Exceptions.Count - Length_Max);
                }
                catch { }
            });
        }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="ExceptionInvoker">The invoker to catch exceptions from.</param>
        public ExceptionCollector(params object[] ExceptionInvoker) : this()
        {
            // A failure while registering one invoker stops the loop and is swallowed, so the
            // invokers after it are not added.
            try
            {
                // Only ObjectBase instances are registered; other objects are ignored by
                // ExceptionInvoker_Add(object).
                for (int k = 0; k < ExceptionInvoker.Length; k++) ExceptionInvoker_Add(ExceptionInvoker[k]);
            }
            catch { }
        }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="eo">If the ExceptionOccurred event is known.</param>
        /// <param name="ExceptionInvoker">The invoker to catch exceptions from.</param>
        public ExceptionCollector(ExceptionOccurredEventHandler eo, params object[] ExceptionInvoker) : this(ExceptionInvoker) { if (eo != null)ExceptionOccurred += eo; }
        /// <summary>
        /// List of exceptions.
        /// </summary>
        public Exception[] Exceptions { get { return al_Exceptions.ToArray(); } }
        /// <summary>
        /// An exception of the list of exceptions to a specific (readonly) index.
        /// </summary>
        /// <param name="index">The index to access the exception.</param>
        /// <returns>The exception.</returns>
        public Exception this[int index] { get { return al_Exceptions[index]; } }
        /// <summary>
        /// Number of exceptions currently stored.
        /// </summary>
        public int Exceptions_Length { get { return al_Exceptions.Count; } }
        /// <summary>
        /// Maximum number of exceptions to store.
        /// </summary>
        public int Exceptions_Length_Max { get { return Length_Max; } set { Length_Max = System.Math.Max(1, value); if (al_Exceptions.Count > Length_Max) al_Exceptions.RemoveRange(Length_Max, al_Exceptions.Count - Length_Max); } }
        /// <summary>
        /// Resets the exceptions.
        /// </summary>
        public void Exceptions_Reset() { al_Exceptions.Clear(); }
        /// <summary>
        /// Converts a list of exceptions into a readable string representation.
        /// </summary>
        /// <param name="LevelDepth">Recursive level to show.</param>
        /// <param name="ShowTrace">Wether the stack trace should be shown.</param>
        /// <returns>The readable string representation.</returns>
        public string Exceptions_ToString(int LevelDepth, bool ShowTrace)
        {
            // The line separator is taken from AppendLine so it matches Environment.NewLine.
            Exception[] exArr = Exceptions; string line = new StringBuilder().AppendLine().ToString();
            StringBuilder sb = new StringBuilder(); string exStr;
            for (int k = 0; k < exArr.Length; k++)
            {
                // Index 0 is the newest exception, so "Exception 1" in the output is the most
                // recent one.
                exStr = exArr[k].ToString(line, LevelDepth, ShowTrace);
                sb.Append(">>> Exception " + (k + 1) + " <<< " + line);
                sb.Append(exStr);
                sb.AppendLine();
            }
            return sb.ToString();
        }
        /// <summary>
        /// Requests to store an exception.
        /// </summary>
        /// <param name="ex">Exception to be stored.</param>
        public void ExceptionRequest(Exception ex) { base.ExceptionRequest(ex); }
        /// <summary>
        /// Requests to store an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="InnerException">The inner exception.</param>
        public void ExceptionRequest(string message, Exception InnerException) { base.ExceptionRequest(message, InnerException); }
        /// <summary>
        /// Requests to store an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        public void ExceptionRequest(string message) { base.ExceptionRequest(message); }
        /// <summary>
        /// Converts this instance into a readable string representation.
        /// </summary>
        /// <returns>The readable string representation.</returns>
        public override string ToString()
        {
            // A single exception is shown inline, truncated through ToString(64); with several,
            // only their count is shown.
            switch (al_Exceptions.Count)
            {
                case 0: return base.ToString();
                case 1: return base.ToString() + "." + al_Exceptions[0].ToString(64);
                default: return base.ToString() + "." + al_Exceptions.Count + " exceptions";
            }
        }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Repeated Dispose calls do nothing once the base flag is set.
            if (Disposed) return;
            // Invokers are detached before base.Dispose so that their exceptions no longer reach
            // this instance during disposal.
            al_Exceptions.Clear(); ExceptionInvoker_RemoveAll();
            base.Dispose();
        }
    }
}
