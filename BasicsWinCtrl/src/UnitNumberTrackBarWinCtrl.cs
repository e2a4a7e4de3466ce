using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Input of a value [SI] by a number and a track bar over the <see cref="ValueEnvelope"/>, side by side or one above the
    /// other in a splitter.
    /// </summary>
    public class UnitNumberTrackBarWinCtrl : BaseControl
    {
        private UnitNumberWinCtrl un_X;
        private TrackBarWinCtrl tb_X;
        private SplitContainerWinCtrl sc_Splitter;
        private bool Update_Active = false;

        public UnitNumberTrackBarWinCtrl()
        {
            un_X = new UnitNumberWinCtrl() { SizeAutoAdapt = true };
            tb_X = new TrackBarWinCtrl() { Orientation = Orientation.Horizontal };
            sc_Splitter = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.LeftRight, un_X, tb_X) { SplitRatio = 0.5f };
            Controls_Add(sc_Splitter);
            un_X.ValueEntered += (ss, ee) =>
            {
                Value_ = un_X.Value;
                UpdateTrackBar();
                ValueEntered?.Invoke(this, EventArgs.Empty);
            };
            un_X.ContextMenuStrip_Opening += (ss, ee) => ContextMenuStrip_UnitNumber_Opening?.Invoke(ss, ee);
            tb_X.ContextMenuStrip = ContextMenuStripNew((ss, ee) =>
            {
                ((ContextMenuStrip)ss).Items.Clear();
                ContextMenuStrip_Slider_Opening?.Invoke(ss, ee);
                if (((ContextMenuStrip)ss).Items.Count == 0) ee.Cancel = true;
            });
            tb_X.SliderValueChanged += (ss, ee) =>
            {
                if (Update_Active || tb_X.Values.Length == 0) return;
                Value_ = tb_X.Values[0];
                Update_Active = true;
                try { un_X.Value = Value_; }
                finally { Update_Active = false; }
            };
            tb_X.SliderValueChangeFinalized += (ss, ee) => ValueEntered?.Invoke(this, EventArgs.Empty);
            SizeChanged += (ss, ee) => UpdateControl();
            SizeAutoAdaptChanged += (ss, ee) => UpdateControl();
            sc_Splitter.SizeChanged += (ss, ee) => UpdateControl();
            UpdateTrackBar();
        }

        #region Controls

        public UnitNumberWinCtrl UnitNumberWinCtrlX { get { return un_X; } }
        public TrackBarWinCtrl TrackBarWinCtrlX { get { return tb_X; } }
        /// <summary>
        /// Share of the number in the width when number and track bar stand side by side.
        /// </summary>
        public float SplitRatioHorizontal
        {
            get { return sc_Splitter.SplitRatio; }
            set { sc_Splitter.SplitRatio = value; }
        }
        /// <summary>
        /// Arrangement of number (panel 1) and track bar (panel 2).
        /// </summary>
        public SplitContainerWinCtrl.PanelOrientation PanelOrientation
        {
            get { return sc_Splitter.Orientation; }
            set { sc_Splitter.Orientation = value; UpdateControl(); }
        }
        /// <summary>
        /// Axis text of the track bar.
        /// </summary>
        public string TextX { get { return tb_X.Text; } set { tb_X.Text = value; } }
        /// <summary>
        /// If true the track bar shows tick labels.
        /// </summary>
        public bool ShowTickLabel
        {
            get { return tb_X.TickLabelStyle != TickStyle.None; }
            set { tb_X.TickLabelStyle = value ? TickStyle.BottomRight : TickStyle.None; }
        }
        /// <summary>
        /// If true the track bar shows its axis text.
        /// </summary>
        public bool ShowAxisLabel
        {
            get { return tb_X.AxisTextStyle != TickStyle.None; }
            set { tb_X.AxisTextStyle = value ? TickStyle.BottomRight : TickStyle.None; }
        }
        public event CancelEventHandler ContextMenuStrip_UnitNumber_Opening;
        public event CancelEventHandler ContextMenuStrip_Slider_Opening;

        #endregion

        #region Values

        /// <summary>
        /// Unit of the value.
        /// </summary>
        public virtual IUnitId UnitId
        {
            get { return un_X.UnitId; }
            set { un_X.UnitId = value; tb_X.UnitId = value; }
        }

        private double Value_ = 0;
        /// <summary>
        /// The value [SI].
        /// </summary>
        public double Value
        {
            get { return Value_; }
            set
            {
                if (Value_.Equals(value)) return;
                Value_ = value;
                un_X.Value = value;
                UpdateTrackBar();
            }
        }
        /// <summary>
        /// Fires when the user entered the number or released the slider.
        /// </summary>
        public event EventHandler ValueEntered;

        private IRangeScalar ValueEnvelope_ = new RangeScalar(0, 1);
        /// <summary>
        /// Range of the track bar [SI].
        /// </summary>
        public IRangeScalar ValueEnvelope
        {
            get { return ValueEnvelope_; }
            set
            {
                if (value == null) value = RangeScalar.Null;
                ValueEnvelope_ = value;
                un_X.ValueRange = value;
                UpdateTrackBar();
                ValueEnvelopeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ValueEnvelopeChanged;

        private double AxisValueForced_ = double.NaN;
        /// <summary>
        /// Value [SI] a major tick of the track bar's axis stands at (NaN: the range minimum).
        /// </summary>
        public double AxisValueForced
        {
            get { return AxisValueForced_; }
            set
            {
                AxisValueForced_ = value;
                AxisScale ax = tb_X.AxisScaleTemplate;
                ax.TickMajorForced = value;
                tb_X.AxisScaleTemplate = ax;
            }
        }

        private void UpdateTrackBar()
        {
            if (Update_Active) return;
            Update_Active = true;
            try
            {
                tb_X.Range = ValueEnvelope_;
                tb_X.Values = new double[] { Value_ };
            }
            finally { Update_Active = false; }
        }

        #endregion

        /// <summary>
        /// Places number and track bar.
        /// </summary>
        public void UpdateControl()
        {
            if (sc_Splitter == null) return;
            Rectangle cr = ClientRectangle;
            if (SizeAutoAdapt || HeightAutoAdapt)
            {
                int h = SplitContainerWinCtrl.PanelOrientationIsVertical(sc_Splitter.Orientation) ? un_X.Height + tb_X.SizeUsed.Height + sc_Splitter.SplitContainer.SplitterWidth : Math.Max(un_X.Height, tb_X.SizeUsed.Height);
                sc_Splitter.Bounds = new Rectangle(cr.Left, cr.Top, cr.Width, h);
                Height = SizeFromClientSize(new Size(cr.Width, h)).Height;
            }
            else sc_Splitter.Bounds = cr;
            tb_X.UpdateControl();
        }
    }
}
