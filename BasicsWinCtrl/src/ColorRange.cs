/*
 * Edits a ColorRange, which holds a minimum and a maximum fraction (0..1) for each of the R, G and
 * B channels, through eight slider controls: one min/max pair per channel and one combined pair
 * that acts on all three channels. Slider events build a new RangeScalar and assign it to the
 * model. The model then raises RangeChanged, and ColorRange_RangeChanged pushes every value back
 * into the sliders with UpdateData and recolours the swatches. Two flags stop these events from
 * calling each other in a loop. A lock button switches which group of sliders is enabled.
 * ColorRangeDialog hosts the control in an InputDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>A windows control for color ranges.</summary>
    public class ColorRangeWinCtrl : BaseControl, IRecurSerializable
    {
        #region ColorRange

        /// <summary>Generates a new windows control for color ranges.</summary>
        public ColorRangeWinCtrl()
        {
            // The presets for minimum sliders all start at 0 and the presets for maximum sliders
            // all end at 1. The minimum sliders share one array and the maximum sliders share the
            // other.
            IRangeScalar[] ColorRangePreDef1 = new IRangeScalar[]{new RangeScalar(0,0.01), new RangeScalar(0,0.1), new RangeScalar(0,0.5), new RangeScalar(0,1)};
            IRangeScalar[] ColorRangePreDef2 = new IRangeScalar[]{new RangeScalar(0.99,1), new RangeScalar(0.9,1), new RangeScalar(0.5,1), new RangeScalar(0,1)};

            // Every slider uses the colour channel unit with a 0..1 slider range. Minima start at
            // 0 and maxima at 1, which matches FullRange before the first UpdateData runs.
            uns_MinR = new UnitNumberSliderWinCtrl();
            uns_MinR.UnitId = UnitId.ColorChannel;
            uns_MinR.LabelText = ColorChannel.R.DisplayName() + " minimum";
            uns_MinR.HeightAutoAdapt = true;
            uns_MinR.Value = 0;
            uns_MinR.SliderRange = new RangeScalar(0, 1);
            uns_MinR.SliderRangePreDef = ColorRangePreDef1;
            uns_MinR.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MinR.SizeAutoAdapt = true;
            uns_MinR.UnitNumberWinCtrl.SpinArrows = true;

            uns_MaxR = new UnitNumberSliderWinCtrl();
            uns_MaxR.UnitId = UnitId.ColorChannel;
            uns_MaxR.LabelText = ColorChannel.R.DisplayName() + " maximum";
            uns_MaxR.HeightAutoAdapt = true;
            uns_MaxR.Value = 1;
            uns_MaxR.SliderRange = new RangeScalar(0, 1);
            uns_MaxR.SliderRangePreDef = ColorRangePreDef2;
            uns_MaxR.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MaxR.SizeAutoAdapt = true;
            uns_MaxR.UnitNumberWinCtrl.SpinArrows = true;

            uns_MinG = new UnitNumberSliderWinCtrl();
            uns_MinG.UnitId = UnitId.ColorChannel;
            uns_MinG.LabelText = ColorChannel.G.DisplayName() + " minimum";
            uns_MinG.HeightAutoAdapt = true;
            uns_MinG.Value = 0;
            uns_MinG.SliderRange = new RangeScalar(0, 1);
            uns_MinG.SliderRangePreDef = ColorRangePreDef1;
            uns_MinG.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MinG.SizeAutoAdapt = true;
            uns_MinG.UnitNumberWinCtrl.SpinArrows = true;

            uns_MaxG = new UnitNumberSliderWinCtrl();
            uns_MaxG.UnitId = UnitId.ColorChannel;
            uns_MaxG.LabelText = ColorChannel.G.DisplayName() + " maximum";
            uns_MaxG.HeightAutoAdapt = true;
            uns_MaxG.Value = 1;
            uns_MaxG.SliderRange = new RangeScalar(0, 1);
            uns_MaxG.SliderRangePreDef = ColorRangePreDef2;
            uns_MaxG.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MaxG.SizeAutoAdapt = true;
            uns_MaxG.UnitNumberWinCtrl.SpinArrows = true;

            uns_MinB = new UnitNumberSliderWinCtrl();
            uns_MinB.UnitId = UnitId.ColorChannel;
            uns_MinB.LabelText = ColorChannel.B.DisplayName() + " minimum";
            uns_MinB.HeightAutoAdapt = true;
            uns_MinB.Value = 0;
            uns_MinB.SliderRange = new RangeScalar(0, 1);
            uns_MinB.SliderRangePreDef = ColorRangePreDef1;
            uns_MinB.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MinB.SizeAutoAdapt = true;
            uns_MinB.UnitNumberWinCtrl.SpinArrows = true;

            uns_MaxB = new UnitNumberSliderWinCtrl();
            uns_MaxB.UnitId = UnitId.ColorChannel;
            uns_MaxB.LabelText = ColorChannel.B.DisplayName() + " maximum";
            uns_MaxB.HeightAutoAdapt = true;
            uns_MaxB.Value = 1;
            uns_MaxB.SliderRange = new RangeScalar(0, 1);
            uns_MaxB.SliderRangePreDef = ColorRangePreDef2;
            uns_MaxB.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MaxB.SizeAutoAdapt = true;
            uns_MaxB.UnitNumberWinCtrl.SpinArrows = true;
           
            // The combined pair shows ColorRange.RangeAll and writes it back.
            // UpdateColorChannelsLock enables this pair only while the channels are locked.
            uns_MinAll = new UnitNumberSliderWinCtrl();
            uns_MinAll.UnitId = UnitId.ColorChannel;
            uns_MinAll.LabelText = ColorsRGB.RGB.DisplayName() + " minimum";
            uns_MinAll.HeightAutoAdapt = true;
            uns_MinAll.Value = 0;
            uns_MinAll.SliderRange = new RangeScalar(0, 1);
            uns_MinAll.SliderRangePreDef = ColorRangePreDef1;
            uns_MinAll.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MinAll.SizeAutoAdapt = true;
            uns_MinAll.UnitNumberWinCtrl.SpinArrows = true;

            uns_MaxAll = new UnitNumberSliderWinCtrl();
            uns_MaxAll.UnitId = UnitId.ColorChannel;
            uns_MaxAll.LabelText = ColorsRGB.RGB.DisplayName() + " maximum";
            uns_MaxAll.HeightAutoAdapt = true;
            uns_MaxAll.Value = 1;
            uns_MaxAll.SliderRange = new RangeScalar(0, 1);
            uns_MaxAll.SliderRangePreDef = ColorRangePreDef2;
            uns_MaxAll.DisplayMode = UnitNumberSliderWinCtrl.DisplayModes.SliderLeft;
            uns_MaxAll.SizeAutoAdapt = true;
            uns_MaxAll.UnitNumberWinCtrl.SpinArrows = true;

            // The button gets a lock bitmap and an unlocked bitmap, each with the colour dots
            // overlay. With PushButtonMode false, its State is read as the lock flag in
            // bt_AllColorChannels_StateChanged.
            bt_AllColorChannels = new ButtonWinCtrl
                (
                    (Resources.Icons.PreDef.Lock.ToBitmap(ComboBoxItemIconSize)).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ComboBoxItemIconSize)),
                    (Resources.Icons.PreDef.LockUnlocked.ToBitmap(ComboBoxItemIconSize)).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ComboBoxItemIconSize))
                );
            bt_AllColorChannels.ImagePadding = ButtonImagePadding;
            bt_AllColorChannels.PushButtonMode = false;

            // These six swatches show the colour of each channel bound. Their BackColor is
            // assigned only in UpdateSampleColors.
            BorderStyle BS1 = BorderStyle.Fixed3D;
            bc_MinR = new BaseControl();
            bc_MinR.BorderStyle = BS1;
            bc_MaxR = new BaseControl();
            bc_MaxR.BorderStyle = BS1;
            bc_MinG = new BaseControl();
            bc_MinG.BorderStyle = BS1;
            bc_MaxG = new BaseControl();
            bc_MaxG.BorderStyle = BS1;
            bc_MinB = new BaseControl();
            bc_MinB.BorderStyle = BS1;
            bc_MaxB = new BaseControl();
            bc_MaxB.BorderStyle = BS1;

            Controls_Add(bc_MinR);
            Controls_Add(bc_MaxR);
            Controls_Add(bc_MinG);
            Controls_Add(bc_MaxG);
            Controls_Add(bc_MinB);
            Controls_Add(bc_MaxB);

            Controls_Add(bt_AllColorChannels);
            Controls_Add(uns_MinR);
            Controls_Add(uns_MaxR);
            Controls_Add(uns_MinG);
            Controls_Add(uns_MaxG);
            Controls_Add(uns_MinB);
            Controls_Add(uns_MaxB);

            Controls_Add(uns_MinAll);
            Controls_Add(uns_MaxAll);

            // Layout depends only on the client size, so it is redone on Load and on every resize.
            this.Load += UpdateControl;
            this.SizeChanged += UpdateControl;
            this.BackColorChanged += UpdateSampleColors;

            bt_AllColorChannels.StateChanged += bt_AllColorChannels_StateChanged;

            // ValueChanged and ValueEntered go to the same handler, so the model is written for
            // either event. Each handler returns early while UpdateData or ColorRange_RangeChanged
            // is running.
            uns_MinAll.ValueChanged += uns_MinAll_ValueChanged;
            uns_MaxAll.ValueChanged += uns_MaxAll_ValueChanged;

            uns_MinR.ValueChanged += uns_MinR_ValueChanged;
            uns_MaxR.ValueChanged += uns_MaxR_ValueChanged;

            uns_MinG.ValueChanged += uns_MinG_ValueChanged;
            uns_MaxG.ValueChanged += uns_MaxG_ValueChanged;

            uns_MinB.ValueChanged += uns_MinB_ValueChanged;
            uns_MaxB.ValueChanged += uns_MaxB_ValueChanged;

            uns_MinAll.ValueEntered += uns_MinAll_ValueChanged;
            uns_MaxAll.ValueEntered += uns_MaxAll_ValueChanged;

            uns_MinR.ValueEntered += uns_MinR_ValueChanged;
            uns_MaxR.ValueEntered += uns_MaxR_ValueChanged;

            uns_MinG.ValueEntered += uns_MinG_ValueChanged;
            uns_MaxG.ValueEntered += uns_MaxG_ValueChanged;

            uns_MinB.ValueEntered += uns_MinB_ValueChanged;
            uns_MaxB.ValueEntered += uns_MaxB_ValueChanged;

            // The ColorRange setter subscribes to the new model and fills the sliders. Swatch
            // colours, enabled states and layout are not set by that setter, so they are
            // initialised by the explicit calls that follow.
            SizeAutoAdapt = true;
            ColorRange = BasicsWinCtrl.ColorRange.FullRange;
            UpdateData();
            UpdateSampleColors();
            UpdateColorChannelsLock();
            UpdateControl();
        }

        /// <summary>Serializes an instance of this class.</summary>
        /// <param name="prefix">Unique prefix for serializing the instance of this class.</param>
        /// <param name="info">Stores all data for serializing/deserializing the instance of this class.</param>
        /// <param name="context">Streaming context.</param>
        public virtual void GetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 to prefix_7 for the eight sliders and prefix_10 for the lock flag.
            // The ColorRange object itself is not written; only the slider states and the flag
            // are. SetObjectData must use the same numbers.
            prefix = prefix + "_";
            uns_MinAll.GetObjectData(prefix + 0.ToString(), info, context);
            uns_MaxAll.GetObjectData(prefix + 1.ToString(), info, context);
            uns_MinR.GetObjectData(prefix + 2.ToString(), info, context);
            uns_MaxR.GetObjectData(prefix + 3.ToString(), info, context);
            uns_MinG.GetObjectData(prefix + 4.ToString(), info, context);
            uns_MaxG.GetObjectData(prefix + 5.ToString(), info, context);
            uns_MinB.GetObjectData(prefix + 6.ToString(), info, context);
            uns_MaxB.GetObjectData(prefix + 7.ToString(), info, context);
            info.AddValue(prefix + 10.ToString(), ColorChannelsLocked_);
        }

        /// <summary>Deserializes an instance of this class.</summary>
        /// <param name="prefix">Unique prefix for serializing the instance of this class.</param>
        /// <param name="info">Stores all data for serializing/deserializing the instance of this class.</param>
        /// <param name="context">Streaming context.</param>
        public virtual void SetObjectData(String prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The numbering must match GetObjectData exactly, or each slider reads another
            // slider's state.
            prefix = prefix + "_";
            uns_MinAll.SetObjectData(prefix + 0.ToString(), info, context);
            uns_MaxAll.SetObjectData(prefix + 1.ToString(), info, context);
            uns_MinR.SetObjectData(prefix + 2.ToString(), info, context);
            uns_MaxR.SetObjectData(prefix + 3.ToString(), info, context);
            uns_MinG.SetObjectData(prefix + 4.ToString(), info, context);
            uns_MaxG.SetObjectData(prefix + 5.ToString(), info, context);
            uns_MinB.SetObjectData(prefix + 6.ToString(), info, context);
            uns_MaxB.SetObjectData(prefix + 7.ToString(), info, context);
            // The backing field is set directly, so the restored channel ranges are not
            // overwritten by RangeAll. The button state and enabled states are refreshed here.
            ColorChannelsLocked_ = info.GetBoolean(prefix + 10.ToString());
            // If this raises StateChanged, the ColorChannelsLocked setter finds the field already
            // equal to the value and returns. No RangeAll copy and no ColorChannelsLockedChanged
            // event follow.
            bt_AllColorChannels.State = ColorChannelsLocked_;
            UpdateColorChannelsLock();
        }
        //-----------------------------------------------------------
        /// <summary>Gets or sets the range of values for the 3 color channels.</summary>
        public ColorRange ColorRange
        {
            get { return ColorRange_; }
            set
            {
                // A null value is replaced by a fresh full range. The handler is removed from the
                // old model before the swap, so later edits to that object no longer reach this
                // control.
                if (value == null) value = BasicsWinCtrl.ColorRange.FullRange;    // Default
                if (ColorRange_ != null) ColorRange_.RangeChanged -= ColorRange_RangeChanged;
                ColorRange_ = value;
                if (ColorRange_ != null) ColorRange_.RangeChanged += ColorRange_RangeChanged;
                UpdateData();
                if (ColorRangeChanged != null) ColorRangeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>Occurs when the color ranges have changed.</summary>
        public event EventHandler ColorRangeChanged;

        /// <summary>Gets or sets a value indicating whether mimima and maxima of the three color channels are locked to the same values.</summary>
        public bool ColorChannelsLocked
        {
            get { return ColorChannelsLocked_; }
            set
            {
                if (ColorChannelsLocked_ == value) return;
                ColorChannelsLocked_ = value;
                // Assigning RangeAll to itself copies the span of all channels onto each one and
                // raises RangeChanged. Example: R 0.2..0.8, G 0.1..0.5 and B 0.3..0.9 all become
                // 0.1..0.9. Unlocking leaves the ranges unchanged.
                if (ColorChannelsLocked_) ColorRange.RangeAll = ColorRange.RangeAll;
                UpdateColorChannelsLock();
                if (ColorChannelsLockedChanged != null) ColorChannelsLockedChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>Occurs when ColorChannelsLocked changed.</summary>
        public event EventHandler ColorChannelsLockedChanged;
        //-----------------------------------------------------------

        /// <summary>Updates visual contols.</summary>
        private void UpdateControl()
        {
            SuspendLayout();
            // The sliders take 90% of the client width. For example, a width of 300 gives 270, and
            // the swatches get 300 − 270 − dX. The height of 10 is only a request: the next size
            // reads uns_MinR.Height back instead of reusing 10.
            Size Size1 = new Size((0.9f*ClientSize.Width).ToInt(), 10);     // range slider
            uns_MinR.Size = Size1;
            uns_MaxR.Size = Size1;
            uns_MinG.Size = Size1;
            uns_MaxG.Size = Size1;
            uns_MinB.Size = Size1;
            uns_MaxB.Size = Size1;
            uns_MinAll.Size = Size1;
            uns_MaxAll.Size = Size1;
            Size Size2 = new Size(ClientSize.Width - Size1.Width - dX, uns_MinR.Height);     // sample colors & pushbutton
            bc_MinR.Size = Size2;
            bc_MaxR.Size = Size2;
            bc_MinG.Size = Size2;
            bc_MaxG.Size = Size2;
            bc_MinB.Size = Size2;
            bc_MaxB.Size = Size2;
            bt_AllColorChannels.Size = Size2;
            // Rows run top to bottom as R min, R max, G pair, B pair and the combined pair. Rows
            // inside a pair are dY apart and pairs are 2·dY apart. Swatches and the lock button
            // are aligned to the right edge, level with their slider.
            int Bottom = ClientRectangle.Top;
            uns_MinR.Location = new Point(ClientRectangle.Left, Bottom);
            uns_MaxR.Location = new Point(ClientRectangle.Left, uns_MinR.Bottom + dY);
            bc_MinR.Location = new Point(ClientRectangle.Right - bc_MaxR.Width, uns_MinR.Top);
            bc_MaxR.Location = new Point(ClientRectangle.Right - bc_MaxR.Width, uns_MaxR.Top);

            Bottom = uns_MaxR.Bottom + 2 * dY;
            uns_MinG.Location = new Point(ClientRectangle.Left, Bottom);
            uns_MaxG.Location = new Point(ClientRectangle.Left, uns_MinG.Bottom + dY);
            bc_MinG.Location = new Point(ClientRectangle.Right - bc_MaxG.Width, uns_MinG.Top);
            bc_MaxG.Location = new Point(ClientRectangle.Right - bc_MaxG.Width, uns_MaxG.Top);

            Bottom = uns_MaxG.Bottom + 2 * dY;
            uns_MinB.Location = new Point(ClientRectangle.Left, Bottom);
            uns_MaxB.Location = new Point(ClientRectangle.Left, uns_MinB.Bottom + dY);
            bc_MinB.Location = new Point(ClientRectangle.Right - bc_MaxB.Width, uns_MinB.Top);
            bc_MaxB.Location = new Point(ClientRectangle.Right - bc_MaxB.Width, uns_MaxB.Top);

            Bottom = uns_MaxB.Bottom + 2 * dY;
            uns_MinAll.Location = new Point(ClientRectangle.Left, Bottom);
            uns_MaxAll.Location = new Point(ClientRectangle.Left, uns_MinAll.Bottom + dY);
            bt_AllColorChannels.Location = new Point(ClientRectangle.Right - bt_AllColorChannels.Width, uns_MaxAll.Top);

            Bottom = uns_MaxAll.Bottom + 2 * dY;
            // Setting Height can raise SizeChanged and run this method again. The second pass gets
            // the same Bottom, so the height does not change again and the recursion stops.
            if (SizeAutoAdapt) Height = Bottom;
            ResumeLayout();
        }
        private void UpdateControl(object sender, EventArgs e) {UpdateControl();}

        /// <summary>
        /// Without this flag, setting uns_MinAll in UpdateData would fire uns_MinAll_ValueChanged
        /// and write RangeAll onto every channel. For example, R 0.2..0.8 and G 0.1..0.5 would both
        /// collapse to 0.1..0.9 before their own sliders were set.
        /// </summary>
        private bool UpdateDataActive = false;              // true: Suppresses unintended recurrent calls
        /// <summary>Shifts data from this.ColorRange to the visual controls</summary>
        private void UpdateData()
        {
            if (UpdateDataActive) return;
            try
            {
                UpdateDataActive = true;
                ColorRange CR = this.ColorRange;
                // The combined pair always shows the union span of the three channels, even while
                // they are unlocked.
                uns_MinAll.Value = CR.RangeAll.Min;
                uns_MaxAll.Value = CR.RangeAll.Max;
                uns_MinR.Value = CR.RangeR.Min;
                uns_MaxR.Value = CR.RangeR.Max;
                uns_MinG.Value = CR.RangeG.Min;
                uns_MaxG.Value = CR.RangeG.Max;
                uns_MinB.Value = CR.RangeB.Min;
                uns_MaxB.Value = CR.RangeB.Max;
            }
            finally {UpdateDataActive = false;}
        }
        private void UpdateData(object sender, EventArgs args) {UpdateData();}

        /// <summary>Updates sample colors displayed on this control.</summary>
        private void UpdateSampleColors()
        {
            // Each fraction is multiplied by 255 and truncated, so 0.5 gives 127. Bounds outside
            // 0..1 make Color.FromArgb throw ArgumentException.
            int MaxByte = 255;
            bc_MinR.BackColor = Color.FromArgb((int)(ColorRange.RangeR.Min * MaxByte), 0, 0);
            bc_MaxR.BackColor = Color.FromArgb((int)(ColorRange.RangeR.Max * MaxByte), 0, 0);
            bc_MinG.BackColor = Color.FromArgb(0, (int)(ColorRange.RangeG.Min * MaxByte), 0);
            bc_MaxG.BackColor = Color.FromArgb(0, (int)(ColorRange.RangeG.Max * MaxByte), 0);
            bc_MinB.BackColor = Color.FromArgb(0, 0, (int)(ColorRange.RangeB.Min * MaxByte));
            bc_MaxB.BackColor = Color.FromArgb(0, 0, (int)(ColorRange.RangeB.Max * MaxByte));
        }
        private void UpdateSampleColors(object sender, EventArgs args) {UpdateSampleColors();}
        //-----------------------------------------------------------
        /// <summary>Disables/enables the UnitNumberSliderWinCtrl controls.</summary>
        private void UpdateColorChannelsLock()
        {
            // Exactly one group is enabled at a time: the per-channel sliders when unlocked, or
            // the combined pair when locked.
            uns_MinR.Enabled = !(ColorChannelsLocked_);
            uns_MaxR.Enabled = !(ColorChannelsLocked_);
            uns_MinG.Enabled = !(ColorChannelsLocked_);
            uns_MaxG.Enabled = !(ColorChannelsLocked_);
            uns_MinB.Enabled = !(ColorChannelsLocked_);
            uns_MaxB.Enabled = !(ColorChannelsLocked_);
            uns_MinAll.Enabled = ColorChannelsLocked_;
            uns_MaxAll.Enabled = ColorChannelsLocked_;
            // The tooltip's state line and its click hint are both chosen from the current lock
            // flag.
            bt_AllColorChannels.ToolTip_Caption = "Lock color channels\nIf locked, minimum and maximum values of all color channels are the same\nState: "
                                                + "Locked".If(ColorChannelsLocked_) + "Unlocked".If(!(ColorChannelsLocked_))
                                                + "\nClick to " + "lock".If(!(ColorChannelsLocked_)) + "unlock".If(ColorChannelsLocked_);
        }

        /// <summary>
        /// The maximum handlers keep the slider's value as the maximum and lower the minimum if
        /// needed. Example: B 0.6..0.9 with the max slider moved to 0.4 gives 0.4..0.4. The
        /// assignment raises RangeChanged, and the resulting UpdateData moves the minimum slider to
        /// match.
        /// </summary>
        private void uns_MaxB_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeB = new RangeScalar(Math.Min(uns_MaxB.Value, ColorRange_.RangeB.Min), uns_MaxB.Value);
        }
        /// <summary>
        /// The minimum handlers mirror this: the slider's value becomes the minimum and the maximum
        /// rises to it if needed. Example: B 0.2..0.5 with the min slider at 0.7 gives 0.7..0.7.
        /// </summary>
        private void uns_MinB_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeB = new RangeScalar(uns_MinB.Value, Math.Max(uns_MinB.Value, ColorRange_.RangeB.Max));
        }
        private void uns_MaxG_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeG = new RangeScalar(Math.Min(uns_MaxG.Value, ColorRange_.RangeG.Min), uns_MaxG.Value);
        }
        private void uns_MinG_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeG = new RangeScalar(uns_MinG.Value, Math.Max(uns_MinG.Value, ColorRange_.RangeG.Max));
        }
        private void uns_MaxR_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeR = new RangeScalar(Math.Min(uns_MaxR.Value, ColorRange_.RangeR.Min), uns_MaxR.Value);
        }
        private void uns_MinR_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeR = new RangeScalar(uns_MinR.Value, Math.Max(uns_MinR.Value, ColorRange_.RangeR.Max));
        }
        /// <summary>
        /// RangeAll's setter writes the same new range into all three channels. Its minimum comes
        /// from the current union. Example: a union of 0.1..0.9 with the max slider at 0.7 gives
        /// 0.1..0.7 on each channel.
        /// </summary>
        private void uns_MaxAll_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeAll = new RangeScalar(Math.Min(uns_MaxAll.Value, ColorRange_.RangeAll.Min), uns_MaxAll.Value);
        }
        private void uns_MinAll_ValueChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         ColorRange_.RangeAll = new RangeScalar(uns_MinAll.Value, Math.Max(uns_MinAll.Value, ColorRange_.RangeAll.Max));
        }
        /// <summary>
        /// Going through the property keeps the model, the enabled states and
        /// ColorChannelsLockedChanged in step with the button.
        /// </summary>
        private void bt_AllColorChannels_StateChanged(object sender, EventArgs e)
        {ColorChannelsLocked = bt_AllColorChannels.State;}

        /// <summary>
        /// While true, a RangeChanged raised during the refresh is ignored. Any exception from the
        /// refresh is passed to ExceptionRequest and does not propagate to the code that assigned
        /// the range.
        /// </summary>
        private bool ColorRange_RangeChanged_Active = false;    // true: Suppresses unintended recurrent calls
        private void ColorRange_RangeChanged(object sender, EventArgs e)
        {if ((ColorRange_RangeChanged_Active)||(UpdateDataActive)) return;
         try
         {ColorRange_RangeChanged_Active = true;
          UpdateData();
          UpdateSampleColors();
         }
         catch (Exception ex) {ExceptionRequest("ColorRangeWinCtrl.ColorRange_RangeChanged: Exception changing color range.", ex);}
         finally {ColorRange_RangeChanged_Active = false;}
        }
        //===========================================================

        private UnitNumberSliderWinCtrl uns_MinR;
        private UnitNumberSliderWinCtrl uns_MaxR;
        private UnitNumberSliderWinCtrl uns_MinG;
        private UnitNumberSliderWinCtrl uns_MaxG;
        private UnitNumberSliderWinCtrl uns_MinB;
        private UnitNumberSliderWinCtrl uns_MaxB;
        /// <summary>
        /// The combined pair has no swatches; its row holds the lock button instead.
        /// </summary>
        private UnitNumberSliderWinCtrl uns_MinAll;
        private UnitNumberSliderWinCtrl uns_MaxAll;

        private BaseControl bc_MinR;                        // sample color for R minimum
        private BaseControl bc_MaxR;                        // sample color for R maximum
        private BaseControl bc_MinG;                        // sample color for G minimum
        private BaseControl bc_MaxG;                        // sample color for G maximum
        private BaseControl bc_MinB;                        // sample color for B minimum
        private BaseControl bc_MaxB;                        // sample color for B maximum
        private ButtonWinCtrl bt_AllColorChannels;          // changes whether color channels are locked

        /// <summary>
        /// Never null once the constructor has run, because the setter replaces null. The slider
        /// handlers dereference it without a check.
        /// </summary>
        private ColorRange ColorRange_;                     // range of values for the 3 color channels

        /// <summary>
        /// Defaults to false, so editing starts per channel.
        /// </summary>
        private bool ColorChannelsLocked_ = false;          // True: minimum and maximum values of color channels are the same
        #endregion
    }
    //***************************************************************

    /// <summary>Dialog showing a ColorRangeWinCtrl.</summary>
    public class ColorRangeDialog : InputDialog
    {
        /// <summary>Generates an instance of this class.</summary>
        public ColorRangeDialog() : base(new ColorRangeWinCtrl()) {Text = "Color range";}
        /// <summary>Gets the ColorRangeWinCtrl.</summary>
        public ColorRangeWinCtrl ColorRangeWinCtrl {get {return InputWinCtrl.ClientControl as ColorRangeWinCtrl;}}
        /// <summary>Gets or sets the ColorRange.</summary>
        public ColorRange ColorRange {get {return ColorRangeWinCtrl.ColorRange;} set {ColorRangeWinCtrl.ColorRange = value;}}
        /// <summary>Occurs when the color range has changed.</summary>
        public event EventHandler ColorRangeChanged
               {add {ColorRangeWinCtrl.ColorRangeChanged += value;} remove {ColorRangeWinCtrl.ColorRangeChanged -= value;}}
    }

    /// <summary>
    /// A range of colour values (fractions 0..1 of the channel maximum) for each of R, G and B,
    /// e.g. the part of the colour scale spread to full contrast in a view.
    /// </summary>
    public class ColorRange : IRecurSerializable, ICloneable
    {
        /// <summary>
        /// Written under key prefix_0, ahead of the three ranges.
        /// </summary>
        const int ClassVersion = 0;

        /// <summary>
        /// 0..1 on every channel (a new object on each call).
        /// </summary>
        public static ColorRange FullRange
        {
            // The control edits the instance it receives and subscribes to it. A fresh object per
            // call keeps one holder's edits away from another.
            get { return new ColorRange(); }
        }

        /// <summary>
        /// Each channel keeps its field initializer of 0..1.
        /// </summary>
        public ColorRange()
        { }

        /// <summary>
        /// Ranges from the channels of Min to those of Max, scaled to 0..1.
        /// </summary>
        public ColorRange(Color64 Min, Color64 Max)
        {
            // A channel value equal to Color64.ColorChannelMax maps to 1, and half of it to 0.5.
            // Fields are set directly, so no RangeChanged is raised.
            double f = 1.0 / Color64.ColorChannelMax;
            RangeR_ = new RangeScalar(Min.R * f, Max.R * f);
            RangeG_ = new RangeScalar(Min.G * f, Max.G * f);
            RangeB_ = new RangeScalar(Min.B * f, Max.B * f);
        }

        /// <summary>
        /// Raised by the RangeR, RangeG, RangeB and RangeAll setters. It is not raised by the
        /// constructors, Clone or SetObjectData.
        /// </summary>
        public event EventHandler RangeChanged;

        private void OnRangeChanged()
        {
            if (RangeChanged != null) RangeChanged(this, EventArgs.Empty);
        }

        private IRangeScalar RangeR_ = new RangeScalar(0, 1);
        public IRangeScalar RangeR
        {
            get { return RangeR_; }
            // A null value becomes 0..1. Otherwise the given object is stored as it is, unlike
            // RangeAll's setter, which creates its own objects.
            set { RangeR_ = value ?? new RangeScalar(0, 1); OnRangeChanged(); }
        }

        private IRangeScalar RangeG_ = new RangeScalar(0, 1);
        public IRangeScalar RangeG
        {
            get { return RangeG_; }
            set { RangeG_ = value ?? new RangeScalar(0, 1); OnRangeChanged(); }
        }

        private IRangeScalar RangeB_ = new RangeScalar(0, 1);
        public IRangeScalar RangeB
        {
            get { return RangeB_; }
            set { RangeB_ = value ?? new RangeScalar(0, 1); OnRangeChanged(); }
        }

        /// <summary>
        /// Get: the range spanning all three channels. Set: the same range on all three.
        /// </summary>
        public IRangeScalar RangeAll
        {
            get
            {
                // Example: R 0.2..0.8, G 0.1..0.5 and B 0.3..0.9 give 0.1..0.9. Each call returns
                // a new object, so changing it does not change the channels.
                return new RangeScalar(Math.Min(RangeR_.Min, Math.Min(RangeG_.Min, RangeB_.Min)), Math.Max(RangeR_.Max, Math.Max(RangeG_.Max, RangeB_.Max)));
            }
            set
            {
                // Each channel gets its own RangeScalar, so the three do not share one object, and
                // only one RangeChanged is raised for all three.
                if (value == null) value = new RangeScalar(0, 1);
                RangeR_ = new RangeScalar(value.Min, value.Max);
                RangeG_ = new RangeScalar(value.Min, value.Max);
                RangeB_ = new RangeScalar(value.Min, value.Max);
                OnRangeChanged();
            }
        }

        public IRangeScalar this[ColorChannel ColorChannel]
        {
            get
            {
                // Any value other than R, G or B returns null. The indexer has no setter.
                switch (ColorChannel)
                {
                    case ColorChannel.R: return RangeR_;
                    case ColorChannel.G: return RangeG_;
                    case ColorChannel.B: return RangeB_;
                }
                return null;
            }
        }

        /// <summary>
        /// True when every channel covers 0..1 exactly.
        /// </summary>
        public bool IsFullRange
        {
            get
            {
                // The comparison is exact, so a bound such as 0.9999 or 1e-9 makes this false.
                return RangeR_.Min == 0 && RangeR_.Max == 1 && RangeG_.Min == 0 && RangeG_.Max == 1 && RangeB_.Min == 0 && RangeB_.Max == 1;
            }
        }

        public override string ToString()
        {
            // Example output: "R 0..1, G 0.1..0.5, B 0..1". Numbers use default ToString
            // formatting.
            return "R " + RangeR_.Min.ToString() + ".." + RangeR_.Max.ToString() + ", G " + RangeG_.Min.ToString() + ".." + RangeG_.Max.ToString() + ", B " + RangeB_.Min.ToString() + ".." + RangeB_.Max.ToString();
        }

        /// <summary>
        /// The ranges in the unit system's standard unit of colour values (e.g. "%").
        /// </summary>
        public string ToString(IUnitSystem UnitSystem)
        {
            // Falls back to the unit-free ToString when no unit system is given or it has no
            // standard cast for colour channels.
            IUnitCast uc = UnitSystem != null ? UnitSystem[UnitId.ColorChannel].Standard : null;
            if (uc == null) return ToString();
            // Each bound is converted with FromSI and formatted with the cast's Format. The unit's
            // short name is appended once, at the end.
            Func<IRangeScalar, string> txt = rx => uc.FromSI(rx.Min).ToString(uc.Format) + ".." + uc.FromSI(rx.Max).ToString(uc.Format);
            return "R " + txt(RangeR_) + ", G " + txt(RangeG_) + ", B " + txt(RangeB_) + " " + uc.ShortName;
        }

        public object Clone()
        {
            // Each channel gets a new RangeScalar with the same bounds. The copy starts with no
            // RangeChanged subscribers.
            return new ColorRange { RangeR_ = new RangeScalar(RangeR_.Min, RangeR_.Max), RangeG_ = new RangeScalar(RangeG_.Min, RangeG_.Max), RangeB_ = new RangeScalar(RangeB_.Min, RangeB_.Max) };
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are prefix_0 for the version and prefix_1 to prefix_3 for R, G and B.
            // SetObjectData reads them in the same scheme.
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), RangeR_);
            info.AddValue(prefix + 2.ToString(), RangeG_);
            info.AddValue(prefix + 3.ToString(), RangeB_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            // A stored value that is null or not an IRangeScalar becomes 0..1. Fields are set
            // directly, so subscribers are not told about the restored ranges.
            RangeR_ = info.GetValue(prefix + 1.ToString(), typeof(IRangeScalar)) as IRangeScalar ?? new RangeScalar(0, 1);
            RangeG_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar ?? new RangeScalar(0, 1);
            RangeB_ = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar ?? new RangeScalar(0, 1);
        }
    }
}
