/*
 * Shows the comparison map as iso-lines of the selected colour channel. UpdateData wraps the
 * comparison in an image through BitmapComparerDataMap and hands it with the channel to the
 * contour control. A channel change only sets the contour control's channel and leaves the image
 * as it is. Serialization nests the base state under "_0" and the contour state under "_1".
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Comparison iso-lines: the comparison map of the reference and the registered client shown in a
    /// <see cref="BitmapContour2DWinCtrl"/>, for the selected colour channel.
    /// </summary>
    [DisplayName("Comparison iso-lines")]
    public class BitmapManagedComparerIsoLinesWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        public BitmapManagedComparerIsoLinesWinCtrl()
        {
            BitmapManagedArrayContour2DWinCtrl = new BitmapContour2DWinCtrl();
            Assign(BitmapManagedArrayContour2DWinCtrl, null);
            // Switches channel on the image already shown, without rebuilding the map.
            ColorChannelChanged += (ss, ee) => BitmapManagedArrayContour2DWinCtrl.ColorChannel = ColorChannel;
            // Assigned after the handler so the initial R selection reaches the contour control.
            Colors = ColorsRGB.Rxx;
        }

        public BitmapContour2DWinCtrl BitmapManagedArrayContour2DWinCtrl { get; private set; }

        /// <summary>
        /// The channel is set before the image; with no comparison the image is null.
        /// </summary>
        protected override void UpdateData()
        {
            BitmapManaged bm = BitmapComparerDataMap();
            BitmapManagedArrayContour2DWinCtrl.ColorChannel = ColorChannel;
            BitmapManagedArrayContour2DWinCtrl.BitmapManaged = bm;
        }

        /// <summary>
        /// Base state under prefix "_0", contour control state under "_1".
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            BitmapManagedArrayContour2DWinCtrl.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            BitmapManagedArrayContour2DWinCtrl.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
