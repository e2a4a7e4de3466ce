/*
 * Extends the histogram control with the resolution and pixel size of the image it describes. This
 * lets frequencies be shown as probabilities, pixel counts or areas. Setting UnitMode picks the
 * frequency unit and a conversion delegate for UnitIdValueFrequency_set. Those delegates capture
 * this and read the pixel-source fields each time they run. Serialization nests base data under an
 * extra key level. Restoring applies the pixel source before the unit mode, so PixelSourceChanged
 * is raised before UnitModeChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace NumericsWinCtrl
{
    public class HistogramOfPixelsWinCtrl : HistogramWinCtrl, Basics.IRecurSerializable
    {
        #region Recur Serializable

        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            // With prefix "H", the base class gets "H_1", and this class writes "H_10", "H_11" and
            // "H_12".
            prefix += "_";
            base.GetObjectData(prefix + 1.ToString(), info, context);
            BasicsWinCtrl.RecurSerializableDrawing.AddPointF(info, prefix + 10.ToString(), this.PixelSourceResolution_);
            BasicsWinCtrl.RecurSerializableDrawing.AddSize(info, prefix + 11.ToString(), this.PixelSourceSize_);
            // The enum is stored as its integer value, so reordering UnitModes would change the
            // meaning of already stored data.
            info.AddValue(prefix + 12.ToString(), (int)this.UnitMode_);
        }
        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 1.ToString(), info, context);
            this.PixelSource(BasicsWinCtrl.RecurSerializableDrawing.GetPointF(info, prefix + 10.ToString()),
                             BasicsWinCtrl.RecurSerializableDrawing.GetSize(info, prefix + 11.ToString()));
            // This goes through the property setter, so the unit and conversion are rebuilt and
            // UnitModeChanged fires. An undefined stored integer is ignored, and the current mode
            // stays.
            this.UnitMode = (UnitModes)info.GetInt32(prefix + 12.ToString());
        }

        #endregion

        #region Public Properties

        public PointF PixelSourceResolution { get { return this.PixelSourceResolution_; } }
        public Size PixelSourceSize { get { return this.PixelSourceSize_; } }
        /// <summary>
        /// This is the X times Y resolution scaled by the square of the dpm cast multiplier. For
        /// example, 100 by 100 with multiplier m gives 10000 times m squared.
        /// </summary>
        private double PixelSourceResolutionFactor { get { return this.PixelSourceResolution_.X * this.PixelSourceResolution_.Y * (Multiplier_dpi2dpm * Multiplier_dpi2dpm); } }
        public UnitModes UnitMode
        {
            get { return this.UnitMode_; }
            set
            {
                // An undefined value is silently ignored: no field change, no unit change and no
                // event.
                if (!Enum.IsDefined(typeof(UnitModes), value))
                    return;
                this.UnitMode_ = value;
                switch (this.UnitMode_)
                {
                    case UnitModes.Pixel:
                        // The fraction is scaled by the total pixel count; 0.25 of a 200 by 100
                        // source gives 5000.
                        this.UnitIdValueFrequency_set(Basics.UnitId.Pixel, xx => xx * this.PixelSourceSize_.Width * this.PixelSourceSize_.Height);
                        break;
                    case UnitModes.Area:
                        // The pixel count is divided by the resolution factor to turn pixels into
                        // area.
                        this.UnitIdValueFrequency_set(Basics.UnitId.Area, xx => xx * this.PixelSourceSize_.Width * this.PixelSourceSize_.Height / this.PixelSourceResolutionFactor);
                        break;
                    case UnitModes.Probability:
                        this.UnitIdValueFrequency_set(Basics.UnitId.Probability, null);
                        break;
                    default: ExceptionRequest("ImageWithAxisWinCtrl.UnitMode: Unmanaged axis unit mode '" + value.ToString() + "'."); break;
                }
                // The event fires after every valid assignment, even when the mode is unchanged.
                if (this.UnitModeChanged != null) this.UnitModeChanged(this, EventArgs.Empty);
            }
        }
        public enum UnitModes { Pixel, Area, Probability }

        public event EventHandler UnitModeChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// The values are stored without checks, and UnitMode is not reapplied. The Pixel and Area
        /// delegates pick up the new values on their next run.
        /// </summary>
        public void PixelSource(PointF SourceResolution, Size SourceSize)
        {
            this.PixelSourceSize_ = SourceSize;
            this.PixelSourceResolution_ = SourceResolution;
            if (this.PixelSourceChanged != null)
                this.PixelSourceChanged(this, EventArgs.Empty);
        }
        public event EventHandler PixelSourceChanged;

        #endregion

        #region Privates

        /// <summary>
        /// This is computed once per type from the "dpm" entry of the resolution unit table.
        /// </summary>
        private static readonly double Multiplier_dpi2dpm = (Basics.Unit.Resolution["dpm"] as Basics.UnitLinearCast).Multiplier;
        private PointF PixelSourceResolution_ = PointF.Empty;
        private Size PixelSourceSize_ = Size.Empty;
        /// <summary>
        /// The initial Probability mode comes from this initializer, so UnitIdValueFrequency_set is
        /// not called until UnitMode is assigned.
        /// </summary>
        private UnitModes UnitMode_ = UnitModes.Probability;

        #endregion
    }
}
