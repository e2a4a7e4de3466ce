/*
 * Supplies a display label and an icon of the requested size for each blob detector bitmap display
 * mode.
 */
#region using directives

using System.Drawing;

using Basics;

#endregion

namespace  BasicsWinCtrl
{
  public static class BlobDetectorCompositeWinCtrlExtensions
  {
    /// <summary>
    /// Values outside the three named modes fall back to the enum member's own name.
    /// </summary>
    public static string DisplayName(this BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes mode)
      => mode switch
      {
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Unchanged => @"original image", 
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Filtered => @"filtered image", 
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Mapped => @"filtered and mapped image", 
        _ => mode.ToString(),
      };

    /// <summary>
    /// Icons stack by mode: Filtered makes the document icon partly transparent with
    /// MakeTransparent(0.7f) and lays colour blocks over it, Mapped adds a merge overlay on top of
    /// that, and any other value gives the empty icon.
    /// </summary>
    public static Image IconBitmap(this BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes mode, IconSize IconSize)
      => mode switch
      {
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Unchanged => Resources.Icons.PreDef.DocNew.ToBitmap(IconSize),
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Filtered => ((Image)Resources.Icons.PreDef.DocNew.ToBitmap(IconSize).MakeTransparent(0.7f)).Overlay(Resources.Icons.PreDef.OverlayColorBlocksRGBYW.ToBitmap(IconSize)),
        BlobDetectorCompositeWinCtrl.BitmapManagedDisplayModes.Mapped => ((Image)Resources.Icons.PreDef.DocNew.ToBitmap(IconSize).MakeTransparent(0.7f)).Overlay(Resources.Icons.PreDef.OverlayColorBlocksRGBYW.ToBitmap(IconSize)).Overlay(Resources.Icons.PreDef.OverlayColorMergeGrayTopLeft.ToBitmap(IconSize)),
        _ => Resources.Icons.PreDef.Empty.ToBitmap(IconSize),
      };
  }
}
