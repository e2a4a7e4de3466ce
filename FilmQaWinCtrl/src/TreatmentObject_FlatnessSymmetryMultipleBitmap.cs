using System;
using System.ComponentModel;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Flatness and symmetry of a field: the profiles across it. The editor with the profile, isoline and pixel statistics tools.
    /// </summary>
    [DisplayName("Flatness and symmetry")]
    public class TreatmentObject_FlatnessSymmetryMultipleBitmap : TreatmentObject_ImageOnlyMultipleBitmap
    {
        public TreatmentObject_FlatnessSymmetryMultipleBitmap() : base("Flatness and symmetry") { }

        protected override Type[] StandardToolTypes { get { return StandardToolTypesBasic.Append(new Type[] { typeof(BitmapManagedTool_Profiler), typeof(BitmapManagedTool_IsoLines), typeof(BitmapManagedTool_PixelStatistics) }); } }
    }
}
