using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Modes, visibility options, appearance templates and fiducial helpers of the registration
    /// tool.
    /// </summary>
    public partial class BitmapManagedTool_Registration
    {
        #region Registration mode

        private RegistrationModes RegistrationMode_ = RegistrationModes.Idle;
        /// <summary>
        /// Setting a new mode remembers the old one in RegistrationModePrev and updates the tool,
        /// so DetectFiducials runs the detection at once.
        /// </summary>
        public RegistrationModes RegistrationMode
        {
            get { return RegistrationMode_; }
            set
            {
                if (RegistrationMode_ == value) return;
                RegistrationModePrev = RegistrationMode_;
                RegistrationMode_ = value;
                InvalidateData();
            }
        }

        private RegistrationModes RegistrationModePrev = RegistrationModes.Idle;

        /// <summary>
        /// Mode taken when a detection ends; an undefined value (the default) returns to the mode
        /// before the detection.
        /// </summary>
        public RegistrationModes RegistrationModeAfterDetect { get; set; } = (RegistrationModes)(-1);

        /// <summary>
        /// The modes offered: template editing and detection only with a registration template.
        /// </summary>
        public RegistrationModes[] ModesAllowed
        {
            get
            {
                return RegistrationTemplate != null
                    ? new RegistrationModes[] { RegistrationModes.Idle, RegistrationModes.EditFiducials, RegistrationModes.EditTemplateRegion, RegistrationModes.DetectFiducials }
                    : new RegistrationModes[] { RegistrationModes.Idle, RegistrationModes.EditFiducials };
            }
        }

        private bool UpdateDataActive;

        /// <summary>
        /// Recomputes the active points for the current mode and redraws the image.
        /// </summary>
        private void InvalidateData()
        {
            UpdateData();
            ClientControl?.Invalidate();
        }

        #endregion

        #region Registration template

        /// <summary>
        /// The registration template of the image (kept with the image); setting it updates the
        /// tool.
        /// </summary>
        public RegistrationTemplate RegistrationTemplate
        {
            get { return BitmapManaged != null ? BitmapManaged.RegistrationTemplate : null; }
            set
            {
                if (BitmapManaged == null || BitmapManaged.RegistrationTemplate == value) return;
                BitmapManaged.RegistrationTemplate = value;
                InvalidateData();
            }
        }

        #endregion

        #region Active points

        private BitmapPointSelector[] FiducialsActive_ = new BitmapPointSelector[0];
        /// <summary>
        /// The points shown and edited in the current mode.
        /// </summary>
        public BitmapPointSelector[] FiducialsActive
        {
            get { return FiducialsActive_; }
            private set { FiducialsActive_ = value ?? new BitmapPointSelector[0]; }
        }

        /// <summary>
        /// Point types of the template regions.
        /// </summary>
        private static readonly EnumSet<BitmapPointSelector.PointTypes> PointTypesTemplates = new EnumSet<BitmapPointSelector.PointTypes>(BitmapPointSelector.PointTypes.FiducialTemplate);

        /// <summary>
        /// Point types that count as fiducials of the image: the active fiducial types and the
        /// orientation marks.
        /// </summary>
        private static EnumSet<BitmapPointSelector.PointTypes> PointTypesFiducialsFromBitmapManaged(BitmapManaged BitmapManaged)
        {
            return new EnumSet<BitmapPointSelector.PointTypes>(RegistrationFiducialPattern.PointTypesFiducialUsed);
        }

        /// <summary>
        /// Type of a fiducial from its position relative to the image (0..1 on both axes): on the
        /// horizontal axis through the centre (the offset from the centre, turned by AngleDeg, is
        /// mainly horizontal) FiducialHorizontal, else FiducialVertical.
        /// </summary>
        public static BitmapPointSelector.PointTypes FiducialPointTypeFromPosition(PointF PointRelative, float AngleDeg)
        {
            double a = AngleDeg * Math.PI / 180.0;
            double dx = PointRelative.X - 0.5, dy = PointRelative.Y - 0.5;
            double u = dx * Math.Cos(a) + dy * Math.Sin(a), v = -dx * Math.Sin(a) + dy * Math.Cos(a);
            return Math.Abs(u) >= Math.Abs(v) ? BitmapPointSelector.PointTypes.FiducialHorizontal : BitmapPointSelector.PointTypes.FiducialVertical;
        }

        /// <summary>
        /// The points rotated/flipped as RotateFlipType says, within the image rectangle.
        /// </summary>
        private BitmapPointSelector[] BitmapPointSelectorRotateFlip(BitmapPointSelector[] BitmapPointSelectors, RotateFlipType RotateFlipType)
        {
            Rectangle rc = BitmapManaged != null ? new Rectangle(Point.Empty, BitmapManaged.Size) : Rectangle.Empty;
            return RegistrationTemplate.RescaledTemplates(BitmapPointSelectors, rc, new PointF(1, 1), rc, new PointF(1, 1), AxisUnitModes.Pixel, ContentAlignment.TopLeft, RotateFlipType);
        }

        /// <summary>
        /// The points rotated/flipped as RotateFlipType says about the point Center.
        /// </summary>
        private BitmapPointSelector[] BitmapPointSelectorRotateFlip(BitmapPointSelector[] BitmapPointSelectors, RotateFlipType RotateFlipType, PointF Center)
        {
            int v = (int)RotateFlipType;
            int rot = v & 3;
            bool flipX = v >= 4;
            Func<PointF, PointF> Map = pt =>
            {
                float x = pt.X - Center.X, y = pt.Y - Center.Y, X, Y;
                switch (rot)
                {
                    case 1: X = -y; Y = x; break;
                    case 2: X = -x; Y = -y; break;
                    case 3: X = y; Y = -x; break;
                    default: X = x; Y = y; break;
                }
                if (flipX) X = -X;
                return new PointF(Center.X + X, Center.Y + Y);
            };
            return (BitmapPointSelectors ?? new BitmapPointSelector[0]).Convert(bpsx =>
            {
                BitmapPointSelector bps = new BitmapPointSelector(bpsx) { Point = Map(bpsx.Point), PointType = bpsx.PointType.RotateFlip(RotateFlipType) };
                if (bpsx.Region != null)
                {
                    RectangleF re = bpsx.RegionEnvelope;
                    PointF p1 = Map(new PointF(re.Left, re.Top)), p2 = Map(new PointF(re.Right, re.Bottom));
                    bps.Region = bpsx.Region.ScaleTo(RectangleF.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y)));
                }
                return bps;
            });
        }

        #endregion

        #region Visibility and appearance

        private bool HideFiducialsWhenLocked_;
        /// <summary>
        /// Image fiducials are hidden while the tool is locked.
        /// </summary>
        public bool HideFiducialsWhenLocked
        {
            get { return HideFiducialsWhenLocked_; }
            set { if (HideFiducialsWhenLocked_ == value) return; HideFiducialsWhenLocked_ = value; UpdateData_Fiducials(); ClientControl?.Invalidate(); }
        }

        private bool HideTemplatesWhenLocked_ = true;
        /// <summary>
        /// Template regions are hidden while the tool is locked.
        /// </summary>
        public bool HideTemplatesWhenLocked
        {
            get { return HideTemplatesWhenLocked_; }
            set { if (HideTemplatesWhenLocked_ == value) return; HideTemplatesWhenLocked_ = value; UpdateData_Fiducials(); ClientControl?.Invalidate(); }
        }

        private bool HideOthersWhenLocked_;
        /// <summary>
        /// Other points (isocenter, axis origin) are hidden while the tool is locked.
        /// </summary>
        public bool HideOthersWhenLocked
        {
            get { return HideOthersWhenLocked_; }
            set { if (HideOthersWhenLocked_ == value) return; HideOthersWhenLocked_ = value; UpdateData_Fiducials(); ClientControl?.Invalidate(); }
        }

        /// <summary>
        /// Appearance of the image fiducials.
        /// </summary>
        private BitmapPointSelector FiducialObjectTemplate_ = new BitmapPointSelector { PointType = BitmapPointSelector.PointTypes.FiducialGeneral };

        /// <summary>
        /// Appearance of the template regions.
        /// </summary>
        private BitmapPointSelector TemplateObjectTemplate_ = TemplateObjectTemplateDefault();

        public static BitmapPointSelector TemplateObjectTemplateDefault()
        {
            return new BitmapPointSelector { PointType = BitmapPointSelector.PointTypes.FiducialTemplate, RegionColor = Color.DarkOrange };
        }

        #endregion

        #region Known fiducial patterns

        /// <summary>
        /// The known fiducial patterns (shared with RegistrationFiducialPattern.KnownPattern).
        /// </summary>
        private static HistoryBuffer<RegistrationFiducialPattern> HistoryFiducials => RegistrationFiducialPattern.KnownPattern;

        /// <summary>
        /// Reads the patterns of a file into the known list, added to it or replacing it.
        /// </summary>
        private static void HistoryFiducials_Open(string FileName, bool Add, IExceptionRequester er, IProgressReporter pr)
        {
            RegistrationFiducialPattern[] rfp = RegistrationFiducialPattern.Deserialize(FileName, er, pr);
            if (rfp == null) return;
            if (Add)
                foreach (var rfpx in rfp) HistoryFiducials.Add(rfpx);
            else
                HistoryFiducials.Objects = rfp;
        }

        private static void HistoryFiducials_Save(string FileName, IExceptionRequester er, IProgressReporter pr)
        {
            RegistrationFiducialPattern.Serialize(HistoryFiducials.Objects, FileName, er, pr);
        }

        /// <summary>
        /// Where a pattern is put on the image: its frame aligned within the image.
        /// </summary>
        private ContentAlignment FiducialInsertReference = ContentAlignment.MiddleCenter;

        /// <summary>
        /// When the pattern and the image both have an isocenter, the pattern is put so that they
        /// coincide (instead of FiducialInsertReference).
        /// </summary>
        private bool FiducialInsertReferenceIsIsocenter = true;

        /// <summary>
        /// The fiducial patterns attached to the known registration templates are offered too.
        /// </summary>
        private bool FiducialPatternAddRegistrationTemplateAttachments = true;

        /// <summary>
        /// Replaces the fiducials of the image by those of the pattern, placed in lengths at the
        /// insert reference, or with the isocenters matched.
        /// </summary>
        private void BitmapManaged_Fiducials_Assign(RegistrationFiducialPattern RegistrationFiducialPattern)
        {
            if (BitmapManaged.IsNullOrEmpty() || RegistrationFiducialPattern == null) return;
            var PointTypesFiducials = PointTypesFiducialsFromBitmapManaged(BitmapManaged);
            var All = ~BitmapManaged.Fiducials;
            var Others = All.Filter(bpsx => !PointTypesFiducials.Contains(bpsx.PointType));
            Rectangle rcImage = new Rectangle(Point.Empty, BitmapManaged.Size);
            BitmapPointSelector[] Placed = RegistrationTemplate.RescaledTemplates(~RegistrationFiducialPattern.Fiducials, new Rectangle(Point.Empty, RegistrationFiducialPattern.BitmapSize), RegistrationFiducialPattern.BitmapResolution_dpi, rcImage, BitmapManaged.Resolution, AxisUnitModes.Length, FiducialInsertReference, RotateFlipType.RotateNoneFlipNone);
            BitmapPointSelector IsoImage = All.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) is var ia && ia.Length > 0 ? ia[0] : null;
            BitmapPointSelector IsoPattern = Placed.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) is var ip && ip.Length > 0 ? ip[0] : null;
            if (FiducialInsertReferenceIsIsocenter && IsoImage != null && IsoPattern != null)
            {
                float dx = IsoImage.Point.X - IsoPattern.Point.X, dy = IsoImage.Point.Y - IsoPattern.Point.Y;
                Placed = Placed.Convert(bpsx => new BitmapPointSelector(bpsx) { Point = new PointF(bpsx.Point.X + dx, bpsx.Point.Y + dy) });
            }
            if (IsoImage != null)
                Placed = Placed.Filter(bpsx => bpsx.PointType != BitmapPointSelector.PointTypes.IsoCenter);
            BitmapManaged.Fiducials = Others.Append(Placed);
            InvalidateData();
            ProgressStatusRequest("Fiducial pattern '" + RegistrationFiducialPattern.Name + "' assigned.");
        }

        #endregion

        #region Detector default

        /// <summary>
        /// Blob detector for the fiducials of an image type: grey values, slightly smoothed, dark
        /// marks on film and bright marks on plan images.
        /// </summary>
        public static BlobDetectorComposite BlobDetectorCompositeDefault(BitmapTypes BitmapType)
        {
            var bdc = new BlobDetectorComposite();
            bdc.Color64ToFloat = new Color64ToFloatGray();
            bdc.BitmapFilter = BitmapFilter.GaussianBlur33(0.6);
            bdc.BlobDetectorGray = new BlobDetectorGray_GrowingRegion
            {
                Threshold = BitmapType == BitmapTypes.Plan ? new RangeScalar<float>(0.65f, 1f) : new RangeScalar<float>(0f, 0.35f),
                BlobInsideThreshold = true,
            };
            return bdc;
        }

        #endregion
    
        #region IPausable

        private bool Pause_;
        /// <summary>
        /// Workers of the tool (fiducial detection) wait while paused.
        /// </summary>
        public bool Pause
        {
            get { return Pause_; }
            set
            {
                if (Pause_ == value) return;
                Pause_ = value;
                PauseChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler PauseChanged;

        #endregion
}
}
