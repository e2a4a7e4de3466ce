using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A row of toggle buttons, one per available colour channel, to select up to
    /// ColorChannelMax channels. Selecting one more than allowed drops the one selected first.
    /// The context menu offers the quick selections added by the owner (AddMenuItem_...).
    /// </summary>
    public class ColorChannelSelectorWinCtrl : BaseControl
    {
        #region construction

        public ColorChannelSelectorWinCtrl()
        {
            ca_Buttons = new ControlArrayWinCtrl(Orientation.Horizontal);
            ca_Buttons.dX = 0;
            ca_Buttons.dY = 0;
            Controls_Add(ca_Buttons);
            ContextMenuStrip = ContextMenuStripNew((ss, ee) => { if (ContextMenuStrip_Opening != null) ContextMenuStrip_Opening(ss, ee); });
            SizeChanged += (ss, ee) => UpdateControl();
            UpdateButtons();
        }

        #endregion

        #region properties

        private ColorChannel[] ColorChannelsAvailable_ = ColorsRGB.RGB.ToColorChannels();
        /// <summary>
        /// The channels offered, one button each. Selected channels not offered any more are
        /// dropped.
        /// </summary>
        public ColorChannel[] ColorChannelsAvailable
        {
            get { return ColorChannelsAvailable_; }
            set
            {
                ColorChannelsAvailable_ = value ?? new ColorChannel[0];
                UpdateButtons();
                ColorChannels = ~ColorChannels_;
            }
        }

        private ArrayReadOnlyScalar<ColorChannel> ColorChannels_ = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };
        /// <summary>
        /// The selected channels, in the order they were selected.
        /// </summary>
        public ArrayReadOnlyScalar<ColorChannel> ColorChannels
        {
            get { return ColorChannels_; }
            set
            {
                ColorChannel[] ccs = value == null ? new ColorChannel[0] : (~value).Filter(ccx => Array.IndexOf(ColorChannelsAvailable_, ccx) >= 0).RemoveDoublets();
                if (ccs.Length > ColorChannelMax_) ccs = ccs.Section(ccs.Length - ColorChannelMax_, ColorChannelMax_);
                if (ccs.Length == 0 && !ColorChannelsEmptyAllowed_ && ColorChannelsAvailable_.Length > 0) ccs = new ColorChannel[] { ColorChannelsAvailable_[0] };
                bool changed = !ccs.SequenceEqual(~ColorChannels_);
                ColorChannels_ = ccs;
                UpdateButtonStates();
                if (changed && ColorChannelsChanged != null) ColorChannelsChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ColorChannelsChanged;

        private int ColorChannelMax_ = int.MaxValue;
        /// <summary>
        /// How many channels may be selected at most (at least 1).
        /// </summary>
        public int ColorChannelMax
        {
            get { return ColorChannelMax_; }
            set
            {
                ColorChannelMax_ = Math.Max(1, value);
                ColorChannels = ~ColorChannels_;
            }
        }

        private bool ColorChannelsEmptyAllowed_ = true;
        /// <summary>
        /// Whether no channel may be selected; if not, the first available one is taken.
        /// </summary>
        public bool ColorChannelsEmptyAllowed
        {
            get { return ColorChannelsEmptyAllowed_; }
            set
            {
                ColorChannelsEmptyAllowed_ = value;
                ColorChannels = ~ColorChannels_;
            }
        }

        /// <summary>
        /// Raised when the context menu opens, for the owner to fill it.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;

        #endregion

        #region menu items

        /// <summary>
        /// Adds at pos (clamped) the item that inverts the selection of R, G and B. Returns the
        /// number of items added.
        /// </summary>
        public int AddMenuItem_InvertSelectRGB(ToolStripItemCollection tsic, int pos)
        {
            pos = Math.Max(0, Math.Min(tsic.Count, pos));
            ColorChannel[] rgb = ColorsRGB.RGB.ToColorChannels().Filter(ccx => Array.IndexOf(ColorChannelsAvailable_, ccx) >= 0);
            tsic.Insert(pos, ToolStripMenuItemNew(Resources.Icons.PreDef.ColorConeRGB.ToBitmap(ToolStripMenuItemIconSize), "Invert color channel selection",
                (ss, ee) => ColorChannels = rgb.Filter(ccx => (~ColorChannels_).IndexOf(ccx) < 0), false, rgb.Length > 0));
            return 1;
        }

        /// <summary>
        /// Adds at pos (clamped) one item per available channel that selects only that channel.
        /// Returns the number of items added.
        /// </summary>
        public int AddMenuItem_SingleColorChannelOnly(ToolStripItemCollection tsic, int pos)
        {
            pos = Math.Max(0, Math.Min(tsic.Count, pos));
            int n = 0;
            foreach (ColorChannel ccx in ColorChannelsAvailable_)
            {
                ColorChannel cc = ccx;
                tsic.Insert(pos + n++, ToolStripMenuItemNew(cc.ToIcon().ToBitmap(ToolStripMenuItemIconSize), "Select " + cc.DisplayName() + " channel only",
                    (ss, ee) => ColorChannels = new ColorChannel[] { cc }, ColorChannels_.Length == 1 && ColorChannels_[0] == cc));
            }
            return n;
        }

        #endregion

        #region private

        private ControlArrayWinCtrl ca_Buttons;
        private ButtonWinCtrl[] bt_ColorChannels = new ButtonWinCtrl[0];
        private bool UpdateButtonStatesActive = false;

        private void UpdateButtons()
        {
            bt_ColorChannels.Iterate(btx => btx.StateChanged -= bt_ColorChannel_StateChanged);
            bt_ColorChannels = ColorChannelsAvailable_.Convert(ccx => new ButtonWinCtrl(ccx.ToIcon(), Resources.Icons.PreDef.ColorConeHalfUndefined) { Tag = ccx, ImagePadding = Padding.Empty, ToolTip_Caption = ccx.DisplayName().CapitalizeFirst() + " channel" + "\n" + "Click to select or deselect." });
            bt_ColorChannels.Iterate(btx => btx.StateChanged += bt_ColorChannel_StateChanged);
            ca_Buttons.ClientControls = bt_ColorChannels;
            UpdateButtonStates();
            UpdateControl();
        }

        private void UpdateButtonStates()
        {
            UpdateButtonStatesActive = true;
            try
            {
                bt_ColorChannels.Iterate(btx => btx.State = (~ColorChannels_).IndexOf((ColorChannel)btx.Tag) >= 0);
            }
            finally { UpdateButtonStatesActive = false; }
        }

        private void bt_ColorChannel_StateChanged(object sender, EventArgs e)
        {
            if (UpdateButtonStatesActive) return;
            try
            {
                ButtonWinCtrl bt = sender as ButtonWinCtrl;
                ColorChannel cc = (ColorChannel)bt.Tag;
                ColorChannels = bt.State ? (~ColorChannels_).Filter(ccx => ccx != cc).Append(cc) : (~ColorChannels_).Filter(ccx => ccx != cc);
            }
            catch (Exception ex)
            { ExceptionRequest(GetType().Name + ".bt_ColorChannel_StateChanged: Exception selecting color channel.", ex); }
        }

        private void UpdateControl()
        {
            ca_Buttons.Bounds = ClientRectangle;
        }

        #endregion
    }
}
