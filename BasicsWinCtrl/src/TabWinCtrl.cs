/*
 * Wraps a TabControlEx (tc_Tabs) in a control that keeps its own array of TabPageWinCtrl wrappers,
 * creating one TabPage per wrapper and keeping tc_Tabs' size, colors, tooltips and selection in
 * step with the host. Display properties forward to tc_Tabs, and those with a Changed event raise
 * it only when the value really changes. GetObjectData and SetObjectData save and restore these
 * settings under numbered keys. Each time the context menu opens it is cleared; if the pointer is
 * over a tab, the AddMenuItem_ methods refill it, each gated by its UserChangeable flag. Extension
 * methods supply names, icons and descriptions for the two enums, and TextBoxEnterWinCtrl is a
 * text box that commits its text only on Enter.
 */
using Basics;
namespace BasicsWinCtrl {

    public class TabWinCtrl:BaseControl,Basics.IRecurSerializable {
        
        /// <summary>
        /// The numeric values are written to and read from serialization as ints, so renumbering
        /// them changes how stored settings are read back.
        /// </summary>
        public enum TabModes {ImageAndText=0,ImageOnly=1,TextOnly=2};
        /// <summary>
        /// The TabMode getter reports this value when ShowText and ShowImage are both false. It is
        /// not a member of TabModes, so Enum.GetValues does not list it and the mode menu never
        /// offers it.
        /// </summary>
        public const TabModes TabMode_None=(TabModes)(-1);
        public TabModes TabModeDefault=TabModes.ImageAndText;

        public enum TabContentAlignments {HorizontalImageAndText=0,HorizontalTextAndImage=1,
                                          VerticalImageAndTextCentered=2,VerticalTextAndImageCentered=3};
        public const TabContentAlignments TabContentAlignment_None=(TabContentAlignments)(-1);
        public static TabContentAlignments TabContentAlignmentDefault=TabContentAlignments.VerticalImageAndTextCentered;
        
        private const int ClassVersion=1;

        /// <summary>
        /// The inner tab control, created in the constructor and resized to this control's
        /// ClientSize by UpdateControl; most properties below read and write it directly.
        /// </summary>
        internal TabControlEx tc_Tabs;
        /// <summary>
        /// Holds the wrappers in the same order as tc_Tabs.TabPages, so an index into tc_Tabs is
        /// also an index here. The Tabs setter never stores a null wrapper.
        /// </summary>
        private TabPageWinCtrl[] Tabs_=new TabPageWinCtrl[0];
        /// <summary>
        /// Set only by this_SelectedIndexChanged; it is null when the selected index lies outside
        /// Tabs_.
        /// </summary>
        private TabPageWinCtrl SelectedTab_;
        /// <summary>
        /// Remembers the menu whose Opening event is hooked, so the handler can be detached from it
        /// when ContextMenuStrip is replaced.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip ContextMenuStrip_;

        /// <summary>
        /// Forwards to a static on TabControlEx, so the setting is shared by every instance rather
        /// than held per control.
        /// </summary>
        public static bool TabPropertyOnChangeUpdateDefault {
            get {return TabControlEx.TabPropertyOnChangeUpdateDefault;}
            set {TabControlEx.TabPropertyOnChangeUpdateDefault=value;} }

        public static bool TabPropertyOnDefaultChangeUpdate {
            get {return TabControlEx.TabPropertyOnDefaultChangeUpdate;}
            set {TabControlEx.TabPropertyOnDefaultChangeUpdate=value;} }

        public bool TabModeUserChangeable=true;
        public static System.Drawing.Size ImageSizeDefault { get { return TabControlEx.ImageSizeDefault; } }

        public bool TabImageSizeUserChangeable=true;
        /// <summary>
        /// Edge lengths offered in the image size menu; each value n becomes a square n x n, for
        /// example 24 gives 24 x 24.
        /// </summary>
        public static int[] ImageSizeDim_PreDef=new int[] {16,18,20,24,28,32,36,40,44,48,56,64,96,128,192,256};

        public bool TabAlignmentUserChangeable=true;
        public bool TabContentAlignmentUserChangeable=true;

