using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Template for the automatic detection of registration fiducials: the template regions
    /// (point selectors of type FiducialTemplate, each with the region where a fiducial is looked
    /// for), the orientation markers (FiducialOrientation) and an optional isocenter, all in pixels
    /// of the reference rectangle RegionTemplateReference_pix at RegionTemplateReferenceResolution_dpi.
    /// On another image the regions are placed by the scaling mode RegionTemplateAxisUnitMode
    /// (pixels kept, lengths kept, or relative to the image), each alignment of
    /// RegionTemplateContentAlignment and each rotation/flip of RotateFlipCases; Detect runs the
    /// blob detector in every region for every case, DetectionSetBest picks the best case by the
    /// comparer type.
    /// </summary>
    [DisplayIconName("RegistrationTemplate")]
    public class RegistrationTemplate : UserInterfaceItem, ICloneable
    {
        private const int ClassVersion = 0;

        /// <summary>
        /// What kind of fiducials the detection assigns to the image.
        /// </summary>
        public enum PatternAssignmentModes
        {
            Pattern,
            IsoCenterHorizontalVerticalMarker,
            IsoCenterCornerMarker,
        }

        #region Known templates (shared)

        private static HistoryBuffer<RegistrationTemplate> KnownTemplates_ = new HistoryBuffer<RegistrationTemplate>(rtx => rtx.Name) { IsSameObject = (rt1, rt2) => rt1.Name == rt2.Name, LengthMax = 64 };
        /// <summary>
        /// The templates the user keeps by name.
        /// </summary>
        public static HistoryBuffer<RegistrationTemplate> KnownTemplates => KnownTemplates_;

        private static string KnownTemplatesFileName;
        private const string FileFilter = "Registration templates (*.rgt)|*.rgt|All files (*.*)|*.*";

        /// <summary>
        /// Replaces the known templates by those of a file: the one last used, or one the user picks
        /// when Browse is set or none was used yet.
        /// </summary>
        public static void KnownTemplates_Open(bool Browse, IExceptionRequester er, IProgressReporter pr)
        {
            string FileName = KnownTemplatesFileName;
            if (Browse || string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
                using (OpenFileDialog ofd = new OpenFileDialog { Filter = FileFilter, Title = "Open list of known registration templates" })
                {
                    if (ofd.ShowDialog() != DialogResult.OK) return;
                    FileName = ofd.FileName;
                }
            RegistrationTemplate[] rt = RegistrationTemplateColl.Deserialize(FileName, er);
            if (rt == null) return;
            KnownTemplates_.Objects = rt;
            KnownTemplatesFileName = FileName;
            pr?.ProgressStatusRequest("Known registration templates: " + rt.Length.ToLongString() + " read from '" + FileName + "'.");
        }

        /// <summary>
        /// Writes the known templates to the file last used, or to one the user picks.
        /// </summary>
        public static void KnownTemplates_Save(IExceptionRequester er, IProgressReporter pr)
        {
            string FileName = KnownTemplatesFileName;
            if (string.IsNullOrEmpty(FileName))
                using (SaveFileDialog sfd = new SaveFileDialog { Filter = FileFilter, Title = "Save list of known registration templates" })
                {
                    if (sfd.ShowDialog() != DialogResult.OK) return;
                    FileName = sfd.FileName;
                }
            if (RegistrationTemplateColl.Serialize(KnownTemplates_.Objects, FileName, er))
            {
                KnownTemplatesFileName = FileName;
                pr?.ProgressStatusRequest("Known registration templates: " + KnownTemplates_.Length.ToLongString() + " saved to '" + FileName + "'.");
            }
        }

        #endregion

        #region Construction

        public RegistrationTemplate()
        {
        }

        public RegistrationTemplate(RegistrationTemplate From) : base(From)
        {
            TemplatesAndMarkers_ = CloneSelectors(From.TemplatesAndMarkers_);
            RegionTemplateReference_pix = From.RegionTemplateReference_pix;
            RegionTemplateReferenceResolution_dpi = From.RegionTemplateReferenceResolution_dpi;
            RegionTemplateAxisUnitMode = From.RegionTemplateAxisUnitMode;
            RegionTemplateBitmapType = From.RegionTemplateBitmapType;
            RegionTemplateContentAlignment = (ContentAlignment[])From.RegionTemplateContentAlignment.Clone();
            RotateFlipCases = From.RotateFlipCases.ToArray();
            PatternAssignmentMode = From.PatternAssignmentMode;
            RegistrationDetectionSetComparerType = From.RegistrationDetectionSetComparerType;
            BlobDetector = From.BlobDetector != null ? From.BlobDetector.Clone() as IBlobDetector : null;
            RegistrationFiducialPattern = From.RegistrationFiducialPattern != null ? From.RegistrationFiducialPattern.Clone() as RegistrationFiducialPattern : null;
            Origin = From.Origin;
        }

        public object Clone()
        {
            return new RegistrationTemplate(this);
        }

        static BitmapPointSelector[] CloneSelectors(BitmapPointSelector[] bpss)
        {
            return bpss.Convert(bpsx => new BitmapPointSelector(bpsx));
        }

        /// <summary>
        /// Takes the template points (in pixels of the reference) with the reference rectangle
        /// and its resolution.
        /// </summary>
        public void Assign(BitmapPointSelector[] TemplatesAndMarkers, RectangleF Reference, PointF Resolution_dpi)
        {
            TemplatesAndMarkers_ = CloneSelectors(TemplatesAndMarkers ?? new BitmapPointSelector[0]);
            RegionTemplateReference_pix = Rectangle.Round(Reference);
            RegionTemplateReferenceResolution_dpi = Resolution_dpi;
            DataChanged = true;
        }

        #endregion

        #region Template points

        private BitmapPointSelector[] TemplatesAndMarkers_ = new BitmapPointSelector[0];

        /// <summary>
        /// All template points: regions, orientation markers and isocenter.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapPointSelector> TemplatesAndMarkers
        {
            get { return TemplatesAndMarkers_; }
        }

        /// <summary>
        /// The template points other than the orientation markers. Setting replaces them and
        /// keeps the markers.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapPointSelector> Templates
        {
            get { return TemplatesAndMarkers_.Filter(bpsx => bpsx.PointType != BitmapPointSelector.PointTypes.FiducialOrientation); }
            set
            {
                TemplatesAndMarkers_ = CloneSelectors(value != null ? ~value : new BitmapPointSelector[0]).Append(~Markers);
                DataChanged = true;
            }
        }

        /// <summary>
        /// The orientation markers.
        /// </summary>
        public ArrayReadOnlyScalar<BitmapPointSelector> Markers
        {
            get { return TemplatesAndMarkers_.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialOrientation); }
        }

        /// <summary>
        /// The isocenter of the pattern, null when the template has none.
        /// </summary>
        public BitmapPointSelector IsoCenter
        {
            get { return TemplatesAndMarkers_.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) is var iso && iso.Length > 0 ? iso[0] : null; }
        }

        #endregion

        #region Parameters

        /// <summary>
        /// The rectangle, in pixels, the template points are given in.
        /// </summary>
        public Rectangle RegionTemplateReference_pix { get; private set; }

        public PointF RegionTemplateReferenceResolution_dpi { get; private set; }

        /// <summary>
        /// The reference rectangle in m.
        /// </summary>
        public RectangleF RegionTemplateReference_m
        {
            get
            {
                const float MetersPerInch = 0.0254f;
                PointF r = RegionTemplateReferenceResolution_dpi;
                Rectangle p = RegionTemplateReference_pix;
                return new RectangleF(p.Left * MetersPerInch / r.X, p.Top * MetersPerInch / r.Y, p.Width * MetersPerInch / r.X, p.Height * MetersPerInch / r.Y);
            }
        }

        private AxisUnitModes RegionTemplateAxisUnitMode_ = AxisUnitModes.Length;
        /// <summary>
        /// How the regions are scaled onto another image: Pixel keeps pixel distances, Length keeps
        /// lengths (by the resolutions), Relative scales by the image sizes.
        /// </summary>
        public AxisUnitModes RegionTemplateAxisUnitMode
        {
            get { return RegionTemplateAxisUnitMode_; }
            set { if (RegionTemplateAxisUnitMode_ == value) return; RegionTemplateAxisUnitMode_ = value; DataChanged = true; }
        }

        private BitmapTypes RegionTemplateBitmapType_ = BitmapTypes.Film;
        /// <summary>
        /// The kind of image the template is made for.
        /// </summary>
        public BitmapTypes RegionTemplateBitmapType
        {
            get { return RegionTemplateBitmapType_; }
            set { if (RegionTemplateBitmapType_ == value) return; RegionTemplateBitmapType_ = value; DataChanged = true; }
        }

        private ContentAlignment[] RegionTemplateContentAlignment_ = new ContentAlignment[] { ContentAlignment.TopLeft };
        /// <summary>
        /// The alignments of the scaled reference within the image that are tried.
        /// </summary>
        public ContentAlignment[] RegionTemplateContentAlignment
        {
            get { return RegionTemplateContentAlignment_; }
            set
            {
                RegionTemplateContentAlignment_ = value == null || value.Length == 0 ? new ContentAlignment[] { ContentAlignment.TopLeft } : value;
                DataChanged = true;
            }
        }

        private RotateFlipType[] RotateFlipCases_ = new RotateFlipType[] { RotateFlipType.RotateNoneFlipNone };
        /// <summary>
        /// The rotations/flips of the image against the template that are tried.
        /// </summary>
        public ArrayReadOnlyScalar<RotateFlipType> RotateFlipCases
        {
            get { return RotateFlipCases_; }
            set
            {
                RotateFlipCases_ = value != null ? ~value : new RotateFlipType[0];
                DataChanged = true;
            }
        }

        private PatternAssignmentModes PatternAssignmentMode_ = PatternAssignmentModes.Pattern;
        public PatternAssignmentModes PatternAssignmentMode
        {
            get { return PatternAssignmentMode_; }
            set { if (PatternAssignmentMode_ == value) return; PatternAssignmentMode_ = value; DataChanged = true; }
        }

        private Type RegistrationDetectionSetComparerType_;
        /// <summary>
        /// Type of the comparer (IRegistrationDetectionSetComparer) that picks the best detection
        /// case.
        /// </summary>
        public Type RegistrationDetectionSetComparerType
        {
            get { return RegistrationDetectionSetComparerType_; }
            set { if (RegistrationDetectionSetComparerType_ == value) return; RegistrationDetectionSetComparerType_ = value; DataChanged = true; }
        }

        private IBlobDetector BlobDetector_;
        /// <summary>
        /// Detector of the fiducial blobs within a template region.
        /// </summary>
        public IBlobDetector BlobDetector
        {
            get { return BlobDetector_; }
            set { BlobDetector_ = value; DataChanged = true; }
        }

        /// <summary>
        /// The fiducial pattern the detected fiducials are matched with, or null.
        /// </summary>
        public RegistrationFiducialPattern RegistrationFiducialPattern { get; set; }

        /// <summary>
        /// Valid with at least one template region and a blob detector.
        /// </summary>
        public bool IsValid
        {
            get { return BlobDetector_ != null && (~Templates).Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialTemplate).Length > 0; }
        }

        #endregion

        #region Rescaling

        /// <summary>
        /// The point selectors given in the rectangle From (resolution FromResolution_dpi) placed in
        /// the rectangle To (ToResolution_dpi): rotated/flipped within From by RotateFlipCase,
        /// scaled by AxisUnitMode (Pixel: 1, Length: by the resolutions, Relative: by the sizes)
        /// and aligned within To by Alignment. Regions are moved with their points.
        /// </summary>
        public static BitmapPointSelector[] RescaledTemplates(BitmapPointSelector[] Templates, Rectangle From, PointF FromResolution_dpi, Rectangle To, PointF ToResolution_dpi, AxisUnitModes AxisUnitMode, ContentAlignment Alignment, RotateFlipType RotateFlipCase)
        {
            Func<PointF, PointF> Map = PointMapping(From, FromResolution_dpi, To, ToResolution_dpi, AxisUnitMode, Alignment, RotateFlipCase);
            return (Templates ?? new BitmapPointSelector[0]).Convert(bpsx =>
            {
                BitmapPointSelector bps = new BitmapPointSelector(bpsx) { Point = Map(bpsx.Point), PointType = bpsx.PointType.RotateFlip(RotateFlipCase) };
                if (bpsx.Region != null)
                    bps.Region = bpsx.Region.ScaleTo(MapRectangle(Map, bpsx.RegionEnvelope));
                return bps;
            });
        }

        static RectangleF MapRectangle(Func<PointF, PointF> Map, RectangleF rc)
        {
            PointF p1 = Map(new PointF(rc.Left, rc.Top)), p2 = Map(new PointF(rc.Right, rc.Bottom));
            return RectangleF.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
        }

        /// <summary>
        /// The mapping of RescaledTemplates for one point.
        /// </summary>
        static Func<PointF, PointF> PointMapping(Rectangle From, PointF FromResolution_dpi, Rectangle To, PointF ToResolution_dpi, AxisUnitModes AxisUnitMode, ContentAlignment Alignment, RotateFlipType RotateFlipCase)
        {
            // RotateFlipType as Image.RotateFlip: quarter turns clockwise, then a horizontal flip.
            int v = (int)RotateFlipCase;
            int rot = v & 3;
            bool flipX = v >= 4;
            bool swap = (rot & 1) == 1;
            SizeF fs = swap ? new SizeF(From.Height, From.Width) : new SizeF(From.Width, From.Height);
            PointF fr = swap ? new PointF(FromResolution_dpi.Y, FromResolution_dpi.X) : FromResolution_dpi;
            PointF s;
            switch (AxisUnitMode)
            {
                case AxisUnitModes.Length: s = new PointF(ToResolution_dpi.X / fr.X, ToResolution_dpi.Y / fr.Y); break;
                case AxisUnitModes.Relative: s = new PointF(To.Width / fs.Width, To.Height / fs.Height); break;
                default: s = new PointF(1, 1); break;
            }
            SizeF ss = new SizeF(fs.Width * s.X, fs.Height * s.Y);
            float ox = To.Left, oy = To.Top;
            switch (Alignment)
            {
                case ContentAlignment.TopCenter: case ContentAlignment.MiddleCenter: case ContentAlignment.BottomCenter: ox += (To.Width - ss.Width) / 2; break;
                case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: ox += To.Width - ss.Width; break;
            }
            switch (Alignment)
            {
                case ContentAlignment.MiddleLeft: case ContentAlignment.MiddleCenter: case ContentAlignment.MiddleRight: oy += (To.Height - ss.Height) / 2; break;
                case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: oy += To.Height - ss.Height; break;
            }
            return pt =>
            {
                float x = pt.X - From.Left, y = pt.Y - From.Top, X, Y;
                switch (rot)
                {
                    case 1: X = From.Height - y; Y = x; break;
                    case 2: X = From.Width - x; Y = From.Height - y; break;
                    case 3: X = y; Y = From.Width - x; break;
                    default: X = x; Y = y; break;
                }
                if (flipX) X = fs.Width - X;
                return new PointF(ox + X * s.X, oy + Y * s.Y);
            };
        }

        /// <summary>
        /// Moves the template points into the rectangle Target (resolution Resolution_dpi) by the
        /// scaling mode and Alignment, which then becomes the reference.
        /// </summary>
        public void RegionTemplateRescaleTemplatesAndMarkers(Rectangle Target, PointF Resolution_dpi, ContentAlignment Alignment)
        {
            if (RegionTemplateReference_pix.IsEmpty || RegionTemplateReferenceResolution_dpi.IsEmpty)
            {
                RegionTemplateReference_pix = Target;
                RegionTemplateReferenceResolution_dpi = Resolution_dpi;
                return;
            }
            if (RegionTemplateReference_pix == Target && RegionTemplateReferenceResolution_dpi == Resolution_dpi) return;
            TemplatesAndMarkers_ = RescaledTemplates(TemplatesAndMarkers_, RegionTemplateReference_pix, RegionTemplateReferenceResolution_dpi, Target, Resolution_dpi, RegionTemplateAxisUnitMode, Alignment, RotateFlipType.RotateNoneFlipNone);
            RegionTemplateReference_pix = Target;
            RegionTemplateReferenceResolution_dpi = Resolution_dpi;
        }

        #endregion

        #region Detection

        /// <summary>
        /// One detection set per rotation/flip case and alignment: the template placed in the image
        /// and, in each template region and marker region, the largest blob the detector finds
        /// there (its centre becomes the fiducial; none found gives null).
        /// </summary>
        public RegistrationDetectionSet[] Detect(IBitmap64 Bitmap64)
        {
            List<RegistrationDetectionSet> rdss = new List<RegistrationDetectionSet>();
            if (Bitmap64 == null || BlobDetector_ == null) return rdss.ToArray();
            Rectangle ImageRectangle = new Rectangle(Point.Empty, Bitmap64.Size);
            foreach (RotateFlipType rfx in RotateFlipCases_)
                foreach (ContentAlignment cax in RegionTemplateContentAlignment_)
                {
                    BitmapPointSelector[] Placed = RescaledTemplates(TemplatesAndMarkers_, RegionTemplateReference_pix, RegionTemplateReferenceResolution_dpi, ImageRectangle, Bitmap64.Resolution, RegionTemplateAxisUnitMode_, cax, rfx);
                    BitmapPointSelector[] Regions = Placed.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialTemplate);
                    BitmapPointSelector[] MarkerRegions = Placed.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.FiducialOrientation && bpsx.Region != null);
                    Rectangle[] Frames = Regions.Convert(bpsx => Rectangle.Intersect(Rectangle.Round(bpsx.Region != null ? bpsx.RegionEnvelope : new RectangleF(bpsx.Point, SizeF.Empty)), ImageRectangle));
                    rdss.Add(new RegistrationDetectionSet
                    {
                        TemplateFrames = Frames,
                        Fiducials = Frames.Convert(frx => DetectIn(Bitmap64, frx, BitmapPointSelector.PointTypes.FiducialGeneral)),
                        Markers = MarkerRegions.Convert(bpsx => DetectIn(Bitmap64, Rectangle.Intersect(Rectangle.Round(bpsx.RegionEnvelope), ImageRectangle), BitmapPointSelector.PointTypes.FiducialOrientation)).Filter(bpsx => bpsx != null),
                        BitmapRectangle = ImageRectangle,
                        RotateFlipCase = rfx,
                        RegionTemplateContentAlignment = cax,
                        RegionTemplateAxisUnitMode = RegionTemplateAxisUnitMode_,
                    });
                }
            return rdss.ToArray();
        }

        /// <summary>
        /// The centre of the largest blob within Frame, as a point of type PointType, or null.
        /// </summary>
        BitmapPointSelector DetectIn(IBitmap64 Bitmap64, Rectangle Frame, BitmapPointSelector.PointTypes PointType)
        {
            if (Frame.Width <= 0 || Frame.Height <= 0) return null;
            IBitmap64 Crop = new Bitmap48bppRGB(Frame.Size, Bitmap64.Resolution);
            for (int y = 0; y < Frame.Height; y++)
                for (int x = 0; x < Frame.Width; x++)
                    Crop[x, y] = Bitmap64[Frame.Left + x, Frame.Top + y];
            IBlobData[] Blobs = BlobDetector_.Blobs(Crop, null);
            if (Blobs == null || Blobs.Length == 0) return null;
            IBlobData Best = Blobs[0];
            foreach (IBlobData bdx in Blobs)
                if (bdx.NumberOfPixels > Best.NumberOfPixels) Best = bdx;
            return new BitmapPointSelector { PointType = PointType, Point = new PointF(Frame.Left + Best.Center.X, Frame.Top + Best.Center.Y) };
        }

        /// <summary>
        /// The set the comparer of RegistrationDetectionSetComparerType (else the first known
        /// comparer) selects, or null.
        /// </summary>
        public RegistrationDetectionSet DetectionSetBest(RegistrationDetectionSet[] Sets)
        {
            if (Sets == null || Sets.Length == 0) return null;
            Type ct = RegistrationDetectionSetComparerType_ ?? RegistrationDetectionSetComparer.RegistrationDetectionSetComparerKnownTypes[0];
            IRegistrationDetectionSetComparer Comparer = Activator.CreateInstance(ct) as IRegistrationDetectionSetComparer;
            if (Comparer == null) return null;
            int idx = Comparer.SelectedIndex(Sets);
            return idx >= 0 && idx < Sets.Length ? Sets[idx] : null;
        }

        /// <summary>
        /// Coordinate system of the fit of the detected template regions (their centres) onto the
        /// fiducials of the registrant.
        /// </summary>
        public static CoordinateSystemF CoordinateSystemFIsoCenterFit(BitmapPointSelector[] RegistrantFiducials, RegistrationDetectionSet RegistrationDetectionSet)
        {
            if (RegistrationDetectionSet == null || RegistrantFiducials == null || RegistrantFiducials.Length == 0)
                return new CoordinateSystemF();
            PointF[] TemplatePoints = RegistrationDetectionSet.TemplateFrames.Convert(frx => new PointF(frx.Left + 0.5f * frx.Width, frx.Top + 0.5f * frx.Height));
            RegistrationAffineLinear rals = new RegistrationAffineLinear(RegistrantFiducials.Convert(bpsx => bpsx.Point), TemplatePoints, true);
            return rals.CoordinateSystem2To1;
        }

        #endregion

        #region Serialization

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
            base.GetObjectData(prefix + nameof(UserInterfaceItem), info, context);
            info.AddValue(prefix + nameof(TemplatesAndMarkers), TemplatesAndMarkers_);
            info.AddRectangle(prefix + nameof(RegionTemplateReference_pix), RegionTemplateReference_pix);
            info.AddPointF(prefix + nameof(RegionTemplateReferenceResolution_dpi), RegionTemplateReferenceResolution_dpi);
            info.AddValue(prefix + nameof(RegionTemplateAxisUnitMode), (int)RegionTemplateAxisUnitMode_);
            info.AddValue(prefix + nameof(RegionTemplateBitmapType), (int)RegionTemplateBitmapType_);
            info.AddValue(prefix + nameof(RegionTemplateContentAlignment), RegionTemplateContentAlignment_.Convert(cax => (int)cax));
            info.AddValue(prefix + nameof(RotateFlipCases), RotateFlipCases_.Convert(rfx => (int)rfx));
            info.AddValue(prefix + nameof(PatternAssignmentMode), (int)PatternAssignmentMode_);
            info.AddValue(prefix + nameof(RegistrationDetectionSetComparerType), RegistrationDetectionSetComparerType_ != null ? RegistrationDetectionSetComparerType_.AssemblyQualifiedName : string.Empty);
            info.AddValue(prefix + nameof(BlobDetector), (object)BlobDetector_);
            info.AddValue(prefix + nameof(RegistrationFiducialPattern), (object)RegistrationFiducialPattern);
            info.AddValue(prefix + nameof(Origin), Origin);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + nameof(ClassVersion));
            base.SetObjectData(prefix + nameof(UserInterfaceItem), info, context);
            TemplatesAndMarkers_ = info.GetValue(prefix + nameof(TemplatesAndMarkers), typeof(BitmapPointSelector[])) as BitmapPointSelector[] ?? new BitmapPointSelector[0];
            RegionTemplateReference_pix = info.GetRectangle(prefix + nameof(RegionTemplateReference_pix));
            RegionTemplateReferenceResolution_dpi = info.GetPointF(prefix + nameof(RegionTemplateReferenceResolution_dpi));
            RegionTemplateAxisUnitMode_ = (AxisUnitModes)info.GetInt32(prefix + nameof(RegionTemplateAxisUnitMode));
            RegionTemplateBitmapType_ = (BitmapTypes)info.GetInt32(prefix + nameof(RegionTemplateBitmapType));
            RegionTemplateContentAlignment = (info.GetValue(prefix + nameof(RegionTemplateContentAlignment), typeof(int[])) as int[] ?? new int[0]).Convert(ix => (ContentAlignment)ix);
            RotateFlipCases_ = (info.GetValue(prefix + nameof(RotateFlipCases), typeof(int[])) as int[] ?? new int[0]).Convert(ix => (RotateFlipType)ix);
            PatternAssignmentMode_ = (PatternAssignmentModes)info.GetInt32(prefix + nameof(PatternAssignmentMode));
            string ct = info.GetString(prefix + nameof(RegistrationDetectionSetComparerType));
            RegistrationDetectionSetComparerType_ = string.IsNullOrEmpty(ct) ? null : Type.GetType(ct, false);
            BlobDetector_ = info.GetValue(prefix + nameof(BlobDetector), typeof(object)) as IBlobDetector;
            RegistrationFiducialPattern = info.GetValue(prefix + nameof(RegistrationFiducialPattern), typeof(object)) as RegistrationFiducialPattern;
            Origin = info.GetString(prefix + nameof(Origin));
            DataChanged = false;
        }

        #endregion
    }
}
