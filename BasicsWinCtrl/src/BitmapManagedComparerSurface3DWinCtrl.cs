/*
 * Shows the comparison map from the inherited comparer as a 3D surface. The constructor creates
 * the surface control and registers it with Assign. Whenever UpdateData runs, it computes the
 * comparison map and passes it to the surface together with the current colour channel.
 * Serialization stores the base settings under prefix_0 and the surface settings under prefix_1.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Comparison surface: the comparison map of the reference and the registered client shown in a
    /// <see cref="BitmapSurface3DWinCtrl"/>, for the selected colour channel.
    /// </summary>
    [DisplayName("Comparison surface")]
    public class BitmapManagedComparerSurface3DWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        public BitmapManagedComparerSurface3DWinCtrl()
        {
            BitmapSurface3DWinCtrl = new BitmapSurface3DWinCtrl();
            Assign(BitmapSurface3DWinCtrl, null);
            // The surface follows later channel changes. UpdateData also sets the channel again
            // before each new map.
            ColorChannelChanged += (ss, ee) => BitmapSurface3DWinCtrl.ColorChannel = ColorChannel;
            Colors = ColorsRGB.Rxx;
        }

        public BitmapSurface3DWinCtrl BitmapSurface3DWinCtrl { get; private set; }

        protected override void UpdateData()
        {
            BitmapManaged bm = BitmapComparerDataMap();
            // The channel is set before the new map is handed over, so the surface never pairs the
            // new data with an old channel.
            BitmapSurface3DWinCtrl.ColorChannel = ColorChannel;
            BitmapSurface3DWinCtrl.BitmapManaged = bm;
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // For prefix "Cmp" the keys become "Cmp_0" for the base and "Cmp_1" for the surface.
            // SetObjectData must build the same keys.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            BitmapSurface3DWinCtrl.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            BitmapSurface3DWinCtrl.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
