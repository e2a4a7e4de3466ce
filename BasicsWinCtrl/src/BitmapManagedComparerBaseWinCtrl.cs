/*
 * Keeps a reference image, a registered client, an unregistered client and their registration, and
 * lazily computes a BitmapComparerData from them through an IBitmapComparerMapping. Each change of
 * images or mapping, and each mapping parameter event, clears the cached data, raises its own
 * event and, unless paused, runs UpdateDataAndPassingRates. That method lets the subclass redraw
 * through UpdateData and then fills the passing rates from the same data. A change of the
 * reference frame only clears the cache and re-raises an event. Subclasses call Assign from their
 * constructor to place their panel and override UpdateData to show the comparison; colour picks
 * flow from the channel selector into Colors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Base of the controls that show the comparison of a reference with a registered client:
    /// holds the images, the reference frame, the comparer mapping and the selected colours,
    /// computes the comparison data on demand and raises an event for each change.
    /// </summary>
    public abstract class BitmapManagedComparerBaseWinCtrl : BaseControl, IBitmapManagedComparer, IBitmapComparerMappingRef, IRecurSerializable, IPausable
    {
        /// <summary>
        /// Written first by GetObjectData; SetObjectData reads it back but ignores its value.
        /// </summary>
        private const int ClassVersion = 0;

        #region Construction

        /// <summary>
        /// The selector and the passing rates control are created here, before any subclass calls
        /// Assign, because Assign places both into the button bar; layout is redone on Load and on
        /// each resize.
        /// </summary>
        protected BitmapManagedComparerBaseWinCtrl()
        {
            ColorChannelSelectorWinCtrl = new ColorChannelSelectorWinCtrl();
            // Channel picks made by the user reach Colors through this handler, so they take the
            // same path as a Colors set from code.
            ColorChannelSelectorWinCtrl.ColorChannelsChanged += ColorChannelSelectorWinCtrl_ColorChannelsChanged;
            PassingRatesWinCtrl = new PassingRatesWinCtrl();
            SizeChanged += UpdateControlBase;
            Load += UpdateControlBase;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Set once by Assign; while Panel_ is null UpdateControlBase does nothing.
        /// </summary>
        private BaseControl Panel_;
        private BaseControlLabelled Chart_;
        private ControlArrayWinCtrl ButtonBar_;

        /// <summary>
        /// Puts the buttons and the colour channel selector beside the label of Chart and lets
        /// Panel fill the control.
        /// </summary>
        protected void Assign(BaseControl Panel, BaseControlLabelled Chart, params Control[] Buttons)
        {
            Panel_ = Panel;
            Chart_ = Chart;
            // Room for the buttons plus two fixed slots: with 3 buttons the array has 5 entries,
            // buttons at 0 to 2, passing rates at 3, selector at 4; with null buttons it has just
            // the 2 fixed entries.
            Control[] BarControls = new Control[(Buttons != null ? Buttons.Length : 0) + 2];
            if (Buttons != null) Buttons.CopyTo(BarControls, 0);
            BarControls[BarControls.Length - 2] = PassingRatesWinCtrl;
            BarControls[BarControls.Length - 1] = ColorChannelSelectorWinCtrl;
            ButtonBar_ = new ControlArrayWinCtrl(Orientation.Horizontal, BarControls);
            // With a labelled chart the bar goes into the chart's label area; without one it is
            // added to this control and UpdateControlBase places it above the panel.
            if (Chart_ != null) Chart_.LabelCounterControl = ButtonBar_;
            else Controls_Add(ButtonBar_);
            if (Panel_ != null) Controls_Add(Panel_);
            // Lays out at once instead of waiting for the next Load or SizeChanged.
            UpdateControlBase(this, EventArgs.Empty);
        }

        /// <summary>
        /// Without a chart, puts the bar at the top left and gives the panel the rest below it, a
        /// gap of dY apart, with the height clamped at 0: client height 200, bar bottom 30 and dY 5
        /// give a panel at y 35 with height 165. With a chart the panel takes the whole client
        /// rectangle.
        /// </summary>
        private void UpdateControlBase(object sender, EventArgs e)
        {
            if (Panel_ == null) return;
            Rectangle rc = ClientRectangle;
            if (Chart_ == null && ButtonBar_ != null)
            {
                ButtonBar_.Location = rc.TopLeft();
                rc = new Rectangle(rc.Left, ButtonBar_.Bottom + dY, rc.Width, Math.Max(0, rc.Bottom - ButtonBar_.Bottom - dY));
            }
            Panel_.Bounds = rc;
        }

        #endregion

        #region Images

        public BitmapManaged Reference { get; private set; }
        public BitmapManaged ClientRegistered { get; private set; }
        public BitmapManaged ClientUnregistered { get; private set; }
        public CoordinateSystemF CoordinateSystemRegistration { get; private set; }

        /// <summary>
        /// Null or empty images give null here, so callers need only one check.
        /// </summary>
        public IBitmapF Reference_BitmapF => Reference.IsNotNullOrEmpty() ? Reference.BitmapF : null;
        public IBitmapF ClientRegistered_BitmapF => ClientRegistered.IsNotNullOrEmpty() ? ClientRegistered.BitmapF : null;
        public IBitmapF ClientUnregistered_BitmapF => ClientUnregistered.IsNotNullOrEmpty() ? ClientUnregistered.BitmapF : null;

        /// <summary>
        /// Assigns the images to compare: the reference, the client projected onto the reference
        /// pixels, the client itself and the registration between them.
        /// </summary>
        public virtual void ReferenceAndClientRegistered(BitmapManaged Reference, BitmapManaged ClientRegistered, BitmapManaged ClientUnregistered, CoordinateSystemF CoordinateSystemRegistration)
        {
            this.Reference = Reference;
            this.ClientRegistered = ClientRegistered;
            this.ClientUnregistered = ClientUnregistered;
            this.CoordinateSystemRegistration = CoordinateSystemRegistration;
            // Only the first frame of the reference is used; with no frames the frame is null and
            // the comparison covers the whole image. Going through the property also moves the
            // FrameChanged subscription.
            Reference_Frame = Reference.IsNotNullOrEmpty() && Reference.Frames.LengthSafe() > 0 ? Reference.Frames[0] : null;
            // Clears the cache so the next read of BitmapComparerData compares the new images.
            BitmapComparerData_ = null;
            if (ReferenceAndClientRegisteredChanged != null) ReferenceAndClientRegisteredChanged(this, EventArgs.Empty);
            // While paused only the event is raised; the data is computed on its next read.
            if (!Pause) UpdateDataAndPassingRates();
        }
        public event EventHandler ReferenceAndClientRegisteredChanged;

        private BitmapRegionSelector Reference_Frame_;
        /// <summary>
        /// Compared region of the reference (its first frame), null for the whole image.
        /// </summary>
        public BitmapRegionSelector Reference_Frame
        {
            get { return Reference_Frame_; }
            private set
            {
                // The same instance again neither resubscribes nor raises Reference_Frame_Changed.
                if (Reference_Frame_ == value) return;
                // Detaches the old frame so its later edits no longer clear this cache.
                if (Reference_Frame_ != null) Reference_Frame_.FrameChanged -= Reference_Frame_FrameChanged_Forward;
                Reference_Frame_ = value;
                if (Reference_Frame_ != null) Reference_Frame_.FrameChanged += Reference_Frame_FrameChanged_Forward;
                if (Reference_Frame_Changed != null) Reference_Frame_Changed(this, EventArgs.Empty);
            }
        }
        public event EventHandler Reference_Frame_Changed;
        public event EventHandler Reference_Frame_FrameChanged;

        /// <summary>
        /// Only clears the cache and re-raises the event with this control as sender; it calls
        /// neither UpdateData nor the passing rates update.
        /// </summary>
        private void Reference_Frame_FrameChanged_Forward(object sender, EventArgs e)
        {
            BitmapComparerData_ = null;
            if (Reference_Frame_FrameChanged != null) Reference_Frame_FrameChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Comparison

        private IBitmapComparerMapping BitmapComparerMapping_;
        public IBitmapComparerMapping BitmapComparerMapping
        {
            get { return BitmapComparerMapping_; }
            set
            {
                // Setting the same mapping again returns before subscribing, so handlers are never
                // attached twice.
                if (value == BitmapComparerMapping_) return;
                if (BitmapComparerMapping_ != null)
                {
                    BitmapComparerMapping_.ParameterModified -= BitmapComparerMapping_ParameterModified;
                    // Both parameter events lead to the same handler, so both are detached before
                    // the mapping is replaced.
                    BitmapComparerMapping_.ParameterChanged -= BitmapComparerMapping_ParameterModified;
                }
                BitmapComparerMapping_ = value;
                if (BitmapComparerMapping_ != null)
                {
                    BitmapComparerMapping_.ParameterModified += BitmapComparerMapping_ParameterModified;
                    BitmapComparerMapping_.ParameterChanged += BitmapComparerMapping_ParameterModified;
                }
                // The new mapping makes the cached result stale whatever it was.
                BitmapComparerData_ = null;
                if (BitmapComparerMappingChanged != null) BitmapComparerMappingChanged(this, EventArgs.Empty);
                if (!Pause) UpdateDataAndPassingRates();
            }
        }
        public event EventHandler BitmapComparerMappingChanged;
        /// <summary>
        /// Raised when the parameter of the mapping changed.
        /// </summary>
        public event EventHandler BitmapComparerMappingModified;

        /// <summary>
        /// Handles ParameterModified and ParameterChanged alike: drop the cache, tell listeners and
        /// refresh unless paused.
        /// </summary>
        private void BitmapComparerMapping_ParameterModified(object sender, EventArgs e)
        {
            BitmapComparerData_ = null;
            if (BitmapComparerMappingModified != null) BitmapComparerMappingModified(this, EventArgs.Empty);
            if (!Pause) UpdateDataAndPassingRates();
        }

        /// <summary>
        /// Cached result; null means not yet computed since the last change, or inputs missing.
        /// </summary>
        private BitmapComparerData BitmapComparerData_;
        /// <summary>
        /// Comparison of the current images with the current mapping, null when something is
        /// missing. Computed on first use after a change.
        /// </summary>
        public BitmapComparerData BitmapComparerData
        {
            get
            {
                // Computes only when the cache is empty, a mapping is set and both reference and
                // registered client hold an image; otherwise the cache is returned as it is. If
                // mapping throws, the cache stays null and the next read tries again.
                if (BitmapComparerData_ == null && BitmapComparerMapping != null && Reference.IsNotNullOrEmpty() && ClientRegistered.IsNotNullOrEmpty())
                {
                    try
                    {
                        ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange = Reference.ImageContext.ImageInfo.Range;
                        ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRange = ClientRegistered.ImageContext.ImageInfo.Range;
                        // The mapping is registered with ExceptionInvoker_Add only for the
                        // duration of the call; the finally block removes it even when Map or
                        // MapFull throws.
                        ExceptionInvoker_Add(BitmapComparerMapping);
                        try
                        {
                            BitmapComparerData_ = BitmapComparerMapping.Map(Reference.BitmapF, ReferenceRange, ClientRegistered.BitmapF, ClientRange, Reference_Frame, null);
                            // When Map yields nothing and an unregistered client exists, MapFull
                            // compares against that client through CoordinateSystemRegistration
                            // instead of the pre-projected image.
                            if (BitmapComparerData_ == null && ClientUnregistered.IsNotNullOrEmpty())
                                BitmapComparerData_ = BitmapComparerMapping.MapFull(Reference.BitmapF, ReferenceRange, ClientUnregistered.BitmapF, ClientUnregistered.ImageContext.ImageInfo.Range, Reference_Frame, CoordinateSystemRegistration, null);
                        }
                        finally { ExceptionInvoker_Remove(BitmapComparerMapping); }
                    }
                    catch (Exception ex) { ExceptionRequest(GetType().Name + ".BitmapComparerData: Exception comparing bitmaps.", ex); }
                }
                return BitmapComparerData_;
            }
        }

        /// <summary>
        /// Brings the shown data up to date.
        /// </summary>
        protected virtual void UpdateData() { }

        /// <summary>
        /// The comparison values of <see cref="BitmapComparerData"/> as an image named after the
        /// mapping, null when there is no comparison.
        /// </summary>
        protected BitmapManaged BitmapComparerDataMap()
        {
            // Reading the property may start the computation. The map is wrapped in a new image of
            // the same size and resolution; a mapping shown as "Delta" gives the name "Delta map",
            // no mapping gives "comparison map".
            BitmapComparerData d = BitmapComparerData;
            if (d == null || d.BitmapF == null) return null;
            BitmapManaged bm = BitmapManaged.New(d.BitmapF.Size, d.BitmapF.Resolution);
            bm.BitmapF = d.BitmapF;
            bm.Name = (BitmapComparerMapping != null ? BitmapComparerMapping.DisplayName : "comparison") + " map";
            return bm;
        }

        /// <summary>
        /// Passing rates of the current comparison per colour channel.
        /// </summary>
        public PassingRatesWinCtrl PassingRatesWinCtrl { get; private set; }

        /// <summary>
        /// UpdateData runs first; a subclass reading BitmapComparerData there computes it once, and
        /// the read below reuses the cache. No data sets all three rates to NaN.
        /// </summary>
        private void UpdateDataAndPassingRates()
        {
            UpdateData();
            BitmapComparerData d = BitmapComparerData;
            if (d != null) PassingRatesWinCtrl.ValueSet(d.PassingRateR, d.PassingRateG, d.PassingRateB);
            else PassingRatesWinCtrl.ValueSet(double.NaN, double.NaN, double.NaN);
        }

        #endregion

        #region Colours

        public ColorChannelSelectorWinCtrl ColorChannelSelectorWinCtrl { get; private set; }

        /// <summary>
        /// Starts with no channel, so the first assignment of a real selection passes the equality
        /// check and raises both events.
        /// </summary>
        private ColorsRGB Colors_ = ColorsRGB.xxx;
        /// <summary>
        /// The colour channels shown.
        /// </summary>
        public ColorsRGB Colors
        {
            get { return Colors_; }
            set
            {
                if (Colors_ == value) return;
                Colors_ = value;
                // If the selector answers with ColorChannelsChanged, its handler writes back into
                // Colors and the equality check above ends the round trip when the value matches.
                ColorChannelSelectorWinCtrl.ColorChannels = ClassExtensions.ToColorChannels(value);
                PassingRatesWinCtrl.Colors = value;
                if (ColorsChanged != null) ColorsChanged(this, EventArgs.Empty);
                // Raised on every Colors change, even when the first channel stays the same.
                if (ColorChannelChanged != null) ColorChannelChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColorsChanged;

        /// <summary>
        /// The first colour channel shown (views of one channel).
        /// </summary>
        public ColorChannel ColorChannel
        {
            // An empty selection falls back to R rather than failing.
            get { ColorChannel[] cc = ClassExtensions.ToColorChannels(Colors_); return cc.LengthSafe() > 0 ? cc[0] : ColorChannel.R; }
            // Replaces the whole selection with this single channel.
            set { Colors = ClassExtensions.ToColorsRGB(new ColorChannel[] { value }); }
        }
        public event EventHandler ColorChannelChanged;

        private void ColorChannelSelectorWinCtrl_ColorChannelsChanged(object sender, EventArgs e)
        {
            Colors = (~ColorChannelSelectorWinCtrl.ColorChannels).ToColorsRGB();
        }

        #endregion

        #region IPausable

        private bool Pause_ = false;
        public virtual bool Pause
        {
            get { return Pause_; }
            set
            {
                if (Pause_ == value) return;
                Pause_ = value;
                if (PauseChanged_ != null) PauseChanged_(this, EventArgs.Empty);
                // Leaving pause refreshes the view through UpdateData.
                if (!Pause_) UpdateData();
            }
        }
        /// <summary>
        /// Explicit backing delegate so the virtual event can be overridden while the Pause setter
        /// still raises it through this field.
        /// </summary>
        private EventHandler PauseChanged_;
        public virtual event EventHandler PauseChanged
        {
            add { PauseChanged_ += value; }
            remove { PauseChanged_ -= value; }
        }

        #endregion

        #region IRecurSerializable

        /// <summary>
        /// Keys are the prefix plus "_0" for the version and "_1" for Colors as an int: prefix "A"
        /// gives "A_0" and "A_1".
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)Colors);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Read in the same order as written; the version value is discarded.
            info.GetInt32(prefix + 0.ToString());
            // Goes through the Colors setter, so selector, passing rates and listeners are updated
            // as for any other change.
            Colors = (ColorsRGB)info.GetInt32(prefix + 1.ToString());
        }

        #endregion
    }
}
