/*
 * Adapts the Atalasoft library's TWAIN device to the program's ITwain interface.
 * SelectSourceDialog only tries an open and closes again, and OpenSource is what leaves the source
 * open for scanning. Acquire pushes the resolution, frame and light path of ImageInfoTarget to the
 * device. It then reads the device's image info into ImageInfoTransfer and lets AcquireStarting
 * handlers cancel before the device scans. Each image the device reports comes through
 * Device_ImageAcquired, is copied into a BitmapManagedAtala stamped with the source info and the
 * transfer's frame origin and light path, and is raised as AcquiredImage. Failures go to
 * ExceptionRequest and return false or null instead of throwing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;
using Atalasoft.Twain;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The ITwain of the program over the TWAIN device of the Atalasoft library: opens the source,
    /// sets the frame, resolution and light path of ImageInfoTarget on it, and hands each scanned
    /// image over as a BitmapManagedAtala through AcquiredImage.
    /// </summary>
    public class TwainAtala : ObjectBaseExceptionRequester, ITwain
    {
        /// <summary>
        /// The single library device this instance drives; every source, setting and acquisition
        /// call goes to it.
        /// </summary>
        private readonly Device Device = new Device();
        /// <summary>
        /// Image information of the transfer running, from the device.
        /// </summary>
        private ImageInfo ImageInfoTransfer;

        /// <summary>
        /// The device's image, finish and cancel events are forwarded to this object's own events
        /// through the three handlers below.
        /// </summary>
        public TwainAtala()
        {
            Device.ImageAcquired += Device_ImageAcquired;
            Device.AcquireFinished += Device_AcquireFinished;
            Device.AcquireCanceled += Device_AcquireCanceled;
        }

        /// <summary>
        /// Owner: the control the TWAIN dialogs belong to; the device of the library shows none.
        /// </summary>
        public TwainAtala(Control Owner)
            : this()
        { }

        #region source

        /// <summary>
        /// The library offers the one device; it is chosen when it can be opened.
        /// </summary>
        public bool SelectSourceDialog()
        {
            // Raised first on every call, even though no dialog appears.
            if (SelectSourceDialogShown != null) SelectSourceDialogShown(this, EventArgs.Empty);
            try
            {
                // A source that is already open counts as selected and stays open.
                if (Device.IsOpen) return true;
                bool Selected = Device.Open();
                // A trial open is closed again at once, so selecting leaves the device closed and
                // OpenSource still has to open it before Acquire.
                if (Selected) Device.Close();
                return Selected;
            }
            catch (Exception e)
            {
                ExceptionRequest("TwainAtala.SelectSourceDialog: Exception selecting the twain source.", e);
                return false;
            }
        }
        public event EventHandler SelectSourceDialogShown;

        public bool OpenSource()
        {
            try
            {
                // Opens only when the device is not open yet; an open that returns false gives
                // false without raising SourceOpened.
                if (!Device.IsOpen && !Device.Open()) return false;
            }
            catch (Exception e)
            {
                ExceptionRequest("TwainAtala.OpenSource: Exception opening the twain source.", e);
                return false;
            }
            // Raised also when the source was already open, so each successful call raises it
            // once.
            if (SourceOpened != null) SourceOpened(this, EventArgs.Empty);
            return true;
        }
        public event EventHandler SourceOpened;

        /// <summary>
        /// Maker, product and scan area (mm) of the open source; null while no source is open.
        /// </summary>
        public SourceInfo SourceInfo()
        {
            // Device_ImageAcquired stamps every image with this result, so a closed source or a
            // failure here leaves that image's SourceInfo null.
            if (!Device.IsOpen) return null;
            try
            {
                SizeF Size = Device.PhysicalSize;
                IUnitCast UnitCast = Device.Units.ToUnitCast();
                // PhysicalSize is in the device's current units and goes through SI to
                // millimetres: 8.5 inches gives 8.5 × 0.0254 m = 215.9 mm.
                IUnitCast mm = Basics.Unit.Length["mm"];
                SourceInfo SourceInfo = new SourceInfo();
                SourceInfo.Manufacturer = Device.Manufacturer;
                SourceInfo.ProductName = Device.ProductName;
                SourceInfo.Id = 0;
                SourceInfo.FrameWidth = (float)mm.FromSI(UnitCast.ToSI(Size.Width));
                SourceInfo.FrameHeight = (float)mm.FromSI(UnitCast.ToSI(Size.Height));
                return SourceInfo;
            }
            catch (Exception e)
            {
                ExceptionRequest("TwainAtala.SourceInfo: Exception reading the twain source information.", e);
                return null;
            }
        }

        public void CloseSource()
        {
            // SourceClosed is raised on every call, whether or not the device was open.
            Device.Close();
            if (SourceClosed != null) SourceClosed(this, EventArgs.Empty);
        }
        public event EventHandler SourceClosed;

        #endregion

        #region settings

        private bool AcquireUsingInterface_ = false;
        public bool AcquireUsingInterface
        {
            get { return AcquireUsingInterface_; }
            set
            {
                // Assigning the current value again raises no event; AutoRotate,
                // DetectDeviceAutoRotate and IsBusy below keep the same guard.
                if (AcquireUsingInterface_ == value) return;
                AcquireUsingInterface_ = value;
                if (AcquireUsingInterfaceChanged != null) AcquireUsingInterfaceChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler AcquireUsingInterfaceChanged;

        public bool PreloadInterface { get; set; }

        /// <summary>
        /// Pixel format, resolution (dpi), frame (pixels at that resolution) and light path the
        /// next acquisition asks the device for; an empty frame scans the whole area.
        /// </summary>
        public ImageInfo ImageInfoTarget { get; set; }

        /// <summary>
        /// Settings of the source, kept as given.
        /// </summary>
        public byte[] SourceParameter { get; set; }

        private bool AutoRotate_ = false;
        public bool AutoRotate
        {
            get { return AutoRotate_; }
            set
            {
                if (AutoRotate_ == value) return;
                AutoRotate_ = value;
                if (AutoRotateChanged != null) AutoRotateChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler AutoRotateChanged;

        private bool AutoRotateDetectedAssigned_ = false;
        public bool AutoRotateDetectedAssigned
        {
            get { return AutoRotateDetectedAssigned_; }
        }
        public event EventHandler AutoRotateDetectedAssignedChanged;

        private bool DetectDeviceAutoRotate_ = false;
        public bool DetectDeviceAutoRotate
        {
            get { return DetectDeviceAutoRotate_; }
            set
            {
                if (DetectDeviceAutoRotate_ == value) return;
                DetectDeviceAutoRotate_ = value;
                if (DetectDeviceAutoRotateChanged != null) DetectDeviceAutoRotateChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler DetectDeviceAutoRotateChanged;

        /// <summary>
        /// The device of the library turns no image, so AutoRotate is assigned false.
        /// </summary>
        public void DetectDeviceAutoRotateNow()
        {
            // Raises AutoRotateChanged only if AutoRotate was true before.
            AutoRotate = false;
            // AutoRotateDetectedAssigned turns true on the first call and never back, so its event
            // fires at most once per instance.
            if (!AutoRotateDetectedAssigned_)
            {
                AutoRotateDetectedAssigned_ = true;
                if (AutoRotateDetectedAssignedChanged != null) AutoRotateDetectedAssignedChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region acquisition

        private bool IsBusy_ = false;
        public bool IsBusy
        {
            get { return IsBusy_; }
            private set
            {
                if (IsBusy_ == value) return;
                IsBusy_ = value;
                if (IsBusyChanged != null) IsBusyChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler IsBusyChanged;

        /// <summary>
        /// Scans one image from the open source; false if no source is open or the scan failed.
        /// </summary>
        public bool Acquire()
        {
            // Without an open source it returns false at once, leaving IsBusy and all events
            // untouched.
            if (!Device.IsOpen) return false;
            // IsBusy spans only this method: the finally block resets it on every way out,
            // including a cancel and an exception.
            IsBusy = true;
            try
            {
                // With no target the device keeps its current settings, and only its image info is
                // read.
                ImageInfo Target = ImageInfoTarget;
                if (Target != null)
                {
                    PointF Resolution = Target.Resolution;
                    Device.Resolution = Resolution;
                    // Units go to inches before the frame is set, because the frame below is
                    // computed in inches.
                    Device.Units = UnitType.Inches;
                    // Pixels at the target resolution become inches, so a frame (600, 300, 1200,
                    // 2400) at 300 × 300 dpi gives (2, 1, 4, 8). An empty frame, or a resolution
                    // of zero or less on either axis, gives RectangleF.Empty, which means the
                    // whole scan area.
                    Device.Frame = (Target.Frame.IsEmpty || Resolution.X <= 0 || Resolution.Y <= 0) ? RectangleF.Empty : new RectangleF(
                        Target.Frame.X / Resolution.X, Target.Frame.Y / Resolution.Y,
                        Target.Frame.Width / Resolution.X, Target.Frame.Height / Resolution.Y);
                    // Any other light path mode leaves the device's light path as it was.
                    if (Target.LightPathMode == ImageInfo.LightPathModes.Transmissive) Device.LightPath = LightPathMode.Transmissive;
                    else if (Target.LightPathMode == ImageInfo.LightPathModes.Reflective) Device.LightPath = LightPathMode.Reflective;
                }
                // Read only after the settings are pushed. The field keeps it for
                // Device_ImageAcquired, which takes each image's frame origin and light path from
                // it.
                ImageInfoTransfer = Device.GetImageInfo().ToImageInfo(Device);
                CancelTransferEventArgs e = new CancelTransferEventArgs();
                e.ImageInfo = ImageInfoTransfer;
                if (AcquireStarting != null) AcquireStarting(this, e);
                // A handler that sets Cancel stops the scan before Device.Acquire is called. This
                // counts as success, so true is returned after AcquireCancelled.
                if (e.Cancel)
                {
                    if (AcquireCancelled != null) AcquireCancelled(this, EventArgs.Empty);
                    return true;
                }
                // The device's own result is returned; the images themselves arrive through
                // Device_ImageAcquired.
                return Device.Acquire();
            }
            catch (Exception e)
            {
                ExceptionRequest("TwainAtala.Acquire: Exception acquiring twain data.", e);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public event EventHandler<CancelTransferEventArgs> AcquireStarting;
        public event EventHandler AcquireCancelled;
        public event EventHandler AcquireFinished;
        public event EventHandler<ImageTransferEventArgs> AcquiredImage;

        private void Device_ImageAcquired(object sender, AcquireEventArgs e)
        {
            BitmapManagedAtala bm;
            // The library image is disposed right after its pixels are copied into the managed
            // bitmap, so bm holds no library image.
            using (e.Image) bm = new BitmapManagedAtala(e.Image);
            // Null when the source is closed or reading it fails.
            bm.ImageContext.SourceInfo = SourceInfo();
            if (ImageInfoTransfer != null)
            {
                // The frame keeps the transfer's origin but the actual image size: origin (600,
                // 300) with a 1200 × 2400 image gives Frame (600, 300, 1200, 2400).
                bm.ImageContext.ImageInfo.Frame = new Rectangle(ImageInfoTransfer.Frame.Location, bm.Size);
                bm.ImageContext.ImageInfo.FrameInaccuracy = ImageInfoTransfer.FrameInaccuracy;
                bm.ImageContext.ImageInfo.LightPathMode = ImageInfoTransfer.LightPathMode;
            }
            // One AcquiredImage is raised for each image the device reports.
            if (AcquiredImage != null) AcquiredImage(this, new ImageTransferEventArgs { BitmapManaged = bm });
        }

        private void Device_AcquireFinished(object sender, EventArgs e)
        {
            if (AcquireFinished != null) AcquireFinished(this, EventArgs.Empty);
        }

        private void Device_AcquireCanceled(object sender, EventArgs e)
        {
            // A device cancel raises the same AcquireCancelled as a cancel by an AcquireStarting
            // handler.
            if (AcquireCancelled != null) AcquireCancelled(this, EventArgs.Empty);
        }

        #endregion
    }
}