        public TabWinCtrl() {
            tc_Tabs=new TabControlEx();
            // Copies the current tooltip state once here; this_ToolTip_Active_Changed keeps it in
            // step afterwards.
            tc_Tabs.ShowToolTips=ToolTip_Active;
            Controls_Add(tc_Tabs);
            //
            Load+=new System.EventHandler(this_Load);
            SizeChanged+=new System.EventHandler(UpdateControl);
            BackColorChanged+=new System.EventHandler(UpdateColor);
            ForeColorChanged+=new System.EventHandler(UpdateColor);
            // The SelectedIndexChanged event forwards to tc_Tabs, so this handler runs on tc_Tabs'
            // own selection changes and keeps SelectedTab current.
            SelectedIndexChanged+=new System.EventHandler(this_SelectedIndexChanged);
            //
            ToolTip_Active_Changed+=new System.EventHandler(this_ToolTip_Active_Changed);
            //
            ContextMenuStripChanged+=new System.EventHandler(this_ContextMenuStripChanged);
            // The ContextMenuStripChanged handler is attached first, so this assignment already
            // runs it, and it hooks this_ContextMenuStrip_Opening to the new menu. The cancel
            // handler passed here clears the standard items when the menu opens.
            ContextMenuStrip=ContextMenuStripNew(new System.ComponentModel.CancelEventHandler(this_ContextMenuStripNative_Opening));
            //
            UpdateColor();
            //
            DoubleBuffered=true; } //flickering reduction

        /// <summary>
        /// Re-entry guard for this_Load. While it is true, a nested call to the Load handler
        /// returns at once.
        /// </summary>
        private bool _thisLoadActive=false;

        /// <summary>
        /// Writes each value under prefix + "_" + a fixed number. For prefix "Tabs", the version
        /// goes under "Tabs_0" and the alignment under "Tabs_10". SetObjectData must read the same
        /// keys.
        /// </summary>
        public virtual void GetObjectData(string prefix,Basics.ISerializationInfo info,Basics.IStreamingContext context) {
            prefix+="_";
            // Numbers 0 and 10 to 15 are the storage keys. Changing one makes values stored
            // earlier unreadable under the new key.
            info.AddValue(prefix+(0).ToString(),ClassVersion);
            info.AddValue(prefix+(10).ToString(),(int)TabAlignment);
            info.AddValue(prefix+(11).ToString(),(int)TabContentAlignment);
            info.AddValue(prefix+(12).ToString(),(int)TabMode);
            info.AddValue(prefix+(13).ToString(),RotateTab);
            info.AddValue(prefix+(14).ToString(),RotateVerticalText);
            RecurSerializableDrawing.AddSize(info,prefix+(15).ToString(),ImageSize);
            }

        public virtual void SetObjectData(string prefix,Basics.ISerializationInfo info,Basics.IStreamingContext context) {
            prefix+="_";
            // This local hides the ClassVersion constant, so the test below checks the version
            // that was stored, not the current one.
            int ClassVersion=info.GetInt32(prefix+0.ToString());
            TabAlignment=(System.Windows.Forms.TabAlignment)info.GetInt32(prefix+10.ToString());
            TabContentAlignment=(TabContentAlignments)info.GetInt32(prefix+11.ToString());
            // Goes through the TabMode setter, which turns undefined values into ImageAndText. A
            // stored -1, written when both text and image were off, comes back as ImageAndText.
            TabMode=(TabModes)info.GetInt32(prefix+12.ToString());
            RotateTab=info.GetBoolean(prefix+13.ToString());
            RotateVerticalText=info.GetBoolean(prefix+14.ToString());
            // Data stored with version 0 has no key 15, so the image size then falls back to the
            // default instead of being read.
            ImageSize=(ClassVersion>=1)?
                RecurSerializableDrawing.GetSize(info,prefix+15.ToString()):ImageSizeDefault;
            }

