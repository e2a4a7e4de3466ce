/*
 * Lays out an array of client controls in a single column or row inside this container. Each
 * property setter stores its value, reruns UpdateControl and raises its change event, and
 * UpdateControl also runs on SizeChanged and Load. Client sizes come from a fixed
 * ControlsPreferredSize, from even division of the available length, or, when both even-sizing
 * flags are on, from each client's preferred width/height aspect ratio. ClientControlFirstVisible
 * and ClientControlsVisibleMax pick a window of visible clients, and the container then either
 * scrolls or resizes itself to the content according to SizeAutoAdapt, WidthAutoAdapt or
 * HeightAutoAdapt.
 */
using Basics;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;


namespace BasicsWinCtrl
{
    public class ControlArrayWinCtrl : BaseControl
    {
        /// <summary>
        /// When true, the dX and dY overrides below ignore assignments and keep the current
        /// spacing.
        /// </summary>
        public bool dXYconst = false;
        public ControlArrayWinCtrl()
        {
            // Layout depends on the container's size, so it is redone whenever the size changes
            // and once on Load.
            SizeChanged += UpdateControl; Load += UpdateControl; DoubleBuffered = true;
        }
        public ControlArrayWinCtrl(params Control[] ClientControls)
            : this()
        {
            // SizeAutoAdapt is turned on before the clients are assigned, so the first layout
            // sizes the container to fit them.
            SizeAutoAdapt = true;
            this.ClientControls = ClientControls;
        }
        public ControlArrayWinCtrl(Orientation Orientation, params Control[] ClientControls)
            : this(ClientControls)
        {
            // Assigns the field directly, so no layout or OrientationChanged event happens here.
            // The chained constructor has already laid out with the default vertical orientation,
            // and the next SizeChanged or Load uses this one.
            Orientation_ = Orientation;
        }

        Control[] ClientControls_;
        /// <summary>
        /// Holds a preferred width/height ratio per client, cycled by index modulo its length. When
        /// LengthSafe() reports no entries, each client's own AspectRatioPreferred() is used
        /// instead.
        /// </summary>
        float[] ClientControlsAspectRatioPreferred_;

