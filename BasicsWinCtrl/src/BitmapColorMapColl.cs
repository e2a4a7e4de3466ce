using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The colour maps offered to the user (kept with the editor's settings).
    /// </summary>
    public static class BitmapColorMapColl
    {
        public static BitmapColorMap[] BitmapColorMapAvailableDefault
        {
            get
            {
                return new BitmapColorMap[]
                {
                    new BitmapColorMapGaussianNoise(BitmapColorMapGaussianNoise.MeanDefault, BitmapColorMapGaussianNoise.StandardDeviationDefault),
                    new BitmapColorMapFromColorRatio()
                };
            }
        }

        private static ArrayReadOnlyScalar<BitmapColorMap> BitmapColorMapAvailable_ = BitmapColorMapAvailableDefault;

        /// <summary>
        /// Null entries are dropped; null gives an empty list.
        /// </summary>
        public static ArrayReadOnlyScalar<BitmapColorMap> BitmapColorMapAvailable
        {
            get { return BitmapColorMapAvailable_; }
            set { BitmapColorMapAvailable_ = value == null ? new BitmapColorMap[0] : (~value).Filter(bcmx => bcmx != null); }
        }
    }
}
