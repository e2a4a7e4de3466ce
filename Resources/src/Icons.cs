/*
 * Loads .ico images that are embedded as manifest resources in the assembly containing Icons, and
 * returns them as System.Drawing.Icon objects. Get builds a resource name from a fixed prefix, the
 * caller's name and the .ico suffix. It reads that resource from the lazily cached assembly,
 * constructs a fresh Icon, and counts each successful load in a shared static counter that
 * IconsRequested exposes. The nested PreDef class turns each known icon name into a static
 * property that calls Get on every read, so nothing is cached and every read costs one stream load
 * and one counter step. Failures are rethrown wrapped in an Exception whose message names the
 * member and, for Get, the requested icon.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace Resources
{
  /// <summary>
  /// This class provides constants and methods to access icons files embedded in the 'Resources' resource library.
  /// </summary>
  public static class Icons
  {
    #region Data

    /// <summary>
    /// Cache for the assembly that holds the icon resources. It starts null and is filled on the
    /// first read of ResourceAssembly; after that the same Assembly object is returned.
    /// </summary>
    private static Assembly ResourceAssembly_  = null;
    /// <summary>
    /// Running count of icons that Get built successfully. It is shared by every caller in the
    /// process. It is only raised after an Icon has been constructed, so failed lookups do not
    /// count.
    /// </summary>
    private static ulong    IconsRequested_    = 0;
    /// <summary>
    /// Fully transparent white: Color.FromArgb(0, Color.White) keeps white's red, green and blue at
    /// 255 and sets alpha to 0.
    /// </summary>
    private static Color    EmptyColor         = Color.FromArgb(0, Color.White);

    /// <summary>
    /// Returns the assembly in which this class is compiled, which is also where Get expects the
    /// embedded .ico files. It is resolved once on first access and then served from the cache
    /// field.
    /// </summary>
    private static Assembly ResourceAssembly
    {
      get
      {
        try
        {
          // Lazy fill: only the first call finds the field null and stores typeof(Icons).Assembly;
          // every later call skips straight to the return.
          if(ResourceAssembly_ == null)
            ResourceAssembly_ = typeof(Icons).Assembly;
          return ResourceAssembly_;
        }
        catch(Exception exc)
        {
          // Any failure is rewrapped with the prefix "Icons.ResourceAssembly:", because
          // typeof(Icons).Name yields "Icons". The original exception is kept as InnerException,
          // so the root cause stays available to whoever catches it.
          throw new Exception(typeof(Icons).Name + ".ResourceAssembly: Exception accessing resource assembly.", exc);
        }
      }
    }

    /// <summary>
    /// Appended to every requested name, so callers pass bare names such as "ArrowUp" and never the
    /// extension.
    /// </summary>
    private const string suffix = ".ico";

    #endregion // Static class data

    #region Access

    // Single icon based access:

    public static Icon Get(string Name)
    {
      // Builds the manifest resource name, opens its stream, and turns the stream into a new Icon.
      // Each call returns a separate Icon object that this class does not keep. Because Icon is
      // IDisposable, disposing the returned object is left to the caller. Any exception from the
      // lookup or from Icon construction is caught below and rethrown with the icon name attached.
      try
      {
        // Worked example: Name "ArrowUp" gives "Resources.Icons.ArrowUp.ico". Manifest resource
        // lookup is case-sensitive, so "arrowup" would not find that file. A null Name
        // concatenates as nothing and is looked up as "Resources.Icons..ico" instead of being
        // rejected up front. The using block closes the stream once the method leaves it, whether
        // it returns or throws.
        using(Stream stream = ResourceAssembly.GetManifestResourceStream("Resources.Icons." + Name + suffix))
        {
          // If no resource matches the name, GetManifestResourceStream returns null and the Icon
          // constructor does not accept it. The failure then surfaces through the catch below
          // rather than as a null result.
          Icon result = new Icon(stream);
          // Counted only after construction succeeded, so IconsRequested reflects icons actually
          // handed out. Three reads of the same PreDef property raise it by three, because nothing
          // is cached.
          IconsRequested_++;
          // Wraparound guard: when an increment lands on ulong.MaxValue, the counter is reset to
          // 0. The counter therefore never reports MaxValue; the step that would reach it reads 0
          // instead.
          if(IconsRequested_ == ulong.MaxValue)
            IconsRequested_ = 0;
          // Returning from inside the using block still disposes the stream before control reaches
          // the caller. The Icon itself is not disposed here.
          return result;
        }
      }
      catch(Exception exc)
      {
        // Example message for a missing "ArrowUp": "Icons.Get: Exception accessing data of icon
        // 'ArrowUp'.". The caught exception becomes InnerException. Failures from ResourceAssembly
        // arrive here already wrapped, so they appear two levels deep.
        throw new Exception(typeof(Icons).Name + ".Get: Exception accessing data of icon '" + Name + "'.", exc);
      }
    }

    #endregion // Single-icon-based access

    #region Properties

    /// <summary>
    /// Return total number of icons requested by Get() method.
    /// </summary>
    public static ulong IconsRequested
    {
      // Reads the shared counter directly. Its value only grows with successful Get calls and
      // returns to 0 after the wraparound step described in Get.
      get { return IconsRequested_; }
    }

    /// <summary>
    /// Private route to the blank icon. It delegates to PreDef.EmptyIcon, which calls
    /// Get("EmptyIcon"), so the blank image is an embedded file loaded like any other.
    /// </summary>
    private static Icon Empty
    {
      // This indirection means PreDef.Empty and PreDef.EmptyIcon load the same resource, and each
      // read produces a new Icon and one counter step.
      get { return PreDef.EmptyIcon; }
    }

    #endregion // Properties

    /// <summary>
    /// This class provides predefined Icons.
    /// </summary>
    public class PreDef
    {
      /// <summary>
      /// Public face of the blank icon. It goes through the private Icons.Empty, which a nested
      /// class may read, and ends at Get("EmptyIcon"). Renaming that resource therefore means
      /// updating the EmptyIcon property, not this one.
      /// </summary>
      public static Icon Empty
      {
        get { return Icons.Empty; }
      }

      /// <summary>
      /// Every property below this one calls Icons.Get with a fixed string literal. The literal,
      /// not the property name, decides which file is read: the resource name is "Resources.Icons."
      /// plus the literal plus ".ico". A renamed embedded file with an unchanged literal only fails
      /// when the property is read, with the wrapped exception from Get.
      /// </summary>
      public static Icon AAPM
      {
        get { return Icons.Get("AAPM"); }
      }

      public static Icon AbsoluteBlue
      {
        get { return Icons.Get("AbsoluteBlue"); }
      }

      public static Icon AccurayCyberKnife
      {
        get { return Icons.Get("AccurayCyberKnife"); }
      }

      public static Icon AdvancedMaterialsOlive
      {
        get { return Icons.Get("AdvancedMaterialsOlive"); }
      }

      /// <summary>
      /// Despite its name, this loads one single icon, the file whose name is the literal passed to
      /// Get, like every other property here.
      /// </summary>
      public static Icon All
      {
        get { return Icons.Get("All"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.AngleSymbol.ico". It is a separate file from the Angle_ family that
      /// follows, whose names carry an underscore.
      /// </summary>
      public static Icon AngleSymbol
      {
        get { return Icons.Get("AngleSymbol"); }
      }

      /// <summary>
      /// Underscores are kept verbatim in the lookup key, so this reads
      /// "Resources.Icons.Angle_000.ico". The embedded file must carry the same underscore and the
      /// same zero-padded digits.
      /// </summary>
      public static Icon Angle_000
      {
        get { return Icons.Get("Angle_000"); }
      }

      /// <summary>
      /// The trailing letter is part of the key: this reads "Resources.Icons.Angle_045m.ico", and
      /// the next property reads the separate file ending in "045p". Swapping the two literals
      /// would silently swap the images.
      /// </summary>
      public static Icon Angle_045m
      {
        get { return Icons.Get("Angle_045m"); }
      }

      public static Icon Angle_045p
      {
        get { return Icons.Get("Angle_045p"); }
      }

      public static Icon Angle_090m
      {
        get { return Icons.Get("Angle_090m"); }
      }

      public static Icon Angle_090p
      {
        get { return Icons.Get("Angle_090p"); }
      }

      public static Icon Angle_135m
      {
        get { return Icons.Get("Angle_135m"); }
      }

      public static Icon Angle_135p
      {
        get { return Icons.Get("Angle_135p"); }
      }

      /// <summary>
      /// Same pattern at 180: the "m" and "p" siblings are two distinct embedded files, each
      /// fetched fresh on every read.
      /// </summary>
      public static Icon Angle_180m
      {
        get { return Icons.Get("Angle_180m"); }
      }

      public static Icon Angle_180p
      {
        get { return Icons.Get("Angle_180p"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.AreaAbsoluteMm.ico". The lower-case "m" in "Mm" must match the
      /// embedded file, because lookup is case-sensitive.
      /// </summary>
      public static Icon AreaAbsoluteMm
      {
        get { return Icons.Get("AreaAbsoluteMm"); }
      }

      public static Icon AreaPixel
      {
        get { return Icons.Get("AreaPixel"); }
      }

      public static Icon AreaRelative
      {
        get { return Icons.Get("AreaRelative"); }
      }

      /// <summary>
      /// Start of the arrow icons. Each colour or size variant, such as ArrowDown and
      /// ArrowDownGreen, is its own file and is looked up independently.
      /// </summary>
      public static Icon ArrowDown
      {
        get { return Icons.Get("ArrowDown"); }
      }

      public static Icon ArrowDownGreen
      {
        get { return Icons.Get("ArrowDownGreen"); }
      }

      public static Icon ArrowLeft
      {
        get { return Icons.Get("ArrowLeft"); }
      }

      public static Icon ArrowLeftGreen
      {
        get { return Icons.Get("ArrowLeftGreen"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ArrowMinDown.ico". The blue variants below are separate resources,
      /// not recolourings of this one.
      /// </summary>
      public static Icon ArrowMinDown
      {
        get { return Icons.Get("ArrowMinDown"); }
      }

      public static Icon ArrowMinDownBlue
      {
        get { return Icons.Get("ArrowMinDownBlue"); }
      }

      /// <summary>
      /// The "All" suffix selects another file: this reads
      /// "Resources.Icons.ArrowMinDownBlueAll.ico".
      /// </summary>
      public static Icon ArrowMinDownBlueAll
      {
        get { return Icons.Get("ArrowMinDownBlueAll"); }
      }

      public static Icon ArrowMinUpBlueAll
      {
        get { return Icons.Get("ArrowMinUpBlueAll"); }
      }

      public static Icon ArrowRight
      {
        get { return Icons.Get("ArrowRight"); }
      }

      public static Icon ArrowRightGreen
      {
        get { return Icons.Get("ArrowRightGreen"); }
      }

      public static Icon ArrowUp
      {
        get { return Icons.Get("ArrowUp"); }
      }

      public static Icon ArrowUpGreen
      {
        get { return Icons.Get("ArrowUpGreen"); }
      }

      public static Icon AshlandA
      {
        get { return Icons.Get("AshlandA"); }
      }

      /// <summary>
      /// Unlike its neighbours, this property passes a literal that differs from its own name in
      /// letter case and suffix. Because manifest lookup is case-sensitive, the embedded file must
      /// match that literal exactly. Renaming the property leaves the loaded image unchanged, and
      /// renaming the file requires editing the literal.
      /// </summary>
      public static Icon AshlandB
      {
        get { return Icons.Get("ashland2"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Assign.ico". A fresh Icon is returned on each read, so holding one
      /// reference avoids repeated loads.
      /// </summary>
      public static Icon Assign
      {
        get { return Icons.Get("Assign"); }
      }

      /// <summary>
      /// Long descriptive names work the same way: this reads
      /// "Resources.Icons.AutoSearchShiftMaxDifferentXY.ico". The "XY" capitals must match the
      /// file.
      /// </summary>
      public static Icon AutoSearchShiftMaxDifferentXY
      {
        get { return Icons.Get("AutoSearchShiftMaxDifferentXY"); }
      }

      public static Icon AutoSearchShiftMaxSameXY
      {
        get { return Icons.Get("AutoSearchShiftMaxSameXY"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Average.ico". The next property, AverageAbs, is a different file
      /// despite the shared prefix.
      /// </summary>
      public static Icon Average
      {
        get { return Icons.Get("Average"); }
      }

      public static Icon AverageAbs
      {
        get { return Icons.Get("AverageAbs"); }
      }

      /// <summary>
      /// Start of the axis icons. Each of these reads a file named exactly after its literal, for
      /// example "Resources.Icons.AxisBottom.ico".
      /// </summary>
      public static Icon AxisBottom
      {
        get { return Icons.Get("AxisBottom"); }
      }

      public static Icon AxisFull
      {
        get { return Icons.Get("AxisFull"); }
      }

      public static Icon AxisInvert
      {
        get { return Icons.Get("AxisInvert"); }
      }

      public static Icon AxisLeft
      {
        get { return Icons.Get("AxisLeft"); }
      }

      public static Icon AxisNone
      {
        get { return Icons.Get("AxisNone"); }
      }

      public static Icon AxisRight
      {
        get { return Icons.Get("AxisRight"); }
      }

      /// <summary>
      /// The "AxisText" group is a separate set of files from the plain "Axis" ones. AxisTextBottom
      /// and AxisBottom do not share a resource.
      /// </summary>
      public static Icon AxisTextBottom
      {
        get { return Icons.Get("AxisTextBottom"); }
      }

      public static Icon AxisTextIsoCenter
      {
        get { return Icons.Get("AxisTextIsoCenter"); }
      }

      public static Icon AxisTextLeft
      {
        get { return Icons.Get("AxisTextLeft"); }
      }

      public static Icon AxisTextOrigin
      {
        get { return Icons.Get("AxisTextOrigin"); }
      }

      public static Icon AxisTextRight
      {
        get { return Icons.Get("AxisTextRight"); }
      }

      public static Icon AxisTextTop
      {
        get { return Icons.Get("AxisTextTop"); }
      }

      public static Icon AxisTop
      {
        get { return Icons.Get("AxisTop"); }
      }

      public static Icon AxisWithGrid
      {
        get { return Icons.Get("AxisWithGrid"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.AxisZ.ico". The single capital letter is part of the key.
      /// </summary>
      public static Icon AxisZ
      {
        get { return Icons.Get("AxisZ"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.BackBoxRed.ico". The "Plain" variant that follows is its own
      /// embedded file.
      /// </summary>
      public static Icon BackBoxRed
      {
        get { return Icons.Get("BackBoxRed"); }
      }

      public static Icon BackBoxRedPlain
      {
        get { return Icons.Get("BackBoxRedPlain"); }
      }

      /// <summary>
      /// Digits are part of the name: this reads "Resources.Icons.BeamPointMatch2.ico", and the
      /// properties numbered 3 and 4 read their own files.
      /// </summary>
      public static Icon BeamPointMatch2
      {
        get { return Icons.Get("BeamPointMatch2"); }
      }

      public static Icon BeamPointMatch3
      {
        get { return Icons.Get("BeamPointMatch3"); }
      }

      public static Icon BeamPointMatch4
      {
        get { return Icons.Get("BeamPointMatch4"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.BeamReflective.ico"; the sibling BeamTransmissive reads a different
      /// file.
      /// </summary>
      public static Icon BeamReflective
      {
        get { return Icons.Get("BeamReflective"); }
      }

      public static Icon BeamTransmissive
      {
        get { return Icons.Get("BeamTransmissive"); }
      }

      /// <summary>
      /// The literal is all lower case, matching the property name as written. The embedded file
      /// must be lower case too, since "Binoculars" would not be found.
      /// </summary>
      public static Icon binoculars
      {
        get { return Icons.Get("binoculars"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.BitmapPathSelectorProperty.ico"; a failure here is reported with
      /// that name in the wrapped message.
      /// </summary>
      public static Icon BitmapPathSelectorProperty
      {
        get { return Icons.Get("BitmapPathSelectorProperty"); }
      }

      public static Icon BitmapPointerEnvelope
      {
        get { return Icons.Get("BitmapPointerEnvelope"); }
      }

      public static Icon BitmapPointerRegion
      {
        get { return Icons.Get("BitmapPointerRegion"); }
      }

      /// <summary>
      /// Start of the blob detector icons. The Composite and LineMax variants load separate files.
      /// </summary>
      public static Icon BlobDetector
      {
        get { return Icons.Get("BlobDetector"); }
      }

      public static Icon BlobDetectorComposite
      {
        get { return Icons.Get("BlobDetectorComposite"); }
      }

      public static Icon BlobDetectorLineMax
      {
        get { return Icons.Get("BlobDetectorLineMax"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.BmpFilm.ico". Only "B" is capitalised in "Bmp", and the file name
      /// must agree.
      /// </summary>
      public static Icon BmpFilm
      {
        get { return Icons.Get("BmpFilm"); }
      }

      public static Icon Brush
      {
        get { return Icons.Get("Brush"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Calculate.ico". Every read raises IconsRequested by one when it
      /// succeeds.
      /// </summary>
      public static Icon Calculate
      {
        get { return Icons.Get("Calculate"); }
      }

      /// <summary>
      /// Start of the calibration icons. Each name is looked up verbatim, for example
      /// "Resources.Icons.CalibrationAutoSelect.ico".
      /// </summary>
      public static Icon CalibrationAutoSelect
      {
        get { return Icons.Get("CalibrationAutoSelect"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationBorderModeConst.ico"; the Fade variant below is a
      /// separate resource.
      /// </summary>
      public static Icon CalibrationBorderModeConst
      {
        get { return Icons.Get("CalibrationBorderModeConst"); }
      }

      public static Icon CalibrationBorderModeFade
      {
        get { return Icons.Get("CalibrationBorderModeFade"); }
      }

      /// <summary>
      /// Start of the colour dose icons. The Blue, Green, None, Red and Sync variants are
      /// independent files.
      /// </summary>
      public static Icon CalibrationColorDoseBlue
      {
        get { return Icons.Get("CalibrationColorDoseBlue"); }
      }

      public static Icon CalibrationColorDoseGreen
      {
        get { return Icons.Get("CalibrationColorDoseGreen"); }
      }

      public static Icon CalibrationColorDoseNone
      {
        get { return Icons.Get("CalibrationColorDoseNone"); }
      }

      public static Icon CalibrationColorDoseRed
      {
        get { return Icons.Get("CalibrationColorDoseRed"); }
      }

      public static Icon CalibrationColorDoseSync
      {
        get { return Icons.Get("CalibrationColorDoseSync"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationColorDoseSyncReverse.ico". It shares a prefix with
      /// CalibrationColorDoseSync but is a different key.
      /// </summary>
      public static Icon CalibrationColorDoseSyncReverse
      {
        get { return Icons.Get("CalibrationColorDoseSyncReverse"); }
      }

      /// <summary>
      /// Start of the calibration equation icons. Every entry passes its full property name as the
      /// literal, so the resource name is that name between "Resources.Icons." and ".ico".
      /// </summary>
      public static Icon CalibrationEquationAtan
      {
        get { return Icons.Get("CalibrationEquationAtan"); }
      }

      public static Icon CalibrationEquationEBT
      {
        get { return Icons.Get("CalibrationEquationEBT"); }
      }

      public static Icon CalibrationEquationExpLinear
      {
        get { return Icons.Get("CalibrationEquationExpLinear"); }
      }

      public static Icon CalibrationEquationLinear
      {
        get { return Icons.Get("CalibrationEquationLinear"); }
      }

      /// <summary>
      /// "Warning" variants such as this one are separate files from their base equation icon; this
      /// reads "Resources.Icons.CalibrationEquationLinearWarning.ico".
      /// </summary>
      public static Icon CalibrationEquationLinearWarning
      {
        get { return Icons.Get("CalibrationEquationLinearWarning"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationNotAssigned.ico". It is an ordinary lookup and
      /// carries no special fallback behaviour in this class.
      /// </summary>
      public static Icon CalibrationEquationNotAssigned
      {
        get { return Icons.Get("CalibrationEquationNotAssigned"); }
      }

      /// <summary>
      /// Start of the inner power equation icons. Each suffixed variant that follows loads its own
      /// file.
      /// </summary>
      public static Icon CalibrationEquationPowerInner
      {
        get { return Icons.Get("CalibrationEquationPowerInner"); }
      }

      public static Icon CalibrationEquationPowerInnerEBT
      {
        get { return Icons.Get("CalibrationEquationPowerInnerEBT"); }
      }

      public static Icon CalibrationEquationPowerInnerXRQA
      {
        get { return Icons.Get("CalibrationEquationPowerInnerXRQA"); }
      }

      public static Icon CalibrationEquationPowerInnerXRRV
      {
        get { return Icons.Get("CalibrationEquationPowerInnerXRRV"); }
      }

      public static Icon CalibrationEquationPowerOuter
      {
        get { return Icons.Get("CalibrationEquationPowerOuter"); }
      }
      
      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationQuadratic.ico". The Inverse and Warning variants
      /// below differ only by suffix.
      /// </summary>
      public static Icon CalibrationEquationQuadratic
      {
        get { return Icons.Get("CalibrationEquationQuadratic"); }
      }

      public static Icon CalibrationEquationQuadraticInverse
      {
        get { return Icons.Get("CalibrationEquationQuadraticInverse"); }
      }

      public static Icon CalibrationEquationQuadraticInverseWarning
      {
        get { return Icons.Get("CalibrationEquationQuadraticInverseWarning"); }
      }

      public static Icon CalibrationEquationQuadraticWarning
      {
        get { return Icons.Get("CalibrationEquationQuadraticWarning"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationRationalCubic.ico"; the rational group continues
      /// with Linear and Quadratic forms.
      /// </summary>
      public static Icon CalibrationEquationRationalCubic
      {
        get { return Icons.Get("CalibrationEquationRationalCubic"); }
      }

      public static Icon CalibrationEquationRationalCubicWarning
      {
        get { return Icons.Get("CalibrationEquationRationalCubicWarning"); }
      }

      public static Icon CalibrationEquationRationalLinear
      {
        get { return Icons.Get("CalibrationEquationRationalLinear"); }
      }

      /// <summary>
      /// "Marked" variants are distinct resources: this reads
      /// "Resources.Icons.CalibrationEquationRationalLinearMarked.ico".
      /// </summary>
      public static Icon CalibrationEquationRationalLinearMarked
      {
        get { return Icons.Get("CalibrationEquationRationalLinearMarked"); }
      }
      
      public static Icon CalibrationEquationRationalQuadratic
      {
        get { return Icons.Get("CalibrationEquationRationalQuadratic"); }
      }

      public static Icon CalibrationEquationRationalQuadraticWarning
      {
        get { return Icons.Get("CalibrationEquationRationalQuadraticWarning"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationReciprocalLinear.ico"; its Marked sibling is
      /// another file.
      /// </summary>
      public static Icon CalibrationEquationReciprocalLinear
      {
        get { return Icons.Get("CalibrationEquationReciprocalLinear"); }
      }

      public static Icon CalibrationEquationReciprocalLinearMarked
      {
        get { return Icons.Get("CalibrationEquationReciprocalLinearMarked"); }
      }

      /// <summary>
      /// Start of the scaled composite equation icons, which have the longest literals in the
      /// class. Length does not matter to the lookup, but every character, including case, must
      /// match the embedded file.
      /// </summary>
      public static Icon CalibrationEquationScaledComposite
      {
        get { return Icons.Get("CalibrationEquationScaledComposite"); }
      }

      public static Icon CalibrationEquationScaledCompositeCrossMultiplication
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeCrossMultiplication"); }
      }

      public static Icon CalibrationEquationScaledCompositeCrossOffset
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeCrossOffset"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuter
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuter"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterEBT
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterEBT"); }
      }

      /// <summary>
      /// Among the longest keys here. A single typo in such a literal is only detected when the
      /// property is read, as the wrapped exception from Get.
      /// </summary>
      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterEBTMarked
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterEBTMarked"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterXRQA
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterXRQA"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterXRQAMarked
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterXRQAMarked"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterXRRV
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterXRRV"); }
      }

      public static Icon CalibrationEquationScaledCompositeFactorInnerLinearOuterXRRVMarked
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeFactorInnerLinearOuterXRRVMarked"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationScaledCompositeGeneral.ico".
      /// </summary>
      public static Icon CalibrationEquationScaledCompositeGeneral
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeGeneral"); }
      }

      /// <summary>
      /// Start of the "Inner" scaled composite icons. Multiplication, Offset, Power and
      /// ReciprocalLinear are separate files.
      /// </summary>
      public static Icon CalibrationEquationScaledCompositeInner
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInner"); }
      }

      public static Icon CalibrationEquationScaledCompositeInnerMarked
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInnerMarked"); }
      }

      public static Icon CalibrationEquationScaledCompositeInnerMultiplication
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInnerMultiplication"); }
      }

      public static Icon CalibrationEquationScaledCompositeInnerOffset
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInnerOffset"); }
      }

      public static Icon CalibrationEquationScaledCompositeInnerPower
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInnerPower"); }
      }

      public static Icon CalibrationEquationScaledCompositeInnerReciprocalLinear
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeInnerReciprocalLinear"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationScaledCompositeLinearInnerFactorOuter.ico". It
      /// is not the same key as the "FactorInnerLinearOuter" entries above, even though the words
      /// are similar.
      /// </summary>
      public static Icon CalibrationEquationScaledCompositeLinearInnerFactorOuter
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeLinearInnerFactorOuter"); }
      }

      /// <summary>
      /// Start of the "Outer" scaled composite icons.
      /// </summary>
      public static Icon CalibrationEquationScaledCompositeOuterOffset
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeOuterOffset"); }
      }

      public static Icon CalibrationEquationScaledCompositeOuterPower
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeOuterPower"); }
      }

      public static Icon CalibrationEquationScaledCompositeOuterReciprocalLinear
      {
        get { return Icons.Get("CalibrationEquationScaledCompositeOuterReciprocalLinear"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationTable.ico".
      /// </summary>
      public static Icon CalibrationEquationTable
      {
        get { return Icons.Get("CalibrationEquationTable"); }
      }
      /// <summary>
      /// Reads "Resources.Icons.CalibrationEquationWithPoints.ico".
      /// </summary>
      public static Icon CalibrationEquationWithPoints
      {
        get { return Icons.Get("CalibrationEquationWithPoints"); }
      }

      public static Icon CalibrationEquationXRQA
      {
        get { return Icons.Get("CalibrationEquationXRQA"); }
      }

      public static Icon CalibrationEquationXRRV
      {
        get { return Icons.Get("CalibrationEquationXRRV"); }
      }

      /// <summary>
      /// Start of the calibration source and mode icons. Each reads the file named by its literal.
      /// </summary>
      public static Icon CalibrationFromHyperScan
      {
        get { return Icons.Get("CalibrationFromHyperScan"); }
      }

      public static Icon CalibrationGrid
      {
        get { return Icons.Get("CalibrationGrid"); }
      }

      public static Icon CalibrationHyperScan
      {
        get { return Icons.Get("CalibrationHyperScan"); }
      }

      public static Icon CalibrationHyperScanAndSingleChannel
      {
        get { return Icons.Get("CalibrationHyperScanAndSingleChannel"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationHyperScanAveragedCalibrationPatches.ico"; the Corrected
      /// variant below is its own resource.
      /// </summary>
      public static Icon CalibrationHyperScanAveragedCalibrationPatches
      {
        get { return Icons.Get("CalibrationHyperScanAveragedCalibrationPatches"); }
      }

      public static Icon CalibrationHyperScanCorrectedCalibrationPatches
      {
        get { return Icons.Get("CalibrationHyperScanCorrectedCalibrationPatches"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationMultiChannel.ico"; CalibrationSingleChannel is a
      /// separate file.
      /// </summary>
      public static Icon CalibrationMultiChannel
      {
        get { return Icons.Get("CalibrationMultiChannel"); }
      }

      public static Icon CalibrationSingleChannel
      {
        get { return Icons.Get("CalibrationSingleChannel"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibrationSingleChannelSeparatePixelTotalLeastSquare.ico".
      /// </summary>
      public static Icon CalibrationSingleChannelSeparatePixelTotalLeastSquare
      {
        get { return Icons.Get("CalibrationSingleChannelSeparatePixelTotalLeastSquare"); }
      }

      /// <summary>
      /// Start of the calibrator icons whose names begin with digits after "Calibrator". The digits
      /// "01", "0" and "1" are distinct prefixes, so "Calibrator01Quadratic" and
      /// "Calibrator0Quadratic" are different files.
      /// </summary>
      public static Icon Calibrator01Circular
      {
        get { return Icons.Get("Calibrator01Circular"); }
      }

      public static Icon Calibrator01Cos
      {
        get { return Icons.Get("Calibrator01Cos"); }
      }

      public static Icon Calibrator01DoublePowerLinear
      {
        get { return Icons.Get("Calibrator01DoublePowerLinear"); }
      }

      public static Icon Calibrator01Power
      {
        get { return Icons.Get("Calibrator01Power"); }
      }

      public static Icon Calibrator01Quadratic
      {
        get { return Icons.Get("Calibrator01Quadratic"); }
      }

      public static Icon Calibrator01RationalLinearMarked
      {
        get { return Icons.Get("Calibrator01RationalLinearMarked"); }
      }
      public static Icon Calibrator01RationalQuadratic
      {
        get { return Icons.Get("Calibrator01RationalQuadratic"); }
      }

      public static Icon Calibrator01Sin
      {
        get { return Icons.Get("Calibrator01Sin"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Calibrator0Linear.ico". A single "0" here, not "01".
      /// </summary>
      public static Icon Calibrator0Linear
      {
        get { return Icons.Get("Calibrator0Linear"); }
      }

      public static Icon Calibrator0Quadratic
      {
        get { return Icons.Get("Calibrator0Quadratic"); }
      }

      public static Icon Calibrator0RationalLinearMarked
      {
        get { return Icons.Get("Calibrator0RationalLinearMarked"); }
      }

      public static Icon Calibrator0RationalQuadratic
      {
        get { return Icons.Get("Calibrator0RationalQuadratic"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Calibrator1Linear.ico".
      /// </summary>
      public static Icon Calibrator1Linear
      {
        get { return Icons.Get("Calibrator1Linear"); }
      }

      public static Icon Calibrator1Quadratic
      {
        get { return Icons.Get("Calibrator1Quadratic"); }
      }

      public static Icon Calibrator1RationalLinear
      {
        get { return Icons.Get("Calibrator1RationalLinear"); }
      }

      /// <summary>
      /// Start of the "CalibratorH" icons. The two-digit numbers are zero-padded in the literal,
      /// such as "H03", and the file names must be padded the same way.
      /// </summary>
      public static Icon CalibratorH03
      {
        get { return Icons.Get("CalibratorH03"); }
      }

      public static Icon CalibratorH05
      {
        get { return Icons.Get("CalibratorH05"); }
      }

      public static Icon CalibratorH07
      {
        get { return Icons.Get("CalibratorH07"); }
      }

      public static Icon CalibratorH09
      {
        get { return Icons.Get("CalibratorH09"); }
      }

      public static Icon CalibratorH11
      {
        get { return Icons.Get("CalibratorH11"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibratorHAuto.ico", a sibling of the numbered H entries.
      /// </summary>
      public static Icon CalibratorHAuto
      {
        get { return Icons.Get("CalibratorHAuto"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CalibratorLinear.ico". It is separate from the digit-prefixed
      /// Calibrator files above.
      /// </summary>
      public static Icon CalibratorLinear
      {
        get { return Icons.Get("CalibratorLinear"); }
      }

      /// <summary>
      /// Start of the calibrator lock icons: "Lock0", "Lock01", "Lock1" and "LockNone" are distinct
      /// keys.
      /// </summary>
      public static Icon CalibratorLock0
      {
        get { return Icons.Get("CalibratorLock0"); }
      }

      public static Icon CalibratorLock01
      {
        get { return Icons.Get("CalibratorLock01"); }
      }

      public static Icon CalibratorLock01Marked
      {
        get { return Icons.Get("CalibratorLock01Marked"); }
      }

      public static Icon CalibratorLock1
      {
        get { return Icons.Get("CalibratorLock1"); }
      }

      public static Icon CalibratorLockNone
      {
        get { return Icons.Get("CalibratorLockNone"); }
      }

      public static Icon CalibratorQuadratic
      {
        get { return Icons.Get("CalibratorQuadratic"); }
      }

      public static Icon CalibratorRationalLinear
      {
        get { return Icons.Get("CalibratorRationalLinear"); }
      }

      /// <summary>
      /// Start of the "CalibratorV" icons. As with the H series, the numbers in the literal are
      /// zero-padded.
      /// </summary>
      public static Icon CalibratorV01
      {
        get { return Icons.Get("CalibratorV01"); }
      }

      public static Icon CalibratorV02
      {
        get { return Icons.Get("CalibratorV02"); }
      }

      public static Icon CalibratorV03
      {
        get { return Icons.Get("CalibratorV03"); }
      }

      public static Icon CalibratorV05
      {
        get { return Icons.Get("CalibratorV05"); }
      }

      public static Icon CalibratorV07
      {
        get { return Icons.Get("CalibratorV07"); }
      }

      public static Icon CalibratorV09
      {
        get { return Icons.Get("CalibratorV09"); }
      }

      public static Icon CalibratorV11
      {
        get { return Icons.Get("CalibratorV11"); }
      }

      public static Icon CalibratorVAuto
      {
        get { return Icons.Get("CalibratorVAuto"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Cancel.ico".
      /// </summary>
      public static Icon Cancel
      {
        get { return Icons.Get("Cancel"); }
      }

      /// <summary>
      /// Start of the centre icons. CenterCross and CenterCrossRed are separate resources.
      /// </summary>
      public static Icon CenterCross
      {
        get { return Icons.Get("CenterCross"); }
      }

      public static Icon CenterCrossRed
      {
        get { return Icons.Get("CenterCrossRed"); }
      }

      public static Icon CenterHorizontal
      {
        get { return Icons.Get("CenterHorizontal"); }
      }

      public static Icon CenterIsoCenterDetected
      {
        get { return Icons.Get("CenterIsoCenterDetected"); }
      }

      public static Icon CenterIsoCenterMachine
      {
        get { return Icons.Get("CenterIsoCenterMachine"); }
      }

      public static Icon CenterVertical
      {
        get { return Icons.Get("CenterVertical"); }
      }

      public static Icon ChartSymbols
      {
        get { return Icons.Get("ChartSymbols"); }
      }

      /// <summary>
      /// Start of the check box icons. "Win" and "X" suffixes select separate files.
      /// </summary>
      public static Icon CheckBoxChecked
      {
        get { return Icons.Get("CheckBoxChecked"); }
      }

      public static Icon CheckBoxCheckedWin
      {
        get { return Icons.Get("CheckBoxCheckedWin"); }
      }

      public static Icon CheckBoxUnchecked
      {
        get { return Icons.Get("CheckBoxUnchecked"); }
      }

      public static Icon CheckBoxUncheckedWin
      {
        get { return Icons.Get("CheckBoxUncheckedWin"); }
      }

      public static Icon CheckBoxUncheckedX
      {
        get { return Icons.Get("CheckBoxUncheckedX"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Clear.ico".
      /// </summary>
      public static Icon Clear
      {
        get { return Icons.Get("Clear"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Clock.ico"; ClockArrow is another file.
      /// </summary>
      public static Icon Clock
      {
        get { return Icons.Get("Clock"); }
      }

      public static Icon ClockArrow
      {
        get { return Icons.Get("ClockArrow"); }
      }

      /// <summary>
      /// Start of the colour icons. "ColorBlocksRGBYW" and "ColorBlocksRGBYX" differ only in their
      /// final letter and are separate lookups.
      /// </summary>
      public static Icon ColorBlocksRGBYW
      {
        get { return Icons.Get("ColorBlocksRGBYW"); }
      }

      public static Icon ColorBlocksRGBYX
      {
        get { return Icons.Get("ColorBlocksRGBYX"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorCalibrationDisplay.ico"; the Empty variant follows as its own
      /// file.
      /// </summary>
      public static Icon ColorCalibrationDisplay
      {
        get { return Icons.Get("ColorCalibrationDisplay"); }
      }

      public static Icon ColorCalibrationDisplayEmpty
      {
        get { return Icons.Get("ColorCalibrationDisplayEmpty"); }
      }

      /// <summary>
      /// Start of the colour calibrator icons.
      /// </summary>
      public static Icon ColorCalibratorColorRatio
      {
        get { return Icons.Get("ColorCalibratorColorRatio"); }
      }

      public static Icon ColorCalibratorImageColor
      {
        get { return Icons.Get("ColorCalibratorImageColor"); }
      }

      public static Icon ColorCalibratorRGB
      {
        get { return Icons.Get("ColorCalibratorRGB"); }
      }

      /// <summary>
      /// Start of the colour cone icons. Letter suffixes such as "B", "BR" and "GB" are matched
      /// exactly and case-sensitively.
      /// </summary>
      public static Icon ColorConeB
      {
        get { return Icons.Get("ColorConeB"); }
      }

      public static Icon ColorConeBR
      {
        get { return Icons.Get("ColorConeBR"); }
      }

      public static Icon ColorConeG
      {
        get { return Icons.Get("ColorConeG"); }
      }

      public static Icon ColorConeGB
      {
        get { return Icons.Get("ColorConeGB"); }
      }

      /// <summary>
      /// Start of the half-cone icons. Both single-letter suffixes and word suffixes like
      /// "Brightness" are looked up verbatim.
      /// </summary>
      public static Icon ColorConeHalfB
      {
        get { return Icons.Get("ColorConeHalfB"); }
      }

      public static Icon ColorConeHalfBrightness
      {
        get { return Icons.Get("ColorConeHalfBrightness"); }
      }

      public static Icon ColorConeHalfC
      {
        get { return Icons.Get("ColorConeHalfC"); }
      }

      public static Icon ColorConeHalfG
      {
        get { return Icons.Get("ColorConeHalfG"); }
      }

      public static Icon ColorConeHalfGray
      {
        get { return Icons.Get("ColorConeHalfGray"); }
      }

      public static Icon ColorConeHalfHue
      {
        get { return Icons.Get("ColorConeHalfHue"); }
      }

      public static Icon ColorConeHalfK
      {
        get { return Icons.Get("ColorConeHalfK"); }
      }

      public static Icon ColorConeHalfM
      {
        get { return Icons.Get("ColorConeHalfM"); }
      }

      public static Icon ColorConeHalfR
      {
        get { return Icons.Get("ColorConeHalfR"); }
      }

      public static Icon ColorConeHalfSaturation
      {
        get { return Icons.Get("ColorConeHalfSaturation"); }
      }

      public static Icon ColorConeHalfUndefined
      {
        get { return Icons.Get("ColorConeHalfUndefined"); }
      }

      public static Icon ColorConeHalfY
      {
        get { return Icons.Get("ColorConeHalfY"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorConeR.ico"; "RG" and "RGB" are longer, separate keys.
      /// </summary>
      public static Icon ColorConeR
      {
        get { return Icons.Get("ColorConeR"); }
      }

      public static Icon ColorConeRG
      {
        get { return Icons.Get("ColorConeRG"); }
      }

      public static Icon ColorConeRGB
      {
        get { return Icons.Get("ColorConeRGB"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorDensity.ico"; the Inverse variant is its own resource.
      /// </summary>
      public static Icon ColorDensity
      {
        get { return Icons.Get("ColorDensity"); }
      }

      public static Icon ColorDensityInverse
      {
        get { return Icons.Get("ColorDensityInverse"); }
      }

      /// <summary>
      /// Start of the single colour dot icons. Each letter or word suffix names its own embedded
      /// file.
      /// </summary>
      public static Icon ColorDotB
      {
        get { return Icons.Get("ColorDotB"); }
      }

      public static Icon ColorDotBR
      {
        get { return Icons.Get("ColorDotBR"); }
      }

      public static Icon ColorDotBrightness
      {
        get { return Icons.Get("ColorDotBrightness"); }
      }

      public static Icon ColorDotC
      {
        get { return Icons.Get("ColorDotC"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorDotEmpty.ico". It is unrelated to the class's Empty chain,
      /// which loads "EmptyIcon" instead.
      /// </summary>
      public static Icon ColorDotEmpty
      {
        get { return Icons.Get("ColorDotEmpty"); }
      }

      public static Icon ColorDotG
      {
        get { return Icons.Get("ColorDotG"); }
      }

      public static Icon ColorDotGB
      {
        get { return Icons.Get("ColorDotGB"); }
      }

      public static Icon ColorDotGray
      {
        get { return Icons.Get("ColorDotGray"); }
      }

      public static Icon ColorDotHue
      {
        get { return Icons.Get("ColorDotHue"); }
      }

      public static Icon ColorDotK
      {
        get { return Icons.Get("ColorDotK"); }
      }

      public static Icon ColorDotM
      {
        get { return Icons.Get("ColorDotM"); }
      }

      public static Icon ColorDotR
      {
        get { return Icons.Get("ColorDotR"); }
      }

      /// <summary>
      /// Start of the colour dot ratio icons. Letter order matters: "RatioBG" and "RatioGB" are two
      /// different files.
      /// </summary>
      public static Icon ColorDotRatioBG
      {
        get { return Icons.Get("ColorDotRatioBG"); }
      }

      public static Icon ColorDotRatioBR
      {
        get { return Icons.Get("ColorDotRatioBR"); }
      }

      public static Icon ColorDotRatioDarkLightGray
      {
        get { return Icons.Get("ColorDotRatioDarkLightGray"); }
      }

      public static Icon ColorDotRatioGB
      {
        get { return Icons.Get("ColorDotRatioGB"); }
      }

      /// <summary>
      /// Underscores inside the suffix are part of the key: this reads
      /// "Resources.Icons.ColorDotRatioGB_R.ico".
      /// </summary>
      public static Icon ColorDotRatioGB_R
      {
        get { return Icons.Get("ColorDotRatioGB_R"); }
      }

      public static Icon ColorDotRatioGR
      {
        get { return Icons.Get("ColorDotRatioGR"); }
      }

      public static Icon ColorDotRatioRB
      {
        get { return Icons.Get("ColorDotRatioRB"); }
      }

      public static Icon ColorDotRatioRB_G
      {
        get { return Icons.Get("ColorDotRatioRB_G"); }
      }

      public static Icon ColorDotRatioRG
      {
        get { return Icons.Get("ColorDotRatioRG"); }
      }

      public static Icon ColorDotRatioRG_B
      {
        get { return Icons.Get("ColorDotRatioRG_B"); }
      }

      /// <summary>
      /// Start of the ratio-to-white icons. Each channel or property word selects a separate file.
      /// </summary>
      public static Icon ColorDotRatioWhiteB
      {
        get { return Icons.Get("ColorDotRatioWhiteB"); }
      }

      public static Icon ColorDotRatioWhiteBrightness
      {
        get { return Icons.Get("ColorDotRatioWhiteBrightness"); }
      }

      public static Icon ColorDotRatioWhiteC
      {
        get { return Icons.Get("ColorDotRatioWhiteC"); }
      }

      public static Icon ColorDotRatioWhiteG
      {
        get { return Icons.Get("ColorDotRatioWhiteG"); }
      }

      public static Icon ColorDotRatioWhiteGray
      {
        get { return Icons.Get("ColorDotRatioWhiteGray"); }
      }

      public static Icon ColorDotRatioWhiteHue
      {
        get { return Icons.Get("ColorDotRatioWhiteHue"); }
      }

      public static Icon ColorDotRatioWhiteK
      {
        get { return Icons.Get("ColorDotRatioWhiteK"); }
      }

      public static Icon ColorDotRatioWhiteM
      {
        get { return Icons.Get("ColorDotRatioWhiteM"); }
      }

      public static Icon ColorDotRatioWhiteR
      {
        get { return Icons.Get("ColorDotRatioWhiteR"); }
      }

      public static Icon ColorDotRatioWhiteSaturation
      {
        get { return Icons.Get("ColorDotRatioWhiteSaturation"); }
      }

      public static Icon ColorDotRatioWhiteY
      {
        get { return Icons.Get("ColorDotRatioWhiteY"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorDotRG.ico"; "RGB" and "RGBCYM" are longer, separate keys.
      /// </summary>
      public static Icon ColorDotRG
      {
        get { return Icons.Get("ColorDotRG"); }
      }

      public static Icon ColorDotRGB
      {
        get { return Icons.Get("ColorDotRGB"); }
      }

      public static Icon ColorDotRGBCYM
      {
        get { return Icons.Get("ColorDotRGBCYM"); }
      }

      public static Icon ColorDotSaturation
      {
        get { return Icons.Get("ColorDotSaturation"); }
      }

      /// <summary>
      /// Plural "ColorDots" names a different family from singular "ColorDot": this reads
      /// "Resources.Icons.ColorDotsRGB.ico", which is not the file ColorDotRGB reads.
      /// </summary>
      public static Icon ColorDotsRGB
      {
        get { return Icons.Get("ColorDotsRGB"); }
      }

      /// <summary>
      /// The lower-case "x" in these literals is a literal character of the file name, so
      /// "ColorDotsRGx" must be embedded with that exact casing.
      /// </summary>
      public static Icon ColorDotsRGx
      {
        get { return Icons.Get("ColorDotsRGx"); }
      }

      public static Icon ColorDotsRxB
      {
        get { return Icons.Get("ColorDotsRxB"); }
      }

      public static Icon ColorDotsRxx
      {
        get { return Icons.Get("ColorDotsRxx"); }
      }

      public static Icon ColorDotsxGB
      {
        get { return Icons.Get("ColorDotsxGB"); }
      }

      public static Icon ColorDotsxGx
      {
        get { return Icons.Get("ColorDotsxGx"); }
      }

      public static Icon ColorDotsxxB
      {
        get { return Icons.Get("ColorDotsxxB"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorDotsxxx.ico"; all three "x" characters are part of the key.
      /// </summary>
      public static Icon ColorDotsxxx
      {
        get { return Icons.Get("ColorDotsxxx"); }
      }

      public static Icon ColorDotY
      {
        get { return Icons.Get("ColorDotY"); }
      }

      /// <summary>
      /// Start of the colour range icons. High, Low and Mid are separate files.
      /// </summary>
      public static Icon ColorHighRange
      {
        get { return Icons.Get("ColorHighRange"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorInvert.ico"; the Circle variant is its own resource.
      /// </summary>
      public static Icon ColorInvert
      {
        get { return Icons.Get("ColorInvert"); }
      }

      public static Icon ColorInvertCircle
      {
        get { return Icons.Get("ColorInvertCircle"); }
      }

      public static Icon ColorLowRange
      {
        get { return Icons.Get("ColorLowRange"); }
      }

      /// <summary>
      /// Start of the colour map icons.
      /// </summary>
      public static Icon ColorMapCalibration
      {
        get { return Icons.Get("ColorMapCalibration"); }
      }

      public static Icon ColorMapProductRGB
      {
        get { return Icons.Get("ColorMapProductRGB"); }
      }

      public static Icon ColorMapRangeLimited
      {
        get { return Icons.Get("ColorMapRangeLimited"); }
      }

      public static Icon ColorMapRGB
      {
        get { return Icons.Get("ColorMapRGB"); }
      }

      public static Icon ColorMapSquareRGB
      {
        get { return Icons.Get("ColorMapSquareRGB"); }
      }

      /// <summary>
      /// Start of the colour merge icons. The trailing "2" in the next entry is part of its key.
      /// </summary>
      public static Icon ColorMergeCharacteristics
      {
        get { return Icons.Get("ColorMergeCharacteristics"); }
      }

      public static Icon ColorMergeCharacteristicsEBT2
      {
        get { return Icons.Get("ColorMergeCharacteristicsEBT2"); }
      }

      public static Icon ColorMergeGray
      {
        get { return Icons.Get("ColorMergeGray"); }
      }

      public static Icon ColorMergeId
      {
        get { return Icons.Get("ColorMergeId"); }
      }

      public static Icon ColorMergeRGB
      {
        get { return Icons.Get("ColorMergeRGB"); }
      }

      public static Icon ColorMidRange
      {
        get { return Icons.Get("ColorMidRange"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorPair.ico".
      /// </summary>
      public static Icon ColorPair
      {
        get { return Icons.Get("ColorPair"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Colors.ico". The plural literal must match the file, which is
      /// separate from any "Color" entry.
      /// </summary>
      public static Icon Colors
      {
        get { return Icons.Get("Colors"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorsRGBLevelingCone.ico".
      /// </summary>
      public static Icon ColorsRGBLevelingCone
      {
        get { return Icons.Get("ColorsRGBLevelingCone"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ColorWheel.ico".
      /// </summary>
      public static Icon ColorWheel
      {
        get { return Icons.Get("ColorWheel"); }
      }

      /// <summary>
      /// Start of the comparer icons. The many gamma map variants, such as Marked, Swapped and
      /// Warning, are each their own embedded file.
      /// </summary>
      public static Icon ComparerDeltaMap
      {
        get { return Icons.Get("ComparerDeltaMap"); }
      }

      public static Icon ComparerDTA
      {
        get { return Icons.Get("ComparerDTA"); }
      }

      public static Icon ComparerGammaAngleMap
      {
        get { return Icons.Get("ComparerGammaAngleMap"); }
      }

      public static Icon ComparerGammaMap
      {
        get { return Icons.Get("ComparerGammaMap"); }
      }

      public static Icon ComparerGammaMapMarked
      {
        get { return Icons.Get("ComparerGammaMapMarked"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ComparerGammaMapObsolete.ico". It is loaded like every other entry,
      /// with no special handling in this class.
      /// </summary>
      public static Icon ComparerGammaMapObsolete
      {
        get { return Icons.Get("ComparerGammaMapObsolete"); }
      }

      public static Icon ComparerGammaMapSwapped
      {
        get { return Icons.Get("ComparerGammaMapSwapped"); }
      }

      public static Icon ComparerGammaMapWarning
      {
        get { return Icons.Get("ComparerGammaMapWarning"); }
      }

      public static Icon ComparerGammaNormMap
      {
        get { return Icons.Get("ComparerGammaNormMap"); }
      }

      /// <summary>
      /// Start of the comparison icons.
      /// </summary>
      public static Icon ComparisonDoseImages
      {
        get { return Icons.Get("ComparisonDoseImages"); }
      }

      public static Icon ComparisonImages
      {
        get { return Icons.Get("ComparisonImages"); }
      }

      /// <summary>
      /// Start of the consistency icons.
      /// </summary>
      public static Icon Consistency
      {
        get { return Icons.Get("Consistency"); }
      }

      public static Icon ConsistencyMap
      {
        get { return Icons.Get("ConsistencyMap"); }
      }

      public static Icon ConsistencyRegistration
      {
        get { return Icons.Get("ConsistencyRegistration"); }
      }

      /// <summary>
      /// Start of the contour level icons.
      /// </summary>
      public static Icon ContourLevel
      {
        get { return Icons.Get("ContourLevel"); }
      }

      public static Icon ContourLevelAdd
      {
        get { return Icons.Get("ContourLevelAdd"); }
      }

      public static Icon ContourLevelBmpFilm
      {
        get { return Icons.Get("ContourLevelBmpFilm"); }
      }

      public static Icon ContourLevelUndo
      {
        get { return Icons.Get("ContourLevelUndo"); }
      }

      /// <summary>
      /// Start of the convolution filter icons. Longer names such as
      /// "ConvolutionFilterEdgeDetectorSobel" are separate keys from their shorter prefixes.
      /// </summary>
      public static Icon ConvolutionFilter
      {
        get { return Icons.Get("ConvolutionFilter"); }
      }

      public static Icon ConvolutionFilterBilateral
      {
        get { return Icons.Get("ConvolutionFilterBilateral"); }
      }

      public static Icon ConvolutionFilterBilateralGauss
      {
        get { return Icons.Get("ConvolutionFilterBilateralGauss"); }
      }

      public static Icon ConvolutionFilterEdgeDetector
      {
        get { return Icons.Get("ConvolutionFilterEdgeDetector"); }
      }

      public static Icon ConvolutionFilterEdgeDetectorSobel
      {
        get { return Icons.Get("ConvolutionFilterEdgeDetectorSobel"); }
      }

      public static Icon ConvolutionFilterHough
      {
        get { return Icons.Get("ConvolutionFilterHough"); }
      }

      public static Icon ConvolutionFilterHoughGray
      {
        get { return Icons.Get("ConvolutionFilterHoughGray"); }
      }

      public static Icon ConvolutionFilterMedian
      {
        get { return Icons.Get("ConvolutionFilterMedian"); }
      }

      /// <summary>
      /// Start of the coordinate icons.
      /// </summary>
      public static Icon CoordinateFiducial
      {
        get { return Icons.Get("CoordinateFiducial"); }
      }

      public static Icon CoordinateFilm
      {
        get { return Icons.Get("CoordinateFilm"); }
      }

      public static Icon CoordinateFilmHistory
      {
        get { return Icons.Get("CoordinateFilmHistory"); }
      }

      public static Icon CoordinateOrthogonalX
      {
        get { return Icons.Get("CoordinateOrthogonalX"); }
      }

      public static Icon CoordinatePlan
      {
        get { return Icons.Get("CoordinatePlan"); }
      }

      /// <summary>
      /// Start of the 3D coordinate icons. The digit and capital "D" in "3D" are part of each key.
      /// </summary>
      public static Icon Coordinates3D
      {
        get { return Icons.Get("Coordinates3D"); }
      }

      public static Icon Coordinates3DAxial
      {
        get { return Icons.Get("Coordinates3DAxial"); }
      }

      public static Icon Coordinates3DAxialCylinder
      {
        get { return Icons.Get("Coordinates3DAxialCylinder"); }
      }

      public static Icon Coordinates3DCoronal
      {
        get { return Icons.Get("Coordinates3DCoronal"); }
      }

      public static Icon Coordinates3DCoronalCylinder
      {
        get { return Icons.Get("Coordinates3DCoronalCylinder"); }
      }

      public static Icon Coordinates3DGeneral
      {
        get { return Icons.Get("Coordinates3DGeneral"); }
      }

      public static Icon Coordinates3DSagittal
      {
        get { return Icons.Get("Coordinates3DSagittal"); }
      }

      public static Icon Coordinates3DSagittalCylinder
      {
        get { return Icons.Get("Coordinates3DSagittalCylinder"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CoordinateScanner.ico". It belongs with the Coordinate entries
      /// above despite its position.
      /// </summary>
      public static Icon CoordinateScanner
      {
        get { return Icons.Get("CoordinateScanner"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Crop.ico"; "Cropped" is a different file.
      /// </summary>
      public static Icon Crop
      {
        get { return Icons.Get("Crop"); }
      }

      public static Icon Cropped
      {
        get { return Icons.Get("Cropped"); }
      }

      /// <summary>
      /// All capitals in the literal, so the embedded file must be named "CSV.ico" under the
      /// prefix.
      /// </summary>
      public static Icon CSV
      {
        get { return Icons.Get("CSV"); }
      }

      /// <summary>
      /// Start of the 3D cube range icons.
      /// </summary>
      public static Icon Cube3DFullRange
      {
        get { return Icons.Get("Cube3DFullRange"); }
      }

      public static Icon Cube3DPlaneRange
      {
        get { return Icons.Get("Cube3DPlaneRange"); }
      }

      public static Icon Cube3DSelectionFrameRange
      {
        get { return Icons.Get("Cube3DSelectionFrameRange"); }
      }

      public static Icon Cube3DUserDefinedRange
      {
        get { return Icons.Get("Cube3DUserDefinedRange"); }
      }

      /// <summary>
      /// Start of the cursor arrow icons. Each pointer style reads its own file named after the
      /// literal.
      /// </summary>
      public static Icon CursorArrowArrowsCross
      {
        get { return Icons.Get("CursorArrowArrowsCross"); }
      }

      public static Icon CursorArrowAxisOrigin
      {
        get { return Icons.Get("CursorArrowAxisOrigin"); }
      }

      public static Icon CursorArrowCircle
      {
        get { return Icons.Get("CursorArrowCircle"); }
      }

      public static Icon CursorArrowDefault
      {
        get { return Icons.Get("CursorArrowDefault"); }
      }

      public static Icon CursorArrowEllipse
      {
        get { return Icons.Get("CursorArrowEllipse"); }
      }

      public static Icon CursorArrowIsoCross
      {
        get { return Icons.Get("CursorArrowIsoCross"); }
      }

      public static Icon CursorArrowLine
      {
        get { return Icons.Get("CursorArrowLine"); }
      }

      public static Icon CursorArrowLineDelete
      {
        get { return Icons.Get("CursorArrowLineDelete"); }
      }

      public static Icon CursorArrowLineMinus
      {
        get { return Icons.Get("CursorArrowLineMinus"); }
      }

      /// <summary>
      /// The literal spells the name exactly as the property does, and the embedded file must use
      /// the same spelling for the lookup to succeed. The two following variants share it.
      /// </summary>
      public static Icon CursorArrowMaginfier
      {
        get { return Icons.Get("CursorArrowMaginfier"); }
      }

      public static Icon CursorArrowMaginfierMinus
      {
        get { return Icons.Get("CursorArrowMaginfierMinus"); }
      }

      public static Icon CursorArrowMaginfierPlus
      {
        get { return Icons.Get("CursorArrowMaginfierPlus"); }
      }

      /// <summary>
      /// Start of the cursor marker icons.
      /// </summary>
      public static Icon CursorArrowMarker
      {
        get { return Icons.Get("CursorArrowMarker"); }
      }

      public static Icon CursorArrowMarkerAdd
      {
        get { return Icons.Get("CursorArrowMarkerAdd"); }
      }

      public static Icon CursorArrowMarkerCross
      {
        get { return Icons.Get("CursorArrowMarkerCross"); }
      }

      public static Icon CursorArrowMarkerDelete
      {
        get { return Icons.Get("CursorArrowMarkerDelete"); }
      }

      public static Icon CursorArrowMarkerHorizontal
      {
        get { return Icons.Get("CursorArrowMarkerHorizontal"); }
      }

      public static Icon CursorArrowMarkerMinus
      {
        get { return Icons.Get("CursorArrowMarkerMinus"); }
      }

      public static Icon CursorArrowMarkerOnly
      {
        get { return Icons.Get("CursorArrowMarkerOnly"); }
      }

      public static Icon CursorArrowMarkerVertical
      {
        get { return Icons.Get("CursorArrowMarkerVertical"); }
      }

      public static Icon CursorArrowRectangle
      {
        get { return Icons.Get("CursorArrowRectangle"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CursorArrowSphereRed.ico".
      /// </summary>
      public static Icon CursorArrowSphereRed
      {
        get { return Icons.Get("CursorArrowSphereRed"); }
      }

      public static Icon CursorArrowSquare
      {
        get { return Icons.Get("CursorArrowSquare"); }
      }

      /// <summary>
      /// Start of the cursor dropper icons. They are separate files from the non-cursor dropper
      /// entries further down.
      /// </summary>
      public static Icon CursorDropperEmpty
      {
        get { return Icons.Get("CursorDropperEmpty"); }
      }

      public static Icon CursorDropperFilledRed
      {
        get { return Icons.Get("CursorDropperFilledRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.CursorLeveling.ico".
      /// </summary>
      public static Icon CursorLeveling
      {
        get { return Icons.Get("CursorLeveling"); }
      }

      /// <summary>
      /// Start of the cut icons. "Cut", "CutOffKeepMax" and "CutOffUseMin" are separate files.
      /// </summary>
      public static Icon Cut
      {
        get { return Icons.Get("Cut"); }
      }

      public static Icon CutOffKeepMax
      {
        get { return Icons.Get("CutOffKeepMax"); }
      }

      public static Icon CutOffUseMin
      {
        get { return Icons.Get("CutOffUseMin"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DataBase.ico", with a capital "B" in the middle.
      /// </summary>
      public static Icon DataBase
      {
        get { return Icons.Get("DataBase"); }
      }

      /// <summary>
      /// Start of the delete icons. The Grey and Red variants are separate resources.
      /// </summary>
      public static Icon DeleteGrey
      {
        get { return Icons.Get("DeleteGrey"); }
      }

      public static Icon DeleteRed
      {
        get { return Icons.Get("DeleteRed"); }
      }

      public static Icon DeleteRedClock
      {
        get { return Icons.Get("DeleteRedClock"); }
      }

      public static Icon DeltaBlue
      {
        get { return Icons.Get("DeltaBlue"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Dices.ico".
      /// </summary>
      public static Icon Dices
      {
        get { return Icons.Get("Dices"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DicomHand.ico". Only the first letter of "Dicom" is capitalised in
      /// the key.
      /// </summary>
      public static Icon DicomHand
      {
        get { return Icons.Get("DicomHand"); }
      }

      /// <summary>
      /// Start of the differential icons. Digits and lower-case suffixes like "2right" are part of
      /// each key.
      /// </summary>
      public static Icon Differential
      {
        get { return Icons.Get("Differential"); }
      }

      public static Icon Differential2right
      {
        get { return Icons.Get("Differential2right"); }
      }

      public static Icon Differential2symmetric
      {
        get { return Icons.Get("Differential2symmetric"); }
      }

      public static Icon Differential5
      {
        get { return Icons.Get("Differential5"); }
      }

      public static Icon DIN
      {
        get { return Icons.Get("DIN"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DirectionPad.ico".
      /// </summary>
      public static Icon DirectionPad
      {
        get { return Icons.Get("DirectionPad"); }
      }

      /// <summary>
      /// Start of the direction mode icons. "DirectionsSingle40Deg" keeps its digits and "Deg"
      /// verbatim.
      /// </summary>
      public static Icon DirectionsEquidistantFirstRandom
      {
        get { return Icons.Get("DirectionsEquidistantFirstRandom"); }
      }

      public static Icon DirectionsRandom
      {
        get { return Icons.Get("DirectionsRandom"); }
      }

      public static Icon DirectionsSingle40Deg
      {
        get { return Icons.Get("DirectionsSingle40Deg"); }
      }

      public static Icon DirectionsVertical
      {
        get { return Icons.Get("DirectionsVertical"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DiskSave.ico".
      /// </summary>
      public static Icon DiskSave
      {
        get { return Icons.Get("DiskSave"); }
      }

      /// <summary>
      /// Mixed-case underscored literal: this reads "Resources.Icons.Disturbance_delta_d.ico", and
      /// the lower-case parts must match the file.
      /// </summary>
      public static Icon Disturbance_delta_d
      {
        get { return Icons.Get("Disturbance_delta_d"); }
      }

      /// <summary>
      /// Start of the document icons. Every variant, such as DocDouble, DocFilm or DocNew, is a
      /// distinct resource.
      /// </summary>
      public static Icon DocAspectRatio
      {
        get { return Icons.Get("DocAspectRatio"); }
      }

      public static Icon DocAspectRatioNot
      {
        get { return Icons.Get("DocAspectRatioNot"); }
      }

      public static Icon DocBreak
      {
        get { return Icons.Get("DocBreak"); }
      }

      public static Icon DocCheck
      {
        get { return Icons.Get("DocCheck"); }
      }

      /// <summary>
      /// Start of the double document icons.
      /// </summary>
      public static Icon DocDouble
      {
        get { return Icons.Get("DocDouble"); }
      }

      public static Icon DocDoubleDelta
      {
        get { return Icons.Get("DocDoubleDelta"); }
      }

      public static Icon DocDoubleDeltaRadiation
      {
        get { return Icons.Get("DocDoubleDeltaRadiation"); }
      }

      public static Icon DocDoubleFilm
      {
        get { return Icons.Get("DocDoubleFilm"); }
      }

      public static Icon DocDoubleNewBlue
      {
        get { return Icons.Get("DocDoubleNewBlue"); }
      }

      public static Icon DocDoubleNewRed
      {
        get { return Icons.Get("DocDoubleNewRed"); }
      }

      public static Icon DocExport
      {
        get { return Icons.Get("DocExport"); }
      }

      /// <summary>
      /// Start of the film document icons.
      /// </summary>
      public static Icon DocFilm
      {
        get { return Icons.Get("DocFilm"); }
      }

      public static Icon DocFilmLocked
      {
        get { return Icons.Get("DocFilmLocked"); }
      }

      public static Icon DocFilmMultiple
      {
        get { return Icons.Get("DocFilmMultiple"); }
      }

      public static Icon DocFilmRadiation
      {
        get { return Icons.Get("DocFilmRadiation"); }
      }

      public static Icon DocFilmWarning
      {
        get { return Icons.Get("DocFilmWarning"); }
      }

      /// <summary>
      /// Start of the new document icons.
      /// </summary>
      public static Icon DocNew
      {
        get { return Icons.Get("DocNew"); }
      }

      public static Icon DocNewFaded
      {
        get { return Icons.Get("DocNewFaded"); }
      }

      public static Icon DocNewLeftDown
      {
        get { return Icons.Get("DocNewLeftDown"); }
      }

      public static Icon DocNewRightUp
      {
        get { return Icons.Get("DocNewRightUp"); }
      }

      public static Icon DocPlus
      {
        get { return Icons.Get("DocPlus"); }
      }

      public static Icon DocPlusCheck
      {
        get { return Icons.Get("DocPlusCheck"); }
      }

      /// <summary>
      /// Start of the radiation document icons.
      /// </summary>
      public static Icon DocRadiation
      {
        get { return Icons.Get("DocRadiation"); }
      }

      public static Icon DocRadiationCalibration
      {
        get { return Icons.Get("DocRadiationCalibration"); }
      }

      public static Icon DocRadiationWarning
      {
        get { return Icons.Get("DocRadiationWarning"); }
      }

      public static Icon DocReport
      {
        get { return Icons.Get("DocReport"); }
      }

      public static Icon DocSettings
      {
        get { return Icons.Get("DocSettings"); }
      }

      public static Icon DocTable
      {
        get { return Icons.Get("DocTable"); }
      }

      public static Icon DocTriple
      {
        get { return Icons.Get("DocTriple"); }
      }

      /// <summary>
      /// Start of the dose map icons. The "RGx", "RxB" and similar suffixes use a lower-case "x" as
      /// a literal character.
      /// </summary>
      public static Icon DoseMap
      {
        get { return Icons.Get("DoseMap"); }
      }

      public static Icon DoseMapFromRGB
      {
        get { return Icons.Get("DoseMapFromRGB"); }
      }

      public static Icon DoseMapFromRGx
      {
        get { return Icons.Get("DoseMapFromRGx"); }
      }

      public static Icon DoseMapFromRxB
      {
        get { return Icons.Get("DoseMapFromRxB"); }
      }

      public static Icon DoseMapFromRxx
      {
        get { return Icons.Get("DoseMapFromRxx"); }
      }

      public static Icon DoseMapFromxGB
      {
        get { return Icons.Get("DoseMapFromxGB"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DoseMapRotated20Deg.ico".
      /// </summary>
      public static Icon DoseMapRotated20Deg
      {
        get { return Icons.Get("DoseMapRotated20Deg"); }
      }

      /// <summary>
      /// Start of the dose profile icons. Longer suffixed names are distinct keys from shorter ones
      /// that share their prefix.
      /// </summary>
      public static Icon DoseProfile
      {
        get { return Icons.Get("DoseProfile"); }
      }

      public static Icon DoseProfileAnalysisLines
      {
        get { return Icons.Get("DoseProfileAnalysisLines"); }
      }

      public static Icon DoseProfileCumulative
      {
        get { return Icons.Get("DoseProfileCumulative"); }
      }

      public static Icon DoseProfileFlatness
      {
        get { return Icons.Get("DoseProfileFlatness"); }
      }

      public static Icon DoseProfileNormCenter
      {
        get { return Icons.Get("DoseProfileNormCenter"); }
      }

      public static Icon DoseProfilePenumbra
      {
        get { return Icons.Get("DoseProfilePenumbra"); }
      }

      public static Icon DoseProfilePenumbraLengthRatio
      {
        get { return Icons.Get("DoseProfilePenumbraLengthRatio"); }
      }

      public static Icon DoseProfilePenumbraSmall
      {
        get { return Icons.Get("DoseProfilePenumbraSmall"); }
      }

      public static Icon DoseProfilePenumbraWide
      {
        get { return Icons.Get("DoseProfilePenumbraWide"); }
      }

      public static Icon DoseProfileSlanted
      {
        get { return Icons.Get("DoseProfileSlanted"); }
      }

      public static Icon DoseProfileSlantedNormCenter
      {
        get { return Icons.Get("DoseProfileSlantedNormCenter"); }
      }

      public static Icon DoseProfileSymmetry
      {
        get { return Icons.Get("DoseProfileSymmetry"); }
      }

      public static Icon DoseProfileSymmetryMoment
      {
        get { return Icons.Get("DoseProfileSymmetryMoment"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DoseReader.ico".
      /// </summary>
      public static Icon DoseReader
      {
        get { return Icons.Get("DoseReader"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.DoseRegistration.ico".
      /// </summary>
      public static Icon DoseRegistration
      {
        get { return Icons.Get("DoseRegistration"); }
      }

      /// <summary>
      /// Start of the dot grid icons. "DotGridMiddleCenter" and "DotGridMiddleCenterOnly" are two
      /// separate files.
      /// </summary>
      public static Icon DotGridAll
      {
        get { return Icons.Get("DotGridAll"); }
      }

      public static Icon DotGridBottomCenterOnly
      {
        get { return Icons.Get("DotGridBottomCenterOnly"); }
      }

      public static Icon DotGridBottomLeftOnly
      {
        get { return Icons.Get("DotGridBottomLeftOnly"); }
      }

      public static Icon DotGridBottomRightOnly
      {
        get { return Icons.Get("DotGridBottomRightOnly"); }
      }

      public static Icon DotGridMiddleCenter
      {
        get { return Icons.Get("DotGridMiddleCenter"); }
      }

      public static Icon DotGridMiddleCenterOnly
      {
        get { return Icons.Get("DotGridMiddleCenterOnly"); }
      }

      public static Icon DotGridMiddleLeft
      {
        get { return Icons.Get("DotGridMiddleLeft"); }
      }

      public static Icon DotGridMiddleLeftOnly
      {
        get { return Icons.Get("DotGridMiddleLeftOnly"); }
      }

      public static Icon DotGridMiddleRightOnly
      {
        get { return Icons.Get("DotGridMiddleRightOnly"); }
      }

      public static Icon DotGridTopCenterOnly
      {
        get { return Icons.Get("DotGridTopCenterOnly"); }
      }

      public static Icon DotGridTopLeft
      {
        get { return Icons.Get("DotGridTopLeft"); }
      }

      public static Icon DotGridTopLeftOnly
      {
        get { return Icons.Get("DotGridTopLeftOnly"); }
      }

      public static Icon DotGridTopRightOnly
      {
        get { return Icons.Get("DotGridTopRightOnly"); }
      }

      /// <summary>
      /// Start of the horizontal dot icons.
      /// </summary>
      public static Icon DotHorizontalCenter
      {
        get { return Icons.Get("DotHorizontalCenter"); }
      }

      public static Icon DotHorizontalLeft
      {
        get { return Icons.Get("DotHorizontalLeft"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Drive.ico".
      /// </summary>
      public static Icon Drive
      {
        get { return Icons.Get("Drive"); }
      }

      /// <summary>
      /// Start of the dropper icons that are not cursors.
      /// </summary>
      public static Icon DropperEmpty
      {
        get { return Icons.Get("DropperEmpty"); }
      }

      public static Icon DropperFilledRed
      {
        get { return Icons.Get("DropperFilledRed"); }
      }

      /// <summary>
      /// Start of the edge interpolation icons.
      /// </summary>
      public static Icon EdgeInterpolationConst
      {
        get { return Icons.Get("EdgeInterpolationConst"); }
      }

      public static Icon EdgeInterpolationLinear
      {
        get { return Icons.Get("EdgeInterpolationLinear"); }
      }

      public static Icon EdgeInterpolationQuadratic
      {
        get { return Icons.Get("EdgeInterpolationQuadratic"); }
      }

      /// <summary>
      /// Start of the edit icons. The numbered ones read "Edit1", "Edit2" and "Edit3", with no zero
      /// padding.
      /// </summary>
      public static Icon Edit1
      {
        get { return Icons.Get("Edit1"); }
      }

      public static Icon Edit2
      {
        get { return Icons.Get("Edit2"); }
      }

      public static Icon Edit3
      {
        get { return Icons.Get("Edit3"); }
      }

      public static Icon EditDouble
      {
        get { return Icons.Get("EditDouble"); }
      }

      public static Icon EditGoGreen
      {
        get { return Icons.Get("EditGoGreen"); }
      }

      public static Icon EditPauseRed
      {
        get { return Icons.Get("EditPauseRed"); }
      }

      public static Icon ElektaCMS
      {
        get { return Icons.Get("ElektaCMS"); }
      }

      public static Icon ElektaGammaKnife
      {
        get { return Icons.Get("ElektaGammaKnife"); }
      }

      public static Icon ElektaXioAscii
      {
        get { return Icons.Get("ElektaXioAscii"); }
      }

      /// <summary>
      /// Target of the Empty chain: PreDef.Empty and the private Icons.Empty both end here. If this
      /// file is missing, those properties fail as well, with this name in the message.
      /// </summary>
      public static Icon EmptyIcon
      {
        get { return Icons.Get("EmptyIcon"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Epsilon.ico".
      /// </summary>
      public static Icon Epsilon
      {
        get { return Icons.Get("Epsilon"); }
      }

      /// <summary>
      /// Start of the extrema icons.
      /// </summary>
      public static Icon ExtremaAll
      {
        get { return Icons.Get("ExtremaAll"); }
      }

      public static Icon ExtremaMax
      {
        get { return Icons.Get("ExtremaMax"); }
      }

      public static Icon ExtremaMin
      {
        get { return Icons.Get("ExtremaMin"); }
      }

      public static Icon ExtremaNone
      {
        get { return Icons.Get("ExtremaNone"); }
      }

      /// <summary>
      /// Start of the function-type icons; "Fct" is kept verbatim in the key.
      /// </summary>
      public static Icon FctExponential
      {
        get { return Icons.Get("FctExponential"); }
      }

      public static Icon FctLinear
      {
        get { return Icons.Get("FctLinear"); }
      }

      public static Icon FctLogarithmic
      {
        get { return Icons.Get("FctLogarithmic"); }
      }

      /// <summary>
      /// Start of the fiducial fit icons. "FiducialFitShiftRotate", "FiducialFitShiftRotate0" and
      /// "FiducialFitShiftRotateConst" are three separate files.
      /// </summary>
      public static Icon FiducialFitCenterRotateConst
      {
        get { return Icons.Get("FiducialFitCenterRotateConst"); }
      }

      public static Icon FiducialFitCenterRotation0
      {
        get { return Icons.Get("FiducialFitCenterRotation0"); }
      }

      public static Icon FiducialFitFourCorners
      {
        get { return Icons.Get("FiducialFitFourCorners"); }
      }

      public static Icon FiducialFitHorizontal
      {
        get { return Icons.Get("FiducialFitHorizontal"); }
      }

      public static Icon FiducialFitMiddleCenter
      {
        get { return Icons.Get("FiducialFitMiddleCenter"); }
      }

      public static Icon FiducialFitShift
      {
        get { return Icons.Get("FiducialFitShift"); }
      }

      public static Icon FiducialFitShiftRotate
      {
        get { return Icons.Get("FiducialFitShiftRotate"); }
      }

      public static Icon FiducialFitShiftRotate0
      {
        get { return Icons.Get("FiducialFitShiftRotate0"); }
      }

      public static Icon FiducialFitShiftRotateConst
      {
        get { return Icons.Get("FiducialFitShiftRotateConst"); }
      }

      public static Icon FiducialFitVertical
      {
        get { return Icons.Get("FiducialFitVertical"); }
      }

      /// <summary>
      /// Start of the fiducial pattern and registration icons.
      /// </summary>
      public static Icon FiducialPatternFit
      {
        get { return Icons.Get("FiducialPatternFit"); }
      }

      public static Icon FiducialRegistration
      {
        get { return Icons.Get("FiducialRegistration"); }
      }

      public static Icon Fiducials
      {
        get { return Icons.Get("Fiducials"); }
      }

      public static Icon FiducialsVerticalHorizontal
      {
        get { return Icons.Get("FiducialsVerticalHorizontal"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.FileDocument.ico".
      /// </summary>
      public static Icon FileDocument
      {
        get { return Icons.Get("FileDocument"); }
      }

      /// <summary>
      /// Start of the film icons. Each suffixed variant is looked up on its own.
      /// </summary>
      public static Icon Film
      {
        get { return Icons.Get("Film"); }
      }

      public static Icon FilmCalibration
      {
        get { return Icons.Get("FilmCalibration"); }
      }

      public static Icon FilmCalibrationDose
      {
        get { return Icons.Get("FilmCalibrationDose"); }
      }

      public static Icon FilmConsistency
      {
        get { return Icons.Get("FilmConsistency"); }
      }

      public static Icon FilmConsistencySingleChannel
      {
        get { return Icons.Get("FilmConsistencySingleChannel"); }
      }

      public static Icon FilmMarkedTopLeft
      {
        get { return Icons.Get("FilmMarkedTopLeft"); }
      }

      public static Icon FilmRegistration
      {
        get { return Icons.Get("FilmRegistration"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.FilmRelThicknessConst.ico"; the Variable variant is a separate
      /// file.
      /// </summary>
      public static Icon FilmRelThicknessConst
      {
        get { return Icons.Get("FilmRelThicknessConst"); }
      }

      public static Icon FilmRelThicknessVariable
      {
        get { return Icons.Get("FilmRelThicknessVariable"); }
      }

      public static Icon FilmResolution
      {
        get { return Icons.Get("FilmResolution"); }
      }

      public static Icon FilmRotated20Deg
      {
        get { return Icons.Get("FilmRotated20Deg"); }
      }

      public static Icon FilmStripesHorizontal
      {
        get { return Icons.Get("FilmStripesHorizontal"); }
      }

      /// <summary>
      /// Start of the flatness and symmetry icons.
      /// </summary>
      public static Icon FlatnessSymmetry
      {
        get { return Icons.Get("FlatnessSymmetry"); }
      }

      public static Icon FlatnessSymmetryDose
      {
        get { return Icons.Get("FlatnessSymmetryDose"); }
      }

      public static Icon FlatnessSymmetryDoseMap
      {
        get { return Icons.Get("FlatnessSymmetryDoseMap"); }
      }

      public static Icon FlatnessSymmetryDoubleScan
      {
        get { return Icons.Get("FlatnessSymmetryDoubleScan"); }
      }

      public static Icon FlatnessSymmetryFilm
      {
        get { return Icons.Get("FlatnessSymmetryFilm"); }
      }

      /// <summary>
      /// Start of the flip icons. Compass-letter literals such as "FlipNESW" and "FlipNWSE" must
      /// match the files letter for letter.
      /// </summary>
      public static Icon FlipEast
      {
        get { return Icons.Get("FlipEast"); }
      }

      public static Icon FlipHorizontal
      {
        get { return Icons.Get("FlipHorizontal"); }
      }

      public static Icon FlipNESW
      {
        get { return Icons.Get("FlipNESW"); }
      }

      public static Icon FlipNone
      {
        get { return Icons.Get("FlipNone"); }
      }

      public static Icon FlipNorth
      {
        get { return Icons.Get("FlipNorth"); }
      }

      public static Icon FlipNWSE
      {
        get { return Icons.Get("FlipNWSE"); }
      }

      public static Icon FlipSouth
      {
        get { return Icons.Get("FlipSouth"); }
      }

      public static Icon FlipVertical
      {
        get { return Icons.Get("FlipVertical"); }
      }

      public static Icon FlipVerticalBlank
      {
        get { return Icons.Get("FlipVerticalBlank"); }
      }

      public static Icon FlipWest
      {
        get { return Icons.Get("FlipWest"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Folder.ico". It is a different file from the Folder2 entry below.
      /// </summary>
      public static Icon Folder
      {
        get { return Icons.Get("Folder"); }
      }

      /// <summary>
      /// The literal is lower case while the property is capitalised. It reads
      /// "Resources.Icons.folder2.ico", and since lookup is case-sensitive, a file named
      /// "Folder2.ico" would not be found.
      /// </summary>
      public static Icon Folder2
      {
        get { return Icons.Get("folder2"); }
      }

      /// <summary>
      /// Start of the remaining folder icons.
      /// </summary>
      public static Icon FolderAndDisk
      {
        get { return Icons.Get("FolderAndDisk"); }
      }

      public static Icon FolderClose
      {
        get { return Icons.Get("FolderClose"); }
      }

      public static Icon FolderOpen
      {
        get { return Icons.Get("FolderOpen"); }
      }

      public static Icon FolderOpenFilm
      {
        get { return Icons.Get("FolderOpenFilm"); }
      }

      public static Icon FolderOpenRadiation
      {
        get { return Icons.Get("FolderOpenRadiation"); }
      }

      /// <summary>
      /// Start of the frame icons. Alignment, edge link, shape, size mode and sorting variants each
      /// read their own file.
      /// </summary>
      public static Icon FrameAlignmentCenter
      {
        get { return Icons.Get("FrameAlignmentCenter"); }
      }

      public static Icon FrameAlignmentLeft
      {
        get { return Icons.Get("FrameAlignmentLeft"); }
      }

      public static Icon FrameEdgeLinkTopLeft
      {
        get { return Icons.Get("FrameEdgeLinkTopLeft"); }
      }

      public static Icon FrameEdgeLinkTopRight
      {
        get { return Icons.Get("FrameEdgeLinkTopRight"); }
      }

      public static Icon FrameFullRed
      {
        get { return Icons.Get("FrameFullRed"); }
      }

      public static Icon FrameMaxInner
      {
        get { return Icons.Get("FrameMaxInner"); }
      }

      public static Icon FrameRectangleRed
      {
        get { return Icons.Get("FrameRectangleRed"); }
      }

      public static Icon Frames
      {
        get { return Icons.Get("Frames"); }
      }

      public static Icon FramesDisjunctive
      {
        get { return Icons.Get("FramesDisjunctive"); }
      }

      /// <summary>
      /// Start of the frame shape icons.
      /// </summary>
      public static Icon FrameShapeCircle
      {
        get { return Icons.Get("FrameShapeCircle"); }
      }

      public static Icon FrameShapeEllipse
      {
        get { return Icons.Get("FrameShapeEllipse"); }
      }

      public static Icon FrameShapeRectangle
      {
        get { return Icons.Get("FrameShapeRectangle"); }
      }

      public static Icon FrameShapeRectangleFlip
      {
        get { return Icons.Get("FrameShapeRectangleFlip"); }
      }

      public static Icon FrameShapeRectangleRed
      {
        get { return Icons.Get("FrameShapeRectangleRed"); }
      }

      public static Icon FrameShapeSquare
      {
        get { return Icons.Get("FrameShapeSquare"); }
      }

      /// <summary>
      /// Start of the frame size mode icons.
      /// </summary>
      public static Icon FrameSizeModesAverage
      {
        get { return Icons.Get("FrameSizeModesAverage"); }
      }

      public static Icon FrameSizeModesManual
      {
        get { return Icons.Get("FrameSizeModesManual"); }
      }

      public static Icon FrameSizeModesMinimum
      {
        get { return Icons.Get("FrameSizeModesMinimum"); }
      }

      /// <summary>
      /// Start of the frame sorting icons.
      /// </summary>
      public static Icon FrameSortingAll
      {
        get { return Icons.Get("FrameSortingAll"); }
      }

      public static Icon FrameSortingNone
      {
        get { return Icons.Get("FrameSortingNone"); }
      }

      public static Icon FrameSortingPerBitmap
      {
        get { return Icons.Get("FrameSortingPerBitmap"); }
      }

      public static Icon FramesRectangles
      {
        get { return Icons.Get("FramesRectangles"); }
      }

      /// <summary>
      /// Start of the function icons. "FunctionDerivativeN" keeps its capital "N" in the key.
      /// </summary>
      public static Icon FunctionDerivative1
      {
        get { return Icons.Get("FunctionDerivative1"); }
      }

      public static Icon FunctionDerivative2
      {
        get { return Icons.Get("FunctionDerivative2"); }
      }

      public static Icon FunctionDerivativeN
      {
        get { return Icons.Get("FunctionDerivativeN"); }
      }

      public static Icon FunctionF
      {
        get { return Icons.Get("FunctionF"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Funnel.ico".
      /// </summary>
      public static Icon Funnel
      {
        get { return Icons.Get("Funnel"); }
      }

      public static Icon GafChromic
      {
        get { return Icons.Get("GafChromic"); }
      }

      public static Icon GafChromicFramed
      {
        get { return Icons.Get("GafChromicFramed"); }
      }

      public static Icon GafChromicFramedXR
      {
        get { return Icons.Get("GafChromicFramedXR"); }
      }

      /// <summary>
      /// Start of the numbered icons whose digit is the only difference between them; each digit
      /// selects a separate file.
      /// </summary>
      public static Icon Galerkin0
      {
        get { return Icons.Get("Galerkin0"); }
      }

      public static Icon Galerkin1
      {
        get { return Icons.Get("Galerkin1"); }
      }

      public static Icon Galerkin2
      {
        get { return Icons.Get("Galerkin2"); }
      }

      /// <summary>
      /// Start of the gamma icons.
      /// </summary>
      public static Icon GammaAngle
      {
        get { return Icons.Get("GammaAngle"); }
      }

      public static Icon GammaSearchFirstPass
      {
        get { return Icons.Get("GammaSearchFirstPass"); }
      }

      public static Icon GammaSearchFirstPassIncrease
      {
        get { return Icons.Get("GammaSearchFirstPassIncrease"); }
      }

      public static Icon GammaSearchPassPercentage
      {
        get { return Icons.Get("GammaSearchPassPercentage"); }
      }

      public static Icon GammaSearchRadiusMaximum
      {
        get { return Icons.Get("GammaSearchRadiusMaximum"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Gauge.ico".
      /// </summary>
      public static Icon Gauge
      {
        get { return Icons.Get("Gauge"); }
      }

      /// <summary>
      /// Start of the icons named for low, medium, high and no smoothing levels; each level is a
      /// separate file.
      /// </summary>
      public static Icon GaussHigh
      {
        get { return Icons.Get("GaussHigh"); }
      }

      public static Icon GaussLow
      {
        get { return Icons.Get("GaussLow"); }
      }

      public static Icon GaussMedium
      {
        get { return Icons.Get("GaussMedium"); }
      }

      public static Icon GaussNone
      {
        get { return Icons.Get("GaussNone"); }
      }

      public static Icon GE
      {
        get { return Icons.Get("GE"); }
      }

      /// <summary>
      /// Start of the globe icons. Connected and Disconnected are separate resources.
      /// </summary>
      public static Icon GlobeConnected
      {
        get { return Icons.Get("GlobeConnected"); }
      }

      public static Icon GlobeDisconnected
      {
        get { return Icons.Get("GlobeDisconnected"); }
      }

      /// <summary>
      /// Start of the grid icons.
      /// </summary>
      public static Icon GridFull
      {
        get { return Icons.Get("GridFull"); }
      }

      public static Icon GridHorizontal
      {
        get { return Icons.Get("GridHorizontal"); }
      }

      /// <summary>
      /// Start of the grid smoother icons. The "Dual" forms and the single forms are separate
      /// files, for example "GridSmootherDualQuadratic" against "GridSmootherQuadratic".
      /// </summary>
      public static Icon GridSmootherDualCubic
      {
        get { return Icons.Get("GridSmootherDualCubic"); }
      }

      public static Icon GridSmootherDualHexic
      {
        get { return Icons.Get("GridSmootherDualHexic"); }
      }

      public static Icon GridSmootherDualPentic
      {
        get { return Icons.Get("GridSmootherDualPentic"); }
      }

      public static Icon GridSmootherDualQuadratic
      {
        get { return Icons.Get("GridSmootherDualQuadratic"); }
      }

      public static Icon GridSmootherDualQuadraticMarked
      {
        get { return Icons.Get("GridSmootherDualQuadraticMarked"); }
      }

      public static Icon GridSmootherDualQuartic
      {
        get { return Icons.Get("GridSmootherDualQuartic"); }
      }

      public static Icon GridSmootherDualRationalCubic
      {
        get { return Icons.Get("GridSmootherDualRationalCubic"); }
      }

      public static Icon GridSmootherDualRationalCubicMarked
      {
        get { return Icons.Get("GridSmootherDualRationalCubicMarked"); }
      }

      public static Icon GridSmootherDualRationalLinear
      {
        get { return Icons.Get("GridSmootherDualRationalLinear"); }
      }

      public static Icon GridSmootherDualRationalQuadratic
      {
        get { return Icons.Get("GridSmootherDualRationalQuadratic"); }
      }

      public static Icon GridSmootherDualRationalQuartic
      {
        get { return Icons.Get("GridSmootherDualRationalQuartic"); }
      }

      public static Icon GridSmootherHexic
      {
        get { return Icons.Get("GridSmootherHexic"); }
      }

      public static Icon GridSmootherHyperbolic
      {
        get { return Icons.Get("GridSmootherHyperbolic"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.GridSmootherJointAtColocationColor.ico".
      /// </summary>
      public static Icon GridSmootherJointAtColocationColor
      {
        get { return Icons.Get("GridSmootherJointAtColocationColor"); }
      }

      public static Icon GridSmootherJointSameChannelValue
      {
        get { return Icons.Get("GridSmootherJointSameChannelValue"); }
      }

      public static Icon GridSmootherQuadratic
      {
        get { return Icons.Get("GridSmootherQuadratic"); }
      }

      public static Icon GridSmootherQuadraticMarked
      {
        get { return Icons.Get("GridSmootherQuadraticMarked"); }
      }

      public static Icon GridSmootherQuartic
      {
        get { return Icons.Get("GridSmootherQuartic"); }
      }

      public static Icon GridSmootherRationalCubic
      {
        get { return Icons.Get("GridSmootherRationalCubic"); }
      }

      public static Icon GridSmootherRationalQuadratic
      {
        get { return Icons.Get("GridSmootherRationalQuadratic"); }
      }

      public static Icon GridSmootherRationalQuartic
      {
        get { return Icons.Get("GridSmootherRationalQuartic"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.GridSmootherSeparate.ico"; its Marked variant follows.
      /// </summary>
      public static Icon GridSmootherSeparate
      {
        get { return Icons.Get("GridSmootherSeparate"); }
      }

      public static Icon GridSmootherSeparateMarked
      {
        get { return Icons.Get("GridSmootherSeparateMarked"); }
      }

      /// <summary>
      /// Start of the vertical grid icons.
      /// </summary>
      public static Icon GridVertical
      {
        get { return Icons.Get("GridVertical"); }
      }

      public static Icon GridVerticalDisturbed
      {
        get { return Icons.Get("GridVerticalDisturbed"); }
      }

      public static Icon GridVerticalNonEquidistant
      {
        get { return Icons.Get("GridVerticalNonEquidistant"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.HeadPhysician.ico".
      /// </summary>
      public static Icon HeadPhysician
      {
        get { return Icons.Get("HeadPhysician"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.HealthCareShield.ico".
      /// </summary>
      public static Icon HealthCareShield
      {
        get { return Icons.Get("HealthCareShield"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Help.ico".
      /// </summary>
      public static Icon Help
      {
        get { return Icons.Get("Help"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.HighPass.ico".
      /// </summary>
      public static Icon HighPass
      {
        get { return Icons.Get("HighPass"); }
      }

      /// <summary>
      /// Start of the histogram icons.
      /// </summary>
      public static Icon HistogramCumulative
      {
        get { return Icons.Get("HistogramCumulative"); }
      }

      public static Icon HistogramDensity
      {
        get { return Icons.Get("HistogramDensity"); }
      }

      public static Icon HistogramDensityReferenced
      {
        get { return Icons.Get("HistogramDensityReferenced"); }
      }

      public static Icon HistogramEqualized
      {
        get { return Icons.Get("HistogramEqualized"); }
      }

      /// <summary>
      /// Another case mismatch between property and literal: this reads
      /// "Resources.Icons.homeIcon.ico", with a lower-case "h", and the embedded file must be named
      /// that way.
      /// </summary>
      public static Icon HomeIcon
      {
        get { return Icons.Get("homeIcon"); }
      }

      /// <summary>
      /// Start of the horizontal contraction and expansion icons.
      /// </summary>
      public static Icon HorizontalContraction
      {
        get { return Icons.Get("HorizontalContraction"); }
      }

      public static Icon HorizontalExpansion
      {
        get { return Icons.Get("HorizontalExpansion"); }
      }

      /// <summary>
      /// Start of the Hough icons.
      /// </summary>
      public static Icon HoughCircle
      {
        get { return Icons.Get("HoughCircle"); }
      }

      public static Icon HoughLine
      {
        get { return Icons.Get("HoughLine"); }
      }

      public static Icon HoughLineMuff
      {
        get { return Icons.Get("HoughLineMuff"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Html.ico". Only the first letter is capitalised in the key.
      /// </summary>
      public static Icon Html
      {
        get { return Icons.Get("Html"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.IconSize.ico".
      /// </summary>
      public static Icon IconSize
      {
        get { return Icons.Get("IconSize"); }
      }

      public static Icon IEC
      {
        get { return Icons.Get("IEC"); }
      }

      /// <summary>
      /// Start of the image icons. "ImageFullH", "ImageFullW" and "ImageFullWH" are three separate
      /// files.
      /// </summary>
      public static Icon ImageCanvasResize
      {
        get { return Icons.Get("ImageCanvasResize"); }
      }

      public static Icon ImageFrame
      {
        get { return Icons.Get("ImageFrame"); }
      }

      public static Icon ImageFullH
      {
        get { return Icons.Get("ImageFullH"); }
      }

      public static Icon ImageFullW
      {
        get { return Icons.Get("ImageFullW"); }
      }

      public static Icon ImageFullWH
      {
        get { return Icons.Get("ImageFullWH"); }
      }

      public static Icon ImageOriginal
      {
        get { return Icons.Get("ImageOriginal"); }
      }

      /// <summary>
      /// The literal must match the embedded file exactly as spelled here; this reads
      /// "Resources.Icons.ImageStrech.ico".
      /// </summary>
      public static Icon ImageStrech
      {
        get { return Icons.Get("ImageStrech"); }
      }

      /// <summary>
      /// Start of the info icons.
      /// </summary>
      public static Icon InfoBlue
      {
        get { return Icons.Get("InfoBlue"); }
      }

      public static Icon InfoBox
      {
        get { return Icons.Get("InfoBox"); }
      }

      public static Icon InfoCircle
      {
        get { return Icons.Get("InfoCircle"); }
      }

      public static Icon InfoRed
      {
        get { return Icons.Get("InfoRed"); }
      }

      /// <summary>
      /// Start of the integral icons. The digits 1, 2 and 4 select separate files.
      /// </summary>
      public static Icon Integral
      {
        get { return Icons.Get("Integral"); }
      }

      public static Icon Integral1
      {
        get { return Icons.Get("Integral1"); }
      }

      public static Icon Integral2
      {
        get { return Icons.Get("Integral2"); }
      }

      public static Icon Integral4
      {
        get { return Icons.Get("Integral4"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.InvertSelection.ico".
      /// </summary>
      public static Icon InvertSelection
      {
        get { return Icons.Get("InvertSelection"); }
      }

      /// <summary>
      /// Start of the iso icons. "IsoLines", "IsoLinesAndIsoMap" and "IsoLinesAndStat" are separate
      /// keys.
      /// </summary>
      public static Icon IsoCross
      {
        get { return Icons.Get("IsoCross"); }
      }

      public static Icon IsoCrossRegistration
      {
        get { return Icons.Get("IsoCrossRegistration"); }
      }

      public static Icon IsoLines
      {
        get { return Icons.Get("IsoLines"); }
      }

      public static Icon IsoLinesAndIsoMap
      {
        get { return Icons.Get("IsoLinesAndIsoMap"); }
      }

      public static Icon IsoLinesAndStat
      {
        get { return Icons.Get("IsoLinesAndStat"); }
      }

      public static Icon IsoMap
      {
        get { return Icons.Get("IsoMap"); }
      }

      public static Icon IsoMapAndStat
      {
        get { return Icons.Get("IsoMapAndStat"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Iteration.ico".
      /// </summary>
      public static Icon Iteration
      {
        get { return Icons.Get("Iteration"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Key.ico".
      /// </summary>
      public static Icon Key
      {
        get { return Icons.Get("Key"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.LegendNames.ico".
      /// </summary>
      public static Icon LegendNames
      {
        get { return Icons.Get("LegendNames"); }
      }

      public static Icon LeicaBrainLab
      {
        get { return Icons.Get("LeicaBrainLab"); }
      }

      /// <summary>
      /// Start of the leveling icons.
      /// </summary>
      public static Icon Leveling
      {
        get { return Icons.Get("Leveling"); }
      }

      public static Icon LevelingGray
      {
        get { return Icons.Get("LevelingGray"); }
      }

      public static Icon LevelingNone
      {
        get { return Icons.Get("LevelingNone"); }
      }

      public static Icon LevelingOff
      {
        get { return Icons.Get("LevelingOff"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Libra.ico".
      /// </summary>
      public static Icon Libra
      {
        get { return Icons.Get("Libra"); }
      }

      /// <summary>
      /// The key is spelled as written here, "LightBulp", and the embedded file must match that
      /// spelling.
      /// </summary>
      public static Icon LightBulp
      {
        get { return Icons.Get("LightBulp"); }
      }

      /// <summary>
      /// Start of the lightning icons.
      /// </summary>
      public static Icon LightningGray
      {
        get { return Icons.Get("LightningGray"); }
      }

      public static Icon LightningGreen
      {
        get { return Icons.Get("LightningGreen"); }
      }

      public static Icon LightningRed
      {
        get { return Icons.Get("LightningRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.LineHorizontalRed.ico".
      /// </summary>
      public static Icon LineHorizontalRed
      {
        get { return Icons.Get("LineHorizontalRed"); }
      }

      /// <summary>
      /// Start of the line style icons. "LineStyleDashDot" and "LineStyleDashDotDot" are distinct
      /// files.
      /// </summary>
      public static Icon LineStyleDash
      {
        get { return Icons.Get("LineStyleDash"); }
      }

      public static Icon LineStyleDashDot
      {
        get { return Icons.Get("LineStyleDashDot"); }
      }

      public static Icon LineStyleDashDotDot
      {
        get { return Icons.Get("LineStyleDashDotDot"); }
      }

      public static Icon LineStyleDot
      {
        get { return Icons.Get("LineStyleDot"); }
      }

      public static Icon LineStyleSolid
      {
        get { return Icons.Get("LineStyleSolid"); }
      }

      /// <summary>
      /// Start of the line width icons. The two-digit numbers are zero-padded in the key, as in
      /// "LineWidth01".
      /// </summary>
      public static Icon LineWidth
      {
        get { return Icons.Get("LineWidth"); }
      }

      public static Icon LineWidth01
      {
        get { return Icons.Get("LineWidth01"); }
      }

      public static Icon LineWidth02
      {
        get { return Icons.Get("LineWidth02"); }
      }

      public static Icon LineWidth03
      {
        get { return Icons.Get("LineWidth03"); }
      }

      public static Icon LineWidth04
      {
        get { return Icons.Get("LineWidth04"); }
      }

      public static Icon LineWidth05
      {
        get { return Icons.Get("LineWidth05"); }
      }

      public static Icon LineWidth06
      {
        get { return Icons.Get("LineWidth06"); }
      }

      public static Icon LineWidth07
      {
        get { return Icons.Get("LineWidth07"); }
      }

      public static Icon LineWidth10
      {
        get { return Icons.Get("LineWidth10"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.List.ico".
      /// </summary>
      public static Icon List
      {
        get { return Icons.Get("List"); }
      }

      /// <summary>
      /// Start of the lock icons. The "Small" suffix selects a separate file.
      /// </summary>
      public static Icon Lock
      {
        get { return Icons.Get("Lock"); }
      }

      public static Icon LockSmall
      {
        get { return Icons.Get("LockSmall"); }
      }

      public static Icon LockUnlocked
      {
        get { return Icons.Get("LockUnlocked"); }
      }

      public static Icon LockUnlockedSmall
      {
        get { return Icons.Get("LockUnlockedSmall"); }
      }

      /// <summary>
      /// Start of the magnifier icons.
      /// </summary>
      public static Icon MagnifierLeft
      {
        get { return Icons.Get("MagnifierLeft"); }
      }

      public static Icon MagnifierRight
      {
        get { return Icons.Get("MagnifierRight"); }
      }

      public static Icon MagnifierRightMinusGray
      {
        get { return Icons.Get("MagnifierRightMinusGray"); }
      }

      public static Icon MagnifierRightMinusRed
      {
        get { return Icons.Get("MagnifierRightMinusRed"); }
      }

      public static Icon MagnifierRightPlusGreen
      {
        get { return Icons.Get("MagnifierRightPlusGreen"); }
      }

      public static Icon MagnifierRightPlusGrey
      {
        get { return Icons.Get("MagnifierRightPlusGrey"); }
      }

      public static Icon MagnifierRightResetGreen
      {
        get { return Icons.Get("MagnifierRightResetGreen"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Mail.ico".
      /// </summary>
      public static Icon Mail
      {
        get { return Icons.Get("Mail"); }
      }

      /// <summary>
      /// Start of the marker size icons. The numbers are two-digit and zero-padded, as in
      /// "Marker03".
      /// </summary>
      public static Icon Marker03
      {
        get { return Icons.Get("Marker03"); }
      }

      public static Icon Marker05
      {
        get { return Icons.Get("Marker05"); }
      }

      public static Icon Marker07
      {
        get { return Icons.Get("Marker07"); }
      }

      public static Icon Marker09
      {
        get { return Icons.Get("Marker09"); }
      }

      public static Icon Marker13
      {
        get { return Icons.Get("Marker13"); }
      }

      public static Icon Marker19
      {
        get { return Icons.Get("Marker19"); }
      }

      public static Icon Marker25
      {
        get { return Icons.Get("Marker25"); }
      }

      public static Icon Marker35
      {
        get { return Icons.Get("Marker35"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.MarkerOnlyConvertTo.ico".
      /// </summary>
      public static Icon MarkerOnlyConvertTo
      {
        get { return Icons.Get("MarkerOnlyConvertTo"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.MarkerSize.ico".
      /// </summary>
      public static Icon MarkerSize
      {
        get { return Icons.Get("MarkerSize"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Max.ico".
      /// </summary>
      public static Icon Max
      {
        get { return Icons.Get("Max"); }
      }

      public static Icon MemorialSloanKettering
      {
        get { return Icons.Get("MemorialSloanKettering"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Min.ico"; the next entry, MinimizeFunction, is a separate file.
      /// </summary>
      public static Icon Min
      {
        get { return Icons.Get("Min"); }
      }

      public static Icon MinimizeFunction
      {
        get { return Icons.Get("MinimizeFunction"); }
      }

      /// <summary>
      /// Start of the minus icons.
      /// </summary>
      public static Icon Minus
      {
        get { return Icons.Get("Minus"); }
      }

      public static Icon MinusBlue
      {
        get { return Icons.Get("MinusBlue"); }
      }

      public static Icon MinusBlueSmall
      {
        get { return Icons.Get("MinusBlueSmall"); }
      }

      /// <summary>
      /// Start of the icons keyed with the all-capital prefix "MLC", which must be matched exactly.
      /// The numbered Marked variants, 2 to 4, are each separate files.
      /// </summary>
      public static Icon MLC
      {
        get { return Icons.Get("MLC"); }
      }

      public static Icon MLCBlock
      {
        get { return Icons.Get("MLCBlock"); }
      }

      public static Icon MLCBlockMarked
      {
        get { return Icons.Get("MLCBlockMarked"); }
      }

      public static Icon MLCBlockMarked2
      {
        get { return Icons.Get("MLCBlockMarked2"); }
      }

      public static Icon MLCBlockMarked3
      {
        get { return Icons.Get("MLCBlockMarked3"); }
      }

      public static Icon MLCBlockMarked4
      {
        get { return Icons.Get("MLCBlockMarked4"); }
      }

      public static Icon MLCHighLow
      {
        get { return Icons.Get("MLCHighLow"); }
      }

      public static Icon MLCNew
      {
        get { return Icons.Get("MLCNew"); }
      }

      public static Icon MLCNone
      {
        get { return Icons.Get("MLCNone"); }
      }

      public static Icon MLCNotNumbered
      {
        get { return Icons.Get("MLCNotNumbered"); }
      }

      public static Icon MLCNumbered
      {
        get { return Icons.Get("MLCNumbered"); }
      }

      /// <summary>
      /// Start of the mouse icons.
      /// </summary>
      public static Icon Mouse
      {
        get { return Icons.Get("Mouse"); }
      }

      public static Icon MouseCursorArrow
      {
        get { return Icons.Get("MouseCursorArrow"); }
      }

      public static Icon MouseLeftPressed
      {
        get { return Icons.Get("MouseLeftPressed"); }
      }

      public static Icon MouseRightPressed
      {
        get { return Icons.Get("MouseRightPressed"); }
      }

      /// <summary>
      /// Start of the move icons. Direction, speed and rotation variants each read their own file.
      /// </summary>
      public static Icon MoveDiagonal
      {
        get { return Icons.Get("MoveDiagonal"); }
      }

      public static Icon MoveDown
      {
        get { return Icons.Get("MoveDown"); }
      }

      public static Icon MoveDownSlow
      {
        get { return Icons.Get("MoveDownSlow"); }
      }

      public static Icon MoveFast
      {
        get { return Icons.Get("MoveFast"); }
      }

      public static Icon MoveHorizontalVertical
      {
        get { return Icons.Get("MoveHorizontalVertical"); }
      }

      public static Icon MoveLeft
      {
        get { return Icons.Get("MoveLeft"); }
      }

      public static Icon MoveLeftRightRotation
      {
        get { return Icons.Get("MoveLeftRightRotation"); }
      }

      public static Icon MoveLeftRotation
      {
        get { return Icons.Get("MoveLeftRotation"); }
      }

      public static Icon MoveLeftRotationSlow
      {
        get { return Icons.Get("MoveLeftRotationSlow"); }
      }

      public static Icon MoveLeftSlow
      {
        get { return Icons.Get("MoveLeftSlow"); }
      }

      public static Icon MoveMoving
      {
        get { return Icons.Get("MoveMoving"); }
      }

      /// <summary>
      /// Compass-suffix literals such as "MoveNE" must match the file letter for letter.
      /// </summary>
      public static Icon MoveNE
      {
        get { return Icons.Get("MoveNE"); }
      }

      public static Icon MoveNW
      {
        get { return Icons.Get("MoveNW"); }
      }

      public static Icon MoveReset
      {
        get { return Icons.Get("MoveReset"); }
      }

      public static Icon MoveRight
      {
        get { return Icons.Get("MoveRight"); }
      }

      public static Icon MoveRightRotation
      {
        get { return Icons.Get("MoveRightRotation"); }
      }

      public static Icon MoveRightRotationSlow
      {
        get { return Icons.Get("MoveRightRotationSlow"); }
      }

      public static Icon MoveRightSlow
      {
        get { return Icons.Get("MoveRightSlow"); }
      }

      public static Icon MoveRotating
      {
        get { return Icons.Get("MoveRotating"); }
      }

      public static Icon MoveSE
      {
        get { return Icons.Get("MoveSE"); }
      }

      public static Icon MoveSlow
      {
        get { return Icons.Get("MoveSlow"); }
      }

      public static Icon MoveSW
      {
        get { return Icons.Get("MoveSW"); }
      }

      public static Icon MoveUp
      {
        get { return Icons.Get("MoveUp"); }
      }

      public static Icon MoveUpSlow
      {
        get { return Icons.Get("MoveUpSlow"); }
      }

      /// <summary>
      /// Start of the movie icons.
      /// </summary>
      public static Icon Movie1
      {
        get { return Icons.Get("Movie1"); }
      }

      public static Icon Movie2
      {
        get { return Icons.Get("Movie2"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.MultiplyBlueSmall.ico".
      /// </summary>
      public static Icon MultiplyBlueSmall
      {
        get { return Icons.Get("MultiplyBlueSmall"); }
      }

      /// <summary>
      /// Start of the new icons; "New1Blue" is separate from "New1".
      /// </summary>
      public static Icon New1
      {
        get { return Icons.Get("New1"); }
      }

      public static Icon New1Blue
      {
        get { return Icons.Get("New1Blue"); }
      }

      public static Icon New2
      {
        get { return Icons.Get("New2"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.No.ico".
      /// </summary>
      public static Icon No
      {
        get { return Icons.Get("No"); }
      }

      /// <summary>
      /// Start of the noise icons.
      /// </summary>
      public static Icon Noise1
      {
        get { return Icons.Get("Noise1"); }
      }

      public static Icon Noise2
      {
        get { return Icons.Get("Noise2"); }
      }

      public static Icon Noise3
      {
        get { return Icons.Get("Noise3"); }
      }

      public static Icon Noise4
      {
        get { return Icons.Get("Noise4"); }
      }

      public static Icon NoiseIndependent
      {
        get { return Icons.Get("NoiseIndependent"); }
      }

      public static Icon NoiseSmoothed
      {
        get { return Icons.Get("NoiseSmoothed"); }
      }

      public static Icon NoiseSynchronized
      {
        get { return Icons.Get("NoiseSynchronized"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.NormalDistribution.ico".
      /// </summary>
      public static Icon NormalDistribution
      {
        get { return Icons.Get("NormalDistribution"); }
      }

      public static Icon NucletronOncentra
      {
        get { return Icons.Get("NucletronOncentra"); }
      }

      /// <summary>
      /// Start of the digit icons "Num0" to "Num6". Each digit is its own file.
      /// </summary>
      public static Icon Num0
      {
        get { return Icons.Get("Num0"); }
      }

      public static Icon Num1
      {
        get { return Icons.Get("Num1"); }
      }

      public static Icon Num2
      {
        get { return Icons.Get("Num2"); }
      }

      public static Icon Num3
      {
        get { return Icons.Get("Num3"); }
      }

      public static Icon Num4
      {
        get { return Icons.Get("Num4"); }
      }

      public static Icon Num5
      {
        get { return Icons.Get("Num5"); }
      }

      public static Icon Num6
      {
        get { return Icons.Get("Num6"); }
      }

      /// <summary>
      /// Start of the number formatting icons.
      /// </summary>
      public static Icon NumberFormat
      {
        get { return Icons.Get("NumberFormat"); }
      }

      public static Icon Numbering
      {
        get { return Icons.Get("Numbering"); }
      }

      public static Icon Numbers123
      {
        get { return Icons.Get("Numbers123"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Nurse.ico".
      /// </summary>
      public static Icon Nurse
      {
        get { return Icons.Get("Nurse"); }
      }

      /// <summary>
      /// Start of the offset icons.
      /// </summary>
      public static Icon Offset
      {
        get { return Icons.Get("Offset"); }
      }

      public static Icon OffsetCenterBeam
      {
        get { return Icons.Get("OffsetCenterBeam"); }
      }

      public static Icon OffsetIsoCenter
      {
        get { return Icons.Get("OffsetIsoCenter"); }
      }

      public static Icon OffsetLeftBeam
      {
        get { return Icons.Get("OffsetLeftBeam"); }
      }

      public static Icon OffsetNone
      {
        get { return Icons.Get("OffsetNone"); }
      }

      public static Icon OffsetReverse
      {
        get { return Icons.Get("OffsetReverse"); }
      }

      public static Icon OffsetRightBeam
      {
        get { return Icons.Get("OffsetRightBeam"); }
      }

      /// <summary>
      /// Start of the OK icons. The capital "OK" prefix is part of each key.
      /// </summary>
      public static Icon OKBlue
      {
        get { return Icons.Get("OKBlue"); }
      }

      public static Icon OKGraySmall
      {
        get { return Icons.Get("OKGraySmall"); }
      }

      public static Icon OKGreen
      {
        get { return Icons.Get("OKGreen"); }
      }

      public static Icon OKRed
      {
        get { return Icons.Get("OKRed"); }
      }

      public static Icon OKShield
      {
        get { return Icons.Get("OKShield"); }
      }

      /// <summary>
      /// Start of the optimizer icons.
      /// </summary>
      public static Icon OptimizerNelderMead
      {
        get { return Icons.Get("OptimizerNelderMead"); }
      }

      public static Icon OptimizerSystematicWalk
      {
        get { return Icons.Get("OptimizerSystematicWalk"); }
      }

      /// <summary>
      /// Start of the overlay icons, the largest single prefix group here. Each one reads a file
      /// named "Overlay…" and not the base icon it resembles; for example, OverlayPlus reads
      /// "Resources.Icons.OverlayPlus.ico", not the Plus file.
      /// </summary>
      public static Icon OverlayAll
      {
        get { return Icons.Get("OverlayAll"); }
      }

      public static Icon OverlayArrowAfter
      {
        get { return Icons.Get("OverlayArrowAfter"); }
      }

      public static Icon OverlayArrowBack
      {
        get { return Icons.Get("OverlayArrowBack"); }
      }

      public static Icon OverlayArrowMiddle
      {
        get { return Icons.Get("OverlayArrowMiddle"); }
      }

      public static Icon OverlayArrowMiddleBlue
      {
        get { return Icons.Get("OverlayArrowMiddleBlue"); }
      }

      public static Icon OverlayArrowPrior
      {
        get { return Icons.Get("OverlayArrowPrior"); }
      }

      public static Icon OverlayChartSymbols
      {
        get { return Icons.Get("OverlayChartSymbols"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.OverlayColorBlocksRGBYW.ico".
      /// </summary>
      public static Icon OverlayColorBlocksRGBYW
      {
        get { return Icons.Get("OverlayColorBlocksRGBYW"); }
      }

      public static Icon OverlayColorDots
      {
        get { return Icons.Get("OverlayColorDots"); }
      }

      public static Icon OverlayColorDotsInLine
      {
        get { return Icons.Get("OverlayColorDotsInLine"); }
      }

      public static Icon OverlayColorGrayTopRight
      {
        get { return Icons.Get("OverlayColorGrayTopRight"); }
      }

      public static Icon OverlayColorInvertBottomRight
      {
        get { return Icons.Get("OverlayColorInvertBottomRight"); }
      }

      public static Icon OverlayColorMergeGrayTopLeft
      {
        get { return Icons.Get("OverlayColorMergeGrayTopLeft"); }
      }

      public static Icon OverlayColorRangeTopLeft
      {
        get { return Icons.Get("OverlayColorRangeTopLeft"); }
      }

      /// <summary>
      /// Start of the cross and cursor overlay icons.
      /// </summary>
      public static Icon OverlayCrossCircle
      {
        get { return Icons.Get("OverlayCrossCircle"); }
      }

      public static Icon OverlayCrossRed
      {
        get { return Icons.Get("OverlayCrossRed"); }
      }

      public static Icon OverlayCursor
      {
        get { return Icons.Get("OverlayCursor"); }
      }

      public static Icon OverlayDeleteRed
      {
        get { return Icons.Get("OverlayDeleteRed"); }
      }

      public static Icon OverlayDiskSave
      {
        get { return Icons.Get("OverlayDiskSave"); }
      }

      public static Icon OverlayDocDouble
      {
        get { return Icons.Get("OverlayDocDouble"); }
      }

      public static Icon OverlayDocNew
      {
        get { return Icons.Get("OverlayDocNew"); }
      }

      public static Icon OverlayFiducials
      {
        get { return Icons.Get("OverlayFiducials"); }
      }

      public static Icon OverlayFrame
      {
        get { return Icons.Get("OverlayFrame"); }
      }

      public static Icon OverlayLockGray
      {
        get { return Icons.Get("OverlayLockGray"); }
      }

      /// <summary>
      /// Start of the remaining overlay icons.
      /// </summary>
      public static Icon OverlayMarkerCross
      {
        get { return Icons.Get("OverlayMarkerCross"); }
      }

      public static Icon OverlayMinus
      {
        get { return Icons.Get("OverlayMinus"); }
      }

      public static Icon OverlayNew1
      {
        get { return Icons.Get("OverlayNew1"); }
      }

      public static Icon OverlayNo
      {
        get { return Icons.Get("OverlayNo"); }
      }

      public static Icon OverlayOKBlue
      {
        get { return Icons.Get("OverlayOKBlue"); }
      }

      public static Icon OverlayOKGreen
      {
        get { return Icons.Get("OverlayOKGreen"); }
      }

      public static Icon OverlayOKRed
      {
        get { return Icons.Get("OverlayOKRed"); }
      }

      public static Icon OverlayPaste
      {
        get { return Icons.Get("OverlayPaste"); }
      }

      public static Icon OverlayPath
      {
        get { return Icons.Get("OverlayPath"); }
      }

      public static Icon OverlayPlus
      {
        get { return Icons.Get("OverlayPlus"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.OverlayPlusPlus.ico", a different key from OverlayPlus.
      /// </summary>
      public static Icon OverlayPlusPlus
      {
        get { return Icons.Get("OverlayPlusPlus"); }
      }

      public static Icon OverlayRadiation
      {
        get { return Icons.Get("OverlayRadiation"); }
      }

      public static Icon OverlayRangeScaling
      {
        get { return Icons.Get("OverlayRangeScaling"); }
      }

      public static Icon OverlayRotateFlip
      {
        get { return Icons.Get("OverlayRotateFlip"); }
      }

      public static Icon OverlaySettings
      {
        get { return Icons.Get("OverlaySettings"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.OverlaySettingsBig.ico".
      /// </summary>
      public static Icon OverlaySettingsBig
      {
        get { return Icons.Get("OverlaySettingsBig"); }
      }

      public static Icon OverlaySquareCross
      {
        get { return Icons.Get("OverlaySquareCross"); }
      }

      public static Icon OverlayText
      {
        get { return Icons.Get("OverlayText"); }
      }

      public static Icon OverlayTool
      {
        get { return Icons.Get("OverlayTool"); }
      }

      public static Icon OverlayUndo
      {
        get { return Icons.Get("OverlayUndo"); }
      }

      /// <summary>
      /// Start of the padding icons.
      /// </summary>
      public static Icon Padding
      {
        get { return Icons.Get("Padding"); }
      }

      public static Icon PaddingHorizontal
      {
        get { return Icons.Get("PaddingHorizontal"); }
      }

      public static Icon PaddingVertical
      {
        get { return Icons.Get("PaddingVertical"); }
      }

      /// <summary>
      /// Start of the page count icons.
      /// </summary>
      public static Icon Pages1
      {
        get { return Icons.Get("Pages1"); }
      }

      public static Icon Pages2
      {
        get { return Icons.Get("Pages2"); }
      }

      public static Icon Pages3
      {
        get { return Icons.Get("Pages3"); }
      }

      public static Icon Pages4
      {
        get { return Icons.Get("Pages4"); }
      }

      public static Icon PagesAll
      {
        get { return Icons.Get("PagesAll"); }
      }

      public static Icon PagesFloat
      {
        get { return Icons.Get("PagesFloat"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Paint.ico".
      /// </summary>
      public static Icon Paint
      {
        get { return Icons.Get("Paint"); }
      }

      /// <summary>
      /// Start of the palette icons.
      /// </summary>
      public static Icon PaletteClustered
      {
        get { return Icons.Get("PaletteClustered"); }
      }

      public static Icon PaletteContinuous
      {
        get { return Icons.Get("PaletteContinuous"); }
      }

      public static Icon PaletteFixed
      {
        get { return Icons.Get("PaletteFixed"); }
      }

      public static Icon PaletteGradient
      {
        get { return Icons.Get("PaletteGradient"); }
      }

      public static Icon PaletteZebraBlack
      {
        get { return Icons.Get("PaletteZebraBlack"); }
      }

      public static Icon PaletteZebraWhite
      {
        get { return Icons.Get("PaletteZebraWhite"); }
      }

      /// <summary>
      /// Start of the panel icons. Alignment, label, orientation and split variants each read their
      /// own file.
      /// </summary>
      public static Icon PanelAlignmentDirectionBottom
      {
        get { return Icons.Get("PanelAlignmentDirectionBottom"); }
      }

      public static Icon PanelAlignmentDirectionLeft
      {
        get { return Icons.Get("PanelAlignmentDirectionLeft"); }
      }

      public static Icon PanelAlignmentDirectionRight
      {
        get { return Icons.Get("PanelAlignmentDirectionRight"); }
      }

      public static Icon PanelAlignmentDirectionTop
      {
        get { return Icons.Get("PanelAlignmentDirectionTop"); }
      }

      public static Icon PanelBlank
      {
        get { return Icons.Get("PanelBlank"); }
      }

      public static Icon PanelCalibrationColorDose
      {
        get { return Icons.Get("PanelCalibrationColorDose"); }
      }

      public static Icon PanelComparison
      {
        get { return Icons.Get("PanelComparison"); }
      }

      public static Icon PanelFlatnessSymmetry
      {
        get { return Icons.Get("PanelFlatnessSymmetry"); }
      }

      public static Icon PanelFullFrame
      {
        get { return Icons.Get("PanelFullFrame"); }
      }

      public static Icon PanelHyperScan
      {
        get { return Icons.Get("PanelHyperScan"); }
      }

      public static Icon PanelImageFusion
      {
        get { return Icons.Get("PanelImageFusion"); }
      }

      /// <summary>
      /// Start of the panel label position icons.
      /// </summary>
      public static Icon PanelLabelBottomCenter
      {
        get { return Icons.Get("PanelLabelBottomCenter"); }
      }

      public static Icon PanelLabelBottomLeft
      {
        get { return Icons.Get("PanelLabelBottomLeft"); }
      }

      public static Icon PanelLabelBottomRight
      {
        get { return Icons.Get("PanelLabelBottomRight"); }
      }

      public static Icon PanelLabelTopCenter
      {
        get { return Icons.Get("PanelLabelTopCenter"); }
      }

      public static Icon PanelLabelTopLeft
      {
        get { return Icons.Get("PanelLabelTopLeft"); }
      }

      public static Icon PanelLabelTopRight
      {
        get { return Icons.Get("PanelLabelTopRight"); }
      }

      /// <summary>
      /// Start of the panel orientation icons.
      /// </summary>
      public static Icon PanelOrientationHorizontal
      {
        get { return Icons.Get("PanelOrientationHorizontal"); }
      }

      public static Icon PanelOrientationVertical
      {
        get { return Icons.Get("PanelOrientationVertical"); }
      }

      public static Icon PanelOrientationVerticalLowerHorizontal
      {
        get { return Icons.Get("PanelOrientationVerticalLowerHorizontal"); }
      }

      public static Icon PanelPicketFence
      {
        get { return Icons.Get("PanelPicketFence"); }
      }

      public static Icon PanelQuestion
      {
        get { return Icons.Get("PanelQuestion"); }
      }

      public static Icon PanelScannerLinearization
      {
        get { return Icons.Get("PanelScannerLinearization"); }
      }

      /// <summary>
      /// Start of the panel split icons. The trailing number, 20 to 80 in steps of ten, is part of
      /// each key.
      /// </summary>
      public static Icon PanelSplitHorizontal20
      {
        get { return Icons.Get("PanelSplitHorizontal20"); }
      }

      public static Icon PanelSplitHorizontal30
      {
        get { return Icons.Get("PanelSplitHorizontal30"); }
      }

      public static Icon PanelSplitHorizontal40
      {
        get { return Icons.Get("PanelSplitHorizontal40"); }
      }

      public static Icon PanelSplitHorizontal50
      {
        get { return Icons.Get("PanelSplitHorizontal50"); }
      }

      public static Icon PanelSplitHorizontal60
      {
        get { return Icons.Get("PanelSplitHorizontal60"); }
      }

      public static Icon PanelSplitHorizontal70
      {
        get { return Icons.Get("PanelSplitHorizontal70"); }
      }

      public static Icon PanelSplitHorizontal80
      {
        get { return Icons.Get("PanelSplitHorizontal80"); }
      }

      /// <summary>
      /// Vertical counterparts of the split icons above, with the same numbering in their keys.
      /// </summary>
      public static Icon PanelSplitVertical20
      {
        get { return Icons.Get("PanelSplitVertical20"); }
      }

      public static Icon PanelSplitVertical30
      {
        get { return Icons.Get("PanelSplitVertical30"); }
      }

      public static Icon PanelSplitVertical40
      {
        get { return Icons.Get("PanelSplitVertical40"); }
      }

      public static Icon PanelSplitVertical50
      {
        get { return Icons.Get("PanelSplitVertical50"); }
      }

      public static Icon PanelSplitVertical60
      {
        get { return Icons.Get("PanelSplitVertical60"); }
      }

      public static Icon PanelSplitVertical70
      {
        get { return Icons.Get("PanelSplitVertical70"); }
      }

      public static Icon PanelSplitVertical80
      {
        get { return Icons.Get("PanelSplitVertical80"); }
      }

      /// <summary>
      /// Start of the remaining panel icons.
      /// </summary>
      public static Icon PanelStarShot
      {
        get { return Icons.Get("PanelStarShot"); }
      }

      public static Icon PanelStatusBar
      {
        get { return Icons.Get("PanelStatusBar"); }
      }

      public static Icon PanelTool
      {
        get { return Icons.Get("PanelTool"); }
      }

      public static Icon PanelViewer
      {
        get { return Icons.Get("PanelViewer"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.PassingRates.ico".
      /// </summary>
      public static Icon PassingRates
      {
        get { return Icons.Get("PassingRates"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Paste.ico".
      /// </summary>
      public static Icon Paste
      {
        get { return Icons.Get("Paste"); }
      }

      /// <summary>
      /// Start of the path icons.
      /// </summary>
      public static Icon PathRangeWidth
      {
        get { return Icons.Get("PathRangeWidth"); }
      }

      public static Icon Paths
      {
        get { return Icons.Get("Paths"); }
      }

      /// <summary>
      /// Start of the path shape icons. "PathShapeDiagonalNW2SE" keeps its digit and capitals
      /// verbatim.
      /// </summary>
      public static Icon PathShapeCircle
      {
        get { return Icons.Get("PathShapeCircle"); }
      }

      public static Icon PathShapeDiagonalNW2SE
      {
        get { return Icons.Get("PathShapeDiagonalNW2SE"); }
      }

      public static Icon PathShapeEllipse
      {
        get { return Icons.Get("PathShapeEllipse"); }
      }

      public static Icon PathShapeLine
      {
        get { return Icons.Get("PathShapeLine"); }
      }

      public static Icon PathShapeLineFullHorizontal
      {
        get { return Icons.Get("PathShapeLineFullHorizontal"); }
      }

      public static Icon PathShapeLineFullVertical
      {
        get { return Icons.Get("PathShapeLineFullVertical"); }
      }

      public static Icon PathShapeLineHorizontal
      {
        get { return Icons.Get("PathShapeLineHorizontal"); }
      }

      public static Icon PathShapeLineVertical
      {
        get { return Icons.Get("PathShapeLineVertical"); }
      }

      public static Icon PathShapeMultiLine
      {
        get { return Icons.Get("PathShapeMultiLine"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.PdfRed.ico".
      /// </summary>
      public static Icon PdfRed
      {
        get { return Icons.Get("PdfRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Percent.ico".
      /// </summary>
      public static Icon Percent
      {
        get { return Icons.Get("Percent"); }
      }

      /// <summary>
      /// Start of the phantom icons.
      /// </summary>
      public static Icon PhantomBallCube
      {
        get { return Icons.Get("PhantomBallCube"); }
      }

      public static Icon PhantomLucy
      {
        get { return Icons.Get("PhantomLucy"); }
      }

      public static Icon PhantomOctavius
      {
        get { return Icons.Get("PhantomOctavius"); }
      }

      public static Icon PhillipsPinnacle
      {
        get { return Icons.Get("PhillipsPinnacle"); }
      }

      public static Icon PhillipsPinnacleAscii
      {
        get { return Icons.Get("PhillipsPinnacleAscii"); }
      }

      /// <summary>
      /// Start of the picket fence icons. Marked variants with a trailing digit, such as
      /// "PicketFenceMarkedCenter2", are separate files.
      /// </summary>
      public static Icon PicketFence
      {
        get { return Icons.Get("PicketFence"); }
      }

      public static Icon PicketFenceDelta
      {
        get { return Icons.Get("PicketFenceDelta"); }
      }

      public static Icon PicketFenceGray
      {
        get { return Icons.Get("PicketFenceGray"); }
      }

      public static Icon PicketFenceGrayDoseMap
      {
        get { return Icons.Get("PicketFenceGrayDoseMap"); }
      }

      public static Icon PicketFenceGrayOnBlack
      {
        get { return Icons.Get("PicketFenceGrayOnBlack"); }
      }

      public static Icon PicketFenceGrayOnWhite
      {
        get { return Icons.Get("PicketFenceGrayOnWhite"); }
      }

      public static Icon PicketFenceGrayWithPoints
      {
        get { return Icons.Get("PicketFenceGrayWithPoints"); }
      }

      public static Icon PicketFenceLineRegistration
      {
        get { return Icons.Get("PicketFenceLineRegistration"); }
      }

      public static Icon PicketFenceLineRegistrationMarked
      {
        get { return Icons.Get("PicketFenceLineRegistrationMarked"); }
      }

      public static Icon PicketFenceMarkedAverage
      {
        get { return Icons.Get("PicketFenceMarkedAverage"); }
      }

      public static Icon PicketFenceMarkedCenter
      {
        get { return Icons.Get("PicketFenceMarkedCenter"); }
      }

      public static Icon PicketFenceMarkedCenter2
      {
        get { return Icons.Get("PicketFenceMarkedCenter2"); }
      }

      public static Icon PicketFenceMarkedCenter3
      {
        get { return Icons.Get("PicketFenceMarkedCenter3"); }
      }

      public static Icon PicketFenceMarkedCenter5
      {
        get { return Icons.Get("PicketFenceMarkedCenter5"); }
      }

      public static Icon PicketFenceMarkedLeft
      {
        get { return Icons.Get("PicketFenceMarkedLeft"); }
      }

      public static Icon PicketFencePointConnectingLine
      {
        get { return Icons.Get("PicketFencePointConnectingLine"); }
      }

      public static Icon PicketFenceProfile
      {
        get { return Icons.Get("PicketFenceProfile"); }
      }

      public static Icon PicketFenceProfileWithBeamLine
      {
        get { return Icons.Get("PicketFenceProfileWithBeamLine"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.PinSteel.ico".
      /// </summary>
      public static Icon PinSteel
      {
        get { return Icons.Get("PinSteel"); }
      }

      /// <summary>
      /// Start of the pixel size icons. The lower-case "x" between the digits is a literal
      /// character of the key, as in "Pixel3x3".
      /// </summary>
      public static Icon Pixel1x3
      {
        get { return Icons.Get("Pixel1x3"); }
      }

      public static Icon Pixel1x5
      {
        get { return Icons.Get("Pixel1x5"); }
      }

      public static Icon Pixel1x7
      {
        get { return Icons.Get("Pixel1x7"); }
      }

      public static Icon Pixel1x9
      {
        get { return Icons.Get("Pixel1x9"); }
      }

      public static Icon Pixel3x3
      {
        get { return Icons.Get("Pixel3x3"); }
      }

      public static Icon Pixel3x7
      {
        get { return Icons.Get("Pixel3x7"); }
      }

      public static Icon Pixel3x9
      {
        get { return Icons.Get("Pixel3x9"); }
      }

      public static Icon Pixel5x5
      {
        get { return Icons.Get("Pixel5x5"); }
      }

      public static Icon Pixel7x7
      {
        get { return Icons.Get("Pixel7x7"); }
      }

      /// <summary>
      /// Start of the pixel interpolation icons.
      /// </summary>
      public static Icon PixelInterpolationAverage
      {
        get { return Icons.Get("PixelInterpolationAverage"); }
      }

      public static Icon PixelInterpolationCubic
      {
        get { return Icons.Get("PixelInterpolationCubic"); }
      }

      public static Icon PixelInterpolationLinear
      {
        get { return Icons.Get("PixelInterpolationLinear"); }
      }

      public static Icon PixelInterpolationPlane
      {
        get { return Icons.Get("PixelInterpolationPlane"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Plan.ico".
      /// </summary>
      public static Icon Plan
      {
        get { return Icons.Get("Plan"); }
      }

      /// <summary>
      /// Start of the plane definition icons.
      /// </summary>
      public static Icon PlaneLineAndAngle
      {
        get { return Icons.Get("PlaneLineAndAngle"); }
      }

      public static Icon PlaneOffsetAndAngles
      {
        get { return Icons.Get("PlaneOffsetAndAngles"); }
      }

      public static Icon PlaneOffsetAndDirections
      {
        get { return Icons.Get("PlaneOffsetAndDirections"); }
      }

      public static Icon PlaneOffsetAndNormal
      {
        get { return Icons.Get("PlaneOffsetAndNormal"); }
      }

      public static Icon PlaneTriplePoints
      {
        get { return Icons.Get("PlaneTriplePoints"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.PlanToDoseComparison.ico".
      /// </summary>
      public static Icon PlanToDoseComparison
      {
        get { return Icons.Get("PlanToDoseComparison"); }
      }

      /// <summary>
      /// Start of the plus icons. "PlusMinusBlue" and "PlusMinusEqualRGB" are separate keys.
      /// </summary>
      public static Icon Plus
      {
        get { return Icons.Get("Plus"); }
      }

      public static Icon PlusBlue
      {
        get { return Icons.Get("PlusBlue"); }
      }

      public static Icon PlusBlueSmall
      {
        get { return Icons.Get("PlusBlueSmall"); }
      }

      public static Icon PlusMinusBlue
      {
        get { return Icons.Get("PlusMinusBlue"); }
      }

      public static Icon PlusMinusEqualRGB
      {
        get { return Icons.Get("PlusMinusEqualRGB"); }
      }

      /// <summary>
      /// Start of the pointer style icons.
      /// </summary>
      public static Icon PointerStyleCircleDiagonalNE
      {
        get { return Icons.Get("PointerStyleCircleDiagonalNE"); }
      }

      public static Icon PointerStyleCircleDiagonalNW
      {
        get { return Icons.Get("PointerStyleCircleDiagonalNW"); }
      }

      public static Icon PointerStyleCircleHorizontal
      {
        get { return Icons.Get("PointerStyleCircleHorizontal"); }
      }

      public static Icon PointerStyleCircleVertical
      {
        get { return Icons.Get("PointerStyleCircleVertical"); }
      }

      public static Icon PointerStyleCross
      {
        get { return Icons.Get("PointerStyleCross"); }
      }

      public static Icon PointerStyleCrossCircle
      {
        get { return Icons.Get("PointerStyleCrossCircle"); }
      }

      public static Icon PointerStyleDoubleCircle
      {
        get { return Icons.Get("PointerStyleDoubleCircle"); }
      }

      public static Icon PointerStyleMarkerCross
      {
        get { return Icons.Get("PointerStyleMarkerCross"); }
      }

      public static Icon PointerStyleMarkerE
      {
        get { return Icons.Get("PointerStyleMarkerE"); }
      }

      public static Icon PointerStyleMarkerHorizontal
      {
        get { return Icons.Get("PointerStyleMarkerHorizontal"); }
      }

      public static Icon PointerStyleMarkerN
      {
        get { return Icons.Get("PointerStyleMarkerN"); }
      }

      public static Icon PointerStyleMarkerOnly
      {
        get { return Icons.Get("PointerStyleMarkerOnly"); }
      }

      public static Icon PointerStyleMarkerS
      {
        get { return Icons.Get("PointerStyleMarkerS"); }
      }

      public static Icon PointerStyleMarkerVertical
      {
        get { return Icons.Get("PointerStyleMarkerVertical"); }
      }

      public static Icon PointerStyleMarkerW
      {
        get { return Icons.Get("PointerStyleMarkerW"); }
      }

      public static Icon PointerStyleSquareCross
      {
        get { return Icons.Get("PointerStyleSquareCross"); }
      }

      /// <summary>
      /// Start of the position marker icons.
      /// </summary>
      public static Icon PositionMarkerMiddleLeftTopBlue
      {
        get { return Icons.Get("PositionMarkerMiddleLeftTopBlue"); }
      }

      public static Icon PositionMarkerMiddleLeftTopOrange
      {
        get { return Icons.Get("PositionMarkerMiddleLeftTopOrange"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Power2.ico".
      /// </summary>
      public static Icon Power2
      {
        get { return Icons.Get("Power2"); }
      }

      /// <summary>
      /// Start of the printer icons.
      /// </summary>
      public static Icon Printer1
      {
        get { return Icons.Get("Printer1"); }
      }

      public static Icon Printer2
      {
        get { return Icons.Get("Printer2"); }
      }

      /// <summary>
      /// Start of the profile icons.
      /// </summary>
      public static Icon ProfileFunction
      {
        get { return Icons.Get("ProfileFunction"); }
      }

      public static Icon ProfileMinMax
      {
        get { return Icons.Get("ProfileMinMax"); }
      }

      /// <summary>
      /// The key is spelled as written here, and the embedded file must match it exactly.
      /// </summary>
      public static Icon ProfileMinMaxEqualzed
      {
        get { return Icons.Get("ProfileMinMaxEqualzed"); }
      }

      public static Icon ProfileMinMaxNormalized
      {
        get { return Icons.Get("ProfileMinMaxNormalized"); }
      }

      public static Icon ProfileMinMaxTruncated
      {
        get { return Icons.Get("ProfileMinMaxTruncated"); }
      }

      /// <summary>
      /// Start of the profile mode icons.
      /// </summary>
      public static Icon ProfileModeClient
      {
        get { return Icons.Get("ProfileModeClient"); }
      }

      public static Icon ProfileModeComparison
      {
        get { return Icons.Get("ProfileModeComparison"); }
      }

      public static Icon ProfileModeReference
      {
        get { return Icons.Get("ProfileModeReference"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ProfileWriter.ico".
      /// </summary>
      public static Icon ProfileWriter
      {
        get { return Icons.Get("ProfileWriter"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Protect.ico".
      /// </summary>
      public static Icon Protect
      {
        get { return Icons.Get("Protect"); }
      }

      public static Icon PTW
      {
        get { return Icons.Get("PTW"); }
      }

      /// <summary>
      /// Start of the push pin icons.
      /// </summary>
      public static Icon PushPinBlue
      {
        get { return Icons.Get("PushPinBlue"); }
      }

      public static Icon PushPinRoundRed
      {
        get { return Icons.Get("PushPinRoundRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Puzzle.ico".
      /// </summary>
      public static Icon Puzzle
      {
        get { return Icons.Get("Puzzle"); }
      }

      /// <summary>
      /// Start of the question icons.
      /// </summary>
      public static Icon Question
      {
        get { return Icons.Get("Question"); }
      }

      public static Icon QuestionBox
      {
        get { return Icons.Get("QuestionBox"); }
      }

      /// <summary>
      /// Start of the radiation icons.
      /// </summary>
      public static Icon Radiation
      {
        get { return Icons.Get("Radiation"); }
      }

      public static Icon RadiationMultiple
      {
        get { return Icons.Get("RadiationMultiple"); }
      }

      /// <summary>
      /// Start of the radius scale mode icons.
      /// </summary>
      public static Icon RadiusScaleModeFixed
      {
        get { return Icons.Get("RadiusScaleModeFixed"); }
      }

      public static Icon RadiusScaleModeScaleToFiducials
      {
        get { return Icons.Get("RadiusScaleModeScaleToFiducials"); }
      }

      public static Icon RadiusScaleModeScaleToFiducialsOrImage
      {
        get { return Icons.Get("RadiusScaleModeScaleToFiducialsOrImage"); }
      }

      public static Icon RadiusScaleModeScaleToImage
      {
        get { return Icons.Get("RadiusScaleModeScaleToImage"); }
      }

      /// <summary>
      /// Start of the range icons. Many variants share prefixes, such as "RangeMax…" and
      /// "RangeMin…", but each is a separate key.
      /// </summary>
      public static Icon RangeAbsolute
      {
        get { return Icons.Get("RangeAbsolute"); }
      }

      public static Icon RangeAbsoluteMm
      {
        get { return Icons.Get("RangeAbsoluteMm"); }
      }

      public static Icon RangeAuto
      {
        get { return Icons.Get("RangeAuto"); }
      }

      public static Icon RangeAutoOff
      {
        get { return Icons.Get("RangeAutoOff"); }
      }

      public static Icon RangeInner
      {
        get { return Icons.Get("RangeInner"); }
      }

      public static Icon RangeMaxBlue
      {
        get { return Icons.Get("RangeMaxBlue"); }
      }

      public static Icon RangeMaxGreen
      {
        get { return Icons.Get("RangeMaxGreen"); }
      }

      public static Icon RangeMaximize
      {
        get { return Icons.Get("RangeMaximize"); }
      }

      public static Icon RangeMaxOnlyLeft
      {
        get { return Icons.Get("RangeMaxOnlyLeft"); }
      }

      public static Icon RangeMaxOnlyRight
      {
        get { return Icons.Get("RangeMaxOnlyRight"); }
      }

      public static Icon RangeMinBlue
      {
        get { return Icons.Get("RangeMinBlue"); }
      }

      public static Icon RangeMinGreen
      {
        get { return Icons.Get("RangeMinGreen"); }
      }

      public static Icon RangeMinimize
      {
        get { return Icons.Get("RangeMinimize"); }
      }

      public static Icon RangeMinOnlyLeft
      {
        get { return Icons.Get("RangeMinOnlyLeft"); }
      }

      public static Icon RangeMinOnlyRight
      {
        get { return Icons.Get("RangeMinOnlyRight"); }
      }

      public static Icon RangeOuter
      {
        get { return Icons.Get("RangeOuter"); }
      }

      public static Icon RangePixel
      {
        get { return Icons.Get("RangePixel"); }
      }

      public static Icon RangeRelative
      {
        get { return Icons.Get("RangeRelative"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.RangeScalarMax.ico".
      /// </summary>
      public static Icon RangeScalarMax
      {
        get { return Icons.Get("RangeScalarMax"); }
      }

      public static Icon RangeScalarMin
      {
        get { return Icons.Get("RangeScalarMin"); }
      }

      public static Icon RangeShiftLeft
      {
        get { return Icons.Get("RangeShiftLeft"); }
      }

      public static Icon RangeShiftRight
      {
        get { return Icons.Get("RangeShiftRight"); }
      }

      /// <summary>
      /// Start of the range sign icons.
      /// </summary>
      public static Icon RangeSignAuto
      {
        get { return Icons.Get("RangeSignAuto"); }
      }

      public static Icon RangeSignMin
      {
        get { return Icons.Get("RangeSignMin"); }
      }

      public static Icon RangeSignNeutral
      {
        get { return Icons.Get("RangeSignNeutral"); }
      }

      public static Icon RangeZeroRight
      {
        get { return Icons.Get("RangeZeroRight"); }
      }

      /// <summary>
      /// Start of the reader icons.
      /// </summary>
      public static Icon Reader
      {
        get { return Icons.Get("Reader"); }
      }

      public static Icon Reader2
      {
        get { return Icons.Get("Reader2"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.RecentSave.ico".
      /// </summary>
      public static Icon RecentSave
      {
        get { return Icons.Get("RecentSave"); }
      }

      /// <summary>
      /// Start of the redo icons.
      /// </summary>
      public static Icon Redo
      {
        get { return Icons.Get("Redo"); }
      }

      public static Icon RedoHalfSize
      {
        get { return Icons.Get("RedoHalfSize"); }
      }

      public static Icon RedoRed
      {
        get { return Icons.Get("RedoRed"); }
      }

      /// <summary>
      /// Start of the reference icons.
      /// </summary>
      public static Icon ReferenceBlue
      {
        get { return Icons.Get("ReferenceBlue"); }
      }

      public static Icon ReferenceConversionModeFullFrame
      {
        get { return Icons.Get("ReferenceConversionModeFullFrame"); }
      }

      public static Icon ReferenceConversionModeIntersectionFrames
      {
        get { return Icons.Get("ReferenceConversionModeIntersectionFrames"); }
      }

      /// <summary>
      /// The literal spells the name exactly as the property does, and the embedded file must use
      /// that same spelling to be found.
      /// </summary>
      public static Icon ReferenceConversionModeIntertsectionFrameReferenceRegion
      {
        get { return Icons.Get("ReferenceConversionModeIntertsectionFrameReferenceRegion"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Refresh.ico".
      /// </summary>
      public static Icon Refresh
      {
        get { return Icons.Get("Refresh"); }
      }

      /// <summary>
      /// Start of the region mode icons.
      /// </summary>
      public static Icon RegionModeBase
      {
        get { return Icons.Get("RegionModeBase"); }
      }

      public static Icon RegionModeCut
      {
        get { return Icons.Get("RegionModeCut"); }
      }

      public static Icon RegionModeFullOnly
      {
        get { return Icons.Get("RegionModeFullOnly"); }
      }

      public static Icon RegionModeMove
      {
        get { return Icons.Get("RegionModeMove"); }
      }

      public static Icon RegionModeProjectHorizontally
      {
        get { return Icons.Get("RegionModeProjectHorizontally"); }
      }

      public static Icon RegionModeProjectVertically
      {
        get { return Icons.Get("RegionModeProjectVertically"); }
      }

      /// <summary>
      /// Start of the registration icons. Underscored keys such as "RegistrationModes_Idle" keep
      /// the underscore.
      /// </summary>
      public static Icon RegistrationFit
      {
        get { return Icons.Get("RegistrationFit"); }
      }

      public static Icon RegistrationModes_DetectFiducials
      {
        get { return Icons.Get("RegistrationModes_DetectFiducials"); }
      }

      public static Icon RegistrationModes_Idle
      {
        get { return Icons.Get("RegistrationModes_Idle"); }
      }

      public static Icon RegistrationTemplate
      {
        get { return Icons.Get("RegistrationTemplate"); }
      }

      public static Icon RegistrationTemplateConvertTo
      {
        get { return Icons.Get("RegistrationTemplateConvertTo"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Rescale.ico".
      /// </summary>
      public static Icon Rescale
      {
        get { return Icons.Get("Rescale"); }
      }

      /// <summary>
      /// Start of the resolution icons. The numeric keys are two-digit and zero-padded, as in
      /// "Resolution02".
      /// </summary>
      public static Icon Resolution02
      {
        get { return Icons.Get("Resolution02"); }
      }

      public static Icon Resolution03
      {
        get { return Icons.Get("Resolution03"); }
      }

      public static Icon Resolution04
      {
        get { return Icons.Get("Resolution04"); }
      }

      public static Icon Resolution05
      {
        get { return Icons.Get("Resolution05"); }
      }

      public static Icon Resolution06
      {
        get { return Icons.Get("Resolution06"); }
      }

      public static Icon Resolution08
      {
        get { return Icons.Get("Resolution08"); }
      }

      public static Icon Resolution12
      {
        get { return Icons.Get("Resolution12"); }
      }

      public static Icon ResolutionDotsSalmon
      {
        get { return Icons.Get("ResolutionDotsSalmon"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ResolutionDpi.ico".
      /// </summary>
      public static Icon ResolutionDpi
      {
        get { return Icons.Get("ResolutionDpi"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.RingsConcentric.ico".
      /// </summary>
      public static Icon RingsConcentric
      {
        get { return Icons.Get("RingsConcentric"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Root.ico".
      /// </summary>
      public static Icon Root
      {
        get { return Icons.Get("Root"); }
      }

      /// <summary>
      /// Start of the rotate-and-flip icons. Keys such as "RotateFlip_90_N" carry two underscores
      /// that must appear in the file name.
      /// </summary>
      public static Icon RotateFlip
      {
        get { return Icons.Get("RotateFlip"); }
      }

      public static Icon RotateFlip_00_X
      {
        get { return Icons.Get("RotateFlip_00_X"); }
      }

      public static Icon RotateFlip_00_XY
      {
        get { return Icons.Get("RotateFlip_00_XY"); }
      }

      public static Icon RotateFlip_00_Y
      {
        get { return Icons.Get("RotateFlip_00_Y"); }
      }

      public static Icon RotateFlip_90_N
      {
        get { return Icons.Get("RotateFlip_90_N"); }
      }

      public static Icon RotateFlip_90_X
      {
        get { return Icons.Get("RotateFlip_90_X"); }
      }

      public static Icon RotateFlip_90_Y
      {
        get { return Icons.Get("RotateFlip_90_Y"); }
      }

      /// <summary>
      /// Start of the rotate icons.
      /// </summary>
      public static Icon RotateFull
      {
        get { return Icons.Get("RotateFull"); }
      }

      public static Icon RotateLeft
      {
        get { return Icons.Get("RotateLeft"); }
      }

      public static Icon RotateLeft90
      {
        get { return Icons.Get("RotateLeft90"); }
      }

      public static Icon RotateNone
      {
        get { return Icons.Get("RotateNone"); }
      }

      public static Icon RotateRight
      {
        get { return Icons.Get("RotateRight"); }
      }

      public static Icon RotateRight90
      {
        get { return Icons.Get("RotateRight90"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.RotationKnob.ico".
      /// </summary>
      public static Icon RotationKnob
      {
        get { return Icons.Get("RotationKnob"); }
      }

      /// <summary>
      /// Start of the scaling icons, "Scaling0" to "Scaling7", each a separate file.
      /// </summary>
      public static Icon Scaling0
      {
        get { return Icons.Get("Scaling0"); }
      }

      public static Icon Scaling1
      {
        get { return Icons.Get("Scaling1"); }
      }

      public static Icon Scaling2
      {
        get { return Icons.Get("Scaling2"); }
      }

      public static Icon Scaling3
      {
        get { return Icons.Get("Scaling3"); }
      }

      public static Icon Scaling4
      {
        get { return Icons.Get("Scaling4"); }
      }

      public static Icon Scaling5
      {
        get { return Icons.Get("Scaling5"); }
      }

      public static Icon Scaling6
      {
        get { return Icons.Get("Scaling6"); }
      }

      public static Icon Scaling7
      {
        get { return Icons.Get("Scaling7"); }
      }

      /// <summary>
      /// Start of the scanner icons.
      /// </summary>
      public static Icon ScannerBlue
      {
        get { return Icons.Get("ScannerBlue"); }
      }

      public static Icon ScannerColorCalibrationGrid
      {
        get { return Icons.Get("ScannerColorCalibrationGrid"); }
      }

      public static Icon ScannerColorCalibrationGridCenter
      {
        get { return Icons.Get("ScannerColorCalibrationGridCenter"); }
      }

      public static Icon ScannerColorCalibrationGridHorizontal
      {
        get { return Icons.Get("ScannerColorCalibrationGridHorizontal"); }
      }

      public static Icon ScannerColorCalibrationGridVertical
      {
        get { return Icons.Get("ScannerColorCalibrationGridVertical"); }
      }

      public static Icon ScannerGreen
      {
        get { return Icons.Get("ScannerGreen"); }
      }

      public static Icon ScannerLinearizationRegion
      {
        get { return Icons.Get("ScannerLinearizationRegion"); }
      }

      public static Icon ScannerMultiple
      {
        get { return Icons.Get("ScannerMultiple"); }
      }

      public static Icon ScannerRed
      {
        get { return Icons.Get("ScannerRed"); }
      }

      public static Icon ScannerReferenceRegion
      {
        get { return Icons.Get("ScannerReferenceRegion"); }
      }

      public static Icon ScannerYellow
      {
        get { return Icons.Get("ScannerYellow"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.SdCard.ico".
      /// </summary>
      public static Icon SdCard
      {
        get { return Icons.Get("SdCard"); }
      }

      /// <summary>
      /// Start of the search icons.
      /// </summary>
      public static Icon SearchAutoStart
      {
        get { return Icons.Get("SearchAutoStart"); }
      }

      public static Icon SearchDisabled
      {
        get { return Icons.Get("SearchDisabled"); }
      }

      public static Icon SearchRunning
      {
        get { return Icons.Get("SearchRunning"); }
      }

      public static Icon SearchStart
      {
        get { return Icons.Get("SearchStart"); }
      }

      public static Icon SearchStop
      {
        get { return Icons.Get("SearchStop"); }
      }

      /// <summary>
      /// Start of the selection icons.
      /// </summary>
      public static Icon Select
      {
        get { return Icons.Get("Select"); }
      }

      public static Icon Selection
      {
        get { return Icons.Get("Selection"); }
      }

      public static Icon SelectionDistanceToLineLength
      {
        get { return Icons.Get("SelectionDistanceToLineLength"); }
      }

      public static Icon SelectionDistanceToPoint
      {
        get { return Icons.Get("SelectionDistanceToPoint"); }
      }

      public static Icon SelectionDistanceToPointMarked
      {
        get { return Icons.Get("SelectionDistanceToPointMarked"); }
      }

      /// <summary>
      /// Start of the sensitivity icons.
      /// </summary>
      public static Icon Sensitivity
      {
        get { return Icons.Get("Sensitivity"); }
      }

      public static Icon SensitivityBatchBitmapComparerMappingParameter
      {
        get { return Icons.Get("SensitivityBatchBitmapComparerMappingParameter"); }
      }

      public static Icon SensitivityBatchBitmapComparerMappingType
      {
        get { return Icons.Get("SensitivityBatchBitmapComparerMappingType"); }
      }

      /// <summary>
      /// Start of the sensitivity generator icons. Each key has an underscore after "Generator".
      /// </summary>
      public static Icon SensitivityGenerator_ClientResolution
      {
        get { return Icons.Get("SensitivityGenerator_ClientResolution"); }
      }

      public static Icon SensitivityGenerator_ScaledDifference
      {
        get { return Icons.Get("SensitivityGenerator_ScaledDifference"); }
      }

      public static Icon SensitivityGenerator_SpatialRotation
      {
        get { return Icons.Get("SensitivityGenerator_SpatialRotation"); }
      }

      public static Icon SensitivityGenerator_SpatialShift
      {
        get { return Icons.Get("SensitivityGenerator_SpatialShift"); }
      }

      public static Icon SensitivityGenerator_ValueRange
      {
        get { return Icons.Get("SensitivityGenerator_ValueRange"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.SensitivitySigma.ico".
      /// </summary>
      public static Icon SensitivitySigma
      {
        get { return Icons.Get("SensitivitySigma"); }
      }

      /// <summary>
      /// Start of the settings icons.
      /// </summary>
      public static Icon Settings1
      {
        get { return Icons.Get("Settings1"); }
      }

      public static Icon Settings2
      {
        get { return Icons.Get("Settings2"); }
      }

      public static Icon SFPH
      {
        get { return Icons.Get("SFPH"); }
      }

      /// <summary>
      /// Start of the shape icons.
      /// </summary>
      public static Icon ShapeDetectionBrightRectangle
      {
        get { return Icons.Get("ShapeDetectionBrightRectangle"); }
      }

      public static Icon ShapeFit
      {
        get { return Icons.Get("ShapeFit"); }
      }

      public static Icon ShapeGeometryArc
      {
        get { return Icons.Get("ShapeGeometryArc"); }
      }

      public static Icon ShapeGeometryLine
      {
        get { return Icons.Get("ShapeGeometryLine"); }
      }

      public static Icon Siemens
      {
        get { return Icons.Get("Siemens"); }
      }

      /// <summary>
      /// The key is spelled as written here and must match the embedded file exactly.
      /// </summary>
      public static Icon Sissors
      {
        get { return Icons.Get("Sissors"); }
      }

      /// <summary>
      /// Start of the size icons.
      /// </summary>
      public static Icon SizeHeight
      {
        get { return Icons.Get("SizeHeight"); }
      }

      public static Icon SizeWidth
      {
        get { return Icons.Get("SizeWidth"); }
      }

      /// <summary>
      /// Start of the slider icons.
      /// </summary>
      public static Icon SliderDull
      {
        get { return Icons.Get("SliderDull"); }
      }

      public static Icon SliderRegular
      {
        get { return Icons.Get("SliderRegular"); }
      }

      public static Icon SliderSharp
      {
        get { return Icons.Get("SliderSharp"); }
      }

      public static Icon SliderVerySharp
      {
        get { return Icons.Get("SliderVerySharp"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Software.ico".
      /// </summary>
      public static Icon Software
      {
        get { return Icons.Get("Software"); }
      }

      /// <summary>
      /// Start of the sort icons. "Asc", "Dec" and "Desc" prefixes are matched verbatim, so
      /// "SortDecDoc" and "SortDesc" belong to different keys.
      /// </summary>
      public static Icon SortAsc
      {
        get { return Icons.Get("SortAsc"); }
      }

      public static Icon SortAscDoc
      {
        get { return Icons.Get("SortAscDoc"); }
      }

      public static Icon SortAscNum
      {
        get { return Icons.Get("SortAscNum"); }
      }

      public static Icon SortAscTime
      {
        get { return Icons.Get("SortAscTime"); }
      }

      public static Icon SortDecDoc
      {
        get { return Icons.Get("SortDecDoc"); }
      }

      public static Icon SortDecTime
      {
        get { return Icons.Get("SortDecTime"); }
      }

      public static Icon SortDesc
      {
        get { return Icons.Get("SortDesc"); }
      }

      public static Icon SortDescNum
      {
        get { return Icons.Get("SortDescNum"); }
      }

      public static Icon SortReverse
      {
        get { return Icons.Get("SortReverse"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Speed.ico".
      /// </summary>
      public static Icon Speed
      {
        get { return Icons.Get("Speed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.SpinButtonHorizontal.ico".
      /// </summary>
      public static Icon SpinButtonHorizontal
      {
        get { return Icons.Get("SpinButtonHorizontal"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.SpotDetector.ico".
      /// </summary>
      public static Icon SpotDetector
      {
        get { return Icons.Get("SpotDetector"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.StandardDeviation.ico".
      /// </summary>
      public static Icon StandardDeviation
      {
        get { return Icons.Get("StandardDeviation"); }
      }

      /// <summary>
      /// Start of the star shot icons.
      /// </summary>
      public static Icon StarShot
      {
        get { return Icons.Get("StarShot"); }
      }

      public static Icon StarShotAnalysis
      {
        get { return Icons.Get("StarShotAnalysis"); }
      }

      public static Icon StarShotOnBlack
      {
        get { return Icons.Get("StarShotOnBlack"); }
      }

      public static Icon StarShotOnWhite
      {
        get { return Icons.Get("StarShotOnWhite"); }
      }

      public static Icon StarShotPath
      {
        get { return Icons.Get("StarShotPath"); }
      }

      public static Icon StarShotWithPoints
      {
        get { return Icons.Get("StarShotWithPoints"); }
      }

      /// <summary>
      /// Start of the statistics icons.
      /// </summary>
      public static Icon Statistics3D
      {
        get { return Icons.Get("Statistics3D"); }
      }

      public static Icon StatisticsBlue
      {
        get { return Icons.Get("StatisticsBlue"); }
      }

      public static Icon StatisticsGreen
      {
        get { return Icons.Get("StatisticsGreen"); }
      }

      public static Icon StatisticsRed
      {
        get { return Icons.Get("StatisticsRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.StepByStep.ico".
      /// </summary>
      public static Icon StepByStep
      {
        get { return Icons.Get("StepByStep"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Stop.ico".
      /// </summary>
      public static Icon Stop
      {
        get { return Icons.Get("Stop"); }
      }

      /// <summary>
      /// Start of the stretch icons. Single-letter "H" and "V" suffixes select separate files.
      /// </summary>
      public static Icon StretchHorizontallyFromCenter
      {
        get { return Icons.Get("StretchHorizontallyFromCenter"); }
      }

      public static Icon StretchHorizontallyFromLeft
      {
        get { return Icons.Get("StretchHorizontallyFromLeft"); }
      }

      public static Icon StretchHorizontallyNeutral
      {
        get { return Icons.Get("StretchHorizontallyNeutral"); }
      }

      public static Icon StretchMiddleCenter
      {
        get { return Icons.Get("StretchMiddleCenter"); }
      }

      public static Icon StretchMiddleCenterH
      {
        get { return Icons.Get("StretchMiddleCenterH"); }
      }

      public static Icon StretchMiddleLeft
      {
        get { return Icons.Get("StretchMiddleLeft"); }
      }

      public static Icon StretchMiddleLeftH
      {
        get { return Icons.Get("StretchMiddleLeftH"); }
      }

      public static Icon StretchMiddleLeftV
      {
        get { return Icons.Get("StretchMiddleLeftV"); }
      }

      public static Icon StretchOut
      {
        get { return Icons.Get("StretchOut"); }
      }

      public static Icon StretchTopLeft
      {
        get { return Icons.Get("StretchTopLeft"); }
      }

      public static Icon StretchTopLeftH
      {
        get { return Icons.Get("StretchTopLeftH"); }
      }

      /// <summary>
      /// Start of the sum icons.
      /// </summary>
      public static Icon Sum
      {
        get { return Icons.Get("Sum"); }
      }

      public static Icon SumProduct
      {
        get { return Icons.Get("SumProduct"); }
      }

      /// <summary>
      /// Start of another pair of icons where a trailing "Ascii" selects a separate file.
      /// </summary>
      public static Icon SunNuclear
      {
        get { return Icons.Get("SunNuclear"); }
      }

      public static Icon SunNuclearAscii
      {
        get { return Icons.Get("SunNuclearAscii"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Surface3D.ico".
      /// </summary>
      public static Icon Surface3D
      {
        get { return Icons.Get("Surface3D"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Synchronize.ico".
      /// </summary>
      public static Icon Synchronize
      {
        get { return Icons.Get("Synchronize"); }
      }

      /// <summary>
      /// Start of the tab style icons.
      /// </summary>
      public static Icon TabImageAndText
      {
        get { return Icons.Get("TabImageAndText"); }
      }

      public static Icon TabImageAndTextVertical
      {
        get { return Icons.Get("TabImageAndTextVertical"); }
      }

      public static Icon TabImageOnly
      {
        get { return Icons.Get("TabImageOnly"); }
      }

      /// <summary>
      /// Start of the table icons. Colour, row and column variants are separate keys.
      /// </summary>
      public static Icon Table
      {
        get { return Icons.Get("Table"); }
      }

      public static Icon TableColCounter
      {
        get { return Icons.Get("TableColCounter"); }
      }

      public static Icon TableColMarked
      {
        get { return Icons.Get("TableColMarked"); }
      }

      public static Icon TableCols
      {
        get { return Icons.Get("TableCols"); }
      }

      public static Icon TableEmpty
      {
        get { return Icons.Get("TableEmpty"); }
      }

      public static Icon TableMarkedBlue
      {
        get { return Icons.Get("TableMarkedBlue"); }
      }

      public static Icon TableMarkedRed
      {
        get { return Icons.Get("TableMarkedRed"); }
      }

      public static Icon TableNewColsBlue
      {
        get { return Icons.Get("TableNewColsBlue"); }
      }

      public static Icon TableNewColsRed
      {
        get { return Icons.Get("TableNewColsRed"); }
      }

      public static Icon TableNewRowsBlue
      {
        get { return Icons.Get("TableNewRowsBlue"); }
      }

      public static Icon TableNewRowsRed
      {
        get { return Icons.Get("TableNewRowsRed"); }
      }

      public static Icon TableRed
      {
        get { return Icons.Get("TableRed"); }
      }

      public static Icon TableRowDelete
      {
        get { return Icons.Get("TableRowDelete"); }
      }

      public static Icon TableRowMarked
      {
        get { return Icons.Get("TableRowMarked"); }
      }

      public static Icon TableRowNew
      {
        get { return Icons.Get("TableRowNew"); }
      }

      public static Icon TableRows
      {
        get { return Icons.Get("TableRows"); }
      }

      /// <summary>
      /// Start of the remaining tab style icons.
      /// </summary>
      public static Icon TabPanel
      {
        get { return Icons.Get("TabPanel"); }
      }

      public static Icon TabTextAndImage
      {
        get { return Icons.Get("TabTextAndImage"); }
      }

      public static Icon TabTextAndImageVertical
      {
        get { return Icons.Get("TabTextAndImageVertical"); }
      }

      public static Icon TabTextOnly
      {
        get { return Icons.Get("TabTextOnly"); }
      }

      public static Icon TabTextOnlyHingedLeft
      {
        get { return Icons.Get("TabTextOnlyHingedLeft"); }
      }

      public static Icon TabTextOnlyHingedRight
      {
        get { return Icons.Get("TabTextOnlyHingedRight"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Tag.ico".
      /// </summary>
      public static Icon Tag
      {
        get { return Icons.Get("Tag"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Temperature.ico".
      /// </summary>
      public static Icon Temperature
      {
        get { return Icons.Get("Temperature"); }
      }

      /// <summary>
      /// Start of the test image icons.
      /// </summary>
      public static Icon TestImageCircles
      {
        get { return Icons.Get("TestImageCircles"); }
      }

      public static Icon TestImageElbows
      {
        get { return Icons.Get("TestImageElbows"); }
      }

      public static Icon TestImageGradient
      {
        get { return Icons.Get("TestImageGradient"); }
      }

      public static Icon TestImageNoise
      {
        get { return Icons.Get("TestImageNoise"); }
      }

      /// <summary>
      /// Start of the text icons. "123" and "Abc" in the alignment keys are literal parts of the
      /// file names.
      /// </summary>
      public static Icon TextAbc
      {
        get { return Icons.Get("TextAbc"); }
      }

      public static Icon TextAlignment123Center
      {
        get { return Icons.Get("TextAlignment123Center"); }
      }

      public static Icon TextAlignment123Left
      {
        get { return Icons.Get("TextAlignment123Left"); }
      }

      public static Icon TextAlignment123Right
      {
        get { return Icons.Get("TextAlignment123Right"); }
      }

      public static Icon TextAlignmentAbcCenter
      {
        get { return Icons.Get("TextAlignmentAbcCenter"); }
      }

      public static Icon TextAlignmentAbcLeft
      {
        get { return Icons.Get("TextAlignmentAbcLeft"); }
      }

      public static Icon TextAlignmentAbcRight
      {
        get { return Icons.Get("TextAlignmentAbcRight"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.ThisRed.ico".
      /// </summary>
      public static Icon ThisRed
      {
        get { return Icons.Get("ThisRed"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Threshold.ico".
      /// </summary>
      public static Icon Threshold
      {
        get { return Icons.Get("Threshold"); }
      }

      /// <summary>
      /// Start of the tolerance mode icons.
      /// </summary>
      public static Icon ToleranceModeRelative
      {
        get { return Icons.Get("ToleranceModeRelative"); }
      }

      public static Icon ToleranceModeRelativeToAverage
      {
        get { return Icons.Get("ToleranceModeRelativeToAverage"); }
      }

      public static Icon ToleranceModeRelativeToMax
      {
        get { return Icons.Get("ToleranceModeRelativeToMax"); }
      }

      public static Icon ToleranceModeRelativeToUserDef
      {
        get { return Icons.Get("ToleranceModeRelativeToUserDef"); }
      }

      public static Icon TomoTherapy
      {
        get { return Icons.Get("TomoTherapy"); }
      }

      /// <summary>
      /// Start of the tools icons.
      /// </summary>
      public static Icon Tools1
      {
        get { return Icons.Get("Tools1"); }
      }

      public static Icon Tools2
      {
        get { return Icons.Get("Tools2"); }
      }

      public static Icon Tools3
      {
        get { return Icons.Get("Tools3"); }
      }

      /// <summary>
      /// Start of the tool tip icons.
      /// </summary>
      public static Icon ToolTip
      {
        get { return Icons.Get("ToolTip"); }
      }

      public static Icon ToolTipBlank
      {
        get { return Icons.Get("ToolTipBlank"); }
      }

      public static Icon ToolTipExclamation
      {
        get { return Icons.Get("ToolTipExclamation"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.TrackBarHorizontal.ico".
      /// </summary>
      public static Icon TrackBarHorizontal
      {
        get { return Icons.Get("TrackBarHorizontal"); }
      }

      /// <summary>
      /// Start of the tree node icons.
      /// </summary>
      public static Icon TreeNodeCollapsed
      {
        get { return Icons.Get("TreeNodeCollapsed"); }
      }

      public static Icon TreeNodeExpanded
      {
        get { return Icons.Get("TreeNodeExpanded"); }
      }

      public static Icon TreeNodeExpandedRadiation
      {
        get { return Icons.Get("TreeNodeExpandedRadiation"); }
      }

      public static Icon TreeNodeRedo
      {
        get { return Icons.Get("TreeNodeRedo"); }
      }

      /// <summary>
      /// Start of the scanning interface icons; the "Arrows" variant is a separate file.
      /// </summary>
      public static Icon Twain
      {
        get { return Icons.Get("Twain"); }
      }

      public static Icon TwainArrows
      {
        get { return Icons.Get("TwainArrows"); }
      }

      /// <summary>
      /// Start of the undo icons. "UndoRed" and "UndoHalfSize" are separate from "Undo".
      /// </summary>
      public static Icon Undo
      {
        get { return Icons.Get("Undo"); }
      }

      public static Icon UndoBmpFilm
      {
        get { return Icons.Get("UndoBmpFilm"); }
      }

      public static Icon UndoHalfSize
      {
        get { return Icons.Get("UndoHalfSize"); }
      }

      public static Icon UndoRed
      {
        get { return Icons.Get("UndoRed"); }
      }

      /// <summary>
      /// Start of the uniformity icons.
      /// </summary>
      public static Icon UniformityMap
      {
        get { return Icons.Get("UniformityMap"); }
      }

      public static Icon UniformityRegistration
      {
        get { return Icons.Get("UniformityRegistration"); }
      }

      /// <summary>
      /// Start of the unit icons. Single-letter keys such as "UnitsR" must match their file
      /// exactly.
      /// </summary>
      public static Icon UnitsBq
      {
        get { return Icons.Get("UnitsBq"); }
      }

      public static Icon UnitsGy
      {
        get { return Icons.Get("UnitsGy"); }
      }

      public static Icon UnitsR
      {
        get { return Icons.Get("UnitsR"); }
      }

      public static Icon UnitsSv
      {
        get { return Icons.Get("UnitsSv"); }
      }

      /// <summary>
      /// Start of the user icons.
      /// </summary>
      public static Icon User1
      {
        get { return Icons.Get("User1"); }
      }

      public static Icon User2
      {
        get { return Icons.Get("User2"); }
      }

      public static Icon User3
      {
        get { return Icons.Get("User3"); }
      }

      public static Icon UserGroup1
      {
        get { return Icons.Get("UserGroup1"); }
      }

      public static Icon UserGroup2
      {
        get { return Icons.Get("UserGroup2"); }
      }

      /// <summary>
      /// Start of the value mode icons. Mixed-case underscored keys such as "ValueMode_df_abs" must
      /// match the files character for character.
      /// </summary>
      public static Icon ValueMode_df
      {
        get { return Icons.Get("ValueMode_df"); }
      }

      public static Icon ValueMode_df_abs
      {
        get { return Icons.Get("ValueMode_df_abs"); }
      }

      public static Icon ValueMode_dx
      {
        get { return Icons.Get("ValueMode_dx"); }
      }

      public static Icon ValueMode_f
      {
        get { return Icons.Get("ValueMode_f"); }
      }

      public static Icon ValueMode_Relative
      {
        get { return Icons.Get("ValueMode_Relative"); }
      }

      public static Icon ValueMode_x
      {
        get { return Icons.Get("ValueMode_x"); }
      }

      public static Icon Varian
      {
        get { return Icons.Get("Varian"); }
      }

      /// <summary>
      /// Start of a group whose keys share a common prefix. Each reads its own file, such as the
      /// shield and trash bin variants.
      /// </summary>
      public static Icon VistaAppPanel
      {
        get { return Icons.Get("VistaAppPanel"); }
      }

      public static Icon VistaBmp
      {
        get { return Icons.Get("VistaBmp"); }
      }

      public static Icon VistaMediaPlayer
      {
        get { return Icons.Get("VistaMediaPlayer"); }
      }

      public static Icon VistaNewFont
      {
        get { return Icons.Get("VistaNewFont"); }
      }

      public static Icon VistaScanner
      {
        get { return Icons.Get("VistaScanner"); }
      }

      public static Icon VistaShieldOk
      {
        get { return Icons.Get("VistaShieldOk"); }
      }

      public static Icon VistaShieldQuestion
      {
        get { return Icons.Get("VistaShieldQuestion"); }
      }

      public static Icon VistaShieldStop
      {
        get { return Icons.Get("VistaShieldStop"); }
      }

      public static Icon VistaShieldWarning
      {
        get { return Icons.Get("VistaShieldWarning"); }
      }

      public static Icon VistaTrashBinEmpty
      {
        get { return Icons.Get("VistaTrashBinEmpty"); }
      }

      public static Icon VistaTrashBinFull
      {
        get { return Icons.Get("VistaTrashBinFull"); }
      }

      public static Icon VistaUsers
      {
        get { return Icons.Get("VistaUsers"); }
      }

      /// <summary>
      /// Reads "Resources.Icons.Warning.ico".
      /// </summary>
      public static Icon Warning
      {
        get { return Icons.Get("Warning"); }
      }

      /// <summary>
      /// Start of the weight icons. The sigma number in keys such as "WeightGausSigma1" is part of
      /// the file name.
      /// </summary>
      public static Icon WeightConst
      {
        get { return Icons.Get("WeightConst"); }
      }

      public static Icon WeightGausSigma1
      {
        get { return Icons.Get("WeightGausSigma1"); }
      }

      public static Icon WeightGausSigma2
      {
        get { return Icons.Get("WeightGausSigma2"); }
      }

      public static Icon WeightGausSigma3
      {
        get { return Icons.Get("WeightGausSigma3"); }
      }

      public static Icon WeightGausSigma4
      {
        get { return Icons.Get("WeightGausSigma4"); }
      }

      public static Icon WeightLinear
      {
        get { return Icons.Get("WeightLinear"); }
      }

      /// <summary>
      /// Last entry: like every other property in PreDef apart from Empty, it calls Get with its
      /// own name as the literal. Reading it therefore builds a new Icon and adds one to
      /// IconsRequested.
      /// </summary>
      public static Icon WordMS
      {
        get { return Icons.Get("WordMS"); }
      }

    }
  }
}
