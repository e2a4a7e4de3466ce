using System;
using System.ComponentModel;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// A star shot: the radiation isocentre from the spokes of a star-shaped exposure. The editor with the filter, profile and isocentre tools.
    /// </summary>
    [DisplayName("Star shot")]
    public class TreatmentObject_StarShotMultipleBitmap : TreatmentObject_ImageOnlyMultipleBitmap
    {
        public TreatmentObject_StarShotMultipleBitmap() : base("Star shot") { }

        protected override Type[] StandardToolTypes { get { return StandardToolTypesBasic.Append(new Type[] { typeof(BitmapManagedTool_BitmapFilter), typeof(BitmapManagedTool_Profiler), typeof(BitmapManagedTool_IsoCenter) }); } }
    }
}
