/*
 * Wraps a TWAIN scanner in a button control. Clicking the button opens the source, starts
 * acquisition and collects each received bitmap in an array that callers read through TwainImages.
 * The ITwain implementation type is either found by the static constructor in an assembly beside
 * this one or assigned through TwainType. Each instance creates one object of that type and hooks
 * its events through the Twain setter. Events let subscribers cancel a start and react to start,
 * stop and each image, and Unlock closes the source. The inner button fills the client area and
 * carries the control's text, font, tooltip, context menu and image settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    public class TwainAcquisitionWinCtrl : BaseControl, IRecurSerializable, ILockableControl
    {
        /// <summary>
        /// Runs once before the first use of the class, so TwainType is settled before any instance
        /// constructor reads it.
        /// </summary>
        static TwainAcquisitionWinCtrl()
        {
            TwainType_ = null;
            try
            {
                TwainType_ = null;
                string file = Path.Combine
                    (Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsoluteOrFilePath())
                    , "TorteRenBasicsAtalaWinCtrl.dll");
                // When the assembly file is absent, TwainType stays null and instances get no
                // TWAIN object unless TwainType is set first.
                if (File.Exists(file))
                {
                    Assembly AtalaAssembly = Assembly.LoadFile(file);
                    // First throws when no exported type has that full name, and the TwainType
                    // setter throws when the type does not implement ITwain; the empty catch
                    // swallows both, leaving TwainType null.
                    if (AtalaAssembly != null)
                        TwainType = AtalaAssembly.GetExportedTypes().First(t => t.FullName == "BasicsWinCtrl.TwainAtala");
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds a new 128-pixel bitmap from the icon on every read.
        /// </summary>
        public static System.Drawing.Bitmap ImageScanner { get { return Resources.Icons.PreDef.VistaScanner.ToBitmap(IconSize.s128); } }

        #region Type
        private static Type TwainType_;
        /// <summary>
        /// The setter rejects every type not assignable to ITwain, including null, because
        /// IsAssignableFrom returns false for null; the message then names the type as "null". So a
        /// type once set cannot be cleared through this property.
        /// </summary>
        public static Type TwainType
        {
            set 
            {
                if (typeof(ITwain).IsAssignableFrom(value)) TwainType_ = value;
                else 
                {
                    string ValName
                     = value == null ? "null" : value.Name;
                    throw new Exception("TwainAcquisitionWinCtrl.set_TwainType: Type '" + ValName + "' is not assignable to ITwain.");
                }
            }
            get { return TwainType_; }
        }
        #endregion

        #region Constructors
        private ButtonWinCtrl bt_Acquire;
        public bool ProgressStatusReporting = true;

        /// <summary>
        /// Text_Start and Text_Wait are set to null so their setters install the default texts,
        /// since txt_Start has no initializer.
        /// </summary>
        public TwainAcquisitionWinCtrl()
        {
            Text_Start = null;
            Text_Wait = null;
            this.bt_Acquire = new ButtonWinCtrl();
            this.Controls_Add(this.bt_Acquire);
            // The Opening handler rebuilds the menu items each time the menu opens.
            ContextMenuStrip = ContextMenuStripNew(new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening_));
            this.SizeChanged += (sender, e) => { UpdateControl(); bt_Acquire.Invalidate(); };
            this.Load += (sender, e) => { this.UpdateControl(); };
            this.BackColorChanged += (sender, e) => { this.UpdateColor(); };
            this.ForeColorChanged += (sender, e) => { this.UpdateColor(); };
            this.FontChanged += (sender, e) => { this.UpdateFont(); };
            FontLabelChanged += (sender, e) => { this.UpdateFont(); };
            // The button stays clickable only while the control is enabled and not locked, which
            // blocks starting a scan on a locked control.
            LockedChanged += (sender, e) => { bt_Acquire.Enabled = Enabled && !Locked; };
            bt_Acquire.Click += bt_Acquire_Click;
            // The TWAIN object is created once, from whatever TwainType holds at construction;
            // changing TwainType later does not affect existing controls.
            Twain = RecurType.Instantiate(TwainType) as ITwain;
        }
        #endregion

        #region IRecurSerialization
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += '_';
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += '_';
        }
        #endregion
        
        #region UIManagement
        private string txt_Wait
                        = "wait ...";

        /// <summary>
        /// Sizing the button to the whole client area means every click and right-click lands on
        /// the button, not on this control.
        /// </summary>
        private void UpdateControl()
        {
            bt_Acquire.Size = ClientSize;
        }
        private void UpdateColor()
        {
            lock (this)
            {}
        }
        private void UpdateFont()
        {
            // The button uses FontLabel, not the control's Font, but both change events route
            // here.
            bt_Acquire.Font = FontLabel;
        }
        /// <summary>
        /// When an idle image is set, the button shows only an image and the text is cleared.
        /// Otherwise it shows the wait text or the start text, depending on TwainAcquisitionActive.
        /// </summary>
        private void UpdateButton() 
        {
            if (ImageIdle_ != null)
            {
                if (TwainAcquisitionActive())
                {
                    if (ImageBusy != null) bt_Acquire.Image = ImageBusy;
                    else                   bt_Acquire.Image = ImageIdle;
                }
                else bt_Acquire.Image = ImageIdle;
                Text = string.Empty;
            }
            else
            {
                if (TwainAcquisitionActive())   Text = txt_Wait;
                else                            Text = txt_Start;
            }
            Invalidate();
        }
        /// <summary>
        /// The getter reads back from the button, so the button's tooltip is the one that counts.
        /// </summary>
        public override string ToolTip_Caption
        {
            set
            {
                base.ToolTip_Caption = value;
                ToolTip.SetToolTip(bt_Acquire, value);
            }
            get
            {
                return ToolTip.GetToolTip(bt_Acquire);
            }
        }
        /// <summary>
        /// Every text change is copied to the button, which is what the user actually sees.
        /// </summary>
        public override string Text 
        {
            set { base.Text = value; bt_Acquire.Text = value; }
        }
        #endregion
        #region Data
        /// <summary>
        /// Null restores "Acquire Image". The setter does not refresh the button, so a new text
        /// shows only at the next UpdateButton call.
        /// </summary>
        public string Text_Start
        {
            set
            {
                if (value == null)
                    value = "Acquire Image";
                txt_Start = value;
            }
            get
            {
                return txt_Start;
            }
        }
        private string txt_Start;
        /// <summary>
        /// Null restores the same "wait ..." default that the field starts with.
        /// </summary>
        public string Text_Wait
        {
            set
            {
                if (value == null)
                    value = "wait ...";
                txt_Wait = value;
            }
            get
            {
                return txt_Wait;
            }
        }
        private ITwain Twain_;
        /// <summary>
        /// The old object's handlers and its registrations for exceptions and progress are removed
        /// before the new object is attached. This keeps one subscription per object and stops a
        /// replaced object from raising events into this control.
        /// </summary>
        public ITwain Twain
        {
            private set
            {
                if (Twain_ != null)
                {
                    Twain_.ExceptionOccurred    -= Twain_ExceptionOccurred;
                    Twain_.AcquireCancelled     -= Twain_AcquireCancelled;
                    Twain_.AcquireStarting      -= Twain_AcquireStarting;
                    Twain_.AcquiredImage        -= Twain_AcquiredImage;
                    Twain_.AcquireFinished      -= Twain_AcquireFinished;
                    ExceptionInvoker_Remove(Twain_);
                    ProgressReporter_Remove(Twain_ as IProgressReporter);
                }
                Twain_ = value;
                if (Twain_ != null)
                {
                    Twain_.ExceptionOccurred    += Twain_ExceptionOccurred;
                    Twain_.AcquireCancelled     += Twain_AcquireCancelled;
                    Twain_.AcquireStarting      += Twain_AcquireStarting;
                    Twain_.AcquiredImage        += Twain_AcquiredImage;
                    Twain_.AcquireFinished      += Twain_AcquireFinished;
                    ExceptionInvoker_Add(Twain_);
                    ProgressReporter_Add(Twain_ as IProgressReporter);
                }
            }
            get
            {
                return Twain_;
            }
        }
        
        #endregion
        #region UIData
        /// <summary>
        /// HideFrame and the image properties below are stored on the button, and their Changed
        /// events are subscribed directly on it.
        /// </summary>
        public virtual bool HideFrame
        {
            set
            {
                bt_Acquire.HideFrame = value;
            }
            get
            {
                return bt_Acquire.HideFrame;
            }
        }
        public virtual event EventHandler HideFrameChanged
        {
            add
            {
                bt_Acquire.HideFrameChanged += value;
            }
            remove
            {
                bt_Acquire.HideFrameChanged -= value;
            }
        }
        public System.Boolean ImageKeepAspectRatio
        {
            set
            {
                bt_Acquire.ImageKeepAspectRatio = value;
            }
            get
            {
                return bt_Acquire.ImageKeepAspectRatio;
            }
        }
        public event System.EventHandler 
            ImageKeepAspectRatioChanged
        {
            add
            {
                bt_Acquire.ImageKeepAspectRatioChanged += value;
            }
            remove
            {
                bt_Acquire.ImageKeepAspectRatioChanged -= value;
            }
        }
        public System.Windows.Forms.Padding ImagePadding
        {
            set
            {
                bt_Acquire.ImagePadding = value;
            }
            get
            {
                return bt_Acquire.ImagePadding;
            }
        }
        public event System.EventHandler	ImagePaddingChanged
        {
            add
            {
                bt_Acquire.ImagePaddingChanged += value;
            }
            remove
            {
                bt_Acquire.ImagePaddingChanged -= value;
            }
        }

        private Image ImageIdle_ = null;
        /// <summary>
        /// The button is refreshed before ImageIdleChanged fires. Setting null switches the button
        /// back to text mode.
        /// </summary>
        public Image ImageIdle 
        {
            set 
			{
				ImageIdle_ = value;
				UpdateButton();
                if (ImageIdleChanged != null)
                    ImageIdleChanged(this, EventArgs.Empty);
			}
            get { return ImageIdle_; }
        }
        public event EventHandler   ImageIdleChanged;

        private Image ImageBusy_ = null;
        /// <summary>
        /// Shown only while an acquisition is active; with no busy image, the idle image stays in
        /// place.
        /// </summary>
        public Image ImageBusy
        {
            set
            {
                ImageBusy_ = value;
				UpdateButton();
                if (ImageBusyChanged != null)
                    ImageBusyChanged(this, EventArgs.Empty);
			}
            get {return ImageBusy_;}
        }
        public event EventHandler ImageBusyChanged;
        #endregion
        #region Twain acquisition
        public bool TwainAcquisitionActive()
        {
            return false;
        }
        /// <summary>
        /// Returns false when a subscriber cancels, when there is no TWAIN object, when the source
        /// cannot be opened or acquisition cannot start, or when either call throws. Each failure
        /// except cancellation is reported through ExceptionRequest.
        /// </summary>
        public bool TwainAcquisitionStart()
        {
            //  Call Cancel event ...............................
            if (TwainAcquisitionStarting != null)
            {
                // Cancel starts as false, so the start goes ahead unless a subscriber sets it.
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
                TwainAcquisitionStarting(this, e);
                if (e.Cancel) return false;
            }
            //  Prepare ...............................
            if (Twain_ == null)
            {
                ExceptionRequest("TwainAcquisitionWinCtrl.TwainAcquisitionStart: Twain accessor not assigned, TwainType = " + TwainType + ".");
                return false;
            }
            //  Start Twaining ...............................
            try
            {
                if (!Twain_.OpenSource())
                {
                    ExceptionRequest("TwainAcquisitionWinCtrl.TwainAcquisitionStart: Unable to open twain source.");
                    return false;
                }
                // Images from a previous run are dropped here, before Acquire, so images delivered
                // by Twain_AcquiredImage during this run accumulate from empty.
                TwainImagesReset();
                UpdateButton();
                if (!Twain_.Acquire())
                {
                    ExceptionRequest("Unable to start twain data acquisition.");
                    // Closes the opened source without raising TwainAcquisitionStopped, since
                    // TwainAcquisitionStarted was never raised for this attempt.
                    TwainAcquisitionStop(false);
                    return false;
                }
            }
            catch (Exception e)
            {
                ExceptionRequest("Exception attempting to acquire twain data", e);
                return false;
            }
            //  Invoke events if established ...............................
            if (TwainAcquisitionStarted != null) TwainAcquisitionStarted(this, EventArgs.Empty);
            return true;
        }
        public event EventHandler TwainAcquisitionStarted;
        public event System.ComponentModel.CancelEventHandler TwainAcquisitionStarting;
        private bool TwainAcquisitionStop() 
        {
            return TwainAcquisitionStop(true);
        }
        /// <summary>
        /// Closes the source and refreshes the button. The parameter decides whether subscribers of
        /// TwainAcquisitionStopped are notified.
        /// </summary>
        private bool TwainAcquisitionStop(bool InvokeEventHandler)
        {
            //  Prepare ...............................
            if (Twain_ == null)
            {
                ExceptionRequest("TwainAcquisitionWinCtrl.TwainAcquisitionStart: Twain accessor not assigned, TwainType = " + TwainType + ".");
                return false;
            }
            //  Stop acquisition ...............................
            Twain_.CloseSource();
            UpdateButton();
            //  Invoke events if established ...............................
            if (InvokeEventHandler && TwainAcquisitionStopped != null)
                TwainAcquisitionStopped(this, EventArgs.Empty);
            return true;
        }
        public event EventHandler TwainAcquisitionStopped;

        /// <summary>
        /// Stays null after a reset until the first image event arrives, which is what
        /// TwainImagesAvailable tests.
        /// </summary>
        private BitmapManaged[] TwainImages_ = null;
        public bool TwainImagesAvailable()
        {
            return TwainImages_ != null;
        }
        public void TwainImagesReset()
        {
            TwainImages_ = null;
        }
        public event EventHandler TwainImagedReceived;
        private object DataLock = new object();
        /// <summary>
        /// Each read wraps the array that is current at that moment; later additions replace the
        /// array rather than changing it.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapManaged> TwainImages
        {
            get
            {
                return new ArrayReadOnlyScalar<BitmapManaged>(TwainImages_);
            }
        }
        /// <summary>
        /// The array becomes empty before the null check, so an image event with a null bitmap
        /// still makes TwainImagesAvailable true. Example: starting from null, adding A gives [A];
        /// then adding B copies to a list and gives a new array [A, B].
        /// </summary>
        private void TwainImages_Add(BitmapManaged New)
        {
            if (TwainImages_ == null)
                TwainImages_ = new BitmapManaged[0];
            if (New == null)
                return;
            System.Collections.ArrayList AL = new System.Collections.ArrayList(TwainImages_);
            AL.Add(New);
            TwainImages_ = AL.ToArray(typeof(BitmapManaged)) as BitmapManaged[];
        }
        #endregion
        #region ILockableControl
        /// <summary>
        /// Unlocking also closes the TWAIN source and raises TwainAcquisitionStopped. With no TWAIN
        /// object, an exception request is reported instead.
        /// </summary>
        public override void Unlock()
        {
            base.Unlock();
            TwainAcquisitionStop();
        }
        #endregion
        #region ContextMenuStrip_Opening
        /// <summary>
        /// The same strip goes to the button because the button covers the whole client area and
        /// receives the right-clicks.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            set
            {
                base.ContextMenuStrip = value;
                bt_Acquire.ContextMenuStrip = value;
            }
            get
            {
                return base.ContextMenuStrip;
            }
        }
        public event System.ComponentModel.CancelEventHandler ContextMenuStrip_Opening;
        /// <summary>
        /// The items are cleared on each opening, so the source-selection item is never added
        /// twice. Subscribers of ContextMenuStrip_Opening get the same args afterwards, so they can
        /// add items or cancel the menu.
        /// </summary>
        private void ContextMenuStrip_Opening_(object sender, System.ComponentModel.CancelEventArgs args)
        {
            //  Customization of default Menu.
            ToolStripItemCollection Val = (sender as ContextMenuStrip).Items;
            Val.Clear();
            if (Twain_ != null)
            {
                System.Windows.Forms.ToolStripMenuItem ST_Twain = ToolStripMenuItemNew("Select Twain source", (s,ae) => { Twain_.SelectSourceDialog(); });
                Val.Add(ST_Twain);
            }
            if (ContextMenuStrip_Opening != null)
                ContextMenuStrip_Opening(sender, args);
        }
        #endregion

        #region Control management
        #region Button's event handlers (delegates methods)
        private void bt_Acquire_Click(System.Object sender, System.EventArgs e) 
        {
            TwainAcquisitionStart();
        }
        #region Twain
        private void Twain_ExceptionOccurred(object sender, Exception ex)
        {
            ExceptionRequest(ex);
        }
        private void Twain_AcquireFinished(object sender, EventArgs e)
        {}
        /// <summary>
        /// The image is stored before TwainImagedReceived fires, so handlers already find it in
        /// TwainImages.
        /// </summary>
        private void Twain_AcquiredImage(object sender, ImageTransferEventArgs e)
        {
            TwainImages_Add(e.BitmapManaged);
            if (TwainImagedReceived != null)
                TwainImagedReceived(this, EventArgs.Empty);
        }
        private void Twain_AcquireStarting(object sender, CancelTransferEventArgs e)
        {}
        private void Twain_AcquireCancelled(object sender, EventArgs e)
        {}
        #endregion
        #endregion
        #endregion
    }
}
