/*
 * Shows a labelled list of check boxes built on a ListView in details view. Labels gives the item
 * texts, and Flags holds one bool per label, indexed in Labels order. Items can be sorted, so a
 * list view position can differ from the labels index; FlagsItemsIndex2LabelsIndex maps between
 * the two by matching text against strLabels. Flags_ is the model: Flags2Data copies it into the
 * check boxes and Data2Flags reads them back, with Flags2DataActive stopping the ItemCheck handler
 * from treating those writes as user clicks. User clicks, bulk actions and a context menu that is
 * rebuilt on every opening all update Flags_ and then raise FlagCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;
 
namespace BasicsWinCtrl
{
  /// <summary>
  /// Hosts the ListView inside a BaseControlLabelled so that a caption label sits with the list;
  /// layout is redone on Load and on every SizeChanged.
  /// </summary>
  public class CheckBoxListWinCtrl : BaseControl
  {
    /// <summary>
    /// Adds the kind of change to the WinForms check arguments; Index is a labels index, or -1 when
    /// a bulk action touches several flags at once.
    /// </summary>
    public class ItemCheckEventArgs : System.Windows.Forms.ItemCheckEventArgs
    {
      /// <summary>
      /// Keeps SingleFlag when the three-argument constructor is used, which also happens for the
      /// -1 notifications from single-selection enforcement and the mode toggle.
      /// </summary>
      public ItemCheckStatus ItemCheckStatus = ItemCheckStatus.SingleFlag;

      public ItemCheckEventArgs(int Index, CheckState NewValue, CheckState OldValue, ItemCheckStatus ItemCheckStatus) :
        base(Index, NewValue, OldValue) => this.ItemCheckStatus = ItemCheckStatus;

      public ItemCheckEventArgs(int Index, CheckState NewValue, CheckState OldValue) : base(Index, NewValue, OldValue) { }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs args);

    /// <summary>
    /// Raised after Flags_ and the check boxes have both been updated, so handlers reading Flags
    /// see the new state.
    /// </summary>
    public event ItemCheckEventHandler FlagCheck;

    /// <summary>
    /// Goes through the Flags setter, which copies Flags_org into a fresh Flags_, so later checks
    /// do not change the saved state; a length mismatch with Labels is reported and nothing
    /// changes.
    /// </summary>
    public void Reset() => Flags = Flags_org;

    /// <summary>
    /// Offers FlagSingleSelectionMode via ContextMenuStrip
    /// </summary>
    public bool OfferFlagSingleSelectionMode
    {
      // Read only when the context menu is built, to decide whether the single selection toggle is
      // offered.
      get => OfferFlagSingleSelectionMode_;
      set => OfferFlagSingleSelectionMode_ = value;
    }

    public bool FlagSingleSelectionMode
    {
      get => FlagSingleSelectionMode_;
      set
      {
        // Acts only on a real change; switching the mode on trims the flags to one before
        // listeners hear of it, and switching it off leaves the flags as they are.
        if (FlagSingleSelectionMode_ != value)
        {
          FlagSingleSelectionMode_ = value;
          if (FlagSingleSelectionMode_)
            EnforceSingleSelection();
          FlagSingleSelectionModeChange?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    public event EventHandler FlagSingleSelectionModeChange;

    /// <summary>
    /// Keeps the first checked flag in Labels order and clears every later one, e.g. [F,T,F,T,T]
    /// becomes [F,T,F,F,F]; later outer passes find nothing to clear, and FlagCheck with index -1
    /// is raised only if something was cleared.
    /// </summary>
    private void EnforceSingleSelection()
    {
      lock (this)
      {
        if (Flags_.Length == 0)
          return;
        for (int xi = 0; xi < Flags_.Length; xi++)
        {
          if (Flags_[xi])
          {
            bool ChangeDone = false;
            for (int xj = xi + 1; xj < Flags_.Length; xj++)
            {
              if (Flags_[xj])
              {
                Flags_[xj] = false;
                ChangeDone = true;
              }
            }

            if (ChangeDone)
            {
              Flags2Data();
              FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Checked, CheckState.Unchecked));
            }
          }
        }
      }
    }

    /// <summary>
    /// Changing it rebuilds the items through UpdateLabels so the new sort order takes effect.
    /// </summary>
    private bool Sort
    {
      get => Sort_;
      set
      {
        if (Sort_ != value)
        {
          Sort_ = value;
          UpdateLabels();
          SortChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    public event EventHandler SortChanged;

    /// <summary>
    /// Size of flags and labels MUST be identical or "null" <br> Flags could contain or be null empty </br>
    /// </summary>
    public bool[] Flags
    {
      // Pulls the current check boxes into Flags_ first, then returns Flags_ itself, so writing
      // into the returned array changes the model but not the view until Flags2Data runs.
      get
      {
        Data2Flags();
        return Flags_;
      }
      set
      {
        lock (this)
        {
          // A null value means all unchecked, with one entry per label.
          if (value == null)
          {
            value = new bool[Labels_.Length];
          }
          // A size mismatch is reported through ExceptionRequest and leaves Flags_, Flags_org and
          // the view untouched.
          if (value.Length != Labels.Length)
          {
            ExceptionRequest("CheckBoxListWinCtrl.Flags: Array size missmatch, value.Length = " + value.Length + " and Labels.Length = " + Labels.Length + ".");
            return;
          }
          // Flags_ gets its own copy, while Flags_org keeps the caller's array as the state Reset
          // returns to.
          Flags_ = new bool[value.Length];
          bool IsClear = true;
          bool IsChecked = true;
          for (int xi = 0; xi < value.Length; xi++)
          {
            Flags_[xi] = value[xi];
            if (value[xi])
              IsClear = false;
            else
              IsChecked = false;
          }

          Flags_org = value;
          // Reset is offered only for a mixed state: [T,F] gives true, while [T,T] gives false and
          // so does an empty array, which leaves both IsClear and IsChecked true.
          OfferReset = !IsClear && !IsChecked;

          Flags2Data();
          FlagsChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    public event EventHandler FlagsChanged;

    /// <summary>
    /// Reads through Flags so the view is synced first; with no flags both FlagsUnchecked and
    /// FlagsChecked return true.
    /// </summary>
    public bool FlagsUnchecked
    {
      get
      {
        var Data = Flags;
        for (int i = 0; i < Data.Length; i++)
        {
          if (Data[i])
            return false;
        }

        return true;
      }
    }

    public bool FlagsChecked
    {
      get
      {
        var Data = Flags;
        for (int i = 0; i < Data.Length; i++)
        {
          if (!Data[i])
            return false;
        }

        return true;
      }
    }

    /// <summary>
    /// Counts by reading Flags, e.g. [T,F,T] gives 2 checked and 1 unchecked.
    /// </summary>
    public int Flags_NumerOfChecked
    {
      get
      {
        var Data = Flags;
        int Count = 0;
        for (int i = 0; i < Data.Length; i++)
        {
          if (Data[i])
            Count++;
        }

        return Count;
      }
    }

    public int Flags_NumerOfUnchecked
    {
      get
      {
        var Data = Flags;
        int Count = 0;
        for (int i = 0; i < Data.Length; i++)
        {
          if (!Data[i])
            Count++;
        }

        return Count;
      }
    }

    /// <summary>
    /// Labels MUST be unique or "null"
    /// </summary>
    public object[] Labels
    {
      get => Labels_;
      set
      {
        // A null value becomes an empty array, so Labels_ is not null after any assignment.
        if (value == null)
          value = new object[0];
        Labels_ = value;
        UpdateLabels();
        // Flags_ is still null on the first assignment from the constructor, which yields
        // all-false flags; a length change keeps the leading flags by labels index; an equal
        // length only pushes Flags_ back into the freshly rebuilt items.
        if (Flags_ == null)
          Flags = null;
        else if (value.Length != Flags_.Length)
        {
          // Example: old flags [T,F,T] with 2 labels give [T,F], and with 5 labels give
          // [T,F,T,F,F]; going through the setter updates Flags_org and OfferReset and raises
          // FlagsChanged.
          var Tmp = new bool[value.Length];
          int xn = Math.Min(Flags_.Length, Labels_.Length);
          for (int xi = 0; xi < xn; xi++)
            Tmp[xi] = Flags_[xi];
          Flags = Tmp;
        }
        else
          Flags2Data();

        LabelsChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler LabelsChanged;

    public Label Label => bcl_Flags.Label;

    public BaseControlLabelled BaseControlLabelled => bcl_Flags;

    System.Windows.Forms.ListView lv_Flags;

    BaseControlLabelled bcl_Flags;

    bool[] Flags_;
    bool[] Flags_org;
    object[] Labels_;

    /// <summary>
    /// Stays -1 until UpdateLabels measures the labels.
    /// </summary>
    int LabelWidthMax = -1;
    string ColumnLabelKey = "Flags";

    /// <summary>
    /// Set by the Flags setter; it decides whether the Reset entry is added to the menu.
    /// </summary>
    bool OfferReset = true;

    public override string Text
    {
      get => bcl_Flags.Label.Text;
      set
      {
        base.Text = value;
        bcl_Flags.Label.Text = value;
      }
    }

    public string[] ToolTipText { get; set; }

    /// <summary>
    /// Indices are labels indices in ascending order, e.g. flags [T,F,T] give {0,2} here and {1}
    /// from FlagsUncheckedIndexArray.
    /// </summary>
    public int[] FlagsCheckedIndexArray
    {
      get
      {
        bool[] Data = Flags;
        if (Data.LengthSafe() == 0)
          return new int[0];
        else
        {
          var Tmp = new List<int>();
          for (int xi = 0; xi < Data.Length; xi++)
          {
            if (Data[xi])
              Tmp.Add(xi);
          }

          return Tmp.ToArray();
        }
      }
    }

    public int[] FlagsUncheckedIndexArray
    {
      get
      {
        bool[] Data = Flags;
        if (Data.LengthSafe() == 0)
          return new int[0];
        else
        {
          var Tmp = new List<int>();
          for (int xi = 0; xi < Data.Length; xi++)
          {
            if (!Data[xi])
              Tmp.Add(xi);
          }

          return Tmp.ToArray();
        }
      }
    }

    /// <summary>
    /// Returns the Labels_ entries whose flag is set, in Labels order, e.g. flags [T,F,T] give
    /// Labels_[0] and Labels_[2].
    /// </summary>
    public object[] LabelsCheckedArray
    {
      get
      {
        bool[] Data = Flags;
        if (Data.LengthSafe() == 0)
          return new object[0];
        else
        {
          var Tmp = new ArrayList();
          for (int xi = 0; xi < Data.Length; xi++)
          {
            if (Data[xi])
              Tmp.Add(Labels_[xi]);
          }

          return Tmp.ToArray();
        }
      }
    }

    public object[] LabelsUncheckedArray
    {
      get
      {
        bool[] Data = Flags;
        if (Data.LengthSafe() == 0)
          return new object[0];
        else
        {
          var Tmp = new ArrayList();
          for (int xi = 0; xi < Data.Length; xi++)
          {
            if (!Data[xi])
              Tmp.Add(Labels_[xi]);
          }

          return Tmp.ToArray();
        }
      }
    }

    /// <summary>
    /// Empties all fields
    /// </summary>
    public void Clear() => Labels = null;

    public override bool ToolTip_Active
    {
      get => base.ToolTip_Active;
      set
      {
        base.ToolTip_Active = value;
        lv_Flags.ShowItemToolTips = value;
      }
    }

    bool OfferFlagSingleSelectionMode_ = false;

    bool FlagSingleSelectionMode_ = false;
    bool Sort_ = true;

    private ButtonWinCtrl bt_SelectAll;

    /// <summary>
    /// Created on first access with a click handler that checks all; the getter does not place the
    /// button in any container.
    /// </summary>
    public ButtonWinCtrl ButtonSelectAll
    {
      get
      {
        if (bt_SelectAll == null)
        {
          bt_SelectAll = new ButtonWinCtrl(Resources.Icons.PreDef.All) { Size = IconSize.s24.ToSize() };
          bt_SelectAll.Click += new EventHandler(FlagsCheckAll);
        }

        return bt_SelectAll;
      }
    }

    private ButtonWinCtrl bt_DeselectAll;

    public ButtonWinCtrl ButtonDeselectAll
    {
      get
      {
        if (bt_DeselectAll == null)
        {
          bt_DeselectAll = new ButtonWinCtrl(Resources.Icons.PreDef.DeleteRed) { Size = IconSize.s24.ToSize() };
          bt_DeselectAll.Click += new EventHandler(FlagsUncheckAll);
        }

        return bt_DeselectAll;
      }
    }

    public ListView ListView => lv_Flags;

    /// <summary>
    /// Every constructor chains to the last one, defaulting to sorting on and all flags unchecked.
    /// </summary>
    public CheckBoxListWinCtrl() : this(new object[0])
    {
    }

    public CheckBoxListWinCtrl(object[] Labels) : this(Labels, true)
    {
    }

    public CheckBoxListWinCtrl(object[] Labels, bool Sort) : this(Labels, new bool[Labels.Length], Sort)
    {
    }

    public CheckBoxListWinCtrl(object[] Labels, bool[] Flags) : this(Labels, Flags, true)
    {
    }

    /// <summary>
    /// Sort_ is set before anything else because UpdateLabels reads Sort; Labels is assigned before
    /// Flags because the Flags setter checks the length against Labels.
    /// </summary>
    public CheckBoxListWinCtrl(object[] Labels, bool[] Flags, bool Sort)
    {
      Sort_ = Sort;
      #region Create Controls

      lv_Flags = new ListView();

      bcl_Flags = new BaseControlLabelled(lv_Flags) { Label = { Text = "Flags" }, HeightAutoAdapt = true };
      Controls_Add(bcl_Flags);
      #endregion

      this.Labels = Labels;

      Text = "Flags";

      // One menu is shared by this control, the list view and the caption label; its opening
      // handler rebuilds the entries every time.
      ContextMenuStrip = ContextMenuStripNew(This_ContextMenuStrip_Opening);
      lv_Flags.ContextMenuStrip = ContextMenuStrip;
      bcl_Flags.Label.ContextMenuStrip = ContextMenuStrip;

      #region Events

      Load += (s, a) => UpdateControl();

      SizeChanged += (s, a) => UpdateControl();

      BackColorChanged += (s, a) => UpdateColor();
      // A font change re-measures the labels and rebuilds the items, which clears their check
      // boxes, so Flags_ is pushed back afterwards.
      FontChanged += (s, a) =>
      {
        UpdateLabels();
        Flags2Data();
      };

      #endregion

      GotFocus += ((s, a) => Flags2Data());

      lv_Flags.ItemCheck += ((s, a) =>
      {
        // ItemCheck also fires for the Checked writes done by Flags2Data, and those must not count
        // as user input; it fires before the item's own state changes, so Data2Flags reads the old
        // states and a.NewValue is applied on its own.
        if (Flags2DataActive || Flags_.Length == 0)
          return;
        lock (this)
        {
          Data2Flags();

          // In single selection mode, checking an item clears all flags first, and the following
          // Flags2Data unchecks the other items.
          if (FlagSingleSelectionMode && a.NewValue == CheckState.Checked)
          {
            for (int xi = 0; xi < Flags_.Length; xi++)
              Flags_[xi] = false;
          }

          // a.Index is the position in the list view and is mapped to the labels index before
          // Flags_ is written.
          Flags_[FlagsItemsIndex2LabelsIndex(a.Index)] = a.NewValue == CheckState.Checked;

          Flags2Data();

          FlagCheck?.Invoke(this, new ItemCheckEventArgs(FlagsItemsIndex2LabelsIndex(a.Index), a.NewValue, a.CurrentValue));
        }
      });

      lv_Flags.MouseMove += ((ss, ee) =>
      {
        // Tool tips are assigned on hover from ToolTipText, indexed by the item's position in the
        // list view, which after sorting can differ from Labels order.
        ListViewHitTestInfo HitTestInfo = lv_Flags.HitTest(ee.Location);
        if (HitTestInfo.Item != null && ToolTipText.LengthSafe() > HitTestInfo.Item.Index && HitTestInfo.Item.Index >= 0)
          HitTestInfo.Item.ToolTipText = ToolTipText[HitTestInfo.Item.Index];
      });

      #region Load Values

      UpdateColor();
      UpdateLabels();
      this.Flags = Flags;
      #endregion

      lv_Flags.ShowItemToolTips = ToolTip_Active;
    }

    /// <summary>
    /// Holds the ToString text of each label in Labels order; it is the lookup table for mapping
    /// positions to labels indices.
    /// </summary>
    string[] strLabels;

    /// <summary>
    /// Converts item index to labels index
    /// </summary>
    int FlagsItemsIndex2LabelsIndex(int idx)
    {
      // Finds the first label whose text equals the item's text, so duplicate texts all map to the
      // first one; -1 means no match. Example: labels {"b","a"} sorted give items "a","b", so item
      // 0 maps to labels index 1.
      if (lv_Flags.Items[idx] == null)
        return -1;

      string strLabelFlag = lv_Flags.Items[idx].Text;
      for (int xi = 0; xi < strLabels.Length; xi++)
      {
        if (strLabelFlag.CompareTo(strLabels[xi]) == 0)
          return xi;
      }

      return -1;
    }

    /// <summary>Label controls for details items may change the index ors order </summary>
    void UpdateLabels()
    {
      // Width is the widest label text (at least 10) plus two scroll bar widths; the column width
      // is then capped at the client width minus 5.
      int LabelWidth = 10;

      strLabels = new string[Labels_.Length];
      for (int xi = 0; xi < Labels_.Length; xi++)
      {
        strLabels[xi] = Labels_[xi].ToString();
        LabelWidth = Math.Max(LabelWidth, Graphics.MeasureString(strLabels[xi], lv_Flags.Font).ToSize().Width);
      }


      LabelWidthMax = LabelWidth + 2 * SystemInformation.VerticalScrollBarWidth;

      // Rebuilding drops every check state, so callers push Flags_ again afterwards.
      lv_Flags.Items.Clear();
      lv_Flags.Columns.Clear();
      lv_Flags.Columns.Add(ColumnLabelKey, "Flags", Math.Min(LabelWidthMax + 2, this.ClientSize.Width - 5));
      for (int xi = 0; xi < Labels_.Length; xi++)
        lv_Flags.Items.Add(strLabels[xi], strLabels[xi]);
      lv_Flags.View = View.Details;
      lv_Flags.CheckBoxes = true;
      lv_Flags.HeaderStyle = ColumnHeaderStyle.None;
      lv_Flags.Activation = ItemActivation.OneClick;
      // Sorting is ascending by item text, which is why positions are mapped by text rather than
      // by index.
      if (Sort)
      {
        lv_Flags.Sorting = SortOrder.Ascending;
        lv_Flags.Sort();
      }
    }

    bool Flags2DataActive = false;
    /// <summary>
    /// For each position xi in the list view, looks up its labels index and sets the check box from
    /// Flags_; the flag lets the ItemCheck handler ignore these writes and makes nested calls
    /// return at once.
    /// </summary>
    void Flags2Data()
    {
      if (Flags2DataActive)
        return;
      lock (this)
      {
        Flags2DataActive = true;
        try
        {
          int idx;
          for (int xi = 0; xi < Flags_.Length; xi++)
          {
            idx = FlagsItemsIndex2LabelsIndex(xi);
            if (idx >= 0)
              lv_Flags.Items[xi].Checked = Flags_[idx];
          }
        }
        finally { Flags2DataActive = false; }
      }
    }

    /// <summary>
    /// Copies check boxes into Flags_ by labels index; an item count that differs from
    /// Flags_.Length is reported instead of copied, and the method does nothing while Flags2Data is
    /// running.
    /// </summary>
    void Data2Flags()
    {
      if (Flags2DataActive)
        return;

      int idx;
      if (Flags_.Length != lv_Flags.Items.Count)
        ExceptionRequest(
          "CheckBoxListWinCtrl.Data2Flags: Array size missmatch, Flags.Length = " + Flags_.Length + ", lv_Flags.Items.Count = " + lv_Flags.Items.Count + ".");
      else
      {
        for (int xi = 0; xi < Flags_.Length; xi++)
        {
          idx = FlagsItemsIndex2LabelsIndex(xi);
          if (idx >= 0)
            Flags_[idx] = lv_Flags.Items[xi].Checked;
        }
      }
    }

    bool UpdateControlActive = false;
    /// <summary>
    /// Places the labelled list at the origin and sizes it to the client width; the height is
    /// capped at Height_AllItemsVisible when HeightAutoAdapt is set. With SizeAutoAdapt, resizing
    /// the control raises SizeChanged again, which the UpdateControlActive guard makes return at
    /// once. Exceptions are reported through ExceptionRequest, and the view is synced once more
    /// after the guard is released.
    /// </summary>
    protected virtual void UpdateControl()
    {
      if (UpdateControlActive)
        return;
      lock (this)
      {
        UpdateControlActive = true;
        SuspendLayout();
        try
        {
          bcl_Flags.Location = new System.Drawing.Point(0, 0);
          lv_Flags.Columns[ColumnLabelKey].Width = Math.Min(LabelWidthMax + 2, this.ClientSize.Width - 5);
          bcl_Flags.Size = new System.Drawing.Size(this.ClientSize.Width, Math.Min(this.ClientSize.Height, HeightAutoAdapt ? Height_AllItemsVisible : this.ClientSize.Height));
          Flags2Data();
          if (SizeAutoAdapt)
            this.Size = bcl_Flags.Size;
        }
        catch (Exception Ex)
        { ExceptionRequest(this.GetType() + ".UpdateControl: Exception updating controls Size and Location.", Ex); }
        finally
        {
          ResumeLayout();
          UpdateControlActive = false;
        }
      }

      Flags2Data();
    }

    /// <summary>
    /// Sets every flag, pushes them to the view and raises FlagCheck with index -1 and SelectAll.
    /// </summary>
    public void FlagsCheckAll()
    {
      for (int xi = 0; xi < Flags_.Length; xi++)
        Flags_[xi] = true;
      Flags2Data();
      FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Checked, CheckState.Unchecked, ItemCheckStatus.SelectAll));
    }

    void FlagsCheckAll(object s, EventArgs e) => FlagsCheckAll();

    /// <summary>
    /// Clears every flag, pushes them to the view and raises FlagCheck with index -1 and
    /// DeselectAll.
    /// </summary>
    public void FlagsUncheckAll()
    {
      for (int xi = 0; xi < Flags_.Length; xi++)
        Flags_[xi] = false;
      Flags2Data();
      FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Unchecked, CheckState.Checked, ItemCheckStatus.DeselectAll));
    }

    void FlagsUncheckAll(object s, EventArgs e) => FlagsUncheckAll();

    /// <summary>
    /// Adds the taller of the caption label and the counter control, plus 6, to the list height,
    /// e.g. a 57 px list with a 15 px label gives 78.
    /// </summary>
    public int Height_AllItemsVisible
    {
      get
      {
        int Offset = bcl_Flags.Label.Height;
        if (bcl_Flags.LabelCounterControl != null)
          Offset = Math.Max(Offset, bcl_Flags.LabelCounterControl.Height);

        return Lv_Flags_Height_AllItemsVisible + Offset + 6;
      }
    }

    /// <summary>
    /// Sums the item row heights plus 6, e.g. three 17 px rows give 57; with no items one measured
    /// text line plus 4 stands in for the rows.
    /// </summary>
    private int Lv_Flags_Height_AllItemsVisible
    {
      get
      {
        int Rows = Graphics.MeasureString("123gT", lv_Flags.Font).ToSize().Height + 4;
        if (lv_Flags.Items.Count > 0)
        {
          Rows = 0;
          for (int xi = 0; xi < lv_Flags.Items.Count; xi++)
            Rows += lv_Flags.GetItemRect(xi).Height;
        }

        return Rows + 6;
      }
    }

    /// <summary>
    /// Converts a point from this control's coordinates into the list view's by way of screen
    /// coordinates.
    /// </summary>
    public ListViewHitTestInfo HitTest(System.Drawing.Point point) => lv_Flags.HitTest(lv_Flags.PointToClient(PointToScreen(point)));

    void UpdateColor()
    {
      lv_Flags.BackColor = SystemColors.Window;
      lv_Flags.ForeColor = SystemColors.WindowText;
    }

    /// <summary>
    /// Appends the entries at the end of tsic and returns how many were added; the bulk entries are
    /// left out in single selection mode.
    /// </summary>
    public int AddMenuItem_Selection(ToolStripItemCollection tsic, int pos)
    {
      int tsic_entr_pre = tsic.Count;
      pos = pos.Max(0).Min(tsic_entr_pre);

      if (FlagSingleSelectionMode == false)
      {
        {
          tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.All.ToBitmap(ToolStripBarIconSize), "Select all", FlagsCheckAll));
          tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripBarIconSize), "Deselect all", FlagsUncheckAll));
          // Invert reads the view first so that unsynced clicks are included, then flips every
          // flag.
          tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.InvertSelection.ToBitmap(ToolStripBarIconSize), "Invert", ((s, e) =>
          {
            Data2Flags();
            for (int xi = 0; xi < Flags_.Length; xi++)
              Flags_[xi] = !Flags_[xi];
            Flags2Data();
            FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Unchecked, CheckState.Checked, ItemCheckStatus.InvertAll));
          })));
        }
        if (OfferReset)
          tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Undo.ToBitmap(ToolStripBarIconSize), "Reset", (s, e) =>
          {
            Reset();
            FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Unchecked, CheckState.Checked, ItemCheckStatus.Reset));
          }));
      }

      // The toggle shows the current mode as its checked state, and using it raises FlagCheck with
      // index -1 and SingleFlag.
      if (OfferFlagSingleSelectionMode_)
      {
        tsic.SeparatorAddIfNonEmpty();

        tsic.Add(ToolStripMenuItemNew("Single selection mode", (s, e) =>
        {
          FlagSingleSelectionMode = !FlagSingleSelectionMode;
          FlagCheck?.Invoke(this, new ItemCheckEventArgs(-1, CheckState.Unchecked, CheckState.Checked));
        }, FlagSingleSelectionMode));
      }

      return tsic.Count - tsic_entr_pre;
    }

    /// <summary>
    /// Keeps the control, the list view and the caption label on the same menu.
    /// </summary>
    public override ContextMenuStrip ContextMenuStrip
    {
      get => base.ContextMenuStrip;

      set
      {
        base.ContextMenuStrip = value;
        lv_Flags.ContextMenuStrip = value;
        bcl_Flags.Label.ContextMenuStrip = value;
      }
    }

    public event CancelEventHandler ContextMenuStrip_Opening;

    /// <summary>
    /// Rebuilds the menu on each opening: selection entries, a separator, tool tip entries, then
    /// any entries from outside subscribers. With no flags it returns early with the menu empty,
    /// and the opening is cancelled when no entries remain.
    /// </summary>
    void This_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
    {
      ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
      tsic.Clear();

      if (Flags_.Length == 0)
        return;

      AddMenuItem_Selection(tsic, tsic.Count);
      tsic.SeparatorAdd();

      AddMenuItems_ToolTip(tsic);
      ContextMenuStrip_Opening?.Invoke(sender, args);

      if (tsic.Count == 0)
        args.Cancel = true;
    }

    /// <summary>
    /// Tells FlagCheck handlers which action caused the change; every value except SingleFlag comes
    /// with index -1.
    /// </summary>
    public enum ItemCheckStatus
    {
      SingleFlag,
      SelectAll,
      DeselectAll,
      InvertAll,
      Reset
    }
  }
}
