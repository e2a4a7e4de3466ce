/*
 * Delays a validation event after a burst of Invalidate calls, with two deadlines. A Windows Forms
 * timer polls every 10 ms. Invalidate records the time of the last call and, when nothing is
 * pending, the time of the first call too. Each tick raises ValidationEvent once the quiet time
 * after the last call or the limit after the first call has passed. After raising the event the
 * pending flag is cleared, so the next Invalidate starts a new series with a new first time.
 */
using System;

namespace Basics
{
    /// <summary>
    /// Like <see cref="EventSynchronizer"/>, with two delays: <see cref="ValidationEvent"/> is raised
    /// <see cref="ValidationPeriodAfterLast_ms"/> after the last invalidation, but at the latest
    /// <see cref="ValidationPeriodAfterFirst_ms"/> after the first one of a series (int.MaxValue: never by that delay).
    /// </summary>
    public class EventDoubleSynchronizer : IDisposable
    {
        /// <summary>
        /// Ticks on the UI thread that owns the message loop, so Timer_Tick and the public methods
        /// do not overlap.
        /// </summary>
        readonly System.Windows.Forms.Timer Timer_ = new System.Windows.Forms.Timer();
        bool Invalidated_ = false;
        DateTime FirstInvalidation_, LastInvalidation_;

        public EventDoubleSynchronizer()
        {
            // The 10 ms poll sets how exactly both deadlines are met; it is independent of the two
            // periods.
            Timer_.Interval = 10;
            Timer_.Tick += Timer_Tick;
        }

        public event EventHandler ValidationEvent;

        public int ValidationPeriodAfterFirst_ms { get; set; } = 1000;

        public int ValidationPeriodAfterLast_ms { get; set; } = 300;

        public bool EnableOnInvalidation { get; set; } = true;

        bool Enabled_ = true;
        public bool Enabled
        {
            get { return Enabled_; }
            set
            {
                if (Enabled_ == value) return;
                Enabled_ = value;
                // A pending invalidation resumes its timing from the stored times, so a series
                // that is already overdue fires on the first tick after enabling.
                if (Enabled_ && Invalidated_) Timer_.Start();
                if (!Enabled_) Timer_.Stop();
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler EnabledChanged;

        public void Invalidate()
        {
            LastInvalidation_ = DateTime.Now;
            // Example: calls at 0, 200, 400, 600, 800 and 1000 ms never leave 300 ms of quiet, so
            // the event is raised by the 1000 ms limit after the call at 0.
            if (!Invalidated_) FirstInvalidation_ = LastInvalidation_;
            Invalidated_ = true;
            if (!Enabled_ && EnableOnInvalidation) Enabled = true;
            else if (Enabled_) Timer_.Start();
        }

        /// <summary>Raises <see cref="ValidationEvent"/> at once and drops a pending invalidation.</summary>
        public void ValidateNow()
        {
            Timer_.Stop();
            Invalidated_ = false;
            ValidationEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Drops a pending invalidation.</summary>
        public void VoidInvalidation()
        {
            Invalidated_ = false;
            Timer_.Stop();
        }

        /// <summary>
        /// int.MaxValue switches a deadline off, so a series with both periods at int.MaxValue
        /// never fires by itself.
        /// </summary>
        static bool Elapsed(DateTime Since, int Period_ms) { return Period_ms != int.MaxValue && (DateTime.Now - Since).TotalMilliseconds >= Period_ms; }

        void Timer_Tick(object sender, EventArgs e)
        {
            if (!Invalidated_ || !Enabled_) { Timer_.Stop(); return; }
            if (!Elapsed(LastInvalidation_, ValidationPeriodAfterLast_ms) && !Elapsed(FirstInvalidation_, ValidationPeriodAfterFirst_ms)) return;
            Timer_.Stop();
            Invalidated_ = false;
            ValidationEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Timer_.Stop();
            Timer_.Dispose();
        }
    }
}
