/*
 * Maps each axis offset mode to an icon and a description used in the coordinate tool's menu. A
 * value outside the four modes throws ArgumentException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
	/// <summary>
	/// These class holds extensions that are only used in Bitmap Managed controls and thus need not to be in the level zero library.
	/// </summary>
	public static partial class BitmapManagedEditorWinCtrlExtensions
	{
		/// <summary>
		/// ImageTopLeft gives AxisNone and SourceCoordinateRegion gives CoordinateScanner. An
		/// undefined value such as (AxisOffsetModes)9 throws.
		/// </summary>
		public static System.Drawing.Icon ToIcon(this BitmapManagedEditorWinCtrl.AxisOffsetModes aom)
		{
			switch(aom)
			{
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.ImageTopLeft        : return Resources.Icons.PreDef.AxisNone          ;
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.IsoCenter           : return Resources.Icons.PreDef.AxisTextIsoCenter ;
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.AxisOrigin          : return Resources.Icons.PreDef.AxisTextOrigin    ;
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.SourceCoordinateRegion: return Resources.Icons.PreDef.CoordinateScanner ;
			default: throw new ArgumentException("IsoCenter: Invalid and unexhaustive selection " + aom.ToString());
			}
		}
		/// <summary>
		/// Tooltip text per mode, appended after the mode name in the menu; undefined values throw
		/// as in ToIcon.
		/// </summary>
		public static string       Description                   (this BitmapManagedEditorWinCtrl.AxisOffsetModes aom)
		{
			switch(aom)
			{
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.ImageTopLeft        : return "Left image border is ordinate, upper image border is abscissa. Units in image pixel.";
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.IsoCenter           : return "Location of radiation isocenter is the origin the the x-axis and y-axis. Units in mm.";
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.AxisOrigin          : return "Location of the origin of the x-axis and y-axis used by Joint Commission on Accreditation of Healthcare Organizations (JCAHO). Units in mm.";
			case BitmapManagedEditorWinCtrl.AxisOffsetModes.SourceCoordinateRegion: return "Shows source scanner coordinates independent from the 1:1 pixel offset of the following transformations of the image.";
			default: throw new ArgumentException("IsoCenter: Invalid and unexhaustive selection " + aom.ToString());
			}
		}
	}
}
