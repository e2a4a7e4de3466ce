/*
 * Keeps a styled copy of each path of the attached BitmapManaged and lets the user pick one with a
 * left click on the client control. The selected path is simply the one whose PathDraggingAllowed
 * flag is set, and it is drawn in PathSelectedColor. When BitmapManaged changes or raises
 * PathsChanged, Paths is reassigned. That reassignment restyles every path, moves the
 * client-control wiring to the new array and clears the selection. Lock, Hide and HideWhenLocked
 * reach every path through UpdateLockHide, and the menus offer "delete all" and a visibility
 * toggle.
 */
using Basics;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{



    /// <summary>
    /// At most one path has PathDraggingAllowed set, and PathSelectedIndex is derived from that
    /// flag rather than stored. Clicks only select paths whose PathType is listed in
    /// PathTypesMovable.
    /// </summary>
    [System.ComponentModel.DisplayName("Path management")]
    [DisplayIconName("Paths")]
    [System.ComponentModel.Description("Create, edit, delete paths.")]

    [ImageToolExclusive]
    [ImageToolReadOnly]
   public class BitmapManagedTool_BitmapPathSelector : BitmapManagedToolBase, IBitmapManagedTool, IBitmapRegionSelectorArrayRef, IContextMenuStripItemsRef, IBitmapPathSelectorArrayRef
   {

      /// <summary>
      /// Used as the key suffix given to the base class and also stored under key 1 of this class's
      /// data.
      /// </summary>
      private const int ClassVersion = 0;
      /// <summary>
      /// Sentinel returned by PathSelectedIndex when no path has PathDraggingAllowed set; setting
      /// it deselects every path.
      /// </summary>
      public const int PathSelectedIndex_None = -1;
      /// <summary>
      /// Passed as both tolerances to BitmapPathSelector.HitTest, after the click point is divided
      /// by StretchFactor.
      /// </summary>
      private const int HitPix = 5;

      private System.Windows.Forms.Control ClientControl_;
      private BitmapPathSelector[] Paths_;
      /// <summary>
      /// Mirrors the path picked by PathSelectedIndex. Its PathChanged is forwarded as
      /// PathSelectedPathChanged.
      /// </summary>
      private BitmapPathSelector PathSelected_;
      /// <summary>
      /// Supplies the line and marker widths applied to every assigned path, and is the basis
      /// copied by PathNew.
      /// </summary>
      private BitmapPathSelector PathTemplate_;
      private System.Windows.Forms.ContextMenuStrip ClientControl_ContextMenuStrip_;
      private System.Drawing.Color PathSelectedColor_ = System.Drawing.Color.Blue;
      /// <summary>
      /// Taken by the ClientControl, Paths and PathSelectedColor setters while they rewire or
      /// recolour the path array.
      /// </summary>
      private object PathsLock = new object();
      /// <summary>
      /// int.MaxValue lets any count through PathsEnforceLength.
      /// </summary>
      private int PathsLengthMax_ = int.MaxValue;
      private bool HideWhenLocked_ = true;
      /// <summary>
      /// Starts with every PathTypes value, so a path of any type can be selected by clicking.
      /// </summary>
      private BitmapPathSelector.PathTypes[] PathTypesMovable_ = PathTypesAll.CloneSmart();
      /// <summary>
      /// When false, AddMenuItem_Operate leaves out the "Delete all path" item.
      /// </summary>
      public bool AllowDeleteAll = true;

      #region Construction

      public BitmapManagedTool_BitmapPathSelector()
      { Initialize(); }
      /// <summary>
      /// Copies the colour, FramesLengthMax and the template reference. The template object itself
      /// is shared with From, and neither paths nor the client control are carried over.
      /// </summary>
      public BitmapManagedTool_BitmapPathSelector(BitmapManagedTool_BitmapPathSelector From)
      {
         Initialize();
         PathSelectedColor_ = From.PathSelectedColor_;

         FramesLengthMax = From.FramesLengthMax;
         PathTemplate_ = From.PathTemplate_;
      }
      private void Initialize()
      {
         // Default look for new paths: a general multi-line path, 2 wide with 9-wide markers.
         PathTemplate_ = new BitmapPathSelector
         {
            PathLineWidth = 2,
            PathMarkerWidth = 9,
            PathType = BitmapPathSelector.PathTypes.General,
            Shape = BitmapPathSelector.Shapes.MultiLine
         };

         BitmapManagedChanged += new System.EventHandler(this_BitmapManagedChanged);
         ExceptionOccurred += new Basics.ExceptionOccurredEventHandler(this_ExceptionOccurred);
         LockChanged += new System.EventHandler(this_LockChanged);
         HideChanged += new System.EventHandler(this_HideChanged);
         StretchFactorChanged += new System.EventHandler(this_StretchFactorChanged);
         UpdateLockHide();//make sure all initial data set appropriately for current Lock and Hide states
      }
      #endregion
      #region IRecurSerializable
      /// <summary>
      /// Keys are built from the prefix plus "_". For prefix "T" the base data goes under "T_0",
      /// the version under "T_1", the template under "T_2", the colour under "T_3" and the maximum
      /// under "T_4". Paths are not stored, because they are taken from BitmapManaged.
      /// </summary>
      public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
      {
         prefix += "_";
         base.GetObjectData((prefix + ClassVersion.ToString()), info, context);

         info.AddValue(prefix + 1.ToString(), ClassVersion);      // to handle potential future migrations
         info.AddValue(prefix + 2.ToString(), PathTemplate_);
         RecurSerializableDrawing.AddColor(info, prefix + 3.ToString(), PathSelectedColor_);
         info.AddValue(prefix + 4.ToString(), PathsLengthMax);
      }
      public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
      {
         prefix += "_";
         base.SetObjectData((prefix + ClassVersion.ToString()), info, context);

         int version = info.GetInt32(prefix + 1.ToString());
         PathTemplate_ = info.GetValue(prefix + 2.ToString(), typeof(BitmapPathSelector)) as BitmapPathSelector;
         // Goes through the properties so the existing paths are recoloured and any excess paths
         // are cut off right away.
         PathSelectedColor = RecurSerializableDrawing.GetColor(info, prefix + 3.ToString());
         PathsLengthMax = info.GetInt32(prefix + 4.ToString());
      }
      #endregion

      public override System.Windows.Forms.ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
      {
         System.Windows.Forms.ToolStripItem tsi = ToolStripBarItem_Selector(ImageSize);
         tsi.ToolTipText = "Path visualization tool" + "\n" +
                           "Select how Path point are shown." + "\n" +
                           "Right click this icon to get tool options.";
         return new System.Windows.Forms.ToolStripItem[] { tsi };
      }

      /// <summary>
      /// The items are built on a throwaway ToolStrip and then taken out with Clear before the
      /// finally disposes the strip. Because they are detached first, the returned items are not
      /// disposed along with it.
      /// </summary>
      public override ToolStripItem[] ContextMenuStripItems(ToolStripItem sender)
      {
         System.Windows.Forms.ToolStrip ts = new System.Windows.Forms.ToolStrip();
         try {
            AddMenuItem_Operate(ts.Items);
            ToolStripItem[] tsia = ts.Items.ToArray();
            ts.Items.Clear();
            return tsia;
         } catch (System.Exception e) {
            ExceptionRequest(GetType().Name + ".ContextMenuStripItems: Exception generating ToolStrip items.", e);
            return new ToolStripItem[0];
         } finally {
            ts.Dispose();
         }
      }

      public override System.Windows.Forms.Control ClientControl
      {
         get { return ClientControl_; }
         // Old control handlers are removed and new ones attached under the lock;
         // ClientControlChanged is raised after the lock is released.
         set
         {
            lock (PathsLock) {
               ClientControlDisconnectEvents();
               ClientControl_ = value;
               ClientControlConnectEvents();
            } //lock
            ClientControlChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public override event System.EventHandler ClientControlChanged;
      #region ToolStripBarItemsOpening
      public override event System.EventHandler ToolStripBarItemsOpening;
      #endregion

      #region Paths
      public override BitmapManaged BitmapManaged
      {
         get { return base.BitmapManaged; }
         // Moves the PathsChanged subscription from the old BitmapManaged to the new one, then
         // pulls the paths at once so the tool matches the new source.
         set
         {
            BitmapManaged bm = base.BitmapManaged;
            if (bm != null) bm.PathsChanged -= new System.EventHandler(BitmapManaged_PathsChanged);
            bm = value;
            if (bm != null) bm.PathsChanged += new System.EventHandler(BitmapManaged_PathsChanged);
            base.BitmapManaged = bm;
            BitmapManaged_PathsChanged(this, System.EventArgs.Empty);
         }
      }
      public override Basics.ArrayReadOnlyScalar<BitmapPathSelector> Paths
      {
         get { return Paths_; }
         // Disconnecting has to run while Paths_ still holds the old array, so the old selectors
         // drop the control; connecting runs after the swap, so the new ones receive it. A null
         // value becomes an empty array, and any exception is reported through ExceptionRequest
         // rather than thrown.
         set
         {
            try {
               lock (PathsLock) {
                  ClientControlDisconnectEvents();
                  if (value == null) value = new Basics.ArrayReadOnlyScalar<BitmapPathSelector>(System.Array.Empty<BitmapPathSelector>());
                  Paths_ = ~value;
                  if (Paths_.LengthSafe() > 0) {
                     for (int i = 0; i < Paths_.Length; ++i) {
                        // Every path is restyled and made non-draggable, which also removes any
                        // earlier selection. Hide is Hide || (HideWhenLocked && Lock), so with
                        // Hide false and HideWhenLocked true, a locked tool hides the paths and an
                        // unlocked one shows them.
                        Paths_[i].PathColor = Paths_[i].PathType.ToPathColor();
                        Paths_[i].PathLineWidth = PathTemplate_.PathLineWidth;
                        Paths_[i].PathMarkerWidth = PathTemplate_.PathMarkerWidth;
                        Paths_[i].PathDraggingAllowed = false;
                        Paths_[i].Lock = Lock;
                        Paths_[i].Hide = Hide || HideWhenLocked && Lock;
                        Paths_[i].StretchFactor = StretchFactor;
                     }
                  }
                  ClientControlConnectEvents();
                  bool hadsel = PathSelected != null;
                  PathSelectedIndex = PathSelectedIndex_None;
                  // The old selected selector belongs to the replaced array, so it is dropped
                  // here. PathSelectedIndexChanged is raised only if something had been selected.
                  if (hadsel) {
                     PathSelected = null;
                     PathSelectedIndexChanged?.Invoke(this, System.EventArgs.Empty);
                  }
                  PathsChanged?.Invoke(this, System.EventArgs.Empty);
               } //lock
            } catch (System.Exception e) {
               ExceptionRequest(GetType().Name + ".BitmapManagedTool_BitmapPathSelector_PathsChanged: Exception assigning Paths.", e);
            }
         }
      }
      public override event System.EventHandler PathsChanged;

      public override int PathsLengthMax
      {
         get { return PathsLengthMax_; }
         // When the current array is longer than the new limit, it is cut to its first value paths
         // and reassigned, which restyles them and clears the selection. Only this tool's Paths is
         // trimmed.
         set
         {
            if (PathsLengthMax_ == value) return;
            PathsLengthMax_ = value;
            if (Paths.Length > value) Paths = PathsEnforceLength(~Paths);
            PathsLengthMaxChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public override event System.EventHandler PathsLengthMaxChanged;

      public BitmapPathSelector PathNew()
      {
         // Copies the template with dragging off and cursor control limited to the path envelope.
         return new BitmapPathSelector(PathTemplate_) { PathDraggingAllowed = false, CursorControlInPathEnvelopeOnly = true };
      }

      public System.Drawing.Color PathSelectedColor
      {
         get { return PathSelectedColor_; }
         // The path with PathDraggingAllowed set takes the new colour, and every other path goes
         // back to its type colour.
         set
         {
            if (PathSelectedColor_ == value) return;
            PathSelectedColor_ = value;
            lock (PathsLock) {
               BitmapPathSelector[] bpsa = ~Paths;
               for (int i = 0; i < bpsa.Length; ++i) bpsa[i].PathColor = bpsa[i].PathDraggingAllowed ? value : bpsa[i].PathType.ToPathColor();
            }
            ProgressStatusRequest("Color selected Path changed to '" + value.Name + "'.");
            PathSelectedColorChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public event System.EventHandler PathSelectedColorChanged;


      public HitTestInfo HitTest(System.Drawing.Point pt_Ctrl)
      {
         // Control coordinates are divided by StretchFactor, so with a factor of 2 the point
         // (100,40) is tested as (50,20). Every path whose HitTest gives a non-negative LineIndex
         // is collected, in Paths order.
         System.Drawing.PointF pt = pt_Ctrl.ToPointF().Divide(StretchFactor);

         BitmapPathSelector[] bsa = ~Paths;
         System.Collections.ArrayList al = new System.Collections.ArrayList();
         BitmapPathSelector.HitTestInfo sihti;
         for (int i = 0; i < bsa.Length; ++i) {
            sihti = bsa[i].HitTest(pt, HitPix, HitPix);
            if (sihti.LineIndex < 0) continue;
            al.Add(bsa[i]);
         }

         return new HitTestInfo
         {
            Location = pt,
            Selectors = al.ToArray(typeof(BitmapPathSelector)) as BitmapPathSelector[]
         };
      }

      private BitmapPathSelector[] PathsEnforceLength(BitmapPathSelector[] Paths)
      {
         // With PathsLengthMax 3 and 5 paths, only the first 3 are returned; shorter arrays come
         // back as they are.
         return Paths.Length <= PathsLengthMax ? Paths : Paths.Section(0, PathsLengthMax);
      }

      public System.Windows.Forms.ToolStripItem ToolStripBarItem_Selector(IconSize ImageSize)
      {
         System.Windows.Forms.ToolStripMenuItem mi = new ToolStripSelectorItem(Resources.Icons.PreDef.Paths.ToBitmap(ImageSize));
         // The dropdown is rebuilt on each opening, so it always reflects the current path count
         // and the HideWhenLocked state.
         mi.DropDownOpening += new System.EventHandler((sender, args) =>
         {
            System.Windows.Forms.ToolStripItemCollection tsic = mi.DropDownItems;
            tsic.Clear();
            AddMenuItem_Operate(tsic);
            ToolStripBarItem_Selector_Opening?.Invoke(sender, args);
            ToolStripBarItemsOpening?.Invoke(sender, args);
         });
         // The item is enabled only when BitmapManaged is non-empty and has at least one path.
         // This is re-evaluated on each BitmapManagedChanged and unhooked when the item is
         // disposed, so the tool stops updating a disposed item.
         System.EventHandler enable = new System.EventHandler((sender, e) => mi.Enabled = BitmapManaged.IsNotNullOrEmpty() && BitmapManaged.Paths.Length > 0);
         enable.Invoke(this, System.EventArgs.Empty);
         BitmapManagedChanged += enable;
         mi.Disposed += (ss, ee) =>
         {
            BitmapManagedChanged -= enable;
         };
         return mi;
      }
      public event System.EventHandler ToolStripBarItem_Selector_Opening;
      #endregion
      #region Clone
      public override object Clone() { return new BitmapManagedTool_BitmapPathSelector(this); }
      #endregion
      #region ToString
      public override string ToString()
      { return base.ToString() + "." + Paths.LengthSafe().ToString() + " Paths" + ".client=" + ClientControl; }
      #endregion

      private System.Windows.Forms.ContextMenuStrip ClientControl_ContextMenuStrip
      {
         // Created once on first access and reused afterwards.
         get { return ClientControl_ContextMenuStrip_ ??= BaseControl.ContextMenuStripNew(this_ClientControl_ContextMenuStrip_Opening); }
      }

      private void ClientControlDisconnectEvents()
      {
         // Uses the current ClientControl and Paths, so it must run before either of them is
         // replaced.
         Control cc = ClientControl;
         if (cc != null) {
            cc.MouseEnter -= ClientControl_MouseEnter;
            cc.MouseLeave -= ClientControl_MouseLeave;
            cc.MouseMove -= ClientControl_MouseMove;
            cc.MouseUp -= ClientControl_MouseUp;
            cc.MouseDown -= ClientControl_MouseDown;
            cc.KeyDown -= ClientControl_KeyDown;
         }
         BitmapPathSelector[] paths = ~Paths;
         for (int i = 0; i < paths.Length; ++i) paths[i].ClientControl = null;
      }
      private void ClientControlConnectEvents()
      {
         Control cc = ClientControl;
         if (cc != null) {
            // MouseDown is subscribed before the selectors get the control, so this handler is
            // invoked ahead of any MouseDown handler they attach.
            cc.MouseDown += ClientControl_MouseDown;
         }
         BitmapPathSelector[] paths = ~Paths;
         for (int i = 0; i < paths.Length; ++i) {
            paths[i].ClientControl = cc;
         }
         if (cc != null) {
            cc.MouseMove += ClientControl_MouseMove;
            cc.MouseEnter += ClientControl_MouseEnter;
            cc.MouseLeave += ClientControl_MouseLeave;
            cc.MouseUp += ClientControl_MouseUp;
            cc.KeyDown += ClientControl_KeyDown;
         }
      }

      public int PathSelectedIndex
      {
         get
         {
            // Returns the first path with PathDraggingAllowed set, or -1 when there is none or the
            // array is null.
            BitmapPathSelector[] paths = ~Paths;
            for (int i = 0, n = paths.LengthSafe(); i < n; ++i) {
               if (paths[i].PathDraggingAllowed) return i;
            }
            return PathSelectedIndex_None;
         }
         set
         {
            if (value == PathSelectedIndex) return;
            int newselind = PathSelectedIndex_None;
            // An index outside 0..n-1 leaves every path deselected. The chosen path gets the
            // selected colour and dragging; all the others get their type colour.
            BitmapPathSelector[] paths = ~Paths;
            int n = paths.LengthSafe();
            for (int i = 0; i < n; ++i) {
               paths[i].PathChanged -= PathSelected_PathChanged;
               if (value == i) {
                  paths[i].PathChanged += PathSelected_PathChanged;
                  paths[i].PathDraggingAllowed = true;
                  paths[i].PathColor = PathSelectedColor;
                  newselind = i;
               } else {
                  paths[i].PathDraggingAllowed = false;
                  paths[i].PathColor = paths[i].PathType.ToPathColor();
               }
            }
            PathSelected = newselind != PathSelectedIndex_None ? paths[newselind] : null;
            // The message is 1-based: selecting index 2 of 5 paths that has 7 points shows "Path 3
            // of 5 with 7 points."
            if (newselind >= 0) ProgressStatusRequest("Path " + (newselind + 1).ToString() + " of " + paths.LengthSafe().ToString() + " with " + PathSelected.Path.Points.Length + " points.");
            PathSelectedIndexChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public event System.EventHandler PathSelectedIndexChanged;

      public BitmapPathSelector PathSelected
      {
         get { return PathSelected_; }
         // Moves the PathChanged forwarding from the old selected path to the new one; it does
         // nothing if the value is unchanged.
         private set
         {
            if (PathSelected_ == value) return;
            if (PathSelected_ != null) {
               PathSelected_.PathChanged -= PathSelected_PathChanged;
            }
            PathSelected_ = value;
            if (PathSelected_ != null) {
               PathSelected_.PathChanged += PathSelected_PathChanged;
            }
            PathSelectedChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public event System.EventHandler PathSelectedChanged;
      public event System.EventHandler PathSelectedPathChanged;

      public bool HideWhenLocked
      {
         get { return HideWhenLocked_; }
         set
         {
            if (HideWhenLocked_ == value) return;
            // Reapplies Hide to every path right away, using the new rule.
            HideWhenLocked_ = value;
            UpdateLockHide();
            HideWhenLockedChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public event System.EventHandler HideWhenLockedChanged;

      public Basics.ArrayReadOnlyScalar<BitmapPathSelector.PathTypes> PathTypesMovable
      {
         get { return PathTypesMovable_; }
         set
         {
            // The list is de-duplicated and sorted, so {C, A, C} is stored as {A, C}. Null becomes
            // empty, which makes no path selectable by click. The change event fires only when the
            // normalised list differs from the current one.
            value = (value != null ? (~value).RemoveDoublets().Sort((pt1x, pt2x) => pt1x.CompareTo(pt2x)) : new BitmapPathSelector.PathTypes[] { });
            if ((~value).SameAs(PathTypesMovable_)) return;
            PathTypesMovable_ = ~value;
            PathTypesMovableChanged?.Invoke(this, System.EventArgs.Empty);
         }
      }
      public event System.EventHandler PathTypesMovableChanged;
      #region Private
      private static readonly BitmapPathSelector.PathTypes[] PathTypesAll = System.Enum.GetValues(typeof(BitmapPathSelector.PathTypes)) as BitmapPathSelector.PathTypes[];
      private void UpdateLockHide()
      {
         BitmapPathSelector[] paths = ~Paths;
         // Does nothing when there are no paths. When locked, the selected path is drawn in its
         // type colour; when unlocked, it is drawn in PathSelectedColor. The control is then
         // invalidated so the change is repainted.
         if (!paths.IsNullOrEmpty()) {
            bool newlock = Lock;
            for (int i = 0; i < paths.Length; ++i) {
               paths[i].Lock = newlock;
               paths[i].Hide = Hide || HideWhenLocked && newlock;
            }
            BitmapPathSelector bpssel = PathSelected;
            if (bpssel != null) bpssel.PathColor = newlock ? bpssel.PathType.ToPathColor() : PathSelectedColor;
            ClientControl?.Invalidate();
         }
      }

      /// <summary>
      /// Modifies an external MenuStrip Items adding unique functions at the end of the Items collection.
      /// PathSelector does ont yet support keyboard shortcuts since the BitmapManaged, when this was built did not allow it.
      /// </summary>
      /// <param name="tsic"></param>
      /// <returns>The count of embedded ToolStrip Items</returns>
      public int AddMenuItem_Operate(System.Windows.Forms.ToolStripItemCollection tsic) { return AddMenuItem_Operate(tsic, tsic.Count); }
      public int AddMenuItem_Operate(System.Windows.Forms.ToolStripItemCollection tsic, int pos)
      {
         int cnt = tsic.Count;
         // pos is clamped into 0..Count, so with 4 items pos 9 becomes 4 and pos -2 becomes 0.
         pos = System.Math.Max(0, System.Math.Min(cnt, pos));
         try {
            BitmapPathSelector[] bpsa = ~Paths;
            // The label shows the path count, and the item is enabled only when paths exist.
            // Clicking it clears BitmapManaged.Paths, and this tool then follows through
            // PathsChanged.
            if (AllowDeleteAll) tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), "Delete all path" + (bpsa.LengthSafe() > 0 ? " (" + bpsa.Length.ToString() + ")" : string.Empty), (ss, ee) => BitmapManaged.Paths = null, false, bpsa.LengthSafe() > 0));
            tsic.SeparatorAdd(pos++);
            tsic.Insert(pos++, BaseControl.ToolStripMenuItemNew("Show path only when tool selected", (ss, ee) => HideWhenLocked = !HideWhenLocked, HideWhenLocked));
         } catch (System.Exception e) {
            ExceptionRequest("BitmapManagedTool_BitmapPathSelector.AddMenuItem_Operate: Exception generating ToolStrip menu items.", e);
         }
         // Counts whatever was inserted, including items added before an exception stopped the
         // rest.
         return tsic.Count - cnt;
      }
      #endregion
      #region ClientControl_ContextMenuStrip_Opening
      public event System.ComponentModel.CancelEventHandler ClientControl_ContextMenuStrip_Opening;
      /// <summary>
      /// Subscribers may add items first; the separators are then tidied with
      /// SeparatorRemoveAllOdds. If nothing is left, opening is cancelled so no empty menu appears.
      /// Without a client control the event is left untouched.
      /// </summary>
      private void this_ClientControl_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
      {
         Control cc = ClientControl;
         if (cc == null) return;
         System.Windows.Forms.ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;

         ClientControl_ContextMenuStrip_Opening?.Invoke(sender, e);

         tsic.SeparatorRemoveAllOdds();
         if (tsic.Count == 0) e.Cancel = true;

      }

      #endregion

      #region Events
      private void this_ExceptionOccurred(object sender, System.Exception ex)
      {
         // The exception goes to the client control if it can accept it. Otherwise it is rethrown
         // only when ThrowException is set, and in all other cases it goes no further.
         if (ClientControl is Basics.IExceptionRequester) (ClientControl as Basics.IExceptionRequester).ExceptionRequest(ex);
         else if (ThrowException) throw ex;
      }
      private void this_BitmapManagedChanged(object sender, System.EventArgs e)
      {
         // An empty BitmapManaged yields an empty Paths array rather than its own paths.
         if (BitmapManaged.IsNotNullOrEmpty()) {
            Paths = BitmapManaged.Paths;
         } else Paths = null;
      }
      private void this_StretchFactorChanged(object sender, System.EventArgs e)
      {
         BitmapPathSelector[] paths = ~Paths;
         // Keeps every selector's scale in line with the tool's, so drawing and hit tests agree.
         for (int i = 0; i < paths.Length; ++i) paths[i].StretchFactor = StretchFactor;
      }
      private void this_HideChanged(object sender, System.EventArgs e)
      {
         UpdateLockHide();
      }
      private void this_LockChanged(object sender, System.EventArgs e)
      {
         UpdateLockHide();
      }
      #endregion
      #region Event Handlers
      private void ClientControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         // Acts only when the tool is unlocked and visible, and never on a right click.
         if (!(!Lock && !Hide) || e.Button == System.Windows.Forms.MouseButtons.Right) return;

         int pathselindex = PathSelectedIndex;
         if (!(pathselindex < 0)) {
            if (Paths[pathselindex].IsPathDragging || Paths[pathselindex].IsInsidePathRange(e.Location)) return; //let bitmapmanaged_tool_draggingline handle this
         }
         if (e.Clicks == 1 && e.Button == System.Windows.Forms.MouseButtons.Left) {
            // Only paths of movable types count. With no hit the selection is kept. With several
            // hits, the choice cycles past the last selected hit: with three hits and hts[1]
            // selected, hts[2] is chosen; with hts[2] selected, (2+1)%3 picks hts[0]; with none
            // selected, i stays -1 and hts[0] is chosen.
            BitmapPathSelector[] hts = HitTest(e.Location).Selectors.Filter(bpsx => PathTypesMovable.IndexOf(bpsx.PathType) >= 0);
            switch (hts.Length) {
               case 0: break;
               case 1: PathSelectedIndex = Paths.IndexOf(hts[0]); break;
               default:
                  int i = -1;
                  for (int n = 0; n < hts.Length; ++n) {
                     if (hts[n].PathDraggingAllowed) i = n;
                  }
                  PathSelectedIndex = Paths.IndexOf(hts[(i + 1) % hts.Length]);
                  break;
            }
         }
      }

      private void ClientControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         if (!(!Lock && !Hide) || e.Button == System.Windows.Forms.MouseButtons.Right) return;
      }

      private void ClientControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         if (Lock || Hide) return;
      }

      private void ClientControl_MouseLeave(object sender, System.EventArgs e)
      {
         // Resets the cursor only while the tool is unlocked and visible.
         if (Lock || Hide) return;
         ClientControl.Cursor = Cursors.Default;
      }

      private void ClientControl_MouseEnter(object sender, System.EventArgs e)
      {
         if (Lock || Hide) return;
         ClientControl.Cursor = Cursors.Default;
      }

      private void ClientControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         if (!(!Lock && !Hide) || e.Handled) return;
      }
      #endregion

      private void PathSelected_PathChanged(object sender, System.EventArgs e)
      { PathSelectedPathChanged?.Invoke(this, System.EventArgs.Empty); }

      private void BitmapManaged_PathsChanged(object sender, System.EventArgs e)
      { if (BitmapManaged != null) Paths = BitmapManaged.Paths; else Paths = null; }

      /// <summary>
      /// Location is the point already divided by StretchFactor. Selectors lists the hit paths in
      /// the order they appear in Paths.
      /// </summary>
      public class HitTestInfo
      {
         public System.Drawing.PointF Location;
         public BitmapPathSelector[] Selectors;
      }
   }
}
