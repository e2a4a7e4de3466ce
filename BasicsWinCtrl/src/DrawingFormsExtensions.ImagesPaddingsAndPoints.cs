/*
 * Extension methods for images, image lists, pixel formats, paddings, pens, list boxes and points.
 * The color operations build a 5x5 ColorMatrix. Most hand it to Transform, while TransformOpacity
 * draws with it into a new bitmap itself. The padding and point helpers are plain value
 * computations that return new structs, and several build on each other. The alignment-based
 * rectangle builders end in ToRectangle(Point, Size, ContentAlignment), and Rotate and AddRadial
 * go through PointPolarF. No state is shared between calls, and the resolution and size helpers
 * return empty values for null images.
 */
using Basics;
using BasicsWinCtrl;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace BasicsWinCtrl {
  public static partial class DrawingFormsExtensions {

    /// <summary>
    /// Each diagonal term is (1-s)·w + s and each off-diagonal term is (1-s)·w, where w is the
    /// fixed weight of that source channel's row. With s = 1 the matrix reduces to identity and
    /// colors pass unchanged. With s = 0 every output channel receives the same weighted sum of R,
    /// G and B, so the result is gray. Alpha and the offset row stay as identity.
    /// </summary>
    public static Image TransformSaturation(this Image Image, float Saturation) {
      float s = Saturation;
      return Transform(Image, new ColorMatrix(new float[][] {
            new float[] {((1-s)*0.3086f) +s, (1-s)*0.3086f, (1-s)*0.3086f, 0, 0},
            new float[] {(1-s)*0.6094f, ((1-s)*0.6094f) + s, (1-s)*0.6094f, 0, 0},
            new float[] {(1-s)*0.0820f, (1-s)*0.0820f, ((1-s)*0.0820f) + s, 0, 0},
            new float[] {0, 0, 0, 1, 0},
            new float[] {0, 0, 0, 0, 1}
            }));
    }
    
    /// <summary>
    /// Gray is saturation zero, so it uses the same weights as TransformSaturation.
    /// </summary>
    public static Image TransformToGray(this Image Image) {
      return Image.TransformSaturation(0.0f);
    }
    
    /// <summary>
    /// The -1 diagonal flips each color channel and the last row adds 1, so each channel c becomes
    /// 1 - c on the 0..1 channel scale of a ColorMatrix. Alpha is kept, so transparent areas stay
    /// transparent.
    /// </summary>
    public static Image TransformToNegative(this Image Image) {
      return Transform(Image, new ColorMatrix(new float[][] 
           {
               new float[] {-1, 0, 0, 0, 0},
               new float[] {0, -1, 0, 0, 0},
               new float[] {0, 0, -1, 0, 0},
               new float[] {0, 0, 0, 1, 0},
               new float[] {1, 1, 1, 0, 1}
           }));
    }

    /// <summary>
    /// Only the alpha entry is scaled by o, so o = 1 keeps alpha and o = 0.5 halves it. Unlike the
    /// other transforms, this one draws the result itself.
    /// </summary>
    public static Image TransformOpacity(this Image Image, float Opacity) {
      float o = Opacity;
      ColorMatrix matrix = new ColorMatrix(new float[][]
        {
            new float[]{1, 0, 0, 0, 0},
            new float[]{0, 1, 0, 0, 0},
            new float[]{0, 0, 1, 0, 0},
            new float[]{0, 0, 0, o, 0},
            new float[]{0, 0, 0, 0, 1}
        });

      ImageAttributes ia = new ImageAttributes();
      ia.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
      Image OutputImage = new Bitmap(Image.Width, Image.Height);
      Graphics g = Graphics.FromImage(OutputImage);
      // The new bitmap is filled with opaque black before drawing, so reduced alpha blends the
      // image toward black rather than leaving see-through pixels. With o = 0.5 a white pixel ends
      // near mid gray.
      g.Clear(Color.Black);
      // The source rectangle spans the whole image in pixels, and the destination comes from
      // ToRectangle(Image.Size).
      g.DrawImage(Image, ToRectangle(Image.Size), 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, ia);
      // Disposing the Graphics releases its GDI+ resources. The bitmap itself goes to the caller.
      g.Dispose();
      return OutputImage;
    }

    /// <summary>
    /// Multiplies all four channels, alpha included, by f. It adds o to R, G and B only, because
    /// the alpha entry of the last row is 0. On the 0..1 scale, f = 1 with o = 0.2 lifts each color
    /// by a fifth of full range, while f = 0.5 with o = 0 halves the colors and also halves alpha.
    /// </summary>
    public static Image TransformScale(this Image Image, float Factor, float Offset) {
      float f = Factor;
      float o = Offset;
      return Transform(Image, new ColorMatrix(new float[][] 
           {
               new float[] {f, 0, 0,   0, 0},
               new float[] {0, f, 0,   0, 0},
               new float[] {0, 0, f,   0, 0},
               new float[] {0, 0, 0,   f, 0},
               new float[] {o, o, o, 0.0f, 1}
           }));
    }

    /// <summary>
    /// X is the horizontal and Y the vertical resolution the Image reports, in dots per inch. A
    /// null image gives PointF.Empty.
    /// </summary>
    public static PointF Resolution(this Image Image) {
      if (Image == null)
        return System.Drawing.PointF.Empty;
      else
        return new PointF(Image.HorizontalResolution, Image.VerticalResolution);
    }

    /// <summary>
    /// Returns, per axis, the ratio of Image's physical extent (pixels divided by resolution) to
    /// the reference's. Example: Image 200 px at 100 dpi against a reference of 100 px at 100 dpi
    /// gives X = 200·100 / (100·100) = 2. Because the division is in float, a zero width or
    /// resolution in the reference gives infinity or NaN instead of throwing.
    /// </summary>
    public static PointF StretchFactorSameDimensionsAs(this Image Image, Image ImageReference) {
      if (Image == null || ImageReference == null)
        return System.Drawing.PointF.Empty;
      else
        return new PointF(Image.Width * ImageReference.HorizontalResolution / (ImageReference.Width * Image.HorizontalResolution), Image.Height * ImageReference.VerticalResolution / (ImageReference.Height * Image.VerticalResolution));
    }

    /// <summary>
    /// Returns the resolution Image would need for its physical extent to equal the reference's.
    /// Example: Image 300 px wide against a reference of 100 px at 96 dpi gives 300·96 / 100 = 288
    /// dpi, and 300/288 inches equals 100/96 inches.
    /// </summary>
    public static PointF ResolutionSameDimensionsAs(this Image Image, Image ImageReference) {
      if (Image == null || ImageReference == null)
        return System.Drawing.PointF.Empty;
      else
        return new PointF(Image.Width * ImageReference.HorizontalResolution /ImageReference.Width, Image.Height * ImageReference.VerticalResolution / ImageReference.Height);
      }
      
      public static SizeF SizeLength(this Image Image) {
        if (Image == null)
          return SizeF.Empty;
        else {
          // The resolution is converted by FromSI using the unit registered under "dpm" in
          // Unit.Resolution. Each pixel count is then divided by that density.
          PointF dpmI = FromSI(Image.Resolution(), Unit.Resolution["dpm"]);
          return new SizeF(Image.Width / dpmI.X, Image.Height / dpmI.Y);
	}
      }
      
      /// <summary>
      /// Size.IsEmpty is true only when both width and height are zero, so a 0×10 image counts as
      /// not empty here.
      /// </summary>
      public static bool IsNotNullOrEmpty(this Image Image) {
          return (Image != null) && !Image.Size.IsEmpty;
      }

      /// <summary>
      /// Exact complement of IsNotNullOrEmpty.
      /// </summary>
      public static bool IsNullOrEmpty(this Image Image) {
          return (Image == null) || Image.Size.IsEmpty;
      }

      /// <summary>
      /// Shallow variant: the clone gets its own ImageList, but the Image objects read from the
      /// source are added as they are.
      /// </summary>
      public static ImageList Clone(this ImageList ImageList) {
          return ImageList.Clone(false);
      }

      public static ImageList Clone(this ImageList ImageList, bool CloneImages) {
          ImageList ImageListClone = new ImageList();
          // Appearance settings are copied onto the still-empty clone before any image is added.
          ImageListClone.TransparentColor = ImageList.TransparentColor;
          ImageListClone.ImageSize = ImageList.ImageSize;
          ImageListClone.ColorDepth = ImageList.ColorDepth;
          // Images is the clone's collection being filled, and ImagesClone is the source
          // collection being read.
          ImageList.ImageCollection Images = ImageListClone.Images;
          ImageList.ImageCollection ImagesClone = ImageList.Images;
          if (CloneImages) {
              // With CloneImages set, each image goes through Image.Clone before it is added, so
              // the two lists do not hand out the same Image object.
              for (int i = 0; i < ImagesClone.Count; i++)
                  Images.Add(ImagesClone[i].Clone() as Image);
          }
          else {
              for (int i = 0; i < ImagesClone.Count; i++)
                  Images.Add(ImagesClone[i]);
          }
          return ImageListClone;
      }

      /// <summary>
      /// Returns one ShortName per cast, in the same order. A null array or null element throws
      /// NullReferenceException.
      /// </summary>
      public static string[] ToShortNames(this IUnitCast[] UnitCasts) {
        string[] Units = new string[UnitCasts.Length];
        for (int i = 0; i < Units.Length; i++)
          Units[i] = UnitCasts[i].ShortName;
        return Units;
      }
      
      /// <summary>
      /// Color.FromArgb reads each int as a packed 32-bit ARGB value, with alpha in the top byte.
      /// Order and length are kept.
      /// </summary>
      public static Color[] ToColorArgb(this int[] vals) {
        Color[] cs = new Color[vals.Length];
        for (int i = 0; i < cs.Length; i++)
          cs[i] = Color.FromArgb(vals[i]);
        return cs;
      }
      
      /// <summary>
      /// Scales a connected chain of lines so it fits NewEnvelope. A null array gives null and an
      /// empty array gives a new empty array.
      /// </summary>
      public static LineF[] ScaleTo(this LineF[] lnF, RectangleF NewEnvelope) {
        if (lnF == null)
          return null;
        else if (lnF.Length == 0)
          return new LineF[0];
        else {
          // pts holds the first line's start followed by each line's end, so n lines give n + 1
          // points. Lines (0,0)-(1,1) and (1,1)-(2,0) give (0,0), (1,1), (2,0). The start points
          // of later lines are not used, so any gaps between lines close up.
          PointF[] pts = lnF.Convert(lnFx => lnFx.p2).Insert(0, lnF[0].p1);
          // The rectangle returned by ToRectangleEnvelope for these points is the frame the points
          // are scaled from.
          RectangleF FromEnvelope = pts.ToRectangleEnvelope();
          pts = pts.ScaleTo(FromEnvelope, NewEnvelope);
          LineF[] lnF2 = new LineF[lnF.Length];
          // Line i is rebuilt from points i and i + 1, so consecutive lines share their joint.
          for (int i = 0; i < lnF.Length; i++)
            lnF2[i] = new LineF(pts[i], pts[i + 1]);
          return lnF2;
        }
      }

      /// <summary>
      /// Same rebuilding as the one-rectangle overload, but the mapping runs explicitly from
      /// RecFrom to RecTo. The lines therefore keep their placement relative to RecFrom rather than
      /// being fitted by their own extent.
      /// </summary>
      public static LineF[] ScaleTo(this LineF[] lnF, RectangleF RecFrom, RectangleF RecTo) {
        if (lnF == null)
          return null;
        else if (lnF.Length == 0)
          return new LineF[0];
        else {
          PointF[] pts = lnF.Convert(lnFx => lnFx.p2).Insert(0, lnF[0].p1);
          RectangleF FromEnvelope = pts.ToRectangleEnvelope();
          pts = pts.ScaleTo(RecFrom, RecTo);
          LineF[] lnF2 = new LineF[lnF.Length];
          for (int i = 0; i < lnF.Length; i++)
            lnF2[i] = new LineF(pts[i], pts[i + 1]);
          return lnF2;
        }
      }

      /// <summary>
      /// Returns the first item whose GetItemRectangle result contains pt, or null when none does.
      /// pt must be in the same client coordinates GetItemRectangle uses.
      /// </summary>
      public static object HitTestItem(this ListBox ListBox, Point pt) {
        // The item count is read once into r when the loop starts.
        for (int r = ListBox.Items.Count, i = 0; i < r; i++) {
          if (ListBox.GetItemRectangle(i).Contains(pt))
            return ListBox.Items[i];
        }
        return null;
      }

      /// <summary>
      /// Same scan as HitTestItem, but it returns the index, or -1 when no item rectangle contains
      /// pt.
      /// </summary>
      public static int HitTestIndex(this ListBox ListBox, Point pt) {
        for (int r = ListBox.Items.Count, i = 0; i < r; i++) {
          if (ListBox.GetItemRectangle(i).Contains(pt))
            return i;
        }
        return -1;
      }

      /// <summary>
      /// These corner helpers pair two padding widths into a Point; the result is two margins, not
      /// a position. Example: Padding(1,2,3,4) gives TopRight (3,2).
      /// </summary>
      public static Point TopLeft(this Padding pd) {
        return new Point(pd.Left, pd.Top);
      }

      public static Point TopRight(this Padding pd) {
        return new Point(pd.Right, pd.Top);
      }

      public static Point BottomLeft(this Padding pd) {
        return new Point(pd.Left, pd.Bottom);
      }

      public static Point BottomRight(this Padding pd) {
        return new Point(pd.Right, pd.Bottom);
      }

      /// <summary>
      /// Clamps each side to at most the matching side of Max. Example: (10,2,10,2) limited by
      /// (5,5,5,5) gives (5,2,5,2).
      /// </summary>
      public static Padding MaxLimit(this Padding pd, Padding Max) {
        return new Padding(Math.Min(pd.Left, Max.Left), Math.Min(pd.Top, Max.Top), Math.Min(pd.Right, Max.Right), Math.Min(pd.Bottom, Max.Bottom));
      }

      /// <summary>
      /// Same clamp, with one ceiling for all four sides.
      /// </summary>
      public static Padding MaxLimit(this Padding pd, int Max) {
        return new Padding(Math.Min(pd.Left, Max), Math.Min(pd.Top, Max), Math.Min(pd.Right, Max), Math.Min(pd.Bottom, Max));
      }

      /// <summary>
      /// Raises each side to at least the matching side of Min. Combined with MaxLimit it bounds a
      /// padding from both ends.
      /// </summary>
      public static Padding MinLimit(this Padding pd, Padding Min) {
        return new Padding(Math.Max(pd.Left, Min.Left), Math.Max(pd.Top, Min.Top), Math.Max(pd.Right, Min.Right), Math.Max(pd.Bottom, Min.Bottom));
      }

      public static Padding MinLimit(this Padding pd, int Min) {
        return new Padding(Math.Max(pd.Left, Min), Math.Max(pd.Top, Min), Math.Max(pd.Right, Min), Math.Max(pd.Bottom, Min));
      }

      /// <summary>
      /// Adds side by side. Example: Inflate(2) on (1,1,1,1) gives (3,3,3,3).
      /// </summary>
      public static Padding Inflate(this Padding pd, Padding Amount) {
        return new Padding(pd.Left + Amount.Left, pd.Top + Amount.Top, pd.Right + Amount.Right, pd.Bottom + Amount.Bottom);
      }

      public static Padding Inflate(this Padding pd, int Amount) {
        return new Padding(pd.Left + Amount, pd.Top + Amount, pd.Right + Amount, pd.Bottom + Amount);
      }

      /// <summary>
      /// Subtracts side by side with no floor at zero in this code. MinLimit(0) can be applied to
      /// the result to keep the sides non-negative.
      /// </summary>
      public static Padding Deflate(this Padding pd, Padding Amount) {
        return new Padding(pd.Left - Amount.Left, pd.Top - Amount.Top, pd.Right - Amount.Right, pd.Bottom - Amount.Bottom);
      }

      public static Padding Deflate(this Padding pd, int Amount) {
        return new Padding(pd.Left - Amount, pd.Top - Amount, pd.Right - Amount, pd.Bottom - Amount);
      }

      /// <summary>
      /// Shift moves the content box while keeping its total padding. A positive Horizontal adds to
      /// Left and takes from Right, which moves the content right. A positive Vertical adds to Top
      /// and takes from Bottom, which moves the content down.
      /// </summary>
      public static Padding Shift(this Padding pd, int Horizontal, int Vertical) {
        // Example: (5,5,5,5).Shift(2, -1) gives (7,4,3,6), and both Left + Right and Top + Bottom
        // stay 10.
        return new Padding(pd.Left + Horizontal, pd.Top + Vertical, pd.Right - Horizontal, pd.Bottom - Vertical);
      }

      /// <summary>
      /// Moves the content by Amount towards Direction. Any direction other than the four named
      /// ones returns pd unchanged.
      /// </summary>
      public static Padding Shift(this Padding pd, int Amount, AlignmentDirection Direction) {
        switch (Direction) {
          case AlignmentDirection.Right: return pd.Shift(  Amount, 0);
          case AlignmentDirection.Left:  return pd.Shift(- Amount, 0);
          // Top passes a negative vertical shift. Example: (5,5,5,5) shifted 2 toward Top becomes
          // (5,3,5,7).
          case AlignmentDirection.Top:   return pd.Shift(0, - Amount);
          case AlignmentDirection.Bottom:return pd.Shift(0,   Amount);
          default: return pd;
        }
      }

      public static Padding Abs(this Padding pd) {
        return new Padding(Math.Abs(pd.Left), Math.Abs(pd.Top), Math.Abs(pd.Right), Math.Abs(pd.Bottom));
      }
      
      /// <summary>
      /// Compares the four sides directly, so only (0,0,0,0) passes.
      /// </summary>
      public static bool IsEmpty(this Padding pd) {
        return (pd.Left == 0) && (pd.Top == 0) && (pd.Right == 0) && (pd.Bottom == 0);
      }

      /// <summary>
      /// Strict on all four sides at once, so this is not a total order. Example: neither (1,1,1,5)
      /// nor (2,2,2,2) IsLessThan the other.
      /// </summary>
      public static bool IsLessThan(this Padding pd1, Padding pd2) {
        return (pd1.Left < pd2.Left) && (pd1.Top < pd2.Top) && (pd1.Right < pd2.Right) && (pd1.Bottom < pd2.Bottom);
      }

      /// <summary>
      /// Like IsLessThan but allows ties, so equal paddings return true.
      /// </summary>
      public static bool IsLessOrEqual(this Padding pd1, Padding pd2) {
        return (pd1.Left <= pd2.Left) && (pd1.Top <= pd2.Top) && (pd1.Right <= pd2.Right) && (pd1.Bottom <= pd2.Bottom);
      }

      /// <summary>
      /// Returns the storage size of one pixel for the listed formats and -1 for any other value.
      /// Canonical counts as 32 bits.
      /// </summary>
      public static int BitsPerPixel(this PixelFormat PixelFormat) {
        switch (PixelFormat) {
          case PixelFormat.Format1bppIndexed: return 1;
          case PixelFormat.Format4bppIndexed: return 4;
          case PixelFormat.Format8bppIndexed: return 8;
          case PixelFormat.Format16bppRgb555:
          case PixelFormat.Format16bppRgb565:
          case PixelFormat.Format16bppArgb1555:
          case PixelFormat.Format16bppGrayScale: return 16;
          case PixelFormat.Format24bppRgb: return 24;
          case PixelFormat.Format32bppPArgb:
          case PixelFormat.Canonical:
          case PixelFormat.Format32bppArgb: return 32;
          case PixelFormat.Format48bppRgb: return 48;
          case PixelFormat.Format64bppArgb: return 64;
          default: return -1;
        }
      }

      /// <summary>
      /// Bits per channel sample. Formats not listed, such as 4 and 8 bpp indexed and 16 bpp RGB
      /// 565, give -1.
      /// </summary>
      public static int BitsPerColor(this PixelFormat PixelFormat) {
        switch (PixelFormat) {
          case PixelFormat.Format1bppIndexed: return 1;
          case PixelFormat.Format16bppRgb555:
          case PixelFormat.Format16bppArgb1555: return 5;
          case PixelFormat.Format24bppRgb:
          case PixelFormat.Format32bppPArgb:
          case PixelFormat.Canonical:
          case PixelFormat.Format32bppArgb: return 8;
          case PixelFormat.Format16bppGrayScale:
          case PixelFormat.Format48bppRgb: 
          case PixelFormat.Format64bppArgb: return 16;
          default: return -1;
        }
      }

      public static string DisplayName(this PixelFormat PixelFormat) {
        switch (PixelFormat) {
          case PixelFormat.Format1bppIndexed: return "1 bpp indexed";
          case PixelFormat.Format16bppArgb1555: return "16 bpp ARGB (555)";
          case PixelFormat.Format16bppRgb555: return "16 bpp RGB (555)";
          case PixelFormat.Format16bppRgb565: return "16 bpp RGB (565)";
          case PixelFormat.Format24bppRgb: return "24 bpp RGB";
          case PixelFormat.Format32bppArgb:
          case PixelFormat.Canonical: return "32 bpp ARGB";
          case PixelFormat.Format32bppPArgb: return "32 bpp ARGB (pre-multiplied)";
          case PixelFormat.Format16bppGrayScale: return "16 bpp gray";
          case PixelFormat.Format48bppRgb: return "48 bpp RGB";
          case PixelFormat.Format64bppArgb: return "64 bpp ARGB";
          default: 
                  // A format with no name here still gets a size label when BitsPerPixel knows it.
                  // Example: 4 bpp indexed yields "4 bpp (unspecified)". Otherwise the text is
                  // "unknown pixel format".
                  int bpp = PixelFormat.BitsPerPixel();
                  if (bpp > 0)
                    return PixelFormat.BitsPerPixel().ToString() + " bpp (unspecified)";
                  else
                    return "unknown pixel format";
        }
      }

      public static int BytesPerPixel(this PixelFormat PixelFormat) {
        // Integer division: 24 bpp gives 3 and 64 bpp gives 8, while 1 and 4 bpp give 0. The -1 of
        // unknown formats also truncates to 0.
        return PixelFormat.BitsPerPixel() / 8;
      }
      
      /// <summary>
      /// Indexed formats count as one channel, as does 16 bpp gray. Argb1555 counts its one-bit
      /// alpha as a fourth channel. Any other value gives -1.
      /// </summary>
      public static int ColorChannels(this PixelFormat PixelFormat) {
        switch (PixelFormat) {
          case PixelFormat.Format1bppIndexed:
          case PixelFormat.Format4bppIndexed:
          case PixelFormat.Format8bppIndexed:
          case PixelFormat.Format16bppGrayScale: return 1;
          case PixelFormat.Format16bppRgb555:
          case PixelFormat.Format16bppRgb565:
          case PixelFormat.Format24bppRgb:
          case PixelFormat.Format48bppRgb: return 3;
          case PixelFormat.Format16bppArgb1555:
          case PixelFormat.Format32bppPArgb:
          case PixelFormat.Canonical:
          case PixelFormat.Format32bppArgb:
          case PixelFormat.Format64bppArgb: return 4;
          default: return -1;
        }
      }

      /// <summary>
      /// Copies color, width and dash style, plus the dash pattern only when the style is Custom.
      /// No other pen property, such as caps or alignment, is copied.
      /// </summary>
      public static void CopyFrom(this Pen PenTo, Pen PenFrom) {
	PenTo.Color = PenFrom.Color;
	PenTo.Width = PenFrom.Width;
	PenTo.DashStyle = PenFrom.DashStyle;
	if (PenFrom.DashStyle == DashStyle.Custom)
	  PenTo.DashPattern = PenFrom.DashPattern;
      }

      public static Point Abs(this Point pt) {
        return new Point(Math.Abs(pt.X), Math.Abs(pt.Y));
      }
      
      public static Point Add(this Point pt, int dx, int dy) {
        return new Point(pt.X + dx, pt.Y + dy);
      }

      public static Point Add(this Point pt, Point pt_Diff) {
        return new Point(pt.X + pt_Diff.X, pt.Y + pt_Diff.Y);
      }

      public static Point Subtract(this Point pt, Point pt_Diff) {
        return new Point(pt.X - pt_Diff.X, pt.Y - pt_Diff.Y);
      }
      
      public static Size ToSize(this Point pt) {
        return new Size(pt.X, pt.Y);
      }
      
      public static Rectangle ToRectangle(this Point TopLeft, Size sz) {
        return new Rectangle(TopLeft, sz);
      }

      public static Rectangle ToRectangle(this Point TopLeft, int Width, int Height) {
        return new Rectangle(TopLeft.X, TopLeft.Y, Width, Height);
      }

      /// <summary>
      /// Places a rectangle of size sz so that pt is the anchor named by Align. Example: pt
      /// (100,50), sz (40,20) and MiddleCenter give (80,40,40,20). Halving uses integer division,
      /// so a width of 41 is offset by 20. Values outside the nine alignments return an empty
      /// Rectangle.
      /// </summary>
      public static Rectangle ToRectangle(this Point pt, Size sz, ContentAlignment Align) {
        switch (Align) {
          case System.Drawing.ContentAlignment.TopLeft      :
              return new Rectangle(pt, sz);
          case System.Drawing.ContentAlignment.TopCenter    :
              return new Rectangle(pt.X - sz.Width / 2, pt.Y,               sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.TopRight     :
              return new Rectangle(pt.X - sz.Width,     pt.Y,               sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.MiddleLeft   : 
              return new Rectangle(pt.X,                pt.Y - sz.Height/2, sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.MiddleCenter : 
              return new Rectangle(pt.X - sz.Width / 2, pt.Y - sz.Height/2, sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.MiddleRight  : 
              return new Rectangle(pt.X - sz.Width,     pt.Y - sz.Height/2, sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.BottomLeft   :
              return new Rectangle(pt.X,                pt.Y - sz.Height,   sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.BottomCenter :
              return new Rectangle(pt.X - sz.Width / 2, pt.Y - sz.Height,   sz.Width, sz.Height);
          case System.Drawing.ContentAlignment.BottomRight  :
              return new Rectangle(pt.X - sz.Width,     pt.Y - sz.Height,   sz.Width, sz.Height);
          default: return new Rectangle();
        }
      }

      /// <summary>
      /// A square of side Dim, anchored the same way.
      /// </summary>
      public static Rectangle ToSquare(this Point pt, int Dim, ContentAlignment Align) {
        return ToRectangle(pt, new Size(Dim, Dim), Align);
      }

      /// <summary>
      /// Builds a rectangle from two anchor points and their alignments. The alignments must differ
      /// both horizontally and vertically, or an exception is thrown, so TopLeft with TopRight is
      /// rejected.
      /// </summary>
      public static Rectangle ToRectangle(this Point pt1, ContentAlignment pt1Align, Point pt2, ContentAlignment pt2Align) {
        HorizontalAlignment haPt1 = pt1Align.HorizontalAlignment();
        HorizontalAlignment haPt2 = pt2Align.HorizontalAlignment();
        VerticalAlignment   vaPt1 = pt1Align.VerticalAlignment();
        VerticalAlignment   vaPt2 = pt2Align.VerticalAlignment();
        if (vaPt1 == vaPt2)
        throw new System.Exception("DrawingFormsExtensions.ToRectangle: Defining points pt1 = " + pt1.ToString() + " and pt2 = " + pt2.ToString() + " cannot have the same vertical alignment '" + vaPt1.ToString() + "', pt1 alignment = '" + pt1Align.ToString() + "', pt2 alignment = '" + pt2Align.ToString() + "'.");
         if (haPt1 == haPt2)
          throw new System.Exception("DrawingFormsExtensions.ToRectangle: Defining points pt1 = " + pt1.ToString() + " and pt2 = " + pt2.ToString() + " cannot have the same horizontal alignment '" + haPt1.ToString() + "', pt1 alignment = '" + pt1Align.ToString() + "', pt2 alignment = '" + pt2Align.ToString() + "'.");

        // Left to Right spans the full width, while any pair that involves Center spans half of it
        // and is doubled. Example: pt1 Center at x = 50 and pt2 Left at x = 30 give -2·(30-50) =
        // 40. Points placed opposite to the order their alignments imply give a negative width.
        int Width = 0;
        switch (haPt1) {
          case System.Windows.Forms.HorizontalAlignment.Left:
            switch (haPt2) {
              case System.Windows.Forms.HorizontalAlignment.Center: Width =   2 * (pt2.X - pt1.X); break;
              case System.Windows.Forms.HorizontalAlignment.Right:  Width =       (pt2.X - pt1.X); break;
            }
            break;
          case System.Windows.Forms.HorizontalAlignment.Center:
            switch (haPt2) {
              case System.Windows.Forms.HorizontalAlignment.Left:   Width = - 2 * (pt2.X - pt1.X); break;
              case System.Windows.Forms.HorizontalAlignment.Right:  Width =   2 * (pt2.X - pt1.X); break;
            }
            break;
          case System.Windows.Forms.HorizontalAlignment.Right:
            switch (haPt2) {
              case System.Windows.Forms.HorizontalAlignment.Left:   Width =     - (pt2.X - pt1.X); break;
              case System.Windows.Forms.HorizontalAlignment.Center: Width = - 2 * (pt2.X - pt1.X); break;
            }
            break;
        }
        // Height uses the same scheme. Example: pt1 Top at y = 10 and pt2 Middle at y = 30 give
        // 2·(30-10) = 40.
        int Height = 0;
        switch (vaPt1) {
          case BasicsWinCtrl.VerticalAlignment.Top:
            switch (vaPt2) {
              case BasicsWinCtrl.VerticalAlignment.Middle: Height =   2 * (pt2.Y - pt1.Y); break;
              case BasicsWinCtrl.VerticalAlignment.Bottom: Height =       (pt2.Y - pt1.Y); break;
            }
            break;
          case BasicsWinCtrl.VerticalAlignment.Middle:
            switch (vaPt2) {
              case BasicsWinCtrl.VerticalAlignment.Top:    Height = - 2 * (pt2.Y - pt1.Y); break;
              case BasicsWinCtrl.VerticalAlignment.Bottom: Height =   2 * (pt2.Y - pt1.Y); break;
            }
            break;
          case BasicsWinCtrl.VerticalAlignment.Bottom:
            switch (vaPt2) {
              case BasicsWinCtrl.VerticalAlignment.Top:    Height =     - (pt2.Y - pt1.Y); break;
              case BasicsWinCtrl.VerticalAlignment.Middle: Height = - 2 * (pt2.Y - pt1.Y); break;
            }
            break;
        }
        // The size is positioned from pt1 using pt1's own alignment, so pt2 contributes only
        // through Width and Height. Example: pt1 TopLeft (0,0) and pt2 BottomRight (40,20) give
        // (0,0,40,20).
        return pt1.ToRectangle(new Size(Width, Height), pt1Align);
      }

      public static Rectangle ToRectangle(this Point TopLeft) {
        return new Rectangle(TopLeft, new Size());
      }

      /// <summary>
      /// The size is BottomRight minus TopLeft, so a BottomRight above or left of TopLeft yields a
      /// negative width or height.
      /// </summary>
      public static Rectangle ToRectangle(this Point TopLeft, Point BottomRight) {
        return new Rectangle(TopLeft, new Size(BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y));
      }

      /// <summary>
      /// Places sz so that pt sits at the same relative position ptRef has in recRef. Example:
      /// ptRef (50,50) in (0,0,100,100) is (0.5,0.5), so pt (200,200) with sz (40,20) gives a
      /// rectangle starting at (180,190).
      /// </summary>
      public static Rectangle ToRectangle(this Point pt, Size sz, Point ptRef, Rectangle recRef) {
        PointF ptRel = ptRef.ToRelative(recRef);
        return new Rectangle(new Point(ToInt(pt.X - ptRel.X * sz.Width), ToInt(pt.Y - ptRel.Y * sz.Height)), sz);
      }
     
      /// <summary>
      /// Orders by X, then by Y, and returns +1 when pt has the smaller coordinate. An ascending
      /// sort with this comparison therefore puts larger X first. Equal points give 0.
      /// </summary>
      public static int CompareTo(this Point pt, Point pt_Compare) {
        if (pt.X < pt_Compare.X)
          return +1;
        else if (pt.X > pt_Compare.X)
          return -1;
        else if (pt.Y < pt_Compare.Y)
          return +1;
        else if (pt.Y > pt_Compare.Y)
          return -1;
        else return 0;
      }

      /// <summary>
      /// Returns fractions of the width and height, measured from the rectangle's top-left.
      /// Example: (25,50) in (0,0,100,100) gives (0.25,0.5). A zero width or height divides by zero
      /// in double and gives infinity or NaN.
      /// </summary>
      public static PointF ToRelative(this Point pt, Rectangle ScaleFrom) {
        return new PointF((float) ((double) (pt.X - ScaleFrom.X)/ (double) ScaleFrom.Width), (float) ((double) (pt.Y - ScaleFrom.Y)/ (double) ScaleFrom.Height));
      }
      
      /// <summary>
      /// The point's fraction within ScaleFrom is applied to ScaleTo by Scale, and the result is
      /// converted back by ToPoint.
      /// </summary>
      public static Point Transform(this Point pt, Rectangle ScaleFrom, Rectangle ScaleTo) {
        return pt.ToRelative(ScaleFrom).Scale(ScaleTo).ToPoint();
      }

      public static PointPolarF ToPointPolarF(this Point pt) {
        return new PointPolarF(new PointF((float) pt.X, (float) pt.Y));
      }

      public static PointF ToPointF(this Point pt) {
        return new PointF((float) pt.X, (float) pt.Y);
      }

      public static bool IsLeft(this Point pt, Point PointCompare) {
        return pt.X < PointCompare.X;
      }

      public static bool IsRight(this Point pt, Point PointCompare) {
        return pt.X > PointCompare.X;
      }

      public static bool IsAbove(this Point pt, Point PointCompare) {
        return pt.Y < PointCompare.Y;
      }

      public static bool IsBelow(this Point pt, Point PointCompare) {
        return pt.Y > PointCompare.Y;
      }
        
      public static Point Negative(this Point pt) {
        return new Point(-pt.X, -pt.Y);
      }

      public static Point Clone(this Point pt) {
        return new Point(pt.X, pt.Y);
      }
      
      /// <summary>
      /// Returns the largest absolute coordinate. Example: (-7,3) gives 7.
      /// </summary>
      public static float NormMax(this Point pt) {
        return Math.Max(Math.Abs((float) pt.X), Math.Abs((float) pt.Y));
      }
      
      /// <summary>
      /// Returns the Euclidean length. Example: (3,4) gives 5. The squares are summed in int before
      /// the square root, so coordinates beyond about 46340 in magnitude overflow.
      /// </summary>
      public static float NormSqr(this Point pt) {
        return (float) Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
      }
      
      /// <summary>
      /// Rotates about RotCenter in polar form: translate to the center, add RotAngleDeg to the
      /// angle, convert back and translate back.
      /// </summary>
      public static Point Rotate(this Point pt, Point RotCenter, float RotAngleDeg) {
        PointPolarF pp = pt.Subtract(RotCenter).ToPointPolarF();
        pp.AlphaDeg += RotAngleDeg;
        return pp.Point.Add(RotCenter);
      }
      
      /// <summary>
      /// Adds a polar offset of length Distance at AngleDeg to pt.
      /// </summary>
      public static Point AddRadial(this Point pt, float AngleDeg, float Distance) {
        return new PointPolarF(AngleDeg, Distance).Point.Add(pt);
      }
      
      /// <summary>
      /// Clamps each coordinate into the normalized rectangle. Right and Bottom equal X + Width and
      /// Y + Height, so the clamped point can land on those edges.
      /// </summary>
      public static Point Restrict(this Point pt, Rectangle Enclosure) {
        Enclosure = Enclosure.Normalize();
        return new Point(Math.Max(Enclosure.Left, Math.Min(Enclosure.Right,  pt.X)), Math.Max(Enclosure.Top, Math.Min(Enclosure.Bottom, pt.Y)));
      }
      
      /// <summary>
      /// Takes the minimum of each coordinate separately, so the result can differ from both
      /// inputs. Example: (1,5) and (3,2) give (1,2).
      /// </summary>
      public static Point Min(this Point pt1, Point pt2) {
        return new Point(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y));
      }
      
  }

}
