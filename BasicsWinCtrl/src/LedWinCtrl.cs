/*
 * Keeps one shared bitmap per LED type in static arrays and makes black transparent the first time
 * each type is requested.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BasicsWinCtrl {
  public partial class LedWinCtrl : BaseControl  {
    private static Bitmap[] bmp_RawBlue;
    private static Bitmap[] bmp_TransparentBlue;
    private static Bitmap BitmapFromType(LedTypes LedType) {
      if (bmp_TransparentBlue[(int)LedType] == null) {
        // The cached entry refers to the same Bitmap object as the raw entry, so the raw bitmap is
        // made transparent as well.
        bmp_TransparentBlue[(int)LedType] = bmp_RawBlue[(int)LedType];
        bmp_TransparentBlue[(int)LedType].MakeTransparent(System.Drawing.Color.Black);
      }
      return bmp_TransparentBlue[(int)LedType];
    }

    private PictureBoxWinCtrl pb_LED;
  }
}
