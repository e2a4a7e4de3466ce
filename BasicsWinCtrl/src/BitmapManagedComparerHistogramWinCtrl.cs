/*
 * Shows a histogram of the comparison map values of one colour channel. The histogram sits in a
 * panel that resizes it to its own client area, and the panel goes to Assign without a chart, so
 * the button bar lies above it. UpdateData rebuilds the histogram from MapValues, both when the
 * comparison changes and, unless paused, when the selected channel changes. Serialization nests
 * the base state under "_0" and the histogram state under "_1".
 */
using System;
using System.ComponentModel;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Histogram of the comparison map values of the selected colour channel (the statistics
    /// tab of the comparison).
    /// </summary>
    [DisplayName("Comparison histogram")]
    public class BitmapManagedComparerHistogramWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        public BitmapManagedComparerHistogramWinCtrl()
        {
            HistogramWinCtrl = new HistogramWinCtrl();
            BaseControl bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(HistogramWinCtrl);
            bc_Panel.SizeChanged += (ss, ee) => HistogramWinCtrl.Size = bc_Panel.ClientSize;
            Assign(bc_Panel, null);
            // Channel changes do not pass through the base refresh path, so they are hooked here,
            // guarded by Pause.
            ColorChannelChanged += (ss, ee) => { if (!Pause) UpdateData(); };
            // Set after the handler is hooked: the change from no channel to R raises
            // ColorChannelChanged and builds the first histogram.
            Colors = ColorsRGB.Rxx;
        }

        public HistogramWinCtrl HistogramWinCtrl { get; private set; }

        /// <summary>
        /// Map values of the selected channel at the compared pixels (NaN values left out).
        /// </summary>
        public double[] MapValues()
        {
            // No comparison gives an empty array, never null.
            BitmapComparerData d = BitmapComparerData;
            if (d == null || d.BitmapF == null) return new double[0];
            IBitmapF b = d.BitmapF;
            System.Collections.Generic.List<double> v = new System.Collections.Generic.List<double>();
            for (int x = 0; x < b.Size.Width; x++)
                for (int y = 0; y < b.Size.Height; y++)
                {
                    ColorF c = b[x, y];
                    // G and B take their own component; any other channel reads R. Values are
                    // scanned column by column and NaN ones skipped: a 2 by 2 map with one NaN
                    // gives 3 values.
                    float f = ColorChannel == ColorChannel.G ? c.G : ColorChannel == ColorChannel.B ? c.B : c.R;
                    if (!float.IsNaN(f)) v.Add(f);
                }
            return v.ToArray();
        }

        protected override void UpdateData()
        {
            // A fresh histogram every call; the title joins the mapping name, or "comparison",
            // with the channel name.
            Histogram_Simple h = new Histogram_Simple();
            h.Value = MapValues();
            HistogramWinCtrl.Text = (BitmapComparerMapping != null ? BitmapComparerMapping.DisplayName : "comparison") + " " + ColorChannel.DisplayName();
            HistogramWinCtrl.HistogramColor = ColorChannel.ToColor();
            HistogramWinCtrl.Histogram = h;
        }

        /// <summary>
        /// Base state under prefix "_0", histogram state under "_1".
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            HistogramWinCtrl.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            HistogramWinCtrl.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
