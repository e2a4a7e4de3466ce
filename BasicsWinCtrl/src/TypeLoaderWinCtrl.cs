/*
 * Lets a user pick assemblies, browse the exported types each one offers after a filter, and build
 * an ordered list of chosen types with editable display names. Assemblies come in through a file
 * dialog or a recent-file and directory history. The active assembly's filtered types fill the
 * left list and the chosen NamedType array fills the right one; adding, removing, clearing and
 * resetting rebuild both lists, so a type of the active assembly shows in only one of them.
 * Types_org holds clones taken whenever Types is assigned, which Reset and Cancel restore.
 * Reentrancy flags stop layout, assembly-list and name-box updates from recursing through their
 * own change events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Data;
using System.Windows.Forms;

using Basics;
using BaseControl = BasicsWinCtrl.BaseControl;

namespace BasicsWinCtrl
{
    /// <summary>
    /// User control for type selection.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    [DisplayName("Type loader")]
    public class TypeLoaderWinCtrl : BaseControl, Basics.IRecurSerializable
    {
        /// <summary>
        /// Returns the Type of each entry in order. A null array gives an empty array rather than
        /// null, so callers can loop over the result directly; a null element throws.
        /// </summary>
        public static Type[] NamedType2Type(NamedType[] NamedTypes)
        {
            if (NamedTypes == null) return new Type[] {};
            Type[] Types = new Type[NamedTypes.Length];
            for (int i = 0; i < Types.Length; i++) Types[i] = NamedTypes[i].Type;
            return Types;
        }

        /// <summary>
        /// Same projection as NamedType2Type, but for the display names.
        /// </summary>
        public static string[] NamedType2Name(NamedType[] NamedTypes)
        {
            if (NamedTypes == null) return new string[] {};
            string[] Names = new string[NamedTypes.Length];
            for (int i = 0; i < Names.Length; i++) Names[i] = NamedTypes[i].DisplayName;
            return Names;
        }

        /// <summary>
        /// Pairs two parallel arrays by index, e.g. {"A","B"} with {typeof(int), typeof(string)}
        /// gives two entries. A null in either argument yields an empty array, and unequal lengths
        /// throw instead of truncating.
        /// </summary>
        public static NamedType[] NameAndType2NamedTypes(string[] Names, Type[] Types)
        {
            if (Names == null || Types == null) return new NamedType[] {};
            if (Names.Length != Types.Length) 
                throw new Exception("TypeLoaderWinCtrl.NameAndType2NamedTypes: Array length mismatch, Names.Length = " + Names.Length.ToString() + ", Types.Length = " + Types.Length.ToString() + ".");
            NamedType[] nts = new NamedType[Names.Length];
            for (int i = 0; i < nts.Length; i++) nts[i] = new NamedType(Names[i], Types[i]);
            return nts;
        }

        /// <summary>
        /// Names each type by asking the type itself. If it has a public static method called
        /// DisplayName, the string that method returns when called with no arguments is used;
        /// otherwise the plain Type.Name is used. Unlike the converters above, a null array throws
        /// here.
        /// </summary>
        public static NamedType[] Type2NamedTypes(Type[] Types)
        {
            NamedType[] nt = new NamedType[Types.Length];
            for (int i = 0; i < nt.Length; i++)
            {
                string name;
					name = Types[i].Name;
					// Only static public members are searched, so an instance member named
					// DisplayName is ignored and the plain type name is kept.
					MethodInfo mi = Types[i].GetMethod("DisplayName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
					if (mi != null)
					{
						name = (string)mi.Invoke(null, new object[] {});
					}
                nt[i] = new NamedType(name, Types[i]);
            }
            return nt;
        }

        /// <summary>
        /// Overload whose filter accepts every exported type.
        /// </summary>
        public static NamedType[] NamedTypesFromAssembly(Assembly a)
        {
            return NamedTypesFromAssembly(a, delegate(Type t) {return true;});
        }

        /// <summary>
        /// Collects the assembly's public exported types that pass the acceptor and names each one
        /// through the NamedType(Type) constructor. A null assembly gives an empty array; the
        /// acceptor itself is called without a null check.
        /// </summary>
        public static NamedType[] NamedTypesFromAssembly(Assembly a, TypeAcceptor ta)
        {
            if (a == null) return new NamedType[] {};
            Type[] types = a.GetExportedTypes();
            ArrayList a_Types = new ArrayList();
            for (int i = 0; i < types.Length; i++)
            {
                if (ta(types[i])) a_Types.Add(new NamedType(types[i]));
            }
            // ArrayList.ToArray(Type) builds a typed array, so the as cast yields a real
            // NamedType[].
            return a_Types.ToArray(typeof(NamedType)) as NamedType[];
        }

        /// <summary>
        /// Turns CodeBase into a path and forces the extension to .dll, e.g. "C:\app\Tool.exe"
        /// becomes "C:\app\Tool.dll". This normalized path is the key Assemblies_IndexOf uses to
        /// spot an assembly that is already loaded, and a null assembly gives an empty string.
        /// </summary>
        public static string Assembly_PathOf(Assembly Assembly)
        {
			if (Assembly == null) return string.Empty;
            return Path.ChangeExtension(new Uri(Assembly.CodeBase).AbsoluteOrFilePath(), ".dll");
        }

        /// <summary>
        /// The returned filter accepts a type only if every given base type is assignable from it.
        /// Passing typeof(IDisposable) and typeof(Control) accepts only types that are both;
        /// passing nothing accepts every type.
        /// </summary>
        public static TypeAcceptor TypeAcceptorFromTypes(params Type[] BaseTypes)
        {
            return delegate(Type t) {for (int i = 0; i < BaseTypes.Length; i++) if (!BaseTypes[i].IsAssignableFrom(t)) return false; return true;};
        }

        /// <summary>
        /// Line separator used when building multi-line tooltip texts.
        /// </summary>
        private const string                            nl = "\r\n";
        private ComboBox                                cb_Library;
        private ListBox                                 lb_TypesAvailable;
        private ListBox                                 lb_TypesAssigned;
        private TextBox                                 tb_Name;
        private BaseControlLabelled                     bcl_cb_Library;
        private BaseControlLabelled                     bcl_lb_TypesAvailable;
        private BaseControlLabelled                     bcl_lb_TypesAssigned;
        private BaseControlLabelled                     bcl_tb_Name;
        private Button                                  bt_Ok;
        private Button                                  bt_Cancel;
        private Button                                  bt_Reset;
        private ButtonWinCtrl                           bt_Load;
        private ButtonWinCtrl                           bt_Add;
        private ButtonWinCtrl                           bt_Remove;
        private ButtonWinCtrl                           bt_Up;
        private ButtonWinCtrl                           bt_Down;
        private ButtonWinCtrl                           bt_TypeCollFile;
        private OpenFileDialog                          ofd_OpenFileDialog;
        private SaveFileDialog                          sfd_SaveFileDialog;
        /// <summary>
        /// Filter for exported types. The constructor assigns it through the property, which turns
        /// null into accept-all, so later code calls it without a null check.
        /// </summary>
        private TypeAcceptor                            TypeAcceptor_;
        /// <summary>
        /// Live assigned list. The buttons and menus replace it directly, which skips the snapshot
        /// and the TypesChanged event that the Types setter performs.
        /// </summary>
        private NamedType[]                             Types_ = new NamedType[] {};
        /// <summary>
        /// Clones of the list as it was last assigned through Types; Reset and Cancel restore from
        /// here.
        /// </summary>
        private NamedType[]                             Types_org = new NamedType[] {};
        /// <summary>
        /// Loaded assemblies in combo-box order; cb_Library indexes map one-to-one onto this array.
        /// </summary>
        private Assembly[]                              Assemblies_ = new Assembly[] {};
        private Assembly                                ActiveAssembly_;
        /// <summary>
        /// Most-recent-first histories of load directories and files, capped at HistoryLengthMax
        /// and persisted by GetObjectData.
        /// </summary>
        private string[]                                DirHistory = new string[] { };
        private string[]                                FileHistory = new string[] { };
        private const int                               HistoryLengthMax = 32;
        /// <summary>
        /// Reentrancy guards for UpdateControl, UpdateAssemblyList and programmatic writes to the
        /// name box.
        /// </summary>
        private bool                                    UpdateControlActive = false;
        private bool                                    UpdateAssemblyListActive = false;
        private bool                                    tb_Name_Text_Active = false;

        /// <summary>
        /// Creates a new <see cref="TypeLoaderWinCtrl"/>.
        /// </summary>
        public TypeLoaderWinCtrl() 
        {
            // The license from BaseLicenseProvider must carry this type's GUID string as its key.
            // Otherwise construction stops with an exception before any child control exists.
            if (LicenseManager.Validate(typeof(TypeLoaderWinCtrl), this).LicenseKey != typeof(TypeLoaderWinCtrl).GUID.ToString())
            {
                throw new Exception("License for '" + GetType().FullName + "' was not granted.");
            }
            // 32 + pad.Horizontal gives 38, so the icon buttons are 38 x 38 with a 3-pixel image
            // margin on each side.
            Size = new Size(350, 350);
            Padding pad = new Padding(3);
            Size sizeButton = new Size(32 + pad.Horizontal, 32 + pad.Vertical);
            cb_Library = new ComboBox();
            cb_Library.DropDownStyle = ComboBoxStyle.DropDownList;
            bcl_cb_Library = new BaseControlLabelled(cb_Library);
            bcl_cb_Library.Label.Text = "library";
            bcl_cb_Library.HeightAutoAdapt = true;
            lb_TypesAvailable = new ListBox();
            bcl_lb_TypesAvailable = new BaseControlLabelled(lb_TypesAvailable);
            bcl_lb_TypesAvailable.Label.Text = "available in library";
            bcl_lb_TypesAvailable.HeightAutoAdapt = true;
            bt_TypeCollFile = new ButtonWinCtrl(Resources.Icons.PreDef.FolderAndDisk);
            bt_TypeCollFile.ImagePadding = pad;
			bt_TypeCollFile.Size = sizeButton;
            lb_TypesAssigned = new ListBox();
            bcl_lb_TypesAssigned = new BaseControlLabelled(lb_TypesAssigned);
            bcl_lb_TypesAssigned.Label.Text = "assigned";
            bcl_lb_TypesAssigned.HeightAutoAdapt = true;
            // The collection-file button rides beside the "assigned" label and stays hidden until
            // one of the collection file dialogs is assigned, see UpdateButtonCollFileDialog.
            bcl_lb_TypesAssigned.LabelCounterControl = bt_TypeCollFile;
            bcl_lb_TypesAssigned.LabelCounterWinCtrl_AssignLabelHeight = false;
            bcl_lb_TypesAssigned.LabelCounterWinCtrl_dY = 1;
            bcl_lb_TypesAssigned.LabelCounterWinCtrl_Hide = true;
            tb_Name = new TextBox();
            tb_Name.Multiline = false;
            bcl_tb_Name = new BaseControlLabelled(tb_Name);
            bcl_tb_Name.Label.Text = "display name ";
            bcl_tb_Name.HeightAutoAdapt = true;
            bt_Ok = new Button();
            bt_Ok.Text = "OK";
            bt_Cancel = new Button();
            bt_Cancel.Text = "Cancel";
            bt_Reset = new Button();
            bt_Reset.Text = "Reset";
            bt_Load = new ButtonWinCtrl(Resources.Icons.PreDef.FolderOpen);
            bt_Load.ImagePadding = pad;
            bt_Add = new ButtonWinCtrl(Resources.Icons.PreDef.Plus);
            bt_Add.ImagePadding = pad;
			bt_Add.Size = sizeButton;
            bt_Remove = new ButtonWinCtrl(Resources.Icons.PreDef.Minus);
            bt_Remove.ImagePadding = pad;
			bt_Remove.Size = sizeButton;
            bt_Down = new ButtonWinCtrl(Resources.Icons.PreDef.ArrowDown);
            bt_Down.ImagePadding = pad;
			bt_Down.Size = sizeButton;
            bt_Up = new ButtonWinCtrl(Resources.Icons.PreDef.ArrowUp);
            bt_Up.ImagePadding = pad;
			bt_Up.Size = sizeButton;
            Controls_Add(bt_Load);
            Controls_Add(bt_Ok);
            Controls_Add(bt_Cancel);
            Controls_Add(bt_Add);
            Controls_Add(bt_Remove);
            Controls_Add(bt_Reset);
            Controls_Add(bt_Up);
            Controls_Add(bt_Down);
            Controls_Add(bcl_cb_Library);
            Controls_Add(bcl_lb_TypesAssigned);
            Controls_Add(bcl_lb_TypesAvailable);
            Controls_Add(bcl_tb_Name);
            // Size, load and font changes all end in UpdateControl, which recomputes every child's
            // size and position.
            SizeChanged += delegate(object s, EventArgs a) {UpdateControl();};
            Load += delegate(object s, EventArgs a) {UpdateControl();};
            FontChanged += delegate(object s, EventArgs a) {UpdateFont();};
            FontLabelChanged += delegate(object s, EventArgs a) {UpdateFont();};
            FontHeaderChanged += delegate(object s, EventArgs a) {UpdateFont();};
            BackColorChanged += delegate(object s, EventArgs a) {UpdateColor();};
            ForeColorChanged += delegate(object s, EventArgs a) {UpdateColor();};
            
            bt_Load.Click += delegate(object s, EventArgs e) {Assembly_Load();};

            // Reset clones each snapshot entry again, so later edits never reach Types_org. It
            // neither raises TypesChanged nor takes a new snapshot.
            bt_Reset.Click += delegate(object s, EventArgs e) 
            {
                Types_ = new NamedType[Types_org.Length]; 
                for (int i = 0; i < Types_.Length; i++) Types_[i] = Types_org[i].Clone() as NamedType;
                UpdateTypesAvailableList(); 
                UpdateTypesAssignedList(); 
                ProgressStatusRequest("Assigned types reset.");
            };
            // Cancel goes through the Types setter. Array.Clone is shallow, so Types_ receives the
            // snapshot's own entries while the setter clones them into a fresh Types_org and
            // raises TypesChanged.
            bt_Cancel.Click += delegate(object s, EventArgs e) 
            {
                Types = Types_org.Clone() as NamedType[]; 
                ProgressStatusRequest("Assigned types reset, cancelled.");
            };
            // Only reports status; owners react through the ButtonOk_Click event, which adds their
            // handlers to this same Click.
            bt_Ok.Click += delegate(object s, EventArgs e) 
            {
                ProgressStatusRequest("Oked.");
            };
            bt_Add.Click += new EventHandler(bt_Add_Click);
            bt_Remove.Click += new EventHandler(bt_Remove_Click);
            bt_Up.Click += new EventHandler(bt_Up_Click);
            bt_Down.Click += new EventHandler(bt_Down_Click);
            // Left-clicking the collection-file button pops up its context menu at the mouse
            // position shifted by ContextMenuStripOffset.
            bt_TypeCollFile.Click += delegate(object ss, EventArgs ee) {bt_TypeCollFile.ContextMenuStrip.Show(Control.MousePosition.Add(ContextMenuStripOffset));};

            lb_TypesAvailable.SelectedIndexChanged += new EventHandler(lb_TypesAvailable_SelectedIndexChanged);
            // Double-clicking a list entry moves it across, just like the Add and Remove buttons.
            lb_TypesAvailable.DoubleClick += new EventHandler(bt_Add_Click);
            lb_TypesAssigned.SelectedIndexChanged += new EventHandler(lb_TypesAssigned_SelectedIndexChanged);
            lb_TypesAssigned.DoubleClick += new EventHandler(bt_Remove_Click);
            cb_Library.SelectedIndexChanged += new EventHandler(cb_Library_SelectedIndexChanged);
            tb_Name.TextChanged += new EventHandler(tb_Name_TextChanged);

            // The library box and the Load button share one menu builder. Each menu gets an
            // opening handler that rebuilds its items every time it opens, so they reflect the
            // current state.
            bcl_cb_Library.ContextMenuStrip = ContextMenuStripNew(cb_Library_ContextMenuStrip_Opening);
            bt_Load.ContextMenuStrip = ContextMenuStripNew(cb_Library_ContextMenuStrip_Opening);
            bcl_lb_TypesAvailable.ContextMenuStrip = ContextMenuStripNew(lb_TypesAvailable_ContextMenuStrip_Opening);
            bcl_lb_TypesAssigned.ContextMenuStrip = ContextMenuStripNew(lb_TypesAssigned_ContextMenuStrip_Opening);
            bt_TypeCollFile.ContextMenuStrip = ContextMenuStripNew(bt_TypeCollFile_ContextMenuStrip_Opening);

            // Assigned through the property so null becomes accept-all and the assembly list and
            // tooltip are built.
            TypeAcceptor = null;
            DoubleBuffered = true;
            UpdateFont();
            UpdateColor();
            UpdateAssemblyList();
            // Starts with an empty read-only name box and every list button disabled, since
            // nothing is selected yet.
            tb_Name_Text_Empty();
        }

        #region **************************** Object serialization ****************************
        /// <summary>
        /// Stores only the two histories, under prefix + "_1" and prefix + "_2"; for prefix "tl"
        /// the keys are "tl_1" and "tl_2". The type list and the loaded assemblies are not
        /// persisted.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), DirHistory);
            info.AddValue(prefix + 2.ToString(), FileHistory);
        }

        /// <summary>
        /// Reads the histories back under the same keys GetObjectData wrote.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
        {
            prefix += "_";
            DirHistory			= info.GetValue(prefix + 1.ToString(), typeof(string[])) as string[];
            FileHistory			= info.GetValue(prefix + 2.ToString(), typeof(string[])) as string[];
        }
        #endregion

        public TypeAcceptor TypeAcceptor
        {
            get
            {
                return TypeAcceptor_;
            }
            set
            {
                // A null filter is replaced by one that accepts everything.
                if (value == null) value = delegate(Type type) {return true;};
                TypeAcceptor_ = value;
                // Rebuilds the combo, the available list and the tooltip count so the new filter
                // takes effect at once.
                UpdateAssemblyList();
                if (TypeAcceptorChange != null) TypeAcceptorChange(this, EventArgs.Empty);
            }
        }
        public event EventHandler TypeAcceptorChange;

        /// <summary>
        /// The setter keeps the given array itself as the live list, not a copy, and stores clones
        /// of its entries as the snapshot. Exceptions are passed to ExceptionRequest rather than
        /// thrown to the caller.
        /// </summary>
        public NamedType[] Types
        {
            get
            {
                return Types_;
            }
            set
            {
                try
                {
                    lock (this)
                    {
                        if (value == null) value = new NamedType[] {};
                        Types_ = value;
	                    Types_org = new NamedType[value.Length];
						for (int i = 0; i < Types_.Length; i++) Types_org[i] = Types_[i].Clone() as NamedType;
                        // With nothing active yet, the first type's assembly becomes active. That
                        // setter adds the assembly, rebuilds the combo and the available list
                        // before the assigned list is refreshed.
                        if (Types_.Length != 0 && ActiveAssembly == null) ActiveAssembly = Types_[0].Type.Assembly;
                        UpdateTypesAssignedList();
                        UpdateTypesAvailableList();
                        if (TypesChanged != null) TypesChanged(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionRequest("TypeLoaderWinCtrl.Types: Exception assigning type array.", ex);
                }
            }
        }
        public event EventHandler TypesChanged;

        /// <summary>
        /// Only stores the array and raises AssembliesChange. Refreshing the combo is left to
        /// callers, which call UpdateAssemblyList afterwards.
        /// </summary>
        public Assembly[] Assemblies
        {
            get
            {
                return Assemblies_;
            }
            set
            {
                try
                {
                    lock (this)
                    {
                        if (value == null) value = new Assembly[] {};
                        Assemblies_ = value;
                        if (AssembliesChange != null) AssembliesChange(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionRequest("TypeLoaderWinCtrl.Assemblies: Exception assigning assembly array.", ex);
                }
            }
        }
        public event EventHandler AssembliesChange;

        public Assembly ActiveAssembly
        {
            get
            {
                return ActiveAssembly_;
            }
            set
            {
                try
                {
                    lock (this)
                    {
                        // Null falls back to the entry assembly, which can itself be null when the
                        // process has no managed entry point.
                        if (value == null) value = Assembly.GetEntryAssembly();
                        ActiveAssembly_ = value;
                        // The assembly is appended only if its normalized path is new, and
                        // UpdateAssemblyList then selects it in the combo.
                        Assemblies_Add(ActiveAssembly_); 
                        UpdateAssemblyList();
                        if (ActiveAssemblyChange != null) ActiveAssemblyChange(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionRequest("TypeLoaderWinCtrl.ActiveAssembly: Exception assigning active assembly.", ex);
                }
            }
        }
        public event EventHandler ActiveAssemblyChange;

        /// <summary>
        /// Forwards subscriptions straight to the OK button's Click, so owner handlers run beside
        /// the internal status handler.
        /// </summary>
        public event EventHandler ButtonOk_Click
        {
            add
            {
                bt_Ok.Click += value;
            }
            remove
            {
                bt_Ok.Click -= value;
            }
        }

        /// <summary>
        /// Same forwarding for Cancel; owner handlers run beside the handler that restores the
        /// snapshot.
        /// </summary>
        public event EventHandler ButtonCancel_Click
        {
            add
            {
                bt_Cancel.Click += value;
            }
            remove
            {
                bt_Cancel.Click -= value;
            }
        }

        private void Assembly_Load()
        {
            Assembly_Load(null);
        }

        /// <summary>
        /// Shows the shared assembly dialog, records the directory and the first chosen file in the
        /// histories, and loads each selected file not already loaded. New assemblies are put in
        /// front of the existing ones, and the first newly loaded one becomes active.
        /// </summary>
        private void Assembly_Load(string InitialDirectory)
        {
            OpenFileDialog ofd = FileDialogs.AssembliesFileSelectionDialog;
            // A history menu passes a directory here; a plain load keeps whatever directory the
            // shared dialog had.
            if (InitialDirectory != null) ofd.InitialDirectory = InitialDirectory;
            // GetName().Name is the simple name without extension, so the file box is prefilled
            // with the active assembly's name.
            if (ActiveAssembly != null) ofd.FileName = Path.GetFileName(ActiveAssembly.GetName().Name);
            if (ofd.ShowDialog() != DialogResult.OK) return;
            Refresh();
            FileDialogs.PathManagerAssemblies.Directory = Path.GetDirectoryName(ofd.FileName);
            DirHistory_Add(FileDialogs.PathManagerAssemblies.Directory);
            FileHistory_Add(ofd.FileName);
            string[] Files = ofd.FileNames;
            ProgressEventArgs pea = new ProgressEventArgs("Loading...", 0, Files.Length);
			// The progress bar appears only when more than one file is selected.
			pea.UseProgressBar = Files.Length > 1;
            ProgressStatusRequest(pea);
            ArrayList a = new ArrayList();
            for (int i = 0; i < Files.Length; i++)
            {
                try
                {
                    pea.Message = "Loading assembly '" + Path.GetFileName(Files[i]) + "'.";
                    pea.Value = i + 1;
                    ProgressStatusRequest(pea);
                    // A file whose path matches a loaded assembly, compared case-insensitively
                    // after .dll normalization, is skipped without a message. A load failure is
                    // reported and the loop goes on with the next file.
                    if (Assemblies_IndexOf(Files[i]) < 0) a.Add(Assembly.LoadFile(Files[i]));
                }
                catch (Exception ex)
                {
                    ExceptionRequest("Exception loading assembly " + Files[i] + ".", ex);
                }
            }
            pea.UseProgressBar = false;
            string sAssembly = "assembly";
            if (a.Count > 1) sAssembly = "assemblies";
            // Skipped and failed files both lower the count. Picking 3 files of which 2 load gives
            // "2 of 3 assemblies loaded."
            if (a.Count < 1) pea.Message = "No assembly loaded.";
            else if (a.Count < Files.Length) pea.Message = a.Count.ToString() + " of " + Files.Length.ToString() + " " + sAssembly + " loaded.";
            else pea.Message = a.Count.ToString() + " " + sAssembly + " successfully loaded.";
            ProgressStatusRequest(pea);
            // Putting the new assemblies before the existing ones keeps a[0] a newly loaded
            // assembly for the activation below.
            a.AddRange(Assemblies);
            Assemblies = a.ToArray(typeof(Assembly)) as Assembly[];
            UpdateAssemblyList();
            // If nothing new was loaded, the active assembly stays as it was.
            if (a.Count > 0) ActiveAssembly = a[0] as Assembly;
        }

        /// <summary>
        /// Appends each assembly whose normalized path is not present yet, keeping the existing
        /// order in front.
        /// </summary>
        private void Assemblies_Add(params Assembly[] ass_new)
        {
            ArrayList a = new ArrayList(Assemblies);
			for (int i = 0; i < ass_new.Length; i++)
			{
				if (Assemblies_IndexOf(ass_new[i]) < 0) a.Add(ass_new[i]);
			}
			Assemblies = a.ToArray(typeof(Assembly)) as Assembly[];
        }

        /// <summary>
        /// Linear, case-insensitive search by normalized path; returns -1 when no loaded assembly
        /// matches.
        /// </summary>
        private int Assemblies_IndexOf(string Path)
        {
            for (int i = 0; i < Assemblies.Length; i++)
            {
                if (string.Compare(Assembly_PathOf(Assemblies[i]), Path, true) == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// Matches an assembly by its normalized path rather than by reference.
        /// </summary>
        private int Assemblies_IndexOf(Assembly ass)
        {
            return Assemblies_IndexOf(Assembly_PathOf(ass));
        }

        /// <summary>
        /// Dialog used by "Add list from file". Assigning it or the save dialog shows or hides the
        /// collection-file button, and each menu item is disabled while its dialog is null.
        /// </summary>
        public OpenFileDialog OpenCollFileDialog
        {
            get
            {
                return ofd_OpenFileDialog;
            }
            set
            {
                ofd_OpenFileDialog = value;
                UpdateButtonCollFileDialog();
            }
        }

        public SaveFileDialog SaveCollFileDialog
        {
            get
            {
                return sfd_SaveFileDialog;
            }
            set
            {
                sfd_SaveFileDialog = value;
                UpdateButtonCollFileDialog();
            }
        }

        /// <summary>
        /// Matches on Type.FullName, so same-named types from two assemblies count as one entry.
        /// Returns -1 when the type is not assigned.
        /// </summary>
        private int Types_IndexOf(Type t)
        {
            NamedType[] nts = Types;
            for (int i = 0; i < nts.Length; i++)
            {
                if (t.FullName.CompareTo(nts[i].Type.FullName) == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// Move-to-front list: an existing equal entry is removed before the new one is put at
        /// index 0, then the list is cut to 32. Adding "a" to ["b","a"] gives ["a","b"]. Null and
        /// empty input are ignored.
        /// </summary>
        private void DirHistory_Add(string Dir)
        {
            if (Dir == null) return;
            if (Dir.Length == 0) return;
            ArrayList a = new ArrayList(DirHistory);
            for (int i = 0; i < a.Count; i++)
            {
                if (Dir.CompareTo(a[i]) == 0) {a.RemoveAt(i); break;}
            }
            a.Insert(0, Dir);
            if (a.Count > HistoryLengthMax) a.RemoveRange(HistoryLengthMax, a.Count - HistoryLengthMax);
            DirHistory = a.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Same move-to-front and 32-entry cap as DirHistory_Add, for full file paths.
        /// </summary>
        private void FileHistory_Add(string FileName)
        {
            if (FileName == null) return;
            if (FileName.Length == 0) return;
            ArrayList a = new ArrayList(FileHistory);
            for (int i = 0; i < a.Count; i++)
            {
                if (FileName.CompareTo(a[i]) == 0) {a.RemoveAt(i); break;}
            }
            a.Insert(0, FileName);
            if (a.Count > HistoryLengthMax) a.RemoveRange(HistoryLengthMax, a.Count - HistoryLengthMax);
            FileHistory = a.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Gives every button the label font, then re-lays out, since the button sizes depend on
        /// the font.
        /// </summary>
        private void UpdateFont()
        {
            bt_Ok.Font = FontLabelDefault;
            bt_Cancel.Font = FontLabelDefault;
            bt_Load.Font = FontLabelDefault;
            bt_Up.Font = FontLabelDefault;
            bt_Down.Font = FontLabelDefault;
            bt_Reset.Font = FontLabelDefault;
            bt_Add.Font = FontLabelDefault;
            bt_Remove.Font = FontLabelDefault;
            UpdateControl();
        }

        /// <summary>
        /// The dialog buttons keep system colors while the Load button follows the control's own
        /// colors.
        /// </summary>
        private void UpdateColor()
        {
            bt_Ok.BackColor = System.Drawing.SystemColors.Control;
            bt_Cancel.BackColor = System.Drawing.SystemColors.Control;
            bt_Reset.BackColor = System.Drawing.SystemColors.Control;
            bt_Load.BackColor = this.BackColor;
            bt_Load.ForeColor = this.ForeColor;
            bt_Ok.ForeColor = System.Drawing.SystemColors.WindowText;
            bt_Cancel.ForeColor = System.Drawing.SystemColors.WindowText;
            bt_Reset.ForeColor = System.Drawing.SystemColors.WindowText;
        }

        /// <summary>
        /// Lays out four bands from top to bottom: the library combo with a square Load button, two
        /// equal lists with a button column between them, the name box, and OK, Reset and Cancel
        /// aligned to the right. The flag makes a nested call return at once, and finally clears it
        /// even after an exception.
        /// </summary>
        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            lock (this)
            {
                UpdateControlActive = true;
                SuspendLayout();
                try
                {
                    int Top = 0;
					int h = ClientSize.Height;
					int h_org = ClientSize.Height;
					int w = ClientSize.Width;
					int w_half = (w - dX) / 2;
					// The three dialog buttons get one common size, computed by nesting their
					// SizeDefault calls.
					Size sizeSub = bt_Ok.SizeDefault(bt_Cancel.SizeDefault(bt_Reset.SizeDefault()));
					bt_Ok.Size = sizeSub;
					bt_Cancel.Size = sizeSub;
					bt_Reset.Size = sizeSub;
					bcl_cb_Library.SuspendLayout();
					bcl_cb_Library.Width = w;
					// The Load button is made square with the labelled combo's height, then the
					// combo is narrowed by that width plus dX.
					bt_Load.Size = new Size(bcl_cb_Library.Height, bcl_cb_Library.Height);
					bcl_cb_Library.Width = w - dX - bt_Load.Width;
					bcl_cb_Library.Location = new Point(0, Top);
					bt_Load.Location = new Point(w - bt_Load.Width, bcl_cb_Library.Top);
					Top = Math.Max(bcl_cb_Library.Bottom, bt_Load.Bottom) + dY;
					// h shrinks by the button row and the name box, each with its gap, so h - Top
					// is the height left for the lists.
					h -= sizeSub.Height + dY;
					bcl_tb_Name.Width = w;
					h -= bcl_tb_Name.Height + dY;
					Size size = bt_Add.Size;
                    // Each list gets half the width left after two gaps and the button column. Its
                    // height is at least four buttons plus gaps; with dX = 5 and 38-pixel buttons,
                    // w = 350 gives lists (350 - 10 - 38) / 2 = 151 wide.
                    Size sizeQuarter = new Size((w - 2 * dX - size.Width) / 2, Math.Max(h - Top, 4 * size.Height + 4 * dY));
                    bcl_lb_TypesAvailable.Size = sizeQuarter;
                    bcl_lb_TypesAssigned.Size = sizeQuarter;
                    size = new Size(w - bcl_lb_TypesAssigned.Width - bcl_lb_TypesAvailable.Width - 2 * dX, size.Height);
                    bcl_lb_TypesAvailable.Location = new Point(0, Top);
                    bcl_lb_TypesAssigned.Location = new Point(w - lb_TypesAssigned.Width, Top);
                    // The four-button column is centred: it starts half of the spare list height
                    // below Top.
                    bt_Add.Location = new Point(bcl_lb_TypesAvailable.Right + dX, Top + (sizeQuarter.Height - 4 * (size.Height + dY)) / 2);
                    bt_Remove.Location = new Point(bcl_lb_TypesAvailable.Right + dX, bt_Add.Bottom + dY);
                    // A double gap separates Add and Remove from the reorder pair, with Down
                    // placed above Up.
                    bt_Down.Location = new Point(bcl_lb_TypesAvailable.Right + dX, bt_Remove.Bottom + 2 * dY);
                    bt_Up.Location = new Point(bcl_lb_TypesAvailable.Right + dX, bt_Down.Bottom + dY);
                    // The name box goes under the tallest of the two lists and the button column,
                    // and the dialog buttons go under it from right to left.
                    h = Math.Max(Math.Max(bcl_lb_TypesAssigned.Bottom, bcl_lb_TypesAvailable.Bottom), bt_Up.Bottom) + dY;
                    bcl_tb_Name.Location = new Point(0, h);
					h = bcl_tb_Name.Bottom + dY;
					bt_Cancel.Location = new Point(w - bt_Cancel.Width, h);
					bt_Reset.Location = new Point(bt_Cancel.Left - dX - sizeSub.Width, bt_Cancel.Top);
					bt_Ok.Location = new Point(bt_Reset.Left - dX - sizeSub.Width, bt_Reset.Top);
                    h = bt_Ok.Bottom;
                }
                catch (Exception ex)
                {
                    ExceptionRequest("TypeLoaderWinCtrl.UpdateControl: Exception updating controls Size and Location.", ex);
                }
                finally
                {
                    ResumeLayout();
                    UpdateControlActive = false;
                }
            }
        }

        /// <summary>
        /// Refills the combo with the file name of each assembly in Assemblies order, selects the
        /// active one, then refreshes the available list and the tooltip. While the flag is set,
        /// cb_Library_SelectedIndexChanged ignores the selection changes made here, and nested
        /// rebuilds return early.
        /// </summary>
        private void UpdateAssemblyList()
        {
            if (UpdateAssemblyListActive) return;
            UpdateAssemblyListActive = true;
            try
            {
                cb_Library.Items.Clear();
                for (int i = 0; i < Assemblies.Length; i++)
                {
                    cb_Library.Items.Add(Path.GetFileName(Assembly_PathOf(Assemblies[i])));
                }
                // With no active assembly the index is -1, which clears the selection.
                cb_Library.SelectedIndex = Assemblies_IndexOf(ActiveAssembly);
                UpdateTypesAvailableList();
                UpdateActiveAssembly();
            }
            finally
            {
                UpdateAssemblyListActive = false;
            }
        }

        /// <summary>
        /// Lists the active assembly's exported types that pass the filter and are not assigned
        /// yet, and keeps the old selection if that name is still there. It also rewrites both
        /// labels: with 10 accepted types of which 3 are assigned, they read "available from
        /// library (7 of 10)" and "assigned (3 of 10)".
        /// </summary>
        private void UpdateTypesAvailableList()
        {
            string SelectedItem = string.Empty;
            if (lb_TypesAvailable.SelectedIndex >= 0) SelectedItem = lb_TypesAvailable.Items[lb_TypesAvailable.SelectedIndex] as string;
            NamedType[] nt_types = new NamedType[] {};
            try
            {
                // A scan failure is reported, and the list is left empty.
                nt_types = NamedTypesFromAssembly(ActiveAssembly, TypeAcceptor);
            }
            catch (Exception ex)
            {
                ExceptionRequest("UpdateTypesAvailableList: Exception scanning assembly " + ActiveAssembly.FullName + ".", ex);
            }
            lb_TypesAvailable.Items.Clear();
            if (nt_types.Length != 0)
            {
                int index = -1;
                string name;
                for (int i = 0; i < nt_types.Length; i++)
                {
                    name = nt_types[i].Type.Name;
                    // Assigned types, matched by full name, are left out, so each type is offered
                    // in only one list.
                    if (Types_IndexOf(nt_types[i].Type) < 0)
                    {
                        lb_TypesAvailable.Items.Add(name);
                        if (SelectedItem.CompareTo(name) == 0) index = lb_TypesAvailable.Items.Count - 1;
                    }
                }
                if (index >= 0) lb_TypesAvailable.SelectedIndex = index;
                bcl_lb_TypesAvailable.Text = "available from library (" + lb_TypesAvailable.Items.Count.ToString() + " of " + nt_types.Length.ToString() + ")";
                // The assigned count here is taken against this assembly's accepted types, not
                // Types_.Length, so entries from other assemblies are not counted.
                bcl_lb_TypesAssigned.Text = "assigned (" + (nt_types.Length - lb_TypesAvailable.Items.Count).ToString() + " of " + nt_types.Length.ToString() + ")";
            }
            else
            {
                bcl_lb_TypesAvailable.Text = "available from library";
                bcl_lb_TypesAssigned.Text = "assigned";
            }
        }

        /// <summary>
        /// Rebuilds the assigned list in Types order. Entries carrying instantiation argument data
        /// get their display name appended in angle brackets, shortened by Restrict(17, 17), and
        /// the old selection is restored by matching the rebuilt text.
        /// </summary>
        private void UpdateTypesAssignedList()
        {
            string SelectedItem = string.Empty;
            if (lb_TypesAssigned.SelectedIndex >= 0) SelectedItem = lb_TypesAssigned.Items[lb_TypesAssigned.SelectedIndex] as string;
            NamedType[] nt_types = Types;
            lb_TypesAssigned.Items.Clear();
            if (nt_types.Length != 0)
            {
                int index = -1;
                string name;
                for (int i = 0; i < nt_types.Length; i++)
                {
                    name = nt_types[i].Type.Name;
                    if (nt_types[i].InstantiationArgumentData != null) name += " <" + nt_types[i].DisplayName.Restrict(17, 17) + ">";
                    lb_TypesAssigned.Items.Add(name);
                    if (SelectedItem.CompareTo(name) == 0) index = i;
                }
                if (index >= 0) lb_TypesAssigned.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Tooltip for the combo: source path, number of exported types, and how many pass the
        /// filter. TypeAcceptor is called unguarded because its setter never stores null.
        /// </summary>
        private void UpdateActiveAssembly()
        {
            if (ActiveAssembly_ != null)
            {
                Type[] types = ActiveAssembly_.GetExportedTypes();
                int count = 0;
                for (int i = 0; i < types.Length; i++)
                {
                    if (TypeAcceptor(types[i])) count++;
                }
                string text = "Assembly source: " + Assembly_PathOf(ActiveAssembly);
                text += nl + "Exported types: " + types.Length.ToString();
                text += nl + "Available types after filtering: " + count.ToString();
                ToolTip.SetToolTip(cb_Library, text);
            }
            else ToolTip.SetToolTip(cb_Library, "Select assembly to scan for types.");
        }

        /// <summary>
        /// Enables buttons from the current selections. With 3 assigned items, index 0 enables only
        /// Down and index 2 enables only Up; Add needs a selection in the available list.
        /// </summary>
        private void UpdateButtonEnabled()
        {
            int indTypesAvailable = lb_TypesAvailable.SelectedIndex;
            int indTypesAssigned = lb_TypesAssigned.SelectedIndex;
            bt_Add.Enabled = indTypesAvailable >= 0;
            bt_Remove.Enabled = indTypesAssigned >= 0;
            bt_Up.Enabled = indTypesAssigned > 0 && indTypesAssigned < lb_TypesAssigned.Items.Count;
            bt_Down.Enabled = indTypesAssigned >= 0 && indTypesAssigned < lb_TypesAssigned.Items.Count - 1;
        }

        /// <summary>
        /// The collection-file button is hidden only while both dialogs are null.
        /// </summary>
        private void UpdateButtonCollFileDialog()
        {
            bcl_lb_TypesAssigned.LabelCounterWinCtrl_Hide = ofd_OpenFileDialog == null && sfd_SaveFileDialog == null;
        }

        /// <summary>
        /// Returns to the state where no list has a selection: empty read-only name box, list
        /// buttons off.
        /// </summary>
        private void tb_Name_Text_Empty()
        {
            tb_Name.ReadOnly = true;
            tb_Name_Text = string.Empty;
            ToolTip.SetToolTip(tb_Name, "No type selected.");
            bt_Add.Enabled = false;
            bt_Remove.Enabled = false;
            bt_Up.Enabled = false;
            bt_Down.Enabled = false;
        }

        /// <summary>
        /// The flag set during the write tells tb_Name_TextChanged to ignore this change, so
        /// code-driven text is never copied back into a NamedType.
        /// </summary>
        private string tb_Name_Text
        {
            get
            {
                return tb_Name.Text;
            }
            set
            {
                if (tb_Name_Text_Active) return;
                tb_Name_Text_Active = true;
                tb_Name.Text = value;
                tb_Name_Text_Active = false;
            }
        }

        /// <summary>
        /// Rebuilt each time the menu opens: clear the list, load a list from file, save it to
        /// file. Clearing writes Types_ directly, so TypesChanged is not raised and the snapshot
        /// keeps its content.
        /// </summary>
        private void bt_TypeCollFile_ContextMenuStrip_Opening(object sender, EventArgs ea)
        {
            ToolStripItemCollection ms_items = (sender as ContextMenuStrip).Items;
            ms_items.Clear();
            ms_items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.New1.ToBitmap(ToolStripBarIconSize), "Clear assigned types list", delegate(object s, EventArgs e) 
            {
                Types_ = new NamedType[] {};
                UpdateTypesAvailableList();
                UpdateTypesAssignedList();
                ProgressStatusRequest("Assigned types list cleared.");
            }));
            ms_items.SeparatorAdd();
            ms_items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripBarIconSize), "Add list from file", delegate(object s, EventArgs e) 
            {
                OpenFileDialog ofd = ofd_OpenFileDialog;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // A deserialized NamedType[] becomes the assigned list as it is, replacing
                        // the earlier entries. A null result or an object of another type is
                        // reported instead.
                        object o = RecurSerializable.DeserializeFromFile(ofd.FileName);
                        if (o is NamedType[])
                        {
                            Types_ = o as NamedType[];
                            UpdateTypesAvailableList();
                            UpdateTypesAssignedList();
                            ProgressStatusRequest(Types_.Length.ToLongString().CapitalizeFirst() + " types list cleared.");
                        }
                        else if (o == null) ExceptionRequest("Deserialized object from '" + ofd.FileName + "' is null.");
                        else ExceptionRequest("Deserialized object from '" + ofd.FileName + "' is of the type '" + o.GetType().ToString() + "', expected type '" + typeof(NamedType[]).Name + "'.");
                    }
                    catch (Exception ex)
                    {
                        ExceptionRequest("Exception loading type array from '" + ofd.FileName + "'.", ex);
                    }
                }
            }, enabled : ofd_OpenFileDialog != null));
            ms_items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripBarIconSize), "Save list to file", delegate(object s, EventArgs e) 
            {
                SaveFileDialog sfd = sfd_SaveFileDialog;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Writes the current Types array through RecurSerializable to the chosen
                        // file; errors are reported, not thrown.
                        RecurSerializable.SerializeToFile(sfd.FileName, Types);
                    }
                    catch (Exception ex)
                    {
                        ExceptionRequest("Exception saving type array to '" + sfd.FileName + "'.", ex);
                    }
                }
            }, enabled : sfd_SaveFileDialog != null));
        }

         /// <summary>
         /// Offers "Load from file", then history submenus when DirHistory has entries, and a
         /// tooltip on/off switch. "Recently loaded" loads a file directly; "Load from directory"
         /// opens the file dialog in that directory.
         /// </summary>
         private void cb_Library_ContextMenuStrip_Opening(object sender, EventArgs ea)
        {
            ToolStripItemCollection ms_items = (sender as ContextMenuStrip).Items;
            ms_items.Clear();
            ms_items.Add(ToolStripMenuItemNew("Load from file", 
                delegate(object s, EventArgs e) {Assembly_Load();}
            ));
            if (DirHistory.Length != 0)
            {
                ToolStripMenuItem ms = ToolStripMenuItemNew("Recently loaded");
                EventHandler eh = delegate(object s, EventArgs e) 
                {
                    // The menu text is the full path. The file is loaded, made active (which adds
                    // it to Assemblies) and moved to the front of the file history; the directory
                    // history is not touched.
                    string filepath = (s as ToolStripMenuItem).Text;
                    if (File.Exists(filepath))
                    {
                        Refresh();
                        ActiveAssembly = Assembly.LoadFile(filepath);
                        FileHistory_Add(filepath);
                    }
                    else ExceptionRequest("File not found, '" + filepath + "'.");
                };
                string path = string.Empty;
                // The checked entry is the one equal to the active assembly's full path.
                if (ActiveAssembly != null) path = Path.GetFullPath(new Uri(ActiveAssembly.CodeBase).AbsoluteOrFilePath());
                for (int i = 0; i < FileHistory.Length; i++) ms.DropDownItems.Add(ToolStripMenuItemNew(FileHistory[i], eh, FileHistory[i].CompareTo(path) == 0));
                ms_items.Add(ms);
            }
            if (DirHistory.Length != 0)
            {
                ToolStripMenuItem ms = ToolStripMenuItemNew("Load from directory");
                EventHandler eh = delegate(object s, EventArgs e) 
                {
                    Assembly_Load((s as ToolStripMenuItem).Text);
                };
                string dir = string.Empty;
                // Here the checked entry is the one equal to the directory part of the active
                // assembly's CodeBase string.
                if (ActiveAssembly != null) dir = Path.GetDirectoryName(ActiveAssembly.CodeBase);
                for (int i = 0; i < DirHistory.Length; i++) ms.DropDownItems.Add(ToolStripMenuItemNew(DirHistory[i], eh, DirHistory[i].CompareTo(dir) == 0));
                ms_items.Add(ms);
            }
            ms_items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.ToolTip.ToBitmap(ToolStripBarIconSize), "Tool tip",
                delegate(object s, EventArgs e) {ToolTip_Active = !ToolTip_Active;},
                ToolTip_Active
            ));
        }

        /// <summary>
        /// Offers "Add all" only while the available list has entries, plus the tooltip switch.
        /// </summary>
        private void lb_TypesAvailable_ContextMenuStrip_Opening(object sender, EventArgs ea)
        {
            ToolStripItemCollection ms_items = (sender as ContextMenuStrip).Items;
            ms_items.Clear();
            if (lb_TypesAvailable.Items.Count > 0)
            {
                ms_items.Add(ToolStripMenuItemNew("Add all", delegate(object s, EventArgs e) 
                {
                    // Scans GetTypes, which includes non-public types, keeps those accepted by the
                    // filter and not yet assigned, and appends them in assembly order.
                    Type[] types = ActiveAssembly.GetTypes();
                    ArrayList a = new ArrayList(Types);
                    for (int j = 0; j < types.Length; j++)
                    {
                        if (TypeAcceptor(types[j]))
                        {
                            if (Types_IndexOf(types[j]) < 0) a.Add(new NamedType(types[j]));
                        }
                    }
                    Types_ = a.ToArray(typeof(NamedType)) as NamedType[];
                    UpdateTypesAvailableList(); 
                    UpdateTypesAssignedList(); 
                    UpdateButtonEnabled(); 
                    // Selecting the first assigned entry runs its selection handler, which fills
                    // the name box.
                    lb_TypesAssigned.SelectedIndex = 0; 
                    ProgressStatusRequest("All types added.");
                }));
            }
            ms_items.Add(ToolStripMenuItemNew("Tool tip",
                delegate(object s, EventArgs e) {ToolTip_Active = !ToolTip_Active;},
                ToolTip_Active
            ));
        }

        /// <summary>
        /// Offers removal of every entry (shown as "Remove" when only one is listed), moving the
        /// selected entry, jumping to its source assembly, and the tooltip switch.
        /// </summary>
        private void lb_TypesAssigned_ContextMenuStrip_Opening(object sender, EventArgs ea)
        {
            ToolStripItemCollection ms_items = (sender as ContextMenuStrip).Items;
            ms_items.Clear();
            int index = lb_TypesAssigned.SelectedIndex;
            if (lb_TypesAssigned.Items.Count > 0)
            {
                string text = "Remove all";
                if (lb_TypesAssigned.Items.Count == 1) text = "Remove";
                ms_items.Add(ToolStripMenuItemNew(text, delegate(object s, EventArgs e) 
                {
                    // Clears the whole assigned list, then selects the first available type so the
                    // name box shows something.
                    Types_ = new NamedType[] {}; 
                    UpdateTypesAvailableList(); 
                    UpdateTypesAssignedList(); 
                    UpdateButtonEnabled(); 
                    if (lb_TypesAvailable.Items.Count > 0) lb_TypesAvailable.SelectedIndex = 0; 
                    ProgressStatusRequest("All types removed.");
                }));
            }
            if (index >= 0)
            {
                // Reuses the button click handlers; the last argument enables an item only where
                // the move is possible, matching UpdateButtonEnabled.
                ms_items.Add(ToolStripMenuItemNew("Move down", new EventHandler(bt_Down_Click), false, (index < Types_.Length - 1)));
                ms_items.Add(ToolStripMenuItemNew("Move up", new EventHandler(bt_Up_Click), false, (index > 0)));
            }
            if (index >= 0)
            {
                // "Load source assembly" activates the selected type's assembly and is disabled
                // when that assembly is already active. Its tooltip shows the file and folder from
                // CodeBase.
                NamedType nt_SelectedType = Types[index];
                Assembly ass_SelectedType = nt_SelectedType.Type.Assembly;
                string assPath_SelectedType = new Uri(ass_SelectedType.CodeBase).AbsoluteOrFilePath();
                ms_items.SeparatorAdd();
                ms_items.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripBarIconSize).Overlay(Resources.Icons.PreDef.OverlaySettings.ToBitmap(ToolStripBarIconSize)), "Load source assembly", 
                    delegate(object s, EventArgs e) {ActiveAssembly = ass_SelectedType;}, enabled : ass_SelectedType != ActiveAssembly_,
                    toolTipText : "File: " + Path.GetFileName(assPath_SelectedType) + "\nLocation: " + Path.GetDirectoryName(assPath_SelectedType)
                ));
            }
            ms_items.Add(ToolStripMenuItemNew("Tool tip",
                delegate(object s, EventArgs e) {ToolTip_Active = !ToolTip_Active;},
                ToolTip_Active
            ));
        }

        /// <summary>
        /// An assigned selection makes the name box editable, shows the type's details as tooltips
        /// and clears the available selection, so only one list is selected at a time. The
        /// resulting -1 event on the other list does not empty the name box, because this list
        /// still has a selection.
        /// </summary>
        private void lb_TypesAssigned_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lb_TypesAssigned.SelectedIndex;
            if (index < 0) 
            {
                if (lb_TypesAvailable.SelectedIndex < 0) tb_Name_Text_Empty();
                ToolTip.SetToolTip(lb_TypesAssigned, "Select type to make an assignment.");
            }
            else
            {
                // The list index addresses Types_ directly; this holds because the list is always
                // rebuilt from Types in the same order.
                NamedType nt = Types_[index];
                tb_Name_Text = nt.DisplayName;
                tb_Name.ReadOnly = false;
                bcl_tb_Name.Text = "display name of '" + nt.Type.Name + "'";
                string text = "Status: assigned" 
                    + nl + "Type name: '" + nt.Type.Name 
                    + "'" + nl + "Display name: " + nt.DisplayName
                    + nl + "Description: " + nt.Type.Description()
                    + nl + "Full name: " + nt.Type.FullName
                    + nl + "Source assembly: " + Assembly_PathOf(nt.Type.Assembly);
                ToolTip.SetToolTip(tb_Name, text);
                ToolTip.SetToolTip(lb_TypesAssigned, text);
                UpdateButtonEnabled();
                lb_TypesAvailable.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// An available selection looks the type up in the active assembly, shows its default
        /// display name read-only, enables only Add, and clears the assigned selection.
        /// </summary>
        private void lb_TypesAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lb_TypesAvailable.SelectedIndex;
            if (index < 0) 
            {
                if (lb_TypesAssigned.SelectedIndex < 0) tb_Name_Text_Empty();
                ToolTip.SetToolTip(lb_TypesAvailable, "Select type to make an assignment.");
            }
            else
            {
                string s = lb_TypesAvailable.Items[index] as string;
                Type[] types = ActiveAssembly.GetTypes();
                NamedType nt = null;
                for (int i = 0; i < types.Length; i++)
                {
                    // The match is on the simple name, so when two namespaces share a type name
                    // the first one found is used.
                    if (s.CompareTo(types[i].Name) == 0) {nt = new NamedType(types[i]); break;}
                }
                tb_Name.ReadOnly = true;
                tb_Name_Text = nt.DisplayName;
                bcl_tb_Name.Text = "display name of '" + nt.Type.Name + "'";
                string text = "Status: available" 
                    + nl + "Type name: '" + nt.Type.Name 
                    + "'" + nl + "Description: '" + nt.Type.Description()
                    + "'" + nl + "Full name: " + nt.Type.FullName
                    + nl + "Source assembly: " + Assembly_PathOf(nt.Type.Assembly);
                ToolTip.SetToolTip(tb_Name, text);
                ToolTip.SetToolTip(lb_TypesAvailable, text);
                bt_Add.Enabled = true;
                bt_Remove.Enabled = false;
                bt_Up.Enabled = false;
                bt_Down.Enabled = false;
                lb_TypesAssigned.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Drops the selected entry and rebuilds both lists. If the type reappears in the available
        /// list it is selected there; otherwise the neighbour in the assigned list is. Removing
        /// index 2 of 3 selects Math.Min(2, 1) = 1, and an emptied list gets -1, meaning no
        /// selection.
        /// </summary>
        private void bt_Remove_Click(object sender, EventArgs e)
        {
            int index = lb_TypesAssigned.SelectedIndex;
            if (index < 0)
            {
                ExceptionRequest("TypeLoaderWinCtrl.bt_Remove_Click: No type selected.");
                return;
            }
            Type t = Types_[index].Type;
            ArrayList a = new ArrayList(Types);
            a.RemoveAt(index);
            Types_ = a.ToArray(typeof(NamedType)) as NamedType[];
            UpdateTypesAvailableList();
            UpdateTypesAssignedList();
            UpdateButtonEnabled();
            for (int i = 0; i < lb_TypesAvailable.Items.Count; i++)
            {
                if (t.Name.CompareTo(lb_TypesAvailable.Items[i]) == 0)
                {
                    lb_TypesAvailable.SelectedIndex = i;
                    return;
                }
            }
            lb_TypesAssigned.SelectedIndex = Math.Min(index, lb_TypesAssigned.Items.Count - 1);
        }

        /// <summary>
        /// Resolves the selected name to a Type the same way the selection handler does, appends a
        /// new NamedType, and selects it in the assigned list by full name.
        /// </summary>
        private void bt_Add_Click(object sender, EventArgs e)
        {
            int index = lb_TypesAvailable.SelectedIndex;
            if (index < 0)
            {
                ExceptionRequest("TypeLoaderWinCtrl.bt_Add_Click: No type selected.");
                return;
            }
            string s = lb_TypesAvailable.Items[index] as string;
            Type[] types = ActiveAssembly.GetTypes();
            NamedType nt = null;
            for (int i = 0; i < types.Length; i++)
            {
                if (s.CompareTo(types[i].Name) == 0) {nt = new NamedType(types[i]); break;}
            }
            ArrayList a = new ArrayList(Types);
            a.Add(nt);
            Types_ = a.ToArray(typeof(NamedType)) as NamedType[];
            UpdateTypesAvailableList();
            UpdateTypesAssignedList();
            UpdateButtonEnabled();
            lb_TypesAssigned.SelectedIndex = Types_IndexOf(nt.Type);
            ProgressStatusRequest("'" + nt.Type.Name + "' added.");
        }

        /// <summary>
        /// Moves the entry one place up by removing and reinserting it, then keeps the selection on
        /// it by full name. The reported position is zero-based: moving index 3 reports position 2.
        /// The available list is unaffected, so it is not rebuilt.
        /// </summary>
        private void bt_Up_Click(object sender, EventArgs e)
        {
            int index = lb_TypesAssigned.SelectedIndex;
            if (index < 1) return;
            NamedType[] c = Types_;
            NamedType t = c[index];
            ArrayList a = new ArrayList(c);
            a.RemoveAt(index);
            a.Insert(index - 1, t);
            Types_ = a.ToArray(typeof(NamedType)) as NamedType[];
            UpdateTypesAssignedList();
            UpdateButtonEnabled();
            lb_TypesAssigned.SelectedIndex = Types_IndexOf(t.Type);
            ProgressStatusRequest("'" + t.Type.Name + "' moved to position " + (index - 1).ToString() + ".");
        }

        private void bt_Down_Click(object sender, EventArgs e)
        {
            int index = lb_TypesAssigned.SelectedIndex;
            // The last entry, index > Length - 2, cannot move down; an empty selection returns
            // too.
            if (index < 0 || index > Types_.Length - 2) return;
            NamedType[] c = Types_;
            NamedType t = c[index];
            ArrayList a = new ArrayList(c);
            a.RemoveAt(index);
            a.Insert(index + 1, t);
            Types_ = a.ToArray(typeof(NamedType)) as NamedType[];
            UpdateTypesAssignedList();
            UpdateButtonEnabled();
            lb_TypesAssigned.SelectedIndex = Types_IndexOf(t.Type);
            ProgressStatusRequest("'" + t.Type.Name + "' moved to position " + (index + 1).ToString() + ".");
        }

        /// <summary>
        /// Ignored while UpdateAssemblyList fills the combo. A user choice activates the assembly
        /// at the same index, since combo items follow Assemblies order.
        /// </summary>
        private void cb_Library_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateAssemblyListActive) return;
            int index = cb_Library.SelectedIndex;
            if (index < 0)
            {
                ExceptionRequest("TypeLoaderWinCtrl.cb_Library_SelectedIndexChanged: No assembly selected.");
                return;
            }
            ActiveAssembly = Assemblies[index];
        }

        /// <summary>
        /// Typing copies the text into the selected assigned entry's DisplayName, which also
        /// renames its argument data. Code-driven writes and the case with no assigned selection
        /// are ignored; the box is read-only in that case anyway.
        /// </summary>
        private void tb_Name_TextChanged(object sender, EventArgs e)
        {
            if (tb_Name_Text_Active) return;
            int index = lb_TypesAssigned.SelectedIndex;
            if (index < 0) return;
            Types_[index].DisplayName = tb_Name_Text;
        }

        /// <summary>
        /// Instance of <see cref="Type"/> with a name.
        /// </summary>
        public class NamedType : ICloneable, IComparable, IRecurSerializable
		{
            /// <summary>
            /// One entry per type, named through NamedType(Type).
            /// </summary>
            public static NamedType[] FromTypes(params Type[] Types)
            {
                NamedType[] a = new NamedType[Types.Length];
                for (int i = 0; i < a.Length; i++) a[i] = new NamedType(Types[i]);
                return a;
            }

			#region **************************** Object serialization ****************************
			/// <summary>
			/// Written as a one-element int array so SetObjectData can tell this layout from an
			/// older one that stored the Type directly under key 1.
			/// </summary>
			private const int ClassVersion = 3;
			/// <summary>
			/// Version found by the last SetObjectData; -1 means the older layout. NamedTypeWithObj
			/// reads it to decide whether its own keys exist.
			/// </summary>
			protected int ClassVersionSetObjectData = -1;

			/// <summary>
			/// Leaves every field unset; NamedTypeWithObj's protected constructor chains here.
			/// </summary>
			public NamedType() 
			{
			}

			/// <summary>
			/// Builds an entry from an instance. A non-empty IInstantiationArgument instance can
			/// override the display name with its non-blank Name and gets a Guid if it has none.
			/// Its argument values are copied into new InstantiationArgumentData. A null instance
			/// leaves every field unset.
			/// </summary>
			public NamedType(object ReferenceObject) 
			{
				if (ReferenceObject != null)
				{
					Type = ReferenceObject.GetType();
					DisplayName = Type.DisplayName();
					Description = Type.Description(string.Empty);
                    if (ReferenceObject is IInstantiationArgument && !(ReferenceObject as IInstantiationArgument).IsEmpty())
                    {
                        IInstantiationArgument ia = ReferenceObject as IInstantiationArgument;
                        if (!ia.Name.IsNullOrTrimmedEmpty()) DisplayName = ia.Name;
                        // The new Guid is written back into the source object, so instance and
                        // entry share the id that SameAsObject compares later.
                        if (ia.InstantiationArgumentGuid == Guid.Empty) ia.InstantiationArgumentGuid = Guid.NewGuid();
                        // DisplayName was set while the argument data was still null, so its Name
                        // is copied here explicitly rather than through the DisplayName setter.
                        InstantiationArgumentData = new InstantiationArgumentData{InstantiationArgument = ia.InstantiationArgument, InstantiationArgumentType = ia.InstantiationArgumentType, InstantiationArgumentGuid = ia.InstantiationArgumentGuid, Name = DisplayName};
                    }
                    else InstantiationArgumentData = null;
				}
			}
            
            public NamedType(Type Type) 
			: this(Type.DisplayName(), Type) 
			{
			}

			public NamedType(string DisplayName, Type Type)
			{
				this.DisplayName = DisplayName;
				this.Type = Type;
				// The description comes from the Description extension, with an empty default.
				Description = Type.Description(string.Empty);
			}

            /// <summary>
            /// Constructs a new <see cref="NamedType"/>, prepared for use by a constructor with an argument parameter.
            /// </summary>
            public NamedType(string DisplayName, Type Type, object Argument, Type ArgumentType, Guid ArgumentGuid) 
            : this(DisplayName, Type) 
            {
                // This argument data is what New later passes to the matching one-parameter
                // constructor.
                InstantiationArgumentData = new InstantiationArgumentData{InstantiationArgument = Argument, InstantiationArgumentType = ArgumentType, InstantiationArgumentGuid = ArgumentGuid, Name = DisplayName};
            }

            /// <summary>
            /// Only DisplayName and Type are copied. Description is recomputed from the type and
            /// InstantiationArgumentData stays null, so Clone, and with it the Types_org snapshot,
            /// carries no argument data.
            /// </summary>
            public NamedType(NamedType obj) 
            : this(obj.DisplayName, obj.Type) 
            {
            }
			
			/// <summary>
			/// Keys under prefix + "_": "1" holds the version array, "1a" the Type, "2" the display
			/// name, "3" the description, "4" the argument data.
			/// </summary>
			public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
			{
				prefix += "_";
				info.AddValue(prefix + 1.ToString(), new int[] {ClassVersion});
				info.AddValue(prefix + 1.ToString() + "a", Type);
				info.AddValue(prefix + 2.ToString(), DisplayName);
				info.AddValue(prefix + 3.ToString(), Description);
                info.AddValue(prefix + 4.ToString(), InstantiationArgumentData);
			}

			/// <summary>
			/// Reads both layouts. An int[] under key 1 gives the version, and the Type is read
			/// from "1a"; otherwise key 1 holds the Type itself and the version stays -1.
			/// Description and argument data are read only from version 3 on and reset otherwise.
			/// </summary>
			public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
			{
				prefix += "_";
				ClassVersionSetObjectData = -1;
				object o = info.GetValue(prefix + 1.ToString(), typeof(object));
				if (o is int[]) 
				{
					ClassVersionSetObjectData = (o as int[])[0];
                    Type = info.GetValue(prefix + 1.ToString() + "a", typeof(Type)) as Type;
				} 
                else Type = o as Type;
				DisplayName = info.GetString(prefix + 2.ToString());
				// The argument data is assigned after DisplayName, so the DisplayName setter
				// leaves it alone during this read.
				if (ClassVersionSetObjectData >= 3) {Description = info.GetString(prefix + 3.ToString()); InstantiationArgumentData = info.GetValue(prefix + 4.ToString(), typeof(IInstantiationArgument)) as IInstantiationArgument;}
                else { Description = string.Empty; InstantiationArgumentData = null; }
			}
			#endregion

		               /// <summary>
		               /// When non-empty argument data exists, the setter keeps its Name equal to
		               /// the display name through IName.
		               /// </summary>
		               public string DisplayName 
            {
                get 
                {
                    return DisplayName_;
                }
                set 
                {
                    DisplayName_ = value;
                    if (InstantiationArgumentData != null && !InstantiationArgumentData.IsEmpty()) (InstantiationArgumentData as IName).Name = DisplayName_;
                }
            }
            private string      DisplayName_;
			public string                   Description;
            /// <summary>
            /// Set only by the constructors and SetObjectData.
            /// </summary>
            public IInstantiationArgument   InstantiationArgumentData {get; private set;}
			public Type                     Type;

            /// <summary>
            /// Returns true if the <paramref name="Object"/> has the same type as this type and the <paramref name="Object"/>'s <see cref="InstantiationArgumentData.InstantiationArgument"/> (if not null) has the same type as this types's <see cref="InstantiationArgumentData.InstantiationArgument"/>.
            /// </summary>
            public bool SameAsObject(object Object)
            {
                if (Object == null) return false;
                if (Object.GetType() != Type) return false;
                // Plain instances match on exact runtime type alone, subclasses excluded.
                // Argument-carrying instances also need argument data here with the same Guid and
                // the same argument runtime type.
                if (Object is IInstantiationArgument && !(Object as IInstantiationArgument).IsEmpty())
                {
                    if (InstantiationArgumentData == null) return false;
                    IInstantiationArgument ia = Object as IInstantiationArgument;
                    if (ia.InstantiationArgumentGuid.CompareToSafe(InstantiationArgumentData.InstantiationArgumentGuid) != 0) return false;
                    if (ia.InstantiationArgument == null) return false;
                    if (ia.InstantiationArgument.GetType() != InstantiationArgumentData.InstantiationArgument.GetType()) return false;
                }
                return true;
            }

            /// <summary>
            /// Returns true if the <paramref name="nt"/> contains the same information as this <see cref="NamedType"/>.
            /// </summary>
            public bool SameAs(NamedType nt)
            {
                if (nt == null) return false;
                // Two entries match on Type and on both or neither having argument data;
                // DisplayName and Description are ignored.
                if (nt.Type != Type || (nt.InstantiationArgumentData != null) != (InstantiationArgumentData != null)) return false;
                if (nt.InstantiationArgumentData != null)
                {
                    if (InstantiationArgumentData == null) return false;
                    // Argument data of both entries must also share the Guid and the runtime type
                    // of the argument object.
                    if (nt.InstantiationArgumentData.InstantiationArgumentGuid.CompareToSafe(InstantiationArgumentData.InstantiationArgumentGuid) != 0) return false;
                    if (nt.InstantiationArgumentData.InstantiationArgument == null) return false;
                    if (nt.InstantiationArgumentData.InstantiationArgument.GetType() != InstantiationArgumentData.InstantiationArgument.GetType()) return false;
                }
                return true;
            }
            
            /// <summary>
            /// Creates an instance. Non-empty argument data is validated, then the constructor
            /// taking InstantiationArgumentType is called with the stored argument; otherwise the
            /// parameterless one is used. The display name, Guid and name are then pushed onto the
            /// new object so it matches this entry.
            /// </summary>
            public object New()
			{
                object o = null;
                if (InstantiationArgumentData != null && !InstantiationArgumentData.IsEmpty())
                {
                    // Invalid argument data stops creation with an exception listing name,
                    // argument, type and Guid.
                    if (!InstantiationArgumentData.IsEmpty() && !InstantiationArgumentData.IsValid()) throw new Exception("NamedType.New: InstantiationArgumentData are not valid, Name = '" + InstantiationArgumentData.Name + "', Argument = '" + InstantiationArgumentData.InstantiationArgument?.ToString() + "', Type = '" + InstantiationArgumentData.InstantiationArgumentType?.ToString() + "', Guid = '" + InstantiationArgumentData.InstantiationArgumentGuid.ToString() + "'.");
                    o = Type.New(new Type[] {InstantiationArgumentData.InstantiationArgumentType}, new object[] {InstantiationArgumentData.InstantiationArgument});
                }
				else
				{
					o = Type.New();
				}
                if (o is IName) (o as IName).Name = DisplayName;
                if (o is IInstantiationArgument && InstantiationArgumentData != null && !InstantiationArgumentData.IsEmpty())
                {
                    (o as IInstantiationArgument).InstantiationArgumentGuid = InstantiationArgumentData.InstantiationArgumentGuid;
                    (o as IInstantiationArgument).Name = InstantiationArgumentData.Name;
                }
                return o;
			}

			public UserInterfaceItem ToUserInterfaceItem
			{
				get
				{
					// The icon comes from the Type's DisplayIcon extension and the tooltip from
					// Description.
					return new UserInterfaceItem{Name = DisplayName, Icon = Type.DisplayIcon(), ToolTipText = Description};
				}
			}

			public void CopyFrom(UserInterfaceItem UserInterfaceItem)
			{
				// The name goes through the DisplayName setter, so any argument data is renamed
				// too.
				DisplayName = UserInterfaceItem.Name;
				Description = UserInterfaceItem.ToolTipText;
			}

            public override string ToString()
            {
                return DisplayName;
            }

            #region ICloneable Member
			virtual public object Clone()
			{
				return new NamedType(this);
			}
            #endregion

            #region IComparable Member
			/// <summary>
			/// Orders by the Type's GUID, so display names do not affect sorting; anything that is
			/// not a NamedType compares as -1.
			/// </summary>
			public int CompareTo(object obj)
			{
				NamedType nt = obj as NamedType;
				if (nt == null) return -1;
				return Type.GUID.CompareTo(nt.Type.GUID);
			}
            #endregion
		}

        /// <summary>
        /// Instance of <see cref="Type"/> with a name and an object of this type.
        /// </summary>
        public class NamedTypeWithObj : NamedType, IRecurSerializable
        {

            /// <summary>
            /// Each type must have a parameterless constructor, or the NamedTypeWithObj constructor
            /// throws.
            /// </summary>
            public static NamedTypeWithObj[] FromTypes(params Type[] Types)
            {
                NamedTypeWithObj[] a = new NamedTypeWithObj[Types.Length];
                for (int i = 0; i < a.Length; i++) a[i] = new NamedTypeWithObj(Types[i]);
                return a;
            }

            /// <summary>
            /// Cached instance; stays null until the first read of Object or an assignment.
            /// </summary>
            private object      Object_ = null;
            /// <summary>
            /// When true, GetObjectData also writes the cached instance.
            /// </summary>
            public bool         ObjectSerialized = false;

            protected NamedTypeWithObj() 
            : base() 
            {
            }

            public NamedTypeWithObj(Type Type) 
            : base(Type) 
            {
                // A parameterless constructor, public or not, is required up front, even though
                // Object later uses an argument constructor when argument data exists.
                ConstructorInfo ci = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ci == null) throw new Exception("NamedTypeWithObj.ctor: Type '" + Type.Name + "' does not have a paramterless standard constructor.");
            }

            public NamedTypeWithObj(string DisplayName, Type Type) 
            : this(Type) 
            {
                this.DisplayName = DisplayName;
            }

            public NamedTypeWithObj(string DisplayName, Type Type, object Object) 
            : this(DisplayName, Type) 
            {
                if (Object != null)
                {
                    // The object's runtime type must match the declared type by GUID, so a
                    // subclass instance is rejected here, though the Object setter accepts one.
                    if (Object.GetType().GUID != Type.GUID) 
                    {
                        throw new Exception("NamedTypeWithObj.ctor: Object has type '" + Object.GetType() + "', expected type is '" + Type.Name + "' .");
                    }
                    Object_ = Object;
                }
            }

            public NamedTypeWithObj(NamedType nt)
            : this(nt.DisplayName, nt.Type) 
            {
            }

            public NamedTypeWithObj(NamedType nt, object Object) 
            : this(nt.DisplayName, nt.Type, Object) 
            {
            }

            /// <summary>
            /// Writes the base keys first, then under prefix + "__" the serialization flag and,
            /// only if it is set, the object. For prefix "p" the base keys are "p_1" and so on,
            /// while these are "p__1" and "p__2", so they never collide.
            /// </summary>
            public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
			{
				base.GetObjectData(prefix, info, context);
				prefix += "__";
				info.AddValue(prefix + 1.ToString(), ObjectSerialized);
				if (ObjectSerialized) info.AddValue(prefix + 2.ToString(), Object_);
			}

            public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) 
			{
                base.SetObjectData(prefix, info, context);
				prefix += "__";
				// These keys are read only when the base found a version array; older layouts keep
				// the defaults.
				if (ClassVersionSetObjectData >= 0) 
                {
                    ObjectSerialized = info.GetBoolean(prefix + 1.ToString());
				    // The object is read back as the entry's own Type.
				    if (ObjectSerialized) Object_ = info.GetValue(prefix + 2.ToString(), Type);
                }
			}

            /// <summary>
            /// Created on first read: the argument constructor when argument data is present,
            /// otherwise the parameterless one, public or not. Failures are wrapped with the type
            /// name, and the result is cached for later reads.
            /// </summary>
            public object Object
            {
                get
                {
                    if (Object_ == null)
                    {
                        try
                        {
                            if (InstantiationArgumentData != null)
                            {
                                Object_ = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] {InstantiationArgumentData.InstantiationArgumentType}, null).Invoke(new object[] {InstantiationArgumentData.InstantiationArgument});
                                // Object_ is already set here, so reading Object returns the
                                // cached instance instead of creating another one.
                                if (Object is IInstantiationArgument) (Object as IInstantiationArgument).InstantiationArgumentGuid = InstantiationArgumentData.InstantiationArgumentGuid;
                            }
                            else
                            {
                                Object_ = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(new object[] {});
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("NamedTypeWithObj.get_Object: Exception instanciating Type '" + Type.Name + "'.", ex);
                        }
                        if (Object_ == null) throw new Exception("NamedTypeWithObj.get_Object: Type '" + Type.Name + "' did not instanciate an object.");
                    }
                    return Object_;
                }
                set
                {
                    // Null is accepted and drops the cache, so the next read creates a fresh
                    // instance. Non-null values must be assignable to Type.
                    if (value != null)
                    {
                        if (!Type.IsAssignableFrom(value.GetType())) throw new Exception("Object type '" + value.GetType().Name + "' is not assignable to requested type '" + Type.Name + "'.");
                    }
                    Object_ = value;
                }
            }

            /// <summary>
            /// Reports whether an instance exists without creating one.
            /// </summary>
            public bool ObjectCreated
            {
                get
                {
                    return Object_ != null;
                }
            }
		}
    }
}
