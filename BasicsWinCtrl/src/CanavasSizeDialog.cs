/*
 * Shows a canvas-enlargement dialog in which an image of fixed pixel size is surrounded by
 * padding, and the padded size is shown in pixels, in length units and as a stretch factor. Every
 * edit reduces to a current pixel size plus a Padding. Target sizes and stretch factors are turned
 * into padding by BitmapCanvasPaddingNew, the padding control passes its value directly, and the
 * alignment menu moves the padding while keeping the target size. Each path ends in Assign, which
 * rewrites every field from that size and padding. A re-entry flag in Assign and in both layout
 * routines stops field and size events from recursing. Static fields carry the resolution and
 * padding from Apply or OK to dialogs created later.
 */
using Basics;
using Numerics;
using Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    internal class CanavasSizeDialog : InputDialog
    {
        /// <summary>
        /// Shared by all instances and read when each new dialog initialises ResolutionFrom_.
        /// AssignClone updates it when Apply or OK is clicked.
        /// </summary>
        static PointF ResolutionFromLastKnown = PointF.Empty;
        private PaddingWinCtrl pd_Padding;
        private ButtonWinCtrl bt_Align;
        private ButtonWinCtrl bt_FillColor;
        private ControlArrayWinCtrl ca_Buttons;
        private BaseControl bc_AlignmentPanel;
        private GroupBoxWinCtrl gb_Alignment;
        /// <summary>
        /// Written by AssignClone together with ResolutionFromLastKnown when Apply or OK is
        /// clicked.
        /// </summary>
        static Padding BitmapCanvasPaddingLastKnown = Padding.Empty;
        private UnitNumberWinCtrl un_SizePixelToX;
        private UnitNumberWinCtrl un_SizePixelToY;
        private UnitNumberWinCtrl un_SizeLengthToX;
        private UnitNumberWinCtrl un_SizeLengthToY;
        private UnitNumberWinCtrl un_SizePixelFromX;
        private UnitNumberWinCtrl un_SizePixelFromY;
        private UnitNumberWinCtrl un_SizeLengthFromX;
        private UnitNumberWinCtrl un_SizeLengthFromY;
        private UnitNumberWinCtrl un_SizePixelStretchX;
        private UnitNumberWinCtrl un_SizePixelStretchY;
        private ControlMatrixWinCtrl cm_Size;
        private GroupBoxWinCtrl gb_Size;

        /// <summary>
        /// Colour the swatch on the fill-colour button starts with.
        /// </summary>
        static Color FillColorDefault = Color.Black;
        /// <summary>
        /// Value ranges given to the unit fields: pixel sizes 1 to 10000, length sizes 0.0001 to
        /// 10, and stretch factors 0.00001 to 100000.
        /// </summary>
        static IRangeScalar ResolutionRangeDefault_dpi = new RangeScalar(1d, 1000d);
        static IRangeScalar SizeRangeDefault_pix = new RangeScalar(1d, 10000d);
        static IRangeScalar SizeRangeDefault_m = new RangeScalar(0.0001, 10d);
        static IRangeScalar StretchRangeDefault = new RangeScalar(0.00001, 100000d);

        public PointF ResolutionFrom { get => ResolutionFrom_; set => ResolutionFrom_ = value; } PointF ResolutionFrom_ = ResolutionFromLastKnown;
        /// <summary>
        /// Target pixel size divided by current pixel size, per axis. For example, a current width
        /// of 200 with a target of 220 gives 1.1. This is float division, so a zero current size
        /// gives infinity or NaN rather than an exception.
        /// </summary>
        public PointF SizePixelStretchFactor { get { SizeF SizePixelFrom = this.SizePixelFrom; SizeF SizePixelTo = this.SizePixelTo; return new PointF(SizePixelTo.Width / SizePixelFrom.Width, SizePixelTo.Height / SizePixelFrom.Height); } }
        /// <summary>
        /// Same ratio as SizePixelStretchFactor, but taken from the length fields rather than from
        /// the current size plus padding.
        /// </summary>
        public PointF SizeLengthStretchFactor { get { SizeF SizeLengthFrom = this.SizeLengthFrom; SizeF SizeLengthTo = this.SizeLengthTo; return new PointF(SizeLengthTo.Width / SizeLengthFrom.Width, SizeLengthTo.Height / SizeLengthFrom.Height); } }
        private BaseControl bc_Panel;

        public SizeF SizePixelFrom
        {
            get
            {
                // The current-size fields are read-only, so only Assign sets the values returned
                // here.
                return new SizeF(un_SizePixelFromX.Value.ToFloat(), un_SizePixelFromY.Value.ToFloat());
            }
        }

        public SizeF SizeLengthFrom
        {
            get
            {
                return new SizeF(un_SizeLengthFromX.Value.ToFloat(), un_SizeLengthFromY.Value.ToFloat());
            }
        }

        public SizeF SizePixelTo
        {
            get
            {
                // Derived from the current size plus the stored padding rather than read from the
                // target pixel fields. It therefore matches what Assign last displayed only as
                // long as the padding has not changed since.
                SizeF SizePixelFrom = this.SizePixelFrom;
                Padding BitmapCanvasPadding = this.BitmapCanvasPadding;
                return new SizeF(SizePixelFrom.Width + BitmapCanvasPadding.Horizontal, SizePixelFrom.Height + BitmapCanvasPadding.Vertical);
            }
        }

        public SizeF SizeLengthTo
        {
            get
            {
                return new SizeF(un_SizeLengthToX.Value.ToFloat(), un_SizeLengthToY.Value.ToFloat());
            }
        }

        /// <summary>
        /// Every value is passed through MinLimit(0) before it is stored, so padding computed from
        /// a target smaller than the current size is limited here.
        /// </summary>
        public Padding BitmapCanvasPadding { get => BitmapCanvasPadding_; private set { value = value.MinLimit(0); BitmapCanvasPadding_ = value; } } Padding BitmapCanvasPadding_;

        public Color FillColor
        {
            get => FillColor_;
            set
            {
                // Compared by ARGB value, so a named colour and an unnamed colour with the same
                // channels count as equal and add no history entry.
                if (FillColor_.ToArgb() == value.ToArgb()) return;
                FillColor_ = value;
                this.FillColorHistory.Add(this.FillColor_);
                this.UpdateButtons();
            }
        }
        Color FillColor_ = FillColorDefault;

        static Color[] FillColorHistoryDefault = new Color[] { Color.Black, Color.White, Color.Gray, Color.Red, Color.Blue, Color.Green, Color.Yellow };
        /// <summary>
        /// Holds at most 12 colours and starts with the seven defaults. Each distinct colour
        /// assigned through FillColor is added, and the colour menu lists the whole history.
        /// </summary>
        HistoryBuffer<Color> FillColorHistory = new HistoryBuffer<Color> { Objects = FillColorHistoryDefault, LengthMax = 12 };

        /// <summary>
        /// Keeps whatever padding is stored at the moment, which is 10 on each side after
        /// construction unless it has been changed since.
        /// </summary>
        public void Assign(Size SizeFrom) => this.Assign(SizeFrom, BitmapCanvasPadding);

        /// <summary>
        /// Setting the unit fields or the padding control may raise their change events.
        /// pd_Padding_ValueChanged calls Assign, so this flag makes such nested calls return at
        /// once.
        /// </summary>
        bool AssignActive = false;
        public void Assign(Size SizeFrom, Padding BitmapCanvasPadding)
        {
            if (AssignActive) return;
            AssignActive = true; try
            {
                // Records the arguments for ResetValues. These fields are overwritten on every
                // Assign call, so they always hold the most recent call's size and padding.
                this.BitmapCanvasPaddingOrg = BitmapCanvasPadding;
                this.BitmapCanvasPadding = BitmapCanvasPadding;
                // Reads the stored padding back so the fields below show the value after
                // MinLimit(0), not the raw argument.
                BitmapCanvasPadding = this.BitmapCanvasPadding;
                this.SizeFromOrg = SizeFrom;
                PointF ResolutionFrom = this.ResolutionFrom.Clone();
                // The target is the current size grown by the padding. For example, 200x100 with
                // 10 on every side gives 220x120.
                Size SizeTo = SizeFrom.Inflate(BitmapCanvasPadding);

                this.pd_Padding.Value = BitmapCanvasPadding;

                this.un_SizePixelFromX.Value = SizeFrom.Width;
                this.un_SizePixelFromY.Value = SizeFrom.Height;
                // Length fields are derived from pixel sizes using ResolutionFrom, so both the
                // current and target lengths follow any change in resolution.
                this.un_SizeLengthFromX.Value = SizeFrom.ToLength(ResolutionFrom).Width;
                this.un_SizeLengthFromY.Value = SizeFrom.ToLength(ResolutionFrom).Height;
                this.un_SizePixelToX.Value = SizeTo.Width;
                this.un_SizePixelToY.Value = SizeTo.Height;
                this.un_SizeLengthToX.Value = SizeTo.ToLength(ResolutionFrom).Width;
                this.un_SizeLengthToY.Value = SizeTo.ToLength(ResolutionFrom).Height;
                // Stretch factors use double division. In the 200 to 220 example, X becomes 1.1.
                this.un_SizePixelStretchX.Value = (double)SizeTo.Width / SizeFrom.Width;
                this.un_SizePixelStretchY.Value = (double)SizeTo.Height / SizeFrom.Height;
            }
            catch (Exception ex) { this.bc_Panel.ExceptionRequest(this.GetType().Name + $"Exception assigning padding = {BitmapCanvasPadding.ToString()} to extend size = {SizeFrom.ToString()}.", ex); }
            finally { AssignActive = false; }
        }

        /// <summary>
        /// Re-runs Assign with the size and padding recorded by the latest Assign call.
        /// </summary>
        public void ResetValues() => Assign(this.SizeFromOrg, this.BitmapCanvasPaddingOrg);

        public CanavasSizeDialog() : base(new BaseControl())
        {
            // The current-size fields are read-only so users cannot edit them; only the target
            // pixel, target length and stretch fields raise ValueEntered for editing.
            this.un_SizePixelFromX = new UnitNumberWinCtrl() { UnitId = UnitId.PixelLocation, ValueIsDifferential = true, LabelText = "current width", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_pix, ReadOnly = true };
            this.un_SizePixelFromY = new UnitNumberWinCtrl() { UnitId = UnitId.PixelLocation, ValueIsDifferential = true, LabelText = "current height", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_pix, ReadOnly = true };
            this.un_SizePixelToX = new UnitNumberWinCtrl() { UnitId = UnitId.PixelLocation, ValueIsDifferential = true, LabelText = "target width", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_pix };
            this.un_SizePixelToY = new UnitNumberWinCtrl() { UnitId = UnitId.PixelLocation, ValueIsDifferential = true, LabelText = "target height", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_pix };
            this.un_SizeLengthFromX = new UnitNumberWinCtrl() { UnitId = UnitId.Length, ValueIsDifferential = true, LabelText = "current width", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_m, ReadOnly = true };
            this.un_SizeLengthFromY = new UnitNumberWinCtrl() { UnitId = UnitId.Length, ValueIsDifferential = true, LabelText = "current height", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_m, ReadOnly = true };
            this.un_SizeLengthToX = new UnitNumberWinCtrl() { UnitId = UnitId.Length, ValueIsDifferential = true, LabelText = "target width", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_m };
            this.un_SizeLengthToY = new UnitNumberWinCtrl() { UnitId = UnitId.Length, ValueIsDifferential = true, LabelText = "target height", SizeAutoAdapt = true, ValueRange = SizeRangeDefault_m };
            this.un_SizePixelStretchX = new UnitNumberWinCtrl() { UnitId = UnitId.RelativeLength, LabelText = "target width", SizeAutoAdapt = true, ValueRange = StretchRangeDefault};
            this.un_SizePixelStretchY = new UnitNumberWinCtrl() { UnitId = UnitId.RelativeLength, LabelText = "target height", SizeAutoAdapt = true, ValueRange = StretchRangeDefault};
            // Two controls per row give X and Y pairs. The rows are target pixels, target length,
            // stretch, current pixels and current length.
            this.cm_Size = new ControlMatrixWinCtrl()
            {
                ClientControlFlowOrientation = Orientation.Horizontal,
                ClientControlsPerRow = 2,
                SizeAutoAdapt = true,
                ClientControlAdjustSize = true,
                ClientControls = new Control[]
                    {
                        un_SizePixelToX,   un_SizePixelToY,
                        un_SizeLengthToX,  un_SizeLengthToY,
                        un_SizePixelStretchX,  un_SizePixelStretchY,
                        un_SizePixelFromX, un_SizePixelFromY, 
                        un_SizeLengthFromX, un_SizeLengthFromY
                    }
            };
            this.gb_Size = new GroupBoxWinCtrl(cm_Size, "Size") { SizeAutoAdapt = true };
            // Each padding side is limited to 800 by the control.
            this.pd_Padding = new PaddingWinCtrl() { SizeAutoAdapt = true, ValueMaximum = new Padding(800) };
            this.bt_Align = new ButtonWinCtrl(Icons.PreDef.MoveHorizontalVertical) 
            { 
                ImagePadding = BaseControl.ButtonImagePadding, 
                ImageAlignment = ContentAlignment.MiddleLeft,
                Label = "Alignment", 
                ToolTip_Caption = "Align image on canvas.",
                PushButtonMode = true,
                HideFrame = false,
            };
            this.bt_FillColor = new ButtonWinCtrl
            { 
                ImagePadding = BaseControl.ButtonImagePadding,
                ImageAlignment = ContentAlignment.MiddleLeft,
                Label = "Fill color", 
                ToolTip_Caption = "Color to fill added padding with.",
                PushButtonMode = false,
                HideFrame = false,
            };
            this.ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal, new Control[] { this.bt_Align, this.bt_FillColor }) { SizeAutoAdapt = true };
            this.bc_AlignmentPanel = new BaseControl { SizeAutoAdapt = true };
            this.bc_AlignmentPanel.Controls_Add(this.pd_Padding);
            this.bc_AlignmentPanel.Controls_Add(this.ca_Buttons);
            this.gb_Alignment = new GroupBoxWinCtrl(this.bc_AlignmentPanel, "Padding") { SizeAutoAdapt = true };

            // Starts with zero padding so the first layout pass sees a defined value. The default
            // of 10 is applied at the end of the constructor.
            this.BitmapCanvasPadding = new Padding(0);

            // Puts the size and padding group boxes into the InputDialog's client panel. The
            // layout handlers below stack the two boxes vertically.
            this.bc_Panel = this.InputWinCtrl.ClientControl as BaseControl;
            this.bc_Panel.SizeAutoAdapt = true;
            this.bc_Panel.Controls_AddRange(new Control[] { this.gb_Size, this.gb_Alignment });
            this.InputWinCtrl.ButtonApply_Visisble = true;
            this.InputWinCtrl.ButtonReset_Visisble = true;
            this.Text = "Image Canvas Sizing";
            // Lays out the panel once before it is measured, because the window height below
            // depends on bc_Panel.Height.
            bc_Panel_UpdateControl();
            // Each dialog button's SizeDefault receives the result from the previous button,
            // starting from OK.
            Size ButtonSizePlain = InputWinCtrl.ButtonReset.SizeDefault(InputWinCtrl.ButtonApply.SizeDefault(InputWinCtrl.ButtonCancel.SizeDefault(InputWinCtrl.ButtonOK.SizeDefault())));
            // Width is the larger of 2.3 times the widest label among the matrix's unit fields and
            // 4.5 button widths plus spacing. Height is the panel height plus one button row and
            // two vertical gaps.
            this.Size = SizeFromClientSize(new Size(Math.Max(2.3f * (~this.cm_Size.ClientControls).Convert(cx => cx is UnitNumberWinCtrl ? (cx as UnitNumberWinCtrl).BaseControlLabelled.LabelTextSize.Width : 0).Max(), 4.5f * (ButtonSizePlain.Width + InputWinCtrl.dX)).ToIntMax(), this.bc_Panel.Height + ButtonSizePlain.Height + 2 * InputWinCtrl.dY));

            // The menus are created empty, and their Opening handlers rebuild the items each time
            // so they reflect the current sizes and colour history.
            this.bt_Align.ContextMenuStrip = BaseControl.ContextMenuStripNew(new CancelEventHandler(bt_Align_ContextMenuStrip_Opening));
            this.bt_FillColor.ContextMenuStrip = BaseControl.ContextMenuStripNew(new CancelEventHandler(bt_FillColor_ContextMenuStrip_Opening));

            // Saves this dialog's resolution and padding in the statics, so a dialog created later
            // starts from them.
            void AssignClone(object ss, EventArgs ee) 
            {
                ResolutionFromLastKnown = this.ResolutionFrom;
                BitmapCanvasPaddingLastKnown = this.BitmapCanvasPadding; 
            }
            this.InputWinCtrl.ButtonApply_Click += AssignClone;
            this.InputWinCtrl.ButtonOK_Click += AssignClone;

            // A left click opens the same context menu as a right click, shown just offset from
            // the mouse pointer.
            this.bt_Align.Click += (ss1, ee1) => bt_Align.ContextMenuStrip.Show(Control.MousePosition.Add(BaseControl.ContextMenuStripOffset));
            this.bt_FillColor.Click += (ss1, ee1) => bt_FillColor.ContextMenuStrip.Show(Control.MousePosition.Add(BaseControl.ContextMenuStripOffset));
            // Both layout routines run on load and on every resize. Each routine sets child sizes
            // that can raise SizeChanged again, which is why each has its own re-entry flag.
            this.bc_Panel.Load += bc_Panel_UpdateControl;
            this.bc_Panel.SizeChanged += bc_Panel_UpdateControl;
            this.bc_AlignmentPanel.Load += bc_AlignmentPanel_UpdateControl;
            this.bc_AlignmentPanel.SizeChanged += bc_AlignmentPanel_UpdateControl;
            // The target pixel, target length and stretch fields each have their own handler. All
            // three end in BitmapCanvasPaddingNew followed by Assign.
            this.un_SizePixelToX.ValueEntered += SizePixelToEntered;
            this.un_SizePixelToY.ValueEntered += SizePixelToEntered;
            this.un_SizeLengthToX.ValueEntered += SizeLengthToEntered;
            this.un_SizeLengthToY.ValueEntered += SizeLengthToEntered;
            this.un_SizePixelStretchX.ValueEntered += SizePixelStretchEntered;
            this.un_SizePixelStretchY.ValueEntered += SizePixelStretchEntered;
            this.pd_Padding.ValueChanged += pd_Padding_ValueChanged;
            UpdateButtons(); 

            // Sets the padding used by Assign(Size), 10 on every side. The fields still show the
            // earlier values until the next Assign.
            this.BitmapCanvasPadding = new Padding(10);
            // Resizes the window to match the panel after the handlers and the default padding are
            // in place.
            this.Size = SizeFromClientSize(this.bc_Panel.Size);
        }

        void UpdateButtons()
        {
            // Pixels within 20 per channel of pure red in the icon are recoloured, so shades close
            // to red also take the fill colour.
            Color ColorTolerance = Color.FromArgb(20, 20, 20);
            this.InvokeSmart((ss1, ee1) => 
            {
                // Rebuilds the button image from a red box icon by replacing its red with
                // FillColor. The FillColor setter calls this so the button always shows the
                // current colour.
                this.bt_FillColor.Image = Icons.PreDef.BackBoxRedPlain.ToBitmap(BaseControl.ComboBoxItemIconSize).ReplaceColor(Color.Red, FillColor, ColorTolerance);
            }); 
       }
        private Size SizeFromOrg;
        private Padding BitmapCanvasPaddingOrg;

        void bc_Panel_UpdateControl() 
        {
            if (this.bc_Panel_UpdateControl_Active) return;
            this.bc_Panel_UpdateControl_Active = true; try
            {
                Rectangle ClientRectangle = this.bc_Panel.ClientRectangle;
                int dX = this.bc_Panel.dX;
                int dY = this.bc_Panel.dY;
                // Each matrix row takes the height of one unit field plus one vertical gap.
                int ControlHeight = this.un_SizePixelFromX.Height + dY;
                // Each matrix cell is at most half the client width, so two cells fit side by
                // side.
                this.cm_Size.ClientControlSizeMax = new Size(ClientRectangle.Width / 2, ControlHeight);
                // The size box is six row pitches high and the padding box four. For example, a
                // field height of 24 and dY of 4 give a row pitch of 32, so the boxes are 192 and
                // 128 high.
                this.gb_Size.Size = new Size(ClientRectangle.Width, 6 * (ControlHeight + dY));
                this.gb_Alignment.Size = new Size(ClientRectangle.Width, 4 * (ControlHeight + dY));
                int LocationY = ClientRectangle.Top;
                gb_Size.Location = new Point(ClientRectangle.Left, LocationY); LocationY = this.gb_Size.Bottom + dY;
                this.gb_Alignment.Location = new Point(ClientRectangle.Left, LocationY); LocationY = this.gb_Alignment.Bottom + dY;
                // With HeightAutoAdapt, the panel shrinks or grows to end one gap below the
                // padding box.
                if (this.bc_Panel.HeightAutoAdapt) this.bc_Panel.Height = LocationY;
            }
            finally { this.bc_Panel_UpdateControl_Active = false; }
        } bool bc_Panel_UpdateControl_Active = false;
        void bc_Panel_UpdateControl(object ss, EventArgs ee) => this.bc_Panel_UpdateControl();

        void bc_AlignmentPanel_UpdateControl() 
        {
            if (this.bc_AlignmentPanel_UpdateControl_Active) return;
            this.bc_AlignmentPanel_UpdateControl_Active = true; try
            {
                Rectangle ClientRectangle = this.bc_AlignmentPanel.ClientRectangle;
                int dX = this.bc_AlignmentPanel.dX;
                int dY = this.bc_AlignmentPanel.dY;
                int LocationY = ClientRectangle.Top;
                // The padding control first gets the whole client area. The button row is then
                // placed below its bottom.
                this.pd_Padding.Size = ClientRectangle.Size;
                this.pd_Padding.Location = new Point(ClientRectangle.Left, LocationY);
                LocationY = this.pd_Padding.Bottom + dY;
                // The width expression splits the row into equal parts with dX between them. For
                // example, 300 wide with dX 6 and two buttons gives (306/2) minus 6 = 147. Only
                // the height, the toolbar icon size inflated by the combo-box image padding, sets
                // ca_Buttons.Size.
                Size ButtonSize = new Size((ClientRectangle.Width + dX) / this.ca_Buttons.ClientControls.Length - dX, BaseControl.ToolStripBarIconSize.ToSize().Inflate(BaseControl.ComboBoxImagePadding).Height);
                this.ca_Buttons.Size = new Size(ClientRectangle.Width, ButtonSize.Height);
                this.ca_Buttons.Location = new Point(ClientRectangle.Left, LocationY);
                LocationY = this.ca_Buttons.Bottom + dY;
                if (this.bc_AlignmentPanel.HeightAutoAdapt) this.bc_AlignmentPanel.Height = LocationY;
            }
            finally { this.bc_AlignmentPanel_UpdateControl_Active = false; }
        } bool bc_AlignmentPanel_UpdateControl_Active = false;
        void bc_AlignmentPanel_UpdateControl(object ss, EventArgs ee) => this.bc_AlignmentPanel_UpdateControl();

        /// <summary>
        /// Turns a requested target size into padding for the given current size. Each axis whose
        /// padding total already matches is left unchanged, so an edit that affects only one axis
        /// keeps the other axis's split.
        /// </summary>
        Padding BitmapCanvasPaddingNew(Size SizeFrom, Size SizeTo) 
        {
            Padding BitmapCanvasPadding = this.BitmapCanvasPadding;
            int Horizontal = SizeTo.Width - SizeFrom.Width;
            int Vertical = SizeTo.Height - SizeFrom.Height;

            if (BitmapCanvasPadding.Horizontal != Horizontal)
            {
                // Splits the new horizontal padding in the same left/right ratio as before.
                // Example: padding left 10, right 30 (total 40), new total 80 gives left 10*80/40
                // = 20 and right 60. Integer division rounds left down and gives the remainder to
                // the right, so the sum always equals the target. A current total of zero splits
                // the new padding evenly.
                int Left = BitmapCanvasPadding.Horizontal == 0 ? Horizontal / 2 : BitmapCanvasPadding.Left * Horizontal / BitmapCanvasPadding.Horizontal;
                BitmapCanvasPadding = new Padding(Left, BitmapCanvasPadding.Top, Horizontal - Left, BitmapCanvasPadding.Bottom);
            }

            if (BitmapCanvasPadding.Vertical != Vertical)
            {
                // Same proportional split for top and bottom. For example, top 0 and bottom 0 with
                // a new total of 21 gives top 10 and bottom 11. A target smaller than the current
                // size gives negative sides, which the BitmapCanvasPadding setter limits.
                int Top = BitmapCanvasPadding.Vertical == 0 ? Vertical / 2 : BitmapCanvasPadding.Top * Vertical / BitmapCanvasPadding.Vertical;
                BitmapCanvasPadding = new Padding(BitmapCanvasPadding.Left, Top, BitmapCanvasPadding.Right, Vertical - Top);
            }

            return BitmapCanvasPadding;
        }

        private void bt_Align_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            // Captures the sizes when the menu opens, so each item uses the sizes shown at that
            // moment rather than those at click time.
            Size SizeFrom = SizePixelFrom.ToSize();
            Size SizeTo = SizePixelTo.ToSize();
            ((ContentAlignment[])Enum.GetValues(typeof(ContentAlignment)))
                .Convert(cax => BaseControl.ToolStripMenuItemNew(cax.ToArrowIcon().ToBitmap(BaseControl.ToolStripMenuItemIconSize), cax.DisplayName().CapitalizeFirst(), (ss, ee) => Assign(SizeFrom, cax.ToPadding(SizeFrom, SizeTo))))
                .AddTo(tsic);
        }

        private void bt_FillColor_ContextMenuStrip_Opening(object sender, CancelEventArgs e) 
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            // Moves the colour selector's sub-items to the top level of this menu. Picking one
            // sets FillColor, which also records it in the history and redraws the button.
            BaseControl.ToolStripMenuItemNew_ColorSelector(string.Empty, this.FillColorHistory.Objects, this.FillColor , (ss, ee) => this.FillColor = (ss as ColorToolStripMenuItem).Color).DropDownItems.RemoveAll().Iterate(tsix => tsic.Add(tsix)); 
            tsic.SeparatorAdd(); 
            // A colour chosen in the dialog goes through the FillColor setter, just like a history
            // pick.
            tsic.Add(BaseControl.ToolStripMenuItemNew_ColorDialog("Pick new color", this.FillColorHistory.Objects, this.FillColor, (ss, ee) => this.FillColor = ee.Color));
        }

        void SizePixelToEntered(object ss, EventArgs ee) 
        {
            Size SizeFrom = SizePixelFrom.ToSize();
            // The target comes straight from the target pixel fields, rounded by ToInt.
            Size SizeTo = new Size(un_SizePixelToX.Value.ToInt(), un_SizePixelToY.Value.ToInt());
            this.Assign(SizePixelFrom.ToSize(), this.BitmapCanvasPaddingNew(SizeFrom, SizeTo));
        }
        void SizeLengthToEntered(object ss, EventArgs ee)
        {
            Size SizeFrom = this.SizePixelFrom.ToSize();
            SizeF SizeLengthTo = new SizeF(un_SizeLengthToX.Value.ToFloat(), un_SizeLengthToY.Value.ToFloat());
            // The length target is converted to pixels at ResolutionFrom. It is then taken
            // together with the current size through Max, so this path does not make the target
            // smaller than the current size.
            Size SizeTo = SizeLengthTo.ToPixelFromLength(ResolutionFrom).ToSize().Max(SizeFrom);
            this.Assign(SizeFrom, this.BitmapCanvasPaddingNew(SizeFrom, SizeTo));
        }
        void SizePixelStretchEntered(object ss, EventArgs ee)
        {
            Size SizeFrom = this.SizePixelFrom.ToSize();
            // Each factor multiplies the current size and is then rounded. For example, width 200
            // with factor 1.5 gives a target of 300 and 100 pixels of horizontal padding.
            Size SizeTo = new Size((un_SizePixelStretchX.Value * SizeFrom.Width).ToInt(), (un_SizePixelStretchY.Value * SizeFrom.Height).ToInt());
            this.Assign(SizeFrom, this.BitmapCanvasPaddingNew(SizeFrom, SizeTo));
        }
        /// <summary>
        /// Passes the control's padding directly to Assign. Values that Assign writes back into
        /// pd_Padding return here, but the AssignActive flag stops that nested call.
        /// </summary>
        void pd_Padding_ValueChanged(object sender, EventArgs e) => Assign(this.SizePixelFrom.ToSize(), this.pd_Padding.Value);
    }
}
