using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;
using BasicsWinCtrl;
using Numerics;

namespace PointDoseCtrl.Workflow
{
  /// <summary>
  /// Class containing information and functions related to a chip scanned from the jig sheet, wrapping a BitmapRegionSelector.
  /// </summary>
  public class ScannedChip
  {
    /// <summary>
    /// The one and only constructor using the parent client, the chip location on the scannedSheet and the upper and lower pixel dimensions.
    /// </summary>
    /// <param name="client"> Handle to the clien control (if any).</param>
    /// <param name="location"> String with location of chip on scanned sheet.</param>
    /// <param name="x"> The pixel holding the chip in the x-direction.</param>
    /// <param name="y"> The pixel holding the chip in the y-direction.</param>
    public ScannedChip(Control client, string location, int x, int y)
    {
      Location = location;
      // The frame is fixed at 16 by 16 pixels with its top-left corner at (x, y) and is locked, so
      // a slot cannot be moved or resized by the user and always samples the same jig position.
      Region = new BitmapRegionSelector()
      {
        ClientControl = client,
        Frame = new RectangleF(x, y, 16, 16),
        Shape = BitmapRegionSelector.Shapes.Rectangle,
        RegionType = BitmapRegionSelector.RegionTypes.Inner,
        FrameSizeForced = new SizeF(16, 16),
        Lock = true
      };

      // Re-raise the region's click with the region as sender, so subscribers to this chip see the
      // region object rather than the chip.
      Region.Click += (sender, args) => Click?.Invoke(sender, args);
    }

    /// <summary>
    /// Relay the mouse click event to the internal Region object.
    /// </summary>
    public event EventHandler Click;

    /// <summary>
    /// The region selector associated to this GafPtChip.
    /// </summary>
    public BitmapRegionSelector Region { get; set; }

    /// <summary>
    /// The center of the region.
    /// </summary>
    public PointF Center { get { return Region.Center; } }

    /// <summary>
    /// A string that positions the scanned chip on top of the scanned sheet.
    /// </summary>
    public string Location { get; private set; }

    /// <summary>
    /// A proxy for the underlying region's Hide property. Hides the area if Hide == true.
    /// </summary>
    public bool Hide { get { return Region.Hide; } set { Region.Hide = value; } }

    /// <summary>
    /// A proxy for the underlying region's Lock property. Unable to move the area if Lock == true.
    /// </summary>
    public bool Lock { get { return Region.Lock; } set { Region.Lock = value; } }

    /// <summary>
    ///  A proxy for the underlying region's ClientControl property.
    ///  The selector cannot go beyond the area defined by the paretn client if there is one.
    /// </summary>
    public Control ClientControl { get { return Region.ClientControl; } set { Region.ClientControl = value; } }

    /// <summary>
    /// Statistics limited to the regions area.
    /// </summary>
    /// <param name="bitmap">BitmapManaged.</param>
    /// <returns>ArrayOfAnyType of ColorChannel to ArrayStatistics.</returns>
    public ArrayOfAnyType<ColorChannel, ArrayStatistics> Statistics(BitmapManaged bitmap)
    {
      // The bounding rectangle limits the pixels visited, and the predicate keeps only those
      // inside the selector shape; for a rectangle shape both cover the same 16 by 16 area.
      return bitmap.Bitmap64.Statistics(Region.Frame.ToRectangle(), (x, y) => Region.InSelector(new PointF(x, y), Region.Frame));
    }

    /// <summary>
    /// The layout of the scanned sheet.
    /// </summary>
    public static readonly (string, int, int)[] JigGeometry =
    {
      ("Ref", 124, 110),
      ("Slot 1", 124, 192),
      ("Slot 2", 124, 275),
      ("Slot 3", 124, 357),
      ("Slot 4", 124, 440),
      ("Slot 5", 124, 522),
      ("Slot 6", 124, 605),
      ("Slot 7", 124, 687),
      ("Slot 8", 124, 770),
    };
  }
}
