/*
 * A WinForms button that runs a TWAIN scan through an ITwain implementation, repeats the scan
 * several times and publishes the Median of the results. The static constructor looks for an
 * ITwain type in a DLL beside the executing assembly, and each button creates its own instance of
 * it. A click first passes the StartingAcquisition gate, then StartAcquisition opens the source
 * and calls Acquire in a loop. Scans reach TwainImages only through the AcquiredImage handler, and
 * a cancel handler sets _cancelled, which the loop checks. StopAcquisition ends every run, and
 * UpdateButton shows the idle or busy look based on IsAcquisitionActive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace PointDoseCtrl.Controls
{
    public class TwainAcquisitionButton : Button
    {
        /// <summary>
        /// Shared by all buttons and stays null until the static constructor finds the DLL; each
        /// button built after that creates its own instance of this type.
        /// </summary>
        private static Type _twainType = null;
        public static Type TwainType
        {
            get { return _twainType; }
            set
            {
                // Type.IsAssignableFrom returns false for null, so assigning null also throws, and
                // the message then shows "null".
                if (typeof (ITwain).IsAssignableFrom (value))
                    _twainType = value;
                else
                    throw new Exception ("TwainAcquisitionWinCtrl.set_TwainType: Type '" + (null == value ? "null" : value.Name) + "' is not assignable to ITwain.");
            }
        }

        /// <summary>
        /// DefaultIdleImage is static, so it is already set when this instance initializer runs,
        /// even though it is declared further down.
        /// </summary>
        private Image _idle = DefaultIdleImage;
        private Image _busy;
        private string _startText = DefaultStartText;
        private string _waitText  = DefaultWaitText;
        private ITwain _twain;
        private readonly IContainer components;

        static TwainAcquisitionButton ()
        {
            try
            {
                // If GetDirectoryName returns null, the empty folder makes the DLL path relative
                // to the current directory.
                var assemblyFolder = System.IO.Path.GetDirectoryName (new Uri (Assembly.GetExecutingAssembly ().CodeBase).AbsoluteOrFilePath ()) ?? string.Empty;
                var atalaCtrlPath  = System.IO.Path.Combine (assemblyFolder, @"TorteRenBasicsAtalaWinCtrl.dll");
                // Without the DLL, TwainType stays null, each button's Twain is null, and
                // StartingAcquisition rejects every click.
                if (!System.IO.File.Exists (atalaCtrlPath))
                    return;
                // First throws if the assembly exports no type with that name, and the setter
                // throws if the type is not an ITwain; the catch below logs both cases.
                TwainType = Assembly.LoadFile (atalaCtrlPath).GetExportedTypes ().First (t => t.FullName == "BasicsWinCtrl.TwainAtala");
            }
            catch (Exception ex)
            {
                System.Console.Error.WriteLine ("Couldn't initialize Twain extension: " + ex.Message);
            }
        }
        public TwainAcquisitionButton ()
        {
            // Set before Twain so the event handlers that attach next always find an array, even
            // an empty one.
            TwainImages = Array.Empty<BitmapManaged> ();
            // If the instance is not an ITwain, the "as" cast leaves Twain null.
            Twain       = RecurType.Instantiate (TwainType) as ITwain;

            InitializeComponent ();
        }

        /// <summary>
        /// Number of reflective scans taken before the median; it also sets the progress range.
        /// </summary>
        public int Averages { get; set; } = 3;

        public event ProgressEventHandler ProgressStarted;
        public event ProgressEventHandler ProgressStatus;
        public event ProgressEventHandler ProgressFinished;
        public SourceInfo LastScanInfo { get; set; }
        public bool ScanQrCodes { get; set; }
        public event EventHandler IdleImageChanged;

        private static readonly Bitmap DefaultIdleImage = Resources.Icons.PreDef.ScannerBlue.ToBitmap (IconSize.s64);
        public Image IdleImage
        {
            get { return _idle; }
            set
            {
                _idle = value;
                UpdateButton ();
                IdleImageChanged?.Invoke (this, EventArgs.Empty);
            }
        }
        private void ResetIdleImage ()
        {
            IdleImage = DefaultIdleImage;
        }
        /// <summary>
        /// Designer pattern: the image is saved only when it is a different object from the shared
        /// default, because this compares references.
        /// </summary>
        private bool ShouldSerializeIdleImage ()
        {
            return IdleImage != DefaultIdleImage;
        }

        public event EventHandler BusyImageChanged;
        [DefaultValue (null)]
        public Image BusyImage
        {
            get { return _busy; }
            set
            {
                _busy = value;
                UpdateButton ();
                BusyImageChanged?.Invoke (this, EventArgs.Empty);
            }
        }
        private const string DefaultStartText = @"Acquire Image";
        [DefaultValue (DefaultStartText)]
        public string StartText
        {
            get { return _startText; }
            set
            {
                // Null restores the default text rather than clearing it.
                _startText = value ?? DefaultStartText;
                UpdateButton ();
            }
        }
        private const string DefaultWaitText = @"wait ...";
        [DefaultValue (DefaultWaitText)]
        public string WaitText
        {
            get { return _waitText; }
            set
            {
                _waitText = value ?? DefaultWaitText;
                UpdateButton ();
            }
        }

        public event EventHandler<CancelTransferEventArgs> AcquireStarting;
        public event EventHandler                          AcquireCancelled;
        public event EventHandler                          AcquireFinished;
        public event EventHandler<ImageTransferEventArgs>  AcquiredImage;
        public event EventHandler<ImageTransferEventArgs>  AcquiredQrCodesImage;

        public ITwain Twain {
            get { return _twain; }
            // Detaches from the old instance before attaching to the new one, so one ITwain never
            // calls two buttons. The instance must also implement IExceptionRequester, or the cast
            // throws.
            private set
            {
                if (null != _twain)
                {
                    ((IExceptionRequester) _twain).ExceptionOccurred -= TwainOnExceptionOccurred;
                    _twain.AcquireCancelled                          -= TwainOnAcquireCancelled;
                    _twain.AcquireStarting                           -= TwainOnAcquireStarting;
                    _twain.AcquiredImage                             -= TwainOnAcquiredImage;
                    _twain.AcquireFinished                           -= TwainOnAcquireFinished;
                }

                _twain = value;

                if (null != _twain)
                {
                    ((IExceptionRequester) _twain).ExceptionOccurred += TwainOnExceptionOccurred;
                    _twain.AcquireCancelled                          += TwainOnAcquireCancelled;
                    _twain.AcquireStarting                           += TwainOnAcquireStarting;
                    _twain.AcquiredImage                             += TwainOnAcquiredImage;
                    _twain.AcquireFinished                           += TwainOnAcquireFinished;
                }
            }
        }

        /// <summary>
        /// Replaced as a whole array on each change and never changed in place.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapManaged> TwainImages { get; private set; }

        public void AddImage (BitmapManaged image)
        {
            if (null == image)
                return;
            // Rebuilds the array with one more entry. The new entry is named by the current count,
            // so with two images stored it is called "scan2". It is a newly created BitmapManaged,
            // filled by AssignFrom.
            var list = new List<BitmapManaged> (TwainImages.ToArray ());
            var bmd  = BitmapManaged.New ($@"scan{list.Count}");
            bmd.AssignFrom (image);
            list.Add (bmd);
            TwainImages = list.ToArray ();
        }

        public void ClearImages ()
        {
            TwainImages = Array.Empty<BitmapManaged> ();
        }

        public event System.ComponentModel.CancelEventHandler AcquisitionStarting;
        public event EventHandler                             AcquisitionStarted;
        public event EventHandler                             AcquisitionStopped;
        public bool                                           IsAcquisitionActive { get; private set; }

        private bool _cancelled;

        /// <summary>
        /// Returns true when no handler is attached; otherwise a handler can veto by setting
        /// Cancel.
        /// </summary>
        public bool StartingAcquisition ()
        {
            if (IsAcquisitionActive)
                return false;

            if (null == Twain)
                return false;

            if (null == AcquisitionStarting)
                return true;

            var args = new System.ComponentModel.CancelEventArgs (false);
            AcquisitionStarting (this, args);
            return !args.Cancel;
        }

        public bool StartAcquisition ()
        {
            try
            {
                // This first target has no Frame and is only used while the source is opened.
                Twain.ImageInfoTarget = new ImageInfo {
                    PixelFormat     = PixelFormat.Format48bppRgb,
                    LightPathMode   = ImageInfo.LightPathModes.Reflective,
                    Resolution      = ImageInfo.Resolution_Default
                };
                _cancelled          = false;
                // If the source won't open, the user picks one in a dialog and it is tried once
                // more.
                if (!Twain.OpenSource ()) {
                    if (!Twain.SelectSourceDialog ())
                        return false;
                    if (!Twain.OpenSource ())
                        return false;
                }
                if (null == Twain.SourceInfo()) {
                    MessageBox.Show ("Couldn't open scanner.", "Scanner Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                LastScanInfo                             = Twain.SourceInfo ();
                // Anything other than an Epson whose product name ends in V600 or XL gets a
                // warning, but the scan still goes ahead.
                var v600                                 = @"EPSON" == LastScanInfo.Manufacturer && LastScanInfo.ProductName.EndsWith (@"V600");
                var vXl                                  = @"EPSON" == LastScanInfo.Manufacturer && LastScanInfo.ProductName.EndsWith (@"XL");
                if (!v600 && !vXl)
                    MessageBox.Show ($@"{LastScanInfo.ProductName} is not a recognized scanner." + "\nOnly the Epson V600 or XL series using Epson Scan 2 drivers is currently supported by Pnt-Dos.", "Unsupported Scanner and/or Driver", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // A non-V600 scanner, including an unsupported one, gets the XL values (476, 179).
                // The tuple goes into the Frame's x and y, in that order.
                var (vertOffset, horzOffset) = v600 ? (250, 90) : (476, 179); // found through trial and error
                Twain.ImageInfoTarget = new ImageInfo {
                    PixelFormat     = PixelFormat.Format48bppRgb,
                    LightPathMode   = ImageInfo.LightPathModes.Reflective,
                    Frame           = new Rectangle (vertOffset, horzOffset, 260, 915),   // Found through trial and error.
                    Resolution      = ImageInfo.Resolution_Default,
                    LoadParameters  = true
                };
                // Clears the images so the count loop below starts at zero.
                ClearImages ();
                IsAcquisitionActive = true;
                UpdateButton ();
                AcquisitionStarted?.Invoke(this, EventArgs.Empty);
                // The QR scan adds one step, so with Averages 3 the range is 0 to 4.
                ProgressStarted?.Invoke (this, new ProgressEventArgs {
                    Min         = 0,
                    Max         = ScanQrCodes ? Averages + 1 : Averages
                });
                // Acquire adds nothing itself. The count grows only when TwainOnAcquiredImage
                // runs, so an Acquire that succeeds without sending an image just starts another
                // pass.
                while (Averages > TwainImages.Length) {
                    ProgressStatus?.Invoke(this, new ProgressEventArgs {
                        Value       = TwainImages.Length,
                    });
                    // A failed Acquire, or a cancel raised during it, stops the run without
                    // raising AcquisitionStopped or AcquiredImage.
                    if (!Twain.Acquire () || _cancelled) {
                        StopAcquisition (false);
                        return false;
                    }
                }
                // Taken before the QR scan, because that scan is also added to TwainImages.
                var median = TwainImages.ToArray ().Median ();
                if (ScanQrCodes) {
                    ProgressStatus?.Invoke(this, new ProgressEventArgs {
                        Value       = TwainImages.Length,
                    });
                    // Allows a higher resolution for the 600 dpi grayscale QR scan, and is set
                    // back to the default once it is done.
                    BitmapManaged.ResolutionDpiMaxLoadable = new PointF (1200f, 1200f);
                    (vertOffset, horzOffset)               = v600 ? (1562, 562) : (2972, 1117); // found through trial and error
                    Twain.ImageInfoTarget = new ImageInfo {
                        PixelFormat   = PixelFormat.Format16bppGrayScale,
                        LightPathMode = ImageInfo.LightPathModes.Reflective,
                        Frame         = new Rectangle (vertOffset, horzOffset, 1625, 5719),   // Found through trial and error.
                        Resolution    = new PointF (600f, 600f)
                    };
                    // The QR image is the last entry, added by the handler during this Acquire
                    // call.
                    if (Twain.Acquire() && !_cancelled)
                        AcquiredQrCodesImage?.Invoke (this, new ImageTransferEventArgs { BitmapManaged = TwainImages[TwainImages.Length - 1] });
                    BitmapManaged.ResolutionDpiMaxLoadable = BitmapManaged.ResolutionDpiMaxLoadableDefault;
                }
                // Stops first so that AcquiredImage handlers see the button already idle.
                StopAcquisition(true);
                AcquiredImage?.Invoke(this, new ImageTransferEventArgs { BitmapManaged = median });
            }
            catch (Exception ex) {
                // Any exception ends an active run quietly, then shows the outer message and any
                // inner message.
                if (IsAcquisitionActive)
                    StopAcquisition (false);
                var exceptionMessage = ex.Message;
                if (null != ex.InnerException) {
                    exceptionMessage += "\nInner Exception:\n" + ex.InnerException.Message;
                }
                MessageBox.Show("Couldn't acquire scan data: " + exceptionMessage, "Error Scanning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                System.Console.Error.WriteLine ("Exception attempting to acquire twain data: {0}", exceptionMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when there is no Twain. Otherwise the source is closed, and
        /// ProgressFinished is raised whether or not AcquisitionStopped is.
        /// </summary>
        public bool StopAcquisition (bool invokeEventHandler = true)
        {
            if (null == Twain)
                return false;
            IsAcquisitionActive          = false;
            Twain.CloseSource ();
            UpdateButton();
            if (invokeEventHandler)
                AcquisitionStopped?.Invoke(this, EventArgs.Empty);
            ProgressFinished?.Invoke (this, new ProgressEventArgs());
            return true;
        }

        /// <summary>
        /// The busy image is used only while a run is active and BusyImage is set; if IdleImage is
        /// null, no image is shown even while busy.
        /// </summary>
        private void UpdateButton ()
        {
            if (null != IdleImage)
            {
                if (IsAcquisitionActive && null != BusyImage)
                    Image = BusyImage;
                else
                    Image = IdleImage;
                Text = IsAcquisitionActive ? WaitText : StartText;
            }
            else
            {
                Image = null;
                Text  = IsAcquisitionActive ? WaitText : StartText;
            }
            Invalidate ();
        }

        /// <summary>
        /// Click handlers run only after the gate passes, and the whole scan then runs on the UI
        /// thread before OnClick returns.
        /// </summary>
        protected override void OnClick (EventArgs e)
        {
            if (!StartingAcquisition ())
                return;

            base.OnClick (e);

            StartAcquisition ();
        }

        private void TwainOnAcquireFinished (object sender, EventArgs e)
        {
            AcquireFinished?.Invoke (sender, e);
        }

        private void TwainOnAcquiredImage (object sender, ImageTransferEventArgs e)
        {
            // The only way a driver scan gets into TwainImages; AddImage ignores a null image.
            AddImage (e.BitmapManaged);
        }

        private void TwainOnAcquireStarting (object sender, CancelTransferEventArgs e)
        {
            AcquireStarting?.Invoke (sender, e);
        }

        private void TwainOnAcquireCancelled(object sender, EventArgs e)
        {
            // Read by the acquisition loop after each Acquire call.
            _cancelled = true;
            AcquireCancelled?.Invoke(sender, e);
        }

        private void TwainOnExceptionOccurred (object sender, Exception ex)
        {
            MessageBox.Show ("Error while scanning: " + ex.Message, "Error Scanning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the image above the text, which is at the bottom center.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout ();
          //
          // TwainAcquisitionButton
          //
            ImageAlign         = System.Drawing.ContentAlignment.TopCenter;
            TextAlign          = System.Drawing.ContentAlignment.BottomCenter;
            TextImageRelation  = TextImageRelation.ImageAboveText;
            ResumeLayout       (false);
        }
    }
}
