using System;
using System.Collections;

namespace Numerics
{
    /// <summary>
    /// Basic class for all classes of this library deriving objects that are able to invoke exceptions.
    /// </summary>
    public class ObjectNumerics : IDisposable
    {
        //======================================================
        // private members
        //======================================================
        ObjectNumerics[] ExceptionInvokers; // = null
        string Origin_ = null;               

        // throw exceptions of ExceptionInvokers over this object
        private static void OnExceptionOccurred_ThrowException(object sender, Exception ex) 
        {             
            throw ex;
        }
        //======================================================
        // service members
        //======================================================
        /// <summary>
        /// Lock object synchronizing changes of the ExceptionInvokers and ThrowException.
        /// </summary>
        private object block = new object();

        /// <summary>
        /// Determines if an exception of an object invoking ExceptionOccurred is thrown over this object.
        /// </summary>
        private bool ThrowException_ = true;

        /// <summary>
        /// Indicates if an object is disposed.
        /// </summary>
        private bool Disposed_ = false;

        //======================================================
        // constructors
        //======================================================            
        /// <summary>
        /// Initializes a new instance of that class.
        /// </summary>
        public ObjectNumerics()
        {
            // The counter is static and not locked, so ids are only distinct while instances are
            // created from one thread.
            ulong count = InstanceCounter++;
            InstanceId = count;
            // Wraps the counter to 0 just short of ulong.MaxValue, so ids restart instead of
            // overflowing.
            if (InstanceCounter > ulong.MaxValue - 5) InstanceCounter = 0;
        }
        /// <summary>
        /// Initializes a new instance of that class.
        /// </summary>
        /// <param name="From">The object whose origin description is copied.</param>
        public ObjectNumerics(ObjectNumerics From)
            : this()
        {
            // Only the origin is copied; listeners, invokers and the ThrowException setting start
            // fresh, and the new object gets its own InstanceId.
            Origin_ = From.Origin_;            
        }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        ~ObjectNumerics()
        {
            // Exceptions are swallowed because an exception escaping the finalizer thread would
            // end the process.
            try { Dispose(); } catch { }
        }
        //======================================================
        // methods
        //======================================================
        /// <summary>
        /// Handler that rethrows a reported exception.
        /// </summary>        
        private static readonly Action<object, Exception> ExceptionOccurred_ThrowException = new Action<object, Exception>(OnExceptionOccurred_ThrowException);

        /// <summary>
        /// Request an exception object to be thrown, or raise the ExceptionOccurred event.
        /// </summary>
        /// <param name="ex">The exception object to throw.</param>
        protected virtual void ExceptionRequest(Exception ex) 
        {             
            // Listeners take precedence: while anyone is subscribed the exception is never thrown
            // here, even if ThrowException_ is true; with no listener and ThrowException_ false it
            // is dropped silently.
            if (ExceptionOccurred != null) ExceptionOccurred(this, ex);
            else if (ThrowException_) throw ex;
        }

        /// <summary>
        /// Request an exception object to be thrown, or raise the ExceptionOccurred event with an Exception object.
        /// </summary>
        /// <param name="message">The message for the new Exception object.</param>
        /// <param name="InnerException">The inner exception object of the new Exception object. Use null is no inner exception is given.</param>
        protected void ExceptionRequest(string message, Exception InnerException)
        {
            if (InnerException != null) ExceptionRequest(new Exception(message, InnerException));
            else ExceptionRequest(new Exception(message));
        }

        /// <summary>
        /// Request an exception object to be thrown, or raise the ExceptionOccurred event with an Exception object.
        /// </summary>
        /// <param name="message">The message for the new Exception object.</param>         
        protected void ExceptionRequest(string message)
        {
            ExceptionRequest(new Exception(message));
        }

