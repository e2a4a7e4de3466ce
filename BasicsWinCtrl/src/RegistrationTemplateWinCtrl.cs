/*
 * Partial declaration of a configuration control for editing registration templates, holding the
 * state shared by all instances and the per-instance fields its child controls use. Static members
 * hold the choices the user can pick from: rotate/flip variants, content alignments, bitmap
 * filters and colour-to-gray mappings. The static constructor seeds the rotate/flip list by
 * assigning null, which makes the setter install built-in defaults and raise the change event.
 * Helpers build a default template from a reference bitmap, describe a blob detector as text, word
 * the update-mode choices, and load test images found next to the assembly.
 */
using Basics;
using static BasicsWinCtrl.DrawingFormsExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static BasicsWinCtrl.ControlArrayWinCtrl;
namespace BasicsWinCtrl
{
    [ConfigurationBaseControl("registration editor", "iniregedt", 16)]
    public partial class RegistrationTemplateWinCtrl : BaseControl, IRecurSerializable, IAxisUnitMode
    {
        /// <summary>
        /// Backing field for the lazily built composite detector; it stays null until the property
        /// below is first read.
        /// </summary>
        private BlobDetectorComposite BlobDetectorComposite_;
        /// <summary>
        /// Created on first access with ??=, so every later read returns that same instance.
        /// </summary>
        private BlobDetectorComposite BlobDetectorComposite => BlobDetectorComposite_ ??= new BlobDetectorComposite();

