using System;
using System.Collections.Generic;

namespace Basics
{
	/// <summary>
	/// organizes undo and redo
	/// </summary>
	public class UndoRedoBuffer : UndoRedoBuffer<object>
	{
		public UndoRedoBuffer() : base() { }

		public UndoRedoBuffer(int LengthMax) : base(LengthMax) { }
	}

	/// <summary>
	/// organizes undo and redo
	/// </summary>
	public class UndoRedoBuffer<T>
	{
		/// <summary>
		/// Returned by Undo and Redo when no step is possible, and by Last on an empty buffer.
		/// </summary>
		private static T Null = Default<T>.Value;

		private int LengthMax_ = 1024;
		private List<T> lst = new List<T>();
		/// <summary>
		/// Index 0 is the newest entry, and higher indices are older. -1 means empty.
		/// </summary>
		private int idx_current = -1;

		public UndoRedoBuffer() { }
		/// <summary>
		/// Clamped to at least 1, so Add always keeps the new entry.
		/// </summary>
		public UndoRedoBuffer(int LengthMax) { LengthMax_ = Math.Max(1, LengthMax); }

		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Keys become prefix_1..prefix_3, which SetObjectData must read back with the same
			// names and types.
			prefix = prefix + "_";
			info.AddValue(prefix + "1", lst.ToArray());
			info.AddValue(prefix + "2", idx_current);
			info.AddValue(prefix + "3", LengthMax_);
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix = prefix + "_";
			lst = new List<T>(info.GetValue(prefix + "1", typeof(T[])) as T[]);
			idx_current = info.GetInt32(prefix + "2");
			LengthMax_ = info.GetInt32(prefix + "3");
		}

		/// <summary>
		/// adds a new entry, the current index is set to zero
		/// </summary>
		/// <param name="Object">the object to be added to the buffer</param>
		public void Add(T Object)
		{
			// Entries newer than the current one are dropped. Example: [C,B,A] at index 1, Add(D)
			// gives [D,B,A] at index 0.
			if (idx_current > 0) lst.RemoveRange(0, idx_current);
			lst.Insert(0, Object);
			idx_current = 0;
			// Trimming only happens here, so lowering LengthMax takes effect on the next Add.
			if (lst.Count > LengthMax) lst.RemoveRange(LengthMax, lst.Count - LengthMax);

			if (BufferChanged != null) BufferChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// clears the buffer
		/// </summary>
		public void Clear()
		{
			// An already empty buffer raises no BufferChanged.
			if (lst.Count == 0) return;
			lst.Clear();
			idx_current = -1;
			if (BufferChanged != null) BufferChanged(this, EventArgs.Empty);
		}

		public event EventHandler BufferChanged;

		/// <summary>
		/// undo everything available 
		/// </summary>
		public T UndoAll() { return Undo(Length_Undo); }
		/// <summary>
		/// redo everything available 
		/// </summary>
		public T RedoAll() { return Redo(Length_Redo); }
		/// <summary>
		/// undo current buffer entry
		/// </summary>
		public T Undo() { if (CanUndo) try { return lst[++idx_current]; } finally { if (BufferChanged != null) BufferChanged(this, EventArgs.Empty); } return Null; }
		/// <summary>
		/// undo 
		/// </summary>
		/// <param name="steps">number of steps to go back in time</param>
		public T Undo(int steps) { if (CanUndoMultiple(steps)) try { idx_current += steps; return lst[idx_current]; } finally { if (BufferChanged != null) BufferChanged(this, EventArgs.Empty); } return Null; }
		/// <summary>
		/// redo current buffer entry
		/// </summary>
		public T Redo() { if (CanRedo) try { return lst[--idx_current]; } finally { if (BufferChanged != null) BufferChanged(this, EventArgs.Empty); } return Null; }
		/// <summary>
		/// redo
		/// </summary>
		public T Redo(int steps) { if (CanRedoMultiple(steps)) try { idx_current -= steps; return lst[idx_current]; } finally { if (BufferChanged != null) BufferChanged(this, EventArgs.Empty); } return Null; }
		/// <summary>
		/// true, if the buffer can access an undo entry
		/// </summary>
		public bool CanUndo { get { return idx_current + 1 < lst.Count && idx_current + 1 >= 0; } }
		/// <summary>
		/// true, if the buffer can access an undo entry several steps back in time
		/// </summary>
		public bool CanUndoMultiple(int steps) { return idx_current + steps < lst.Count && idx_current + steps >= 0 && lst.Count > 0; }
		/// <summary>
		/// true, if the buffer can access a redo entry
		/// </summary>
		public bool CanRedo { get { return idx_current > 0 && lst.Count > 0; } }
		/// <summary>
		/// true, if the buffer can access a redo entry several steps forward in time
		/// </summary>
		public bool CanRedoMultiple(int steps) { return idx_current - steps >= 0 && idx_current - steps < lst.Count && lst.Count > 0; }
		/// <summary>
		/// the index of the current entry in the buffer
		/// </summary>
		public int Index { get { return idx_current; } }
		/// <summary>
		/// the absolute buffer size
		/// </summary>
		public int Length { get { return lst.Count; } }
		/// <summary>
		/// Unlike the constructor, this setter does not clamp.
		/// </summary>
		public int LengthMax { get { return LengthMax_; } set { LengthMax_ = value; } }

		/// <summary>
		/// Steps left towards older entries. Example: 3 entries at index 0 gives 2.
		/// </summary>
		public int Length_Undo { get { if (lst.Count == 0) return 0; return Math.Max(0, lst.Count - idx_current - 1); } }
		/// <summary>
		/// Equals the index, since every entry before it is newer.
		/// </summary>
		public int Length_Redo { get { if (lst.Count == 0) return 0; return idx_current; } }

		public T[] ToArray() { return lst.ToArray(); }

		/// <summary>
		/// last addes entry
		/// </summary>
		public T Last { get { return lst.Count > 0 ? lst[0] : Null; } }
	}
}
