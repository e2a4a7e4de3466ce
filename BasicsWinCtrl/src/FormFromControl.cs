using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A form hosting a control (e.g. the main window of an application) with a status strip. It reports the exceptions and
    /// progress of the control in the status strip and saves and loads its configuration (ini file): the form's state,
    /// the control's data (if <see cref="IRecurSerializable"/>) and the static data of the registered
    /// <see cref="ObjectDataFlatInvokingAdd">object data invokers</see>.
    /// </summary>
    public class FormFromControl : Form, IRecurSerializable
    {
        #region Static

        /// <summary>
        /// Default padding of the client control.
        /// </summary>
        public static Padding PaddingDefault = new Padding(6);
        /// <summary>
        /// Icon size of menu items.
        /// </summary>
        public static IconSize ToolStripMenuItemIconSize { get { return BaseControl.ToolStripMenuItemIconSize; } }
        /// <summary>
        /// Maximum length of color histories.
        /// </summary>
        public static int ColorHistory_LengthMax = 16;

        #endregion

        #region Construction

        /// <summary>
        /// Form hosting the control.
        /// </summary>
        public FormFromControl(Control ClientControl) : this(ClientControl, false, PaddingDefault.All)
        {
        }
        /// <summary>
        /// Form hosting the control, without status strip.
        /// </summary>
        /// <param name="ClientControl">Hosted control.</param>
        /// <param name="SizeFromClientControl">If true the form takes the size of the control (once; the control then fills the form).</param>
        /// <param name="Padding">Padding of the control.</param>
        public FormFromControl(Control ClientControl, bool SizeFromClientControl, int Padding) : this(ClientControl, false, false, false)
        {
            ClientPanel.Padding = new Padding(Padding);
            if (SizeFromClientControl && ClientControl_ != null)
                ClientSize = new Size(ClientControlSizeInitial.Width + ClientPanel.Padding.Horizontal, ClientControlSizeInitial.Height + ClientPanel.Padding.Vertical);
        }
        /// <summary>
        /// Form hosting the control.
        /// </summary>
        /// <param name="ClientControl">Hosted control.</param>
        /// <param name="StatusStripVisible">If true the status strip is shown.</param>
        /// <param name="AutoLoadIniFileDefault">If true the default ini file is loaded when the form loads.</param>
        /// <param name="AutoSaveConfig">If true the configuration is saved to the default ini file when the form closes.</param>
        public FormFromControl(Control ClientControl, bool StatusStripVisible, bool AutoLoadIniFileDefault, bool AutoSaveConfig)
        {
            SuspendLayout();
            ClientControl_ = ClientControl;
            if (ClientControl_ != null) ClientControlSizeInitial = ClientControl_.Size;
            this.AutoLoadIniFileDefault = AutoLoadIniFileDefault;
            this.AutoSaveConfig = AutoSaveConfig;

            StatusLabel = new ToolStripStatusLabel() { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            bt_About = new ToolStripDropDownButton(Resources.Icons.PreDef.Settings1.ToBitmap()) { Visible = false, DisplayStyle = ToolStripItemDisplayStyle.Image };
            bt_About.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("About ...", (ss, ee) => { if (AboutDialog_ != null) AboutDialog_.ShowDialog(this); }));
            StatusStrip_ = new StatusStrip() { Visible = StatusStripVisible };
            StatusProgress = new ToolStripProgressBar() { Visible = false };
            StatusStrip_.Items.AddRange(new ToolStripItem[] { StatusLabel, StatusProgress, bt_About });

            ClientPanel = new Panel() { Dock = DockStyle.Fill, Padding = PaddingDefault };
            if (ClientControl_ != null)
            {
                ClientControl_.Dock = DockStyle.Fill;
                ClientPanel.Controls.Add(ClientControl_);
                if (ClientControl_ is IExceptionRequester) ((IExceptionRequester)ClientControl_).ExceptionOccurred += (ss, ex) => ExceptionRequest(ex);
                if (ClientControl_ is IProgressReporter) ((IProgressReporter)ClientControl_).ProgressStatus += (ss, args) => ProgressStatusRequest(args);
                ClientControl_.SizeChanged += (ss, ee) => UpdateSize();
                if (!string.IsNullOrEmpty(ClientControl_.Text)) Text = ClientControl_.Text;
            }
            Controls.Add(ClientPanel);
            Controls.Add(StatusStrip_);
            ResumeLayout();
        }

        #endregion

        #region Controls

        private Control ClientControl_;
        private Size ClientControlSizeInitial;
        private Panel ClientPanel;
        /// <summary>
        /// The hosted control.
        /// </summary>
        public Control ClientControl { get { return ClientControl_; } }

        private StatusStrip StatusStrip_;
        private ToolStripStatusLabel StatusLabel;
        private ToolStripProgressBar StatusProgress;
        private ToolStripDropDownButton bt_About;
        /// <summary>
        /// Status strip of the form.
        /// </summary>
        public StatusStrip StatusStrip { get { return StatusStrip_; } }
        /// <summary>
        /// Text shown in the status strip.
        /// </summary>
        public string StatusLabel_Text
        {
            get { return StatusLabel.Text; }
            set
            {
                if (InvokeRequired && IsHandleCreated) { Invoke(new Action(() => StatusLabel_Text = value)); return; }
                StatusLabel.Text = value;
            }
        }

        private AboutDialog AboutDialog_;
        /// <summary>
        /// About dialog, offered in the status strip.
        /// </summary>
        public AboutDialog AboutDialog
        {
            get { return AboutDialog_; }
            set { AboutDialog_ = value; bt_About.Visible = value != null; }
        }

        #endregion

        #region Size and location

        private bool SizeAutoAdapt_;
        /// <summary>
        /// If true the form adapts its size to the client control.
        /// </summary>
        public bool SizeAutoAdapt
        {
            get { return SizeAutoAdapt_; }
            set
            {
                SizeAutoAdapt_ = value;
                if (ClientControl_ != null) ClientControl_.Dock = value ? DockStyle.None : DockStyle.Fill;
                UpdateSize();
            }
        }
        private bool UpdateSize_Active = false;
        private void UpdateSize()
        {
            if (!SizeAutoAdapt_ || ClientControl_ == null || UpdateSize_Active) return;
            UpdateSize_Active = true;
            try
            {
                ClientControl_.Location = new Point(ClientPanel.Padding.Left, ClientPanel.Padding.Top);
                ClientSize = new Size(ClientControl_.Width + ClientPanel.Padding.Horizontal,
                    ClientControl_.Height + ClientPanel.Padding.Vertical + (StatusStrip_.Visible ? StatusStrip_.Height : 0));
            }
            finally { UpdateSize_Active = false; }
        }
        /// <summary>
        /// Centers the form on the screen.
        /// </summary>
        public new void CenterToScreen() { base.CenterToScreen(); }
        /// <summary>
        /// Centers the form on the other form (on the screen if null).
        /// </summary>
        public void CenterToForm(Form Form)
        {
            if (Form == null) { CenterToScreen(); return; }
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Form.Left + (Form.Width - Width) / 2, Form.Top + (Form.Height - Height) / 2);
        }
        /// <summary>
        /// Takes over the appearance (colors, font, icon) of the control and its form.
        /// </summary>
        public void CopyFrom(Control From)
        {
            if (From == null) return;
            BackColor = From.BackColor;
            ForeColor = From.ForeColor;
            Font = From.Font;
            Form f = From.FindForm();
            if (f != null && f.Icon != null) Icon = f.Icon;
        }

        #endregion

        #region Exceptions and progress

        /// <summary>
        /// Shows the exception in the status strip.
        /// </summary>
        public void ExceptionRequest(Exception ex)
        {
            if (ex == null) return;
            StatusLabel_Text = ex.Message + (ex.InnerException != null ? " (" + ex.InnerException.Message + ")" : string.Empty);
        }
        /// <summary>
        /// Shows the progress message (and bar) in the status strip.
        /// </summary>
        public void ProgressStatusRequest(ProgressEventArgs args)
        {
            if (args == null) return;
            if (InvokeRequired && IsHandleCreated) { Invoke(new Action(() => ProgressStatusRequest(args))); return; }
            if (args.Message != null) StatusLabel_Text = args.Message;
            bool bar = args.UseProgressBar && args.Max > args.Min && args.Value < args.Max;
            StatusProgress.Visible = bar;
            if (!bar) return;
            StatusProgress.Minimum = args.Min;
            StatusProgress.Maximum = args.Max;
            StatusProgress.Value = Math.Max(args.Min, Math.Min(args.Max, args.Value));
        }

        #endregion

        #region Configuration

        /// <summary>
        /// If true the default ini file is loaded when the form loads.
        /// </summary>
        public bool AutoLoadIniFileDefault { get; set; }
        /// <summary>
        /// If true the configuration is saved to the default ini file when the form closes.
        /// </summary>
        public bool AutoSaveConfig { get; set; }
        /// <summary>
        /// If true the default unit system is saved when the form closes (and loaded with the default ini file).
        /// </summary>
        public bool AutoSaveUnitSys { get; set; }
        /// <summary>
        /// If true the user is asked before the form closes.
        /// </summary>
        public bool AskBeforeExiting { get; set; }

        private List<KeyValuePair<RecurSerializable.GetObjectData, RecurSerializable.SetObjectData>> ObjectDataFlatInvoking
            = new List<KeyValuePair<RecurSerializable.GetObjectData, RecurSerializable.SetObjectData>>();
        /// <summary>
        /// Registers static data to be saved and loaded with the configuration.
        /// </summary>
        public void ObjectDataFlatInvokingAdd(RecurSerializable.GetObjectData GetObjectData, RecurSerializable.SetObjectData SetObjectData)
        {
            ObjectDataFlatInvoking.Add(new KeyValuePair<RecurSerializable.GetObjectData, RecurSerializable.SetObjectData>(GetObjectData, SetObjectData));
        }

        /// <summary>
        /// Name the ini files are named after: the form's name, else the client control's type name.
        /// </summary>
        private string IniFileBaseName
        {
            get
            {
                string name = !string.IsNullOrEmpty(Name) ? Name : ClientControl_ != null ? ClientControl_.GetType().Name : GetType().Name;
                foreach (char cx in Path.GetInvalidFileNameChars()) name = name.Replace(cx, '_');
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            }
        }
        private string IniFileNameDefault { get { return IniFileBaseName + ".ini"; } }
        private string UnitSysFileNameDefault { get { return IniFileBaseName + ".UnitSys"; } }

        private const int IniVersion = 0;
        private void GetObjectDataIni(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, IniVersion);
            GetObjectData(prefix + 1, info, context);
            bool client = ClientControl_ is IRecurSerializable;
            info.AddValue(prefix + 2, client);
            if (client) ((IRecurSerializable)ClientControl_).GetObjectData(prefix + 3, info, context);
            info.AddValue(prefix + 4, ObjectDataFlatInvoking.Count);
            for (int i = 0; i < ObjectDataFlatInvoking.Count; i++)
                ObjectDataFlatInvoking[i].Key(prefix + 5 + "_" + i, info, context);
        }
        private void SetObjectDataIni(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            SetObjectData(prefix + 1, info, context);
            if (info.GetBoolean(prefix + 2) && ClientControl_ is IRecurSerializable) ((IRecurSerializable)ClientControl_).SetObjectData(prefix + 3, info, context);
            int n = Math.Min(info.GetInt32(prefix + 4), ObjectDataFlatInvoking.Count);
            for (int i = 0; i < n; i++)
                ObjectDataFlatInvoking[i].Value(prefix + 5 + "_" + i, info, context);
        }

        /// <summary>
        /// Writes the state of the form.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Rectangle r = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            info.AddValue(prefix + 0, r.X);
            info.AddValue(prefix + 1, r.Y);
            info.AddValue(prefix + 2, r.Width);
            info.AddValue(prefix + 3, r.Height);
            info.AddValue(prefix + 4, (int)WindowState);
        }
        /// <summary>
        /// Reads the state of the form.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Rectangle r = new Rectangle(info.GetInt32(prefix + 0), info.GetInt32(prefix + 1), info.GetInt32(prefix + 2), info.GetInt32(prefix + 3));
            FormWindowState ws = (FormWindowState)info.GetInt32(prefix + 4);
            // a window saved outside of every screen is left where it is
            foreach (Screen sx in Screen.AllScreens)
                if (sx.WorkingArea.IntersectsWith(r)) { StartPosition = FormStartPosition.Manual; Bounds = r; break; }
            if (ws != FormWindowState.Minimized) WindowState = ws;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (AutoLoadIniFileDefault)
            {
                try
                {
                    if (AutoSaveUnitSys && File.Exists(UnitSysFileNameDefault))
                        UnitSystem.Default = RecurSerializable.DeserializeFromFile(UnitSysFileNameDefault) as IUnitSystem;
                    if (File.Exists(IniFileNameDefault))
                    {
                        RecurSerializable.DeserializeFlatFromFile(IniFileNameDefault, SetObjectDataIni);
                        if (ClientControl_ is BaseControl) ((BaseControl)ClientControl_).OnConfigurationLoaded(this);
                    }
                }
                catch (Exception ex) { ExceptionRequest(new Exception("Unable to load configuration file '" + IniFileNameDefault + "'.", ex)); }
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Called when the form closes: asks the user (if <see cref="AskBeforeExiting"/>) and saves the configuration.
        /// </summary>
        /// <returns>False to keep the form open.</returns>
        protected virtual bool OnApplicationExit()
        {
            if (AskBeforeExiting && MessageBox.Show(this, "Do you want to exit '" + Text + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            try
            {
                if (AutoSaveUnitSys) RecurSerializable.SerializeToFile(UnitSysFileNameDefault, UnitSystem.Default);
                if (AutoSaveConfig) RecurSerializable.SerializeFlatToFile(IniFileNameDefault, GetObjectDataIni);
            }
            catch (Exception ex) { ExceptionRequest(new Exception("Unable to save configuration file '" + IniFileNameDefault + "'.", ex)); }
            return true;
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!e.Cancel && !OnApplicationExit()) e.Cancel = true;
            base.OnFormClosing(e);
        }

        #endregion
    }
}