        /// <summary>
        /// Public and mutable, so the bitmap type used as a default can be changed for every
        /// instance at once.
        /// </summary>
        public static BitmapTypes RegistrationTemplateBitmapTypeDefault = BitmapTypes.Film;
        /// <summary>
        /// Each read builds a new BitmapFilter, so two reads are never the same object. The
        /// identity matrix leaves pixels unchanged, which is what the "None" choice means.
        /// </summary>
        public static BitmapFilter BitmapFilterNone => new BitmapFilter() { Name = "None", Matrix = BitmapFiltering.Matrix11_Identity(), Icon = Resources.Icons.PreDef.DeleteGrey };
        /// <summary>
        /// Index 0 must stay the no-op filter, because RegistrationTemplateNew takes entry 0 as the
        /// starting filter. The blur entries then grow from 3x3 to 9x9 kernels, with the argument
        /// rising from 0.6 to 1.5.
        /// </summary>
        private static BitmapFilter[] BitmapFilterCollDefault = new BitmapFilter[] {BitmapFilterNone,
                                                                                        BitmapFilter.GaussianBlur33(0.6),
                                                                                        BitmapFilter.GaussianBlur55(0.8),
                                                                                        BitmapFilter.GaussianBlur77(1),
                                                                                        BitmapFilter.GaussianBlur99(1.5)
                                                                                    };
        /// <summary>
        /// Entry 0, the gray mapping, is the one RegistrationTemplateNew picks. After it come the
        /// single red, green and blue channels, then six two-channel ColorsRGB combinations.
        /// </summary>
        private static IColor64ToFloat[] Color64ToFloatCollDefault = new IColor64ToFloat[]{new Color64ToFloatGray(),
                                                                                                new Color64ToFloatRed(),
                                                                                                new Color64ToFloatGreen(),
                                                                                                new Color64ToFloatBlue(),
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.RGx},
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.RxB},
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.xGB},
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.dRG},
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.dGB},
                                                                                                new Color64ToFloatColorsRGB(){ ColorsRGB = ColorsRGB.dBR}
                                                                                            };

        #region RegistrationTemplate
        /// <summary>
        /// Currently selected template, paired with the validity flag below.
        /// </summary>
        private RegistrationTemplate RegistrationTemplateSelected_;
        private bool RegistrationTemplateSelectedValid_;
        #endregion RegistrationTemplate


        #region RotateFlipItems (shared)
        /// <summary>
        /// Static backing array, so every instance of the control sees the same rotate/flip list.
        /// </summary>
        private static UserInterfaceItem<RotateFlipType[]>[] RotateFlipItems_;
        public static ArrayReadOnlyScalar<UserInterfaceItem<RotateFlipType[]>> RotateFlipItems
        {
            // Exposes the backing array through the read-only wrapper type, so callers cannot
            // replace its items directly.
            get { return (ArrayReadOnlyScalar<UserInterfaceItem<RotateFlipType[]>>)RotateFlipItems_; }
            set
            {
                // A null value installs four built-in choices with 1, 2, 4 and 8 orientations.
                // Each list starts with RotateNoneFlipNone, so the unmodified template is always
                // among the cases tried.
                if (value is null)
                    value = (ArrayReadOnlyScalar<UserInterfaceItem<RotateFlipType[]>>)new UserInterfaceItem<RotateFlipType[]>[]{new UserInterfaceItem<RotateFlipType[]>() { Icon = Resources.Icons.PreDef.FlipNone, Name = "Original only", Data = new RotateFlipType[]{ RotateFlipType.RotateNoneFlipNone }, ToolTipText = "Uses original template only - single case."},
                                                                                                                          new UserInterfaceItem<RotateFlipType[]>() { Icon = Resources.Icons.PreDef.FlipHorizontal, Name = "Flip horizontally", Data = new RotateFlipType[]{ RotateFlipType.RotateNoneFlipNone,
                                                                                                                                                                                                                                                                                 RotateFlipType.RotateNoneFlipX }, ToolTipText = "Uses original template and horizontally flipped with respect to image - two cases."},
                                                                                                                          new UserInterfaceItem<RotateFlipType[]>() { Icon = Resources.Icons.PreDef.MoveHorizontalVertical, Name = "Flip vertically and horizontally", Data = new RotateFlipType[]{ RotateFlipType.RotateNoneFlipNone,
                                                                                                                                                                                                                                                                                                             RotateFlipType.RotateNoneFlipX,
                                                                                                                                                                                                                                                                                                             RotateFlipType.Rotate180FlipX,
                                                                                                                                                                                                                                                                                                             RotateFlipType.Rotate180FlipNone}, ToolTipText = "Uses original template and horizontally flipped with respect to image - four cases."},
                                                                                                                          new UserInterfaceItem<RotateFlipType[]>() { Icon = Resources.Icons.PreDef.RotateFlip, Name = "Rotate 90 degree, flip vertically and horizontally", Data = new RotateFlipType[]{ RotateFlipType.RotateNoneFlipNone,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.RotateNoneFlipX,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate180FlipX,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate180FlipNone,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate90FlipNone,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate90FlipX,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate270FlipX,
                                                                                                                                                                                                                                                                                                                                    RotateFlipType.Rotate270FlipNone}, ToolTipText = "Uses original template, horizontally flipped with respect to image and 90 degree rotation - 8 cases."}};
                // Stores the list through the ~ conversion of the wrapper type, then notifies
                // listeners. The sender is typeof(RegistrationTemplateWinCtrl), not an instance,
                // because the event is static.
                RotateFlipItems_ = ~value;
                RotateFlipItemsChanged?.Invoke(typeof(RegistrationTemplateWinCtrl), EventArgs.Empty);
            }
        }
        /// <summary>
        /// Static event, so handlers stay attached until they remove themselves, whichever instance
        /// added them.
        /// </summary>
        public static event EventHandler RotateFlipItemsChanged;
        #endregion RotateFlipItems (shared)

        #region ContentAlignmentItems (shared)
        /// <summary>
        /// Shared backing array for the content-alignment choices. Unlike the rotate/flip list, the
        /// static constructor does not seed it.
        /// </summary>
        private static UserInterfaceItem<ContentAlignment[]>[] ContentAlignmentItems_;
        public static ArrayReadOnlyScalar<UserInterfaceItem<ContentAlignment[]>> ContentAlignmentItems
        {
            get { return (ArrayReadOnlyScalar<UserInterfaceItem<ContentAlignment[]>>)ContentAlignmentItems_; }
            set
            {
                // Unlike RotateFlipItems, a null value is not replaced with defaults here; it is
                // passed to the ~ conversion as it is.
                ContentAlignmentItems_ = ~value;
                ContentAlignmentItemsChanged?.Invoke(typeof(RegistrationTemplateWinCtrl), EventArgs.Empty);
            }
        }
        public static event EventHandler ContentAlignmentItemsChanged;
        #endregion ContentAlignmentItems (shared)

        /// <summary>
        /// Builds a one-line summary for display. A null composite gives "N/A". A missing filter
        /// reads "unfiltered", a missing mapping "N/A", and the gray detector is shown by the
        /// display name of its runtime type.
        /// </summary>
        public static string ToStringConverter_BlobDetectorComposite(BlobDetectorComposite BlobDetectorComposite)
        {
            // The cast to object makes GetType return the concrete runtime type, so subclasses of
            // the gray detector are named by their own type.
            if (BlobDetectorComposite is null) return "N/A"; else return "Detector = '" + BlobDetectorComposite.Name + "': filter = '" + (BlobDetectorComposite.BitmapFilter is not null ? BlobDetectorComposite.BitmapFilter.Name : "unfiltered") + "', mapping = '" + (BlobDetectorComposite.Color64ToFloat is not null ? BlobDetectorComposite.Color64ToFloat.Name : "N/A") + "', gray detector = '" + (BlobDetectorComposite.BlobDetectorGray is not null ? ((object)(BlobDetectorComposite.BlobDetectorGray)).GetType().DisplayName() : "N/A") + "'";
        }


        /// <summary>
        /// Quiet period after the last edit. It is also quoted in the mode texts below.
        /// </summary>
        public const int UpdateValidationPeriodAfterLast_ms = 400;
        /// <summary>
        /// Upper bound after the first edit, shown in seconds in the AfterFirstEdit text.
        /// </summary>
        public const int UpdateValidationPeriodAfterFirst_ms = 1400;
        /// <summary>
        /// Maps each validation mode to a sentence. For example, AfterFirstEdit turns 1400 into
        /// 1400/1000 = 1.4, formatted "0.#" as "1.4", giving "1.4 s after first change ... or 400
        /// ms after last change ...". Any mode not listed yields an empty string.
        /// </summary>
        private static string DetectionUpdateModeDisplayName(EventDoubleSynchronizerValidationModes Mode)
        {
            switch (Mode)
            {
                case EventDoubleSynchronizerValidationModes.Manual:              return "Update button must be clicked to update registrant projection.";
                case EventDoubleSynchronizerValidationModes.AfterLastEdit:  return UpdateValidationPeriodAfterLast_ms.ToString() + " ms after last change of the registration coordinate system the registrant image is projected.";
                case EventDoubleSynchronizerValidationModes.AfterFirstEdit:              return (((float)UpdateValidationPeriodAfterFirst_ms) / 1000f).ToString("0.#") + " s after first change of the registration coordinate system or " + UpdateValidationPeriodAfterLast_ms.ToString() + " ms after last change the registrant image is projected.";
                default:                                                         return string.Empty;
            }
        }

        private const string nl = "\n";
        private const int ClassVersion = 1;

        /// <summary>
        /// Size of the images on the tab headers: 24 pixels.
        /// </summary>
        private static IconSize TabImageSize = IconSize.s24;

        /// <summary>
        /// Builds a fresh template with no point selectors, covering the reference bitmap's full
        /// rectangle at its resolution. Pattern assignment is set to Pattern.
        /// </summary>
        private static RegistrationTemplate RegistrationTemplateNew(BitmapManaged Reference)
        {
            // Starts from the first (gray) mapping and the first ("None") filter of the default
            // collections, with a growing-region gray detector.
            var BDC = new BlobDetectorComposite();
            BDC.Color64ToFloat = Color64ToFloatCollDefault[0];
            BDC.BitmapFilter = BitmapFilterCollDefault[0];
            BDC.BlobDetectorGray = new BlobDetectorGray_GrowingRegion();

            var RT = new RegistrationTemplate();
            // Reference must be non-null here, since its RectangleF and Resolution are read
            // directly.
            RT.Assign(new BitmapPointSelector[] { }, Reference.RectangleF, Reference.Resolution);
            RT.PatternAssignmentMode = RegistrationTemplate.PatternAssignmentModes.Pattern;
            // The template's detector comes from the registration tool's default for the reference
            // bitmap type. A null reference would fall back to the enum's default value.
            RT.BlobDetector = BasicsWinCtrl.BitmapManagedTool_Registration.BlobDetectorCompositeDefault(Reference?.BitmapType ?? default(BitmapTypes));
            return RT;
        }
        /// <summary>
        /// Default region: 50 by 50, placed on the origin with MiddleCenter alignment.
        /// </summary>
        private static RectangleF RegionDefault = DrawingFormsExtensions.ToRectangle(PointF.Empty, new SizeF(50.0f, 50.0f), ContentAlignment.MiddleCenter);
        /// <summary>
        /// Smallest region size: 5 by 5.
        /// </summary>
        private static SizeF RegionSizeMin = new SizeF(5, 5);

        /// <summary>
        /// Static list of instances, shared by every instance of this control.
        /// </summary>
        private static List<RegistrationTemplateWinCtrl> Instances = new List<RegistrationTemplateWinCtrl>();

        /// <summary>
        /// Singular and plural words used when user-facing text names detected blobs.
        /// </summary>
        private static string BlobName = "fiducial";
        private static string BlobNamePlural = "fiducials";

        /// <summary>
        /// Captions of the three tab pages: Design, Align and Fiducial pattern.
        /// </summary>
        private const string txt_Tab_ImageAndSelectors = "Design";
        private const string txt_Tab_TemplateViewer = "Align";
        private const string txt_Tab_RegistrationFiducialPattern = "Fiducial pattern";

        /// <summary>
        /// Child controls: a tab panel whose pages hold the image with its point selectors, the
        /// template viewer and the fiducial pattern editor, plus the parameter editors and buttons.
        /// </summary>
        private BaseControl bc_ImageAndSelectors;
        private RegistrationTemplateViewerWinCtrl rtv_TemplateViewer;
        private RegistrationFiducialPatternWinCtrl rfp_FiducialPattern;
        private TabWinCtrl tc_Panel;
        private TabPageWinCtrl tp_ImageAndSelectors;
        private TabPageWinCtrl tp_TemplateViewer;
        private TabPageWinCtrl tp_RegistrationFiducialPattern;
        private BitmapManagedEditorWinCtrl bme_TestImage;
        private BitmapManagedTool_BitmapPointSelector bme_TestImage_Tool_BitmapPointSelector;
        private UnitNumberGridWinCtrl ung_Fiducials;
        private SplitContainerWinCtrl sc_TestImageAndGrid;
        private BaseControl bc_Parameters;
        private ComboBoxImageWinCtrl cbi_BitmapFilter;
        private ComboBoxImageWinCtrl cbi_Color64ToFloatGray;
        private ComboBoxImageWinCtrl cbi_TestImage;
        private ComboBoxImageWinCtrl cbi_RotateFlip;
        private ComboBoxImageWinCtrl cbi_RegistrationDetectionSetComparerType;
        private ComboBoxImageWinCtrl cbi_PatternAssignmentMode;
        private BaseControlLabelled bcl_BitmapFilter;
        private BaseControlLabelled bcl_Color64ToFloatGray;
        private BaseControlLabelled bcl_TestImage;
        private BaseControlLabelled bcl_RotateFlip;
        private BaseControlLabelled bcl_RegistrationDetectionSetComparerType;
        private BaseControlLabelled bcl_PatternAssignmentMode;
        private ButtonWinCtrl bt_BitmapFilterEdit;
        private ButtonWinCtrl bt_Color64ToFloatGray;
        private ButtonWinCtrl bt_TestImageFile;
        private ButtonWinCtrl bt_RecentList;
        private ButtonWinCtrl bt_File;
        private ButtonWinCtrl bt_Reset;
        private ControlArrayWinCtrl ca_DescriptionButtons;
        private RangeScalarSliderWinCtrl rss_Threshold;
        private CheckBox cb_Threshold;
        private ColorPatchWinCtrl cp_ColorBackground;
        private ColorPatchWinCtrl cp_ColorBlob;
        private DistanceWinCtrl dwc_DistanceMin;
        private AreaWinCtrl awc_SizeMin;
        private AreaWinCtrl awc_SizeMax;
        private UnitNumberWinCtrl un_AspectRatioMin;
        private UnitNumberWinCtrl un_AspectRatioMax;
        private ComboBoxImageWinCtrl cbi_RegionTemplateAxisUnitMode;
        private ContentAlignmentArrayWinCtrl caa_RegionTemplateContentAlignment;
        private BaseControlLabelled bcl_RegionTemplateContentAlignment;
        private BaseControlLabelled bcl_RegionTemplateAxisUnitMode;
        private UserInterfaceItemWinCtrl uii_Description;
        private ComboBoxImageWinCtrl cbi_RegionTemplateBitmapType;
        private BaseControlLabelled bcl_RegionTemplateBitmapType;
        private ButtonWinCtrl bt_RegistrationTemplateColl;
        private ControlArrayWinCtrl ca_RegistrationTemplateButtons;
        private SplitContainerWinCtrl sc_ImageAndParameters;

        /// <summary>
        /// Per-instance set of test images available to the test-image selector.
        /// </summary>
        BitmapManaged[] BitmapManagedTestArray_;
        /// <summary>
        /// Every read rescans the disk and builds new BitmapManaged objects, so callers should
        /// cache the result rather than read it repeatedly.
        /// </summary>
        private static BitmapManaged[] BitmapManagedTestArrayDefault
        {
            get
            {
                BitmapManaged[] _BitmapManagedTestArrayDefault;
                try
                {
                    // Searches the directory of the executing assembly, not the current working
                    // directory.
                    string StartDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    string[] Ext = new string[] { ".png", ".tif" };
                    var FileNamePrefix = "BlobTest";
                    // Finds all .png matches first, then all .tif matches, and merges them in that
                    // order. Within one extension the order is whatever Directory.GetFiles
                    // returns.
                    var FileNames = Ext.Convert(sx => Directory.GetFiles(StartDir, FileNamePrefix + "*" + sx)).Merge();
                    // Names each image by its position in the merged list. For example, two PNGs
                    // and one TIF become BlobTest00, BlobTest01 (the PNGs) and BlobTest02 (the
                    // TIF).
                    _BitmapManagedTestArrayDefault = FileNames.Convert((sx,ix) => BitmapManaged.New(sx, FileNamePrefix + ix.ToString("00")));
                }
                catch
                {
                    // Any failure, such as an unreadable file, empties the whole result rather
                    // than skipping just the failing file.
                    _BitmapManagedTestArrayDefault = new BitmapManaged[] {};
                }
                return _BitmapManagedTestArrayDefault;
            }
        }
        /// <summary>
        /// Blobs found in the test image, plus the test bitmap at its original, filtered and mapped
        /// stages, as their names indicate.
        /// </summary>
        IBlobData[] BitmapManagedTestBlobs_;
        BitmapManaged BitmapManagedTest_, BitmapManagedTestFiltered_, BitmapManagedTestMapped_;
        private BitmapFilter[] BitmapFilterColl_;
        private IColor64ToFloat[] Color64ToFloatColl_;
        /// <summary>
        /// Synchronizer that decides when blob detection runs. Its modes are the ones worded by
        /// DetectionUpdateModeDisplayName.
        /// </summary>
        private Basics.EventDoubleSynchronizer eds_DetectBlobs;
        private BitmapPointSelector FiducialSelected;
        private bool DefaultIniLoaded;

        /// <summary>
        /// Runs once before any static member is used. Assigning null goes through the setter,
        /// which installs the default rotate/flip list and raises RotateFlipItemsChanged.
        /// </summary>
        static RegistrationTemplateWinCtrl()
        {
            RotateFlipItems = null;
        }

        /// <summary>
        /// The parameterless constructor passes false to the bool overload, which does the actual
        /// setup.
        /// </summary>
        public RegistrationTemplateWinCtrl()
            : this(false)
        {
        }

        /// <summary>
        /// Dropper cursors built from icons with the hotspot at x 0, y 31, the lower-left pixel for
        /// a 32-pixel-high image. The filled and empty variants show the two dropper states.
        /// </summary>
        private static Cursor CursorDropperFull = DrawingFormsExtensions.ToCursor(Resources.Icons.PreDef.DropperFilledRed, new Point(0, 31));
        private static Cursor CursorDropperEmpty = DrawingFormsExtensions.ToCursor(Resources.Icons.PreDef.DropperEmpty, new Point(0, 31));



    }
}
