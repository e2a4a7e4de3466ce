using System;

namespace Basics
{
    /// <summary>
    /// Watches a set of units defined by <see cref="IUnitId">unit ids</see>.
    /// Whenever a unit standard is changed a <see cref="UnitsWatchedChanged"/> event fires.
    /// </summary>
    public class UnitWatcher : ObjectBaseExceptionRequester
    {
        // to avoid recursion if unit system is changed while the UnitSystem property is already active
        bool UnitSystemActive = false;

        /// <summary>
        /// Serializes the setters of UnitSystem and UnitsWatched, so the unit event subscriptions
        /// are always removed and re-added as a pair.
        /// </summary>
        object UnitLock = new object();
        IUnitSystem UnitSystem_;
        IUnitId[] UnitsWatched_;

        /// <summary>
        /// Constructor. 
        /// </summary>
        public UnitWatcher()
        {
            // Starts on the shared default system with an empty watch list, so both setters can
            // unsubscribe before anything was assigned.
            UnitSystem_ = Basics.UnitSystem.Default;
            UnitsWatched_ = new IUnitId[]{};

            // One cached delegate instance is used for every subscribe and unsubscribe, so removal
            // matches the exact handler that was added.
            eh_UnitsWatched_StandardChange = new EventHandler(UnitsWatched_StandardChange);    
            // Follows the global default system; the handler reassigns UnitSystem whenever the
            // default changes.
            Basics.UnitSystem.DefaultChange += new EventHandler(UnitSystem_DefaultChange);
        }

        /// <summary>
        /// Defined unit system.
        /// </summary>
        public virtual IUnitSystem UnitSystem
        {
            get => UnitSystem_; 
            set
            {
                // The flag is read before the lock, so a change raised on the same thread from a
                // handler below returns here instead of re-entering.
                if (UnitSystemActive)
                    return; // to avoid recursions; better would be a lock, but the following line may run for some time because of <see cref="UnitsWatchedChanged"/>
                lock (UnitLock)
                {
                    UnitSystemActive = true;
                    try
                    {
                        // Null falls back to the default system, so UnitSystem_ is never null for
                        // the indexer lookups.
                        if (value == null)
                            value = Basics.UnitSystem.Default;

                        // Unsubscribe must run against the old system before UnitSystem_ is
                        // replaced, otherwise the old units keep firing into this watcher.
                        eh_UnitsWatched_StandardChange_Remove();
                        UnitSystem_ = value;
                        eh_UnitsWatched_StandardChange_Add();

                        UnitSystemChanged?.Invoke(this, EventArgs.Empty);
                        // A new system may hold different standards for the same ids, so watchers
                        // are told as if a standard changed.
                        UnitsWatched_StandardChange(this, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        ExceptionRequest("UnitWatcher.set_UnitSystem: Exception assigning unit system.", ex);
                    }
                    finally
                    {
                        // Cleared in finally so an exception does not leave every later assignment
                        // silently ignored.
                        UnitSystemActive = false;
                    }
                }
            }
        }
        /// <summary>
        /// Event if the <see cref="UnitSystem"/> hase changed. Note, that if <see cref="Basics.UnitSystem.DefaultChange"/> fires,
        /// the <see cref="UnitSystemChanged"/> fires only, if the current <see cref="UnitSystem"/> is the default one.
        /// </summary>
        public event EventHandler UnitSystemChanged;

        /// <summary>
        /// Defines a set of units (unit ids) watched for standard changes.
        /// </summary>
        public virtual IUnitId[] UnitsWatched
        {
            // Returns a copy so callers cannot alter the watched set without going through the
            // setter and its resubscription.
            get => UnitsWatched_.Clone() as IUnitId[];
            set
            {
                lock (UnitLock)
                {
                    // Null means watch nothing; the loops below rely on a non-null array.
                    if (value == null)
                        value = new IUnitId[]{ };

                    eh_UnitsWatched_StandardChange_Remove();
                    // Duplicates are removed so that no unit gets the handler attached twice.
                    UnitsWatched_ = UnitId.UniqueUnitIds(value);
                    eh_UnitsWatched_StandardChange_Add();

                    UnitsWatchedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        EventHandler eh_UnitsWatched_StandardChange;
        private void eh_UnitsWatched_StandardChange_Add()
        {
            IUnit unit;

            for (int i=0; i<UnitsWatched_.Length; i++)
            {
                // Ids unknown to the current system yield null and are skipped; they are not
                // watched until a system containing them is assigned.
                unit = UnitSystem_[UnitsWatched_[i]];
                if (unit != null)
                {
                    unit.StandardChange += eh_UnitsWatched_StandardChange;
                    // Format changes are reported through the same event as standard changes.
                    unit.FormatChange   += eh_UnitsWatched_StandardChange;
                }
            }
        }
        private void eh_UnitsWatched_StandardChange_Remove()
        {
            IUnit unit;

            for (int i=0; i<UnitsWatched_.Length; i++)
            {
                unit = UnitSystem_[UnitsWatched_[i]];
                if (unit != null)
                {
                    unit.StandardChange -= eh_UnitsWatched_StandardChange;
                    unit.FormatChange   -= eh_UnitsWatched_StandardChange;
                }
            }
        }

        /// <summary>
        /// Event if <see cref="UnitsWatched"/> are different. 
        /// </summary>
        public event EventHandler UnitsWatchedChanged;
        /// <summary>
        /// Event if one of the <see cref="UnitsWatched"/>' standards are changed.
        /// </summary>
        public event EventHandler UnitsWatchedStandardChanged;

        /// <summary>
        /// This handler assigns the default whatever system is currently set, so a custom system is
        /// replaced as well.
        /// </summary>
        private void UnitSystem_DefaultChange(object sender, EventArgs e)
        {
            UnitSystem = Basics.UnitSystem.Default; 
        }
        /// <summary>
        /// Leaves the static <see cref="Basics.UnitSystem.DefaultChange"/> event and the watched
        /// units, which would otherwise keep this watcher alive and running.
        /// </summary>
        public override void Dispose()
        {
            Basics.UnitSystem.DefaultChange -= new EventHandler(UnitSystem_DefaultChange);
            lock (UnitLock)
                eh_UnitsWatched_StandardChange_Remove();
            base.Dispose();
        }
        private void UnitsWatched_StandardChange(object sender, EventArgs e)
        {
            try
            {
                // Handler exceptions are routed to ExceptionRequest so they do not propagate back
                // into the unit raising the change.
                UnitsWatchedStandardChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex2)
            {
                ExceptionRequest("UnitWatcher.UnitsWatched_StandardChange: Exception handling UnitsWatchedStandardChanged event.", ex2);
            }
        }
    }
}