        /// <summary>
        /// Like the other change-raising properties, it returns early on an equal value, so the
        /// event fires only on a real change. It also invalidates so the tabs repaint with the new
        /// padding.
        /// </summary>
        public System.Windows.Forms.Padding ImagePadding { get { return tc_Tabs.ImagePadding; }
            set { if (ImagePadding==value) return;
                tc_Tabs.ImagePadding=value;
                Invalidate();
                if (ImagePaddingChanged!=null) ImagePaddingChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler ImagePaddingChanged;

        public System.Drawing.Size ImageSize { get { return tc_Tabs.ImageSize; }
            set { if (ImageSize==value) return;
                tc_Tabs.ImageSize=value;
                if (ImageSizeChanged!=null) ImageSizeChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler ImageSizeChanged;

        /// <summary>
        /// Returns the index of the first tab whose rectangle from tc_Tabs.GetTabRect contains the
        /// point, or -1 if none does, including when there are no tabs. The point is compared in
        /// tc_Tabs' client coordinates.
        /// </summary>
        public int TabHitTest(System.Drawing.Point HitPoint) {
            int n=tc_Tabs.TabPages.Count;
            for (int i=0;i<n;i++) {
                if (tc_Tabs.GetTabRect(i).Contains(HitPoint)) return i;
            }
            return -1;
        }

        /// <summary>
        /// The setter swaps the whole set of tabs. It detaches the old wrappers, filters out nulls,
        /// attaches the new ones, reapplies colors, restores a selection and raises TabsChanged.
        /// </summary>
        public Basics.ArrayReadOnlyScalar<TabPageWinCtrl> Tabs {
            get { return Tabs_; }
            // A null value is treated as an empty list, so assigning null removes all tabs.
            set { if (value==null) value=new Basics.ArrayReadOnlyScalar<TabPageWinCtrl>(new TabPageWinCtrl[0]);
                SuspendLayout();
                TabsDisconnect();
                // Drops null entries, so an input of three items with one null yields two tabs and
                // the indexes move up past the gap.
                Tabs_=(~value).Filter(tpx => tpx!=null);
                TabsConnect();
                ResumeLayout();
                UpdateColor();
                // When tabs exist, an existing selection in tc_Tabs is marked on the matching
                // wrapper; otherwise the first tab is selected. An empty list leaves the selection
                // untouched.
                if (Tabs_.Length>0) {
                    if (SelectedIndex>=0) Tabs_[SelectedIndex].IsSelected=true;
                    else SelectedIndex=0;
                    }
                if (TabsChanged!=null) TabsChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler TabsChanged;

        /// <summary>
        /// After a real change, tc_Tabs recomputes its tab size, because the tab extent depends on
        /// which side the tabs are on.
        /// </summary>
        public System.Windows.Forms.TabAlignment TabAlignment { get { return tc_Tabs.Alignment; }
            set { if (tc_Tabs.Alignment==value) return;
                tc_Tabs.Alignment=value;
                tc_Tabs.UpdateTabSize();
                if (TabAlignmentChanged!=null) TabAlignmentChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler TabAlignmentChanged;

        public System.Drawing.Color TabColor { get { return tc_Tabs.TabColor; }
            set { if (tc_Tabs.TabColor==value) return;
                tc_Tabs.TabColor=value;
                Invalidate();
                if (TabColorChanged!=null) TabColorChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler TabColorChanged;

        public TabPageWinCtrl SelectedTab { get { return SelectedTab_; }
            private set { if (SelectedTab_==value) return; SelectedTab_=value; }}

        /// <summary>
        /// Reads and writes tc_Tabs directly. An exception thrown while assigning, for example for
        /// an invalid index, is passed to ExceptionRequest instead of escaping the setter.
        /// </summary>
        public int SelectedIndex { get { return tc_Tabs.SelectedIndex; }
            set { try { tc_Tabs.SelectedIndex=value;
                    } catch (System.Exception Exc) {
                        ExceptionRequest(GetType().Name+".SelectedIndex.set: Exception assigning tab index.",Exc);
                        } } }
        public event System.Windows.Forms.TabControlCancelEventHandler Selecting { add { tc_Tabs.Selecting+=value; } remove { tc_Tabs.Selecting-=value; } }
        /// <summary>
        /// These two events attach handlers straight to tc_Tabs, so the sender those handlers
        /// receive is tc_Tabs rather than this control.
        /// </summary>
        public event System.EventHandler SelectedIndexChanged { add { tc_Tabs.SelectedIndexChanged+=value; } remove { tc_Tabs.SelectedIndexChanged-=value; } }

        public bool ShowText {
            get { return tc_Tabs.ShowText; }
            set { if (tc_Tabs.ShowText==value) return;
                tc_Tabs.ShowText=value;
                if (ShowTextChanged!=null) ShowTextChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler ShowTextChanged;

        public bool ShowImage {
            get { return tc_Tabs.ShowImage; }
            set { if (tc_Tabs.ShowImage==value) return;
                tc_Tabs.ShowImage=value;
                if (ShowImageChanged!=null) ShowImageChanged(this,System.EventArgs.Empty);
                } }
        public event System.EventHandler ShowImageChanged;
        
        public TabModes TabMode {
            // Derived from the two flags: text with image gives ImageAndText, text alone gives
            // TextOnly, image alone gives ImageOnly, and neither gives TabMode_None.
            get { return (ShowText)?((ShowImage)?TabModes.ImageAndText:TabModes.TextOnly):((ShowImage)?TabModes.ImageOnly:TabMode_None); }
            // An undefined value, TabMode_None included, is replaced with ImageAndText. The mode
            // therefore can't be set back to "neither" through this property.
            set { if (!System.Enum.IsDefined(typeof(TabModes),value)) value=TabModes.ImageAndText;
                if (value==TabMode) return;
                switch (value) {
                    // Sets ShowImage and ShowText one after the other, so each raises its own
                    // change event. This property raises none of its own.
                    case TabModes.ImageAndText: ShowImage=true; ShowText=true; break;
                    case TabModes.ImageOnly: ShowImage=true; ShowText=false; break;
                    case TabModes.TextOnly: ShowImage=false; ShowText=true; break;
                    } } }

        /// <summary>
        /// This property and the next two pass values straight through: no equality check and no
        /// change event.
        /// </summary>
        public TabContentAlignments TabContentAlignment {
            get { return tc_Tabs.TabContentAlignment; }
            set { tc_Tabs.TabContentAlignment=value; } }

        public bool RotateVerticalText {
            get { return tc_Tabs.RotateVerticalText; }
            set { tc_Tabs.RotateVerticalText=value; } }

        public bool RotateTab {
            get { return tc_Tabs.RotateTab; }
            set { tc_Tabs.RotateTab=value; } }

        /// <summary>
        /// Builds a fresh TabPage for every wrapper and links the wrapper to it and to this
        /// control. The pages are then added in one AddRange so their order matches Tabs_, and the
        /// tab size is recomputed afterwards.
        /// </summary>
        private void TabsConnect() {
            tc_Tabs.TabPages.Clear();
            foreach (TabPageWinCtrl tpx in Tabs_) {
                System.Windows.Forms.TabPage tpn=new System.Windows.Forms.TabPage();
                tpx.TabPage=tpn;
                tpx.TabWinCtrl=this;
                ControlsAssociated_Add(tpx); }
            System.Windows.Forms.TabPage[] tpns=Tabs_.Convert(tpx => tpx.TabPage);
            tc_Tabs.TabPages.AddRange(tpns);
            tc_Tabs.UpdateTabSize();
            foreach (TabPageWinCtrl tpx in Tabs_) tpx.TabWinCtrl=this;
            ; }

        /// <summary>
        /// Undoes TabsConnect. It releases the associated controls, empties tc_Tabs and clears
        /// every wrapper's links to its page and to this control. It must run while Tabs_ still
        /// holds the old wrappers.
        /// </summary>
        private void TabsDisconnect() {
            ControlsAssociated_RemoveRange(Tabs_);
            tc_Tabs.TabPages.Clear();
            for (int i=0;i<Tabs_.Length;i++) { Tabs_[i].TabPage=null; Tabs_[i].TabWinCtrl=null; }
            ; }

        /// <summary>
        /// Keeps tc_Tabs filling the client area. It runs on every SizeChanged and once during
        /// Load.
        /// </summary>
        private void UpdateControl() {
            tc_Tabs.Size=ClientSize;
            ; }

        private void UpdateControl(object s,System.EventArgs e) {
            UpdateControl();
            ; }

        /// <summary>
        /// Pushes this control's colors to tc_Tabs and to every wrapper. It runs on color changes
        /// and after the tabs are replaced, so newly added wrappers pick up the current colors.
        /// </summary>
        private void UpdateColor() {
            tc_Tabs.BackColor=BackColor;
            tc_Tabs.ForeColor=ForeColor;
            for (int i=0;i<Tabs_.Length;i++) {
                Tabs_[i].BackColor=BackColor;
                Tabs_[i].ForeColor=ForeColor; }
            Invalidate();
            ; }

        private void UpdateColor(object sender,System.EventArgs e) {
            UpdateColor();
            ; }

        /// <summary>
        /// Adds a "Tab content" submenu with one checked entry per TabModes value and returns how
        /// many items were added. That is 0 when TabModeUserChangeable is false, 1 when collapsed,
        /// and the three mode entries when ExpandList is true.
        /// </summary>
        public int AddMenuItem_TabMode(System.Windows.Forms.ToolStripItemCollection tsic,int pos,bool ExpandList) {
            int n=tsic.Count;
            // Clamps pos into 0..Count; with 4 items, pos -3 becomes 0 and pos 10 becomes 4.
            pos=System.Math.Max(0,System.Math.Min(n,pos));
            if (TabModeUserChangeable) {
                System.Drawing.Bitmap bm=TabMode.ToIcon().ToBitmap(ToolStripMenuItemIconSize);
                string name="Tab content";
                // Each click lambda captures its own tmx, so choosing an entry sets exactly that
                // mode; checkState marks the mode currently in force.
                System.Windows.Forms.ToolStripMenuItem tsmic=ToolStripMenuItemNew(bm,name,((TabModes[])System.Enum.GetValues(typeof(TabModes))).Convert(tmx => {
                    System.Drawing.Bitmap bm1=tmx.ToIcon().ToBitmap(ToolStripMenuItemIconSize);
                    return ToolStripMenuItemNew(bm1,tmx.DisplayName(),(ss,ee) => TabMode=tmx,checkState:TabMode==tmx); }));
                // With ExpandList the submenu's entries are moved into tsic at pos in place of the
                // submenu itself, so the return value counts those entries.
                if (ExpandList) tsic.InsertRange(pos,tsmic.DropDownItems.RemoveAll());
                else tsic.Insert(pos,tsmic);
                }
            return tsic.Count-n; }
        
        public int AddMenuItem_TabContentAlignment(System.Windows.Forms.ToolStripItemCollection tsic,int pos,bool ExpandList) {
            int n=tsic.Count;
            pos=System.Math.Max(0,System.Math.Min(n,pos));
            // This is gated by TabContentAlignmentUserChangeable. The opening handler also checks
            // it before calling.
            if (TabContentAlignmentUserChangeable) {
                System.Drawing.Bitmap bm=TabContentAlignment.ToIconBitmap(ToolStripMenuItemIconSize);
                string name="Tab content alignment";
                // Adds one entry per alignment, each with its Description as an extra argument. A
                // separator and a "Rotate tab" toggle follow the entries.
                System.Windows.Forms.ToolStripMenuItem tsmic=ToolStripMenuItemNew(bm,name,((TabContentAlignments[])System.Enum.GetValues(typeof(TabContentAlignments))).Convert(tcax => {
                    System.Drawing.Bitmap bm1=tcax.ToIconBitmap(ToolStripMenuItemIconSize);
                    return ToolStripMenuItemNew(bm1,tcax.DisplayName(),(ss,ee) => TabContentAlignment=tcax,checkState:TabContentAlignment==tcax,true,tcax.Description()); }));
                tsmic.DropDownItems.SeparatorAdd();
                // The toggle flips RotateTab each time it is clicked and shows as checked while
                // rotation is on.
                tsmic.DropDownItems.Add(ToolStripMenuItemNew("Rotate tab",(ss,ee) => RotateTab=!RotateTab,RotateTab,true,"When selected the tab content is rotated by 90°."));
                if (ExpandList) tsic.InsertRange(pos,tsmic.DropDownItems.RemoveAll());
                else tsic.Insert(pos,tsmic);
                }
            return tsic.Count-n; }

        public int AddMenuItem_TabAlignment(System.Windows.Forms.ToolStripItemCollection tsic,int pos,bool ExpandList) {
            int n=tsic.Count;
            pos=System.Math.Max(0,System.Math.Min(n,pos));
            // This is gated by TabAlignmentUserChangeable. The opening handler also checks it
            // before calling.
            if (TabAlignmentUserChangeable) {
                // Fixed order in which the four sides appear in the menu: Top, Left, Bottom,
                // Right.
                System.Windows.Forms.TabAlignment[] tabas=new System.Windows.Forms.TabAlignment[] {
                    System.Windows.Forms.TabAlignment.Top,System.Windows.Forms.TabAlignment.Left,System.Windows.Forms.TabAlignment.Bottom,System.Windows.Forms.TabAlignment.Right };
                System.Drawing.Bitmap bm=TabAlignment.ToIconBitmap(ToolStripMenuItemIconSize);
                string name="Tab alignment";
                System.Windows.Forms.ToolStripMenuItem tsmic=ToolStripMenuItemNew(bm,name,tabas.Convert(tax => {
                    System.Drawing.Bitmap bm1=tax.ToIconBitmap(ToolStripMenuItemIconSize);
                    return ToolStripMenuItemNew(bm1,tax.DisplayName(),(ss,ee) => TabAlignment=tax,checkState:TabAlignment==tax); }));
                tsmic.DropDownItems.SeparatorAdd();
                // The icon is rotated 270 or 90 degrees depending on whether vertical text
                // rotation is currently on, so it shows the present state.
                tsmic.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.TabTextOnly).ToBitmap(ToolStripMenuItemIconSize,
                    (RotateVerticalText)?System.Drawing.RotateFlipType.Rotate270FlipNone:System.Drawing.RotateFlipType.Rotate90FlipNone),
                    "Rotate vertical text",(ss,ee) => RotateVerticalText=!RotateVerticalText,RotateVerticalText));
                if (ExpandList) tsic.InsertRange(pos,tsmic.DropDownItems.RemoveAll());
                else tsic.Insert(pos,tsmic);
                }
            return tsic.Count-n; }

        public int AddMenuItem_TabImageSize(System.Windows.Forms.ToolStripItemCollection tsic,int pos,bool ExpandList) {
            int n=tsic.Count;
            pos=System.Math.Max(0,System.Math.Min(n,pos));
            if (TabImageSizeUserChangeable) {
                System.Drawing.Image bm=ImageSize.ToIconBitmap(ToolStripMenuItemIconSize);
                string name="Tab image size ("+ImageSize.Width.ToString()+" x "+ImageSize.Height.ToString()+")";
                // One entry per predefined edge length. Choosing it sets a square image size and
                // checks the entry that matches the current size.
                System.Windows.Forms.ToolStripMenuItem tsmic=ToolStripMenuItemNew(bm,name,ImageSizeDim_PreDef.Convert(ix => {
                    return ToolStripMenuItemNew(ix.ToString()+" x "+ix.ToString(),(ss,ee) => {
                        ImageSize=new System.Drawing.Size(ix,ix);
                        // Switches to a mode that shows images, so a chosen size is visible.
                        // TextOnly becomes ImageAndText, and ImageOnly and ImageAndText stay as
                        // they are.
                        TabMode=TabMode.ToModeWithImage();
                        },checkState:ImageSize==new System.Drawing.Size(ix,ix)); }));
                tsmic.DropDownItems.SeparatorAdd();
                // This local hides the static ImageSizeDefault property. If
                // TabPropertyOnChangeUpdateDefault is true, the reset entry uses
                // TabControlEx.ImageSizeDefaultDefault instead of TabControlEx.ImageSizeDefault.
                System.Drawing.Size ImageSizeDefault=(TabPropertyOnChangeUpdateDefault)?TabControlEx.ImageSizeDefaultDefault:TabControlEx.ImageSizeDefault;
                tsmic.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.Undo).ToBitmap(ToolStripBarIconSize),
                    "Reset to default ("+ImageSizeDefault.Width.ToString()+" x "+ImageSizeDefault.Height.ToString()+")",
              (ss,ee) => {
                    ImageSize=ImageSizeDefault;
                    TabMode=TabMode.ToModeWithImage();
                    },checkState:ImageSize==ImageSizeDefault));
                if (ExpandList) tsic.InsertRange(pos,tsmic.DropDownItems.RemoveAll());
                else tsic.Insert(pos,tsmic);
                }
            return tsic.Count-n; }

        public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Tab_Opening;
        public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Opening;

        /// <summary>
        /// Moves the Opening subscription from the previous menu to the new one. Without the
        /// detach, a replaced menu would keep calling back into this control.
        /// </summary>
        private void this_ContextMenuStripChanged(object sender,System.EventArgs e) {
            if (ContextMenuStrip_!=null) ContextMenuStrip_.Opening-=new System.ComponentModel.CancelEventHandler(this_ContextMenuStrip_Opening);
            ContextMenuStrip_=ContextMenuStrip;
            if (ContextMenuStrip_!=null) ContextMenuStrip_.Opening+=new System.ComponentModel.CancelEventHandler(this_ContextMenuStrip_Opening);
            ; }
        
        /// <summary>
        /// Clears every item each time the menu opens. Entries added on the previous opening
        /// therefore do not pile up before the other Opening handler adds them again.
        /// </summary>
        private void this_ContextMenuStripNative_Opening(object sender,System.ComponentModel.CancelEventArgs e) {
            System.Windows.Forms.ToolStripItemCollection tsic=(sender as System.Windows.Forms.ContextMenuStrip).Items;
            tsic.Clear(); // removal of standard entries
            ; }

        /// <summary>
        /// Rebuilds the menu on each opening. The tab submenus are added only when the pointer is
        /// over a tab, while ContextMenuStrip_Opening is raised in every case.
        /// </summary>
        private void this_ContextMenuStrip_Opening(object sender,System.ComponentModel.CancelEventArgs e) { // dynamical extension of the list of menu items
            System.Windows.Forms.ToolStripItemCollection tsic=(sender as System.Windows.Forms.ContextMenuStrip).Items;
            // Converts the screen position of the mouse into this control's client coordinates
            // before the tab hit test.
            int i=TabHitTest(PointToClient(System.Windows.Forms.Control.MousePosition));
            if (i>=0) {
                if (TabAlignmentUserChangeable) AddMenuItem_TabAlignment(tsic,tsic.Count,false);
                    //if tsic is still empty, removal into list using ExpandList is not possible
                if (TabContentAlignmentUserChangeable) AddMenuItem_TabContentAlignment(tsic,tsic.Count,false);
                if (TabImageSizeUserChangeable) AddMenuItem_TabImageSize(tsic,tsic.Count,false);
                if (TabModeUserChangeable) AddMenuItem_TabMode(tsic,tsic.Count,false);
                // Raised only for a tab hit, after the built-in submenus, so subscribers can
                // append their own tab entries to the same collection.
                if (ContextMenuStrip_Tab_Opening!=null) ContextMenuStrip_Tab_Opening(sender,e);
                }
            if (ContextMenuStrip_Opening!=null) ContextMenuStrip_Opening(sender,e);
            ; }

        private void this_ToolTip_Active_Changed(object sender,System.EventArgs e) {
            tc_Tabs.ShowToolTips=ToolTip_Active;
            ; }

        /// <summary>
        /// Maps the index to a wrapper. Index -1, or any index beyond Tabs_, leaves SelectedTab
        /// null.
        /// </summary>
        private void this_SelectedIndexChanged(object sender,System.EventArgs e) {
            int i=SelectedIndex;
            SelectedTab=(i>=0 && i<Tabs_.Length)?Tabs_[i]:null;
            ; }

        /// <summary>
        /// Guarded by _thisLoadActive, so a nested Load call during the body returns at once; the
        /// finally clears the flag even if a step throws.
        /// </summary>
        private void this_Load(object sender,System.EventArgs e) { if (_thisLoadActive) return; _thisLoadActive=true;
            try {
                // Saves the selection, combined with the last valid tab index through the Max
                // extension, so it can be restored after tc_Tabs has been resized.
                int selectedindex=SelectedIndex.Max(Tabs.Length-1);
                // The selection is cleared before the resize and restored after it, so tc_Tabs has
                // its final size when the tab is reselected.
                SelectedIndex=-1;
                UpdateControl();
                SelectedIndex=selectedindex;
            } finally { _thisLoadActive=false; }
            ; }

        public override string ToString() {
            return base.ToString()+".Text="+Text; }

        }

    public static class TabWinCtrlExtensions {

        /// <summary>
        /// Undefined values fall back to the enum's own ToString; TabMode_None, for example, yields
        /// "-1".
        /// </summary>
        public static string DisplayName(this TabWinCtrl.TabModes Mode) { switch (Mode) {
            case TabWinCtrl.TabModes.ImageAndText: return "Image and text";
            case TabWinCtrl.TabModes.ImageOnly: return "Image only";
            case TabWinCtrl.TabModes.TextOnly: return "Text only";
            default: return Mode.ToString();
            } }

        /// <summary>
        /// Undefined values, TabMode_None included, get the Empty icon, so callers always receive
        /// an icon.
        /// </summary>
        public static System.Drawing.Icon ToIcon(this TabWinCtrl.TabModes Mode) { switch (Mode) {
            case TabWinCtrl.TabModes.ImageAndText: return Resources.Icons.PreDef.TabImageAndText;
            case TabWinCtrl.TabModes.ImageOnly: return Resources.Icons.PreDef.TabImageOnly;
            case TabWinCtrl.TabModes.TextOnly: return Resources.Icons.PreDef.TabTextOnly;
            default: return Resources.Icons.PreDef.Empty;
            } }

        public static string Description(this TabWinCtrl.TabModes Mode) { switch (Mode) {
            case TabWinCtrl.TabModes.ImageAndText: return "Shows both image and text in the tab rectangle.";
            case TabWinCtrl.TabModes.ImageOnly: return "Shows image only in the tab rectangle.";
            case TabWinCtrl.TabModes.TextOnly: return "Shows text only in the tab rectangle.";
            default: return Mode.ToString();
            } }

        /// <summary>
        /// Only TextOnly changes, becoming ImageAndText; every other value, TabMode_None included,
        /// is returned unchanged.
        /// </summary>
        public static TabWinCtrl.TabModes ToModeWithImage(this TabWinCtrl.TabModes Mode) { switch (Mode) {
            case TabWinCtrl.TabModes.ImageAndText: return TabWinCtrl.TabModes.ImageAndText;
            case TabWinCtrl.TabModes.ImageOnly: return TabWinCtrl.TabModes.ImageOnly;
            case TabWinCtrl.TabModes.TextOnly: return TabWinCtrl.TabModes.ImageAndText;
            default: return Mode;
            } }

        public static string DisplayName(this TabWinCtrl.TabContentAlignments Alignment) { switch (Alignment) {
            case TabWinCtrl.TabContentAlignments.HorizontalImageAndText: return "Image + text at one line";
            case TabWinCtrl.TabContentAlignments.HorizontalTextAndImage: return "Text + image at one line";
            case TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered: return "Image above text, centered";
            case TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered: return "Image below text, centered";
            default: return Alignment.ToString();
            } }

        public static System.Drawing.Bitmap ToIconBitmap(this TabWinCtrl.TabContentAlignments Alignment,IconSize Size) { switch (Alignment) {
            case TabWinCtrl.TabContentAlignments.HorizontalImageAndText: return Resources.Icons.PreDef.TabImageAndText.ToBitmap(Size);
            case TabWinCtrl.TabContentAlignments.HorizontalTextAndImage: return Resources.Icons.PreDef.TabTextAndImage.ToBitmap(Size);
            case TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered: return Resources.Icons.PreDef.TabImageAndTextVertical.ToBitmap(Size);
            case TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered: return Resources.Icons.PreDef.TabTextAndImageVertical.ToBitmap(Size);
            default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            } }

        public static string Description(this TabWinCtrl.TabContentAlignments Alignment) { switch (Alignment) {
            case TabWinCtrl.TabContentAlignments.HorizontalImageAndText: return "Image (left) and text (right) are horizontally aligned at the same line.";
            case TabWinCtrl.TabContentAlignments.HorizontalTextAndImage: return "Text (left) and image (right) are horizontally aligned at the same line.";
            case TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered: return "Image is displayed above text, both are vertically centered.";
            case TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered: return "Text is displayed above image, both are vertically centered.";
            default: return Alignment.ToString();
            } }

        /// <summary>
        /// Only the two vertical alignments count as two-line; any other value, undefined ones
        /// included, is single-line. IsDoubleLine below is always the opposite.
        /// </summary>
        public static bool IsSingleLine(this TabWinCtrl.TabContentAlignments Alignment) { switch (Alignment) {
            case TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered: case TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered: return false;
            default: return true;
            } }

        public static bool IsDoubleLine(this TabWinCtrl.TabContentAlignments Alignment) { switch (Alignment) {
            case TabWinCtrl.TabContentAlignments.VerticalImageAndTextCentered: case TabWinCtrl.TabContentAlignments.VerticalTextAndImageCentered: return true;
            default: return false;
            } }

        }

    /// <summary>
    /// Separates the committed text in Text_ from the text being edited in base.Text. Enter commits
    /// the edit, while Escape and loss of focus put the committed text back.
    /// </summary>
    public class TextBoxEnterWinCtrl:System.Windows.Forms.TextBox {

        /// <summary>
        /// The committed value; it changes only through the Text setter or when Enter is pressed.
        /// </summary>
        private string Text_;
        
        public TextBoxEnterWinCtrl() {
            KeyPress+=new System.Windows.Forms.KeyPressEventHandler(TextBoxEnterWinCtrl_KeyPress);
            LostFocus+=new System.EventHandler(TextBoxEnterWinCtrl_LostFocus);
            Text_=string.Empty;
            }

        /// <summary>
        /// Hides the base Text with new, so code that reaches this box through a TextBox or Control
        /// reference reads base.Text, the uncommitted edit. Setting it updates both copies and
        /// moves the caret to the start.
        /// </summary>
        new public string Text { get { return Text_; }
            set { lock (this) { Text_=value; base.Text=value; Select(0,0); } } }
        public event System.EventHandler TextEntered;
        public event System.EventHandler TextEscaped;

        /// <summary>
        /// Focus loss discards edits that were not committed with Enter, restoring the committed
        /// text.
        /// </summary>
        private void TextBoxEnterWinCtrl_LostFocus(object sender,System.EventArgs e) {
            base.Text=Text_;
            }

        /// <summary>
        /// Only Escape and Enter are handled. Any other key returns before Handled is set and is
        /// typed normally.
        /// </summary>
        private void TextBoxEnterWinCtrl_KeyPress(object sender,System.Windows.Forms.KeyPressEventArgs e) {
            lock (this) {
                switch (e.KeyChar) {
                    // Escape puts the committed text back into the box and then raises
                    // TextEscaped; Text_ itself does not change.
                    case '\x1b':
                        base.Text=Text_;
                        if (TextEscaped!=null) TextEscaped(this,System.EventArgs.Empty);
                        break;
                    // Enter copies the edited text into Text_ before raising TextEntered, so
                    // subscribers already read the new value through Text.
                    case '\x0d':
                        Text_=base.Text;
                        Select(0,0);
                        if (TextEntered!=null) TextEntered(this,System.EventArgs.Empty);
                        break;
                    default: return;
                    }
                // Marking the key handled keeps the Enter or Escape character out of the text box.
                e.Handled=true;
                Update();
                }
            }
        }

    }
