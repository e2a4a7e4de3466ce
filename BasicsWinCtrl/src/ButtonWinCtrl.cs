/*
 * Provides a two-state button on BoolIndicatorWinCtrl that toggles State from the left mouse
 * button or the keyboard and raises PushButtonClick on Click. In push-button mode, mouse up
 * returns State to false. With the event repeater also on, a WinForms timer raises PushButtonClick
 * at a fixed interval while a mouse button is held. The timer exists only while PushButtonMode,
 * PushButtonEventRepeater and Loaded are all true. Mouse down starts it; mouse up, reaching
 * EventRepeater_CountMax or disposal ends it.
 */
namespace BasicsWinCtrl
{

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;


    public class ButtonWinCtrl : BoolIndicatorWinCtrl,
        ILockableControl
        {
        /// <summary>
        /// Instance fields copy these defaults at construction, so changing them later affects only
        /// buttons created afterwards; int.MaxValue leaves the repeat count effectively unlimited.
        /// </summary>
        public static int EventRepeater_Interval_Default_ms = 333;
        public static int EventRepeater_CountMax_Default = int.MaxValue;


        private Timer tim_EventRepeater;


        private bool PushButtonEventRepeater_ = false;
        private bool PushButtonMode_ = false;
        public int EventRepeater_Interval_ms = EventRepeater_Interval_Default_ms;
        public int EventRepeater_CountMax = EventRepeater_CountMax_Default;
        /// <summary>
        /// Counts ticks since the last mouse down; this_Click also reads it, so reaching the
        /// maximum suppresses the following Click too.
        /// </summary>
        private int EventRepeater_Count = 0;


        /// <summary>
        /// Every constructor chain runs Initialize exactly once; ButtonWinCtrl(Image, Padding), for
        /// example, goes through ButtonWinCtrl(Image) and then ButtonWinCtrl(Image, Image).
        /// </summary>
        public ButtonWinCtrl()
            {
            Initialize();
            }
        public ButtonWinCtrl(Padding ImagePadding) : this()
            {
            this.ImagePadding = ImagePadding;
            }
        public ButtonWinCtrl(Image Image, Padding ImagePadding) : this(Image)
            {
            this.ImagePadding = ImagePadding;
            }
        public ButtonWinCtrl(Image ImageTrue, Image ImageFalse) : base(ImageTrue, ImageFalse)
            {
            Initialize();
            }

        public ButtonWinCtrl(Icon IconTrue, Icon IconFalse) : base(IconTrue, IconFalse)
            {
            Initialize();
            }

        public ButtonWinCtrl(Image Image) : this(Image, Image)
            {
            }
        public ButtonWinCtrl(Icon Icon) : this(Icon, Icon)
            {
            }

        private void Initialize()
            {
            this.MouseDown += ButtonWinCtrl_MouseDown;
            this.MouseUp += ButtonWinCtrl_MouseUp;

            // Invalidate(true) repaints child controls as well.
            this.BackColorChanged += (ss, ee) => this.Invalidate(true);

            // Setters that run before loading leave the repeater stopped, so Load evaluates it
            // again.
            this.Load += UpdatePushButtonEventRepeater;

            this.Disposed += this_Disposed;
            this.Click += this_Click;

            this.LabelLocationRequired += ButtonWinCtrl_LabelLocationRequired;
            }

        /// <summary>
        /// Declaring Space and the arrow keys as input keys lets them reach OnKeyDown instead of
        /// being used for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
            {
            switch (keyData)
                {
                case Keys.Space:
                    return true;
                case Keys.Left or Keys.Right or Keys.Up or Keys.Down:
                    return true;
                }
            return base.IsInputKey(keyData);
            }

        protected override void OnKeyDown(KeyEventArgs e)
            {
            base.OnKeyDown(e);
            if (Locked)
                return;

            // Space, Left and Right toggle, and Down sets false; since Down is caught first, the
            // last branch only sees Up, which sets true.
            if (e.KeyCode is Keys.Space or Keys.Left || e.KeyCode == Keys.Right)
                {
                State = !State;
                }
            else
            if (e.KeyCode == Keys.Down)
                {
                State = false;
                }
            else
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
                {
                State = true;
                }
            }

        public Image Image
            {
            get => Images[true];
            // Stores the same image for both states; the getter returns the true-state entry.
            set => Images = new Basics.ArrayOfAnyType<bool, Image>(new bool[] { true, false }, new Image[] { value, value });
            }

        public string Label
            {
            get => Labels[true];
            set => Labels = new Basics.ArrayOfAnyType<bool, string>(new bool[] { true, false }, new string[] { value, value });
            }

        public override bool Locked
            {
            set
                {
                if (this.Locked == value)
                    return;

                // Repaints only on an actual change so the locked look is redrawn; the getter is
                // inherited.
                base.Locked = value;
                this.Invalidate();
                }
            }

        #region Push Button Mode
        [Category(MainCategory)]
        public bool PushButtonMode
            {
            get => PushButtonMode_;
            set
                {
                if (PushButtonMode_ == value)
                    return;

                PushButtonMode_ = value;
                UpdatePushButtonEventRepeater();

                // must call AFTER the change because delegates may execute the GET methods of it
                PushButtonModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        [Category(MainCategory)]
        public new event EventHandler PushButtonModeChanged;

        [Category(MainCategory)]
        public new event EventHandler PushButtonClick;

        [Category(MainCategory)]
        public bool PushButtonEventRepeater
            {
            get => PushButtonEventRepeater_;
            set
                {
                if (PushButtonEventRepeater_ == value)
                    return;

                PushButtonEventRepeater_ = value;
                UpdatePushButtonEventRepeater();

                // must call AFTER the change because delegates may execute the GET methods of it
                PushButtonEventRepeaterChanged?.Invoke(this, EventArgs.Empty);
                }
            }

        [Category(MainCategory)]
        public int PushButtonEventRepetations => EventRepeater_Count;
        [Category(MainCategory)]
        public new event EventHandler PushButtonEventRepeaterChanged;

        private void UpdatePushButtonEventRepeater()
            {
            if (PushButtonMode_ && PushButtonEventRepeater && Loaded)
                PushButtonEventRepeaterStart();
            else
                PushButtonEventRepeaterStop();
            }
        private void UpdatePushButtonEventRepeater(object sender, EventArgs args)
            {
            UpdatePushButtonEventRepeater();
            }
        private void PushButtonEventRepeaterStart()
            {
            // Stopping first disposes any existing timer, so each start builds a new one that
            // reads the current EventRepeater_Interval_ms; the timer is only started on mouse
            // down.
            PushButtonEventRepeaterStop();
            if (tim_EventRepeater == null)
                {
                tim_EventRepeater = new Timer();
                tim_EventRepeater.Tick += tim_EventRepeater_Tick;
                tim_EventRepeater.Interval = EventRepeater_Interval_ms;
                }
            }
        private void PushButtonEventRepeaterStop()
            {
            if (tim_EventRepeater != null)
                {
                tim_EventRepeater.Dispose();
                tim_EventRepeater = null;
                }
            }
        #endregion Push Button Mode
        #region Mouse Response
        private void ButtonWinCtrl_MouseDown(object sender, MouseEventArgs e)
            {
            if (!MouseEventsUsed || Locked)
                return;

            // Only the left button toggles State, but any button resets the count and starts the
            // timer when it exists.
            if (e.Button == MouseButtons.Left)
                State = !State;

            EventRepeater_Count = 0;
            if (tim_EventRepeater != null)
                tim_EventRepeater.Start();
            }

        private void ButtonWinCtrl_MouseUp(object sender, MouseEventArgs e)
            {
            if (!MouseEventsUsed || Locked)
                return;

            // Up always returns State to false here, so the button acts as momentary.
            if (PushButtonMode)
                State = false;

            if (tim_EventRepeater != null)
                tim_EventRepeater.Stop();
            }
        private void tim_EventRepeater_Tick(object sender, EventArgs e)
            {
            // Example: with CountMax 3 and 333 ms, holding the button about one second fires 3
            // repeats, stops the timer and suppresses the Click after release.
            if (EventRepeater_Count >= EventRepeater_CountMax)
                return;


            PushButtonClick?.Invoke(this, EventArgs.Empty);
            EventRepeater_Count++;

            if (EventRepeater_Count >= EventRepeater_CountMax)
                if (tim_EventRepeater != null)
                    tim_EventRepeater.Stop();
            }

        private void this_Click(object sender, EventArgs e)
            {
            if (Locked)
                return;

            if (EventRepeater_Count >= EventRepeater_CountMax)
                return;

            PushButtonClick?.Invoke(this, EventArgs.Empty);
            }
        #endregion Mouse Response

        private void this_Disposed(object sender, EventArgs e)
            {
            // Disposes the timer so no tick fires after the control is gone.
            this.PushButtonEventRepeaterStop();
            }

        private void ButtonWinCtrl_LabelLocationRequired(object sender, LocationEventArgs args)
            {
            args.Location = this.LabelLocationOppositeToImageHorizontally;
            }
        }
    }
