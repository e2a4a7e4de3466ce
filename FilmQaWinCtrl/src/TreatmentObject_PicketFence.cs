using System;
using System.ComponentModel;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// An MLC picket fence test: the positions of the leaf gaps along the profiles across the fence. The editor with the profile and pixel statistics tools.
    /// </summary>
    [DisplayName("MLC picket fence")]
    public class TreatmentObject_PicketFence : TreatmentObject_ImageOnlyMultipleBitmap
    {
        public TreatmentObject_PicketFence() : base("MLC picket fence") { }

        protected override Type[] StandardToolTypes { get { return StandardToolTypesBasic.Append(new Type[] { typeof(BitmapManagedTool_Profiler), typeof(BitmapManagedTool_PixelStatistics) }); } }
    }
}