        /// <summary>
        /// Adds ExceptionInvoker to ExceptionInvokers.
        /// </summary>
        /// <param name="obj">The object to add as an ExceptionInvoker.</param>
        public void ExceptionInvoker_Add(object obj)
        {
            // Anything not an ObjectNumerics, including null, is ignored without an error.
            if (obj is ObjectNumerics) ExceptionInvoker_Add(obj as ObjectNumerics);
        }
        /// <summary>
        /// Adds ExceptionInvoker to ExceptionInvokers.
        /// </summary>
        /// <param name="obj">The object to add as an ExceptionInvoker.</param>
        public void ExceptionInvoker_Add(ObjectNumerics obj)
        {            
            // The array is replaced, not mutated, so a reader holding the old array keeps a
            // consistent snapshot.
            lock (block)
            {
                if (obj == null) return;

                // Adding the same object twice stores it twice and subscribes its handlers twice,
                // so each of its exceptions is then reported twice.
                if (ExceptionInvokers == null) ExceptionInvokers = new ObjectNumerics[] { };
                var list = new ArrayList(ExceptionInvokers);
                list.Add(obj);
                ExceptionInvokers = list.ToArray(typeof(ObjectNumerics)) as ObjectNumerics[];

                // Listening to the child's Added and Removed events attaches this object to
                // grandchildren that join the child later; their exceptions are taken only as the
                // child forwards them.
                obj.ExceptionInvoker_Added += new Action<object,ObjectNumerics>(OnExceptionInvokerAdded);
                obj.ExceptionInvoker_Removed += new Action<object,ObjectNumerics>(OnExceptionInvoker_Removed);
                obj.ExceptionOccurred += new Action<object, Exception>(OnExceptionInvoker_ExceptionOccurred);

                // Raised inside the lock, so a handler that calls back into this object on another
                // thread would deadlock.
                if (ExceptionInvoker_Added != null) ExceptionInvoker_Added(this, obj);
            }            
        }
        /// <summary>
        /// Is invoked when an object is added as ExceptionInvoker.
        /// </summary>
        public event Action<object, ObjectNumerics> ExceptionInvoker_Added;

        /// <summary>
        /// Removes ExceptionInvoker from ExceptionInvokers.
        /// </summary>
        /// <param name="obj">The object to remove from ExceptionInvokers.</param>
        public void ExceptionInvoker_Remove(object obj) 
        {
            if (obj is ObjectNumerics) ExceptionInvoker_Remove(obj as ObjectNumerics);
        }
        /// <summary>
        /// Removes ExceptionInvoker from ExceptionInvokers.
        /// </summary>
        /// <param name="obj">The object to remove from ExceptionInvokers.</param>
        public void ExceptionInvoker_Remove(ObjectNumerics obj)
        {            
            lock (block)
            {
                // Removing an object that was never added still detaches handlers and raises
                // ExceptionInvoker_Removed.
                if (obj == null || ExceptionInvokers == null) return;
                var list = new ArrayList(ExceptionInvokers);
                list.Remove(obj);
                ExceptionInvokers = list.ToArray(typeof(ObjectNumerics)) as ObjectNumerics[];

                obj.ExceptionInvoker_Added -= new Action<object, ObjectNumerics>(OnExceptionInvokerAdded);
                obj.ExceptionInvoker_Removed -= new Action<object, ObjectNumerics>(OnExceptionInvoker_Removed);
                obj.ExceptionOccurred -= new Action<object, Exception>(OnExceptionInvoker_ExceptionOccurred);
                ObjectNumerics[] inner = obj.ExceptionInvokers;
                if (inner != null) foreach (ObjectNumerics sub in inner) if (Array.IndexOf(ExceptionInvokers, sub) < 0) sub.ExceptionOccurred -= new Action<object, Exception>(OnExceptionInvoker_ExceptionOccurred);

                if (ExceptionInvoker_Removed != null) ExceptionInvoker_Removed(this, obj);
            }
        }

