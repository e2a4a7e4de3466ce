using System;

namespace Basics
{
    /// <summary>
    /// Collects invalidations and raises <see cref="ValidationEvent"/> once, when no further
    /// invalidation came for <see cref="ValidationPeriod_ms"/> milliseconds and the synchronizer is enabled.
    /// The event is raised on the thread that created the synchronizer (a Windows Forms timer).
    /// </summary>
    public class EventSynchronizer : IDisposable
    {
        readonly System.Windows.Forms.Timer Timer_ = new System.Windows.Forms.Timer();
        bool Invalidated_ = false;

        public EventSynchronizer()
        {
            Timer_.Interval = ValidationPeriod_ms_;
            Timer_.Tick += Timer_Tick;
        }

        /// <summary>Raised when the invalidations have settled.</summary>
        public event EventHandler ValidationEvent;

        int ValidationPeriod_ms_ = 100;
        /// <summary>Quiet time after the last invalidation before the event is raised.</summary>
        public int ValidationPeriod_ms
        {
            get { return ValidationPeriod_ms_; }
            set { ValidationPeriod_ms_ = Math.Max(1, value); Timer_.Interval = ValidationPeriod_ms_; }
        }

        /// <summary>Whether an invalidation enables a disabled synchronizer.</summary>
        public bool EnableOnInvalidation { get; set; } = true;

        bool Enabled_ = true;
        /// <summary>A disabled synchronizer keeps its invalidation and raises the event once enabled again.</summary>
        public bool Enabled
        {
            get { return Enabled_; }
            set
            {
                if (Enabled_ == value) return;
                Enabled_ = value;
                if (Enabled_ && Invalidated_) Restart();
                if (!Enabled_) Timer_.Stop();
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler EnabledChanged;

        /// <summary>Marks the data as changed; the event follows after the quiet time.</summary>
        public void Invalidate()
        {
            Invalidated_ = true;
            if (!Enabled_ && EnableOnInvalidation) Enabled = true;
            else if (Enabled_) Restart();
        }

        /// <summary>Drops a pending invalidation.</summary>
        public void CancelInvalidation()
        {
            Invalidated_ = false;
            Timer_.Stop();
        }

        void Restart()
        {
            Timer_.Stop();
            Timer_.Start();
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            Timer_.Stop();
            if (!Invalidated_ || !Enabled_) return;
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
