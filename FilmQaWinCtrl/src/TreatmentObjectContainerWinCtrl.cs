/*
 * Holds one TreatmentCase and rebuilds a tab for each of its objects whenever the case is
 * replaced, saved or extended. The toolbar commands open or save the whole case, add a new object
 * of one of the listed types, or save the selected object alone. A case or file name given before
 * the control has loaded is kept in two pending fields and applied by the Load handler. Every case
 * file opened or saved goes to the front of a recent list, which is read lazily from a file beside
 * the program and written back after each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// The main window's control: shows the treatment objects of a case, one tab each, and opens,
    /// saves and extends the case. It keeps the list of the recently used case files.
    /// </summary>
    public class TreatmentObjectContainerWinCtrl : BaseControl
    {
        /// <summary>The treatment objects that can be added to a case.</summary>
        public static readonly Type[] TreatmentObjectTypes = new Type[]
        {
            typeof(TreatmentObject_ImageOnlyMultipleBitmap),
            typeof(TreatmentObject_DoseToPlanComparison),
            typeof(TreatmentObject_StarShotMultipleBitmap),
            typeof(TreatmentObject_PicketFence),
            typeof(TreatmentObject_FlatnessSymmetryMultipleBitmap),
            typeof(TreatmentObject_MultipleStripLateralCorrectionCalibration),
        };

        private readonly TabWinCtrl tb_Tabs;
        private readonly ToolStrip ts_Case;

        /// <summary>
        /// Never null: it starts as an empty case and the setter turns null into a new empty case.
        /// </summary>
        private TreatmentCase TreatmentCase_ = new TreatmentCase();
        /// <summary>
        /// Pending values that this_Load applies; when both are set, the file name wins.
        /// </summary>
        private TreatmentCase TreatmentCase_AssignAtLoad_;
        private string TreatmentCase_AssignAtLoad_FileName_;

        public TreatmentObjectContainerWinCtrl()
        {
            tb_Tabs = new TabWinCtrl { Dock = DockStyle.Fill };
            ts_Case = new ToolStrip { Dock = DockStyle.Top };
            ts_Case.Items.Add(ToolStripMenuItemNew("Open case ...", (ss, ee) => InvokeOpenCase()));
            ts_Case.Items.Add(ToolStripMenuItemNew("Save case", (ss, ee) => InvokeSaveCase(false)));
            ts_Case.Items.Add(ToolStripMenuItemNew("Save case as ...", (ss, ee) => InvokeSaveCase(true)));
            // The Add submenu gets one item per entry of TreatmentObjectTypes, labelled with the
            // type's display name; each lambda keeps its own type, so each item adds that type.
            ts_Case.Items.Add(ToolStripMenuItemNew("Add", TreatmentObjectTypes.Select(tx => (ToolStripItem)ToolStripMenuItemNew(Basics.ClassExtensions.DisplayName(tx), (ss, ee) => InvokeAddObject(tx))).ToArray()));
            ts_Case.Items.Add(ToolStripMenuItemNew("Save object as ...", (ss, ee) => InvokeSaveObject()));
            Controls_Add(tb_Tabs);
            Controls.Add(ts_Case);
            Load += this_Load;
        }

        private void this_Load(object sender, EventArgs e)
        {
            // The file name is checked first, so a pending file overrides a pending case object.
            if (TreatmentCase_AssignAtLoad_FileName_ != null)
                TreatmentCase_Access(TreatmentCase_AssignAtLoad_FileName_, this);
            else if (TreatmentCase_AssignAtLoad_ != null)
                TreatmentCase = TreatmentCase_AssignAtLoad_;
            // Both pending values are cleared so they are applied only once.
            TreatmentCase_AssignAtLoad_ = null;
            TreatmentCase_AssignAtLoad_FileName_ = null;
        }

        /// <summary>The case shown; assigning it shows one tab per treatment object.</summary>
        public TreatmentCase TreatmentCase
        {
            get { return TreatmentCase_; }
            set
            {
                if (value == null) value = new TreatmentCase();
                TreatmentCase_ = value;
                // Rebuilds every tab from the new case, so tabs of the previous case disappear.
                UpdateTabs();
            }
        }

        /// <summary>The case to show: now if the control is loaded, else when it loads.</summary>
        public TreatmentCase TreatmentCase_AssignAtLoad
        {
            set
            {
                // Before Load, the case only waits in the pending field.
                if (Loaded) TreatmentCase = value;
                else TreatmentCase_AssignAtLoad_ = value;
            }
        }

        /// <summary>The case file to open: now if the control is loaded, else when it loads.</summary>
        public string TreatmentCase_AssignAtLoad_FileName
        {
            set
            {
                if (Loaded) TreatmentCase_Access(value, this);
                else TreatmentCase_AssignAtLoad_FileName_ = value;
            }
        }

        /// <summary>
        /// Opens a case file into the container (shown when it loads) and puts it first in the
        /// recently used cases; a file that cannot be opened is reported by the container.
        /// </summary>
        public static void TreatmentCase_Access(string FileName, TreatmentObjectContainerWinCtrl Container)
        {
            // TreatmentCase.Open may throw; the catch reports it through the container, and the
            // failing file is never added to the recent list because RecentAdd runs only after a
            // successful open.
            try
            {
                TreatmentCase tc = TreatmentCase.Open(FileName);
                if (Container.Loaded) Container.TreatmentCase = tc;
                else Container.TreatmentCase_AssignAtLoad_ = tc;
                RecentAdd(FileName);
            }
            catch (Exception ex) { Container.ExceptionRequest("Unable to open treatment case '" + FileName + "'.", ex); }
        }

        private void UpdateTabs()
        {
            // Tab order follows TObjs order; InvokeSaveObject relies on this to map the selected
            // tab to its object. Each object makes its control on first access and keeps it, so
            // rebuilding tabs reuses the existing controls.
            tb_Tabs.Tabs = TreatmentCase_.TObjs.Select(tox => new TabPageWinCtrl { Text = tox.Name, ClientControl = tox.Control }).ToArray();
            // The title is the bare file name, e.g. "…/phantom.case" shows "phantom"; an unsaved
            // case shows "New case".
            Text = TreatmentCase_.FileName == null ? "New case" : Path.GetFileNameWithoutExtension(TreatmentCase_.FileName);
        }

        private void InvokeOpenCase()
        {
            // The dialog starts in the last case directory, and a successful pick stores the new
            // directory for next time.
            using (OpenFileDialog ofd = new OpenFileDialog { InitialDirectory = FileDialogsFilmQa.PathManagerTreatmentCase.Directory, Filter = FileDialogsFilmQa.PathManagerTreatmentCase.Filter })
            {
                if (ofd.ShowDialog() != DialogResult.OK) return;
                FileDialogsFilmQa.PathManagerTreatmentCase.Directory = Path.GetDirectoryName(ofd.FileName);
                TreatmentCase_Access(ofd.FileName, this);
            }
        }

        private void InvokeSaveCase(bool AskFileName)
        {
            string fn = TreatmentCase_.FileName;
            // Plain "Save case" asks for a name only when the case has never had a file;
            // cancelling the dialog returns without saving.
            if (AskFileName || fn == null)
                using (SaveFileDialog sfd = new SaveFileDialog { InitialDirectory = FileDialogsFilmQa.PathManagerTreatmentCase.Directory, Filter = FileDialogsFilmQa.PathManagerTreatmentCase.Filter, DefaultExt = FileDialogsFilmQa.PathManagerTreatmentCase.Ext })
                {
                    if (sfd.ShowDialog() != DialogResult.OK) return;
                    fn = sfd.FileName;
                    FileDialogsFilmQa.PathManagerTreatmentCase.Directory = Path.GetDirectoryName(fn);
                }
            try
            {
                TreatmentCase_.Save(fn);
                RecentAdd(fn);
                // Refreshes the window title from the case's file name after saving.
                UpdateTabs();
            }
            catch (Exception ex) { ExceptionRequest("Unable to save treatment case '" + fn + "'.", ex); }
        }

        private void InvokeAddObject(Type TObjType)
        {
            try
            {
                TreatmentCase_.TObjAdd(TObjType);
                UpdateTabs();
                // A new object is appended to TObjs, so its tab is the last one and gets selected.
                tb_Tabs.SelectedIndex = tb_Tabs.Tabs.Length - 1;
            }
            catch (Exception ex) { ExceptionRequest("Unable to add '" + Basics.ClassExtensions.DisplayName(TObjType) + "'.", ex); }
        }

        private void InvokeSaveObject()
        {
            int i = tb_Tabs.SelectedIndex;
            ITreatmentObject[] tos = TreatmentCase_.TObjs;
            // With no tab selected (-1) or an index past the objects, nothing is saved.
            if (i < 0 || i >= tos.Length) return;
            // The object's name is offered as the default file name.
            using (SaveFileDialog sfd = new SaveFileDialog { InitialDirectory = FileDialogsFilmQa.PathManagerTreatmentObject.Directory, Filter = FileDialogsFilmQa.PathManagerTreatmentObject.Filter, DefaultExt = FileDialogsFilmQa.PathManagerTreatmentObject.Ext, FileName = tos[i].Name })
            {
                if (sfd.ShowDialog() != DialogResult.OK) return;
                FileDialogsFilmQa.PathManagerTreatmentObject.Directory = Path.GetDirectoryName(sfd.FileName);
                try { RecurSerializable.SerializeToFile(sfd.FileName, tos[i]); }
                catch (Exception ex) { ExceptionRequest("Unable to save treatment object '" + sfd.FileName + "'.", ex); }
            }
        }

        #region recently used cases

        /// <summary>Number of case files the recent list keeps.</summary>
        public static int RecentLengthMax = 10;

        /// <summary>The file the recent list is kept in, beside the program.</summary>
        public static string RecentFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TreatmentCaseRecent.ini");

        private static List<string> Recent_;

        /// <summary>
        /// Loaded once on first use; a missing file, unreadable content, or content that is not a
        /// string array all leave the list empty, since any exception is ignored.
        /// </summary>
        private static List<string> Recent
        {
            get
            {
                if (Recent_ == null)
                {
                    Recent_ = new List<string>();
                    try
                    {
                        if (File.Exists(RecentFileName))
                            Recent_.AddRange(RecurSerializable.DeserializeFromFile(RecentFileName) as string[] ?? new string[0]);
                    }
                    catch { }
                }
                return Recent_;
            }
        }

        /// <summary>Puts a case file first in the recent list and saves the list.</summary>
        public static void RecentAdd(string FileName)
        {
            // The full path lets relative and absolute names of the same file match; the
            // case-insensitive compare then removes any older entry, so each file appears once.
            FileName = Path.GetFullPath(FileName);
            Recent.RemoveAll(fx => string.Compare(fx, FileName, true) == 0);
            Recent.Insert(0, FileName);
            // Trims the tail past the limit: with RecentLengthMax 10 and 11 entries, it removes
            // the one entry at index 10.
            if (Recent.Count > RecentLengthMax) Recent.RemoveRange(RecentLengthMax, Recent.Count - RecentLengthMax);
            // A failed write is ignored; the list stays updated in memory for this session.
            try { RecurSerializable.SerializeToFile(RecentFileName, Recent.ToArray()); }
            catch { }
        }

        /// <summary>The recently used case files, newest first.</summary>
        public static string[] getMostRecentlyUsedCases()
        {
            // Returns a copy, so callers cannot change the stored list.
            return Recent.ToArray();
        }

        #endregion
    }
}
