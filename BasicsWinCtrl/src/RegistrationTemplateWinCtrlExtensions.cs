/*
 * Extension methods give each bitmap display mode a readable label and an icon drawn at the
 * requested size. Both switch on the same three modes and fall back for any other value.
 */
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl;

public static class RegistrationTemplateWinCtrlExtensions
{
    public static string DisplayName(this RegistrationTemplateWinCtrl.BitmapManagedDisplayModes mode)
    {
        switch (mode)
        {
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Unchanged:
                return "original image";
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Filtered:
                return "filtered image";
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Mapped:
                return "filtered and mapped image";
        }
        // Values outside the three cases, including undefined numeric ones, fall back to the
        // enum's own text.
        return mode.ToString();
    }
    public static Image IconBitmap(this RegistrationTemplateWinCtrl.BitmapManagedDisplayModes mode,IconSize IconSize)
    {
        switch (mode)
        {
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Unchanged:
                return Resources.Icons.PreDef.DocNew.ToBitmap(IconSize);
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Filtered:
                // The document icon is passed through MakeTransparent with 0.7f before the
                // color-block overlay is laid on top.
                return DrawingFormsExtensions.Overlay(Resources.Icons.PreDef.DocNew.ToBitmap(IconSize).MakeTransparent(0.7f), Resources.Icons.PreDef.OverlayColorBlocksRGBYW.ToBitmap(IconSize));
            case RegistrationTemplateWinCtrl.BitmapManagedDisplayModes.Mapped:
                // Mapped repeats the Filtered composition and adds a third overlay, so each icon
                // builds on the one before, as the labels do.
                return DrawingFormsExtensions.Overlay(DrawingFormsExtensions.Overlay(Resources.Icons.PreDef.DocNew.ToBitmap(IconSize).MakeTransparent(0.7f), Resources.Icons.PreDef.OverlayColorBlocksRGBYW.ToBitmap(IconSize)), Resources.Icons.PreDef.OverlayColorMergeGrayTopLeft.ToBitmap(IconSize));
            default:
                break;
        }
        // Any unlisted mode gets the empty icon at the same size.
        return Resources.Icons.PreDef.Empty.ToBitmap(IconSize);
    }
}
