/*
 * Shows the contents of one directory as a multi-column list: a parent or "Drives" entry first,
 * then sorted subdirectories, then sorted files. When no existing directory is set, it lists the
 * logical drives instead. Assigning Path normalizes the value, records it in the path history,
 * rebuilds the entries through UpdateData, syncs the drive combo box, points the FileSystemWatcher
 * at the directory and sets the current directory. Watcher events patch both the ed_Entries array
 * and the list box items, and they pass list box changes through InvokeSmart. Boolean flags stop
 * UpdateData, the drive combo sync and the selection handler from re-entering themselves.
 */
using System;
using System.Data;
using System.Collections.Generic;
//
using System.Drawing;
using System.Windows.Forms;
using Basics;
using Resources;
//
namespace BasicsWinCtrl
{
    using static System.Math;
    using static DrawingFormsExtensions;
    using static System.IO.Path;
    using static ClassExtensions;
    //
    public class OpenFileWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// Combined with the current path to form the parent entry. For example, "c:\a\b" gives
        /// "c:\a\b\..", and the Path setter's GetFullPath turns that into "c:\a" when the entry is
        /// opened.
        /// </summary>
        const string str_Parent = "..";
        //
        ListBox lb_Panel;
        /// <summary>
        /// Editable combo box of recently used directories, filled from PathHistory_ by
        /// PathHistory_ObjectsChanged; typing a path and pressing Return, or picking one, assigns
        /// Path.
        /// </summary>
        ComboBox cb_Path;
        /// <summary>
        /// Hosts cb_Path with ca_Buttons as its counter control; its Label shows the path text
        /// written by UpdateLabel.
        /// </summary>
        BaseControlLabelled bcl_Path;
        /// <summary>
        /// Entries in the same order as lb_Panel.Items; SelectedFiles and the MultiSimple selection
        /// rules index this array with list box indices, so both must be rebuilt or patched
        /// together.
        /// </summary>
        EntryData[] ed_Entries;
        ButtonWinCtrl bt_Refresh;
        ButtonWinCtrl bt_Root;
        ControlArrayWinCtrl ca_Buttons;
        ComboBox cb_Drives;
        /// <summary>
        /// Watches the current directory only while a non-null Path is set; its handlers keep
        /// ed_Entries and the list box in step with created, deleted and renamed entries.
        /// </summary>
        System.IO.FileSystemWatcher fsw_FileWatcher;
        //
        string Path_;
        string FileSearchPattern_;
        //
        static IconSize ComboBoxIconSize => BaseControl.ComboBoxItemIconSize;
        /// <summary>
        /// Used once, as LengthMax of PathHistory_, capping the number of recent paths offered in
        /// cb_Path.
        /// </summary>
        static int PathHistory_LengthMax = 16;
        //
        object DataLock = new object();
        bool ShowDirectories_ = true;
        bool ShowPathLabel_ = true;
        bool ShowButtonBar_ = true;
        /// <summary>
        /// Each change raises ObjectsChanged, which refills cb_Path's drop-down items.
        /// </summary>
        HistoryBuffer<string> PathHistory_ = new HistoryBuffer<string>() { LengthMax = PathHistory_LengthMax };
        /// <summary>
        /// Set while UpdateData runs; a nested call made during a rebuild returns at once instead
        /// of rebuilding again.
        /// </summary>
        bool UpdateDataActive = false;
        /// <summary>
        /// Set while the drive combo index is assigned from code, so cb_Drives_SelectedIndexChanged
        /// does not assign Path back and start a loop.
        /// </summary>
        bool AssignDriveComboBoxSelectedIndexActive = false;
        /// <summary>
        /// Set while the selection handler trims the selection, since each removal raises
        /// SelectedIndexChanged again.
        /// </summary>
        bool lb_Panel_SelectedIndexChanged_Active = false;
        //
        // Constructor
        //
        public OpenFileWinCtrl()
        {
            // Drive and Reload buttons
            cb_Drives = new ComboBox();
            // DropDownList lets the user only pick a listed drive, never type one.
            cb_Drives.DropDownStyle = ComboBoxStyle.DropDownList;
            ToolTip.SetToolTip(cb_Drives,"Drives @ '" + System.Environment.MachineName + "'");

            bt_Refresh = new ButtonWinCtrl();
            bt_Refresh.ImagePadding = ButtonImagePadding;
            bt_Refresh.PushButtonMode = true;
            bt_Refresh.Image = Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripBarIconSize);
            bt_Refresh.ToolTip_Caption = "Refresh file and directory data";

            bt_Root = new ButtonWinCtrl();
            bt_Root.ImagePadding = ButtonImagePadding;
            bt_Root.PushButtonMode = true;
            bt_Root.Image = Resources.Icons.PreDef.Root.ToBitmap(ToolStripBarIconSize);
            bt_Root.ToolTip_Caption = "Drive root file and directory data";

