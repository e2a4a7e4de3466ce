/*
 * Defines a DataGridView column for numbers that carry a unit, together with static helpers that
 * build a "Column width" menu mapping readable names to the grid's auto-size modes. Each column
 * keeps its unit, value range, tool-tip mode and display flags, and raises a change event for most
 * of them. The header shows the raw header text with " <unit>" appended while DisplayUnit is off,
 * and the header is refreshed whenever the unit's standard changes. The column's context menu is
 * rebuilt on every opening: the unit item, the Options submenu and the column-width submenu are
 * added in that order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public class DataGridViewUnitNumberColumn : DataGridViewColumn, ICloneable, IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body adds this instance to al_New, so
        /// ObjId is the count of columns created before this one: 0 for the first, 1 for the
        /// second.
        /// </summary>
        private int ObjId = al_New.Count;

        private const string txt_mi_ColumnWidth = "Column width";
        /// <summary>
        /// Lazily built cache behind DataGridViewAutoSizeColumnsMode_Names; null means it will be
        /// rebuilt from the enum on the next read.
        /// </summary>
        private static string[] DataGridViewAutoSizeColumnMode_Names_ = null;
        private static readonly string nl = Environment.NewLine;
        /// <summary>
        /// Every constructed column adds a weak reference here, so the count rises per instance
        /// without keeping instances alive.
        /// </summary>
        private static ArrayList al_New = new ArrayList();
        /// <summary>
        /// Counts disposals; the explicit Dispose raises it once per column because of its Disposed
        /// guard.
        /// </summary>
        private static long l_Disposed = 0;

        /// <summary>
        /// The readable names returned here are also what DataGridViewAutoSizeColumnsModeFromName
        /// matches against, so the menu built below depends on both staying in step; unlisted
        /// values fall back to the enum's own name.
        /// </summary>
        public static string DataGridViewAutoSizeColumnsMode_Name(DataGridViewAutoSizeColumnsMode mode)
        {
            switch (mode)
            {
                case DataGridViewAutoSizeColumnsMode.Fill:
                    return "Fill control";
                case DataGridViewAutoSizeColumnsMode.None:
                    return "No adjustment";
                case DataGridViewAutoSizeColumnsMode.ColumnHeader:
                    return "Fit column header";
                case DataGridViewAutoSizeColumnsMode.AllCells:
                    return "Fit all cells";
                case DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader:
                    return "Fit cells except header";
                case DataGridViewAutoSizeColumnsMode.DisplayedCells:
                    return "Fit visible cells";
                case DataGridViewAutoSizeColumnsMode.DisplayedCellsExceptHeader:
                    return "Fit visible cells except headers";
            }

            return Enum.GetName(typeof(DataGridViewAutoSizeColumnsMode), mode);
        }

        /// <summary>
        /// The array follows Enum.GetValues order, so index i names the i-th enum value.
        /// </summary>
        public static string[] DataGridViewAutoSizeColumnsMode_Names
        {
            get
            {
                if (DataGridViewAutoSizeColumnMode_Names_ == null)
                {
                    DataGridViewAutoSizeColumnsMode[] modes
              = new ArrayList(
                Enum.GetValues(typeof(DataGridViewAutoSizeColumnsMode))
                ).ToArray(typeof(DataGridViewAutoSizeColumnsMode))
                    as DataGridViewAutoSizeColumnsMode[];
                    DataGridViewAutoSizeColumnMode_Names_
                  = new string[modes.Length];
                    for (int i = 0; i < modes.Length; i++)
                        DataGridViewAutoSizeColumnMode_Names_[i]
                      = DataGridViewAutoSizeColumnsMode_Name(modes[i]);
                }
                return DataGridViewAutoSizeColumnMode_Names_;
            }
            set
            {
                // An array whose length differs from the number of enum values is dropped, which
                // makes the next read rebuild the default names.
                if (value != null)
                    if (value.Length
                        != Enum.GetValues(typeof(DataGridViewAutoSizeColumnsMode)).Length)
                        value = null;
                DataGridViewAutoSizeColumnMode_Names_ = value;
            }
        }

        /// <summary>
        /// Compares each mode's readable name with Name using string.CompareTo; if nothing matches,
        /// including a null Name, it returns the out-of-range value -1 cast to the enum.
        /// </summary>
        public static DataGridViewAutoSizeColumnsMode DataGridViewAutoSizeColumnsModeFromName(string Name)
        {
            DataGridViewAutoSizeColumnsMode[] modes
         = new ArrayList(
           Enum.GetValues(typeof(DataGridViewAutoSizeColumnsMode))
           ).ToArray(typeof(DataGridViewAutoSizeColumnsMode))
           as DataGridViewAutoSizeColumnsMode[];

            for (int i = 0; i < modes.Length; i++)
            {
                if (DataGridViewAutoSizeColumnsMode_Name(modes[i]).CompareTo(Name)
                    == 0)
                    return modes[i];
            }
            return (DataGridViewAutoSizeColumnsMode)(-1);
        }

        public static string AddMenuItem_DataGridView_AutoSizeColumnsMode_Text
        {
            get
            {
                return txt_mi_ColumnWidth;
            }
        }

        /// <summary>
        /// The default list leaves out None, so this menu offers no "No adjustment" entry.
        /// </summary>
        public static void AddMenuItem_DataGridView_AutoSizeColumnsMode(ToolStripItemCollection tsic, DataGridView dgv)
        {
            AddMenuItem_DataGridView_AutoSizeColumnsMode(tsic
            , new DataGridViewAutoSizeColumnsMode[]
              {
          DataGridViewAutoSizeColumnsMode.Fill
        , DataGridViewAutoSizeColumnsMode.AllCells
        , DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader
        , DataGridViewAutoSizeColumnsMode.DisplayedCells
        , DataGridViewAutoSizeColumnsMode.DisplayedCellsExceptHeader
        , DataGridViewAutoSizeColumnsMode.ColumnHeader
              }
            , dgv);
        }

        /// <summary>
        /// A null Modes offers every enum value. Each item's text is a readable mode name, and the
        /// shared click handler turns the clicked text back into a mode through
        /// DataGridViewAutoSizeColumnsModeFromName. The entry matching the grid's current mode is
        /// passed true as the third argument.
        /// </summary>
        public static void AddMenuItem_DataGridView_AutoSizeColumnsMode(ToolStripItemCollection tsic, DataGridViewAutoSizeColumnsMode[] Modes, DataGridView dgv)
        {
            if (Modes == null)
                Modes = new ArrayList(
                    Enum.GetValues(typeof(DataGridViewAutoSizeColumnsMode))
                    ).ToArray(typeof(DataGridViewAutoSizeColumnsMode))
                    as DataGridViewAutoSizeColumnsMode[];

            EventHandler EH
          = new EventHandler(
            delegate (Object s, EventArgs e)
            {
                dgv.AutoSizeColumnsMode
              = DataGridViewAutoSizeColumnsModeFromName(
                (s as ToolStripMenuItem).Text);
            }
            );

            ToolStripMenuItem tsmi
                = BaseControl.ToolStripMenuItemNew(txt_mi_ColumnWidth);

            for (int i = 0; i < Modes.Length; i++)
                tsmi.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        DataGridViewAutoSizeColumnsMode_Name(Modes[i])
                    , EH
                    , Modes[i] == dgv.AutoSizeColumnsMode)
                );

            tsic.Add(tsmi);
        }

        private bool ValueIsDifferential_ = false;
        private Basics.IUnit Unit_;
        private IRangeScalar ValueRange_ = RangeScalar.NegInf2PosInf;
        private Color OutOfRangeColor_ = Color.Red;
        private UnitLabelToolTip UnitLabelToolTip_
      = BasicsWinCtrl.UnitLabelToolTip.FullNumberCurrentUnit;
        private bool UnitChangeOnInput_ = false;
        private bool DisplayUnit_ = true;
        /// <summary>
        /// All other constructors chain here, so every column registers in al_New, gets the unit
        /// cell template with centred cells and header, gets a context menu that rebuilds itself
        /// when opening, and starts with Basics.Unit.None.
        /// </summary>
        public DataGridViewUnitNumberColumn() : base()
        {
            al_New.Add(new WeakReference(this));

            this.CellTemplate = new DataGridViewUnitNumberCell();
            this.CellTemplate.Style.Alignment
          = DataGridViewContentAlignment.MiddleCenter;
            this.HeaderCell.Style.Alignment
          = this.CellTemplate.Style.Alignment;

            this.ContextMenuStrip
          = BaseControl.ContextMenuStripNew(
            new System.ComponentModel.CancelEventHandler(
                this.ContextMenuStrip_Opening)
            );
            Unit = Basics.Unit.None;
        }

        public DataGridViewUnitNumberColumn(string Name, string HeaderText, Basics.IUnit Unit)
            : this(Name, Unit)
        {
            this.HeaderText = HeaderText;
        }

        public DataGridViewUnitNumberColumn(string Name, string HeaderText, Basics.IUnit Unit, bool ReadOnly)
            : this(Name, HeaderText, Unit)
        {
            this.ReadOnly = ReadOnly;
        }

        /// <summary>
        /// Name must not be null because Contains is called on it. The tool-tip prefix is set
        /// through its field, so UnitLabelToolTipPrefixChanged is not raised. For a Name of
        /// "Length" + newline + "max", the prefix becomes "Length = ".
        /// </summary>
        public DataGridViewUnitNumberColumn(string Name, Basics.IUnit Unit)
            : this()
        {
            this.Name = Name;
            this.Unit = Unit;
            HeaderText = Name;
            UnitLabelToolTipPrefix_ = Name;
            if (Name.Contains(nl))
                UnitLabelToolTipPrefix_
              = Name.Split(new string[] { nl }, 10,
                StringSplitOptions.RemoveEmptyEntries)[0];
            UnitLabelToolTipPrefix_ += " = ";
        }

        private string HeaderText_ = string.Empty;
        /// <summary>
        /// Keeps the text without the unit suffix; UpdateHeaderText writes the displayed form into
        /// base.HeaderText.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return HeaderText_;
            }
            set
            {
                if (value == null) value = string.Empty;
                HeaderText_ = value;
                UpdateHeaderText();
            }
        }
        /// <summary>
        /// An empty header text leaves the base header untouched. With "Length", DisplayUnit off
        /// and a standard short name "m", the grid shows "Length &lt;m&gt;".
        /// </summary>
        private void UpdateHeaderText()
        {
            if (HeaderText_ == string.Empty) return;
            string txt = HeaderText_;
            if (!DisplayUnit_)
                txt += " <" + Unit_.Standard.ShortName + ">";

            base.HeaderText = txt;
        }

        public bool DisplayUnit
        {
            get
            {
                return DisplayUnit_;
            }
            set
            {
                // Returns early when nothing changes, so repeated sets neither rebuild the header
                // nor raise DisplayUnitChanged.
                if (DisplayUnit_ == value) return;
                DisplayUnit_ = value;
                UpdateHeaderText();
                if (DisplayUnitChanged != null)
                    DisplayUnitChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler DisplayUnitChanged;

        public Basics.IUnit Unit
        {
            get
            {
                return Unit_;
            }
            set
            {
                // Null is replaced by Basics.Unit.NoneSiOnly, so Unit_ is never null after the
                // first assignment.
                if (value == null) value = Basics.Unit.NoneSiOnly;
                // The column unsubscribes from the previous unit before subscribing to the new
                // one, so a replaced unit no longer refreshes this header. The header itself is
                // not rebuilt here; it is rebuilt only when the unit's standard changes or another
                // header input changes.
                if (Unit_ != null)
                    Unit_.StandardChange -= Unit_StandardChange;
                Unit_ = value;
                Unit_.StandardChange += Unit_StandardChange;
                if (UnitChanged != null)
                    UnitChanged(this, EventArgs.Empty);
            }
        }

        private void Unit_StandardChange(object sender, EventArgs e)
        {
            UpdateHeaderText();
        }

        public event EventHandler UnitChanged;

        public Basics.IRangeScalar ValueRange
        {
            get
            {
                return ValueRange_;
            }
            set
            {
                // Null means unbounded, from negative to positive infinity.
                if (value == null)
                    value = RangeScalar.NegInf2PosInf;
                ValueRange_ = value;
                if (ValueRangeChanged != null)
                    ValueRangeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueRangeChanged;

        public virtual UnitLabelToolTip UnitLabelToolTip
        {
            get
            {
                return UnitLabelToolTip_;
            }
            set
            {
                UnitLabelToolTip_ = value;
                if (UnitLabelToolTipChanged != null)
                    UnitLabelToolTipChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitLabelToolTipChanged;

        private string UnitLabelToolTipPrefix_ = string.Empty;
        public virtual string UnitLabelToolTipPrefix
        {
            get
            {
                return UnitLabelToolTipPrefix_;
            }
            set
            {
                if (value == null) value = string.Empty;
                if (UnitLabelToolTipPrefix_ == value) return;
                UnitLabelToolTipPrefix_ = value;
                if (UnitLabelToolTipPrefixChanged != null)
                    UnitLabelToolTipPrefixChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitLabelToolTipPrefixChanged;

        public bool ValueIsDifferential
        {
            get
            {
                return ValueIsDifferential_;
            }
            set
            {
                if (ValueIsDifferential_ == value) return;
                ValueIsDifferential_ = value;
                // Invalidation makes the grid repaint this column's cells with the new setting; a
                // column not yet in a grid skips this step.
                if (DataGridView != null)
                    DataGridView.InvalidateColumn(Index);
                if (ValueIsDifferentialChanged != null)
                    ValueIsDifferentialChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueIsDifferentialChanged;

        public bool UnitChangeOnInput
        {
            get
            {
                return UnitChangeOnInput_;
            }
            // Unlike the other settings, this one raises no change event.
            set
            {
                UnitChangeOnInput_ = value;
            }
        }

        private void ContextMenuStrip_Opening(object sender,
            System.ComponentModel.CancelEventArgs args)
        {
            ToolStripItemCollection tsic
          = (sender as ContextMenuStrip).Items;
            // Clearing first means every opening shows items that reflect the current unit and
            // settings instead of items added on earlier openings.
            tsic.Clear();
            ContextMenuStrip_Opening_Attach(sender, args);
            if (DataGridView != null)
            {
                // Attach has just ensured an Options item exists in the collection, so this lookup
                // finds it.
                ToolStripMenuItem tsmiOptions
                  = tsic[
                        BaseControl.ToolStripItemIdxFromText(
                            BaseControl.ToolStripMenuItemText_Options
                    , tsic)
                    ] as ToolStripMenuItem;

                AddMenuItem_DataGridView_AutoSizeColumnsMode(
                  tsmiOptions.DropDownItems
                , DataGridView);
            }
        }

        /// <summary>
        /// This method is public so the unit and Options entries can be added to any context menu.
        /// If the menu already has an Options item, that item is extended; otherwise a new one is
        /// created and appended after the unit item.
        /// </summary>
        public void ContextMenuStrip_Opening_Attach(object sender,
            System.ComponentModel.CancelEventArgs args)
        {
            ToolStripItemCollection tsic
          = (sender as ContextMenuStrip).Items;
            tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit(
                "'" + Unit_.Id.Name + "' unit"
            , Unit_));
            int Idx
            = BaseControl.ToolStripItemIdxFromText(BaseControl.ToolStripMenuItemText_Options, tsic);
            ToolStripMenuItem tsmiOptions = null;
            if (Idx >= 0)
                tsmiOptions = tsic[Idx] as ToolStripMenuItem;
            if (tsmiOptions == null)
                tsmiOptions
              = BaseControl.ToolStripMenuItemNew(BaseControl.ToolStripMenuItemText_Options);

            tsmiOptions.DropDownItems.Add(
            BaseControl.ToolStripMenuItemNew("'" + Unit_.Id.Name + "' numbers with unit",
            delegate (object s, EventArgs e)
            {
                // The item toggles the display flag through the property, so the header and
                // DisplayUnitChanged follow.
                DisplayUnit = !DisplayUnit_;
            }
            , DisplayUnit_)
            );

            ToolStripMenuItem tsmiUnitLabelToolTip
              = BaseControl.ToolStripMenuItemNew("Tool tip");
            // The handler trims the clicked text and casts its index in
            // UnitNumberWinCtrl.UnitLabelToolTip_Names to UnitLabelToolTip. That names array must
            // therefore be in the same order as the enum values.
            EventHandler EH
              = delegate (Object s, EventArgs e)
                {
                    lock (this)
                    {
                        string Name
                      = (s as ToolStripMenuItem).Text.Trim();
                        for (int i = 0; i < UnitNumberWinCtrl.UnitLabelToolTip_Names.Length; i++)
                            if (Name.CompareTo(UnitNumberWinCtrl.UnitLabelToolTip_Names[i]) == 0)
                            {
                                UnitLabelToolTip = (UnitLabelToolTip)i; return;
                            }
                    }
                };

            for (int i = 0; i < UnitNumberWinCtrl.UnitLabelToolTip_Names.Length; i++)
                tsmiUnitLabelToolTip.DropDownItems.Add(
                    BaseControl.ToolStripMenuItemNew(
                        UnitNumberWinCtrl.UnitLabelToolTip_Names[i], EH
                        , i == (int)UnitLabelToolTip_
                        )
                    );

            tsmiOptions.DropDownItems.Add(tsmiUnitLabelToolTip);

            // Add only when the Options item was newly created, so an existing one is not listed
            // twice.
            if (!tsic.Contains(tsmiOptions))
                tsic.Add(tsmiOptions);
        }

        /// <summary>
        /// After base.Clone, the private column state is copied. Unit goes through its property so
        /// the clone subscribes to the unit's StandardChange itself.
        /// </summary>
        public override object Clone()
        {
            DataGridViewUnitNumberColumn dguc = base.Clone() as DataGridViewUnitNumberColumn;
            dguc.Unit = Unit_;
            dguc.UnitLabelToolTip_ = UnitLabelToolTip_;
            dguc.DisplayUnit_ = DisplayUnit_;
            dguc.ValueIsDifferential_ = ValueIsDifferential_;
            dguc.ValueRange_ = ValueRange_;
            dguc.OutOfRangeColor_ = OutOfRangeColor_;
            dguc.UnitChangeOnInput_ = UnitChangeOnInput_;
            dguc.DisplayUnit_ = DisplayUnit_;
            dguc.UnitLabelToolTipPrefix_ = UnitLabelToolTipPrefix_;
            return dguc;
        }

        private bool Disposed = false;
        /// <summary>
        /// UnitChanged is cleared before Unit is reset, so the reset raises no event. Setting Unit
        /// to null installs NoneSiOnly, which unsubscribes from the old unit's StandardChange so
        /// that unit no longer refers back to this column.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            l_Disposed++;
            UnitChanged = null;
            Unit = null;
        }
    }
}
