using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base of the user controls: exception and progress reporting to the hosting controls, watched units,
    /// fonts, tool tip, layout spacing and the menu item factories shared by all controls.
    /// </summary>
    public class BaseControl : UserControl, IExceptionRequester, IProgressReporter, ILockableControl
    {
        #region Static defaults

        /// <summary>
        /// Category of the controls' own properties (in a property grid).
        /// </summary>
        public const string MainCategory = "Control";

        /// <summary>
        /// Mode the application was started in.
        /// </summary>
        public static StartupMode StartupMode;
        /// <summary>
        /// File the application opens at start up (start up mode <see cref="StartupMode"/> showing a file).
        /// </summary>
        public static string openFileAt;
        /// <summary>
        /// Gamma mode (<see cref="BitmapComparerParameterGamma.GammaModes"/>) selected last in any gamma parameter control.
        /// </summary>
        public static Enum lastGammaMode;
        /// <summary>
        /// Flag set when the gamma mode was changed in any gamma parameter control.
        /// </summary>
        public static bool gammaChanged;

        public static IconSize ToolStripMenuItemIconSize = IconSize.s16;
        public static IconSize ToolStripBarIconSize = IconSize.s24;
        public static IconSize ComboBoxItemIconSize = IconSize.s16;
        public static Padding ButtonImagePadding = new Padding(2);
        public static Padding ComboBoxImagePadding = new Padding(1);
        /// <summary>
        /// Offset of a context menu shown at the mouse position.
        /// </summary>
        public static Point ContextMenuStripOffset = new Point(4, 4);
        public static float AspectRatioPreferredDefault = 4f / 3f;
        public static string ToolStripMenuItemText_Options = "Options";
        public static Icon ToolStripMenuItemText_Options_Icon { get { return Resources.Icons.PreDef.Settings1; } }
        public static Icon IconDefault { get { return Resources.Icons.PreDef.Settings1; } }

        private static Graphics Graphics_;
        /// <summary>
        /// Screen graphics (used for resolution and text measurement).
        /// </summary>
        public static Graphics Graphics
        {
            get
            {
                if (Graphics_ == null) Graphics_ = Graphics.FromImage(new Bitmap(1, 1));
                return Graphics_;
            }
        }
        /// <summary>
        /// Screen resolution [dpi].
        /// </summary>
        public static PointF ScreeResolutionDpi { get { return new PointF(Graphics.DpiX, Graphics.DpiY); } }
        /// <summary>
        /// Scaling of the screen resolution relative to 96 dpi.
        /// </summary>
        public static PointF ScreeResolutionDpiScaling { get { return new PointF(Graphics.DpiX / 96f, Graphics.DpiY / 96f); } }

        private static Font FontDefault_ = SystemFonts.DefaultFont;
        private static Font FontLabelDefault_ = SystemFonts.DefaultFont;
        private static Font FontHeaderDefault_ = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        private static Font FontEquiSpacedDefault_ = new Font(FontFamily.GenericMonospace, SystemFonts.DefaultFont.Size);
        public static Font FontDefault { get { return FontDefault_; } set { if (value != null) FontDefault_ = value; } }
        public static Font FontLabelDefault { get { return FontLabelDefault_; } set { if (value == null || value.Equals(FontLabelDefault_)) return; FontLabelDefault_ = value; FontLabelDefaultChanged?.Invoke(null, EventArgs.Empty); } }
        public static Font FontHeaderDefault { get { return FontHeaderDefault_; } set { if (value == null || value.Equals(FontHeaderDefault_)) return; FontHeaderDefault_ = value; FontHeaderDefaultChanged?.Invoke(null, EventArgs.Empty); } }
        public static Font FontEquiSpacedDefault { get { return FontEquiSpacedDefault_; } set { if (value != null) FontEquiSpacedDefault_ = value; } }
        private static event EventHandler FontLabelDefaultChanged;
        private static event EventHandler FontHeaderDefaultChanged;

        /// <summary>
        /// Color of the screen pixel at the screen location.
        /// </summary>
        public static Color ScreenColor(Point ScreenLocation)
        {
            using (Bitmap bm = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.CopyFromScreen(ScreenLocation, Point.Empty, new Size(1, 1));
                return bm.GetPixel(0, 0);
            }
        }

        #endregion

        #region Menu item factories

        public static ToolStripMenuItem ToolStripMenuItemNew(string text)
        {
            return new ToolStripMenuItem(text);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(string text, EventHandler onClick)
        {
            return ToolStripMenuItemNew((Image)null, text, onClick, false, true, null, true);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(string text, EventHandler onClick, bool checkState, bool enabled = true, string toolTipText = null)
        {
            return ToolStripMenuItemNew((Image)null, text, onClick, checkState, enabled, toolTipText, true);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(string text, ToolStripItem[] dropDownItems)
        {
            return ToolStripMenuItemNew((Image)null, text, dropDownItems);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text)
        {
            return new ToolStripMenuItem(text, image);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text, EventHandler onClicked, bool check)
        {
            return ToolStripMenuItemNew(image, text, onClicked, check, true, null, true);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text, EventHandler action, bool check, bool enable, string tooltiptext)
        {
            return ToolStripMenuItemNew(image, text, action, check, enable, tooltiptext, true);
        }
        /// <summary>
        /// New menu item.
        /// </summary>
        /// <param name="image">Image of the item.</param>
        /// <param name="text">Text of the item.</param>
        /// <param name="onClick">Click handler.</param>
        /// <param name="checkState">Checked state.</param>
        /// <param name="enabled">Enabled state.</param>
        /// <param name="toolTipText">Tool tip of the item.</param>
        /// <param name="visible">Available state (the item is left out of the menu if false).</param>
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text, EventHandler onClick = null, bool checkState = false, bool enabled = true, string toolTipText = null, bool visible = true)
        {
            ToolStripMenuItem tsmi = new ToolStripMenuItem(text, image);
            if (onClick != null) tsmi.Click += onClick;
            tsmi.Checked = checkState;
            tsmi.Enabled = enabled;
            if (toolTipText != null) tsmi.ToolTipText = toolTipText;
            tsmi.Available = visible;
            return tsmi;
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text, ToolStripItem[] dropDownItems)
        {
            ToolStripMenuItem tsmi = new ToolStripMenuItem(text, image);
            if (dropDownItems != null) tsmi.DropDownItems.AddRange(dropDownItems.Where(tsix => tsix != null).ToArray());
            return tsmi;
        }
        public static ToolStripMenuItem ToolStripMenuItemNew(Image image, string text, ToolStripItem[] dropDownItems, EventHandler onClick)
        {
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(image, text, dropDownItems);
            if (onClick != null) tsmi.Click += onClick;
            return tsmi;
        }
        /// <summary>
        /// Menu item with a drop down list of names; the current name is checked and the click handler gets the clicked name item as sender.
        /// </summary>
        public static ToolStripMenuItem ToolStripMenuItemNew_NameSelector(string text, string[] names, string current, EventHandler onClick)
        {
            return ToolStripMenuItemNew_NameSelector(null, text, names, current, onClick);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew_NameSelector(Image image, string text, string[] names, string current, EventHandler onClick)
        {
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(image, text);
            if (names != null)
                for (int i = 0; i < names.Length; i++)
                    tsmi.DropDownItems.Add(ToolStripMenuItemNew(names[i], onClick, names[i] == current));
            return tsmi;
        }
        /// <summary>
        /// Menu item with a drop down list of colors (predefined and history); the current color is checked.
        /// </summary>
        public static ToolStripMenuItem ToolStripMenuItemNew_ColorSelector(string text, Color[] colors, Color current, EventHandler onClick)
        {
            return ToolStripMenuItemNew_ColorSelector(null, text, colors, current, onClick);
        }
        public static ToolStripMenuItem ToolStripMenuItemNew_ColorSelector(Image image, string text, Color[] colors, Color current, EventHandler onClick)
        {
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(image, text);
            if (colors != null)
                for (int i = 0; i < colors.Length; i++)
                    tsmi.DropDownItems.Add(new ColorToolStripMenuItem(colors[i], onClick, colors[i].ToArgb() == current.ToArgb()));
            return tsmi;
        }
        /// <summary>
        /// Menu item opening a color dialog; the selected color is passed to the handler.
        /// </summary>
        public static ToolStripMenuItem ToolStripMenuItemNew_ColorDialog(string text, Color[] customColors, Color current, ColorEventHandler onColorSelected)
        {
            return ToolStripMenuItemNew(text, (ss, ee) =>
            {
                using (ColorDialog dlg = new ColorDialog() { Color = current, FullOpen = true })
                {
                    if (customColors != null) dlg.CustomColors = customColors.Take(16).Select(cx => ColorTranslator.ToWin32(cx)).ToArray();
                    if (dlg.ShowDialog() == DialogResult.OK && onColorSelected != null)
                        onColorSelected(ss, new ColorEventArgs(dlg.Color));
                }
            });
        }
        /// <summary>
        /// Index of the first item with the text, -1 if none.
        /// </summary>
        public static int ToolStripItemIdxFromText(string text, ToolStripItemCollection tsic)
        {
            if (tsic == null) return -1;
            for (int i = 0; i < tsic.Count; i++)
                if (tsic[i].Text == text) return i;
            return -1;
        }
        /// <summary>
        /// New context menu strip whose items are built on opening.
        /// </summary>
        public static ContextMenuStrip ContextMenuStripNew(CancelEventHandler Opening)
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            // A placeholder item lets the strip open; it is removed before the handler builds the items, and a
            // strip left empty does not open.
            cms.Items.Add(string.Empty);
            cms.Opening += (ss, ee) => { cms.Items.Clear(); ee.Cancel = false; };
            if (Opening != null) cms.Opening += Opening;
            cms.Opening += (ss, ee) => { if (cms.Items.Count == 0) ee.Cancel = true; };
            cms.Closed += (ss, ee) => { if (cms.Items.Count == 0) cms.Items.Add(string.Empty); };
            return cms;
        }

        #endregion

        #region Creation

        public BaseControl()
        {
            UnitWatcher_ = new UnitWatcher();
            UnitWatcher_.UnitSystemChanged += (ss, ee) => { UnitSystemChanged?.Invoke(this, EventArgs.Empty); ControlsAssociated_.OfType<BaseControl>().ToList().ForEach(bcx => bcx.UnitSystem = UnitSystem); };
            UnitWatcher_.UnitsWatchedChanged += (ss, ee) => UnitsWatchedChanged?.Invoke(this, EventArgs.Empty);
            UnitWatcher_.UnitsWatchedStandardChanged += (ss, ee) => InvokeSmart((sss, eee) => UnitsWatchedStandardChanged?.Invoke(this, EventArgs.Empty));
            UnitWatcher_.ExceptionOccurred += (ss, ex) => ExceptionRequest(ex);
            FontLabel_ = FontLabelDefault;
            FontLabelDefaultChanged += BaseControl_FontLabelDefaultChanged;
            FontHeaderDefaultChanged += BaseControl_FontHeaderDefaultChanged;
            Load += (ss, ee) => Loaded = true;
        }
        protected override void Dispose(bool disposing)
        {
            FontLabelDefaultChanged -= BaseControl_FontLabelDefaultChanged;
            FontHeaderDefaultChanged -= BaseControl_FontHeaderDefaultChanged;
            UnitWatcher_?.Dispose();
            if (disposing && ToolTip_ != null) ToolTip_.Dispose();
            base.Dispose(disposing);
        }
        private void BaseControl_FontLabelDefaultChanged(object sender, EventArgs e) { if (FontLabelIsDefault) FontLabel = FontLabelDefault; }
        private void BaseControl_FontHeaderDefaultChanged(object sender, EventArgs e) { FontHeaderChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// True after the control was loaded.
        /// </summary>
        [Browsable(false)]
        public bool Loaded { get; private set; }

        #endregion

        #region Layout

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        private const int WM_SETREDRAW = 0x000B;
        private static bool IsWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }
        /// <summary>
        /// Stops the control from redrawing until <see cref="ResumeDrawing"/> (where the window messages are missing, its layout is suspended instead).
        /// </summary>
        public static void SuspendDrawing(Control control)
        {
            if (IsWindows) SendMessage(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            else control.SuspendLayout();
        }
        /// <summary>
        /// Lets the control redraw again after <see cref="SuspendDrawing"/> and redraws it.
        /// </summary>
        public static void ResumeDrawing(Control control)
        {
            if (IsWindows) SendMessage(control.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            else control.ResumeLayout();
            control.Refresh();
        }

        private int dX_ = 3, dY_ = 3;
        /// <summary>
        /// Horizontal spacing of the controls.
        /// </summary>
        public virtual int dX { get { return dX_; } set { if (dX_ == value) return; dX_ = value; PerformLayout(); } }
        /// <summary>
        /// Vertical spacing of the controls.
        /// </summary>
        public virtual int dY { get { return dY_; } set { if (dY_ == value) return; dY_ = value; PerformLayout(); } }

        private bool SizeAutoAdapt_, HeightAutoAdapt_, WidthAutoAdapt_;
        /// <summary>
        /// If true the control adapts its size to its content.
        /// </summary>
        public virtual bool SizeAutoAdapt { get { return SizeAutoAdapt_; } set { if (SizeAutoAdapt_ == value) return; SizeAutoAdapt_ = value; SizeAutoAdaptChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler SizeAutoAdaptChanged;
        /// <summary>
        /// If true the control adapts its height to its content.
        /// </summary>
        public virtual bool HeightAutoAdapt { get { return HeightAutoAdapt_; } set { if (HeightAutoAdapt_ == value) return; HeightAutoAdapt_ = value; HeightAutoAdaptChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler HeightAutoAdaptChanged;
        /// <summary>
        /// If true the control adapts its width to its content.
        /// </summary>
        public virtual bool WidthAutoAdapt { get { return WidthAutoAdapt_; } set { if (WidthAutoAdapt_ == value) return; WidthAutoAdapt_ = value; WidthAutoAdaptChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler WidthAutoAdaptChanged;

        /// <summary>
        /// If true the user may drag the control's data out of it.
        /// </summary>
        public bool AllowDrag { get; set; }

        /// <summary>
        /// Double buffering of the painting, settable from outside (owners of a panel set it on it).
        /// </summary>
        public new bool DoubleBuffered { get { return base.DoubleBuffered; } set { base.DoubleBuffered = value; } }

        /// <summary>
        /// Destroys the window handle (used by tab pages to free hidden clients).
        /// </summary>
        public new void DestroyHandle() { base.DestroyHandle(); }

        private float AspectRatioPreferred_ = float.NaN;
        /// <summary>
        /// Preferred aspect ratio (width / height) of the control, <see cref="AspectRatioPreferredDefault"/> if not set.
        /// </summary>
        public virtual float AspectRatioPreferred
        {
            get { return float.IsNaN(AspectRatioPreferred_) ? AspectRatioPreferredDefault : AspectRatioPreferred_; }
            set { AspectRatioPreferred_ = value; }
        }

        #endregion

        #region Child controls

        /// <summary>
        /// Adds a child control; exceptions and progress reports of the child are passed on by this control.
        /// </summary>
        public void Controls_Add(Control control)
        {
            if (control == null) return;
            Controls.Add(control);
            ExceptionInvoker_Add(control);
            ProgressReporter_Add(control as IProgressReporter);
            if (control is BaseControl) ((BaseControl)control).UnitSystem = UnitSystem;
            Control_Added?.Invoke(this, control);
        }
        public event ControlsChangedEventHandler Control_Added;
        public void Controls_AddRange(params Control[] controls)
        {
            if (controls == null) return;
            SuspendLayout();
            foreach (Control cx in controls) Controls_Add(cx);
            ResumeLayout();
        }
        public void Controls_Remove(Control control)
        {
            if (control == null) return;
            Controls.Remove(control);
            ExceptionInvoker_Remove(control);
            ProgressReporter_Remove(control as IProgressReporter);
            Control_Removed?.Invoke(this, control);
        }
        public event ControlsChangedEventHandler Control_Removed;
        /// <summary>
        /// Removes all child controls the way <see cref="Controls_Remove"/> does.
        /// </summary>
        public void Controls_Clear()
        {
            SuspendLayout();
            Control[] cs = new Control[Controls.Count];
            Controls.CopyTo(cs, 0);
            foreach (Control cx in cs) Controls_Remove(cx);
            ResumeLayout();
            Control_Cleared?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler Control_Cleared;

        private List<Control> ControlsAssociated_ = new List<Control>();
        /// <summary>
        /// Adds a control that is not a child but reports and follows like one (unit system, tool tip, label font).
        /// </summary>
        public void ControlsAssociated_Add(Control control)
        {
            if (control == null || ControlsAssociated_.Contains(control)) return;
            ControlsAssociated_.Add(control);
            ExceptionInvoker_Add(control);
            ProgressReporter_Add(control as IProgressReporter);
            if (control is BaseControl)
            {
                BaseControl bc = (BaseControl)control;
                bc.UnitSystem = UnitSystem;
                bc.ToolTip_Active = ToolTip_Active;
            }
        }
        public void ControlsAssociated_AddRange(params Control[] controls)
        {
            if (controls == null) return;
            foreach (Control cx in controls) ControlsAssociated_Add(cx);
        }
        public void ControlsAssociated_Remove(Control control)
        {
            if (control == null || !ControlsAssociated_.Remove(control)) return;
            ExceptionInvoker_Remove(control);
            ProgressReporter_Remove(control as IProgressReporter);
        }
        public void ControlsAssociated_RemoveRange(IEnumerable<Control> controls)
        {
            if (controls == null) return;
            foreach (Control cx in controls.ToArray()) ControlsAssociated_Remove(cx);
        }

        /// <summary>
        /// Takes over the appearance and settings shared by the controls: colors, fonts, unit system, tool tips and spacing.
        /// </summary>
        public void CopyFrom(BaseControl From)
        {
            if (From == null) return;
            BackColor = From.BackColor;
            ForeColor = From.ForeColor;
            Font = From.Font;
            FontLabel = From.FontLabel;
            UnitSystem = From.UnitSystem;
            ToolTip_Active = From.ToolTip_Active;
            dX = From.dX;
            dY = From.dY;
        }

        /// <summary>
        /// True if the control must be reached through Invoke (the caller is not on the control's thread).
        /// </summary>
        public bool InvokeNecessary() { return InvokeRequired; }

        /// <summary>
        /// Runs the handler on the thread of the control.
        /// </summary>
        public void InvokeSmart(EventHandler eh)
        {
            if (eh == null) return;
            if (InvokeRequired && IsHandleCreated) Invoke(eh, this, EventArgs.Empty);
            else eh(this, EventArgs.Empty);
        }

        #endregion

        #region IExceptionRequester

        private bool ThrowException_ = true;
        public bool ThrowException
        {
            get { return ThrowException_; }
            set { if (ThrowException_ == value) return; ThrowException_ = value; ThrowExceptionChange?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler ThrowExceptionChange;
        public event ExceptionOccurredEventHandler ExceptionOccurred;

        /// <summary>
        /// Reports the exception to the subscribers, else to the hosting control or form, else throws it if <see cref="ThrowException"/> is set.
        /// </summary>
        public void ExceptionRequest(Exception ex)
        {
            if (ExceptionOccurred != null) { ExceptionOccurred(this, ex); return; }
            for (Control cx = Parent; cx != null; cx = cx.Parent)
            {
                if (cx is BaseControl) { ((BaseControl)cx).ExceptionRequest(ex); return; }
                if (cx is FormFromControl) { ((FormFromControl)cx).ExceptionRequest(ex); return; }
            }
            if (ThrowException_) throw ex;
        }
        public void ExceptionRequest(string message, Exception InnerException)
        {
            ExceptionRequest(InnerException != null ? new Exception(message, InnerException) : new Exception(message));
        }
        public void ExceptionRequest(string message) { ExceptionRequest(new Exception(message)); }

        private void ExceptionInvoker_ExceptionOccurred(object sender, Exception ex) { ExceptionRequest(ex); }
        /// <summary>
        /// Passes on the exceptions of the object (if it is an <see cref="IExceptionRequester"/>).
        /// </summary>
        public void ExceptionInvoker_Add(object obj)
        {
            if (obj is IExceptionRequester)
            {
                ((IExceptionRequester)obj).ExceptionOccurred -= ExceptionInvoker_ExceptionOccurred;
                ((IExceptionRequester)obj).ExceptionOccurred += ExceptionInvoker_ExceptionOccurred;
            }
        }
        public void ExceptionInvoker_Remove(object obj)
        {
            if (obj is IExceptionRequester) ((IExceptionRequester)obj).ExceptionOccurred -= ExceptionInvoker_ExceptionOccurred;
        }

        #endregion

        #region IProgressReporter

        public event ProgressEventHandler ProgressStatus;
        private bool ProgressStatusActive_ = true;
        public bool ProgressStatusActive { get { return ProgressStatusActive_; } set { ProgressStatusActive_ = value; } }

        public void ProgressStatusRequest(string Message) { ProgressStatusRequest(new ProgressEventArgs(Message, 0, 0)); }
        public void ProgressStatusRequest(string Message, int Max) { ProgressStatusRequest(new ProgressEventArgs(Message, 0, Max)); }
        /// <summary>
        /// Reports the progress to the subscribers, else to the hosting control or form.
        /// </summary>
        public void ProgressStatusRequest(ProgressEventArgs args)
        {
            if (!ProgressStatusActive_ || args == null) return;
            if (ProgressStatus != null) { ProgressStatus(this, args); return; }
            for (Control cx = Parent; cx != null; cx = cx.Parent)
            {
                if (cx is BaseControl) { ((BaseControl)cx).ProgressStatusRequest(args); return; }
                if (cx is FormFromControl) { ((FormFromControl)cx).ProgressStatusRequest(args); return; }
            }
        }
        private void ProgressReporter_ProgressStatus(object sender, ProgressEventArgs args) { ProgressStatusRequest(args); }
        public void ProgressReporter_Add(IProgressReporter reporter)
        {
            if (reporter == null) return;
            reporter.ProgressStatus -= ProgressReporter_ProgressStatus;
            reporter.ProgressStatus += ProgressReporter_ProgressStatus;
        }
        public void ProgressReporter_Remove(IProgressReporter reporter)
        {
            if (reporter != null) reporter.ProgressStatus -= ProgressReporter_ProgressStatus;
        }

        #endregion

        #region ILockableControl

        private bool Locked_;
        /// <summary>
        /// If true the control takes no input.
        /// </summary>
        public virtual bool Locked { get { return Locked_; } set { if (Locked_ == value) return; Locked_ = value; LockedChanged?.Invoke(this, EventArgs.Empty); } }
        public virtual void Unlock() { Locked = false; }
        public event EventHandler LockedChanged;

        #endregion

        #region Units

        private UnitWatcher UnitWatcher_;
        /// <summary>
        /// Unit system of the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IUnitSystem UnitSystem { get { return UnitWatcher_.UnitSystem; } set { UnitWatcher_.UnitSystem = value; } }
        public event EventHandler UnitSystemChanged;
        /// <summary>
        /// Units whose standard changes fire <see cref="UnitsWatchedStandardChanged"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IUnitId[] UnitsWatched { get { return UnitWatcher_.UnitsWatched; } set { UnitWatcher_.UnitsWatched = value; } }
        public event EventHandler UnitsWatchedChanged;
        public event EventHandler UnitsWatchedStandardChanged;

        /// <summary>
        /// Adds a menu item per watched unit to select the unit's standard.
        /// </summary>
        public int AddMenuItems_UnitsWatched(ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            IUnitSystem us = UnitSystem;
            foreach (IUnitId uidx in UnitsWatched)
            {
                IUnit unit = us[uidx];
                if (unit != null) tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnit(uidx.Name + " unit", unit));
            }
            return tsic.Count - n;
        }
        /// <summary>
        /// Adds a menu item per watched unit to select the unit's format.
        /// </summary>
        public int AddMenuItems_UnitsWatchedFormat(ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            IUnitSystem us = UnitSystem;
            foreach (IUnitId uidx in UnitsWatched)
            {
                IUnit unit = us[uidx];
                if (unit != null) tsic.Add(UnitWinCtrl.ToolStripMenuItemFromUnitFormat(uidx.Name + " format", unit));
            }
            return tsic.Count - n;
        }

        #endregion

        #region Fonts

        private Font FontLabel_;
        private bool FontLabelIsDefault = true;
        /// <summary>
        /// Font of the labels of the control.
        /// </summary>
        public Font FontLabel
        {
            get { return FontLabel_; }
            set
            {
                if (value == null) value = FontLabelDefault;
                FontLabelIsDefault = value.Equals(FontLabelDefault);
                if (value.Equals(FontLabel_)) return;
                FontLabel_ = value;
                FontLabelChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler FontLabelChanged;
        /// <summary>
        /// Fires when the default header font changed.
        /// </summary>
        public event EventHandler FontHeaderChanged;

        #endregion

        #region Tool tip

        private ToolTip ToolTip_;
        /// <summary>
        /// Tool tip of the control.
        /// </summary>
        public ToolTip ToolTip { get { if (ToolTip_ == null) ToolTip_ = new ToolTip() { Active = ToolTip_Active_ }; return ToolTip_; } }
        private bool ToolTip_Active_ = true;
        /// <summary>
        /// If true tool tips are shown.
        /// </summary>
        public virtual bool ToolTip_Active
        {
            get { return ToolTip_Active_; }
            set
            {
                if (ToolTip_Active_ == value) return;
                ToolTip_Active_ = value;
                if (ToolTip_ != null) ToolTip_.Active = value;
                foreach (Control cx in Controls) if (cx is BaseControl) ((BaseControl)cx).ToolTip_Active = value;
                foreach (Control cx in ControlsAssociated_) if (cx is BaseControl) ((BaseControl)cx).ToolTip_Active = value;
                ToolTip_Active_Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ToolTip_Active_Changed;
        /// <summary>
        /// Tool tip text of the control.
        /// </summary>
        public virtual string ToolTip_Caption
        {
            get { return ToolTip.GetToolTip(this); }
            set { ToolTip.SetToolTip(this, value); }
        }
        /// <summary>
        /// Adds the menu item to switch the tool tips on and off.
        /// </summary>
        public int AddMenuItems_ToolTip(ToolStripItemCollection tsic)
        {
            int n = tsic.Count;
            tsic.Add(ToolStripMenuItemNew("Show tool tips", (ss, ee) => ToolTip_Active = !ToolTip_Active, ToolTip_Active));
            return tsic.Count - n;
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Folder of the configuration files of the controls.
        /// </summary>
        private static string ConfigurationFolder { get { return Path.GetDirectoryName(typeof(BaseControl).Assembly.Location); } }
        /// <summary>
        /// Default configuration file of this control type.
        /// </summary>
        private string ConfigurationFileNameDefault { get { return Path.Combine(ConfigurationFolder, GetType().Name + ".ini"); } }

        /// <summary>
        /// Loads the default configuration file of this control type (if the control is <see cref="IRecurSerializable"/>).
        /// </summary>
        /// <param name="ThrowIfMissing">If true, a missing file is reported as exception.</param>
        public void ConfigurationFileLoadDefault(bool ThrowIfMissing)
        {
            string fn = ConfigurationFileNameDefault;
            if (!(this is IRecurSerializable)) return;
            if (!File.Exists(fn))
            {
                if (ThrowIfMissing) ExceptionRequest(GetType().Name + ".ConfigurationFileLoadDefault: File '" + fn + "' not found.");
                return;
            }
            RecurSerializable.DeserializeFlatFromFile(fn, ((IRecurSerializable)this).SetObjectData);
            OnConfigurationLoaded(fn);
        }

        /// <summary>
        /// Raised after a configuration was loaded into the control (from its ini file, the history or the clipboard);
        /// the sender is the source of loading.
        /// </summary>
        public event EventHandler ConfigurationLoaded;
        internal void OnConfigurationLoaded(object source) { ConfigurationLoaded?.Invoke(source, EventArgs.Empty); }

        private List<StringWithObject<byte[]>> ConfigurationHistory_ = new List<StringWithObject<byte[]>>();
        private const int ConfigurationHistoryLengthMax = 20;
        private const string ConfigurationClipboardFormat = "BasicsWinCtrl.BaseControl.Configuration";

        private byte[] ConfigurationToMem() { return RecurSerializable.SerializeFlatToMem(((IRecurSerializable)this).GetObjectData); }
        private void ConfigurationFromMem(byte[] data) { RecurSerializable.DeserializeFlatFromMem(data, ((IRecurSerializable)this).SetObjectData); OnConfigurationLoaded(this); }
        private void ConfigurationHistoryAdd(string name, byte[] data)
        {
            ConfigurationHistory_.Insert(0, new StringWithObject<byte[]>(name, data));
            if (ConfigurationHistory_.Count > ConfigurationHistoryLengthMax) ConfigurationHistory_.RemoveRange(ConfigurationHistoryLengthMax, ConfigurationHistory_.Count - ConfigurationHistoryLengthMax);
        }
        /// <summary>
        /// Adds the configuration menu: copy, paste, load, save and select configuration sets of this control.
        /// </summary>
        public int AddMenuItems_ConfigurationHistory(ToolStripItemCollection tsic, int pos)
        {
            int n = tsic.Count;
            if (!(this is IRecurSerializable)) return 0;
            ToolStripItem[] history = ConfigurationHistory_.Select(hx => (ToolStripItem)ToolStripMenuItemNew(hx.ToString(), (ss, ee) =>
            {
                try { ConfigurationFromMem(hx.Object); }
                catch (Exception ex) { ExceptionRequest(GetType().Name + ".AddMenuItems_ConfigurationHistory: Unable to assign configuration.", ex); }
            })).ToArray();
            ToolStripMenuItem tsmi = ToolStripMenuItemNew(Resources.Icons.PreDef.Settings2.ToBitmap(ToolStripMenuItemIconSize), "Configuration", new ToolStripItem[]
            {
                ToolStripMenuItemNew("Copy", (ss, ee) =>
                {
                    try { byte[] data = ConfigurationToMem(); Clipboard.SetData(ConfigurationClipboardFormat, data); ConfigurationHistoryAdd("Copied " + DateTime.Now.ToLongTimeString(), data); }
                    catch (Exception ex) { ExceptionRequest(GetType().Name + ".AddMenuItems_ConfigurationHistory: Unable to copy configuration.", ex); }
                }),
                ToolStripMenuItemNew("Paste", (ss, ee) =>
                {
                    try { ConfigurationFromMem(Clipboard.GetData(ConfigurationClipboardFormat) as byte[]); }
                    catch (Exception ex) { ExceptionRequest(GetType().Name + ".AddMenuItems_ConfigurationHistory: Unable to paste configuration.", ex); }
                }, false, Clipboard.ContainsData(ConfigurationClipboardFormat)),
                ToolStripMenuItemNew("Save as default", (ss, ee) =>
                {
                    try { RecurSerializable.SerializeFlatToFile(ConfigurationFileNameDefault, ((IRecurSerializable)this).GetObjectData); }
                    catch (Exception ex) { ExceptionRequest(GetType().Name + ".AddMenuItems_ConfigurationHistory: Unable to save configuration.", ex); }
                }),
                ToolStripMenuItemNew("Load default", (ss, ee) =>
                {
                    try { ConfigurationHistoryAdd("Before load " + DateTime.Now.ToLongTimeString(), ConfigurationToMem()); ConfigurationFileLoadDefault(true); }
                    catch (Exception ex) { ExceptionRequest(GetType().Name + ".AddMenuItems_ConfigurationHistory: Unable to load configuration.", ex); }
                }, false, File.Exists(ConfigurationFileNameDefault)),
                ToolStripMenuItemNew("History", history),
            });
            if (pos < 0 || pos > tsic.Count) pos = tsic.Count;
            tsic.Insert(pos, tsmi);
            return tsic.Count - n;
        }
        /// <summary>
        /// Writes the configuration history.
        /// </summary>
        public void ConfigurationHistoryGetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ConfigurationHistory_.Count);
            for (int i = 0; i < ConfigurationHistory_.Count; i++)
            {
                info.AddValue(prefix + 1 + "_" + i, ConfigurationHistory_[i].ToString());
                info.AddValue(prefix + 2 + "_" + i, (object)ConfigurationHistory_[i].Object);
            }
        }
        /// <summary>
        /// Reads the configuration history.
        /// </summary>
        public void ConfigurationHistorySetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int n = info.GetInt32(prefix + 0);
            ConfigurationHistory_.Clear();
            for (int i = 0; i < n; i++)
                ConfigurationHistory_.Add(new StringWithObject<byte[]>(info.GetString(prefix + 1 + "_" + i), info.GetValue(prefix + 2 + "_" + i, typeof(byte[])) as byte[]));
        }

        #endregion
    }
}