        /// <summary>
        /// Removes all ExceptionInvokers.
        /// </summary>
        public void ExceptionInvoker_RemoveAll() 
        {
            lock (block)
            {
                if (ExceptionInvokers != null)
                {
                    // Iterates a snapshot because ExceptionInvoker_Remove replaces
                    // ExceptionInvokers on each call; the lock is reentrant so the nested lock
                    // succeeds.
                    ObjectNumerics[] vec = ExceptionInvokers;
                    for (int k = 0; k < vec.Length; k++)
                    {
                        ExceptionInvoker_Remove(vec[k]);                        
                    }
                    ExceptionInvokers = null;
                }                      
            }
        }
        /// <summary>
        /// Is invoked when an object is removed as ExceptionInvoker.
        /// </summary>
        public event Action<object, ObjectNumerics> ExceptionInvoker_Removed;
        /// <summary>
        /// Gets or sets a value indicating whether exceptions of ExceptionInvokers are reinvoked by this object.
        /// </summary>
        public bool ThrowException 
        {
            get 
            {
                return ThrowException_;
            }
            set 
            {
                lock (block)
                {
                    // Setting the same value raises no ThrowExceptionChange event.
                    if (value == ThrowException_) return;
                    ThrowException_ = value;

                    if (ThrowExceptionChange != null) ThrowExceptionChange(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Is invoked when ThrowExceptions changes.
        /// </summary>
        public event EventHandler ThrowExceptionChange;

        /// <summary>
        /// Occurs when an exception was thrown.
        /// </summary>
        public virtual event Action<object, Exception> ExceptionOccurred;

        /// <summary>
        /// Static counter, each new instance gets an individual InstanceId.
        /// </summary>
        private static ulong InstanceCounter = 0UL;
        /// <summary>
        /// Gets the instance id of an object.
        /// </summary>
        public ulong InstanceId
        {
            get;
            private set;
        }

        /// <summary>
        /// Handles the ExceptionInvoker_Added event. Adds an event handler for the ExceptionOccurred event to the new invoker object.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="obj">The invoker object.</param>
        private void OnExceptionInvokerAdded(object sender, ObjectNumerics obj)
        {
            // Fires for invokers added to a child; their exceptions are ignored here because the
            // child forwards them itself.
            obj.ExceptionOccurred += new Action<object,Exception>(OnExceptionInvoker_ExceptionOccurred);
        }
        /// <summary>
        /// Handles the ExceptionInvoker_Removed event. Removes the event handler for the ExceptionOccurred event from the removed invoker object.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="obj">The invoker object.</param>
        private void OnExceptionInvoker_Removed(object sender, ObjectNumerics obj)
        {
            obj.ExceptionOccurred -= new Action<object, Exception>(OnExceptionInvoker_ExceptionOccurred);
        }

        /// <summary>
        /// Handles the ExceptionOccurred event of added exception invoker objects.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="ex">The exception.</param>
        private void OnExceptionInvoker_ExceptionOccurred(object sender, System.Exception ex)
        {             
            // Exceptions of a child's invokers already arrive through the child's own forwarding.
            ObjectNumerics[] invokers = ExceptionInvokers;
            if (invokers == null || Array.IndexOf(invokers, sender) < 0) return;
            // The forwarded exception then follows this object's own rules: passed to its
            // listeners or rethrown into the original raiser's call.
            ExceptionRequest(ex);
        }

        /// <summary>
        /// Gets an object's origin description.
        /// </summary>
        public virtual string Origin { get { return Origin_; } set { Origin_ = value; } }
        
        /// <summary>
        /// Gets a value indicating wether an object is disposed.
        /// </summary>
        public bool Disposed 
        {
            get { return Disposed_; }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public virtual void Dispose()
        {
            if (Disposed_) return;
            Disposed_ = true;
            // The flag is set before handlers run, so a second Dispose from inside a Disposing
            // handler returns at once.
            GC.SuppressFinalize(this);

            if (Disposing != null)
            {
                try
                {
                    Disposing(this, EventArgs.Empty);
                    // Handlers are cleared only on success; after a failing handler they stay
                    // attached and the failure goes through ExceptionRequest.
                    Disposing = null;
                }
                catch(Exception ex) 
                {
                    ExceptionRequest(GetType().Name + ".Dispose: Exception disposing object.", ex);
                }
            }
        }
        /// <summary>
        /// Is invoked when an object is disposed.
        /// </summary>
        public virtual event EventHandler Disposing;

        /// <summary>
        /// Returns an object's type and id as a string.
        /// </summary>
        /// <returns>An object's type and id as a string.</returns>
        public override string ToString() 
        {            
            return base.ToString() + "." + InstanceId;
        }
    }
}
