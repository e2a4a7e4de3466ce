/*
 * Shows the comparison map as an iso-map of the selected colour channel. UpdateData builds the map
 * image through BitmapComparerDataMap and passes it, with the channel, to the iso-map control. A
 * channel change only sets that control's channel. Serialization nests the base state under "_0"
 * and the iso-map state under "_1".
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Comparison iso-map: the comparison map of the reference and the registered client shown in a
    /// <see cref="BitmapIsoMapWinCtrl"/>, for the selected colour channel.
    /// </summary>
    [DisplayName("Comparison iso-map")]
    public class BitmapManagedComparerIsoMapWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        public BitmapManagedComparerIsoMapWinCtrl()
        {
            BitmapIsoMapWinCtrl = new BitmapIsoMapWinCtrl();
            Assign(BitmapIsoMapWinCtrl, null);
            // Changes only the shown channel; the map image is kept.
            ColorChannelChanged += (ss, ee) => BitmapIsoMapWinCtrl.ColorChannel = ColorChannel;
            Colors = ColorsRGB.Rxx;
        }

        public BitmapIsoMapWinCtrl BitmapIsoMapWinCtrl { get; private set; }

        /// <summary>
        /// With no comparison the iso-map receives a null image.
        /// </summary>
        protected override void UpdateData()
        {
            BitmapManaged bm = BitmapComparerDataMap();
            BitmapIsoMapWinCtrl.ColorChannel = ColorChannel;
            BitmapIsoMapWinCtrl.BitmapManaged = bm;
        }

        /// <summary>
        /// Base state under prefix "_0", iso-map state under "_1".
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            BitmapIsoMapWinCtrl.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            BitmapIsoMapWinCtrl.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
