using System;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of the colour-to-float maps (IColor64ToFloat,
    /// IColor64ArrayToFloat, IColorFArrayToFloat).
    /// </summary>
    public class CLS_ColorArray
    {
        /// <summary>
        /// Drop-down list of the classes that implement the property's type (see ColorArray).
        /// </summary>
        public class UnitsEditor : ColorArray.UnitsEditor
        {
        }
    }
}
