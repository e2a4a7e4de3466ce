/*
 * Edits a double kept in SI units through a text box that shows it in the standard cast of the
 * unit that the control's unit system holds for UnitId, with the unit beside the number, in the
 * label or hidden, and optional spin arrows. Typed text is accepted on Enter or when focus leaves
 * a modified box: it is parsed, converted back to SI, moved into ValueRange, put in the recently
 * used list and stored through ValueSet, which raises ValueChanged before ValueEntered.
 * UpdateControl rebuilds the text, unit label, label text and tool tip from this state and then
 * calls UpdateLayout, which places the inner controls. The context menu is rebuilt on each
 * opening, and GetObjectData and SetObjectData write and read the display settings under numbered
 * keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input box of a number with a unit. The <see cref="Value"/> is in SI units; it is shown and typed in the standard
    /// unit of the <see cref="UnitId"/> in the control's unit system.
    /// </summary>
    public class UnitNumberWinCtrl : BaseControl, IRecurSerializable, IReadOnly
    {
        #region Static

        /// <summary>
        /// Names of the <see cref="BasicsWinCtrl.UnitLabelToolTip"/> values.
        /// </summary>
        public static string[] UnitLabelToolTip_Names = new string[] { "No tool tip", "Number with current unit", "Formated number with all units", "Full number with all units" };
        /// <summary>
        /// Names of the <see cref="BasicsWinCtrl.UnitLabelLocation"/> values.
        /// </summary>
        public static string[] UnitLabelLocation_Names = new string[] { "Unit right side of number", "Unit as label", "No unit" };

        /// <summary>
        /// Written as the first serialized entry; SetObjectData reads it back but does not act on
        /// it.
        /// </summary>
        private const int ClassVersion = 0;
        /// <summary>
        /// Relative tolerance: RecentlyUsed_Add drops an existing entry as a duplicate when it
        /// differs from the new value by no more than this times the new value's magnitude.
        /// </summary>
        private const double DoubleTestEps = 1.9e-09;
        /// <summary>
        /// Upper count of the recently used list; entries past it are cut off, oldest first.
        /// </summary>
        private const int RecentlyUsed_LengthMax = 12;

        #endregion

        #region Construction

        public UnitNumberWinCtrl()
        {
            SuspendLayout();
            tb_Value = new TextBox() { TextAlign = HorizontalAlignment.Right };
            lb_Unit = new Label() { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
            // The arrows start hidden; UpdateLayout shows them only when SpinArrows is set and the
            // control is not read only. TabStop false keeps tab navigation on the text box.
            bt_Up = new Button() { Text = "\u25B2", Visible = false, FlatStyle = FlatStyle.Flat, TabStop = false };
            bt_Down = new Button() { Text = "\u25BC", Visible = false, FlatStyle = FlatStyle.Flat, TabStop = false };
            bt_Up.FlatAppearance.BorderSize = 0;
            bt_Down.FlatAppearance.BorderSize = 0;
            pn_Value = new Panel();
            pn_Value.Controls.AddRange(new Control[] { tb_Value, lb_Unit, bt_Up, bt_Down });
            pn_Value.Height = tb_Value.PreferredHeight;
            bcl_Value = new BaseControlLabelled(pn_Value) { SizeAutoAdapt = true };
            Controls_Add(bcl_Value);

            // The same menu serves the control and the text box, so right-clicking either one
            // rebuilds it in this_ContextMenuStrip_Opening.
            ContextMenuStrip = ContextMenuStripNew(this_ContextMenuStrip_Opening);
            tb_Value.ContextMenuStrip = ContextMenuStrip;

            tb_Value.KeyDown += tb_Value_KeyDown;
            // Only edited text is committed. AcceptText and Escape clear Modified, so leaving
            // after Enter does not accept a second time.
            tb_Value.Leave += (ss, ee) => { if (tb_Value.Modified) AcceptText(); };
            bt_Up.Click += (ss, ee) => Spin(+1);
            bt_Down.Click += (ss, ee) => Spin(-1);
            // Every size change leads to UpdateLayout; its UpdateLayout_Active flag stops the
            // resizing it does itself from nesting further layouts.
            pn_Value.SizeChanged += (ss, ee) => UpdateLayout();
            bcl_Value.SizeChanged += (ss, ee) => UpdateLayout();
            SizeChanged += (ss, ee) => UpdateLayout();
            SizeAutoAdaptChanged += (ss, ee) => UpdateLayout();
            HeightAutoAdaptChanged += (ss, ee) => UpdateLayout();
            FontLabelChanged += (ss, ee) => bcl_Value.FontLabel = FontLabel;
            UnitsWatchedStandardChanged += (ss, ee) => UpdateControl();
            UnitSystemChanged += (ss, ee) => UpdateControl();
            Load += (ss, ee) => UpdateControl();
            ResumeLayout();
            // First rendering, so that text and unit show before Load fires.
            UpdateControl();
        }

        #endregion

        #region Controls

        private BaseControlLabelled bcl_Value;
        private Panel pn_Value;
        private TextBox tb_Value;
        private Label lb_Unit;
        private Button bt_Up, bt_Down;

        /// <summary>
        /// The labelled input box.
        /// </summary>
        public BaseControlLabelled BaseControlLabelled { get { return bcl_Value; } }
        /// <summary>
        /// Label above the input box.
        /// </summary>
        public Label Label { get { return bcl_Value.Label; } }
        /// <summary>
        /// Text of the label above the input box.
        /// </summary>
        public string LabelText { get { return LabelText_; } set { LabelText_ = value ?? string.Empty; InvokeSmart((ss, ee) => UpdateControl()); } }
        /// <summary>
        /// Kept apart from the label's text because in Label location UpdateControl appends the
        /// unit in brackets to it.
        /// </summary>
        private string LabelText_ = string.Empty;
        /// <summary>
        /// Control at the right of the label.
        /// </summary>
        public Control LabelCounterControl { get { return bcl_Value.LabelCounterControl; } set { bcl_Value.LabelCounterControl = value; UpdateLayout(); } }

        /// <summary>
        /// Fires when the context menu opens (to add items).
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;

        #endregion

        #region Value

        private double Value_ = 0;
        /// <summary>
        /// Value [SI].
        /// </summary>
        public virtual double Value
        {
            get { return Value_; }
            // AcceptText, Spin and the recently used items call ValueSet directly, not this
            // virtual setter.
            set { ValueSet(value); }
        }
        /// <summary>
        /// Sets the shown value [SI] (also when a derived control gives <see cref="Value"/> another meaning).
        /// </summary>
        private void ValueSet(double value)
        {
            // double.Equals, unlike ==, treats NaN as equal to NaN, so setting NaN again returns
            // without rendering or event.
            if (Value_.Equals(value)) return;
            Value_ = value;
            InvokeSmart((ss, ee) => UpdateControl());
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Fires when the value changed.
        /// </summary>
        public event EventHandler ValueChanged;
        /// <summary>
        /// Fires when the user entered a value.
        /// </summary>
        public event EventHandler ValueEntered;
        /// <summary>
        /// Fires when the user escaped the input.
        /// </summary>
        public event EventHandler ValueEscaped;

        private IUnitId UnitId_ = Basics.UnitId.None;
        /// <summary>
        /// Unit of the value.
        /// </summary>
        public virtual IUnitId UnitId
        {
            get { return UnitId_; }
            set
            {
                if (value == null) value = Basics.UnitId.None;
                // Null has become UnitId.None above; a unit that compares equal returns early, so
                // UnitsWatched and the event stay as they are.
                if (UnitId_ != null && value.CompareTo(UnitId_) == 0) return;
                UnitId_ = value;
                UnitsWatched = new IUnitId[] { UnitId_ };
                InvokeSmart((ss, ee) => UpdateControl());
                UnitIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitIdChanged;

        private IRangeScalar ValueRange_ = RangeScalar.NegInf2PosInf;
        /// <summary>
        /// Range of the value [SI]; an entered value is moved into the range.
        /// </summary>
        public virtual IRangeScalar ValueRange
        {
            get { return ValueRange_; }
            set
            {
                // Null becomes the unbounded range, so AcceptText can always call Includes and
                // Nearest. A new range does not move the current value; only entered values are
                // moved.
                if (value == null) value = RangeScalar.NegInf2PosInf;
                ValueRange_ = value;
                ValueRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueRangeChanged;

        private bool ValueIsDifferential_ = false;
        /// <summary>
        /// If true, the value is a difference (converted without the unit's offset).
        /// </summary>
        public bool ValueIsDifferential
        {
            get { return ValueIsDifferential_; }
            set { if (ValueIsDifferential_ == value) return; ValueIsDifferential_ = value; InvokeSmart((ss, ee) => UpdateControl()); }
        }

        private string TextNaN_ = string.Empty;
        /// <summary>
        /// Text shown for a value that is not a number.
        /// </summary>
        public string TextNaN
        {
            get { return TextNaN_; }
            set { TextNaN_ = value ?? string.Empty; InvokeSmart((ss, ee) => UpdateControl()); }
        }

        private double[] RecentlyUsed_ = new double[0];
        /// <summary>
        /// Values entered recently [SI], offered in the context menu.
        /// </summary>
        public double[] RecentlyUsed
        {
            get { return RecentlyUsed_; }
            set { RecentlyUsed_ = value ?? new double[0]; }
        }
        private void RecentlyUsed_Add(double value)
        {
            // Example: list {5, 3}, new value 3: the filter removes 3 (within 3 × 1.9e-9), Insert
            // gives {3, 5}. For a new value of 0 the tolerance is 0, so only an exact 0 is
            // removed.
            List<double> l = RecentlyUsed_.Where(dx => Math.Abs(value - dx) > Math.Abs(value) * DoubleTestEps).ToList();
            l.Insert(0, value);
            // Keeps the 12 newest entries.
            if (l.Count > RecentlyUsed_LengthMax) l.RemoveRange(RecentlyUsed_LengthMax, l.Count - RecentlyUsed_LengthMax);
            RecentlyUsed_ = l.ToArray();
        }

        #endregion

        #region Appearance

        private bool ReadOnly_ = false;
        public bool ReadOnly
        {
            get { return ReadOnly_; }
            set
            {
                if (ReadOnly_ == value) return;
                ReadOnly_ = value;
                tb_Value.ReadOnly = value;
                // Relayout because the spin arrows are hidden while read only.
                UpdateLayout();
                ReadOnlyChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ReadOnlyChanged;

        private bool SpinArrows_ = false;
        /// <summary>
        /// If true, arrows to step the value up and down are shown.
        /// </summary>
        public bool SpinArrows
        {
            get { return SpinArrows_; }
            set { if (SpinArrows_ == value) return; SpinArrows_ = value; UpdateLayout(); }
        }

        private IRangeScalar SpinStepSizeRange_ = null;
        /// <summary>
        /// Range of the step [shown unit] of the spin arrows (null: no limit); the step is one unit of the last shown digit.
        /// </summary>
        public IRangeScalar SpinStepSizeRange
        {
            get { return SpinStepSizeRange_; }
            set { SpinStepSizeRange_ = value; }
        }

        private UnitLabelLocation UnitLabelLocation_ = UnitLabelLocation.Text;
        /// <summary>
        /// Where the unit is shown.
        /// </summary>
        public UnitLabelLocation UnitLabelLocation
        {
            get { return UnitLabelLocation_; }
            set { if (UnitLabelLocation_ == value) return; UnitLabelLocation_ = value; InvokeSmart((ss, ee) => UpdateControl()); }
        }

        private UnitLabelToolTip UnitLabelToolTip_ = UnitLabelToolTip.FullNumberCurrentUnit;
        /// <summary>
        /// What the tool tip of the number shows.
        /// </summary>
        public UnitLabelToolTip UnitLabelToolTip
        {
            get { return UnitLabelToolTip_; }
            set { if (UnitLabelToolTip_ == value) return; UnitLabelToolTip_ = value; InvokeSmart((ss, ee) => UpdateControl()); }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Standard cast of the unit in the unit system (null if the system lacks the unit).
        /// </summary>
        private IUnitCast UnitStd
        {
            get
            {
                // A missing unit system or unit gives null; FromSI and ToSI then pass values
                // through unchanged and no unit text is shown.
                IUnit unit = UnitSystem == null ? null : UnitSystem[UnitId_];
                return unit == null ? null : unit.Standard;
            }
        }
        private double FromSI(IUnitCast uc, double value)
        {
            if (uc == null) return value;
            // Only linear casts have difference conversions; for any other cast kind the
            // differential flag is ignored.
            return ValueIsDifferential_ && uc is IUnitLinearCast ? ((IUnitLinearCast)uc).FromSI_diff(value) : uc.FromSI(value);
        }
        private double ToSI(IUnitCast uc, double value)
        {
            if (uc == null) return value;
            return ValueIsDifferential_ && uc is IUnitLinearCast ? ((IUnitLinearCast)uc).ToSI_diff(value) : uc.ToSI(value);
        }
        private string ToText(IUnitCast uc, double value)
        {
            if (double.IsNaN(value)) return TextNaN_;
            // Uses the cast's Format when set, else the general "g" format, both in the current
            // culture.
            return FromSI(uc, value).ToString(uc != null && !string.IsNullOrEmpty(uc.Format) ? uc.Format : "g");
        }

        /// <summary>
        /// Takes over the typed text as value.
        /// </summary>
        private void AcceptText()
        {
            // Cleared first, because UpdateControl does not rewrite the text while Modified is
            // set; this way the failed-parse path below restores the text of the previous value.
            tb_Value.Modified = false;
            double d;
            string txt = tb_Value.Text.Trim();
            // Current culture first, invariant as fallback: where the comma is the decimal
            // separator, "1,5" parses on the first try and "1.5" on the second.
            if (!double.TryParse(txt, NumberStyles.Float, CultureInfo.CurrentCulture, out d) &&
                !double.TryParse(txt, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                UpdateControl();
                return;
            }
            // The typed number is in the shown unit; it goes to SI before the check because
            // ValueRange is in SI.
            double v = ToSI(UnitStd, d);
            if (!ValueRange_.Includes(v)) v = ValueRange_.Nearest(v);
            RecentlyUsed_Add(v);
            // ValueChanged fires only when the value differs, but UpdateControl always re-renders,
            // so normalized text replaces the typed one, and ValueEntered fires after every
            // successful parse.
            ValueSet(v);
            UpdateControl();
            ValueEntered?.Invoke(this, EventArgs.Empty);
        }
        private void tb_Value_KeyDown(object sender, KeyEventArgs e)
        {
            // When read only, the keys pass to the text box unhandled.
            if (ReadOnly_) return;
            switch (e.KeyCode)
            {
                // SuppressKeyPress keeps Enter and Escape from reaching the text box as
                // characters.
                case Keys.Enter: AcceptText(); e.SuppressKeyPress = true; break;
                case Keys.Escape: tb_Value.Modified = false; UpdateControl(); ValueEscaped?.Invoke(this, EventArgs.Empty); e.SuppressKeyPress = true; break;
                case Keys.Up: Spin(+1); e.Handled = true; break;
                case Keys.Down: Spin(-1); e.Handled = true; break;
            }
        }
        /// <summary>
        /// Steps the shown number by one unit of its last shown digit.
        /// </summary>
        private void Spin(int direction)
        {
            // NaN has no number to step from, so nothing happens.
            if (ReadOnly_ || double.IsNaN(Value_)) return;
            IUnitCast uc = UnitStd;
            string txt = ToText(uc, Value_);
            int dec = txt.IndexOfAny(new char[] { '.', ',' });
            int e = txt.IndexOfAny(new char[] { 'e', 'E' });
            double shown = FromSI(uc, Value_);
            // Step from the shown text: "12.345" has its separator at 2 and length 6, giving
            // 10^-(6-2-1) = 0.001; "12" has no separator and gives 1; "1.5E+20" has an exponent,
            // so log10(1.5e20) ≈ 20.18, floored 20, minus 2 gives 1e18. double.Epsilon keeps Log10
            // off zero.
            double step = dec < 0 || e >= 0 ? (e >= 0 ? Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(shown) + double.Epsilon)) - 2) : 1) : Math.Pow(10, -(txt.Length - dec - 1));
            // The step is in the shown unit, as is SpinStepSizeRange.
            if (SpinStepSizeRange_ != null) step = SpinStepSizeRange_.Nearest(step);
            // Written in the current culture so AcceptText's first parse reads it; the stepped
            // value then goes through conversion, range, recently used list and ValueEntered like
            // typed text.
            tb_Value.Text = (shown + direction * step).ToString(CultureInfo.CurrentCulture);
            AcceptText();
        }

        #endregion

        #region Update

        /// <summary>
        /// Shows value and unit.
        /// </summary>
        public void UpdateControl()
        {
            // Returns while the child controls are not yet built.
            if (tb_Value == null) return;
            IUnitCast uc = UnitStd;
            // Text the user is still editing is kept, so an outside value change does not
            // overwrite typing.
            if (!tb_Value.Modified) tb_Value.Text = ToText(uc, Value_);
            string unitText = uc == null ? string.Empty : uc.ShortName;
            lb_Unit.Text = UnitLabelLocation_ == UnitLabelLocation.Text ? unitText : string.Empty;
            // Example: LabelText "Length" and unit "m" give "Length [m]"; with no unit text the
            // label stays bare.
            bcl_Value.Text = UnitLabelLocation_ == UnitLabelLocation.Label && unitText.Length > 0 ? LabelText_ + " [" + unitText + "]" : LabelText_;
            string tt = string.Empty;
            switch (UnitLabelToolTip_)
            {
                case UnitLabelToolTip.FullNumberCurrentUnit:
                    // "R" gives the full round-trip digits, in the shown unit.
                    tt = double.IsNaN(Value_) ? TextNaN_ : FromSI(uc, Value_).ToString("R") + " " + unitText; break;
                case UnitLabelToolTip.FormatedNumberAllUnits:
                case UnitLabelToolTip.FullNumberAllUnits:
                    IUnit unit = UnitSystem == null ? null : UnitSystem[UnitId_];
                    // One line per cast of the unit, each converted by its own cast with the
                    // differential flag honoured; the formatted variant uses each cast's Format
                    // through ToText.
                    if (unit != null && !double.IsNaN(Value_))
                        for (int i = 0; i < unit.CastsLength; i++)
                            tt += (i > 0 ? "\n" : string.Empty) + (UnitLabelToolTip_ == UnitLabelToolTip.FullNumberAllUnits ? FromSI(unit[i], Value_).ToString("R") : ToText(unit[i], Value_)) + " " + unit[i].ShortName;
                    break;
            }
            ToolTip.SetToolTip(tb_Value, tt);
            UpdateLayout();
        }

        /// <summary>
        /// Guards against nesting, since setting Height and Bounds below raises SizeChanged
        /// handlers that call UpdateLayout again.
        /// </summary>
        private bool UpdateLayout_Active = false;
        private void UpdateLayout()
        {
            if (UpdateLayout_Active || pn_Value == null) return;
            UpdateLayout_Active = true;
            try
            {
                int h = tb_Value.PreferredHeight;
                bool spin = SpinArrows_ && !ReadOnly_;
                // Arrow column is two thirds of the text height, e.g. 20 px gives 13 px in integer
                // math.
                int wSpin = spin ? h * 2 / 3 : 0;
                // Zero width without unit text, so the text box then gets the whole width;
                // otherwise 2 px margin.
                int wUnit = lb_Unit.Text.Length > 0 ? TextRenderer.MeasureText(lb_Unit.Text, lb_Unit.Font).Width + 2 : 0;
                pn_Value.Height = h;
                Rectangle cr = ClientRectangle;
                // With auto adapting, the labelled box keeps its own height and this control's
                // Height grows or shrinks to hold it plus its border.
                if (SizeAutoAdapt || HeightAutoAdapt)
                {
                    bcl_Value.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, bcl_Value.Height);
                    Height = SizeFromClientSize(new Size(cr.Width, bcl_Value.Height)).Height;
                }
                else
                    bcl_Value.Bounds = cr;
                int w = pn_Value.ClientSize.Width;
                // Math.Max keeps the width from going negative when the panel is narrower than
                // unit and arrows.
                tb_Value.Bounds = new Rectangle(0, 0, Math.Max(0, w - wUnit - wSpin), h);
                lb_Unit.Bounds = new Rectangle(tb_Value.Right, 0, wUnit, h);
                bt_Up.Visible = bt_Down.Visible = spin;
                bt_Up.Bounds = new Rectangle(w - wSpin, 0, wSpin, h / 2);
                // The upper arrow gets h/2 and the lower the remainder, e.g. 21 px splits into 10
                // and 11.
                bt_Down.Bounds = new Rectangle(w - wSpin, h / 2, wSpin, h - h / 2);
            }
            finally { UpdateLayout_Active = false; }
        }

        private void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            // Opens by default; subscribers of ContextMenuStrip_Opening, called last, can add
            // items or cancel.
            e.Cancel = false;
            IUnit unit = UnitSystem == null ? null : UnitSystem[UnitId_];
            if (unit != null)
            {
                tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", unit));
                tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnitFormat("Format", unit));
            }
            if (!ReadOnly_ && RecentlyUsed_.Length > 0)
            {
                IUnitCast uc = UnitStd;
                // Each entry shows its value in the current standard cast; a click stores it
                // without range check or reordering the list, then fires ValueEntered.
                tsic.Add(ToolStripMenuItemNew("Recently used", RecentlyUsed_.Select(dx => (ToolStripItem)ToolStripMenuItemNew(ToText(uc, dx), (ss, ee) =>
                {
                    ValueSet(dx);
                    ValueEntered?.Invoke(this, EventArgs.Empty);
                })).ToArray()));
            }
            tsic.Add(new ToolStripSeparator());
            // The clicked text maps back to the enum by its index in the names array, so the
            // arrays must stay in enum order.
            tsic.Add(ToolStripMenuItemNew_NameSelector("Unit location", UnitLabelLocation_Names, UnitLabelLocation_Names[(int)UnitLabelLocation_],
                (ss, ee) => UnitLabelLocation = (UnitLabelLocation)Array.IndexOf(UnitLabelLocation_Names, (ss as ToolStripMenuItem).Text)));
            tsic.Add(ToolStripMenuItemNew_NameSelector("Tool tip", UnitLabelToolTip_Names, UnitLabelToolTip_Names[(int)UnitLabelToolTip_],
                (ss, ee) => UnitLabelToolTip = (UnitLabelToolTip)Array.IndexOf(UnitLabelToolTip_Names, (ss as ToolStripMenuItem).Text)));
            tsic.Add(ToolStripMenuItemNew("Spin arrows", (ss, ee) => SpinArrows = !SpinArrows, SpinArrows, !ReadOnly_));
            ContextMenuStrip_Opening?.Invoke(sender, e);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Writes the display settings.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, "_" and an index, e.g. prefix "A" gives "A_0" to "A_4";
            // SetObjectData reads them with the same keys and types.
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, (int)UnitLabelLocation_);
            info.AddValue(prefix + 2, (int)UnitLabelToolTip_);
            info.AddValue(prefix + 3, SpinArrows_);
            info.AddValue(prefix + 4, (object)RecentlyUsed_);
        }
        /// <summary>
        /// Reads the display settings.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Version is read and discarded.
            info.GetInt32(prefix + 0);
            // The public setters are used so the display updates; RecentlyUsed becomes empty if
            // the stored entry is not a double array.
            UnitLabelLocation = (UnitLabelLocation)info.GetInt32(prefix + 1);
            UnitLabelToolTip = (UnitLabelToolTip)info.GetInt32(prefix + 2);
            SpinArrows = info.GetBoolean(prefix + 3);
            RecentlyUsed = info.GetValue(prefix + 4, typeof(double[])) as double[];
        }

        #endregion
    }
}
