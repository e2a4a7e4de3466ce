/*
 * Keeps earlier image objects so edits can be stepped back and forth. Every new image assigned
 * through the overridden BitmapManaged property pushes the previous one onto the undo list. Undo
 * and Redo move images between the two lists and assign them through Step, whose Stepping flag
 * keeps that assignment from being taken as a new edit. Current_ mirrors the last assigned image,
 * and UpdateButtons keeps the two tool-bar buttons in step with the lists and Lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Keeps the former states of the edited image and steps back (undo) and forth (redo).
    /// </summary>
    [DisplayName("Undo and redo")]
    [DisplayIconName("Undo")]
    [Description("Undo and redo modifications of the image.")]
    [ImageToolBitmapManagedProvider]
    public class BitmapManagedTool_UndoRedo : BitmapManagedToolBase, IBitmapManagedTool
    {
        /// <summary>
        /// Written first by GetObjectData; SetObjectData reads it back but does not check it.
        /// </summary>
        private const int ClassVersion = 0;

        private readonly List<BitmapManaged> UndoStack = new List<BitmapManaged>();
        private readonly List<BitmapManaged> RedoStack = new List<BitmapManaged>();
        private BitmapManaged Current_;
        private bool Stepping = false;
        /// <summary>
        /// This cap applies to the undo list; the redo list has no cap.
        /// </summary>
        private int LengthMax_ = 10;

        public BitmapManagedTool_UndoRedo() { }
        public BitmapManagedTool_UndoRedo(BitmapManagedTool_UndoRedo From) { LengthMax_ = From.LengthMax_; }

        /// <summary>
        /// Number of states kept for undo.
        /// </summary>
        public int LengthMax
        {
            get { return LengthMax_; }
            // The value is at least 1, and shrinking the cap drops the oldest entries, which sit
            // at index 0.
            set { LengthMax_ = Math.Max(1, value); while (UndoStack.Count > LengthMax_) UndoStack.RemoveAt(0); }
        }

        /// <summary>
        /// A new image (not one of undo or redo) pushes the former one onto the undo stack and
        /// clears the redo stack.
        /// </summary>
        public override BitmapManaged BitmapManaged
        {
            get { return base.BitmapManaged; }
            set
            {
                // Example with LengthMax 2 and images A, B, C, D assigned in turn: A pushes
                // nothing since Current_ is null, then the undo list grows to [A], [A, B], [A, B,
                // C] and is trimmed to [B, C]. Assigning null empties the undo list, and any new
                // image empties the redo list.
                if (!Stepping && value != Current_)
                {
                    if (Current_ != null && value != null)
                    {
                        UndoStack.Add(Current_);
                        while (UndoStack.Count > LengthMax_) UndoStack.RemoveAt(0);
                    }
                    else if (value == null) UndoStack.Clear();
                    RedoStack.Clear();
                }
                Current_ = value;
                base.BitmapManaged = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Both report false while the tool is locked, which also disables the buttons and makes
        /// Undo and Redo return at once.
        /// </summary>
        public bool UndoAvailable => UndoStack.Count > 0 && !Lock;
        public bool RedoAvailable => RedoStack.Count > 0 && !Lock;

        /// <summary>
        /// Steps back to the former image.
        /// </summary>
        public void Undo()
        {
            if (!UndoAvailable) return;
            BitmapManaged bm = UndoStack[UndoStack.Count - 1];
            UndoStack.RemoveAt(UndoStack.Count - 1);
            // The image being left goes onto the opposite list, so Redo after Undo returns to it;
            // Redo does the same with the lists swapped.
            if (Current_ != null) RedoStack.Add(Current_);
            Step(bm, "Undo");
        }

        /// <summary>
        /// Steps forth to the image undone last.
        /// </summary>
        public void Redo()
        {
            if (!RedoAvailable) return;
            BitmapManaged bm = RedoStack[RedoStack.Count - 1];
            RedoStack.RemoveAt(RedoStack.Count - 1);
            if (Current_ != null) UndoStack.Add(Current_);
            Step(bm, "Redo");
        }

        private void Step(BitmapManaged bm, string What)
        {
            // The finally block clears Stepping even if the assignment throws, so later edits are
            // still recorded.
            Stepping = true;
            try { BitmapManaged = bm; }
            finally { Stepping = false; }
            ProgressStatusRequest(What + ": " + (bm != null ? bm.Name : "none") + ".");
        }

        /// <summary>
        /// Empties both lists but keeps Current_, so the next new image still pushes the present
        /// one.
        /// </summary>
        public override void Reset()
        {
            UndoStack.Clear();
            RedoStack.Clear();
            UpdateButtons();
        }

        #region Tool strip

        /// <summary>
        /// These stay null until ToolStripBarItems creates them, hence the null checks in
        /// UpdateButtons; each call to ToolStripBarItems makes new buttons.
        /// </summary>
        private ToolStripButton tsb_Undo, tsb_Redo;

        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            tsb_Undo = new ToolStripButton(Resources.Icons.PreDef.Undo.ToBitmap(ImageSize)) { ToolTipText = "Undo last modification of the image." };
            tsb_Redo = new ToolStripButton(Resources.Icons.PreDef.Redo.ToBitmap(ImageSize)) { ToolTipText = "Redo last undone modification of the image." };
            tsb_Undo.Click += (ss, ee) => Undo();
            tsb_Redo.Click += (ss, ee) => Redo();
            UpdateButtons();
            return new ToolStripItem[] { tsb_Undo, tsb_Redo };
        }

        private void UpdateButtons()
        {
            if (tsb_Undo != null) tsb_Undo.Enabled = UndoAvailable;
            if (tsb_Redo != null) tsb_Redo.Enabled = RedoAvailable;
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), LengthMax);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0.ToString());
            // The read value goes through LengthMax, so the minimum of 1 and the trimming apply to
            // it.
            LengthMax = info.GetInt32(prefix + 1.ToString());
        }

        #endregion
    }
}