            // Drive combo, root button and refresh button side by side; UpdateControl gives each
            // of the three an equal slot.
            ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal,new System.Windows.Forms.Control[]{cb_Drives,bt_Root,bt_Refresh});
            ca_Buttons.SizeAutoAdapt = false;
            ca_Buttons.ControlAlignment = ContentAlignment.MiddleCenter;
            
            lb_Panel = new ListBox();
            // Entries flow into columns whose shared width is set by EntryData_Assign from the
            // widest entry text.
            lb_Panel.MultiColumn = true;
            lb_Panel.SelectionMode = SelectionMode.One;

            cb_Path = new ComboBox();
            cb_Path.DropDownStyle = ComboBoxStyle.DropDown;
            ToolTip.SetToolTip(cb_Path,"Recently used directories");

            // The path combo is the main control and the button bar is the counter control;
            // ShowButtonBar swaps the counter control in and out.
            bcl_Path = new BaseControlLabelled(cb_Path,ca_Buttons);
            bcl_Path.LabelCounterWinCtrl_AssignLabelHeight = false;
            bcl_Path.SizeAutoAdapt = true;
            //
            Controls_Add(lb_Panel);
            Controls_Add(bcl_Path);
            //
            fsw_FileWatcher = new System.IO.FileSystemWatcher();
            // Stays off until the Path setter assigns a directory, so no events arrive before
            // there are entries to patch.
            fsw_FileWatcher.EnableRaisingEvents = false;
            //
            // Event handlers
            //
            Load += new EventHandler(UpdateControl);
            SizeChanged += new EventHandler(UpdateControl);
            // All three color events lead to the same reset to the system window colors.
            ForeColorChanged += new EventHandler(UpdateColor);
            BackColorChanged += new EventHandler(UpdateColor);
            SystemColorsChanged += new EventHandler(UpdateColor);
            fsw_FileWatcher.Created += new System.IO.FileSystemEventHandler(fsw_FileWatcher_Created);
            fsw_FileWatcher.Deleted += new System.IO.FileSystemEventHandler(fsw_FileWatcher_Deleted);
            fsw_FileWatcher.Error += new System.IO.ErrorEventHandler(fsw_FileWatcher_Error);
            fsw_FileWatcher.Renamed += new System.IO.RenamedEventHandler(fsw_FileWatcher_Renamed);
            fsw_FileWatcher.Changed += new System.IO.FileSystemEventHandler(fsw_FileWatcher_Changed);

            bt_Refresh.Click += new EventHandler(bt_Refresh_Click);
            bt_Root.Click += new EventHandler(bt_Root_Click);
            cb_Drives.SelectedIndexChanged += new EventHandler(cb_Drives_SelectedIndexChanged);
            cb_Path.KeyDown += new KeyEventHandler(cb_Path_KeyDown);
            cb_Path.SelectedIndexChanged += new EventHandler(cb_Path_SelectedIndexChanged);
            lb_Panel.SelectedIndexChanged += new EventHandler(lb_Panel_SelectedIndexChanged);
            lb_Panel.DoubleClick += new EventHandler(lb_Panel_DoubleClick);
            // Keeps cb_Path's drop-down in step with the history, including the entries added by
            // the Path setter.
            PathHistory_.ObjectsChanged += new EventHandler(PathHistory_ObjectsChanged);
            //
            UpdateColor();
            // Path is still null here, so only the drive names are loaded and no drive is selected
            // yet.
            AssignDriveComboBox();
        }

        /// <summary>Serializes all important properties of this class instance.</summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix plus "_" and a number from 1 to 5; for example, prefix "ofc"
            // stores the history under "ofc_1" and the path under "ofc_5". SetObjectData reads the
            // same keys back.
            prefix += "_";

            info.AddValue(prefix + 1.ToString(),PathHistory.Objects);
            info.AddValue(prefix + 2.ToString(),ShowDirectories);
            info.AddValue(prefix + 3.ToString(),ShowPathLabel);
            info.AddValue(prefix + 4.ToString(),ShowButtonBar);
            info.AddValue(prefix + 5.ToString(),Path);
        }

        /// <summary>Deserializes all important properties of this class instance.</summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";

            // A stored value that is not a string array becomes null through the "as" cast.
            PathHistory.Objects = info.GetValue(prefix + 1.ToString(),typeof(string[])) as string[];
            ShowDirectories = info.GetBoolean(prefix + 2.ToString());
            ShowPathLabel = info.GetBoolean(prefix + 3.ToString());
            ShowButtonBar = info.GetBoolean(prefix + 4.ToString());
            // Path is restored last, so the restored ShowDirectories flag is in effect when the
            // setter rebuilds the list. The assignment also adds the path to the history that was
            // just restored.
            Path = info.GetString(prefix + 5.ToString());
        }

        /// <summary>Border style for the panel containing the directory and file list.</summary>
        public System.Windows.Forms.BorderStyle BorderStylePanel
        {
            get
            {
                return lb_Panel.BorderStyle;
            }
            set
            {
                lb_Panel.BorderStyle = value;
            }
        }

        /// <summary>Determines the SelectionMode of the panel containing the directory and file list.</summary>
        public System.Windows.Forms.SelectionMode SelectionMode
        {
            get
            {
                return lb_Panel.SelectionMode;
            }
            set
            {
                // MultiExtended is stored as MultiSimple, because the selection handler applies
                // its directory and file rules only in MultiSimple mode.
                if(value == SelectionMode.MultiExtended) value = SelectionMode.MultiSimple;
                //
                if(lb_Panel.SelectionMode == value) return;
                lb_Panel.SelectionMode = value;
                //
                SelectionModeChanged?.Invoke(this,EventArgs.Empty);
            }
        }
        public event EventHandler SelectionModeChanged;

        /// <summary>SelectedIndex is the index of the directory or file which has been selected, -1 if none selected.</summary>
        public int SelectedIndex
        {
            get
            {
                return lb_Panel.SelectedIndex;
            }
            set
            {
                lb_Panel.SelectedIndex = value;
            }
        }

        /// <summary>SelectedFile is the file path of the directory or file which has been selected, null if none selected.</summary>
        public string SelectedFile
        {
            get
            {
                lock(DataLock)
                {
                    //
                    int si = lb_Panel.SelectedIndex;
                    //
                    if(si >= 0) return (lb_Panel.Items[si] as EntryData).EntryString;
                    //
                    return null; 
                }
            }
        }

        /// <summary>SelectedIndices returns a all indices directories or files which are selected.</summary>
        public int[] SelectedIndices
        {
            get
            {
                lock(DataLock)
                {
                    ListBox.SelectedIndexCollection SelectedIndices = lb_Panel.SelectedIndices;

                    // Copies the live index collection into a plain array while the lock is held.
                    return (new int[SelectedIndices.Count]).Assign(ix => SelectedIndices[ix]);
                }
            }
            set
            {
                lock(DataLock)
                {
                    // Null is treated as an empty array, which clears the selection.
                    if(value == null) value = new int[0];
                    ListBox.SelectedIndexCollection SelectedIndices = lb_Panel.SelectedIndices;
                    //
                    if(value.Length == 0)
                    {
                        SelectedIndices.Clear();
                        return; 
                    }
                    // A single index goes through SelectedIndex, which works in every selection
                    // mode.
                    if(value.Length == 1)
                    {
                        SelectedIndex = value[0];
                        return; 
                    }
                    // Two or more indices need MultiSimple; otherwise the request is reported and
                    // the current selection stays as it is.
                    if(SelectionMode != SelectionMode.MultiSimple)
                    {
                        ExceptionRequest("OpenFileWinCtrl.set_SelectedIndices: SelectionMode = '" + SelectionMode.ToString() + "' does not allow multiple selections.");
                        return; 
                    }
                    //
                    List<int> SelectedIndexList = new List<int>(value); 
                    
                    // Walks every existing item, adding listed indices and removing the others.
                    // Indices beyond the item count are ignored, and duplicate indices have no
                    // extra effect.
                    for(int ix = 0; ix < lb_Panel.Items.Count; ix++)
                    {
                        if(SelectedIndexList.Contains(ix)) SelectedIndices.Add(ix); 
                        else SelectedIndices.Remove(ix); 
                    }
                }
            }
        }

        /// <summary>SelectedFiles returns paths of all the directories or files which are selected.</summary>
        public string[] SelectedFiles
        {
            get
            {
                ListBox.SelectedIndexCollection SelectedIndices = lb_Panel.SelectedIndices;

                // Maps each selected list box index into ed_Entries, relying on both holding the
                // entries in the same order.
                return (new string[SelectedIndices.Count]).Assign(ix => ed_Entries[SelectedIndices[ix]].EntryString);
            }
        }

        /// <summary>SelectionChanged is raised if the selection changed, either the selected index or the selected indices (multiple selection).</summary>
        public event EventHandler SelectionChanged;

        /// <summary>EntriesChanged is raised if the current directory entries changed, e.g. because of cd.. .</summary>
        public event EventHandler EntriesChanged;

        /// <summary>Entries returns directory and file entries, first the directories sorted, then the files sorted.</summary>
        public string[] Entries
        {
            get
            {
                // Order follows ed_Entries: the parent or "Drives" entry, sorted directories,
                // sorted files, then any entries appended by the watcher's Created handler.
                return ed_Entries.Convert(scx => scx.EntryString);
            }
        }

        /// <summary>Files returns the file entries, sorted.</summary>
        public string[] Files
        {
            get
            {
                // Includes files the watcher has added since the last rebuild, at the end of the
                // result.
                return ed_Entries.Filter(scx => scx.EntryType == EntryTypes.File).Convert(scx => scx.EntryString);
            }
        }

        /// <summary>Directories returns the directory entries, sorted.</summary>
        public string[] Directories
        {
            get
            {
                // When ShowDirectories is on and Path is not a root, the result also includes the
                // parent entry "...\..", because it is typed Directory.
                return ed_Entries.Filter(scx => scx.EntryType == EntryTypes.Directory).Convert(scx => scx.EntryString);
            }
        }

        /// <summary>FileSearchPattern is a search pattern such as '*.cs' to '*swap*', or null (default).</summary>
        public string FileSearchPattern
        {
            get
            {
                return FileSearchPattern_;
            }
            set
            {
                try
                {
                    // The comparison is case-sensitive, so "*.CS" after "*.cs" still rebuilds the
                    // list.
                    if(FileSearchPattern_ == value) return;
                    FileSearchPattern_ = value;
                    //
                    UpdateData();
                    //
                    FileSearchPatternChanged?.Invoke(this,EventArgs.Empty);

                }
                catch(Exception ex)
                {
                    ExceptionRequest("OpenFileWinCtrl.set_FileSearchPattern: Exception assigning file search pattern.",ex);
                }
            }
        }
        public event EventHandler FileSearchPatternChanged;

        /// <summary>Path is the path to the visible directories and files.</summary>
        public string Path
        {
            get
            {
                return Path_;
            }
            set
            {
                try
                {
                    // The raw value is compared case-insensitively before GetFullPath runs.
                    // Assigning "C:\Temp" while "c:\temp" is shown therefore changes nothing, and
                    // nothing is raised.
                    if(value != null && Path_ != null && Path_.ToLower() == value.ToLower()) return;
                    if(value == null && Path_ == null) return;
                    //
                    Path_ = value;

                    // The watcher is switched off before the path changes, and it is switched back
                    // on below only for a non-null path. Assigning null therefore leaves it off.
                    fsw_FileWatcher.EnableRaisingEvents = false;

                    // Path
                    if(Path_ != null)
                    {
                        // Relative input resolves against the current directory, which this setter
                        // itself updates, and ".." segments collapse. For example, "c:\a\b\.."
                        // becomes "c:\a".
                        Path_ = System.IO.Path.GetFullPath(Path_);
                        PathHistory_.Add(Path_);
                        // The root button is disabled at a root. For example, "c:\" equals
                        // GetPathRoot("c:\"), but "c:\a" does not.
                        bt_Root.Enabled = Path_ != System.IO.Path.GetPathRoot(Path_);
                        cb_Path.Text = string.Empty;
                    }
                    //
                    UpdateData();
                    //
                    AssignDriveComboBoxSelectedIndex();
                    //
                    if(Path_ != null)
                    {
                        // The watcher path is assigned only after the rebuild, so its events patch
                        // entries that already exist.
                        fsw_FileWatcher.Path = Path_;
                        fsw_FileWatcher.EnableRaisingEvents = true;
                        //
                        Environment.CurrentDirectory = Path_;
                    }
                    //
                    PathChanged?.Invoke(this,EventArgs.Empty);

                }
                catch(Exception ex)
                {
                    ExceptionRequest("OpenFileWinCtrl.set_Path: Exception assigning path.",ex);
                }
            }
        }
        public event EventHandler PathChanged;

        /// <summary>PathHistory is the history of all entered or changed paths.</summary>
        public HistoryBuffer<string> PathHistory
        {
            get
            {
                return PathHistory_;
            }
        }

        /// <summary>ShowDirectories determines if directories are shown.</summary>
        public bool ShowDirectories
        {
            get
            {
                return ShowDirectories_;
            }
            set
            {
                try
                {
                    if(ShowDirectories_ == value) return;
                    ShowDirectories_ = value;

                    UpdateData();

                    ShowDirectoriesChanged?.Invoke(this,EventArgs.Empty);

                }
                catch(Exception ex)
                {
                    ExceptionRequest("OpenFileWinCtrl.set_ShowDirectories: Exception assigning ShowDirectories = " + value.ToString() + ".",ex);
                }
            }
        }
        public event EventHandler ShowDirectoriesChanged;

        /// <summary>ShowButtonBar determines if the row of buttons and drives list is shown.</summary>
        public bool ShowButtonBar
        {
            get
            {
                return ShowButtonBar_;
            }
            set
            {
                try
                {
                    if(ShowButtonBar_ == value) return;
                    ShowButtonBar_ = value;
                    
                    // Assigning null as counter control removes the drive combo and buttons from
                    // the path row.
                    if(ShowButtonBar_) bcl_Path.LabelCounterControl = ca_Buttons;
                    else bcl_Path.LabelCounterControl = null;

                    ShowButtonBarChanged?.Invoke(this,EventArgs.Empty);

                }
                catch(Exception ex)
                {
                    ExceptionRequest("OpenFileWinCtrl.set_ShowShowButtonBar: Exception assigning ShowButtonBar = " + value.ToString() + ".",ex);
                }
            }
        }
        public event EventHandler ShowButtonBarChanged;

        /// <summary>ShowPathLabel shows the label at the bottom of the control containing the path string.</summary>
        public bool ShowPathLabel
        {
            get
            {
                return ShowPathLabel_;
            }
            set
            {
                try
                {
                    if(ShowPathLabel_ == value) return;
                    ShowPathLabel_ = value;
                    
                    // Hiding blanks the label text; showing rebuilds it from the current Path and
                    // pattern.
                    if(ShowPathLabel_) UpdateLabel(); 
                    else bcl_Path.Label.Text = string.Empty;

                    ShowPathLabelChanged?.Invoke(this,EventArgs.Empty);

                }
                catch(Exception ex)
                {
                    ExceptionRequest("OpenFileWinCtrl.set_ShowPathLabel_: Exception assigning ShowPathLabel = " + value.ToString() + ".",ex);
                }
            }
        }
        public event EventHandler ShowPathLabelChanged;

        /// <summary>Updates the control size and layout to accomodate for size changes.</summary>
        void UpdateControl(object ss, EventArgs ee)
        {
            // Each button slot is the toolbar icon size plus the bar's dX and dY spacing, inflated
            // by the image padding; the bar is three slots wide.
            int BmpSiz = BaseControl.ToolStripBarIconSize.ToInt();
            Size ButSiz = new Size(BmpSiz + ca_Buttons.dX,BmpSiz + ca_Buttons.dY).Inflate(ButtonImagePadding);

            cb_Drives.ItemHeight = ButSiz.Height;
            cb_Drives.Width = ButSiz.Width;
            ca_Buttons.Size = new Size(ButSiz.Width * ca_Buttons.ClientControls.Length,ButSiz.Height);
            //
            bcl_Path.Size = ClientSize;
            bcl_Path.Location = new Point(ClientRectangle.Left,ClientRectangle.Bottom - bcl_Path.Height);
            //
            lb_Panel.Size = new Size(ClientSize.Width,ClientSize.Height - bcl_Path.Height - dX);
            lb_Panel.Location = ClientRectangle.TopLeft();
        }

        void UpdateData()
        {
            // Returns when a rebuild is already running further up the call stack, so nested calls
            // do nothing.
            if(UpdateDataActive) return; 
            UpdateDataActive = true;
            //
            try
            {
            // The local copy shadows the property and is lowercased and trimmed below. Entry
            // strings built from it carry a lowercase directory prefix.
            string Path = this.Path;

            // A directory
            //
            if(!Path.IsNullOrEmpty() && System.IO.Directory.Exists(Path))
            { 
                SuspendLayout();

                // Lowercasing makes the root test below case-insensitive. For example, "C:\"
                // becomes "c:\", which equals the lowercased GetPathRoot, so IsDrive is true.
                Path = Path.ToLower().Trim();
                //
                string[] Files = FileSearchPattern == null ? System.IO.Directory.GetFiles(Path) : System.IO.Directory.GetFiles(Path,FileSearchPattern);
                string[] Dirs = ShowDirectories ? System.IO.Directory.GetDirectories(Path) : new string[0];

                Files = Files.Sort();
                Dirs = Dirs.Sort();

                bool IsDrive = GetPathRoot(Path).ToLower() == Path;
                // One extra slot holds the parent or "Drives" entry when directories are shown.
                // For example, 3 directories and 5 files give 9 entries, or 5 without directories.
                int LengthNew = Dirs.Length + Files.Length + (ShowDirectories ? 1 : 0);
                // When the count is unchanged, the existing EntryData objects are reused and only
                // overwritten, and they are loaded into the list box again below.
                bool UpdateEntryData = ed_Entries == null || !(ed_Entries.Length == LengthNew);
                //
                if(UpdateEntryData) 
                { 
                    // Clears the list box before the array is replaced, so no item refers to the
                    // old array.
                    EntryData_Remove(); 
                    ed_Entries = (new EntryData[LengthNew]).Assign(ix => new EntryData() { Index = ix }); 
                }
                //
                int ix_Entry = 0;
                //
                if(ShowDirectories)
                {
                    // At a drive root there is no parent, so the first entry is a "Drives" entry;
                    // double-clicking it assigns a null Path and shows the drive list.
                    if(IsDrive)
                    {
                        // EntryType is always assigned before EntryString, because the EntryString
                        // setter derives Text from the type in effect at that moment.
                        ed_Entries[ix_Entry].EntryType = EntryTypes.Drives;
                        ed_Entries[ix_Entry].EntryString = String.Empty;
                        ix_Entry++;
                    } 
                    else
                    {
                        ed_Entries[ix_Entry].EntryType = EntryTypes.Directory;
                        ed_Entries[ix_Entry].EntryString = System.IO.Path.Combine(Path,str_Parent);
                        // Text is set explicitly because a reused entry that already held this
                        // EntryString skips the setter. The label would otherwise stay whatever it
                        // was before.
                        ed_Entries[ix_Entry].Text = EntryData.DirectoryToText(str_Parent);
                        ix_Entry++;
                    }
                };
                //
                for(int f = 0; f < Dirs.Length; f++)
                {
                    ed_Entries[ix_Entry].EntryType = EntryTypes.Directory;
                    ed_Entries[ix_Entry].EntryString = Dirs[f];
                    ix_Entry++;
                }

                for(int f = 0; f < Files.Length; f++)
                {
                    ed_Entries[ix_Entry].EntryType = EntryTypes.File;
                    ed_Entries[ix_Entry].EntryString = Files[f];
                    ix_Entry++;
                }

                // Reused entries were updated in place, so the list box items are reloaded to
                // refresh their displayed text and the column width.
                if(!UpdateEntryData) EntryData_Remove();
                // Sets the column width from the current texts, then adds the entries as list box
                // items.
                EntryData_Assign();
            }
            // List drives
            else
            {
                // For example, "C:\" becomes an entry whose EntryString the setter stores as "C:",
                // with "C:" as its text.
                string[] Drives = System.IO.Directory.GetLogicalDrives();

                EntryData_Remove();
                // The object initializer assigns EntryType before EntryString, so the setter
                // already formats each entry as a drive.
                ed_Entries = (new EntryData[Drives.Length]).Assign(ix => new EntryData() { Index = ix, EntryType = EntryTypes.Drive, EntryString = Drives[ix] });
                EntryData_Assign();
            }
            //
            ResumeLayout();
            //
            UpdateLabel();
            //
            EntriesChanged?.Invoke(this,EventArgs.Empty);

            }
            catch(Exception ex)
            {
                // Reports with Path_ because the local copy above may be lowercased or out of
                // scope.
                ExceptionRequest("OpenFileWinCtrl.UpdateData: Exception updating path '" + Path_ + "' file data.", ex);
            }
            finally
            {
                // Cleared in finally, so a failed rebuild does not block later ones.
                UpdateDataActive = false; 
            }
        }

        // Update methods
        //
        void UpdateLabel()
        {
            if(ShowPathLabel)
            {
                // Path and pattern are copied to locals before being handed to InvokeSmart, so the
                // lambda uses the values read here.
                string Path = this.Path;
                string FileSearchPattern = this.FileSearchPattern;

                // With no path, the label shows the machine name. Otherwise it shows the path
                // followed by the pattern; the backslash between them passes through If with the
                // condition that the path does not already end in one.
                InvokeSmart((ss, ee) => bcl_Path.Label.Text = Path.IsNullOrTrimmedEmpty() ? 
                                                       System.Environment.MachineName : 
                                                       Path + (FileSearchPattern.IsNullOrTrimmedEmpty() ? 
                                                                  string.Empty : 
                                                              ("\\").If(!Path.EndsWith("\\")) + FileSearchPattern)); 
            }
        }

        void AssignDriveComboBox()
        {
            try
            {
            // Combo items are display names such as "C:", taken from the logical drive roots
            // through DriveToText.
            string[] Drives = System.IO.Directory.GetLogicalDrives().Convert(sx => EntryData.DriveToText(sx)); 
            //
            cb_Drives.Items.Clear();
            cb_Drives.Items.AddRange(Drives);
            //
            AssignDriveComboBoxSelectedIndex();
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.AssignDriveComboBox: Exception assigning drive data.",ex);
            }
        }
        
        void AssignDriveComboBoxSelectedIndex()
        {
            // Also read by cb_Drives_SelectedIndexChanged, so selecting a drive from code is not
            // taken as a user choice that assigns Path.
            if(AssignDriveComboBoxSelectedIndexActive) return;
            AssignDriveComboBoxSelectedIndexActive = true;
            //
            try
            {
            string Path = this.Path;

            // Drive
            if(!Path.IsNullOrTrimmedEmpty()) cb_Drives.SelectedIndex = cb_Drives.Items.ToArray<string>().IndexOfFirst(sx => Path.StartsWith(sx,true,System.Globalization.CultureInfo.InvariantCulture));

            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.AssignDriveComboBox: Exception assigning drive data.",ex);
            }
            finally
            {
                AssignDriveComboBoxSelectedIndexActive = false; 
            }
        }

        void UpdateColor()
        {
            // Always uses the system window colors, whatever ForeColor and BackColor hold, so
            // every color event resets the list to them.
            lb_Panel.BackColor = SystemColors.Window;
            lb_Panel.ForeColor = SystemColors.WindowText;
        }

        void UpdateColor(object sender,EventArgs args)
        {
            UpdateColor();
        }

        // ListBox control manipulation methods
        //
        void EntryData_Remove()
        {
            lock(DataLock)
            {
                lb_Panel.Items.Clear();
            }
        }

        void EntryData_Assign()
        {
            // Clears child controls of the list box; its items are cleared separately by
            // EntryData_Remove.
            lb_Panel.Controls.Clear();
            System.Drawing.Graphics Graphics = BaseControl.Graphics;

            // Every column gets the width of the widest entry text plus the width of "[]" plus 8
            // pixels, so the widest text fits with a margin.
            lb_Panel.ColumnWidth = (Graphics.MeasureStringMax(ed_Entries.Convert(edx => edx.Text),lb_Panel.Font).Width + Graphics.MeasureString("[]",lb_Panel.Font).Width).ToIntMax() + 8;

            // The list box displays each EntryData through its ToString, which returns Text.
            lb_Panel.Items.AddRange(ed_Entries);
        }

        
        // Events
        //
        void bt_Refresh_Click(object sender,EventArgs e)
        {
            try
            {
                // Status messages go out before and after the rebuild, so a slow directory read
                // shows as in progress.
                ProgressStatusRequest("Reading '" + Path + "'.");
                //
                UpdateData();
                //
                ProgressStatusRequest("'" + Path + "' data rebuilt.");

            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.bt_Refresh_Click: Exception refreshing path '" + Path + "'.",ex);
            }
        }

        void bt_Root_Click(object sender,EventArgs e)
        {
            try
            {
                // With a null Path, GetPathRoot returns null, the comparison below is equal, and
                // nothing happens.
                string Path0 = System.IO.Path.GetPathRoot(Path);

                if(Path0 != Path) 
                { 
                    string Path_Prev = Path.Count('\\') > 1 ? Path.Substring(0,Path.IndexOf('\\',3)) : Path;
                    //
                    Path = Path0; 
                }

            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.bt_Root_Click: Exception reading root of path '" + Path + "'.",ex);
            }
        }

        void fsw_FileWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
        }

        void fsw_FileWatcher_Renamed(object sender,System.IO.RenamedEventArgs e)
        {
            try
            {
                // A file has been renamed
                //
                EntryData ec_EntryRenamed = ed_Entries.First(ecx => string.Compare(ecx.EntryString,e.OldFullPath,true) == 0);
                    
                if(ec_EntryRenamed != null) 
                {
                    string FullPath = e.FullPath;
                    //
                    InvokeSmart((ss, ee) => { ec_EntryRenamed.EntryString = FullPath; int ix = lb_Panel.Items.IndexOf(ec_EntryRenamed); if(ix >= 0) lb_Panel.Items[ix] = ec_EntryRenamed; }); 
                }
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.fsw_FileWatcher_Renamed: Exception updating file data.", ex);
            }
        }

        void fsw_FileWatcher_Error(object sender,System.IO.ErrorEventArgs e)
        {
            // Watcher failures go through the same ExceptionRequest reporting as other failures.
            ExceptionRequest("OpenFileWinCtrl.FileSystemWatcher: Exception monitoring path '" + Path + "'.",e.GetException());
        }
    
        void fsw_FileWatcher_Deleted(object sender,System.IO.FileSystemEventArgs e)
        {
            try
            {
                // A file has been deleted
                //
                EntryData ec_EntryDel = ed_Entries.First(ecx => string.Compare(ecx.EntryString,e.FullPath,true) == 0);
                    
                // Entries not in the list, such as files hidden by the search pattern, are
                // ignored.
                if(ec_EntryDel != null) 
                {
                    // The array and the list box each drop the entry, which keeps their orders
                    // matching for index-based lookups.
                    ed_Entries = ed_Entries.Remove(ec_EntryDel); 
                    //
                    InvokeSmart((ss, ee) => lb_Panel.Items.Remove(ec_EntryDel)); 
                }
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.fsw_FileWatcher_Deleted: Exception updating file data.", ex);
            }
        }

        void fsw_FileWatcher_Created(object sender,System.IO.FileSystemEventArgs e)
        {
            try
            {
                // A new file has been added
                //
                EntryData ec_EntryNew = new EntryData() { Index = ed_Entries.Length };

                // If the entry is gone again before this call, GetAttributes throws and the catch
                // below reports it.
                System.IO.FileAttributes ea = System.IO.File.GetAttributes(e.FullPath);
                    
                ec_EntryNew.EntryType = (ea & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory ? EntryTypes.Directory : EntryTypes.File;
                // Entries hidden by ShowDirectories or FileSearchPattern are not added.
                if(ec_EntryNew.EntryType == EntryTypes.Directory ? !ShowDirectories : FileSearchPattern != null && !Array.Exists(System.IO.Directory.GetFiles(GetDirectoryName(e.FullPath),FileSearchPattern),fx => string.Compare(fx,e.FullPath,true) == 0)) return;
                ec_EntryNew.EntryString = e.FullPath;
                    
                // New entries go at the end of both the array and the list box, not into their
                // sorted place; the next rebuild sorts them in.
                ed_Entries = ed_Entries.Append(ec_EntryNew);
                    
                InvokeSmart((ss, ee) => lb_Panel.Items.Add(ec_EntryNew)); 
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.fsw_FileWatcher_Created: Exception updating file data.", ex);
            }
        }

        void cb_Drives_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores index changes made from code by AssignDriveComboBoxSelectedIndex.
            if(AssignDriveComboBoxSelectedIndexActive) return;
            //
            int Index = cb_Drives.SelectedIndex;
            //
            Path = Index >= 0 ? cb_Drives.Items[Index] as string : null; 
        }

        void cb_Path_KeyDown(object sender,KeyEventArgs e)
        {
            string Path = cb_Path.Text;

            switch(e.KeyCode)
            {
                // Only Return acts: the typed text is resolved against the current directory. For
                // example, ".." while "c:\a\b" is shown gives "c:\a". The key is marked handled
                // even when the assignment fails.
                case Keys.Return:

                try
                {
                    Path = System.IO.Path.GetFullPath(Path);
                    this.Path = Path; 
                }
                catch(Exception ex)
                {
                    ExceptionRequest("Exception assigning Path = " + Path + ", " + ex.Message,ex); 
                }

                e.Handled = true;
                break;
            }
        }

        void cb_Path_SelectedIndexChanged(object sender,EventArgs e)
        {
            string Path = cb_Path.Text; 
            
            try
            {
                // A bad entry makes GetFullPath throw, and the failure is reported without
                // changing Path.
                Path = System.IO.Path.GetFullPath(Path);
                //
                this.Path = Path;
                // The Path setter clears the combo text and rebuilds its items through the
                // history, so the chosen path is written back afterward to keep it visible.
                cb_Path.Text = Path;
            }
            catch(Exception ex)
            {
                ExceptionRequest("Exception assigning Path = " + Path + ", " + ex.Message,ex);
            }
        }

        void PathHistory_ObjectsChanged(object sender,EventArgs e)
        {
            cb_Path.Items.Clear();
            cb_Path.Items.AddRange(PathHistory.Objects);

            // Runs after the items are replaced, so the drop-down width is set for the new
            // history.
            cb_Path.DropDownWidthSetAllVisible();
        }

        void lb_Panel_DoubleClick(object sender,EventArgs e)
        {
            try
            {
                int Index = lb_Panel.SelectedIndex;

                if(Index >= 0)
                {
                    EntryData ec_Entry = lb_Panel.Items[Index] as EntryData;

                    // A directory entry, including "..", opens that directory, and the Drives
                    // entry switches to the drive list through a null Path. A drive entry opens
                    // that drive, while double-clicking a file does nothing.
                    switch(ec_Entry.EntryType)
                    {
                        case EntryTypes.Directory: Path = ec_Entry.EntryString; break;
                        case EntryTypes.Drives: Path = null; break; 
                        case EntryTypes.Drive: Path = ec_Entry.EntryString; break;
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.lb_Panel_DoubleClick: Exception handling selection changed event.",ex);
            }
        }

        void lb_Panel_SelectedIndexChanged(object sender,EventArgs e)
        {
            if(lb_Panel_SelectedIndexChanged_Active) return;
            lb_Panel_SelectedIndexChanged_Active = true;
            //
            try
            {
                // The item under the current mouse position is treated as the one just clicked.
                Point Point = lb_Panel.PointToClient(Control.MousePosition);
                ListBox.SelectedIndexCollection ix_Selected = lb_Panel.SelectedIndices;
                int HitTestIndex = lb_Panel.HitTestIndex(Point);
                

                switch(SelectionMode)
                {
                    // In None mode any selection that appears is cleared at once.
                    case SelectionMode.None: ix_Selected.Clear(); break;

                    case SelectionMode.One: 
                    SelectionChanged?.Invoke(this,EventArgs.Empty);
                    break;

                    case SelectionMode.MultiSimple: 
                    // Delete unmatching entries
                    if(HitTestIndex >= 0)
                    {
                        // Looks up the clicked item's type in ed_Entries by list box index,
                        // relying on matching order.
                        EntryData ec = ed_Entries[HitTestIndex];

                        switch(ec.EntryType)
                        {
                            case EntryTypes.Drives: 
                            // In drives only one selection allowed
                            for(int f = ix_Selected.Count - 1; f >= 0; f--)
                            {
                                if(HitTestIndex != ix_Selected[f]) ix_Selected.Remove(ix_Selected[f]);
                            }
                            break;

                            // A clicked directory deselects everything else. For example, with
                            // files 5 and 6 selected, clicking directory 2 leaves only 2.
                            case EntryTypes.Directory: 
                            // A directory can only be selected alone
                            for(int f = ix_Selected.Count - 1; f >= 0; f--)
                            {
                                if(HitTestIndex != ix_Selected[f]) ix_Selected.Remove(ix_Selected[f]);
                            }
                            break;

                            case EntryTypes.Drive: 
                            // In drives only one selection allowed
                            for(int f = ix_Selected.Count - 1; f >= 0; f--)
                            {
                                if(HitTestIndex != ix_Selected[f]) ix_Selected.Remove(ix_Selected[f]);
                            }
                            break;

                            // A clicked file deselects only directory entries, including "..". For
                            // example, with directory 2 and files 5 and 6 selected, clicking file
                            // 7 leaves 5, 6 and 7.
                            case EntryTypes.File: 
                            // Multiple files can be selected, but no directories along with them
                            for(int f = ix_Selected.Count - 1; f >= 0; f--)
                            {
                                if(HitTestIndex != ix_Selected[f] && ed_Entries[ix_Selected[f]].EntryType == EntryTypes.Directory) ix_Selected.Remove(ix_Selected[f]);
                            }
                            break;

                        }
                    }
                    //
                    SelectionChanged?.Invoke(this,EventArgs.Empty);
                    break;
                    
                    default: 
                    SelectionChanged?.Invoke(this,EventArgs.Empty);
                    break;
                }
            }
            catch(Exception ex)
            {
                ExceptionRequest("OpenFileWinCtrl.lb_Panel_SelectedIndexChanged: Exception changing selected indices.",ex);
            }
            finally
            {
                // Cleared in finally, so the handler keeps working after a failure.
                lb_Panel_SelectedIndexChanged_Active = false;
            }
        }
        
        //
        // Types
        //
        enum EntryTypes { File, Directory, Drives, Drive }

        // EntryData
        //
        class EntryData
        {
            /// <summary>
            /// Returns the last path segment in brackets: "c:\a\src" gives "[src]" and "c:\a\.."
            /// gives "[..]". A trailing separator, as in "c:\", leaves an empty segment and gives
            /// "[]", as does null or blank input.
            /// </summary>
            public static string DirectoryToText(string Dir)
            {
                if(Dir.IsNullOrTrimmedEmpty()) return "[]";
                //
                int ix = Dir.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

                if(ix >= 0) Dir = Dir.Substring(ix + 1,Dir.Length - ix - 1);

                return "[" + Dir + "]";
            }

            /// <summary>
            /// Cuts at the last separator and capitalizes, so "c:\" gives "C:"; null or blank input
            /// gives "?".
            /// </summary>
            public static string DriveToText(string Drive)
            {
                if(Drive.IsNullOrTrimmedEmpty()) return "?";
                //
                int ix = Drive.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

                if(ix >= 0) Drive = Drive.Substring(0,ix);

                return Drive.CapitalizeFirst();
            }

            string EntryString_;
            
            public EntryTypes EntryType = EntryTypes.File;
            /// <summary>
            /// Display text derived by the EntryString setter and returned by ToString for the list
            /// box.
            /// </summary>
            public string Text = String.Empty;
            public int Index = -1;

            public string EntryString 
            { 
                get
                {
                    return EntryString_;
                }
                set
                {
                    // An unchanged value returns early, so Text is recomputed only when the string
                    // actually changes.
                    if(EntryString_ == value) return;
                    //
                    EntryString_ = value;

                    switch(EntryType)
                    {
                        // Files show only their file name, and directories their bracketed last
                        // segment.
                        case EntryTypes.File: Text = GetFileName(EntryString); break;
                        case EntryTypes.Directory: Text = DirectoryToText(EntryString); break;
                        case EntryTypes.Drives: Text = "Drives @ " + System.Environment.MachineName; break;
                        // For a drive, Text comes from DriveToText, and the stored string is then
                        // replaced with the first letter plus ":". For example, "c:\" is stored as
                        // "C:".
                        case EntryTypes.Drive: Text = DriveToText(EntryString); EntryString_ = (EntryString[0].ToString() + ":").CapitalizeFirst(); break;
                        default: Text = "- " + EntryString + " -"; break;
                    }
                
                    EntryStringChanged?.Invoke(this,EventArgs.Empty);
                }
            }
            public event EventHandler EntryStringChanged;

            /// <summary>
            /// The list box calls this to show each item, so items display Text rather than the
            /// full path.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }
        }
    }
}
