/*
 * Shows the statistics of an ArrayStatistics object as a panel of read-only child controls: six
 * unit-number fields (average, absolute average, standard deviation, span, minimum, maximum) and a
 * labelled text box for the length. Property setters feed two routines. UpdateControl lays the
 * children out vertically or horizontally and hides fields the error bound mode does not show.
 * UpdateData copies the statistics into the fields. A guard flag and a lock on the instance let
 * layout events fire again without nesting. Context menu items for copying the data and choosing
 * the error bound mode are built by AddMenuItem_* methods, and one public opening event is fanned
 * out to every child.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Basics;
using Numerics;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    #region Class ArrayStatisticsWinCtrl

    /// <summary>Show the statistics values.</summary>

    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class ArrayStatisticsWinCtrl : BaseControl, IRecurSerializable
    {
        #region Construction and Handles

        /// <summary>Construct the value control.</summary>
        public ArrayStatisticsWinCtrl() : base()
        {
            // Check license against the type's Guid
            License license = System.ComponentModel.LicenseManager.Validate(typeof(ArrayStatisticsWinCtrl), this);

            // The license key granted for this type must equal the string form of the type's GUID.
            // Any other key makes construction throw before any child control exists.
            if (license.LicenseKey.CompareTo(typeof(ArrayStatisticsWinCtrl).GUID.ToString()) != 0)
            {
                throw new Exception("License for '" + this.GetType().FullName + "' was not granted.");
            }

            // All six unit-number children get the same setup: the relative error unit, automatic
            // height, read-only, and NaN as a start value until UpdateData fills them.
            un_Average = new UnitNumberWinCtrl();
            un_Average.UnitId = Basics.UnitId.RelativeError;
            un_Average.HeightAutoAdapt = true;
            un_Average.Value = double.NaN;
            un_Average.ReadOnly = true;
            un_AbsAverage = new UnitNumberWinCtrl();
            un_AbsAverage.UnitId = Basics.UnitId.RelativeError;
            un_AbsAverage.HeightAutoAdapt = true;
            un_AbsAverage.Value = double.NaN;
            un_AbsAverage.ReadOnly = true;
            un_StdDev = new UnitNumberWinCtrl();
            un_StdDev.UnitId = Basics.UnitId.RelativeError;
            un_StdDev.HeightAutoAdapt = true;
            un_StdDev.Value = double.NaN;
            un_StdDev.ReadOnly = true;
            un_Min = new UnitNumberWinCtrl();
            un_Min.UnitId = Basics.UnitId.RelativeError;
            un_Min.HeightAutoAdapt = true;
            un_Min.Value = double.NaN;
            un_Min.ReadOnly = true;
            un_Max = new UnitNumberWinCtrl();
            un_Max.UnitId = Basics.UnitId.RelativeError;
            un_Max.HeightAutoAdapt = true;
            un_Max.Value = double.NaN;
            un_Max.ReadOnly = true;
            un_Span = new UnitNumberWinCtrl();
            un_Span.UnitId = Basics.UnitId.RelativeError;
            un_Span.HeightAutoAdapt = true;
            un_Span.Value = double.NaN;
            un_Span.ReadOnly = true;
            // The length is a plain count, so it sits in a read-only text box wrapped in
            // BaseControlLabelled rather than in a unit-number control.
            tb_Length = new TextBox();
            tb_Length.ReadOnly = true;
            bcl_Length = new BaseControlLabelled(tb_Length);
            bcl_Length.HeightAutoAdapt = true;
            // The order of adding does not decide placement; UpdateControl sets every child's
            // Location explicitly.
            Controls_Add(bcl_Length);
            Controls_Add(un_Min);
            Controls_Add(un_Max);
            Controls_Add(un_AbsAverage);
            Controls_Add(un_Average);
            Controls_Add(un_StdDev);
            Controls_Add(un_Span);

            // Layout depends on ClientSize, so it is redone on every resize and once on Load, when
            // the final size is known.
            this.SizeChanged += delegate
            {
                UpdateControl();
            };
            this.Load += delegate
            {
                UpdateControl();
            };

            // The text box and its label each get their own strip built around
            // this_Length_ContextMenuStrip_Opening. A later assignment to the ContextMenuStrip
            // property replaces both.
            tb_Length.ContextMenuStrip = BaseControl.ContextMenuStripNew(this_Length_ContextMenuStrip_Opening);
            bcl_Length.Label.ContextMenuStrip = BaseControl.ContextMenuStripNew(this_Length_ContextMenuStrip_Opening);

            // Labels and data are set here, but layout waits for Load or SizeChanged.
            UpdateLabel();
            UpdateData();
        }
        UnitNumberWinCtrl un_Average, un_AbsAverage, un_StdDev, un_Min, un_Max, un_Span;
        TextBox tb_Length;
        BaseControlLabelled bcl_Length;
        /// <summary>
        /// The six unit-number fields plus the length field. The horizontal layout subtracts one
        /// for each field that is hidden.
        /// </summary>
        const int NumberOfControls = 7;
        #endregion

        #region Serialization/Cloning

        /// <summary>
        /// Keys are the prefix plus "_" and a number: 1 to 6 for the children, 20 for the mode. For
        /// prefix "s" that gives "s_1" … "s_6" and "s_20". SetObjectData must read the same keys in
        /// the same scheme.
        /// </summary>
        public virtual void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            un_Average.GetObjectData(prefix + 1.ToString(), info, context);
            un_AbsAverage.GetObjectData(prefix + 2.ToString(), info, context);
            un_StdDev.GetObjectData(prefix + 3.ToString(), info, context);
            un_Min.GetObjectData(prefix + 4.ToString(), info, context);
            un_Max.GetObjectData(prefix + 5.ToString(), info, context);
            un_Span.GetObjectData(prefix + 6.ToString(), info, context);
            info.AddValue(prefix + 20.ToString(), (int)ErrorBoundMode);
        }

        /// <summary>
        /// The mode is written to the backing field, so ErrorBoundModeChanged is not raised. Layout
        /// and data are refreshed explicitly afterwards because the setter's side effects are
        /// skipped.
        /// </summary>
        public virtual void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            un_Average.SetObjectData(prefix + 1.ToString(), info, context);
            un_AbsAverage.SetObjectData(prefix + 2.ToString(), info, context);
            un_StdDev.SetObjectData(prefix + 3.ToString(), info, context);
            un_Min.SetObjectData(prefix + 4.ToString(), info, context);
            un_Max.SetObjectData(prefix + 5.ToString(), info, context);
            un_Span.SetObjectData(prefix + 6.ToString(), info, context);
            ErrorBoundMode_ = (ErrorBoundModes)info.GetInt32(prefix + 20.ToString());
            UpdateControl();
            UpdateData();
        }

        #endregion

        #region Properties
        /// <summary>Label prefix. May be null to revert to layout with integrated labels. Default: string.Empty</summary>
        public string LabelPrefix
        {
            get
            {
                return LabelPrefix_;
            }

            set
            {
                // Null is stored as an empty string, so null and "" give the same labels.
                if (value == null)
                    value = string.Empty;
                if (value == LabelPrefix_)
                    return;

                LabelPrefix_ = value;
                UpdateLabel();

                if (LabelPrefixChanged != null)
                    LabelPrefixChanged(this, EventArgs.Empty);
            }
        }
        private string LabelPrefix_ = string.Empty;
        /// <summary>Event for changes to LabelPrefix</summary>
        public event EventHandler LabelPrefixChanged;

        /// <summary>Unit id for all control values. May be null to revert to the default. Default: UnitId.RelativeError.</summary>
        public IUnitId UnitId
        {
            get
            {
                // un_Average stands for all six fields; the setter keeps them in step, so reading
                // one is enough.
                return un_Average.UnitId;
            }

            set
            {
                if (value == null)
                    value = Basics.UnitId.RelativeError;
                // Compared by Guid, so a different instance for the same unit is treated as no
                // change and raises no event.
                if (value.Guid == UnitId.Guid)
                    return;

                un_Average.UnitId = value;
                un_AbsAverage.UnitId = value;
                un_StdDev.UnitId = value;
                un_Min.UnitId = value;
                un_Max.UnitId = value;
                un_Span.UnitId = value;

                if (UnitIdChanged != null)
                    UnitIdChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>Event for changes to UnitId</summary>
        public event EventHandler UnitIdChanged;

        /// <summary>Get/set the panel orientation. Default: Vertical.</summary>
        public System.Windows.Forms.Orientation Orientation
        {
            get
            {
                return Orientation_;
            }

            set
            {
                if (Orientation_ == value)
                    return;

                Orientation_ = value;

                // Switching orientation changes the whole arrangement, so a full relayout follows.
                UpdateControl();

                if (OrientationChanged != null)
                    OrientationChanged(this, EventArgs.Empty);
            }
        }
        private System.Windows.Forms.Orientation Orientation_ = System.Windows.Forms.Orientation.Vertical;
        /// <summary>Event for changes to orientation</summary>
        public event EventHandler OrientationChanged;

        /// <summary>Possiblities of error bound appreciation.</summary>
        public enum ErrorBoundModes { MinMax = 0, MaxAbs = 1, MaxAbsSpan = 2, All = 3, None = 4}

        /// <summary>ErrorBoundMode text representations.</summary>
        public static readonly string[] ErrorBoundModeNames = new string[] { "minimum and maximum", "absolute maximum only", "absolute maximum and span", "all", "none" };

		/// <summary>Check whether Name of ErrorBoundModes is properly given and may be resolved.</summary>
		/// <returns>Return corresponding ErrorBoundModes value or (ErrorBoundModes)-1 in error case.</returns>
		static ErrorBoundModes ErrorBoundModeFromName(string Name)
		{
			// The index into ErrorBoundModeNames is taken as the enum value, so the array order
			// must match the enum order. Both sides get a capital first letter before comparing,
			// so "all" and "All" both give 3, and "Absolute maximum only" gives 1.
			if (Name != null)
			{
				Name = Name.CapitalizeFirst();
				for (int i = 0; i < ErrorBoundModeNames.Length; i++)
					if (Name.CompareTo(ErrorBoundModeNames[i].CapitalizeFirst()) == 0)
						return (ErrorBoundModes)i;
			}
			// Returned for null or an unknown name; -1 is not one of the defined members.
			return (ErrorBoundModes)(-1);
		}

        /// <summary>Get/set whether length is shown.</summary>
        public bool ShowLength
        {
            get
            {
                return ShowLength_;
            }

            set
            {
                if (ShowLength_ == value)
                    return;

                ShowLength_ = value;
                // Only the layout changes; the length text is always kept current by UpdateData.
                UpdateControl();

                if (ShowLengthChanged != null)
                    ShowLengthChanged(this, EventArgs.Empty);
            }
        }
        private bool ShowLength_ = true;
        /// <summary>Event fpr ShowLength changes</summary>
        public event EventHandler ShowLengthChanged;

        /// <summary>Get/set error bound mode. Default: MinMax.</summary>
        public ErrorBoundModes ErrorBoundMode
        {
            get
            {
                return ErrorBoundMode_;
            }

            set
            {
                if (ErrorBoundMode_ == value)
                    return;

                ErrorBoundMode_ = value;
                // The mode changes which fields are visible and also what un_Min and un_Max hold,
                // so both layout and data are refreshed.
                UpdateControl();
                UpdateData();

                if (ErrorBoundModeChanged != null)
                    ErrorBoundModeChanged(this, EventArgs.Empty);
            }
        }
        private ErrorBoundModes ErrorBoundMode_ = ErrorBoundModes.MinMax;
        /// <summary>Event for changes of ErrorBoundMode</summary>
        public event EventHandler ErrorBoundModeChanged;

        /// <summary>Get/set error data. May not be null. Default: new ArrayStatistics()</summary>
        public ArrayStatistics Data
        {
            get
            {
                return Data_;
            }

            set
            {
                // Null becomes an empty ArrayStatistics, so Data_ is never null after the setter.
                // There is no equality check, so assigning the same instance again still refreshes
                // the fields and raises DataChanged.
                if (value == null)
                    value = new ArrayStatistics();
                Data_ = value;

                // Filling the child fields goes through InvokeSmart, while DataChanged is raised
                // afterwards from the calling thread.
                InvokeSmart((object s, EventArgs e) =>
                {
                    UpdateData();
                });

                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
        }
        private ArrayStatistics Data_ = new ArrayStatistics();
        /// <summary>Event for data changes</summary>
        public event EventHandler DataChanged;

        /// <summary>Get the average label</summary>
        public Label LabelAverage
        {
            get
            {
                return un_Average.Label;
            }
        }

        /// <summary>Get the absolute average label</summary>
        public Label LabelAbsAverage
        {
            get
            {
                return un_AbsAverage.Label;
            }
        }

        /// <summary>Get the standard deviation label</summary>
        public Label LabelStdDev
        {
            get
            {
                return un_StdDev.Label;
            }
        }

        /// <summary>Get the span label</summary>
        public Label LabelSpan
        {
            get
            {
                return un_Span.Label;
            }
        }

        /// <summary>Get the length label</summary>
        public Label LabelLength
        {
            get
            {
                // The length label belongs to the BaseControlLabelled wrapper, not to a
                // unit-number control like the other labels.
                return bcl_Length.Label;
            }
        }

        /// <summary>Get the min value label</summary>
        public Label LabelMin
        {
            get
            {
                return un_Min.Label;
            }
        }

        /// <summary>Get the max value label</summary>
        public Label LabelMax
        {
            get
            {
                return un_Max.Label;
            }
        }
        #endregion

        #region Methods

        void UpdateLabel()
        {
            // A space is appended only to a non-empty prefix. "Error" gives "Error average
            // (bias)", while an empty prefix gives just "average (bias)".
            string LabelPrefix = string.Empty;
            if (this.LabelPrefix.Length > 0)
                LabelPrefix = this.LabelPrefix + " ";

            un_Average.LabelText = LabelPrefix + "average (bias)";
            un_AbsAverage.LabelText = LabelPrefix + "average (absolute)";
            un_StdDev.LabelText = LabelPrefix + "standard deviation";
            un_Span.LabelText = LabelPrefix + "span";
            un_Min.LabelText = LabelPrefix + "minimum";
            un_Max.LabelText = LabelPrefix + "maximum";
            bcl_Length.Text = LabelPrefix + "length";
        }

        /// <summary>Whether the span, minimum and maximum are shown in the selected error bound mode.</summary>
        bool ShowSpan { get { return ErrorBoundMode == ErrorBoundModes.MaxAbsSpan || ErrorBoundMode == ErrorBoundModes.All; } }
        /// <summary>
        /// Visibility per mode: MinMax shows min and max; MaxAbs shows max; MaxAbsSpan shows span
        /// and max; All shows span, min and max; None shows none of them. Average, absolute average
        /// and standard deviation are always shown.
        /// </summary>
        bool ShowMin { get { return ErrorBoundMode == ErrorBoundModes.MinMax || ErrorBoundMode == ErrorBoundModes.All; } }
        bool ShowMax { get { return ErrorBoundMode != ErrorBoundModes.None; } }

        /// <summary>Update the control arrangement based on which layout selected.</summary>
        void UpdateControl()
        {
            // Resizing children or setting Height can raise SizeChanged, which calls UpdateControl
            // again. The flag makes such nested calls return at once.
            if (UpdateControlActive)
                return;

            // The lock on the instance also serializes layout against UpdateData, which takes the
            // same lock.
            lock (this)
            {
                try
                {
                    UpdateControlActive = true; // recursion alert!
                    this.SuspendLayout();

                    switch (Orientation)
                    {
                        case Orientation.Vertical:
                            {
                                // The height 10 is only a request. un_Min's size is read back
                                // after setting, so any height the child adapts to is reused for
                                // all the others.
                                Size s = this.ClientSize;
                                Size childSize = new Size(s.Width, 10);
                                un_Min.Size = childSize;
                                childSize = un_Min.Size;
                                un_Max.Size = childSize;
                                un_AbsAverage.Size = childSize;
                                un_Average.Size = childSize;
                                un_StdDev.Size = childSize;
                                un_Span.Size = childSize;
                                bcl_Length.Size = childSize;

                                int i, j;

                                i = 0;
                                // Fields are stacked top down with dY between them, each starting
                                // at the previous field's Bottom. Hidden fields are parked just
                                // beyond the right edge of the client area instead of being made
                                // invisible.
                                un_Average.Location = new Point(i, 0);
                                j = un_Average.Bottom + dY;
                                un_AbsAverage.Location = new Point(i, j);
                                j = un_AbsAverage.Bottom + dY;
                                un_StdDev.Location = new Point(i, j);
                                j = un_StdDev.Bottom + dY;

                                if (ShowSpan)
                                {
                                    un_Span.Location = new Point(i, j);
                                    j = un_Span.Bottom + dY;
                                }
                                else
                                    un_Span.Location = new Point(ClientRectangle.Right + 10, 0);

                                if (ShowMin)
                                {
                                    un_Min.Location = new Point(i, j);
                                    j = un_Min.Bottom + dY;
                                }
                                else
                                    un_Min.Location = new Point(ClientRectangle.Right + 10, 0);

                                if (ShowMax)
                                {
                                    un_Max.Location = new Point(i, j);
                                    j = un_Max.Bottom + dY;
                                }
                                else
                                    un_Max.Location = new Point(ClientRectangle.Right + 10, 0);

                                if (ShowLength)
                                {
                                    bcl_Length.Location = new Point(i, j);
                                    j = bcl_Length.Bottom + dY;
                                }
                                else
                                    bcl_Length.Location = new Point(ClientRectangle.Right + 10, 0);

                                // j ends at the last shown bottom plus one dY gap, so the gap is
                                // removed. For example, with a bottom of 120 and dY 4, j is 124
                                // and the height becomes 120.
                                if (HeightAutoAdapt) Height = j - dY;
                            }
                            break;
                        case Orientation.Horizontal:
                            // Example: width 700, dX 5, mode MinMax with length shown. Span is
                            // hidden, so iControls is 6 and each field gets (700 - 25) / 6 = 112
                            // pixels, using integer division.
                            int iControls = NumberOfControls;
                            if (!ShowMin) iControls--;
                            if (!ShowMax) iControls--;
                            if (!ShowSpan) iControls--;
                            if (!ShowLength) iControls--;

                            Size t = this.ClientSize;
                            Size childSize2 = new Size((t.Width - (iControls - 1) * dX) / iControls, 10);
                            // The length box is sized first, but the adapted size is taken from
                            // un_Min and then shared, the same way as in the vertical layout.
                            bcl_Length.Size = childSize2;
                            un_Min.Size = childSize2;
                            childSize2 = un_Min.Size;
                            un_Max.Size = childSize2;
                            un_Span.Size = childSize2;
                            un_AbsAverage.Size = childSize2;
                            un_Average.Size = childSize2;
                            un_StdDev.Size = childSize2;

                            int ii, jj;

                            ii = 0;
                            // All fields share the top row y = 0, and each starts dX to the right
                            // of the previous one.
                            un_Average.Location = new Point(0, ii);
                            jj = un_Average.Right + dX;
                            un_AbsAverage.Location = new Point(jj, ii);
                            jj = un_AbsAverage.Right + dX;
                            un_StdDev.Location = new Point(jj, ii);
                            jj = un_StdDev.Right + dX;

                            if (ShowSpan)
                            {
                                un_Span.Location = new Point(jj, ii);
                                jj = un_Span.Right + dX;
                            }
                            else
                                un_Span.Location = new Point(ClientRectangle.Right + 10, 0);

                            if (ShowMin)
                            {
                                un_Min.Location = new Point(jj, ii);
                                jj = un_Min.Right + dX;
                            }
                            else
                                un_Min.Location = new Point(ClientRectangle.Right + 10, 0);

                            if (ShowMax)
                            {
                                un_Max.Location = new Point(jj, ii);
                                jj = un_Max.Right + dX;
                            }
                            else
                                un_Max.Location = new Point(ClientRectangle.Right + 10, 0);

                            if (ShowLength)
                            {
                                // The length field stretches to the right edge, which takes up the
                                // remainder lost to integer division in the shared width.
                                bcl_Length.Width = ClientRectangle.Right - jj;
                                bcl_Length.Location = new Point(jj, ii);

                                jj = bcl_Length.Right + dX;
                            }
                            else
                                bcl_Length.Location = new Point(ClientRectangle.Right + 10, 0);

                            // All fields sit at y = 0, so the larger bottom of the two fields that
                            // are always shown is used as the panel height.
                            if (HeightAutoAdapt) Height = Math.Max(un_Average.Bottom, un_AbsAverage.Bottom);

                            break;
                        default:
                            // Only reached when Orientation holds a value other than Vertical or
                            // Horizontal.
                            ExceptionRequest("ArrayStatisticsWinCtrl.UpdateControl: Unhandled panel orientation " + Orientation.ToString() + ".");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through ExceptionRequest rather than thrown. The
                    // finally block still resumes layout and clears the guard, so later calls are
                    // not blocked.
                    ExceptionRequest("ArrayStatisticsWinCtrl.UpdateControl: Exception updating controls Size and Location.", ex);
                }
                finally
                {
                    this.ResumeLayout();
                    UpdateControlActive = false; // recursion alert!
                }
            }
        }

        // recursion alert! Not good practice, but only internally...
        /// <summary>Prevent recursion in UpdateControl.</summary>
        bool UpdateControlActive = false;

        void UpdateData()
        {
            lock (this)
            {
                // The average, absolute average, standard deviation, length and span are always
                // written, even when their fields are hidden.
                un_Average.Value = Data_.Ave;
                un_AbsAverage.Value = Data_.AbsAve;
                un_StdDev.Value = Data_.StdDev;
                tb_Length.Text = Data_.Length.ToString();

                un_Span.Value = Data_.Max - Data_.Min;
                // There is no case for None, so un_Min and un_Max keep their earlier values; they
                // are hidden in that mode anyway.
                switch (ErrorBoundMode)
                {
                    case ErrorBoundModes.MinMax:
                    case ErrorBoundModes.All:
                        un_Min.Value = Data_.Min;
                        un_Max.Value = Data_.Max;
                        break;
                    case ErrorBoundModes.MaxAbs:
                    case ErrorBoundModes.MaxAbsSpan:
                        // Shows the largest magnitude. For Min -3 and Max 2 this gives 3, and
                        // un_Min is set to NaN because a lower bound has no meaning in this mode.
                        un_Max.Value = Math.Max(Math.Abs(Data_.Min), Math.Abs(Data_.Max));
                        un_Min.Value = double.NaN;
                        break;
                }
            }
        }

        /// <summary>
        /// A negative pos appends at the end. The return value is how many items were added.
        /// </summary>
        public int AddMenuItem_Copy(ToolStripItemCollection tsic)
        {
            return AddMenuItem_Copy(tsic, -1);
        }
        /// <summary>
        /// Inserts at pos, or at the end when pos is negative, and returns the count of items
        /// added, which is 0 or 1.
        /// </summary>
        public int AddMenuItem_Copy(ToolStripItemCollection tsic, int pos)
        {
            int count = tsic.Count;
            if (pos < 0)
                pos = count;

            // The clipboard text is the CSV form of Data_, with values in the standard unit that
            // UnitSystem gives for the current UnitId.
            if (Data_ != null)
                tsic.Insert(pos++, ToolStripMenuItemNew(DrawingFormsExtensions.ToBitmap(Resources.Icons.PreDef.DocDouble, ToolStripMenuItemIconSize),
                    ("Copy " + LabelPrefix_ + " data").Replace("  ", " "), (object s, EventArgs e) =>
                    Clipboard.SetDataObject(ArrayStatistics.ToCsv(Data_, true, UnitSystem[UnitId].Standard))));

            return tsic.Count - count;
        }

        public int AddMenuItem_ErrorBoundMode(ToolStripItemCollection tsic)
        {
            return AddMenuItem_ErrorBoundMode(tsic, -1);
        }
        public int AddMenuItem_ErrorBoundMode(ToolStripItemCollection tsic, int pos)
        {
            int count = tsic.Count;
            if (pos < 0)
                pos = count;

            // The prefix is placed before the caption. "Error" gives "Error minimum, maximum", and
            // a double space from a prefix ending in a space is collapsed.
            string lp = (LabelPrefix_ + " minimum, maximum").Replace("  ", " ");

            // The names are shown with a capital first letter, and the current mode is passed as
            // the selected one. The click handler maps the clicked item's text back with
            // ErrorBoundModeFromName, which also capitalizes before comparing, so the displayed
            // text resolves to the right mode.
            tsic.Insert(pos++, ToolStripMenuItemNew_NameSelector(lp.CapitalizeFirst(), ErrorBoundModeNames.CapitalizeFirst(),
                ErrorBoundModeNames[(int)ErrorBoundMode].CapitalizeFirst(), (object s, EventArgs e) =>
                    { ErrorBoundMode = ErrorBoundModeFromName((s as ToolStripMenuItem).Text); }));

            // A toggle item whose checked state reflects ShowLength; clicking it flips the value.
            tsic.Insert(pos++, ToolStripMenuItemNew("Statistics length", (object s, EventArgs e) => ShowLength = !ShowLength, ShowLength));

            return tsic.Count - count;
        }
        #endregion
        #region New ContextMenuStrip defaults: ContextMenuStrip_Opening

        /// <summary>
        /// Setting one strip hands it to every child and to the length label. This replaces the
        /// separate length strips that the constructor created.
        /// </summary>
        public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return base.ContextMenuStrip;
            }
            set
            {
                base.ContextMenuStrip = value;

                un_AbsAverage.ContextMenuStrip = value;
                un_Average.ContextMenuStrip = value;
                un_StdDev.ContextMenuStrip = value;
                un_Min.ContextMenuStrip = value;
                un_Max.ContextMenuStrip = value;
                un_Span.ContextMenuStrip = value;
                tb_Length.ContextMenuStrip = value;
                bcl_Length.Label.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// A subscriber is attached to each of the six unit-number controls and to the private
        /// length event, so one handler receives the opening of whichever child's menu is shown.
        /// </summary>
        new public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Opening
        {
            add
            {
                un_AbsAverage.ContextMenuStrip_Opening += value;
                un_Average.ContextMenuStrip_Opening += value;
                un_StdDev.ContextMenuStrip_Opening += value;
                un_Min.ContextMenuStrip_Opening += value;
                un_Max.ContextMenuStrip_Opening += value;
                un_Span.ContextMenuStrip_Opening += value;

                Length_ContextMenuStrip_Opening += value;
            }

            // Mirrors add exactly, so a handler is detached from the same seven places it was
            // attached to.
            remove
            {
                un_AbsAverage.ContextMenuStrip_Opening -= value;
                un_Average.ContextMenuStrip_Opening -= value;
                un_StdDev.ContextMenuStrip_Opening -= value;
                un_Min.ContextMenuStrip_Opening -= value;
                un_Max.ContextMenuStrip_Opening -= value;
                un_Span.ContextMenuStrip_Opening -= value;

                Length_ContextMenuStrip_Opening -= value;
            }
        }

        /// <summary>
        /// Raised only by this_Length_ContextMenuStrip_Opening, which relays the public opening
        /// event for the length text box and its label.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Length_ContextMenuStrip_Opening;

        #endregion

        static string nl = Environment.NewLine;

        #region ContextMenuStrip_Opening, fill with entries and possibly cancel


        /// <summary>
        /// The menu is rebuilt on every opening: it is cleared, subscribers fill it, and the
        /// opening is cancelled when they added nothing, so an empty menu never appears.
        /// </summary>
        private void this_Length_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
        {
            ToolStripItemCollection items = (sender as ContextMenuStrip).Items;
            items.Clear();
            if (Length_ContextMenuStrip_Opening != null)
                Length_ContextMenuStrip_Opening(sender, args);

            args.Cancel = (items.Count == 0);
        }

        #endregion
    }
    #endregion
}
