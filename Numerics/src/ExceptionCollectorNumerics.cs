/*
 * Keeps a newest-first list of the exceptions reported through the inherited ExceptionOccurred
 * event, capped at Exceptions_Length_Max entries. The parameterless constructor subscribes a
 * handler that inserts each exception at index 0 and trims the tail. The other constructors pass
 * their arguments to ExceptionInvoker_Add and may add a second handler, which runs after the
 * recording one. The list can be read as an array, by index or as formatted text, and is emptied
 * by Exceptions_Reset or Dispose.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace Numerics
{
	public class ExceptionCollectorNumerics : ObjectNumerics, IDisposable
	{
		#region Fields

		private List<Exception> al_Exceptions = new List<Exception>();
		/// <summary>
		/// Default cap; the setter below never lets it fall under 1.
		/// </summary>
		private int Length_Max = int.MaxValue - 1;

		#endregion

		#region Constructors

		public ExceptionCollectorNumerics()
			: base()
		{
			ExceptionOccurred +=
				delegate(object sender, Exception ex)
				{
					try
					{
						// Inserting at 0 keeps the newest exception first, so trimming from
						// Length_Max onward drops the oldest. With a cap of 3, a fourth exception
						// leads to RemoveRange(3, 1), which removes the earliest one. Any failure
						// while recording is swallowed.
						al_Exceptions.Insert(0, ex);
						if (al_Exceptions.Count > Length_Max) al_Exceptions.RemoveRange(Length_Max, al_Exceptions.Count - Length_Max);
					}
					catch { }
				};
		}
		public ExceptionCollectorNumerics(params object[] ExceptionInvoker)
			: this()
		{
			try
			{
				for (int i = 0; i < ExceptionInvoker.Length; i++) ExceptionInvoker_Add(ExceptionInvoker[i]);
			}
			catch { }
		}
		public ExceptionCollectorNumerics(Action<object, Exception> eo, params object[] ExceptionInvoker)
			: this(ExceptionInvoker)
		{
			// This handler is subscribed after the recording one, so each exception is stored
			// before eo runs; passing ExceptionThrower rethrows it after it has been stored.
			if (eo != null) ExceptionOccurred += eo;
		}

		#endregion

		#region Properties

		public static Action<object, Exception> ExceptionThrower
		{
			get
			{
				return delegate(object sender, Exception ex)
				{
					throw ex;
				};
			}
		}
		/// <summary>
		/// Returns a new array each call, so changing it does not touch the stored list.
		/// </summary>
		public Exception[] Exceptions { get { return al_Exceptions.ToArray(); } }
		public Exception this[int index]
		{
			get { return al_Exceptions[index]; }
		}
		public int Exceptions_Length
		{
			get
			{
				return al_Exceptions.Count;
			}
		}
		public int Exceptions_Length_Max
		{
			get
			{
				return Length_Max;
			}
			set
			{
				// Zero or negative values become 1, and lowering the cap drops the oldest entries
				// at once.
				Length_Max = Math.Max(1, value);
				if (al_Exceptions.Count > Length_Max) al_Exceptions.RemoveRange(Length_Max, al_Exceptions.Count - Length_Max);
			}
		}
		public void Exceptions_Reset()
		{
			al_Exceptions.Clear();
		}
		public string Exceptions_ToString(int LevelDepth, bool ShowTrace)
		{
			Exception[] fr = Exceptions;
			string s = new StringBuilder().AppendLine().ToString();
			StringBuilder sb = new StringBuilder();
			string t;
			for (int i = 0; i < fr.Length; i++)
			{
				// Entries are numbered from 1 in stored order, so "Exception 1" is the newest.
				t = ExceptionToString(fr[i], s, LevelDepth, ShowTrace);
				sb.Append(">>> Exception " + (i + 1) + " <<< " + s);
				sb.Append(t);
				sb.AppendLine();
			}
			return sb.ToString();
		}
		private static string ExceptionToString(Exception ex, string nl, int LevelDepth, bool ShowTrace)
		{
			// The top message is always written. Inner exceptions follow, one per line and
			// prefixed by their depth, until the chain ends or the depth exceeds LevelDepth. So
			// LevelDepth 0 gives only the top message, and 2 adds at most two inner ones. Stack
			// traces are shown only for inner exceptions.
			LevelDepth = Math.Max(0, Math.Min(64, LevelDepth));
			if (ex == null) return string.Empty;
			StringBuilder sb1 = new StringBuilder(ex.Message);
			int depth = 0;
			while (true)
			{
				ex = ex.InnerException;
				depth++;
				if (ex == null || depth > LevelDepth) break;
				if (ex.Message != null) sb1.Append(nl + depth + ": " + ex.Message + (ShowTrace ? " => " + (ex.StackTrace == null ? "N/A" : ex.StackTrace) : string.Empty));
			}
			return sb1.ToString();
		}

		#endregion

		#region Methods

		public void ExceptionRequest(Exception ex)
		{
			base.ExceptionRequest(ex);
		}
		public void ExceptionRequest(string message, Exception InnerException)
		{
			base.ExceptionRequest(message, InnerException);
		}
		public void ExceptionRequest(string message)
		{
			base.ExceptionRequest(message);
		}
		public override string ToString()
		{
			// No entries gives the base text, one entry appends that exception's own text, and
			// more than one appends only the count.
			switch (al_Exceptions.Count)
			{
				case 0: return base.ToString();
				case 1: return base.ToString() + "." + al_Exceptions[0].ToString();
				default: return base.ToString()
						+ "." + al_Exceptions.Count.ToString(CultureInfo.InvariantCulture)
						+ " exceptions";
			}
		}
		public override void Dispose()
		{
			if (Disposed) return;
			al_Exceptions.Clear();
			ExceptionInvoker_RemoveAll();
			base.Dispose();
		}

		#endregion
	}
}
