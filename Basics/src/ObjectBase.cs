using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace Basics
{
    /// <summary>
    /// Base class providing origin tracking, exception forwarding and dispose handling.
    /// </summary>
    public class ObjectBase : IOrigin, IDisposable
    {
        /// <summary>
        /// Objects whose exceptions are forwarded to this instance.
        /// </summary>
        private ObjectBase[] ExceptionInvokers;
        /// <summary>
        /// Origin identification.
        /// </summary>
        private string Origin_;
        /// <summary>
        /// Unknown origin key.
        /// </summary>
        public const string Origin_Unknown = "unknown origin";
        /// <summary>
        /// Default origin prefix made of domain and user name.
        /// </summary>
        private static readonly string Origin_Default_;
        /// <summary>
        /// Translates a display name into the apropriate datatype.
        /// </summary>
        /// <param name="DisplayName">Display name of the datatype.</param>
        /// <param name="Types">Possible datatypes.</param>
        /// <returns>The apropriate datatype.</returns>
        public static Type DisplayNameToType(string DisplayName, params Type[] Types)
        {
            if (DisplayName == null) return null;
            // Type names are compared with ordinal-culture CompareTo on DisplayName; the first
            // match wins and null comes back when none matches.
            for (int k = 0; k < Types.Length; k++) if (DisplayName.CompareTo(Types[k].DisplayName()) == 0) return Types[k];
            return null;
        }
        /// <summary>
        /// Origin key of this instance.
        /// </summary>
        public static string Origin_Default { get { DateTime dt = DateTime.Now; return Origin_Default_ + " " + dt.ToShortDateString() + " " + dt.ToLongTimeString(); } }
        /// <summary>
        /// Transforms a user name into an origin.
        /// </summary>
        /// <param name="User">The user name.</param>
        /// <param name="DateTime">The date and time.</param>
        /// <returns>The origin.</returns>
        public static string Origin_Get(string User, DateTime DateTime) { return User + " " + DateTime.ToShortDateString() + " " + DateTime.ToLongTimeString(); }
        /// <summary>
        /// Extracts the time from an origin.
        /// </summary>
        /// <param name="Origin">The origin.</param>
        /// <returns>The date and time.</returns>
        public static DateTime Origin_DateTime(string Origin)
        {
            // Origins that cannot be read give DateTime.MinValue, never an exception.
            if (Origin == null) return DateTime.MinValue;
            DateTime dt = DateTime.MinValue;
            if (!Origin.EndsWith("AM") && !Origin.EndsWith("PM"))
            {
                // Without an AM/PM ending, everything after the first space is parsed as the date
                // and time, so a user name containing a space makes the parse fail.
                String timestr = Origin.Substring(Origin.IndexOf(' ') + 1); if (DateTime.TryParse(timestr, out dt)) return dt;
            }
            else
            {
                String[] ostr = Origin.Split(' ');
                if (ostr.Length < 3) return DateTime.MinValue;
                // With an AM/PM ending, the last three words are taken as date, time and marker.
                int idtstr = ostr.Length - 3; if (DateTime.TryParse(ostr[idtstr] + " " + ostr[idtstr + 1] + " " + ostr[idtstr + 2], out dt)) return dt;
            }
            return DateTime.MinValue;
        }
        
        /// <summary>
        /// Extracts the user name from an origin.
        /// </summary>
        /// <param name="Origin">The origin.</param>
        /// <returns>The user name.</returns>
        public static string Origin_User(string Origin)
        {
            if (Origin == null) return Origin;
            // With an AM/PM ending the last three words are taken as date, time and marker,
            // otherwise the last two as date and time; if they do not parse, the whole string is
            // returned as the user name.
            int nparts = (Origin.EndsWith("AM") || Origin.EndsWith("PM")) ? 3 : 2;
            String[] ostr = Origin.Split(' ');
            if (ostr.Length < nparts) return Origin;
            DateTime dt = DateTime.MinValue;
            int idtstr = ostr.Length - nparts;
            if (DateTime.TryParse(String.Join(" ", ostr, idtstr, nparts), out dt))
            {
                // The user name is rebuilt from every word before the date and time words, so
                // spaces inside it are kept.
                String User = ostr[0]; for (int k = 1; k < idtstr; k++) User += " " + ostr[k];
                return User;
            }
            else return Origin;
        }
        /// <summary>
        /// Default exception ocurred handler that throws the exception immediately.
        /// </summary>
        private static ExceptionOccurredEventHandler ExceptionOccurred_ThrowException = new ExceptionOccurredEventHandler(OnExceptionOccurred_ThrowException);
        /// <summary>
        /// User name of the current user.
        /// </summary>
        private static readonly string UserName_;
        /// <summary>
        /// User name of the current user.
        /// </summary>
        public static string UserName { get { return UserName_; } }
        /// <summary>
        /// Domain name of the current user.
        /// </summary>
        private static readonly string DomainName_;
        /// <summary>
        /// Host name of the local machine.
        /// </summary>
        private static readonly string MachineName_;
        /// <summary>
        /// Checks the string to be an origin.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <returns>True if the string is an origin.</returns>
        public static bool IsOriginString(string str)
        {
            // A valid origin has three words (four when the time ends with an AM/PM marker): a
            // name that contains a backslash, then a parsable date, then a parsable time.
            if (str.IsNullOrTrimmedEmpty()) return false;
            string[] ostr = str.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (ostr.Length != 3 && !(ostr.Length == 4 && (ostr[3] == "AM" || ostr[3] == "PM"))) return false;
            if (ostr[0].IndexOf('\\') < 0) return false;
            DateTime dt;
            if (!DateTime.TryParse(ostr[1], out dt)) return false;
            if (!DateTime.TryParse(String.Join(" ", ostr, 2, ostr.Length - 2), out dt)) return false;
            return true;
        }
        /// <summary>
        /// The default exception ocurred handler is going to be rethrowing any exception back to the invoker immediately (when ThrowException = true).
        /// </summary>
        /// <param name="sender">Maker of the report.</param>
        /// <param name="ex">The exception.</param>
        private static void OnExceptionOccurred_ThrowException(object sender, Exception ex) { throw ex; }
        /// <summary>
        /// Instance queue number of this object.
        /// </summary>
        public ulong InstanceId { get; private set; }
        /// <summary>
        /// Instance queue number counter.
        /// </summary>
        private static ulong InstanceCounter = 0;
        /// <summary>
        /// Creator.
        /// </summary>
        static ObjectBase()
        {
            UserName_ = "Unknown user";
            // The host name of localhost is the fallback domain; on failure the literal
            // "localhost" is used.
            try { DomainName_ = System.Net.Dns.GetHostEntry("localhost").HostName; }
            catch { DomainName_ = "localhost"; }
            MachineName_ = DomainName_;
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                    try
                    {
                        // UserName and UserDomainName are read through reflection, so a missing
                        // property leaves the default value in place.
                        Type t = Type.GetType("System.Environment"); PropertyInfo p;
                        p = t.GetProperty("UserName"); if (p != null) UserName_ = p.GetValue(null, null) as string;
                        p = t.GetProperty("UserDomainName"); if (p != null) DomainName_ = p.GetValue(null, null) as string;
                    }
                    catch { DomainName_ = "localhost"; }
                    break;
                case PlatformID.WinCE:
                    {
                        UserName_ = "WinCE user";
                        break;
                    }
                default: break;
            }
            Origin_Default_ = DomainName_ + "\\" + UserName_;
        }
        /// <summary>
        /// Internal lock object.
        /// </summary>
        private object block = new object();
        /// <summary>
        /// Internal flag field.
        /// </summary>
        private bool ThrowException_ = true;
        /// <summary>
        /// Creator.
        /// </summary>
        public ObjectBase()
        {
            // Every instance is stamped with the current user and the time of its creation.
            Origin_ = Origin_Default;
            // The id takes the counter value before the increment. The counter is not locked, so
            // instances created at the same time on several threads may share an id.
            InstanceId = InstanceCounter++; if (InstanceCounter > UInt64.MaxValue - 5) InstanceCounter = 0;
        }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="From">This instance is copied from this objects origin definition.</param>
        public ObjectBase(ObjectBase From) : this() { Origin_ = From.Origin_; }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~ObjectBase() { try { Dispose(); } catch { } }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="ex">The exception to be thrown.</param>
        protected virtual void ExceptionRequest(Exception ex)
        {
            // When a handler is attached, the exception is passed to it and is not thrown here;
            // with no handler it is thrown only if ThrowException is true.
            if (ExceptionOccurred != null) ExceptionOccurred(this, ex); else if (ThrowException_) throw ex;
        }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="InnerException">The inner exception.</param>
        protected void ExceptionRequest(string message, Exception InnerException)
        {
            if (InnerException != null) ExceptionRequest(new Exception(message, InnerException));
            else ExceptionRequest(new Exception(message));
        }
        /// <summary>
        /// Requests the throw of an exception.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        protected void ExceptionRequest(string message) { ExceptionRequest(new Exception(message)); }
        /// <summary>
        /// Adds a dependency to get to know of the invokation of an exception to any object.
        /// </summary>
        /// <param name="obj">The object to depend on.</param>
        public void ExceptionInvoker_Add(object obj) { if (obj is ObjectBase) ExceptionInvoker_Add(obj as ObjectBase); }
        /// <summary>
        /// Adds a dependency to get to know of the invokation of an exception to an object.
        /// </summary>
        /// <param name="obj">The object to depend on.</param>
        public void ExceptionInvoker_Add(ObjectBase obj)
        {
            lock (block)
            {
                // The null check sits inside the lock; a null obj changes nothing.
                if (obj == null) return;
                if (ExceptionInvokers == null) ExceptionInvokers = new ObjectBase[0];
                ArrayList al = new ArrayList(ExceptionInvokers);
                al.Add(obj);
                // The array is rebuilt with each change, so the same object added twice is stored
                // twice and subscribed twice.
                ExceptionInvokers = al.ToArray(typeof(ObjectBase)) as ObjectBase[];
                // Added and Removed events of the invoker are followed, so this object is attached to
                // invokers that join it later; their exceptions are taken only as the invoker
                // forwards them.
                obj.ExceptionInvoker_Added += new ExceptionInvokerChangeEventHandler(OnExceptionInvokerAdded);
                obj.ExceptionInvoker_Removed += new ExceptionInvokerChangeEventHandler(OnExceptionInvoker_Removed);
                obj.ExceptionOccurred += new ExceptionOccurredEventHandler(OnExceptionInvoker_ExceptionOccurred);
                // Listeners of this instance are told about the new invoker, which hooks this
                // object into their own forwarding chain.
                if (ExceptionInvoker_Added != null) ExceptionInvoker_Added(this, obj);
            }
        }
        /// <summary>
        /// Event invoked when a exception invoker is added.
        /// </summary>
        public event ExceptionInvokerChangeEventHandler ExceptionInvoker_Added;
        /// <summary>
        /// Removes a dependency to get to know of the invokation of an exception to any object.
        /// </summary>
        /// <param name="obj">The object to depend on.</param>
        public void ExceptionInvoker_Remove(object obj)
        {
            if (obj is ObjectBase) ExceptionInvoker_Remove(obj as ObjectBase);
        }
        /// <summary>
        /// Removes a dependency to get to know of the invokation of an exception to an object.
        /// </summary>
        /// <param name="obj">The object to depend on.</param>
        public void ExceptionInvoker_Remove(ObjectBase obj)
        {
            lock (block)
            {
                if (obj == null || ExceptionInvokers == null) return;
                ArrayList al = new ArrayList(ExceptionInvokers);
                // ArrayList.Remove takes out only the first occurrence, and -= removes only one
                // subscription, matching one Add.
                al.Remove(obj);
                ExceptionInvokers = al.ToArray(typeof(ObjectBase)) as ObjectBase[];
                obj.ExceptionInvoker_Added -= new ExceptionInvokerChangeEventHandler(OnExceptionInvokerAdded);
                obj.ExceptionInvoker_Removed -= new ExceptionInvokerChangeEventHandler(OnExceptionInvoker_Removed);
                obj.ExceptionOccurred -= new ExceptionOccurredEventHandler(OnExceptionInvoker_ExceptionOccurred);
                ObjectBase[] inner = obj.ExceptionInvokers;
                if (inner != null) foreach (ObjectBase sub in inner) if (Array.IndexOf(ExceptionInvokers, sub) < 0) sub.ExceptionOccurred -= new ExceptionOccurredEventHandler(OnExceptionInvoker_ExceptionOccurred);
                if (ExceptionInvoker_Removed != null) ExceptionInvoker_Removed(this, obj);
            }
        }
        /// <summary>
        /// Removes all dependencies to get to know of the invokation of an exception to any object.
        /// </summary>
        public void ExceptionInvoker_RemoveAll()
        {
            lock (block)
            {
                if (ExceptionInvokers != null)
                {
                    // The array is copied to a local first because ExceptionInvoker_Remove
                    // replaces ExceptionInvokers during the loop.
                    ObjectBase[] ObjBs = ExceptionInvokers;
                    foreach (ObjectBase ObjB in ObjBs) ExceptionInvoker_Remove(ObjB);
                    ExceptionInvokers = null;
                }
            }
        }
        /// <summary>
        /// Event invoked when a exception invoker is removed.
        /// </summary>
        public event ExceptionInvokerChangeEventHandler ExceptionInvoker_Removed;
        /// <summary>
        /// Flag to state wether an exception shall be thrown immediately.
        /// </summary>
        public bool ThrowException
        {
            get { return ThrowException_; }
            set
            {
                lock (block)
                {
                    // The change event fires only on a real change and is raised while the lock is
                    // held.
                    if (value == ThrowException_) return;
                    ThrowException_ = value;
                    if (ThrowExceptionChange != null) ThrowExceptionChange(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Event invoked when the flag field ThrowException was changed.
        /// </summary>
        public event EventHandler ThrowExceptionChange;
        /// <summary>
        /// Event invoked when an exception occurres.
        /// </summary>
        public virtual event ExceptionOccurredEventHandler ExceptionOccurred;
        /// <summary>
        /// Internal proxy routine.
        /// </summary>
        /// <param name="sender">Caller of the routine.</param>
        /// <param name="obj">Reported by this object.</param>
        private void OnExceptionInvokerAdded(object sender, ObjectBase obj)
        {
            // Fires for invokers added further down; their exceptions are ignored here because
            // the invoker they joined forwards them itself.
            obj.ExceptionOccurred += new ExceptionOccurredEventHandler(OnExceptionInvoker_ExceptionOccurred);
        }
        /// <summary>
        /// Internal proxy routine.
        /// </summary>
        /// <param name="sender">Caller of the routine.</param>
        /// <param name="obj">Reported by this object.</param>
        private void OnExceptionInvoker_Removed(object sender, ObjectBase obj)
        {
            obj.ExceptionOccurred -= new ExceptionOccurredEventHandler(OnExceptionInvoker_ExceptionOccurred);
        }
        /// <summary>
        /// Internal proxy routine.
        /// </summary>
        /// <param name="sender">Caller of the routine.</param>
        /// <param name="ex">The reported exception.</param>
        private void OnExceptionInvoker_ExceptionOccurred(object sender, Exception ex)
        {
            // Exceptions of an invoker's own invokers already arrive through that invoker.
            ObjectBase[] invokers = ExceptionInvokers;
            if (invokers == null || Array.IndexOf(invokers, sender) < 0) return;
            // The forwarded exception goes through this instance's own handlers or throw rule, so
            // it travels up the chain.
            ExceptionRequest(ex);
        }
        /// <summary>
        /// Origin identification.
        /// </summary>
        public virtual string Origin
        {
            get { return Origin_; }
            set { Origin_ = value; }
        }
        /// <summary>
        /// Internal flag field.
        /// </summary>
        private bool Disposed_ = false;
        /// <summary>
        /// Disposed flag field.
        /// </summary>
        public bool Disposed { get { return Disposed_; } }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public virtual void Dispose()
        {
            // The flag is set first so a re-entrant Dispose does nothing, and the finalizer is
            // suppressed.
            if (Disposed_) return; Disposed_ = true; GC.SuppressFinalize(this);
            if (Disposing != null)
            {
                // Handlers are released only after they all finished without error; when one
                // throws, the exception is passed through ExceptionRequest.
                try { Disposing(this, EventArgs.Empty); Disposing = null; }
                catch (Exception ex) { ExceptionRequest(GetType().Name + ".Dispose: Exception disposing object.", ex); }
            }
        }
        /// <summary>
        /// Event invoked when the object is disposed.
        /// </summary>
        public virtual event EventHandler Disposing;
        /// <summary>
        /// Gets the readable string representation of this instance.
        /// </summary>
        /// <returns>The readable string representation.</returns>
        public override string ToString() { return base.ToString() + "." + InstanceId.ToString(); }
    }
}
