/*
 * Shows the exceptions held by an exception collector as read-only text in a labelled text box,
 * with a filter box, a Close button and a three-button strip for trace, copy and clear, plus a
 * dialog form that hosts the control. UpdateData is the single refresh path: the collector setter,
 * trace toggling, filter edits, menu choices and clearing all call it to rebuild the text, the
 * "shown / total" label and the copy and clear button states. UpdateControl lays out the children
 * on load and resize. The context menus are rebuilt each time they open, so their check marks
 * follow the current depth, history length, filter options and word wrap.
 */
using Basics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Resources;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Control listing the exceptions of an exception collector with filter, trace and history options.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class ExceptionCollectorWinCtrl : BaseControl
    {
        private BaseControlLabelled bcl_Text;
        private TextBox tb_Text, tb_Filter;
        private Button bt_OK;
        private ButtonWinCtrl bt_Clear, bt_CopyAll, bt_Trace;
        private ControlArrayWinCtrl ca_Buttons;

        /// <summary>
        /// Choices offered in the "History length" menu; the matching entry is checked when the
        /// collector's maximum equals one of them.
        /// </summary>
        private static int[] Exceptions_Length_Max_PreDef = new int[] { 3, 10, 30, 100, 300, 1000 };
        private const int Exceptions_Length_Max_Unlimited = 2147483646;
        /// <summary>
        /// Depth used for the "all" menu entry and as the initial depth, so the menu starts with
        /// "all" checked.
        /// </summary>
        private const int LevelDepth_all = 64;
        private const string txt_ListLabel = "exceptions ";
        /// <summary>
        /// The filter defaults to substring matching that ignores case; the filter box context menu
        /// toggles both options.
        /// </summary>
        private bool Filter_StartsWith = false,
            Filter_IgnoreCase = true, ShowTrace_ = false;
        private ExceptionCollector ec;
        private int LevelDepth = LevelDepth_all;
        private int[] LevelDepth_PreDef = new int[] { 1, 2, 3, 5, 10 };
        /// <summary>
        /// Re-entrance guard for UpdateControl, because setting Height there raises SizeChanged,
        /// which calls UpdateControl again.
        /// </summary>
        private bool UpdateControlActive = false;

        private static IconSize ButtonSize { get { return ToolStripBarIconSize; } }

        public ExceptionCollectorWinCtrl() : base()
        {
            // The key returned by the license provider must equal the GUID string of this type, or
            // construction fails with an exception.
            if (LicenseManager.Validate(typeof(ExceptionCollectorWinCtrl), this).
                LicenseKey.CompareTo(typeof(
                ExceptionCollectorWinCtrl).GUID.ToString()) != 0)
                throw new Exception("License for '" + GetType().FullName + "' was not granted.");
            tb_Text = new TextBox();
            tb_Text.Font = FontDefault;
            tb_Text.ScrollBars = ScrollBars.Both;
            tb_Text.Multiline = true;
            tb_Text.ReadOnly = true;
            tb_Text.WordWrap = false;
            bt_Clear = new ButtonWinCtrl(Icons.PreDef.DeleteRed.ToBitmap(ButtonSize));
            bt_Clear.ImagePadding = ButtonImagePadding;
            bt_Clear.PushButtonMode = true;
            bt_Clear.ToolTip_Caption = "Clear exception history.";
            bt_CopyAll = new ButtonWinCtrl(Icons.PreDef.DocDouble.ToBitmap(ButtonSize).
                Overlay(Icons.PreDef.OverlayAll.ToBitmap(ButtonSize)));
            bt_CopyAll.ImagePadding = ButtonImagePadding;
            bt_CopyAll.PushButtonMode = true;
            bt_CopyAll.ToolTip_Caption = "Copy entire history to clip board.";
            bt_Trace = new ButtonWinCtrl(Icons.PreDef.MagnifierLeft.ToBitmap(ButtonSize),
                Icons.PreDef.MagnifierLeft.ToBitmap(ButtonSize).Overlay(
                Icons.PreDef.OverlayDeleteRed.ToBitmap(ButtonSize)));
            bt_Trace.ImagePadding = ButtonImagePadding;
            bt_Trace.PushButtonMode = false;
            ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal,
                bt_Trace, bt_CopyAll, bt_Clear);
            bcl_Text = new BaseControlLabelled(tb_Text, ca_Buttons);
            bcl_Text.Text = txt_ListLabel;
            bcl_Text.LabelCounterWinCtrl_AssignLabelHeight = false;
            tb_Filter = new TextBox();
            // The placeholder text is set before the TextChanged handler is attached below, so it
            // cannot trigger UpdateData while no collector is assigned yet.
            tb_Filter.Text = FilterText;
            tb_Filter.TextAlign = HorizontalAlignment.Left;
            bt_OK = new Button();
            bt_OK.Text = "Close";
            bt_OK.Font = FontLabelDefault;
            Controls_Add(bcl_Text);
            Controls_Add(tb_Filter);
            Controls_Add(bt_OK);
            FontLabelChanged += (s, a) => { UpdateFont(); };
            FontChanged += (s, a) => { UpdateFont(); };
            SizeChanged += (s, a) => { UpdateControl(); };
            Load += (s, a) => { UpdateControl(); };
            BackColorChanged += (s, a) => { UpdateColor(); };
            ForeColorChanged += (s, a) => { UpdateColor(); };
            tb_Filter.TextChanged += (s, a) =>
            {
                // Typing the placeholder text itself is not treated as a filter change.
                if (FilterText.CompareTo(tb_Filter.Text) != 0)
                    UpdateData();
            };
            tb_Filter.LostFocus += (s, a) =>
            {
                if (tb_Filter.Text.Length == 0) tb_Filter.Text = FilterText;
            };
            tb_Filter.GotFocus += (object s, EventArgs e) =>
            {
                if (tb_Filter.Text.CompareTo(FilterText) == 0)
                    tb_Filter.Text = string.Empty;
            };
            bt_CopyAll.Click += bt_CopyAll_Click;
            bt_Clear.Click += bt_Clear_Click;
            bt_Trace.Click += bt_Trace_Click;
            ContextMenuStrip = ContextMenuStripNew(ContextMenuStrip_Opening);
            tb_Filter.ContextMenuStrip = ContextMenuStripNew(tb_Filter_ContextMenuStrip_Opening);
            tb_Text.ContextMenuStrip = ContextMenuStripNew(tb_Text_ContextMenuStrip_Opening);
            // Assigning null makes the setter create an empty collector, and UpdateData needs one;
            // it must come before the ShowTrace assignment, which also runs UpdateData.
            ExceptionCollector = null;
            ToolTip.SetToolTip(tb_Filter, ListControlLabelledWithFilterWinCtrl.FilterToolTip);
            UpdateColor();
            ShowTrace = !ShowTrace; // Force update
        }

        public ExceptionCollectorWinCtrl(ExceptionCollector ec) : this()
        {
            ExceptionCollector = ec;
        }

        public ExceptionCollector ExceptionCollector
        {
            get { return ec; }
            set
            {
                // A null value is replaced by a new, empty collector, so ec is never null after
                // construction.
                if (value is null) value = new ExceptionCollector();
                ec = value;
                UpdateData();
            }
        }
        public Button ButtonOK { get { return bt_OK; } }
        public bool ShowTrace
        {
            get { return ShowTrace_; }
            set
            {
                // The early return means a setter call only takes effect when the value changes;
                // the constructor relies on this by assigning the negated value, which leaves
                // trace shown at start.
                if (ShowTrace_ == value) return;
                ShowTrace_ = value;
                bt_Trace.State = ShowTrace_;
                bt_Trace.ToolTip_Caption = "Add or hide trace information.\n\nSelected: " +
                    (ShowTrace_ ? "Show trace" : "Hide trace");
                UpdateData();
            }
        }
        /// <summary>
        /// The placeholder shown in an empty filter box; it changes with the "Start with" option,
        /// and any text equal to it counts as no filter.
        /// </summary>
        private string FilterText { get { return Filter_StartsWith ? "Start with (filter)" : "Filter"; } }

        private void UpdateControl()
        {
            if (UpdateControlActive) return;
            // SuspendLayout and the finally block keep layout suspended only while sizes and
            // positions are set, and clear the guard even if an exception is reported.
            lock (this)
            {
                UpdateControlActive = true;
                SuspendLayout();
                try
                {
                    int h = 0;
                    int dr = ButtonSize.ToInt();
                    // Each button cell is the icon size plus the strip's spacing, grown by the
                    // image padding; the strip width is that cell width times the number of
                    // buttons, three here.
                    Size size = new Size(dr + ca_Buttons.dX, dr + ca_Buttons.dY).Inflate(ButtonImagePadding);
                    ca_Buttons.Size = new Size(size.Width * ca_Buttons.ClientControls.Length, size.Height);
                    bt_OK.SizeAssignDefault();
                    tb_Filter.Width = ClientSize.Width - (bt_OK.Width + 2 * dX);
                    // The list takes the full width and all height except the bottom row, whose
                    // height is the taller of filter box and Close button plus a gap of 2 * dY.
                    bcl_Text.Size = new Size(ClientSize.Width,
                        ClientSize.Height - (Math.Max(tb_Filter.Height, bt_OK.Height) + 2 * dY));
                    bcl_Text.Location = new Point(0, 0);
                    h = bcl_Text.Bottom + 2 * dY;
                    tb_Filter.Location = new Point(0, h);
                    // The Close button is right-aligned with the list and shares the filter box's
                    // top, so both sit on one row.
                    bt_OK.Location = new Point(bcl_Text.Right - bt_OK.Width, tb_Filter.Top);
                    h = Math.Max(tb_Filter.Bottom, bt_OK.Bottom);
                    // With height auto-adapt, the control height is set to the bottom of that row.
                    if (HeightAutoAdapt) Height = h;
                }
                catch (Exception exc)
                {
                    ExceptionRequest("ExceptionCollectorWinCtrl.UpdateControl: " +
                        "Exception updating controls Size and Location.", exc);
                }
                finally
                {
                    ResumeLayout();
                    UpdateControlActive = false;
                }
            }
        }

        private void UpdateColor()
        {
            tb_Filter.BackColor = BackColor;
            tb_Filter.ForeColor = ForeColor;
            bcl_Text.BackColor = BackColor;
            bcl_Text.ForeColor = ForeColor;
            // The Close button and the exception text keep system colors; only the filter box and
            // the labelled frame follow the control's own colors.
            bt_OK.BackColor = SystemColors.Control;
            bt_OK.ForeColor = SystemColors.WindowText;
            tb_Text.BackColor = SystemColors.Window;
            tb_Text.ForeColor = SystemColors.WindowText;
        }

        private void UpdateFont()
        {
            bt_OK.Font = FontLabel;
        }

        private void UpdateData()
        {
            // Obtain filter properties and exceptions from exception collector
            string f = tb_Filter.Text;
            // The filter is active only when the box holds text that is neither empty nor the
            // placeholder.
            bool filter = (f.CompareTo(FilterText) != 0) && (f.Length > 0);
            StringComparison sc = StringComparison.Ordinal;
            if (Filter_IgnoreCase) sc = StringComparison.OrdinalIgnoreCase;
            Exception[] ea = ec.Exceptions;
            // Extract filtered exceptions and write   to text box.
            string nl = new StringBuilder().AppendLine().ToString();
            StringBuilder sb = new StringBuilder();
            string s;
            bool use;
            int c = 0;
            for (int i = 0; i < ea.Length; i++)
            {
                // Each exception is rendered with the current level depth and trace setting, and
                // the filter is matched against this rendered text, so trace lines can also match.
                s = ea[i].ToString(nl, LevelDepth, ShowTrace);
                use = true;
                if (filter)
                {
                    // "Start with" matching tests only the beginning of the whole rendered text;
                    // otherwise the filter may occur anywhere, using ordinal comparison,
                    // optionally case-insensitive.
                    if (Filter_StartsWith) use = s.StartsWith(f, sc);
                    else use = s.IndexOf(f, sc) >= 0;
                }
                if (use)
                {
                    c++;
                    // Numbering uses the position in the full history, so filtered output keeps
                    // gaps, for example headers 2 and 5 when only those two of five match.
                    sb.Append(">>> Exception " + (i + 1).ToString() + " <<< " + nl);
                    sb.Append(s);
                    sb.AppendLine();
                }
            }
            tb_Text.Text = sb.ToString();
            // Puts the caret at the start after the text is replaced.
            tb_Text.Select(0, 0);
            // Update list label
            bcl_Text.Text = txt_ListLabel + c.ToString() + " / " + ea.Length.ToString();
            // Update buttons
            bool f2 = sb.Length > 1;
            bt_Clear.Enabled = f2;
            bt_CopyAll.Enabled = f2;
        }

        // Menu actions.

        private void AddMenuItem_ExceptionCollector(ToolStripItemCollection tsic)
        {
            // History depths
            ToolStripMenuItem tsmi = ToolStripMenuItemNew("Exception level depth");
            EventHandler eh = (s, e) =>
            {
                // The depth is parsed back from the clicked item's caption, which is one of the
                // preset numbers.
                LevelDepth = int.Parse((s as ToolStripMenuItem).Text);
                UpdateData();
            };
            for (int i = 0; i < LevelDepth_PreDef.Length; i++)
            {
                tsmi.DropDownItems.Add(ToolStripMenuItemNew(
                    LevelDepth_PreDef[i].ToString(), eh,
                    LevelDepth_PreDef[i] == LevelDepth));
            }
            tsmi.DropDownItems.Add(ToolStripMenuItemNew(
                "all", (s, e) =>
                {
                    LevelDepth = LevelDepth_all;
                    UpdateData();
                }, LevelDepth_all == LevelDepth));
            tsic.Add(tsmi);
            // History lengths
            tsmi = ToolStripMenuItemNew("History length");
            eh = (s, e) =>
            {
                ec.Exceptions_Length_Max = int.Parse((s as ToolStripMenuItem).Text);
                UpdateData();
            };
            // The current maximum is read once so the matching preset or "unlimited" entry is
            // shown checked.
            int leL = ec.Exceptions_Length_Max;
            for (int i = 0; i < Exceptions_Length_Max_PreDef.Length; i++)
            {
                tsmi.DropDownItems.Add(ToolStripMenuItemNew(
                    Exceptions_Length_Max_PreDef[i].ToString(), eh,
                    Exceptions_Length_Max_PreDef[i] == leL));
            }
            tsmi.DropDownItems.Add(ToolStripMenuItemNew(
                "unlimited", (s, e) =>
                {
                    ec.Exceptions_Length_Max = Exceptions_Length_Max_Unlimited;
                }, Exceptions_Length_Max_Unlimited == leL));
            tsic.Add(tsmi);
            // Clear
            tsic.Add(ToolStripMenuItemNew("Clear history", (s, e) =>
            {
                // Clearing through the menu does the same as the clear button: reset the
                // collector's history, then refresh the text and counters.
                ec.Exceptions_Reset();
                UpdateData();
            }));
            // Separator
            tsic.SeparatorAdd();
            // WordWrap
            tsic.Add(ToolStripMenuItemNew("Word wrap", (s, e) =>
            {
                // The item is built with the current wrap state as its check mark, and the menu is
                // rebuilt on each opening.
                tb_Text.WordWrap = !tb_Text.WordWrap;
            }, tb_Text.WordWrap));
        }
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The menu is cleared and rebuilt on every opening so each check mark reflects the
            // current state.
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            AddMenuItem_ExceptionCollector(tsic);
        }
        /// <summary>
        /// The text box carries its own context menu with the same items as the control's menu.
        /// </summary>
        void tb_Text_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            AddMenuItem_ExceptionCollector(tsic);
        }
        private void tb_Filter_ContextMenuStrip_Opening(object sender, CancelEventArgs ea)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(ToolStripMenuItemNew("Start with", (s, e) =>
            {
                // The placeholder check is taken before the toggle, because FilterText changes
                // with Filter_StartsWith.
                bool isDefaultText = tb_Filter.Text.CompareTo(FilterText) == 0;
                Filter_StartsWith = !Filter_StartsWith;
                // Writing the new placeholder raises TextChanged, but the handler sees text equal
                // to the new placeholder and does not refilter; with real filter text the list is
                // refiltered directly.
                if (isDefaultText) tb_Filter.Text = FilterText;
                else UpdateData();
            }, Filter_StartsWith));
            tsic.Add(ToolStripMenuItemNew("Ignore case", (s, e) =>
            {
                bool isDefaultText = tb_Filter.Text.CompareTo(FilterText) == 0;
                Filter_IgnoreCase = !Filter_IgnoreCase;
                // The case option only affects output when a real filter is entered, so a
                // placeholder-only box needs no refresh.
                if (!isDefaultText) UpdateData();
            }, Filter_IgnoreCase));
        }

        // Events.

        /// <summary>
        /// Occurs when button Close is clicked.
        /// </summary>
        public event EventHandler ButtonOK_Click
        {
            // Handlers are attached directly to the inner Close button, so subscribers receive
            // that button as sender.
            add { bt_OK.Click += value; }
            remove { bt_OK.Click -= value; }
        }
        private void bt_Clear_Click(object sender, EventArgs e)
        {
            ec.Exceptions_Reset();
            UpdateData();
        }
        private void bt_CopyAll_Click(object sender, EventArgs e)
        {
            // Copies the text box content, which is the currently filtered and rendered listing.
            Clipboard.SetData(DataFormats.Text, tb_Text.Text);
        }
        private void bt_Trace_Click(object sender, EventArgs e)
        {
            // Goes through the property so the button state, tooltip and text are all updated.
            ShowTrace = !ShowTrace;
        }
    }

    /// <summary>
    /// Dialog showing the exception history of an exception collector.
    /// </summary>
    public class ExceptionCollectorDialog : FormFromControl
    {
        private ExceptionCollectorWinCtrl ecWinCtrl;

        public ExceptionCollectorDialog() : base(new ExceptionCollectorWinCtrl())
        {
            // The base class is constructed with a new control, which is read back here through
            // ClientControl.
            ecWinCtrl = ClientControl as ExceptionCollectorWinCtrl;
            ecWinCtrl.ButtonOK_Click += (s, a) =>
            {
                // Closing with OK is the only result this dialog sets itself.
                DialogResult = DialogResult.OK; Close();
            };
            Text = "Exception history";
            // With the Close button as CancelButton, pressing Escape clicks it, so Escape also
            // ends with DialogResult.OK.
            CancelButton = ecWinCtrl.ButtonOK;
        }
        public ExceptionCollectorDialog(ExceptionCollector ec) : this()
        {
            // Runs after the parameterless constructor, replacing the empty collector the control
            // created with the given one; a null value again yields an empty collector.
            ecWinCtrl.ExceptionCollector = ec;
        }
        public ExceptionCollector ExceptionCollector
        {
            get { return ecWinCtrl.ExceptionCollector; }
            set { ecWinCtrl.ExceptionCollector = value; }
        }
        public ExceptionCollectorWinCtrl ExceptionCollectorWinCtrl
        {
            get { return ecWinCtrl; }
        }
    }
}
