using System;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Holder of the property-grid editor of the ColorF-to-float maps (IColorFToFloat).
    /// </summary>
    public class CLS_ColorFToFloat
    {
        /// <summary>
        /// Drop-down list of the classes that implement the property's type (see ColorArray).
        /// </summary>
        public class UnitsEditor : ColorArray.UnitsEditor
        {
        }
    }
}
