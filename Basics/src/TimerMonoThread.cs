/*
 * Runs a callback repeatedly on one dedicated thread, which the constructor starts and which
 * blocks until its AutoResetEvent is first set. Enabled, Invoke and Change signal that event to
 * cut the current wait short, and shared flags tell the worker why it woke: ChangeInvoked asks for
 * a DueTime wait, Enabled_ decides between a timed wait and an indefinite one, and ExitThread ends
 * the loop. Disposal sets ExitThread, signals the event and aborts the thread.
 */
using System;
using System.Threading;

namespace Basics
{
	/// <summary>
	/// Provides a callback timer with single thread
	/// </summary>
	public sealed class TimerMonoThread : ObjectBaseExceptionRequester
	{
		private static int PeriodMinDefault = 5;
		private static int PeriodMinMin_ms = 1;

		private Thread th_Worker;
		private EventWaitHandle WaitHandle;

		private int DueTime_ = int.MaxValue;
		private int Period_ = int.MaxValue;
		private int PeriodMin_ = PeriodMinDefault;
		private bool Enabled_ = false;
		private bool ExitThread = false;
		private bool ChangeInvoked = false;
		private bool WorkerActive = false;
		private TimerCallback TimerCallback;

		public TimerMonoThread(TimerCallback TimerCallback, Object State, int DueTime, int Period)
		{
			ThrowException = false;

			EnablingMode = EnablingModes.WaitDueTime;
			ChangeAutoInvoke = true;

			this.TimerCallback = TimerCallback;
			Owner = State;
			// Negative due times become 0 and periods below 1 ms become 1; for example, (-5, 0)
			// gives 0 and 1.
			DueTime_ = Math.Max(0, DueTime);
			Period_ = Math.Max(PeriodMinMin_ms, Period);
			// An AutoResetEvent releases one wait per Set and then resets, so several Sets before
			// a wait count as one.
			WaitHandle = new AutoResetEvent(false);
			th_Worker = new Thread(Worker);
			th_Worker.Start();

			Disposing += this_Disposing;
		}

		public bool Change(int DueTime, int Period)
		{
			DueTime_ = Math.Max(0, DueTime);
			Period_ = Math.Max(PeriodMinMin_ms, Period);

			if (ChangeAutoInvoke)
			{
				ChangeInvoked = true;
				WaitHandle.Set();
			}
			
			return true;
		}

		public bool ChangeAutoInvoke { get; set; }

		public int DueTime_ms { get { return DueTime_; } }
		public int Period_ms { get { return Period_; } }
		/// <summary>
		/// this influences how callback and period are waited.
		/// if set to true, the next callback is called after the callback returns and period elapses later
		/// if set to false, the next callback is called when the period elapses,
		/// there might be a second callback invoked when the first callback is still pending  
		/// </summary>
		public bool PeriodStartsWithCallBack { get; set; }
		public int PeriodMin
		{
			get { return PeriodMin_; }
			set { PeriodMin_ = Math.Max(PeriodMinMin_ms, value); }
		}

		public ulong NumOfOverRuns { get; set; }

		public object Owner { get; set; }

		public bool Enabled
		{
			get { return Enabled_; }
			set
			{
				if (Enabled_ == value) return;
				Enabled_ = value;
				if (Enabled_) Invoke();
				if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
			}
		}
		public event EventHandler EnabledChanged;

		public enum EnablingModes { Invoke, WaitDueTime, WaitPeriod }
		public EnablingModes EnablingMode { get; set; }

		/// <summary>
		/// While the callback is running the signal is not sent; the call is only counted in
		/// NumOfOverRuns.
		/// </summary>
		public void Invoke() { if (WorkerActive) NumOfOverRuns++; else if (WaitHandle != null) WaitHandle.Set(); else ExceptionRequest(GetType()?.ToString() + ".Invoke: Wait handle not assigned."); }

		public override void Dispose()
		{
			if (Disposed) return;
			base.Dispose();
			this_Disposing(this, EventArgs.Empty);
		}

		private void Worker()
		{
			// No callback runs until the first Set, for example from Enabled = true or from
			// Change.
			if (WaitHandle != null) WaitHandle.WaitOne();
			TimerCallback TimerCallback_;
			bool IsDisabled = false;
			int ms = Period_ms;

			while (!Disposed && !ExitThread)
			{
				TimerCallback_ = TimerCallback;
				DateTime DT = DateTime.Now;
				if (TimerCallback_ != null)
				{
					try
					{
						WorkerActive = true;
						TimerCallback_(Owner);
						WorkerActive = false;
					}
					catch (ThreadAbortException) { /* minimize traffic */ }
					catch (Exception e) { ExceptionRequest(GetType().Name + ".Worker: Exception invoking event, owner = '" + Owner?.ToString() + "'.", e); }
					finally { WorkerActive = false; }
				}
				// calculate wait time
				if (PeriodStartsWithCallBack) ms = ((Period_ms - DateTime.Now.Subtract(DT).TotalMilliseconds.ToInt()).Max(PeriodMinMin_ms));
				else ms = Period_ms;

				if (Disposed || ExitThread) break; // re-check if disposed or exit requested
				// wait for callback or exit
				while (true)
				{
					IsDisabled = false;
					// ms is the period minus the callback's run time when PeriodStartsWithCallBack
					// is set, with a floor of 1 ms: with Period 100, a 30 ms callback gives about
					// 70 and a 150 ms one gives 1. A Set ends the wait early, and when the timer
					// is disabled no wait happens here.
					if (Enabled_) WaitHandle.WaitOne(ms);

					if (Disposed || ExitThread) break;
					if (ChangeInvoked)
					{
						ChangeInvoked = false;
						WaitHandle.WaitOne(DueTime_ms);
						if (Disposed || ExitThread) break;
					}

					// A disabled timer blocks until signalled; a Change while disabled then waits
					// DueTime and proceeds like an enabled timer.
					if (!Enabled_)
					{
						IsDisabled = true;
						WaitHandle.WaitOne(Int32.MaxValue);
						if (Disposed || ExitThread) break;
						if (ChangeInvoked) // if forced to re-enable
						{
							IsDisabled = false;
							ChangeInvoked = false;
							WaitHandle.WaitOne(DueTime_ms);
						}
					}
					if (!IsDisabled) break;
					// After re-enabling, WaitDueTime loops to wait DueTime, WaitPeriod loops to
					// wait ms again, and Invoke leaves the loop so the callback runs at once.
					switch (EnablingMode)
					{
						case EnablingModes.WaitDueTime: { ms = DueTime_ms; continue; }
						case EnablingModes.WaitPeriod: { continue; }
						default: { break; }
					}
					break;
				}

			}
			if (WaitHandle != null) WaitHandle.Dispose(); WaitHandle = null;
			th_Worker = null;
		}

		private void this_Disposing(object sender, EventArgs e)
		{
			try
			{
				ExitThread = true;
				// Setting the event lets a blocked worker wake and see ExitThread before the
				// thread is aborted; any error raised here is swallowed.
				if (WaitHandle != null) WaitHandle.Set();
				if (th_Worker != null)
				{
					th_Worker.Abort();
					th_Worker = null;
				}
			}
			catch { }
		}
	}
}
