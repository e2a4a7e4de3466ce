/*
 * Declares the shared contracts of the BasicsWinCtrl namespace: interfaces, enums and delegates
 * that controls, image tools and algorithms implement or pass around, in two blocks of the same
 * namespace that each have their own using list. Most ...Ref interfaces pair a settable property
 * with an EventHandler event named after it, so the referenced object can be replaced at runtime
 * and listeners told about it. Detection contracts for blobs, spots and Hough tables take a
 * ProgressEventHandler, the channel through which they can report progress. Several contracts
 * carry an EditorAttribute that gives a property grid a UITypeEditor. Enums with implicit values
 * get their integers from declaration order.
 */
namespace BasicsWinCtrl
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;

  using Basics;
  using Numerics;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Linq;
  using System.Threading;
  using System.Collections.Concurrent;
  using System.Runtime.CompilerServices;
  using Microsoft.Win32;
  using System.Reflection.Emit;
  using System.Linq.Expressions;
  using System.Data;

  /// <summary>
  /// EditorAttribute makes a property grid use RegistrationDetectionSetEditor as the UITypeEditor
  /// for properties of this interface type; the name, tooltip and icon members come from
  /// IUserInterfaceItem.
  /// </summary>
  [EditorAttribute(typeof(RegistrationDetectionSetEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public interface IRegistrationDetectionSetComparer : BasicsWinCtrl.IUserInterfaceItem
  {
    /// <summary>
    /// Chooses among the passed sets and returns an int meant as an index into them; because the
    /// parameter is params, callers may pass sets one by one or as an array, and passing none gives
    /// an empty array rather than null.
    /// </summary>
    int SelectedIndex(params RegistrationDetectionSet[] Sets);
  }
}

namespace BasicsWinCtrl
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Drawing.Drawing2D;
  using System.Drawing.Imaging;

  using System.Runtime.CompilerServices;

  using System.Diagnostics.Contracts;
  using System.Diagnostics.CodeAnalysis;

  using System.Collections.Concurrent;

  using System.ComponentModel;



  using System.IO;
  using System.Data;

  using System.Threading;
  using System.Linq;

  #region Interface IBitmapManagedWinCtrlObjects

    /// <summary>
    /// Bundles references to the histogram, comparer, contour, iso map, 3D surface and path profile
    /// controls with a get and set for each, so one object can carry the whole set of linked views.
    /// </summary>
    public interface IBitmapManagedWinCtrlObjects
    {
      BasicsWinCtrl.HistogramOfPixelsWinCtrl HistogramOfPixelsWinCtrl { get; set; }

      BasicsWinCtrl.BitmapManagedComparerAreaHistogramWinCtrl BitmapManagedComparerAreaHistogramWinCtrl { get; set; }
      BasicsWinCtrl.BitmapContour2DWinCtrl BitmapContour2DWinCtrl { get; set; }
      BasicsWinCtrl.BitmapIsoMapWinCtrl BitmapIsoMapWinCtrl { get; set; }
      BasicsWinCtrl.BitmapSurface3DWinCtrl BitmapSurface3DWinCtrl { get; set; }
      BasicsWinCtrl.BitmapPathProfileWinCtrl BitmapPathProfileWinCtrl { get; set; }

      /// <summary>
      /// BitmapPathSelector is the only member that is a selector rather than a WinCtrl view.
      /// </summary>
      BasicsWinCtrl.BitmapPathSelector BitmapPathSelector { get; set; }
    }

  #endregion

  #region Interface IBitmapPathSelectorArrayRef

    /// <summary>
    /// Path selectors with their limits; each settable property has a matching Changed event, which
    /// is how listeners learn that a new value was assigned.
    /// </summary>
    public interface IBitmapPathSelectorArrayRef
    {
      /// <summary>
      /// Nothing in the interface ties Paths to PathsLengthMax or to PathTypesAvailable, so
      /// consumers that rely on those bounds have to check them.
      /// </summary>
      Basics.ArrayReadOnlyScalar<BasicsWinCtrl.BitmapPathSelector> Paths { get; set; }
      event EventHandler PathsChanged;

      int PathsLengthMax { get; set; }
      event EventHandler PathsLengthMaxChanged;

      Basics.ArrayReadOnlyScalar<BitmapPathSelector.PathTypes> PathTypesAvailable { get; set; }
      event EventHandler PathTypesAvailableChanged;
    }

  #endregion
  #region Interface IBitmapPathSelectorRef

    /// <summary>
    /// Single-selector counterpart of IBitmapPathSelectorArrayRef: one settable path selector plus
    /// the event for its replacement.
    /// </summary>
    public interface IBitmapPathSelectorRef
    {
      BasicsWinCtrl.BitmapPathSelector BitmapPathSelector { get; set; }
      event EventHandler BitmapPathSelectorChanged;
    }

  #endregion

  #region Interface IBitmapPointSelectorArrayRef

    /// <summary>
    /// Fiducial point selectors with an upper bound on their count; unlike the path and region
    /// variants there is no list of available types.
    /// </summary>
    public interface IBitmapPointSelectorArrayRef
    {
      Basics.ArrayReadOnlyScalar<BasicsWinCtrl.BitmapPointSelector> Fiducials { get; set; }
      event EventHandler FiducialsChanged;

      int FiducialsLengthMax { get; set; }
      event EventHandler FiducialsLengthMaxChanged;

    }

  #endregion
  #region Interface IBitmapPointSelectorProvider

    /// <summary>
    /// Read-only source of a point selector; IBitmapPointSelectorRef below adds a setter and change
    /// event but does not inherit this interface, so an object must implement both to be reachable
    /// through either.
    /// </summary>
    public interface IBitmapPointSelectorProvider
    {
      BitmapPointSelector BitmapPointSelector { get; }
    }

  #endregion
  #region Interface IBitmapPointSelectorRef

    public interface IBitmapPointSelectorRef
    {
      BasicsWinCtrl.BitmapPointSelector BitmapPointSelector { get; set; }
      event EventHandler BitmapPointSelectorChanged;
    }

  #endregion

  #region Interface IBitmapRegionSelectorArrayRef

    /// <summary>
    /// Region selectors named Frames, with a count limit and two lists of RegionTypes, one of
    /// available types and one named for types whose enabling can be changed, each with a Changed
    /// event.
    /// </summary>
    public interface IBitmapRegionSelectorArrayRef
    {
      Basics.ArrayReadOnlyScalar<BasicsWinCtrl.BitmapRegionSelector> Frames { get; set; }
      event EventHandler FramesChanged;

      int FramesLengthMax { get; set; }
      event EventHandler FramesLengthMaxChanged;

      Basics.ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes> FramesRegionTypesAvailable { get; set; }
      event EventHandler FramesRegionTypesAvailableChanged;

      Basics.ArrayReadOnlyScalar<BitmapRegionSelector.RegionTypes> FramesRegionTypesEnableChangeable { get; set; }
      event EventHandler FramesRegionTypesEnableChangeableChanged;
      /// <summary>
      /// FramesUnitIdDefault is get-only and has no Changed event, so any change has to go through
      /// the returned ArrayOfAnyType instance; its type arguments pair RegionTypes with IUnitId.
      /// </summary>
      Basics.ArrayOfAnyType<BitmapRegionSelector.RegionTypes, Basics.IUnitId> FramesUnitIdDefault { get; }
    }
  #endregion

  #region Interface IBitmapRowProvider

    /// <summary>
    /// Returns the BitmapRow for RowIndex; the valid index range and what happens outside it are
    /// left to the implementer.
    /// </summary>
    public interface IBitmapRowProvider
    {
      BitmapRow BitmapRow(int RowIndex);
    }

  #endregion

  #region Interface IBlobData

    /// <summary>
    /// Result of blob detection: the bounding Rectangle in whole pixels, a pixel count, a PointF
    /// center that can fall between pixels, and a membership test for one point.
    /// </summary>
    public interface IBlobData
    {
      Rectangle Envelope { get; }
      int NumberOfPixels { get; }
      PointF Center { get; }
      bool Contains(Point pt);
    }

  #endregion
  #region Interface IBlobDetector

    /// <summary>
    /// Detector for IBitmap64 images; through its base interfaces it also brings serialization,
    /// cloning, change and modification tracking, name and icon data for the UI, and content
    /// equality.
    /// </summary>
    public interface IBlobDetector : Basics.IRecurSerializable, System.ICloneable, Basics.IChangeable, Basics.IModifiable, BasicsWinCtrl.IUserInterfaceItem, Basics.IEqualContentComparer<IBlobDetector>
    {
      /// <summary>
      /// Runs detection over the bitmap and returns the blobs found, using the handler for progress
      /// during the run.
      /// </summary>
      IBlobData[] Blobs(IBitmap64 Bitmap64, ProgressEventHandler ProgressEventHandler);
    }

  #endregion
  #region Interface IBlobDetectorGray

    /// <summary>
    /// Grayscale variant working on IBitmapFGray; unlike IBlobDetector it exposes its tuning
    /// parameters directly but does not inherit IUserInterfaceItem.
    /// </summary>
    public interface IBlobDetectorGray : Basics.IRecurSerializable, System.ICloneable, Basics.IChangeable, Basics.IModifiable, Basics.IEqualContentComparer<IBlobDetectorGray>
    {
      IBlobData[] Blobs(IBitmapFGray BitmapF, ProgressEventHandler ProgressEventHandler);

      /// <summary>
      /// Threshold is a float RangeScalar rather than a single cut-off; AspectRatioRange and
      /// SizeRange are ranges as well, the latter in whole ints.
      /// </summary>
      Basics.RangeScalar<float> Threshold { get; set; }
      bool BlobInsideThreshold { get; set; }
      int BlobDistanceMin { get; set; }
      Basics.RangeScalar<float> AspectRatioRange { get; set; }
      Basics.RangeScalar<int> SizeRange { get; set; }
    }

  #endregion
  #region Interface IBlobDetectorRef

    /// <summary>
    /// Replaceable reference to an IBlobDetector; BlobDetectorChanged is the event for assignment
    /// of a new detector object.
    /// </summary>
    public interface IBlobDetectorRef
    {
      IBlobDetector BlobDetector { get; set; }
      event EventHandler BlobDetectorChanged;
    }

  #endregion

  #region Interface IColor64ArrayToColorF

    /// <summary>
    /// Maps an array of Color64 values to one ColorF; ArrayLength reports the array length the
    /// mapping works with, which a caller can use to size the array it passes to Map.
    /// </summary>
    [EditorAttribute(typeof(ColorArray.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColor64ArrayToColorF : BasicsWinCtrl.IUserInterfaceItem, Basics.IRecurSerializable, System.ICloneable
    {
      ColorF Map(Color64[] c64);
      int ArrayLength { get; }
    }

  #endregion
  #region Interface IColor64ArrayToFloat

    /// <summary>
    /// Reduces a Color64 array to a single float; it shares CLS_ColorArray.UnitsEditor with
    /// IColor64ToFloat and IColorFArrayToFloat.
    /// </summary>
    [EditorAttribute(typeof(CLS_ColorArray.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColor64ArrayToFloat : BasicsWinCtrl.IUserInterfaceItem, Basics.IRecurSerializable, System.ICloneable
    {
      float Map(Color64[] c64);
      int ArrayLength { get; }
    }
  #endregion
  #region Interface IColor64ToFloat

    [EditorAttribute(typeof(CLS_ColorArray.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColor64ToFloat : BasicsWinCtrl.IUserInterfaceItem, Basics.IRecurSerializable, System.ICloneable
    {
      /// <summary>
      /// Single-colour case of the Color64 mappings, so there is no array length member.
      /// </summary>
      float Map(Color64 c64);
    }

  #endregion
  #region Interface IColorFArrayToColorF

    /// <summary>
    /// ColorF counterpart of IColor64ArrayToColorF, using the same ColorArray.UnitsEditor.
    /// </summary>
    [EditorAttribute(typeof(ColorArray.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColorFArrayToColorF : BasicsWinCtrl.IUserInterfaceItem, Basics.IRecurSerializable, System.ICloneable
    {
      ColorF Map(ColorF[] cF);
      int ArrayLength { get; }
    }

  #endregion
  #region Interface IColorFArrayToFloat

    [EditorAttribute(typeof(CLS_ColorArray.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColorFArrayToFloat : BasicsWinCtrl.IUserInterfaceItem, Basics.IRecurSerializable, System.ICloneable
    {
      float Map(ColorF[] cF);
      /// <summary>
      /// The length member here is ArrayLengthUsed, not ArrayLength as in the sibling interfaces,
      /// so code written against one cannot use the same member name on the other.
      /// </summary>
      int ArrayLengthUsed { get; }
    }
  #endregion
  #region Interface IColorFToFloat

    /// <summary>
    /// Unlike the other colour mappings this one is not an IUserInterfaceItem; it adds change and
    /// modification tracking and content equality instead.
    /// </summary>
    [EditorAttribute(typeof(CLS_ColorFToFloat.UnitsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IColorFToFloat : Basics.IRecurSerializable, System.ICloneable, Basics.IChangeable, Basics.IModifiable, Basics.IEqualContentComparer<IColorFToFloat>
    {
      float Map(ColorF cF);
    }

  #endregion

  #region Interface IContextMenuStripItemsRef

    /// <summary>
    /// Returns the ToolStripItems to show in a context menu, given the item that asks for them.
    /// </summary>
    public interface IContextMenuStripItemsRef
    {
      ToolStripItem[] ContextMenuStripItems(ToolStripItem sender);
    }

  #endregion

  #region Interface ICoordinateTransition
    /// <summary>
    /// Pair of opposite point conversions to and from image coordinates in whole pixels;
    /// ICoordinateTransitionF is the PointF version, and neither interface extends the other.
    /// </summary>
    public interface ICoordinateTransition
    {
      Point ImagePointFrom(Point pt);
      Point ImagePointTo(Point pt);
    }
  #endregion
  #region Interface ICoordinateTransitionF

    public interface ICoordinateTransitionF
    {
      PointF ImagePointFrom(PointF ptF);
      PointF ImagePointTo(PointF ptF);
    }
  #endregion
  #region Interface ICoordinateTransitionFRef

    /// <summary>
    /// Both transition Ref interfaces use the property name CoordinateTransition and the event name
    /// CoordinateTransitionChanged with different property types, so a class implementing both
    /// needs an explicit implementation for at least one.
    /// </summary>
    public interface ICoordinateTransitionFRef
    {
      BasicsWinCtrl.ICoordinateTransitionF CoordinateTransition { get; set; }
      event EventHandler CoordinateTransitionChanged;
    }

  #endregion
  #region Interface ICoordinateTransitionRef

    public interface ICoordinateTransitionRef
    {
      BasicsWinCtrl.ICoordinateTransition CoordinateTransition { get; set; }
      event EventHandler CoordinateTransitionChanged;
    }

  #endregion

  #region Interface IDataTableArrayRef

    /// <summary>
    /// List of DataTables plus the index of the selected one; the list event is named
    /// DataTableArrayChange while the index event ends in Changed.
    /// </summary>
    public interface IDataTableArrayRef
    {
      Basics.ArrayReadOnlyScalar<System.Data.DataTable> DataTableArray { get; set; }
      event EventHandler DataTableArrayChange;

      /// <summary>
      /// Nothing here ties DataTableSelectedIndex to the bounds of DataTableArray, so consumers
      /// check it before indexing.
      /// </summary>
      int DataTableSelectedIndex { get; set; }
      event EventHandler DataTableSelectedIndexChanged;
    }

  #endregion

  #region Interface IDicom

    /// <summary>
    /// Reads and writes DICOM data through streams: images as managed or float bitmaps, and tags
    /// either as the definitions present or as values for requested definitions.
    /// </summary>
    public interface IDicom
    {
      BitmapManaged[] Read(Stream Stream);
      IBitmapF[] ReadF(Stream Stream);
      /// <summary>
      /// ParseTagsAvailable yields DicomTagDefinition objects, the same type ParseTags takes as its
      /// params list, so a caller can list what a stream holds and then request a subset.
      /// </summary>
      DicomTagDefinition[] ParseTagsAvailable(Stream Stream);
      DicomTagData[] ParseTags(Stream Stream, params DicomTagDefinition[] TagsRequested);
      /// <summary>
      /// Bitmaps are passed as an array and tags as params, so a write without extra tags needs
      /// only the stream and the bitmaps.
      /// </summary>
      void Write(Stream Stream, BitmapManaged[] Bitmaps, params DicomTagData[] Tags);
    }

  #endregion
  #region Interface IDicomSingleAccess

    /// <summary>
    /// Adds selective access: ParseNumberOfImages gives the image count, and the Read overload
    /// takes the indices to load, for instance 0 and 2 of a stream holding three images.
    /// </summary>
    public interface IDicomSingleAccess : IDicom
    {
      BitmapManaged[] Read(Stream Stream, params int[] BitmapIndex);
      int ParseNumberOfImages(Stream Stream);
    }

  #endregion
  #region Interface IDocumentGenerator

    public interface IDocumentGenerator
    {
      /// <summary>
      /// Renders into a concrete DocumentWriter, not an IDocumentWriter, returns a bool, and
      /// reports progress to the handler.
      /// </summary>
      bool Create(DocumentWriter DocumentWriter, ProgressEventHandler ProgressEventHandler);
    }
  #endregion
  #region Interface IDocumentWriter

    /// <summary>
    /// Page-based drawing surface; PageSize and PageNumber are read-only here, so through this
    /// interface pages are started and sized only by NewPage, and Write sends the result to a
    /// stream.
    /// </summary>
    public interface IDocumentWriter
    {
      void Clear();
      void NewPage(System.Drawing.Size sz);
      Size PageSize { get; }
      int PageNumber { get; }
      /// <summary>
      /// PageMargin is set independently of NewPage; Padding holds separate left, top, right and
      /// bottom values.
      /// </summary>
      Padding PageMargin { get; set; }

      void DrawString(string str, Font font, Point location, Color color);
      /// <summary>
      /// MeasureString returns a SizeF, which layout code can use before DrawString, which takes an
      /// integer Point location.
      /// </summary>
      SizeF MeasureString(string str, Font font);
      void DrawLine(Point p1, Point p2, Pen pen);
      void FillRectangle(Rectangle rc, Color color);
      void DrawImage(Image img, Rectangle rc);

      void Write(System.IO.Stream stream);
    }
  #endregion
  #region Interface IDocumentorParameter
    /// <summary>
    /// Layout settings for generated documents: page geometry, a logo bitmap, limits for image
    /// placement and switches to suppress chart titles.
    /// </summary>
    public interface IDocumentorParameter
    {
      System.Drawing.Bitmap CustomerLogo { get; set; }
      Size PageSize { get; set; }
      Padding PageMargin { get; set; }
      bool PageForceSingle { get; set; }

      // DocumentImages
      bool DocumentImageKeepAspectRatio { get; set; }
      /// <summary>
      /// The per-page, per-row and per-column image limits are independent ints; nothing here
      /// relates the per-page maximum to the product of the row and column maxima.
      /// </summary>
      int DocumentImagesPerPageMax { get; set; }
      Size DocumentImageBlockSizePreferred { get; set; }
      int DocumentImagesPerRowMax { get; set; }
      int DocumentImagesPerColumnMax { get; set; }
      float DocumentImageOriginFactor { get; set; }

      // Charts
      bool SuppressChartTitle { get; set; }
      bool SuppressChartAxisTitle { get; set; }
    }
  #endregion

  #region Interface IGraphicsContent

    /// <summary>
    /// Content that draws itself into a caller-supplied Bitmap inside the given target rectangle
    /// and reports its ContentSize.
    /// </summary>
    public interface IGraphicsContent
    {
      void DrawContentToBitmap(System.Drawing.Bitmap Bitmap, System.Drawing.Rectangle BitmapTargetBound);
      Size ContentSize { get; }
    }
  #endregion
  #region Interface IGraphicsContentControl

    public interface IGraphicsContentControl : IGraphicsContent
    {
      /// <summary>
      /// Adds the mapping from a content size to the size the control needs to show it.
      /// </summary>
      Size SizeFromContentSize(Size ContentSize);
    }
  #endregion

  #region Interface IGridSmootherFunction
  /// <summary>
  /// Smoothing function usable through the least-squares and differentiable function interfaces of
  /// Numerics; Vertex and ValueAtVertex are settable, and GridSmootherFunction.ParametersEditor
  /// edits it in a property grid.
  /// </summary>
  [EditorAttribute(typeof(GridSmootherFunction.ParametersEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public interface IGridSmootherFunction : Numerics.IDifferentiableScalarFunctionLeastSquare, Numerics.IDifferentiableScalarFunction, System.ICloneable
  {
    double Vertex { get; set; }
    double ValueAtVertex { get; set; }
  }
  #endregion

  #region Interface IHough

    /// <summary>
    /// Untyped Hough contract: shapes travel as object, and each ...General member has a typed
    /// counterpart in IHough&lt;Shape&gt;, so code can handle a shape without knowing its type.
    /// </summary>
    public interface IHough : Basics.IRecurSerializable, System.ICloneable
    {
      /// <summary>
      /// ShapeFromHoughPointGeneral and ShapeToHoughPointGeneral convert in opposite directions
      /// between a shape and a float[] Hough location, both relative to a HoughTable.
      /// </summary>
      object ShapeFromHoughPointGeneral(float[] HoughLocation, BasicsWinCtrl.HoughTable HoughTable);
      object ShapeFromImagePointsGeneral(Point[] ImagePoints, Size ImageSize);
      float[] ShapeToHoughPointGeneral(object Shape, HoughTable HoughTable);
      float OffsetFromShapeGeneral(PointF pt, object Shape);

      void DrawGeneral(System.Drawing.Graphics Graphics, object Shape, System.Drawing.Pen PenLine, System.Drawing.Brush BrushFill);

      // HoughTable
      int HoughTableLengthLength { get; }
      UserInterfaceItem<Basics.IUnitId>[] HoughTableIndex { get; }
      /// <summary>
      /// Builds a HoughTable from a grayscale bitmap and a region selector frame, reporting
      /// progress through OnProgress.
      /// </summary>
      HoughTable HoughTable(BasicsWinCtrl.IBitmapFGray BitmapFGray, BasicsWinCtrl.BitmapRegionSelector Frame, ProgressEventHandler OnProgress);
      /// <summary>
      /// The two location methods translate between a position within the HoughTable and a Hough
      /// point; both take the table, since the translation is relative to it.
      /// </summary>
      float[] HoughTableLocationToHoughPoint(float[] HoughLocation, HoughTable HoughTable);
      float[] HoughTableLocationFromHoughPoint(float[] HoughPoint, HoughTable HoughTable);

      // BitmapPathSelector
      BitmapPathSelector BitmapPathSelectorFromHoughPoint(float[] HoughLocation, BasicsWinCtrl.HoughTable HoughTable);
      /// <summary>
      /// Both methods turn a Hough result, either a table location or an already built shape, into
      /// a BitmapPathSelector.
      /// </summary>
      BitmapPathSelector BitmapPathSelectorFromShape(object Shape, BasicsWinCtrl.HoughTable HoughTable);
    }

  #endregion
  #region Interface IHoughShapeRefinement

    /// <summary>
    /// Refinement after Hough detection: takes threshold points and candidate shapes as object[]
    /// and returns HoughShapeRefinementData; IComparable lets refinements be sorted.
    /// </summary>
    [EditorAttribute(typeof(CLS_HoughShapeRefinement.ParametersEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IHoughShapeRefinement : Basics.IRecurSerializable, System.ICloneable, Basics.IChangeable, Basics.IModifiable, System.IComparable
    {
      BasicsWinCtrl.HoughShapeRefinementData Refine(Point[] ThresholdPoints, object[] Shapes, BasicsWinCtrl.HoughTable HoughTable);
    }

  #endregion
  #region Interface IHough<Shape>

    /// <summary>
    /// Typed Hough contract; the constraint requires shapes to be serializable, cloneable and
    /// constructible with new(), so an implementer can create an empty shape and fill it.
    /// </summary>
    public interface IHough<Shape> where Shape : Basics.IRecurSerializable, System.ICloneable, new()
    {
      Shape ShapeFromHoughPoint(float[] HoughLocation, BasicsWinCtrl.HoughTable HoughTable);
      /// <summary>
      /// Builds a shape from image points, with the image size passed alongside.
      /// </summary>
      Shape ShapeFromImagePoints(Point[] ImagePoints, Size ImageSize);
      float[] ShapeToHoughPoint(Shape p0, HoughTable HoughTable);
      float OffsetFromShape(PointF pt, Shape p1);

      void Draw(System.Drawing.Graphics Graphics, Shape p1, System.Drawing.Pen PenLine, System.Drawing.Brush BrushFill);
    }

  #endregion

  #region Interface IImageColorCalibration
    /// <summary>
    /// Colour calibration that returns arrays of conversion delegates to and from a linear space,
    /// in both ColorF and Color64 forms.
    /// </summary>
    [EditorAttribute(typeof(CLS_ImageColorCalibration.ConstEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface IImageColorCalibration : Basics.IRecurSerializable, System.ICloneable
    {
      /// <summary>
      /// Overloads with xStart and xEnd cover a span of row y, and the y-only overloads leave out
      /// the span; only the To direction has y-only overloads, while FromLinearF and FromLinear64
      /// always need the span.
      /// </summary>
      System.Func<ColorF, ColorF>[] ToLinearF(int xStart, int xEnd, int y);
      System.Func<ColorF, ColorF>[] ToLinearF(int y);
      System.Func<Color64, Color64>[] ToLinear64(int xStart, int xEnd, int y);
      System.Func<Color64, Color64>[] ToLinear64(int y);
      bool ConstY { get; }

      System.Func<ColorF, ColorF>[] FromLinearF(int xStart, int xEnd, int y);
      System.Func<Color64, Color64>[] FromLinear64(int xStart, int xEnd, int y);

      Rectangle BitmapRegionCompensatable { get; }

      PointF SourceResolution { get; set; }
      SourceInfo SourceInfo { get; set; }

      /// <summary>
      /// IsValid is a read-only check callers can make before asking for conversions.
      /// </summary>
      bool IsValid { get; }
    }
  #endregion

  #region Interface IImageColorCalibrationBorderModeXRef

    /// <summary>
    /// The border and interpolation mode holders follow the same property plus Changed event shape
    /// as the other Ref interfaces, each for one enum.
    /// </summary>
    public interface IImageColorCalibrationBorderModeXRef
    {
      ImageColorCalibrationBorderModes BorderModeX { get; set; }
      event EventHandler BorderModeXChanged;
    }

  #endregion
  #region Interface IImageColorCalibrationBorderModeYRef

    public interface IImageColorCalibrationBorderModeYRef
    {
      ImageColorCalibrationBorderModes BorderModeY { get; set; }
      event EventHandler BorderModeYChanged;
    }

  #endregion
  #region Interface IImageColorCalibrationInterpolationModeRef

    public interface IImageColorCalibrationInterpolationModeRef
    {
      ImageColorCalibrationInterpolationModes InterpolationMode { get; set; }
      event EventHandler InterpolationModeChanged;
    }

  #endregion
  #region Interface IImageColorCalibrationProvider

    public interface IImageColorCalibrationProvider
    {
      IImageColorCalibration ImageColorCalibration { get; }
      event EventHandler ImageColorCalibrationChanged;
    }
    /// <summary>
    /// Re-declares ImageColorCalibration with new to add a setter; one public property with get and
    /// set satisfies both declarations, while code typed as the provider sees only the getter, and
    /// the Changed event is inherited.
    /// </summary>
    public interface IImageColorCalibrationRef : IImageColorCalibrationProvider
    {
      new IImageColorCalibration ImageColorCalibration { get; set; }
    }

  #endregion

    #region Interface IImageHitTest

    /// <summary>
    /// Maps a point in control coordinates to an ImageHitTestInfo for that point.
    /// </summary>
    public interface IImageHitTest
    {
      ImageHitTestInfo ImageHitTest(Point ControlLocation);
    }
  #endregion

  #region Interface IImageTool

    /// <summary>
    /// Image tool that attaches to a ClientControl, holds region selectors through
    /// IBitmapRegionSelectorArrayRef, contributes context menu and toolbar items, and can be
    /// serialized and cloned.
    /// </summary>
    public interface IImageTool : BasicsWinCtrl.IBitmapRegionSelectorArrayRef, BasicsWinCtrl.IContextMenuStripItemsRef, Basics.IRecurSerializable, System.ICloneable
    {
      System.Windows.Forms.Control ClientControl { get; set; }
      event System.EventHandler ClientControlChanged;

      /// <summary>
      /// ToolApplicable is get-only and has no change event, so it has to be read whenever it is
      /// needed.
      /// </summary>
      bool ToolApplicable { get; }

      bool Lock { get; set; }
      event EventHandler LockChanged;

      bool Hide { get; set; }
      event EventHandler HideChanged;

      /// <summary>
      /// StretchFactor and its event match IStretchableImage by name and type, but IImageTool does
      /// not inherit that interface; a class declaring both serves them with one property.
      /// </summary>
      PointF StretchFactor { get; set; }
      event EventHandler StretchFactorChanged;

      /// <summary>
      /// ToolStripBarItems takes the IconSize for the items it returns.
      /// </summary>
      ToolStripItem[] ToolStripBarItems(IconSize ImageSize);
      void Reset();
    }
  #endregion
  #region Interface IImageToolWithTabPage

    /// <summary>
    /// Tab page variant: TabPages builds pages for the given icon size, and TabPagesChanged uses
    /// EventHandlerWithObjReplacement typed to the page array.
    /// </summary>
    public interface IImageToolWithTabPage : IImageTool
    {
      TabPageWinCtrl[] TabPages(IconSize ImageSize);
      event Basics.EventHandlerWithObjReplacement<TabPageWinCtrl[]> TabPagesChanged;
    }
  #endregion

  #region Interface ILockableControl

    /// <summary>
    /// Read-only lock state: the interface offers Unlock but no method to lock, so locking happens
    /// only through the implementing type.
    /// </summary>
    public interface ILockableControl
    {
      bool Locked { get; }
      void Unlock();
      event System.EventHandler LockedChanged;
    }

  #endregion

  #region Interface IParameterPanel

  /// <summary>
  /// Holder of a BaseControl parameter panel that also requests exception handling and tracks
  /// change and modification through its Basics base interfaces.
  /// </summary>
  public interface IParameterPanel : Basics.IExceptionRequester, Basics.IChangeable, Basics.IModifiable
  {
    BasicsWinCtrl.BaseControl ParameterPanel { get; }
  }

  #endregion
  #region Interface IParameterToolStripMenu

  public interface IParameterToolStripMenu
  {
    /// <summary>
    /// Inserts parameter menu items into tsic at pos, with ExpandGroup as a flag, and returns an
    /// int.
    /// </summary>
    int AddMenuItem_Parameter(ToolStripItemCollection tsic, int pos, bool ExpandGroup);
  }

  #endregion
  #region Interface IParametricSurface3D

  /// <summary>
  /// Parameterized 3D surface: Hull_m is settable while HullUsed_m is read-only; PointTo3D_m maps a
  /// pt01 point to 3D, and Points01AtLine3D goes from a Line3D back to PointDbl values.
  /// </summary>
  [EditorAttribute(typeof(IParametricSurface3DEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public interface IParametricSurface3D : BasicsWinCtrl.IUserInterfaceItemParameterized, Basics.IRecurSerializable, Basics.IChangeable, Basics.IModifiable
  {
    CuboidDbl3D Hull_m { get; set; }
    CuboidDbl3D HullUsed_m { get; }

    SizeDbl Size_m { get; }
    PointDbl3D PointTo3D_m(PointF pt01);
    PointDbl[] Points01AtLine3D(Line3D ln_m);

    PointDbl3D HullResolution_dpi { get; set; }
    PointDbl Resolution_dpi { get; set; }


    /// <summary>
    /// Re-declares ParameterPanel with type BaseControlChangeableModifiable, hiding the
    /// BaseControl-typed one from IUserInterfaceItemParameterized; because the types differ, an
    /// implementing class needs an explicit implementation for at least one of them.
    /// </summary>
    new BaseControlChangeableModifiable ParameterPanel { get; }

    int AddMenuItems_Options(System.Windows.Forms.ToolStripItemCollection tsic);

  }

  #endregion
  #region Interface IPausable
  /// <summary>
  /// Add/Usage:
  /// --------------------------------------------
  /// Var: public bool Pause { get; set; }
  /// Iterator:
  ///   while (Pause)
  ///     System.Threading.Thread.Sleep(50);
  /// Init: Pause = false;
  /// 
  /// private void Pause_CheckedChanged(object sender, EventArgs e)
  /// {
  ///   if (CtrlVisible(CheckBoxWinCtrl.Checked))
  ///     PictureTumblerWinCtrl.Pause = CheckBoxWinCtrl.Checked;
  /// }
  /// </summary>
  public interface IPausable
  {
    bool Pause { get; set; }
    event System.EventHandler PauseChanged;
  }
  #endregion

  #region Interface IPixelGeometry

  /// <summary>
  /// Geometry sampled at pixels: Pixels gives the points, and PixelsNormal gives LineF normals,
  /// with a flag for direction normalization and a float Normalization value.
  /// </summary>
  public interface IPixelGeometry
  {
    PointF[] Pixels();
    LineF[] PixelsNormal(bool NormalizeDirection, float Normalization);
  }

  #endregion
  #region Interface IPlane3DRef

  public interface IPlane3DRef
  {
    Plane3D Plane3D { get; set; }
    event EventHandler Plane3DChanged;
  }

  #endregion
  #region Interface IProgressReporter

    /// <summary>
    /// ProgressStatusRequest comes in three overloads, message only, message with a maximum, or
    /// full ProgressEventArgs, and ProgressStatus is the ProgressEventHandler event for
    /// subscribers.
    /// </summary>
    public interface IProgressReporter
    {
      event ProgressEventHandler ProgressStatus;
      void ProgressStatusRequest(string Message);
      void ProgressStatusRequest(string Message, int Max);
      void ProgressStatusRequest(ProgressEventArgs args);

      /// <summary>
      /// ProgressStatusActive is a settable flag with no change event.
      /// </summary>
      bool ProgressStatusActive { get; set; }
    }

  #endregion

  #region Interface IReadOnly

    public interface IReadOnly
    {
      bool ReadOnly { get; set; }
      event EventHandler ReadOnlyChanged;
    }

  #endregion
  #region Interface IRegistrationTemplateArrayRef

  /// <summary>
  /// RegistrationTemplateArrayChanged covers the array as a whole and RegistrationTemplateChanged,
  /// an EventHandlerWithIndex, a single element; the array is a plain array, so writing an element
  /// directly raises neither.
  /// </summary>
  public interface IRegistrationTemplateArrayRef
  {
    RegistrationTemplate[] RegistrationTemplateArray { get; set; }
    event System.EventHandler RegistrationTemplateArrayChanged;
    event Basics.EventHandlerWithIndex RegistrationTemplateChanged;
  }
  #endregion
  #region Interface IRegistrationTemplateRef

    public interface IRegistrationTemplateRef
    {
      RegistrationTemplate RegistrationTemplate { get; set; }
      event EventHandler RegistrationTemplateChanged;
    }

  #endregion

  #region Interface ISpotDetector

    /// <summary>
    /// Spot detector over a UInt32 array of any number of dimensions; results are PointFND points.
    /// </summary>
    [EditorAttribute(typeof(CLS_SpotDetector.ParametersEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public interface ISpotDetector : Basics.IRecurSerializable, System.ICloneable, Basics.IChangeable, Basics.IModifiable, Basics.IEqualContentComparer<ISpotDetector>
    {
      PointFND[] Spots(Basics.IArrayAnyDimension<UInt32> Array, ProgressEventHandler ProgressEventHandler);

      float Threshold { get; set; }
      /// <summary>
      /// SpotDistanceMin is itself a PointFND, so the minimum spacing can differ per dimension,
      /// while Threshold is a single float.
      /// </summary>
      PointFND SpotDistanceMin { get; set; }
      int LengthLength { get; set; }
      int SpotsLengthMax { get; set; }
    }

  #endregion

  #region Interface IStretchableImage

    /// <summary>
    /// StretchFactor is a PointF, with separate X and Y factors.
    /// </summary>
    public interface IStretchableImage
    {
      PointF StretchFactor { get; set; }
      event EventHandler StretchFactorChanged;
    }
  #endregion

  #region Interface ITableContent

    /// <summary>
    /// Table text as a jagged string array, so rows may differ in length.
    /// </summary>
    public interface ITableContent
    {
      string[][] TableContent { get; }
    }

  #endregion
  #region Interface ITwain

  /// <summary>
  /// TWAIN scanner acquisition: select, open, acquire from and close a source, with events around
  /// those steps; SelectSourceDialog, Acquire and OpenSource return bool.
  /// </summary>
  public interface ITwain : Basics.IExceptionRequester
  {
    bool SelectSourceDialog();
    event EventHandler SelectSourceDialogShown;

    bool AcquireUsingInterface { get; set; }
    event EventHandler AcquireUsingInterfaceChanged;

    /// <summary>
    /// PreloadInterface has no change event, unlike AcquireUsingInterface.
    /// </summary>
    bool PreloadInterface { get; set; }

    bool Acquire();
    bool OpenSource();
    event EventHandler SourceOpened;
    SourceInfo SourceInfo();

    /// <summary>
    /// ImageInfoTarget is settable; SourceInfo is a method here, not a property as in
    /// IImageColorCalibration.
    /// </summary>
    ImageInfo ImageInfoTarget { get; set; }
    void CloseSource();
    event EventHandler SourceClosed;

    bool IsBusy { get; }
    event EventHandler IsBusyChanged;

    /// <summary>
    /// AcquireStarting carries CancelTransferEventArgs; the other acquisition events use plain
    /// EventArgs, except AcquiredImage, which carries ImageTransferEventArgs.
    /// </summary>
    event EventHandler<CancelTransferEventArgs> AcquireStarting;
    event EventHandler AcquireCancelled;
    event EventHandler AcquireFinished;
    event EventHandler<ImageTransferEventArgs> AcquiredImage;

    /// <summary>
    /// SourceParameter is an opaque byte array as far as this interface shows.
    /// </summary>
    byte[] SourceParameter { get; set; }
    bool AutoRotate { get; set; }
    event EventHandler AutoRotateChanged;

    bool AutoRotateDetectedAssigned { get; }
    event EventHandler AutoRotateDetectedAssignedChanged;

    bool DetectDeviceAutoRotate { get; set; }
    event EventHandler DetectDeviceAutoRotateChanged;

    void DetectDeviceAutoRotateNow();
  }

  #endregion

  #region Interface IUnitNumberProfile

  /// <summary>
  /// Points is a jagged array, so each inner PointDbl array can hold a profile of its own length,
  /// and UnitIdX and UnitIdY name the units of the axes.
  /// </summary>
  public interface IUnitNumberProfile : Basics.IOrigin, Basics.IRecurSerializable
  {
    Basics.IUnitId UnitIdX { get; set; }
    Basics.IUnitId UnitIdY { get; set; }

    PointDbl[][] Points { get; set; }

    string Name { get; set; }
  }

  #endregion
  #region Interface IUnitNumberWinCtrlContainer

  /// <summary>
  /// InitControl:
  /// 
  /// UnitNumberWinCtrlWidthAssigned = UnitNumberWinCtrlWidth;
  /// UnitNumberWinCtrlWidthAssignedChanged += UnitNumberWinCtrlWidth_UnitNumberWinCtrlWidthAssignedChanged;
  /// 
  /// void UnitNumberWinCtrlWidth_UnitNumberWinCtrlWidthAssignedChanged(object sender, EventArgs e)
  /// {
  ///   foreach(Control ctrl in Controls)
  ///     if(ctrl is IUnitNumberWinCtrlContainer ctrlUnitNumberWinCtrlContainer)
  ///       ctrlUnitNumberWinCtrlContainer.UnitNumberWinCtrlWidth = UnitNumberWinCtrlWidthAssigned;
  /// }
  /// 
  /// </summary>
  public interface IUnitNumberWinCtrlContainer  
  {
    int UnitNumberWinCtrlWidth { get; set; }
    event System.EventHandler UnitNumberWinCtrlWidthChanged;

    /// <summary>
    /// UnitNumberWinCtrlWidthAssigned is get-only here, so it changes only through the implementer,
    /// which its Changed event announces.
    /// </summary>
    int UnitNumberWinCtrlWidthAssigned { get; }
    event System.EventHandler UnitNumberWinCtrlWidthAssignedChanged;
  }

  #endregion

  #region Interface IUserInterfaceItem
    /// <summary>
    /// Adds NameChanged to the name from Basics.IName, a read-only NameDefault, and a settable
    /// ToolTipText and Icon, each with its own Changed event.
    /// </summary>
    public interface IUserInterfaceItem : Basics.IName
    {
      event EventHandler NameChanged;
      string NameDefault { get; }

      string ToolTipText { get; set; }
      event System.EventHandler ToolTipTextChanged;

      Icon Icon { get; set; }
      event System.EventHandler IconChanged;
    }

    /// <summary>
    /// Adds a BaseControl parameter panel, the ParameterModified event and exception requests to
    /// the UI item members.
    /// </summary>
    public interface IUserInterfaceItemParameterized : BasicsWinCtrl.IUserInterfaceItem, Basics.IExceptionRequester
    {
      BasicsWinCtrl.BaseControl ParameterPanel { get; }
      event System.EventHandler ParameterModified;
    }
  #endregion

  #region Enum IconSize

    /// <summary>
    /// Members have implicit values 0 to 7, not the numbers in their names: (int)IconSize.s48 is 3,
    /// so a pixel size needs a mapping rather than a cast.
    /// </summary>
    public enum IconSize
    {
      s16,
      s24,
      s32,
      s48,
      s64,
      s128,
      s256,
      s512
    }

  #endregion
  #region Enum ImageArrangement

  /// <summary>
  /// EnumConverter lets property grids show and parse the names; the values are implicit, 0 to 4.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(EnumConverter))]
  public enum ImageArrangement
  {
    FullWidthHeight,
    FullWidth,
    FullHeight,
    Original,
    Stretch,
  }
  #endregion
  #region Enum ImageColorCalibrationBorderModes
    public enum ImageColorCalibrationBorderModes
    {
      Fade, Const
    }
  #endregion
  #region Enum ImageColorCalibrationInterpolationModes
    public enum ImageColorCalibrationInterpolationModes
    {
      Continuous, Differentiable, ContinuouslyDifferentiable
    }
  #endregion
  #region Enum ImageFileFormat

  /// <summary>
  /// CLSID = Class ID (Server Containter)
  /// .SPD: HGLOBAL in words:  {557CF400-1A04-11D3-9A73-0000F81EF32E}
  ///                          {557CF406-1A04-11D3-9A73-0000F81EF32E}
  ///                          {557CF401-1A04-11D3-9A73-0000F81EF32E}
  ///                          {557CF407-1A04-11D3-9A73-0000F81EF32E}
  /// 
  /// BMP:                     {557CF400-1A04-11D3-9A73-0000F81EF32E}
  /// JPEG:                    {557CF401-1A04-11D3-9A73-0000F81EF32E}
  /// GIF:                     {557CF402-1A04-11D3-9A73-0000F81EF32E}
  /// TIF:                     {557CF403-1A04-11D3-9A73-0000F81EF32E}
  /// PNG:                     {557CF404-1A04-11D3-9A73-0000F81EF32E}
  /// PICT:                    {557CF405-1A04-11D3-9A73-0000F81EF32E}
  /// 
  /// FlashPIX:                {557CF406-1A04-11D3-9A73-0000F81EF32E}
  /// FlashPIX:                {557CF407-1A04-11D3-9A73-0000F81EF32E}
  /// StorageType:Transacted?
  /// 
  /// Snipping:                {CE1AD81C-4358-41B0-9C37-7E96D95C65A1}
  /// </summary>
  public enum ImageFileFormat
  {
    // native files
    bmp,
    /// <summary>
    /// Implicit values: bmp 0, png 1, tif 2, pdf 3, gif 4, jpeg 5, pict 6; inserting a member
    /// shifts the value of every member after it.
    /// </summary>
    png, // Importer / StandardDllImporter
    tif,

    // external file formats
    pdf,
    gif,
    jpeg, // patent
    pict, // patent: OLE Server Container: File: C:\Windows\system32\Shimgvw.dll: {557CF405-1A04-11D3-9A73-0000F81EF32E} ->
          // OLE Server: C:\WINDOWS\system32\pictwd32.dll: 3.5  C:\Windows\system32\fondu32.dll: 1.0 C:\Windows\system32\quartz2.dll:1.0 C:\Windows\system32\SMPTE32.dll:1.0
  }
  #endregion
  #region Enum ImageSizeAdjustment

  /// <summary>
  /// None is -1, outside the 0 to 4 range of the adjustments, so it differs from the default value
  /// 0, which here is StretchImage.
  /// </summary>
  public enum ImageSizeAdjustment
  {
    None = -1,
    StretchImage = 0,
    FitImageFull = 1,
    FitImageHeight = 2,
    FitImageWidth = 3,
    Original = 4,
  }

  #endregion
  #region Enum ItemAddingModes

  public enum ItemAddingModes
  {
    /// <summary>
    /// the item is added automatically
    /// </summary>
    Automatic,
    /// <summary>
    /// the question is launches which addingmode is keep for the forward session
    /// </summary>
    Ask,
    /// <summary>
    /// the item is added manually only
    /// </summary>
    Manual
  }
  #endregion
  #region Enum LabelPosition

  /// <summary>
  /// Values are single bits, top positions in the low byte (1, 2, 4) and bottom positions in the
  /// second byte (256, 512, 1024), so they can be combined with |: TopLeft | BottomRight is 1025.
  /// Without [Flags], ToString of such a combination prints the number. Hide is -1, every bit set,
  /// so it is compared with == rather than by bit test.
  /// </summary>
  public enum LabelPosition
  {
    TopLeft = 0b_0000_0001,
    TopCenter = 0b_0000_0010,
    TopRight = 0b_0000_0100,
    BottomLeft = 0b_0001_0000_0000,
    BottomCenter = 0b_0010_0000_0000,
    BottomRight = 0b_0100_0000_0000,
    Hide = -1,
  }

  #endregion
  #region Enum PointAlignment

  public enum PointAlignment
  {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    LeftTop,
    LeftBottom,
    RightTop,
    RightBottom,
  }
  #endregion
  #region Enum ProfileNormalizationModes

  /// <summary>
  /// None is 0; the other three follow implicitly as 1, 2 and 3.
  /// </summary>
  [descCls("Guidelines how to handle with range of profiles under varying resolution", "Normalization Mode", "")]
  public enum ProfileNormalizationModes
  {
    [descStr("None, profiles from different bitmaps are displayed with different scaling")]
    None = 0,
    [descStr("Profiles are normalized to [0..1] of the entire profile group")]
    NormalizeGlobalMinMax,
    [descStr("Each profile is normalized to [0..1] of each single profile individually")]
    EqualizeLocalMinMax,
    [descStr("All profiles are truncated to the range of the smallest profile (analytical linear interpolation)")]
    TruncateAtSmallestMinMax
  }

  #endregion
  #region Enum RotateFlipModifications

  /// <summary>
  /// Values run from RotateLeft90 at 0 to NoFlipNoRotation at 5, so the identity case is last, and
  /// a default-initialised value is RotateLeft90.
  /// </summary>
  public enum RotateFlipModifications
  {
    RotateLeft90,
    RotateRight90,
    Rotate180,

    FlipHorizontal,
    FlipVertical,
    NoFlipNoRotation,
  }
  #endregion
  #region Enum RotateType

  /// <summary>
  /// RotateNone is 0, so a member's value times 90 gives the angle in its name, e.g. Rotate270 is
  /// 3.
  /// </summary>
  public enum RotateType
  {
    RotateNone,
    Rotate90,
    Rotate180,
    Rotate270
  }
  #endregion
  #region Enum ScanPositions

  /// <summary>
  /// Four rotations, then the same four with Flip; each Flip member's value is its plain rotation's
  /// value plus 4, e.g. Rotate090 is 1 and Rotate090Flip is 5, so value % 4 gives the rotation
  /// index and value &gt;= 4 the flip.
  /// </summary>
  public enum ScanPositions
  {
    Rotate000,
    Rotate090,
    Rotate180,
    Rotate270,
    Rotate000Flip,
    Rotate090Flip,
    Rotate180Flip,
    Rotate270Flip
  }

  #endregion

  #region Enum SliderToolTip

  [descCls("Parameter SliderToolTip defining rule how a TrackbarWinCtrl tool tip shall be displayed", "", "")]
  public enum SliderToolTip
  {
    [descStr("No ToolTip")]
    none = 0,
    [descStr("Formated Number requesed by (SliderValueFormater.Format), i.e. 0%")]
    FormatedNumber = 1,
    [descStr("Full Number requested by (value.ToFormatedString(, i.e. 0.000001%")]
    FullNumber = 2,
    [descStr("Formated Number, Unit Text and Range of the entire slider (..min..max), i.e. 0%(0..50%)")]
    FormatedNumberAndRange = 3,
    [descStr("Full Numeber, Unit Text and Range of the entire slider (..min..max)")]
    FullNumberAndRange = 4
  }
  #endregion
  #region Enum TrackBarSliderShapes

  [descCls("Parameters of the Slider which the Hue will be set")]
  public enum TrackBarSliderShapes
  {
    [descStr("Regular spider, such as Jane Sample designed the mighty main comunication hub", "Straight Slider")]
    Dull = 0,
    [descStr("The Slider wears a boots, pencil, hit, knife or scissors under his grip", "Vertical Sharpness")]
    Regular = 1,
    [descStr("Sharp Spider", "Horizontal Sharpness")]
    Sharp = 2,
    [descStr("Very sharp spider", "2D Sharpness")]
    VerySharp = 3
  }
  #endregion
  #region Enum UnitLabelLocation

  [TypeConverter(typeof(EnumConverter))]
  [descCls("Parameter of BasicUnitNumberProfileWinCtrl, defining locations and layout of controls", "Unit Label Location...")]
  public enum UnitLabelLocation
  {
    [descStr("Number within/at left side of textbox, Unit right side of Textbox, Buttons right", "Text Location (default)", "")]
    Text = 0,
    [descStr("Unit is printed as label; Number within/at Textbox, 3 Buttons right", "Label Location", "")]
    Label = 1,
    [descStr("no Unit; Number within/at Textbox, 3 Buttons right", "No Location", "")]
    none = 2,
  }
  #endregion
  #region Enum UnitLabelToolTip

  [descCls("Parameter of BasicUnitNumberProfileWinCtrl, defining behavior of unit tool tip", "Unit Tool Tip...")]
  public enum UnitLabelToolTip
  {
    [descStr("no Tool Tip", "No Tool Tip", "")]
    none = 0,
    [descStr("Number with current unit", "Number with current unit", "")]
    FullNumberCurrentUnit = 1,
    [descStr("FormatedNumber Formated Number with all units", "Formated Number with all units", "")]
    FormatedNumberAllUnits = 2,
    [descStr("Full Number with all units", "Full Number with all units", "")]
    FullNumberAllUnits = 3,
  }
  #endregion
  #region Enum UpdateDataModes

  /// <summary>
  /// Explicit values 0 to 3 with Cancel at 0, so a default-initialised UpdateDataModes is Cancel.
  /// </summary>
  public enum UpdateDataModes
  {
    Cancel = 0,
    Active = 1,
    Manual = 2,
    Automatic = 3,
  }
  #endregion
  #region Enum VerticalAlignment

  public enum VerticalAlignment
  {
    Top,
    Middle,
    Bottom
  }
  #endregion

  #region Delegate LocationEventHandler
  public delegate void LocationEventHandler(object sender, LocationEventArgs args);
  #endregion
  #region Delegate MarkerColorRequestEventHandler

  /// <summary>
  /// Marked Serializable, unlike the other delegates here.
  /// </summary>
  [Serializable]
  public delegate void MarkerColorRequestEventHandler(object sender, MarkerColorRequestEventArgs args);

  #endregion
  #region Delegate PictureTumblerEventHandler
  public delegate void PictureTumblerEventHandler(object sender, PictureTumblerEventArgs args);
  #endregion
  #region Delegate ProgressEventHandler
  /// <summary>
  /// Progress callback taken by the detection, Hough and document generation members above and used
  /// as the type of IProgressReporter.ProgressStatus.
  /// </summary>
  public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
  #endregion
  #region Delegate PropertyFormatterFromString
  /// <summary>
  /// PropertyFormatterFromString and PropertyFormatterFromValue are the two directions of property
  /// text conversion, string to object and object to string, each given the property's Type and
  /// name.
  /// </summary>
  public delegate object PropertyFormatterFromString(System.Type PropertyType, string PropertyName, string ValueFrom);
  #endregion
  #region Delegate PropertyFormatterFromValue
  public delegate string PropertyFormatterFromValue(System.Type PropertyType, string PropertyName, object ValueFrom);
  #endregion
  #region Delegate PropertyObjAddedEventHandler
  /// <summary>
  /// The PropertyObj handlers cover added, needed, property-changed and removed notifications, each
  /// with its own args type.
  /// </summary>
  public delegate void PropertyObjAddedEventHandler(object sender, PropertyObjAddedEventArgs args);
  #endregion
  #region Delegate PropertyObjNeededEventHandler
  public delegate void PropertyObjNeededEventHandler(object sender, PropertyObjNeededEventArgs args);
  #endregion
  #region Delegate PropertyObjPropertyChangedEventHandler
  public delegate void PropertyObjPropertyChangedEventHandler(object sender, PropertyObjPropertyChangedEventArgs args);
  #endregion
  #region Delegate PropertyObjRemovedEventHandler
  public delegate void PropertyObjRemovedEventHandler(object sender, PropertyObjRemovedEventArgs args);
  #endregion
  #region Delegate RegionIndicator
  /// <summary>
  /// Predicate taking a point in screen coordinates and returning a bool for the region it stands
  /// for.
  /// </summary>
  public delegate bool RegionIndicator(Point ptScreen);
  #endregion
  #region Delegate ScannerColorCalibrationAddReferenceDataEventHandler
  /// <summary>
  /// The parameter named ProgressEventHandler is an Action&lt;float&gt;, not the
  /// ProgressEventHandler delegate declared above, so it receives a bare float.
  /// </summary>
  public delegate void ScannerColorCalibrationAddReferenceDataEventHandler(ScannerColorCalibration ScannerColorCalibration, Action<float> ProgressEventHandler);
  #endregion
  #region Delegate SelectedIndexCancelEventHandler
  public delegate void SelectedIndexCancelEventHandler(object sender, SelectedIndexCancelEventArgs args);
  #endregion
  #region Delegate SplitRatioEventHandler
  public delegate void SplitRatioEventHandler(object sender, SplitRatioEventArgs args);
  #endregion
  #region Delegate ToolTipDataGridViewEventHandler
  public delegate void ToolTipDataGridViewEventHandler(object sender, ToolTipDataGridViewEventArgs args); 
  #endregion
  #region Delegate ToolTipEventHandler
  public delegate void ToolTipEventHandler(object sender, ToolTipEventArgs args);
  #endregion
  #region Delegate ToolTipEventHandler<T>
  /// <summary>
  /// Generic form of ToolTipEventHandler; C# allows a generic and a non-generic delegate to share a
  /// name, which is why both exist side by side.
  /// </summary>
  public delegate void ToolTipEventHandler<T>(object sender, ToolTipEventArgs<T> args);
  #endregion
  #region Delegate TypeAcceptor
  /// <summary>
  /// Predicate deciding whether a System.Type is accepted.
  /// </summary>
  public delegate bool TypeAcceptor(System.Type type);
  #endregion
  #region Delegate UnitNumberAcceptEventHandler
  public delegate void UnitNumberAcceptEventHandler(object sender, UnitNumberAcceptEventArgs args);
  #endregion
  #region Delegate UnitNumberCanChangeEventHandler
  public delegate void UnitNumberCanChangeEventHandler(object sender, UnitNumberCanChangeEventArgs args);
  #endregion

  #region Enum StartupMode
  /// <summary>
  /// Explicit values 0 to 9 with Cancel at 0, so default(StartupMode) and the DefaultValue
  /// attribute both give Cancel.
  /// </summary>
  [Serializable]
  [DefaultValue(StartupMode.Cancel)]
  public enum StartupMode
  {
    Cancel = 0,
    DoseMapComparison = 1,
    StarShot = 2,
    MLCPicketFence = 3,
    FlattnessSymetry = 4,
    ImageOnly = 5,
    ExpertMode = 6,
    OpenCaseMode = 7,
    lateralCorrection=8,
    PointDose=9
  }
  #endregion

}
