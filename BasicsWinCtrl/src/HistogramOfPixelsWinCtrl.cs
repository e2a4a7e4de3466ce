/*
 * Extends a histogram control with the size and resolution of the pixel image its counts came
 * from. The unit mode picks how frequency values on the axis are scaled. Probability leaves them
 * as they are. Pixel multiplies them by width times height. Area further divides that by a
 * resolution factor. The scaling lambdas capture this, so they read the source fields each time
 * they run. PixelSource and UnitMode each raise their own change event, and serialization stores
 * base data, source and mode under keys built from one prefix.
 */
using Basics;
using System;
using System.Drawing;
using System.Windows.Forms;
using static BasicsWinCtrl.DrawingFormsExtensions;


namespace BasicsWinCtrl
{
    /// <summary>
    /// Histogram of pixels from an image.
    /// </summary>
    public class HistogramOfPixelsWinCtrl : HistogramWinCtrl, IRecurSerializable
    {
        #region  Serialization 
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "h", the base receives "h_1" and this class writes "h_10", "h_11" and
            // "h_12"; the int is appended as text.
            prefix += "_";
            base.GetObjectData(prefix + 1, info, context);
            RecurSerializableDrawing.AddPointF(info, prefix + 10, PixelSourceResolution_);
            RecurSerializableDrawing.AddSize(info, prefix + 11, PixelSourceSize_);
            info.AddValue(prefix + 12, (int)UnitMode_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 1, info, context);
            // The source is restored before the unit mode, so UnitModeChanged handlers already see
            // the restored size and resolution.
            PixelSource(RecurSerializableDrawing.GetPointF(info, prefix + 10), RecurSerializableDrawing.GetSize(info, prefix + 11));
            // A stored integer outside UnitModes is ignored by the setter, which keeps the current
            // mode.
            UnitMode = (UnitModes)info.GetInt32(prefix + 12);
        }
        #endregion

        #region Source properties

        private PointF PixelSourceResolution_ = PointF.Empty;
        /// <summary>
        /// Source resolution in Pixels per Millimeter
        /// </summary>
        public PointF PixelSourceResolution => PixelSourceResolution_;

        private Size PixelSourceSize_ = Size.Empty;
        public Size PixelSourceSize => PixelSourceSize_;

        /// <summary>
        /// Gives pixels per unit area: the X and Y resolutions, each scaled by the dpm multiplier.
        /// Resolution (2, 3) with multiplier m gives 6·m². An empty resolution gives 0, which makes
        /// Area values infinite or NaN.
        /// </summary>
        private double PixelSourceResolutionFactor
        {
            get
            {
                return
                PixelSourceResolution_.X * PixelSourceResolution_.Y *
                (Multiplier_dpi2dpm * Multiplier_dpi2dpm);
            }
        }
        #endregion

        #region Axis modes

        public enum UnitModes
        {
            Pixel = 0,
            Area = 1,
            Probability = 2
        }

        private UnitModes UnitMode_ = UnitModes.Probability;
        public UnitModes UnitMode
        {
            get { return UnitMode_; }
            set
            {
                // An undefined value returns early, with no state change and no event.
                if (!Enum.IsDefined(typeof(UnitModes), value)) return;
                UnitMode_ = value;
                switch (UnitMode_)
                {
                    case UnitModes.Pixel:
                        // A frequency of 0.25 on a 100×80 source becomes 0.25 × 8000 = 2000
                        // pixels.
                        UnitIdValueFrequency_set(UnitId.Pixel, xx => xx * PixelSourceSize_.Width * PixelSourceSize_.Height);
                        break;
                    case UnitModes.Area:
                        // Divides the pixel count by the resolution factor to turn pixels into
                        // area.
                        UnitIdValueFrequency_set(UnitId.Area, xx => xx * PixelSourceSize_.Width * PixelSourceSize_.Height / PixelSourceResolutionFactor);
                        break;
                    case UnitModes.Probability:
                        // A null scaling function leaves values as plain frequency.
                        UnitIdValueFrequency_set(UnitId.Probability, null); //Frequency
                        break;
                    default: ExceptionRequest("ImageWithAxisWinCtrl.UnitMode: Unmanaged axis unit mode '" + value.ToString() + "'."); break;
                }
                // Raised on every defined assignment, even when the mode is unchanged.
                if (UnitModeChanged != null) UnitModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler UnitModeChanged;
        #endregion

        #region Source

        public void PixelSource(PointF SourceResolution, Size SourceSize)
        {
            PixelSourceSize_ = SourceSize;
            PixelSourceResolution_ = SourceResolution;
            // The unit mode is not reapplied; the scaling lambdas read the new fields on their
            // next call.
            if (PixelSourceChanged != null) PixelSourceChanged(this, EventArgs.Empty);
        }
        public event EventHandler PixelSourceChanged;
        #endregion

        /// <summary>
        /// Static, so it is read once when the type initializes, and every instance shares it.
        /// </summary>
        static double Multiplier_dpi2dpm = (Unit.Resolution["dpm"] as UnitLinearCast).Multiplier;

    }


}
