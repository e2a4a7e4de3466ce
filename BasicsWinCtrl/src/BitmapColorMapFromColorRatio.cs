/*
 * Divides R, G and B of each pixel by the chosen denominator channel and spreads the ratios within
 * ColorRange linearly to 0..1. One parameter panel is built on first request and reused until it
 * is disposed. The denominator and range are saved under numbered keys next to the base class
 * data.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Maps each of R, G and B to its ratio to the denominator channel; the ratios within
    /// ColorRange are spread to 0..1 (and clamped).
    /// </summary>
    [DisplayName("Color ratio")]
    public class BitmapColorMapFromColorRatio : BitmapColorMap
    {
        const int ClassVersion = 0;

        /// <summary>
        /// Cached panel; its Disposed handler clears this field so the next request builds a new
        /// one.
        /// </summary>
        BitmapColorMapFromColorRatioWinCtrl ParameterWinCtrl_;

        public BitmapColorMapFromColorRatio()
        {
            Name = "Color ratio";
            ToolTipText = "Maps each color channel to its ratio to the denominator channel.";
        }

        public BitmapColorMapFromColorRatio(BitmapColorMapFromColorRatio From)
            : base(From)
        {
            ColorChannelDenominator_ = From.ColorChannelDenominator_;
            // A new range object, so changing the copy's range does not touch the source; the
            // panel is not copied, and the clone builds its own.
            ColorRange_ = new RangeScalar<float>(From.ColorRange_.Min, From.ColorRange_.Max);
        }

        ColorChannel ColorChannelDenominator_ = ColorChannel.B;
        public ColorChannel ColorChannelDenominator
        {
            get { return ColorChannelDenominator_; }
            set { ColorChannelDenominator_ = value; DataChanged = true; }
        }

        RangeScalar<float> ColorRange_ = new RangeScalar<float>(0f, 2f);
        /// <summary>
        /// The ratios spread to 0..1.
        /// </summary>
        public RangeScalar<float> ColorRange
        {
            get { return ColorRange_; }
            set { ColorRange_ = value ?? new RangeScalar<float>(0f, 2f); DataChanged = true; }
        }

        public override bool IsValid()
        {
            // Max != Min keeps Scale from dividing by zero; the denominator must also pass IsRGB.
            return ColorRange_.Max != ColorRange_.Min && ColorChannelDenominator_.IsRGB();
        }

        public override ColorF ColorFMap(ColorF ColorF)
        {
            // Example with the default range 0..2 and denominator B: a pixel with R 0.3, G 0.6 and
            // B 0.6 has d = 0.6 and ratios 0.5, 1 and 1, which become 0.25, 0.5 and 0.5; alpha
            // passes through unchanged.
            float d = ColorF.Get(ColorChannelDenominator_);
            return ColorF.FromArgb(ColorF.A, Scale(ColorF.R, d), Scale(ColorF.G, d), Scale(ColorF.B, d), true);
        }

        private float Scale(float Value, float Denominator)
        {
            // A zero denominator gives NaN for all three channels instead of dividing by zero.
            if (Denominator == 0) return float.NaN;
            // When Max is below Min the divisor is negative, so higher ratios map to lower values.
            return (Value / Denominator - ColorRange_.Min) / (ColorRange_.Max - ColorRange_.Min);
        }

        public override Control ParameterWinCtrl(ImageInfo ImageInfo)
        {
            if (ParameterWinCtrl_ == null)
            {
                ParameterWinCtrl_ = new BitmapColorMapFromColorRatioWinCtrl(this);
                ParameterWinCtrl_.Disposed += delegate { ParameterWinCtrl_ = null; };
            }
            // The image info is handed over on every call, including to a cached panel.
            ParameterWinCtrl_.ImageInfo = ImageInfo;
            return ParameterWinCtrl_;
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1, ClassVersion);
            info.AddValue(prefix + 2, (int)ColorChannelDenominator_);
            info.AddValue(prefix + 3, ColorRange_.Min);
            info.AddValue(prefix + 4, ColorRange_.Max);
            base.GetObjectData(prefix + 100, info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int Version = info.GetInt32(prefix + 1);
            // Fields are set directly rather than through the properties, so reading stored data
            // does not set DataChanged.
            ColorChannelDenominator_ = (ColorChannel)info.GetInt32(prefix + 2);
            ColorRange_ = new RangeScalar<float>(info.GetSingle(prefix + 3), info.GetSingle(prefix + 4));
            base.SetObjectData(prefix + 100, info, context);
        }

        public override object Clone()
        {
            return new BitmapColorMapFromColorRatio(this);
        }
    }
}
