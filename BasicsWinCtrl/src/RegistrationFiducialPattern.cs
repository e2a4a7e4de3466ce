/*
 * Holds a set of marked points taken from a bitmap, together with the bitmap's pixel size and
 * resolution. It registers one such set against another to get a coordinate mapping and residual
 * statistics. Every constructor, Clear, Assign and SetObjectData end in UpdateData, which derives
 * the active and orientation subsets, the active centroid, the isocenter and IsValid, so the
 * derived properties stay in step with Fiducials. Registration pairs the points of two instances
 * through an affine fit and returns the mapping, index maps and errors in a nested
 * RegistrationData. Static members save and load arrays of instances to files and keep a
 * process-wide history of known instances, loaded lazily from a default file.
 */
using Basics;
using Numerics;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BasicsWinCtrl
  {
  public class RegistrationFiducialPattern : UserInterfaceItem, ICloneable
    {
    /// <summary>
    /// Written by GetObjectData; SetObjectData reads Origin only when the stored version is at
    /// least 1, so older streams load with the placeholder "unknown origin".
    /// </summary>
    private const int ClassVersion = 1;
    /// <summary>
    /// Separator between reasons in RegistrationImpossibleMessage; that method strips one leading
    /// copy of it from the result.
    /// </summary>
    private const string nl = "\n";

    /// <summary>
    /// Writes the whole array as one object to FileName and reports the entry count on success,
    /// e.g. "Fiducial list with 1 entry saved to ..." versus "2 entries". Any exception from
    /// writing or reporting is handed to er instead of being thrown.
    /// </summary>
    public static void Serialize    (RegistrationFiducialPattern [] RegistrationFiducialPattern, string FileName, IExceptionRequester er, IProgressReporter pr)
       {
       try
         {
         RecurSerializable.SerializeToFile (FileName, RegistrationFiducialPattern);
         pr?.ProgressStatusRequest ("Fiducial list with " + RegistrationFiducialPattern.Length.ToLongString () + " " + (RegistrationFiducialPattern.Length == 1 ? "entry" : "entries") + " saved to " + FileName + ".");
         }
       catch (Exception exc)
         {
         er.ExceptionRequest (exc);
         }
       }

    /// <summary>
    /// Wraps the single pattern in a one-element array, so the file has the same shape as a list
    /// file and Deserialize can read it back.
    /// </summary>
    public static void Serialize    (RegistrationFiducialPattern RegistrationFiducialPattern, string FileName, IExceptionRequester er, IProgressReporter pr)
       {
       Serialize (new RegistrationFiducialPattern [] { RegistrationFiducialPattern }, FileName, er, pr);
       }

    /// <summary>
    /// Reads the file and casts its root object to an array of patterns; a root of another type
    /// gives null through the as-cast rather than an exception. On any exception the error goes to
    /// er and null is returned, so callers must handle null.
    /// </summary>
    public static RegistrationFiducialPattern [] Deserialize (string FileName, IExceptionRequester er, IProgressReporter pr)
       {
       try
         {
         RegistrationFiducialPattern [] RegistrationFiducialPattern = RecurSerializable.DeserializeFromFile (FileName) as RegistrationFiducialPattern [];
         pr?.ProgressStatusRequest ("Fiducial list with " + RegistrationFiducialPattern.LengthSafe ().ToLongString () + " " + (RegistrationFiducialPattern.LengthSafe () == 1 ? "entry" : "entries") + " opened from " + FileName + ".");
         return RegistrationFiducialPattern;
         }
       catch (Exception exc)
         {
         er.ExceptionRequest (exc);
         return null;
         }
       }

    private static bool                        KnownPatternLoaded = false;
    /// <summary>
    /// History of known patterns; entries are judged identical with SameAs rather than by
    /// reference, and the buffer's length limit is 32.
    /// </summary>
    private static HistoryBuffer<RegistrationFiducialPattern> KnownPattern_      = new HistoryBuffer<RegistrationFiducialPattern> () { IsSameObject = (px1, px2) => px1.SameAs (px2), LengthMax = 32 };

    /// <summary>
    /// Loads the history on first access from the file named "Default" plus the fiducial-collection
    /// extension in that path manager's default directory. The loaded flag is set only when the
    /// file exists, so while it is missing every access checks the disk again, and a file created
    /// later is picked up.
    /// </summary>
    public static HistoryBuffer<RegistrationFiducialPattern> KnownPattern
       {
       get
         {
         if (!KnownPatternLoaded)
           {
           string filename = Path.Combine (FileDialogs.PathManagerFiducialColl.DirectoryDefault, "Default" + FileDialogs.PathManagerFiducialColl.Ext);
           if (File.Exists (filename))
             {
             // Load errors are collected without throwing; Deserialize then returns null, and that
             // null is assigned to Objects.
             KnownPattern_.Objects = Deserialize (filename, new ExceptionCollector () { ThrowException = false }, null);
             KnownPatternLoaded = true;
             }
           }

         return KnownPattern_;
         }
       }

    /// <summary>
    /// Stores the history's objects under the key prefix + "_a"; SetObjectDataStatic reads the same
    /// key, so the two must change together.
    /// </summary>
    public static void GetObjectDataStatic (string prefix, ISerializationInfo info, IStreamingContext context)
       {
       prefix += "_";
       info.AddValue (prefix + "a", KnownPattern_.Objects);
       }

    /// <summary>
    /// Replaces the history contents with the stored array; a value of another type gives null
    /// through the as-cast.
    /// </summary>
    public static void SetObjectDataStatic (string prefix, ISerializationInfo info, IStreamingContext context)
       {
       prefix += "_";
       RegistrationFiducialPattern [] a = info.GetValue (prefix + "a", typeof (RegistrationFiducialPattern [])) as RegistrationFiducialPattern [];
       KnownPattern_.Objects = a;
       }

    /// <summary>
    /// Normalises a point list before it is stored. It keeps entries matching the four fiducial
    /// types in the mask, and when the input contains an isocenter it also drops entries of type
    /// None and appends that isocenter at the end. Assign and SetObjectData both pass their input
    /// through here, so lists that are assigned or loaded take this shape.
    /// </summary>
    public static BitmapPointSelector [] FiducialsValidatedTypes (BitmapPointSelector [] Fiducials)
       {
       EnumSet<BitmapPointSelector.PointTypes> mask = new EnumSet<BitmapPointSelector.PointTypes> (BitmapPointSelector.PointTypes.FiducialGeneral,
                                                                                                   BitmapPointSelector.PointTypes.FiducialHorizontal,
                                                                                                   BitmapPointSelector.PointTypes.FiducialVertical,
                                                                                                   BitmapPointSelector.PointTypes.FiducialOrientation);
       BitmapPointSelector IsoCenter = Fiducials.First (bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

       Fiducials = Fiducials.Filter (mask);

       if (IsoCenter is not null)
         Fiducials = Fiducials.Filter (bpsx => bpsx.PointType != BitmapPointSelector.PointTypes.None).Append (IsoCenter);

       return Fiducials;
       }

    /// <summary>
    /// Point types that make up the centroid and the final fitted transform; FiducialOrientation
    /// points are kept apart, and in Registration they help settle pairing and flips but not the
    /// final fit.
    /// </summary>
    public static BitmapPointSelector.PointTypes [] PointTypesFiducialActive = new BitmapPointSelector.PointTypes [] { BitmapPointSelector.PointTypes.FiducialGeneral,
                                                                                                                       BitmapPointSelector.PointTypes.FiducialHorizontal,
                                                                                                                       BitmapPointSelector.PointTypes.FiducialVertical };

    /// <summary>
    /// Builds a new array on each access: the three active types followed by FiducialOrientation.
    /// </summary>
    public static BitmapPointSelector.PointTypes [] PointTypesFiducialUsed => PointTypesFiducialActive.Append (BitmapPointSelector.PointTypes.FiducialOrientation);

    public ArrayReadOnlyScalar<BitmapPointSelector> Fiducials                 { get; private set; }
    public ArrayReadOnlyScalar<BitmapPointSelector> FiducialsActive           { get; private set; }
    public ArrayReadOnlyScalar<BitmapPointSelector> FiducialsOrientation      { get; private set; }
    public BitmapPointSelector                      FiducialIsocenter         { get; private set; }
    /// <summary>
    /// Recomputed from FiducialsActive on each access, keeping the same order.
    /// </summary>
    public ArrayReadOnlyScalar<PointF>              FiducialPointsActive      => (ArrayReadOnlyScalar<PointF>)(~FiducialsActive)     .Convert (bpsx => bpsx.Point);
    public ArrayReadOnlyScalar<PointF>              FiducialPointsOrientation => (ArrayReadOnlyScalar<PointF>)(~FiducialsOrientation).Convert (bpsx => bpsx.Point);
    public Size                                     BitmapSize                { get; private set; }
    public PointF                                   BitmapResolution_dpi      { get; private set; }
    public PointF                                   FiducialsActiveCentroid   { get; private set; }
    public bool                                     IsValid                   { get; private set; }

    /// <summary>
    /// Starts empty and invalid; BitmapSize and BitmapResolution_dpi keep their default values.
    /// </summary>
    public RegistrationFiducialPattern ()
       {
       Clear ();
       }

    /// <summary>
    /// Takes points, size and resolution from the bitmap; a null or empty bitmap gives an empty,
    /// invalid pattern.
    /// </summary>
    public RegistrationFiducialPattern (BitmapManaged BitmapManaged)
       {
       Assign (BitmapManaged);
       }

    public RegistrationFiducialPattern (BitmapPointSelector [] Fiducials, Size BitmapSize, PointF BitmapResolution_dpi)
       {
       Assign (Fiducials, BitmapSize, BitmapResolution_dpi);
       }

    /// <summary>
    /// Copies size and resolution, gives the copy its own cloned point array, then rebuilds the
    /// derived values. DataChanged is copied last, so the clone reports the same modified state as
    /// its source.
    /// </summary>
    public RegistrationFiducialPattern (RegistrationFiducialPattern From)
       : base (From)
       {
       BitmapSize           = From.BitmapSize;
       BitmapResolution_dpi = From.BitmapResolution_dpi;
       Fiducials            = (ArrayReadOnlyScalar<BitmapPointSelector>)(~From.Fiducials).CloneArray ();

       UpdateData ();

       DataChanged = From.DataChanged;
       }

    /// <summary>
    /// Keys are built with nameof, so renaming BitmapSize, BitmapResolution_dpi, Fiducials, Origin
    /// or ClassVersion changes the stored key names, and existing files then no longer match.
    /// Saving clears DataChanged.
    /// </summary>
    public override void GetObjectData    (string prefix, ISerializationInfo info, IStreamingContext context)
       {
       prefix += "_";

       info.AddValue (prefix + nameof (ClassVersion), ClassVersion);

       base.GetObjectData (prefix + nameof (UserInterfaceItem), info, context);

       info.AddSize    (prefix + nameof (BitmapSize),           BitmapSize);
       info.AddPointF  (prefix + nameof (BitmapResolution_dpi), BitmapResolution_dpi);
       info.AddValue   (prefix + nameof (Fiducials),            ~Fiducials);
       info.AddValue   (prefix + nameof (Origin),               Origin);

       DataChanged = false;
       }

    /// <summary>
    /// The version is read first because it decides whether Origin is present. Loaded points pass
    /// through FiducialsValidatedTypes before UpdateData, and DataChanged is cleared because the
    /// object now matches its stored form.
    /// </summary>
    public override void SetObjectData    (string prefix, ISerializationInfo info, IStreamingContext context)
       {
       prefix += "_";

       int ClassVersionInfo = info.GetInt32 (prefix + nameof (ClassVersion));

       base.SetObjectData (prefix + nameof (UserInterfaceItem), info, context);

       BitmapSize           = info.GetSize (prefix + nameof (BitmapSize));
       BitmapResolution_dpi = info.GetPointF (prefix + nameof (BitmapResolution_dpi));
       Fiducials            = (ArrayReadOnlyScalar<BitmapPointSelector>)FiducialsValidatedTypes (info.GetValue (prefix + nameof (Fiducials), typeof (BitmapPointSelector [])) as BitmapPointSelector []);
       Origin               = ClassVersionInfo < 1 ? "unknown origin" : info.GetString (prefix + nameof (Origin));

       UpdateData ();

       DataChanged = false;
       }

    public override string ToString ()
       {
       return "Active=" + FiducialsActive.Length + ".Orientation=" + FiducialsOrientation.Length + ".Size=" + BitmapSize + ".Resolution=" + BitmapResolution_dpi;
       }

    /// <summary>
    /// Empties the point list and recomputes the derived values; size and resolution are left as
    /// they were.
    /// </summary>
    public void Clear ()
       {
       Fiducials = new ArrayReadOnlyScalar<BitmapPointSelector> ();
       UpdateData ();
       IsValid = false;
       }

    public void Assign (BitmapManaged BitmapManaged)
       {
       Assign (BitmapManaged, false);
       }

    /// <summary>
    /// For a non-empty bitmap with no isocenter point, one is added at the middle centre of its
    /// pixel rectangle, e.g. (320, 240) for a 640 × 480 bitmap, so such patterns always carry an
    /// isocenter.
    /// </summary>
    public void Assign (BitmapManaged BitmapManaged, bool ForceIsoCenter)
       {
       if (BitmapManaged.IsNullOrEmpty ())
         Clear ();
       else
         {
         BitmapPointSelector [] bps = ~BitmapManaged.Fiducials;
         
         if (bps.IndexOfFirst (bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) < 0)
           bps = bps.Append (new BitmapPointSelector () { PointType = BitmapPointSelector.PointTypes.IsoCenter,
                                                          Point = new SizeF (BitmapManaged.Size.Width, BitmapManaged.Size.Height).ToRectangleF ().MiddleCenter ()
                                                        });
         Assign (bps, BitmapManaged.Size, BitmapManaged.Resolution);
         }
       }

    /// <summary>
    /// Replaces size, resolution and points, filtering the point types. It marks the object as
    /// changed, unlike SetObjectData, which marks it unchanged.
    /// </summary>
    public void Assign (BitmapPointSelector [] Fiducials, Size BitmapSize, PointF BitmapResolution_dpi)
       {
       this.BitmapSize           = BitmapSize;
       this.BitmapResolution_dpi = BitmapResolution_dpi;
       this.Fiducials            = (ArrayReadOnlyScalar<BitmapPointSelector>)FiducialsValidatedTypes (Fiducials);

       UpdateData ();

       DataChanged = true;
       }

    /// <summary>
    /// Recomputes all derived state from Fiducials. It must run after any change to Fiducials,
    /// BitmapSize or BitmapResolution_dpi, since IsValid depends on all three.
    /// </summary>
    private void UpdateData ()
       {
       // Null entries are dropped first so the type filters below never meet a null entry.
       Fiducials = (ArrayReadOnlyScalar<BitmapPointSelector>)Fiducials.Filter (bpsx => bpsx is not null);
       
       FiducialsOrientation = (ArrayReadOnlyScalar<BitmapPointSelector>)(~Fiducials).Filter (bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialOrientation);
       FiducialsActive      = (ArrayReadOnlyScalar<BitmapPointSelector>)(~Fiducials).Filter (bpsx => PointTypesFiducialActive.IndexOf (bpsx.PointType) >= 0);

       PointF [] pt = (~FiducialsActive).Convert (bpsx => bpsx.Point);

       // The centroid is the plain mean of the active points, e.g. (0,0), (10,0) and (10,20) give
       // (6.67, 6.67). With no active points, the sums and counts are all zero and the float
       // division yields NaN for both coordinates; IsValid is false in that case.
       float sx0 = 0, sy0 = 0;
       int sxn = 0, syn = 0;
       
       for (int ix = 0; ix < FiducialsActive.Length; ix++)
         {
         PointF px = pt [ix];
         sx0 += px.X;
         sy0 += px.Y;
         sxn++;
         syn++;
         }
       FiducialsActiveCentroid = new PointF ((float)(sx0 / sxn), (float)(sy0 / syn));

       // After FiducialsValidatedTypes, the isocenter, when present, is the last entry of the
       // list.
       FiducialIsocenter = Fiducials.First (bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);

       // Valid needs at least one active point, a non-empty bitmap size and a resolution that
       // passes IsRegularAndNonEmpty; orientation points are not required.
       IsValid = FiducialsActive.Length > 0 && !BitmapSize.IsEmpty && BitmapResolution_dpi.IsRegularAndNonEmpty ();
       }

    public RegistrationData Registration        (RegistrationFiducialPattern Pattern, AxisUnitModes UnitMode)
       {
       return Registration (Pattern, UnitMode, false, false);
       }

    /// <summary>
    /// Registers Pattern onto this instance. Both must have the same number of active points and
    /// the same number of orientation points; otherwise the mismatch is reported through
    /// ExceptionRequest and null is returned. Unlike RegistrationPossibleTo, it does not check
    /// IsValid or require any active points.
    /// </summary>
    public RegistrationData Registration        (RegistrationFiducialPattern Pattern, AxisUnitModes UnitMode, bool HorizontalFlipAllowed, bool VerticalFlipAllowed)
       {
       PointF [] this_FiducialPointsActive          = ~FiducialPointsActive;
       PointF [] Pattern_FiducialPointsActive       = ~Pattern.FiducialPointsActive;
       PointF [] this_FiducialPointsOrientation     = ~FiducialPointsOrientation;
       PointF [] Pattern_FiducialPointsOrientation  = ~Pattern.FiducialPointsOrientation;

       if (this_FiducialPointsOrientation.LengthSafe () != Pattern_FiducialPointsOrientation.LengthSafe ())
         {
         ExceptionRequest (GetType ()?.ToString () + ".Registration: Array size mismatch, this.FiducialPointsOrientation.Length = " + this_FiducialPointsOrientation.LengthSafe () + ", Pattern.FiducialPointsOrientation.Length = " + Pattern_FiducialPointsOrientation.LengthSafe () + ".");
         return null;
         }

       if (this_FiducialPointsActive.LengthSafe () != Pattern_FiducialPointsActive.LengthSafe ())
         {
         ExceptionRequest (GetType ()?.ToString () + ".Registration: Array size mismatch, this.FiducialPointsActive.Length = " + this_FiducialPointsActive.LengthSafe () + ", Pattern.FiducialPointsActive.Length = " + Pattern_FiducialPointsActive.LengthSafe () + ".");
         return null;
         }

       RegistrationData rd = new RegistrationData ();
       rd.Pattern1 = this;
       rd.Pattern2 = Pattern;
       rd.UnitMode = UnitMode;

       Rectangle this_BitmapRectangle = BitmapSize.ToRectangle ();
       Rectangle Pattern_BitmapRectangle = Pattern.BitmapSize.ToRectangle ();

       PointF f;
       switch (UnitMode)
         {
         // f scales pattern coordinates into this instance's frame. With Length it is the ratio of
         // resolutions, e.g. 300 dpi here and 150 dpi in Pattern give 2. With Relative it is the
         // ratio of bitmap sizes, e.g. widths 1000 and 500 give 2 for X. Any other mode leaves the
         // scale at 1.
         case AxisUnitModes.Length: f = BitmapResolution_dpi.Divide (Pattern.BitmapResolution_dpi); break;
         case AxisUnitModes.Relative: f = new PointF ((float)BitmapSize.Width / Pattern.BitmapSize.Width, (float)BitmapSize.Height / Pattern.BitmapSize.Height); break;
         default: f = new PointF (1.0F, 1.0F); break;
         }

       CoordinateSystemF csm = new CoordinateSystemF ();
       csm.StretchOrigin (f);

       Pattern_FiducialPointsActive      = (~Pattern.FiducialPointsActive).Convert (px => px.ToAxisUnit (UnitMode, Pattern.BitmapResolution_dpi, Pattern_BitmapRectangle).ToPixelFromAxisUnit (UnitMode, BitmapResolution_dpi, this_BitmapRectangle));
       Pattern_FiducialPointsOrientation = (~Pattern.FiducialPointsOrientation).Convert (px => px.ToAxisUnit (UnitMode, Pattern.BitmapResolution_dpi, Pattern_BitmapRectangle).ToPixelFromAxisUnit (UnitMode, BitmapResolution_dpi, this_BitmapRectangle));

       // The pattern's raw points are mapped through the stretch, so both point sets are in
       // comparable units before the fit.
       Pattern_FiducialPointsActive      = csm.ToOrg (~Pattern.FiducialPointsActive);
       Pattern_FiducialPointsOrientation = csm.ToOrg (~Pattern.FiducialPointsOrientation);

       // Fits one affine mapping using the active points followed by the orientation points from
       // each side. Idx2ToIdx1 on the result relates each pattern index to this instance's order
       // over that combined list, and the flip flags limit which mirror images the fit may use.
       RegistrationAffineLinear ral = new RegistrationAffineLinear (this_FiducialPointsActive.Append (this_FiducialPointsOrientation),
                                                                    Pattern_FiducialPointsActive.Append (Pattern_FiducialPointsOrientation),
                                                                    BitmapSize, HorizontalFlipAllowed, VerticalFlipAllowed);

       // Without orientation points, the combined fit is the final result, and its index map
       // applies to the active points as it is.
       if (this_FiducialPointsOrientation.LengthSafe () == 0)
         {
         rd.Idx2ToIdx1Active = ral.Idx2ToIdx1;
         rd.Idx2ToIdx1Orientation = new int [0];
         rd.CoordinateSystem2To1 = ral.CoordinateSystem2To1;
         }
       else
         {
         // The combined index map is split: the first part covers active points, and the rest
         // covers orientation points, shifted down by the active count. E.g. with 4 active and 2
         // orientation points, trailing values 5 and 4 become orientation indices 1 and 0.
         rd.Idx2ToIdx1Active = ral.Idx2ToIdx1.Section (0, Pattern_FiducialPointsActive.Length);
         rd.Idx2ToIdx1Orientation = ral.Idx2ToIdx1.Section (Pattern_FiducialPointsActive.Length, Pattern_FiducialPointsOrientation.Length).Convert (ix => ix - Pattern_FiducialPointsActive.Length);

         // Reorders this instance's points by the combined index map and then removes the
         // orientation points, leaving the active points in the order that pairs them with the
         // pattern's active points.
         PointF [] ptw = (~FiducialsActive).Append (~FiducialsOrientation).Remove (BitmapPointSelector.PointTypes.None)
                                           .SortFromIndex (ral.Idx2ToIdx1)
                                           .Remove (BitmapPointSelector.PointTypes.FiducialOrientation)
                                           .Convert (bpsx => bpsx.Point);
         PointF [] ptx = Pattern_FiducialPointsActive;

         // Refits using active points only, but carries over the image size, both flip types and
         // the 180° rotation chosen by the combined fit. The orientation points thus settle the
         // orientation, while the final mapping comes from the active points alone.
         RegistrationAffineLinear ralAll = ral;
         ral = new RegistrationAffineLinear ();
         ral.AssignSpecific (ptw, ptx, ralAll.ImageSize, ralAll.FlipTypeHorizontally, ralAll.FlipTypeVertically, false, ralAll.IsRotated180);
         rd.CoordinateSystem2To1 = ral.CoordinateSystem2To1;
         }

       // Chains the fitted mapping with the unit stretch csm, so CoordinateSystem2To1 applies to
       // the pattern's unscaled pixel coordinates, as the residual step below uses it.
       rd.CoordinateSystem2To1 = rd.CoordinateSystem2To1.Composite (csm);

       // Maps the pattern's raw active points into this frame and reorders them through
       // Idx2ToIdx1Active, so entry ix pairs with this instance's active point ix.
       PointF [] Pattern_FiducialPointsActive_cs_    = (~Pattern.FiducialPointsActive).Convert (px => rd.CoordinateSystem2To1.ToOrg (px)).SortFromIndexRevers (rd.Idx2ToIdx1Active);
       PointF [] FiducialPointsActive_Defect         = new PointF [Pattern_FiducialPointsActive_cs_.Length].Assign (ix => Pattern_FiducialPointsActive_cs_[ix].Subtract (this_FiducialPointsActive [ix]));
       // Each offset is the squared residual length divided by the squared length of this
       // instance's point, so it is relative to that point's distance from the pixel origin rather
       // than measured in pixels.
       double [] FiducialPointsActive_OffsetNormalized = new double [Pattern_FiducialPointsActive_cs_.Length].Assign (ix => FiducialPointsActive_Defect [ix].NormSqr () / this_FiducialPointsActive [ix].NormSqr ());

       // Signed and absolute residuals are averaged separately: residuals of +1 and −1 in X give
       // Defect.X = 0 but DefectAbs.X = 1, so opposite errors cancel only in Defect.
       float SumX = 0, SumY = 0;
       float SumXabs = 0, SumYabs = 0;
       for (int ix = 0; ix < FiducialPointsActive_Defect.Length; ix++)
         {
         SumX += FiducialPointsActive_Defect   [ix].X;
         SumY += FiducialPointsActive_Defect [ix].Y;
         SumXabs += Math.Abs (FiducialPointsActive_Defect [ix].X);
         SumYabs += Math.Abs (FiducialPointsActive_Defect [ix].Y);
         }
       rd.Defect = new PointF (SumX / FiducialPointsActive_Defect.Length, SumY / FiducialPointsActive_Defect.Length);
       rd.DefectAbs = new PointF (SumXabs / FiducialPointsActive_Defect.Length, SumYabs / FiducialPointsActive_Defect.Length);
       rd.Offset = new Numerics.ArrayStatistics (FiducialPointsActive_OffsetNormalized);

       return rd;
       }

    /// <summary>
    /// True only when this pattern has active points, both patterns have matching active and
    /// orientation counts, and both are valid; checking it first avoids a null result from
    /// Registration.
    /// </summary>
    public bool RegistrationPossibleTo       (RegistrationFiducialPattern Pattern)
       {
       return FiducialsActive.LengthSafe () > 0 &&
              FiducialsActive.LengthSafe () == Pattern.FiducialsActive.LengthSafe () &&
              FiducialsOrientation.LengthSafe () == Pattern.FiducialsOrientation.LengthSafe () &&
              IsValid &&
              Pattern.IsValid;
       }

    /// <summary>
    /// Returns null when registration is possible. Each reason is prefixed with nl and the first
    /// prefix is cut off, so two reasons come back as "first\nsecond". When the only cause is an
    /// invalid pattern, no reason is added and an empty string is returned.
    /// </summary>
    public string RegistrationImpossibleMessage (RegistrationFiducialPattern Pattern)
       {
       if (RegistrationPossibleTo (Pattern))
         return null;

       string Info = string.Empty;

       if (FiducialsActive.LengthSafe () == 0)
         Info += nl + "Active fiducials not defined.";
       else
       if (FiducialsActive.LengthSafe () != Pattern.FiducialsActive.LengthSafe ())
         Info += nl + "Active fiducials size mismatch - " + Name + " " + FiducialsActive.LengthSafe () + " vs. " + Pattern.Name + " " + Pattern.FiducialsActive.LengthSafe () + ".";

       if (FiducialsOrientation.LengthSafe () != Pattern.FiducialsOrientation.LengthSafe ())
         Info += nl + "Orientation fiducials size mismatch - " + Name + " " + FiducialsOrientation.LengthSafe () + " vs. " + Pattern.Name + " " + Pattern.FiducialsOrientation.LengthSafe () + ".";

       return Info.Length >= nl.Length ? Info.Substring (nl.Length) : Info;
       }

    /// <summary>
    /// Returns a new pattern whose points are rotated or flipped in pixel units over the same
    /// rectangle and resolution, with BitmapSize rotated to match. For cases that swap width and
    /// height, the X and Y resolutions are swapped too. This instance is not changed.
    /// </summary>
    public RegistrationFiducialPattern ToRotatedFlipped (RotateFlipType RotateFlipCase)
       {
       RegistrationFiducialPattern rfpn = new RegistrationFiducialPattern (RegistrationTemplate.RescaledTemplates (~Fiducials,
                                                                                                                  BitmapSize.ToRectangle (), BitmapResolution_dpi,
                                                                                                                  BitmapSize.ToRectangle (), BitmapResolution_dpi,
                                                                                                                  AxisUnitModes.Pixel, ContentAlignment.TopLeft, RotateFlipCase),
                                                                           BitmapSize.RotateFlip (RotateFlipCase), RotateFlipCase.IsSizeFlipping () ? BitmapResolution_dpi.Flip () : BitmapResolution_dpi);
       return rfpn;
       }

    /// <summary>
    /// Compares resolution, size and point counts, then checks that every active and orientation
    /// point here has some point in Pattern2 that SameAs accepts, ignoring order. Matches are not
    /// used up, so [(1,1),(1,1)] passes against [(1,1),(5,5)]. The base item comparison decides
    /// last.
    /// </summary>
    public bool SameAs       (RegistrationFiducialPattern Pattern2)
       {
       if (!BitmapResolution_dpi.SameAs (Pattern2.BitmapResolution_dpi))
         return false;

       if (BitmapSize != Pattern2.BitmapSize)
         return false;

       if (FiducialPointsActive.Length != Pattern2.FiducialPointsActive.Length)
         return false;

       if (FiducialPointsActive.Length > 0)
         {
         if ((~FiducialPointsActive).IndexOfFirst (px => (~Pattern2.FiducialPointsActive).IndexOfFirst (py => px.SameAs (py)) < 0) >= 0)
           return false;
         }

       if (FiducialPointsOrientation.Length != Pattern2.FiducialPointsOrientation.Length)
         return false;

       if (FiducialPointsOrientation.Length > 0)
         {
         if ((~FiducialPointsOrientation).IndexOfFirst (px => (~Pattern2.FiducialPointsOrientation).IndexOfFirst (py => px.SameAs (py)) < 0) >= 0)
           return false;
         }

       return ((IUserInterfaceItem)this).SameAs ((IUserInterfaceItem)Pattern2);
       }

    /// <summary>
    /// Creates a blank bitmap of this size and resolution, fills every pixel with color unless
    /// color is empty, and attaches the fiducial list. If BitmapManaged.New returns null, null is
    /// returned.
    /// </summary>
    public BitmapManaged ToBitmapManaged (Color color)
       {
       BitmapManaged bm = BitmapManaged.New (BitmapSize, BitmapResolution_dpi);
       if (bm is not null)
         {
         if (!color.IsEmpty)
           {
           Color64 col64 = Color64.FromColor32 (color);
           IBitmap64 bm64 = bm.Bitmap64;
           bm64.Assign ((ix, iy) => col64);
           bm.Bitmap64 = bm64;
           }
         bm.Fiducials = Fiducials;
         }

       return bm;
       }

    /// <summary>
    /// Goes through the copy constructor, so the clone has its own point array and the same
    /// DataChanged state.
    /// </summary>
    public virtual object Clone ()
       {
       return new RegistrationFiducialPattern (this);
       }

    /// <summary>
    /// Result of Registration: Pattern1 is the instance registered onto, Pattern2 is the argument,
    /// and CoordinateSystem2To1 maps Pattern2's raw pixel coordinates into Pattern1's frame.
    /// </summary>
    public class RegistrationData
       {
       public RegistrationFiducialPattern Pattern1;
       public RegistrationFiducialPattern Pattern2;
       public CoordinateSystemF           CoordinateSystem2To1;

       /// <summary>
       /// Index maps from Pattern2 order to Pattern1 order; the orientation map is empty when there
       /// are no orientation points.
       /// </summary>
       public int           [] Idx2ToIdx1Active;
       public int           [] Idx2ToIdx1Orientation;
       public AxisUnitModes  UnitMode;

       /// <summary>
       /// Statistics over the relative squared offsets computed in Registration, one value per
       /// active point.
       /// </summary>
       public Numerics.ArrayStatistics Offset;
       public PointF                   Defect;           // Mean ((Pattern_FiducialPointsActive_cs_ [ix] - FiducialPointsActive [ix]))
       public PointF                   DefectAbs;        // Mean (Abs(Pattern_FiducialPointsActive_cs_ [ix] - FiducialPointsActive [ix]))

       /// <summary>
       /// Converts points from Pattern2's pixel space to Pattern1's through the given unit mode
       /// only, using each side's resolution and bitmap rectangle; the fitted CoordinateSystem2To1
       /// is not applied. PointsUnit1ToUnit2 does the reverse.
       /// </summary>
       public PointF [] PointsUnit2ToUnit1 (PointF [] pt, AxisUnitModes UnitMode)
          {
          Rectangle Pattern1_BitmapRectangle = Pattern1.BitmapSize.ToRectangle ();
          Rectangle Pattern2_BitmapRectangle = Pattern2.BitmapSize.ToRectangle ();
          return pt.Convert (px => px.ToAxisUnit (UnitMode, Pattern2.BitmapResolution_dpi, Pattern2_BitmapRectangle).ToPixelFromAxisUnit (UnitMode, Pattern1.BitmapResolution_dpi, Pattern1_BitmapRectangle));
          }

       public PointF [] PointsUnit1ToUnit2 (PointF [] pt, AxisUnitModes UnitMode)
          {
          Rectangle Pattern2_BitmapRectangle = Pattern2.BitmapSize.ToRectangle ();
          Rectangle Pattern1_BitmapRectangle = Pattern1.BitmapSize.ToRectangle ();
          return pt.Convert (px => px.ToAxisUnit (UnitMode, Pattern1.BitmapResolution_dpi, Pattern1_BitmapRectangle).ToPixelFromAxisUnit (UnitMode, Pattern2.BitmapResolution_dpi, Pattern2_BitmapRectangle));
          }
       }
    }
  }