        /// <summary>Width/Height</summary>
        public float[] ClientControlsAspectRatioPreferred
        {
            get { return ClientControlsAspectRatioPreferred_; }
            set
            {
                // The arrays are compared by reference, so editing the same array in place and
                // assigning it again does not relayout.
                if (ClientControlsAspectRatioPreferred_ == value) return;
                ClientControlsAspectRatioPreferred_ = value;
                UpdateControl();
                if (ClientControlsAspectRatioPreferredChanged != null) ClientControlsAspectRatioPreferredChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClientControlsAspectRatioPreferredChanged;

        public Control[] ClientControls
        {
            get { return ClientControls_; }
            set
            {
                // Null is stored as an empty array, so ClientControls_ is never null after the
                // first assignment. The old clients are removed before the new ones are added.
                if (value == null) value = new Control[0];
                if (ClientControls_ != null)
                {
                    for (int C = 0; C < ClientControls_.Length; C++)
                        Controls_Remove(ClientControls_[C]);
                }
                ClientControls_ = value;
                if (ClientControls_ != null)
                {
                    for (int C = 0; C < ClientControls_.Length; C++)
                        Controls_Add(ClientControls_[C]);
                }
                UpdateControl();
                if (ClientControlsChanged != null) ClientControlsChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ClientControlsChanged;

        int ClientControlFirstVisible_ = 0;
        /// <summary>
        /// Defaults to int.MaxValue, so every client is in the visible window until
        /// ClientControlsVisible narrows it.
        /// </summary>
        int ClientControlsVisibleMax_ = int.MaxValue;
        /// <summary>ClientControlFirstVisible and ClientControlsVisibleMax</summary>
        public int ClientControlFirstVisible { get { return ClientControlFirstVisible_; } }
        public int ClientControlsVisibleMax { get { return ClientControlsVisibleMax_; } }
        public void ClientControlsVisible(int ClientControlFirstVisible, int ClientControlsVisibleMax)
        {
            // Negative arguments are raised to 0. The values are not clamped against the client
            // count here; UpdateControl applies that clamp at layout time.
            ClientControlFirstVisible = ClientControlFirstVisible.Max(0);
            ClientControlsVisibleMax = ClientControlsVisibleMax.Max(0);
            bool ClientControlFirstVisible_Changed = ClientControlFirstVisible_ != ClientControlFirstVisible,
                ClientControlsVisibleMax_Changed = ClientControlsVisibleMax_ != ClientControlsVisibleMax;
            if (!ClientControlFirstVisible_Changed && !ClientControlsVisibleMax_Changed) return;
            ClientControlFirstVisible_ = ClientControlFirstVisible;
            ClientControlsVisibleMax_ = ClientControlsVisibleMax;
            UpdateControl();
            if (ClientControlsVisibleChanged != null) ClientControlsVisibleChanged(this, EventArgs.Empty);
            // ClientControlsVisibleChanged fires when either value changed, but
            // ClientControlFirstVisibleChanged fires only when the first index changed.
            if (ClientControlFirstVisible_Changed && ClientControlFirstVisibleChanged != null) ClientControlFirstVisibleChanged(this, EventArgs.Empty);
        }
        public event EventHandler ClientControlsVisibleChanged;
        public event EventHandler ClientControlFirstVisibleChanged;


        public static Orientation OrientationDefault = Orientation.Vertical;
        Orientation Orientation_ = Orientation.Vertical;
        public Orientation Orientation
        {
            get { return Orientation_; }
            set
            {
                if (Orientation_ == value) return;
                Orientation_ = value;
                InvokeSmart(new EventHandler(UpdateControl));
                if (OrientationChanged != null) OrientationChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler OrientationChanged;

        ContentAlignment ControlAlignment_ = ContentAlignment.TopLeft;
        public ContentAlignment ControlAlignment
        {
            get { return ControlAlignment_; }
            set
            {
                if (ControlAlignment_ == value) return;
                ControlAlignment_ = value;
                InvokeSmart(new EventHandler(UpdateControl));
                if (ControlAlignmentChanged != null) ControlAlignmentChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ControlAlignmentChanged;

        /// <summary>
        /// A negative dimension means no fixed size, and UpdateControl then divides the available
        /// length among the visible clients.
        /// </summary>
        Size ControlsPreferredSize_ = new Size(-1, -1);
        public Size ControlsPreferredSize
        {
            get { return ControlsPreferredSize_; }
            set
            {
                if (ControlsPreferredSize_.Height == value.Height && ControlsPreferredSize_.Width == value.Width) return;
                ControlsPreferredSize_ = value;
                UpdateControl();
                if (ControlsPreferredSizeChanged != null) ControlsPreferredSizeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ControlsPreferredSizeChanged;

        bool ControlsEvenlySized_ = false;
        public bool ControlsEvenlySized
        {
            get { return ControlsEvenlySized_; }
            set
            {
                if (ControlsEvenlySized_ == value) return;
                ControlsEvenlySized_ = value;
                UpdateControl();
                if (ControlsEvenlySizedChanged != null) ControlsEvenlySizedChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ControlsEvenlySizedChanged;

        bool ControlsEvenlySizedWithPreferredAspectRatio_ = true;
        public bool ControlsEvenlySizedWithPreferredAspectRatio
        {
            get { return ControlsEvenlySizedWithPreferredAspectRatio_; }
            set
            {
                if (ControlsEvenlySizedWithPreferredAspectRatio_ == value) return;
                ControlsEvenlySizedWithPreferredAspectRatio_ = value;
                // Enabling aspect-ratio sizing also forces ControlsEvenlySized on. If that value
                // changes, its setter has already relaid out, so UpdateControl runs here only when
                // it did not change. Disabling aspect-ratio sizing leaves ControlsEvenlySized as
                // it is.
                bool _ControlsEvenlySized = ControlsEvenlySized;
                ControlsEvenlySized = ControlsEvenlySized || ControlsEvenlySizedWithPreferredAspectRatio;
                if (_ControlsEvenlySized == ControlsEvenlySized) UpdateControl();
                if (ControlsEvenlySizedWithPreferredAspectRatioChanged != null) ControlsEvenlySizedWithPreferredAspectRatioChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ControlsEvenlySizedWithPreferredAspectRatioChanged;


        // Update Control

        private bool UpdateControlActive = false;// to avoid recursion
        /// <summary>
        /// Setting Size, ClientSize, Width or Height inside this method raises SizeChanged, which
        /// calls back here, and UpdateControlActive turns that reentry into a no-op. The method
        /// also returns early before the first ClientControls assignment, while the array is still
        /// null.
        /// </summary>
        private void UpdateControl()
        {
            if (UpdateControlActive || ClientControls_ == null) return;
            lock (this)
            {
                UpdateControlActive = true;
                SuspendLayout();
                // Layout errors are passed to ExceptionRequest with the type name and are not
                // rethrown. The finally block always resumes layout and clears the reentry flag.
                try
                {
                    // With no clients, the container collapses to zero in the dimension chosen by
                    // its auto-adapt mode.
                    if (ClientControls_.IsNullOrEmpty())
                    {
                        if (SizeAutoAdapt) ClientSize = Size.Empty;
                        else if (WidthAutoAdapt) this.Width = 0;
                        else if (HeightAutoAdapt) this.Height = 0;
                    }
                    else
                    {
                        // Clamps the visible window to the array. With 5 clients, VisibleMax_ 2
                        // and FirstVisible_ 10, this gives VisibleMax = 2, FirstVisible = min(10,
                        // 5-2) = 3 and LastPlusOne = 5, so the window is pulled back to end at the
                        // last client. With the default int.MaxValue, it gives VisibleMax = 5 and
                        // FirstVisible = 0.
                        int ClientControlsVisibleMax = ClientControlsVisibleMax_.Min(ClientControls_.Length),
                            ClientControlFirstVisible = ClientControlFirstVisible_.Min(ClientControls_.Length - ClientControlsVisibleMax),
                            ClientControlsVisibleLastPlusOne = ClientControlsVisibleMax + ClientControlFirstVisible;
                        // Aspect-ratio sizing applies only when even sizing is also on.
                        bool ControlsEvenlySizedWithPreferredAspectRatio = this.ControlsEvenlySizedWithPreferredAspectRatio && ControlsEvenlySized;
                        // This point is one pixel past this control's own Right and Bottom.
                        // Clients before the window are parked there so they sit beyond the
                        // laid-out area.
                        Point CenterLocation = new Point(Right + 1, Bottom + 1);
                        int ClientControlFirstLocatedPlusOne = 0;
                        // Without AutoScroll, the loops below start at the first visible client
                        // and place it at offset 0. With AutoScroll, every client is laid out from
                        // index 0 and the scroll position is reset instead.
                        if (!AutoScroll)// locate some clientlayout not visible
                        {
                            for (int C = 0; C < ClientControlFirstVisible; C++)
                                ClientControls_[C].Location = CenterLocation;
                            ClientControlFirstLocatedPlusOne = ClientControlFirstVisible;
                        }
                        
                        switch (Orientation_)
                        {
                            case Orientation.Vertical:

                                // compute Heights of ClientControlsVisible
                                if (AutoScroll) VerticalScroll.Value = 0;
                                int Width = 0;// accumulate width, conpute minimum width of container at first
                                int HeightVisible = ControlsPreferredSize.Height;
                                float HeightSum = HeightVisible;
                                if (HeightVisible < 0 ||// otherwise fixed Height
                                    ControlsEvenlySized)// otherwise maximal possible height for all 
                                {
                                    // Gives each visible client an even share of the outer height.
                                    // With Size.Height 320, dY 10 and 3 visible clients, (320 -
                                    // 20) / 3 = 100. Max(1) avoids dividing by zero when nothing
                                    // is visible.
                                    HeightVisible = (Size.Height - dY * (ClientControlsVisibleMax - 1)) / ClientControlsVisibleMax.Max(1);
                                    // Sums 1/aspect over the visible window, indexing the ratio
                                    // array by position within that window.
                                    float RatioSpanSum = ClientControls_.Section(ClientControlFirstVisible, ClientControlsVisibleMax).Convert(
                                        (cx, ix) => 1 / (ClientControlsAspectRatioPreferred.LengthSafe() > 0 ?
                                        ClientControlsAspectRatioPreferred[ix % ClientControlsAspectRatioPreferred.Length] :
                                        cx.AspectRatioPreferred())).ToSum();
                                    // Each client's height is HeightSum / aspect, so the visible
                                    // heights add up to the available length. With 300 available
                                    // and aspects 2 and 1, the sum is 0.5 + 1 = 1.5, HeightSum =
                                    // 200, and the heights are 100 and 200.
                                    HeightSum = (Size.Height - dY * (ClientControlsVisibleMax - 1)) / RatioSpanSum;
                                }
                                Size ControlSize = new Size(ClientSize.Width, HeightVisible);
                                int RightFirstVisibleControl = 0;
                                // Every client from the first located one to the end is sized and
                                // stacked, including those after the visible window.
                                for (int C = ClientControlFirstLocatedPlusOne; C < ClientControls_.Length; C++)
                                {
                                    // The height is converted to int and kept at least 1 pixel.
                                    if (ControlsEvenlySizedWithPreferredAspectRatio)
                                        ControlSize = new Size(ClientSize.Width,
                                            (HeightSum / (ClientControlsAspectRatioPreferred.LengthSafe() > 0 ?
                                            ClientControlsAspectRatioPreferred[C % ClientControlsAspectRatioPreferred.Length] :
                                            ClientControls_[C].AspectRatioPreferred())).ToInt().Max(1));
                                    ClientControls_[C].Size = ControlSize;
                                    // Builds the slot for this client, starting at the running
                                    // vertical offset.
                                    Rectangle ClientRectangle = new Rectangle(new Point(0, RightFirstVisibleControl), ControlSize);// distribute height
                                    // With SizeAutoAdapt, each client sits at its slot's top-left;
                                    // otherwise it is placed within the slot according to
                                    // ControlAlignment.
                                    if (SizeAutoAdapt)// set sizes of Clients equivalent to own sizes
                                        ClientControls_[C].Location = ClientRectangle.TopLeft();
                                    else// align Control
                                        ClientControls_[C].Location = ClientRectangle.Point(ControlAlignment).ToRectangle(ClientControls_[C].Size, ControlAlignment).TopLeft();
                                    Width = Math.Max(Width, ClientControls_[C].Width);
                                    // With even sizing, the offset advances by the slot height
                                    // plus dY. Otherwise the next client starts dY below this
                                    // client's actual Bottom, which reflects any size the client
                                    // chose for itself.
                                    if (ControlsEvenlySized) RightFirstVisibleControl += dY + ControlSize.Height;
                                    else RightFirstVisibleControl = dY + ClientControls_[C].Bottom;
                                }

                                // apply Width to Container or set AutoScrollMargin
                                if (AutoScroll)
                                {
                                    // The scroll margin setting depends on whether the last
                                    // visible client reaches below the client area.
                                    if (ClientControlsVisibleMax > 0)
                                        if (ClientControls_[ClientControlsVisibleLastPlusOne - 1].Bottom > this.ClientRectangle.Height)
                                            SetAutoScrollMargin(-1, 0);
                                        else SetAutoScrollMargin(-1, -1);
                                }
                                else
                                {
                                    // The container extends to the bottom of the last visible
                                    // client, so clients after the window may fall outside it.
                                    int Height = ClientControlsVisibleMax > 0 ? ClientControls_[ClientControlsVisibleLastPlusOne - 1].Bottom : 0;
                                    // The width is that of the widest client laid out, including
                                    // clients outside the window.
                                    if (SizeAutoAdapt) Size = new Size(Width, Height);
                                    else if (HeightAutoAdapt) this.Height = Height;
                                    else if (WidthAutoAdapt) this.Width = Width;
                                }

                                break;

                            // Mirrors the vertical case along X with dX, except that ratios are
                            // used directly: width = WidthSum * aspect. With 300 available and
                            // aspects 2 and 1, the sum is 3, WidthSum = 100, and the widths are
                            // 200 and 100.
                            case Orientation.Horizontal:

                                // compute Widths of ClientControlsVisible
                                if (AutoScroll) HorizontalScroll.Value = 0;
                                int Height_ = 0;// accumulate Height, conpute minimum Height of container at first
                                int WidthVisible = ControlsPreferredSize.Width;
                                float WidthSum = WidthVisible;
                                if (WidthVisible < 0 ||// otherwise fixed Width
                                    ControlsEvenlySized)// otherwise maximal possible Width for all 
                                {
                                    WidthVisible = (Size.Width - dX * (ClientControlsVisibleMax - 1)) / ClientControlsVisibleMax.Max(1);
                                    float RatioSpanSum = ClientControls_.Section(ClientControlFirstVisible, ClientControlsVisibleMax).Convert(
                                        (cx, ix) => ClientControlsAspectRatioPreferred.LengthSafe() > 0 ?
                                        ClientControlsAspectRatioPreferred[ix % ClientControlsAspectRatioPreferred.Length] :
                                        cx.AspectRatioPreferred()).ToSum();
                                    WidthSum = (Size.Width - dX * (ClientControlsVisibleMax - 1)) / RatioSpanSum;
                                }
                                ControlSize = new Size(WidthVisible, ClientSize.Height);
                                int BottomFirstVisibleControl = 0;
                                for (int C = ClientControlFirstLocatedPlusOne; C < ClientControls_.Length; C++)
                                {
                                    if (ControlsEvenlySizedWithPreferredAspectRatio)
                                        ControlSize = new Size((WidthSum * (ClientControlsAspectRatioPreferred.LengthSafe() > 0 ?
                                            ClientControlsAspectRatioPreferred[C % ClientControlsAspectRatioPreferred.Length] :
                                            ClientControls_[C].AspectRatioPreferred())).ToInt().Max(1), ClientSize.Height);
                                    ClientControls_[C].Size = ControlSize;
                                    Rectangle ClientRectangle = new Rectangle(new Point(BottomFirstVisibleControl, 0), ControlSize);// distribute Width
                                    if (SizeAutoAdapt)// set Sizes of Clients equivalent to own Sizes
                                        ClientControls_[C].Location = ClientRectangle.TopLeft();
                                    else// align Control
                                        ClientControls_[C].Location = ClientRectangle.Point(ControlAlignment).ToRectangle(
                                            ClientControls_[C].Size, ControlAlignment).TopLeft();
                                    Height_ = Math.Max(Height_, ClientControls_[C].Height);
                                    // With even sizing, the offset advances by the slot width plus
                                    // dX; otherwise it moves to this client's actual Right plus
                                    // dX.
                                    if (ControlsEvenlySized) BottomFirstVisibleControl += dX + ControlSize.Width;
                                    else BottomFirstVisibleControl = dX + ClientControls_[C].Right;
                                }

                                // apply Height to Container or set AutoScrollMargin
                                if (AutoScroll)
                                {
                                    if (ClientControlsVisibleMax > 0)
                                        if (ClientControls_[ClientControlsVisibleLastPlusOne - 1].Right > this.ClientRectangle.Width)
                                            SetAutoScrollMargin(0, -1);
                                        else SetAutoScrollMargin(-1, -1);
                                }
                                else
                                {
                                    // Takes the right edge of the last visible client, or 0 when
                                    // the window is empty. With SizeAutoAdapt this sets
                                    // ClientSize, whereas the vertical case sets Size.
                                    int RightLastVisible = ClientControlsVisibleMax > 0 ? ClientControls_[ClientControlsVisibleLastPlusOne - 1].Right : 0;
                                    if (SizeAutoAdapt) ClientSize = new Size(RightLastVisible, Height_);
                                    else if (WidthAutoAdapt) this.Width = RightLastVisible;
                                    else if (HeightAutoAdapt) this.Height = Height_;
                                }
                                break;
                        }
                    }
                }
                catch (Exception Exception) { ExceptionRequest(GetType().Name + ".UpdateControl: Exception updating controls Size and Location.", Exception); }
                finally { ResumeLayout(); UpdateControlActive = false; }
            }
        }
        /// <summary>
        /// This event-handler form is used for SizeChanged, Load and InvokeSmart.
        /// </summary>
        private void UpdateControl(object s, EventArgs e)
        {
            UpdateControl();
        }

        public override bool AutoScroll
        {
            get
            {
                return base.AutoScroll;
            }
            set
            {
                // Enabling scrolling turns SizeAutoAdapt off, and vertical layouts also reset the
                // scroll margin. No relayout runs here.
                base.AutoScroll = value;
                if (AutoScroll)
                {
                    SizeAutoAdapt = false;
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            break;
                        case Orientation.Vertical:
                            SetAutoScrollMargin(-1, -1);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Ignores assignments while dXYconst is true; the getter is inherited.
        /// </summary>
        public override int dX
        {
            set
            {
                if (dXYconst) return;
                base.dX = value;
            }
        }

        /// <summary>
        /// Applies the same dXYconst lock as dX, for vertical spacing.
        /// </summary>
        public override int dY
        {
            set
            {
                if (dXYconst) return;
                base.dY = value;
            }
        }
    }


}
