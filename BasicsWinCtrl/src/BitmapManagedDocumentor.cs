/*
 * Lays out and draws a paged image report for one BitmapManaged: a header table with the image's
 * data beside two icons, a footer with a signature row and the entry assembly's version line, and
 * a grid of chart images, each with a caption. A chart can be a histogram, isolines, iso map,
 * cluster statistics table, 3D surface or profile, and most kinds give one chart per colour
 * channel. Settings live in properties whose setters raise DataChanged, and each chart control is
 * kept as serialized bytes that are deserialized lazily into a cached control. Create checks its
 * inputs, draws the first page, and works out the grid. It then renders every chart into parallel
 * image and caption lists and replays closures that read the shared iPage for each further page.
 * GetObjectData and SetObjectData persist all settings under prefixed numeric keys, led by a class
 * version.
 */
using System;
using System.Collections.Generic;
using Basics;
using Numerics;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Report settings object and renderer: the instance properties configure the report, and the
    /// static block methods do the drawing on a DocumentWriter.
    /// </summary>
    [System.ComponentModel.DisplayName("Parameterized image report"), DisplayIconName("DocReport")] public class BitmapManagedDocumentor: ObjectBaseChangeableModifiableExceptionRequester, IBitmapManagedDocumentor, IBitmapManagedDocumentorMem
    {
        #region Construction

        /// <summary>
        /// Written under key 0. SetObjectData reads key 22 only for version 1 and above, and key 10
        /// only for version 2 and above, so data written by an older class version still loads.
        /// </summary>
        private const int ClassVersion = 2;

        /// <summary>
        /// Every property starts from ResetToDefault. The defaults include freshly serialized chart
        /// controls, so each lazy control getter has bytes to work from, and DocumentImages is
        /// never null.
        /// </summary>
        public BitmapManagedDocumentor()
        {
            ResetToDefault();
        }

        /// <summary>
        /// Keys are the prefix, an underscore and a number, e.g. prefix "Doc" gives "Doc_0" to
        /// "Doc_22". Key 11 is never written. Every number here must match the one SetObjectData
        /// reads, because values are found by key and not by position.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);

            // Chart control settings go out as the raw byte arrays held in the Mem properties, so
            // a control that was never deserialized is saved without being built.
            info.AddValue(prefix + 1.ToString(), BitmapPathSelectorMem);
            info.AddValue(prefix + 2.ToString(), HistogramOfPixelsWinCtrlMem);
            info.AddValue(prefix + 3.ToString(), BitmapContour2DWinCtrlMem);
            info.AddValue(prefix + 4.ToString(), BitmapIsoMapWinCtrlMem);
            info.AddValue(prefix + 5.ToString(), BitmapPathProfileWinCtrlMem);

            info.AddValue(prefix + 6.ToString(), PageForceSingle);
            RecurSerializableDrawing.AddSize(info, prefix + 7.ToString(), PageSize);
            RecurSerializableDrawing.AddPadding(info, prefix + 8.ToString(), PageMargin);
            // The column format is flattened through its own GetObjectData into one byte array,
            // which SetObjectData feeds back through FormatTableColumn.SetObjectData.
            info.AddValue(prefix + 9.ToString(), RecurSerializable.SerializeFlatToMem(FormatTableColumn.GetObjectData));
            info.AddValue(prefix + 10.ToString(), BitmapSurface3DWinCtrlMem);
            // The logo is stored as a Base64 string, and SetObjectData turns it back into a bitmap
            // with ToBitmap.
            info.AddValue(prefix + 12.ToString(), CustomerLogo.ToBase64());
            info.AddValue(prefix + 13.ToString(), (int)Colors);
            // The enum set is written as an int array of the enum values, and SetObjectData casts
            // each int back to BitmapManagedDocumentImages.
            var imags = DocumentImages.ToArray().Convert(dix => (int)dix);
            info.AddValue(prefix + 14.ToString(), imags);

            info.AddValue(prefix + 15.ToString(), DocumentImageKeepAspectRatio);
            info.AddValue(prefix + 16.ToString(), DocumentImagesPerPageMax);
            info.AddValue(prefix + 17.ToString(), DocumentImagesPerRowMax);
            info.AddValue(prefix + 18.ToString(), DocumentImagesPerColumnMax);

            info.AddValue(prefix + 19.ToString(), SuppressChartTitle);
            info.AddValue(prefix + 20.ToString(), SuppressChartAxisTitle);

            info.AddValue(prefix + 21.ToString(), DocumentImageOriginFactor);
            RecurSerializableDrawing.AddSize(info, prefix + 22.ToString(), DocumentImageBlockSizePreferred);
        }

        /// <summary>
        /// Reads the keys written by GetObjectData and assigns them through the property setters.
        /// The settings setters raise DataChanged, and each Mem setter drops its cached control so
        /// the next access deserializes the new bytes.
        /// </summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The stored class version is read first because it decides which optional keys exist
            // in the stream.
            int iV = info.GetInt32(prefix + 0.ToString());

            // The as-cast yields null when the stored value is not a byte array. A null Mem makes
            // the matching lazy control getter return null.
            BitmapPathSelectorMem = info.GetValue(prefix + 1.ToString(), typeof(byte[])) as byte[];
            HistogramOfPixelsWinCtrlMem = info.GetValue(prefix + 2.ToString(), typeof(byte[])) as byte[];
            BitmapContour2DWinCtrlMem = info.GetValue(prefix + 3.ToString(), typeof(byte[])) as byte[];
            BitmapIsoMapWinCtrlMem = info.GetValue(prefix + 4.ToString(), typeof(byte[])) as byte[];
            BitmapPathProfileWinCtrlMem = info.GetValue(prefix + 5.ToString(), typeof(byte[])) as byte[];

            PageForceSingle = info.GetBoolean(prefix + 6.ToString());
            PageSize = RecurSerializableDrawing.GetSize(info, prefix + 7.ToString());
            PageMargin = RecurSerializableDrawing.GetPadding(info, prefix + 8.ToString());
            RecurSerializable.DeserializeFlatFromMem(info.GetValue(prefix + 9.ToString(), typeof(byte[])) as byte[], FormatTableColumn.SetObjectData);
            // Only version 2 data carries key 10. For older data the surface control bytes keep
            // their current value.
            if (iV >= 2)
                BitmapSurface3DWinCtrlMem = info.GetValue(prefix + 10.ToString(), typeof(byte[])) as byte[];
            CustomerLogo = (info.GetString(prefix + 12.ToString()).ToBitmap());
            Colors = (ColorsRGB)info.GetInt32(prefix + 13.ToString());
            // Each stored int is cast back to the enum, and a new EnumSet is built from the
            // result, so the setter receives a new set instance.
            var imags = (info.GetValue(prefix + 14.ToString(), typeof(int[])) as int[]).Convert(ix => (BitmapManagedDocumentImages)ix);
            DocumentImages = new EnumSet<BitmapManagedDocumentImages>(imags);

            DocumentImageKeepAspectRatio = info.GetBoolean(prefix + 15.ToString());
            DocumentImagesPerPageMax = info.GetInt32(prefix + 16.ToString());
            DocumentImagesPerRowMax = info.GetInt32(prefix + 17.ToString());
            DocumentImagesPerColumnMax = info.GetInt32(prefix + 18.ToString());

            SuppressChartTitle = info.GetBoolean(prefix + 19.ToString());
            SuppressChartAxisTitle = info.GetBoolean(prefix + 20.ToString());

            // Goes through the clamping setter, so a stored factor outside 1 to 20 is pulled back
            // into that range.
            DocumentImageOriginFactor = info.GetSingle(prefix + 21.ToString());
            // Key 22 exists only from version 1 on. Otherwise the preferred block size keeps its
            // current value.
            if (iV >= 1) DocumentImageBlockSizePreferred = RecurSerializableDrawing.GetSize(info, prefix + 22.ToString());
        }

        #endregion

        #region IUnitSystemRef Members

        /// <summary>
        /// Unit system used to format the header's size and resolution strings.
        /// </summary>
        private IUnitSystem UnitSystem_;
        public IUnitSystem UnitSystem
        {
            get { return UnitSystem_; }
            // Unlike the report settings, a change here raises UnitSystemChanged instead of
            // setting DataChanged. Assigning the same reference again does nothing.
            set
            {
                if (UnitSystem_ == value) return;
                UnitSystem_ = value;
                if (UnitSystemChanged != null) UnitSystemChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler UnitSystemChanged;

        #endregion

        #region IBitmapDocumentor Members

        /// <summary>
        /// Backs PageForceSingle. When true, Create puts every chart on one page and scales the
        /// grid with a fill factor instead of the preferred block size.
        /// </summary>
        private bool PageForceSingle_;
        public bool PageForceSingle
        {
            get { return PageForceSingle_; }
            // Every setter of this kind returns early on an equal value, so DataChanged, which
            // this class does not declare, is raised only by a real change.
            set
            {
                if (PageForceSingle_ == value) return;
                PageForceSingle_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Page size passed to every DocumentWriter.NewPage call in Create.
        /// </summary>
        private System.Drawing.Size PageSize_;
        public System.Drawing.Size PageSize
        {
            get { return PageSize_; }
            set
            {
                if (PageSize_ == value) return;
                PageSize_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Margin assigned to the DocumentWriter before the first page is started.
        /// </summary>
        private Padding PageMargin_;
        public Padding PageMargin
        {
            get { return PageMargin_; }
            set
            {
                if (PageMargin_ == value) return;
                PageMargin_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Table cell format shared by the header, footer, image captions and statistics tables.
        /// </summary>
        private DocumentWriter.FormatTableColumn FormatTableColumn_;
        public DocumentWriter.FormatTableColumn FormatTableColumn
        {
            get { return FormatTableColumn_; }
            set
            {
                // Compared with SameAs rather than ==, so the early return depends on SameAs
                // deciding equality.
                if (FormatTableColumn_.SameAs(value)) return;
                FormatTableColumn_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Drawn as the left header icon. It is compared by reference, so assigning a different
        /// bitmap with identical pixels still raises DataChanged.
        /// </summary>
        private System.Drawing.Bitmap CustomerLogo_;
        public System.Drawing.Bitmap CustomerLogo
        {
            get { return CustomerLogo_; }
            set
            {
                if (CustomerLogo_ == value) return;
                CustomerLogo_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Selects the colour channels. Their count sets how many per-channel charts each selected
        /// kind yields.
        /// </summary>
        private ColorsRGB Colors_;
        public ColorsRGB Colors
        {
            get { return Colors_; }
            set
            {
                if (Colors_ == value) return;
                Colors_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Chart kinds to include in the report. Create checks membership of each kind.
        /// </summary>
        private EnumSet<BitmapManagedDocumentImages> DocumentImages_;
        public EnumSet<BitmapManagedDocumentImages> DocumentImages
        {
            get { return DocumentImages_; }
            set
            {
                // Null is replaced by an empty set, so after any assignment the getter never
                // returns null and Create can test membership without a null check.
                if (value == null) value = new EnumSet<BitmapManagedDocumentImages>();
                if (DocumentImages_ == value) return;
                DocumentImages_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Factor by which the chart controls are sized larger than the grid cell when
        /// DocumentImageKeepAspectRatio is false.
        /// </summary>
        private float DocumentImageOriginFactor_;
        public float DocumentImageOriginFactor
        {
            get { return DocumentImageOriginFactor_; }
            set
            {
                if (DocumentImageOriginFactor_ == value) return;
                // Clamped to 1 to 20: 0.5 is stored as 1, 25 as 20 and 3 as 3. The early return
                // compares the raw value with the stored, already clamped one.
                DocumentImageOriginFactor_ = value.Max(1).Min(20);
                DataChanged = true;
            }
        }

        /// <summary>
        /// When true, charts are rendered at the cell size. When false, they are rendered at the
        /// cell size stretched by DocumentImageOriginFactor.
        /// </summary>
        private bool DocumentImageKeepAspectRatio_;
        public bool DocumentImageKeepAspectRatio
        {
            get { return DocumentImageKeepAspectRatio_; }
            set
            {
                if (DocumentImageKeepAspectRatio_ == value) return;
                DocumentImageKeepAspectRatio_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Upper bound on images per page in the multi-page layout. It caps both the page estimate
        /// and the per-page count when the preferred block is not filled.
        /// </summary>
        private int DocumentImagesPerPageMax_;
        public int DocumentImagesPerPageMax
        {
            get { return DocumentImagesPerPageMax_; }
            set
            {
                if (DocumentImagesPerPageMax_ == value) return;
                DocumentImagesPerPageMax_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Row and column maxima scale the square-root grid guess and, with PageForceSingle, give
        /// the capacity for the fill factor.
        /// </summary>
        private int DocumentImagesPerRowMax_;
        public int DocumentImagesPerRowMax
        {
            get { return DocumentImagesPerRowMax_; }
            set
            {
                if (DocumentImagesPerRowMax_ == value) return;
                DocumentImagesPerRowMax_ = value;
                DataChanged = true;
            }
        }

        private int DocumentImagesPerColumnMax_;
        public int DocumentImagesPerColumnMax
        {
            get { return DocumentImagesPerColumnMax_; }
            set
            {
                if (DocumentImagesPerColumnMax_ == value) return;
                DocumentImagesPerColumnMax_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Preferred grid: Width is images per row and Height is rows, so Area() is images per
        /// page. Create uses this block exactly once at least Area() images are selected.
        /// </summary>
        private System.Drawing.Size DocumentImageBlockSizePreferred_;
        public System.Drawing.Size DocumentImageBlockSizePreferred
        {
            get { return DocumentImageBlockSizePreferred_; }
            set
            {
                if (DocumentImageBlockSizePreferred_ == value) return;
                DocumentImageBlockSizePreferred_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// A new set on every read, so a caller may change the returned set without affecting later
        /// defaults.
        /// </summary>
        public EnumSet<BitmapManagedDocumentImages> DocumentImagesDefault => new EnumSet<BitmapManagedDocumentImages>(BitmapManagedDocumentImages.IsoLines, BitmapManagedDocumentImages.Histogram);

        /// <summary>
        /// Each known type entry's Object is cast with as, so an entry that is not an
        /// IBitmapComparerMapping gives a null element.
        /// </summary>
        public IBitmapComparerMapping[] BitmapComparerMappingsAvailableDefault => (~BitmapComparerMappingButtonWinCtrl.BitmapComparerMapping_TypesKnown).Convert(ntwox => ntwox.Object as IBitmapComparerMapping);

        /// <summary>
        /// ColorsDefault returns ColorsRGB.Rxx, which ResetToDefault assigns.
        /// </summary>
        public ColorsRGB ColorsDefault => ColorsRGB.Rxx;

        private bool SuppressChartTitle_;
        public bool SuppressChartTitle
        {
            get { return SuppressChartTitle_; }
            set
            {
                if (SuppressChartTitle_ == value) return;
                SuppressChartTitle_ = value;
                DataChanged = true;
            }
        }

        private bool SuppressChartAxisTitle_;
        public bool SuppressChartAxisTitle
        {
            get { return SuppressChartAxisTitle_; }
            set
            {
                if (SuppressChartAxisTitle_ == value) return;
                SuppressChartAxisTitle_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Each read builds a new parameter panel bound to this instance, so the caller owns every
        /// panel it gets.
        /// </summary>
        public BaseControl ParameterPanel { get { return new BitmapManagedDocumentorParameterWinCtrl(this) { SizeAutoAdapt = true }; } }

        #endregion

        #region IBitmapManagedDocumentor Members

        /// <summary>
        /// Image being reported. Create stops with an ExceptionRequest when it is null or empty.
        /// </summary>
        public BitmapManaged BitmapManaged { get; set; }
       
        #endregion

        /// <summary>
        /// Draws a label column and a value column for the image, with optional icons on both
        /// sides, starting at y_Top. If the rows would exceed HeightMax, it shrinks the row height
        /// and may shrink the font. It returns a rectangle spanning the full client width with the
        /// height used. PageNumber is not read here.
        /// </summary>
        public static Rectangle HeaderBlock(DocumentWriter DocumentWriter, IUnitSystem UnitSystem, BitmapManaged BitmapManaged, Image IconLeft, Image IconRight, int PageNumber, DocumentWriter.FormatTableColumn FormatTableColumn, int y_Top, float HeightMax)
        {
            // Pixel and length unit casts let the Size row show the pixel size and, converted
            // through the resolution, the physical size.
            IUnitCast uc_Pixel = UnitSystem[UnitId.PixelSiOnly].Standard;
            IUnitCast uc_Length = UnitSystem[UnitId.Length].Standard;

            string[] StringLeft = new string[] { "Image", "Source", "Size", "Resolution", "Origin" };
            string[] StringRight = new string[] { BitmapManaged.Name, (!BitmapManaged.IsNotNullOrEmpty() ? "N/A" : System.IO.Path.GetFileNameWithoutExtension(BitmapManaged.Uri.AbsoluteOrFilePath())), ToStringConverter_Size((SizeF)BitmapManaged.Size, uc_Pixel) + " = " + ToStringConverter_Size((BitmapManaged.Size.ToLength(BitmapManaged.Resolution)), uc_Length), ToStringConverter_Resolution(BitmapManaged.Resolution, UnitSystem[UnitId.Resolution].Standard), ((ObjectBase)BitmapManaged).Origin };

            int iNr = StringLeft.Length;
            // Each of the five rows is HeightMin high. For example, HeightMin 20 gives HeightUsed
            // 100 before the HeightMax check.
            int HeightOutter = FormatTableColumn.HeightMin.ToIntMax();
            float HeightUsed = iNr * HeightOutter;

            // Row height shrinks so the five rows fit in HeightMax. For example, HeightMax 80
            // gives rows of 16. A 12 pt font stays, since 12 is not above 16 - 2, and the vertical
            // margin becomes 0.5 * (16 - 12) = 2 on top and bottom.
            if (HeightUsed > HeightMax)
            {
                HeightUsed = HeightMax;
                HeightOutter = (HeightUsed / iNr).ToIntMax();
                // Math.Min against FontHeightMin (5) means any font that needs shrinking ends up
                // at size 5 or smaller.
                if (FormatTableColumn.Font.Size > HeightOutter - 2) FormatTableColumn.Font = new System.Drawing.Font(FormatTableColumn.Font.FontFamily, Math.Min(HeightOutter - 2, FontHeightMin));
                int Vert = (0.5f * (HeightOutter - FormatTableColumn.Font.Size)).ToIntMin();
                FormatTableColumn.Margin = new Padding(FormatTableColumn.Margin.Left, Vert, FormatTableColumn.Margin.Right, Vert);
            }

            int xl = DocumentWriter.PageClientRectangle.Left;
            int xr = DocumentWriter.PageClientRectangle.Right;

            // The icon is scaled so its larger side equals HeightUsed and is centred vertically.
            // For example, a 256x128 icon with HeightUsed 80 becomes 80x40 with a top offset of
            // (80 - 40) / 2 = 20. The label column then starts past it plus dX.
            if (IconLeft.IsNotNullOrEmpty())
            {
                System.Drawing.Size szIcon = IconLeft.Size.Stretch(HeightUsed / IconLeft.Size.DimMax());
                DocumentWriter.DrawImage(IconLeft, new System.Drawing.Point(xl, y_Top + ((HeightUsed - szIcon.Height) / 2).ToIntMin()).ToRectangle(szIcon));
                xl += szIcon.Width + DocumentWriter.dX;
            }

            // The right icon is anchored at the right edge, and the value column's right edge
            // moves left past it plus dX.
            if (IconRight.IsNotNullOrEmpty())
            {
                System.Drawing.Size szIcon = IconRight.Size.Stretch(HeightUsed / IconRight.Size.DimMax());
                DocumentWriter.DrawImage(IconRight, new System.Drawing.Point(xr - szIcon.Width, y_Top + ((HeightUsed - szIcon.Height) / 2).ToIntMin()).ToRectangle(szIcon));
                xr -= szIcon.Width + DocumentWriter.dX;
            }

            // The remaining width is split into thirds: one third for labels and two for values.
            // The value column is right-aligned at xr. For example, 600 px gives 200 and 400,
            // while 601 px gives the same widths and leaves a 1 px gap between the columns.
            int BaseColumnRatio = (xr - xl) / 3;
            int xlBaseColumn = BaseColumnRatio;
            int xrBaseColumn = 2 * BaseColumnRatio;

            DocumentWriter.DrawTableColumn(new System.Drawing.Point(xl, y_Top), new System.Drawing.Size(xlBaseColumn, HeightOutter), FormatTableColumn, StringLeft);
            DocumentWriter.DrawTableColumn(new System.Drawing.Point(xr - xrBaseColumn, y_Top), new System.Drawing.Size(xrBaseColumn, HeightOutter), FormatTableColumn, StringRight);

            // The returned rectangle always spans the full client width from the left edge,
            // whatever space the icons took.
            return new System.Drawing.Rectangle(DocumentWriter.PageClientRectangle.Left, y_Top, DocumentWriter.PageClientRectangle.Width, HeightUsed.ToIntMax());
        }

        /// <summary>
        /// Builds the footer upward from y_Bottom: an optional signature row, then the entry
        /// assembly version row, then a table of header columns and sub columns above those. The
        /// returned rectangle covers only that table part, from yBody with height HeightUsed.
        /// </summary>
        public static Rectangle FooterBlock(DocumentWriter DocumentWriter, IUnitSystem UnitSystem, ColorsRGB Colors, System.Drawing.PointF Resolution_dpi, bool AddSignatureRow, DocumentWriter.FormatTableColumn FormatTableColumn, int y_Bottom, float HeightMax)
        {
            string sCcPixel = ClassExtensions.ToColorChannels(Colors).Convert(ccx => ccx.DisplayName().CapitalizeFirst()[0].ToString()).Concat();

            var ccs = Colors.ToColorChannels();
            List<string> Columns = new List<string>();
            List<int> Column2Sub = new List<int>();
            List<string[]> SubColumns = new List<string[]>();

            // Column2Sub holds the number of sub columns under each header column. All sub columns
            // share one width after the gaps. For example, width 1000, dX 10 and 4 sub columns
            // give (1000 - 30) / 4 = 242. With no sub columns the width is 0 and no division
            // happens.
            int HeaderIncluded = Columns.Count;
            int iNuSub = Column2Sub.ToSum();
            int ColumnWidth = (iNuSub > 0) ? (DocumentWriter.PageClientRectangle.Width - (iNuSub - 1) * DocumentWriter.dX) / iNuSub : 0;
            int[] ColumnWidths = Column2Sub.ToArray().Convert(ix => ix * ColumnWidth);

            // The table height is the longest sub column plus one header row. With no sub columns,
            // 0.Max leaves one row.
            int nColumnsSubMax = 0.Max(SubColumns.ToArray().Convert(sx => sx.Length));
            int RowCountWithHeader = nColumnsSubMax + 1;

            System.Drawing.Rectangle rcFooter = DocumentWriter.PageClientRectangle;

            // The signature row uses a font 1.6 times larger, sits at the very bottom, and
            // y_Bottom moves above it by dY. The date text is formatted in the current culture.
            if (AddSignatureRow)
            {
                DocumentWriter.FormatTableColumn ftcSignature = FormatTableColumn;
                ftcSignature.Font = new System.Drawing.Font(FormatTableColumn.Font.FontFamily, FormatTableColumn.Font.Size * 1.6f);
                int HeightOutterSignature = (int)ftcSignature.HeightMin;
                System.Drawing.Rectangle rcSignature = DocumentWriter.DrawTableColumn(new System.Drawing.Point(rcFooter.Left, y_Bottom - HeightOutterSignature), new System.Drawing.Size(rcFooter.Width, HeightOutterSignature), ftcSignature, new string[] { "Date: " + DateTime.Now.ToShortDateString() + "    Signature: " });
                y_Bottom = rcSignature.Top - DocumentWriter.dY;
            }

            int HeightOutter = (int)FormatTableColumn.HeightMin;
            // The build line shows the entry assembly's name, its version and the last write time
            // of its first module file. If reading that time fails, DateTime.MinValue is shown
            // instead.
            Assembly assembly1 = Assembly.GetEntryAssembly();
            string path = assembly1.GetModules()[0].FullyQualifiedName;
            DateTime dtClass;
            try { dtClass = System.IO.File.GetLastWriteTime(path); }
            catch { dtClass = DateTime.MinValue; }
            System.Drawing.Rectangle rcClass = DocumentWriter.DrawTableColumn(new System.Drawing.Point(rcFooter.Left, y_Bottom - HeightOutter), new System.Drawing.Size(rcFooter.Width, HeightOutter), FormatTableColumn, new string[] { assembly1.GetName().Name + " version: " + assembly1.GetName().Version.ToString() + " - " + dtClass.ToLongDateString() });
            y_Bottom = rcClass.Top - DocumentWriter.dY;

            // Same shrinking as in HeaderBlock. When clamped to HeightMax, either the font drops
            // to the row height minus 2, or the vertical margins centre the existing font in the
            // row.
            float HeightUsed = RowCountWithHeader * HeightOutter;

            if (HeightUsed > HeightMax)
            {
                HeightUsed = HeightMax;
                HeightOutter = (HeightUsed / RowCountWithHeader).ToIntMax();
                if (FormatTableColumn.Font.Size > HeightOutter - 2) FormatTableColumn.Font = new System.Drawing.Font(FormatTableColumn.Font.FontFamily, HeightOutter - 2f);
                else
                {
                    int Vert = (0.5f * (HeightOutter - FormatTableColumn.Font.Size)).ToIntMin();
                    FormatTableColumn.Margin = new Padding(FormatTableColumn.Margin.Left, Vert, FormatTableColumn.Margin.Right, Vert);
                }
            }

            // The column table ends directly at the top of the version row, which sits dY above
            // its own position.
            int yBody = y_Bottom - HeightUsed.ToIntMax();
            int yColumn = 0, ySubColumn = 0;

            int xLeft = rcFooter.Left;
            DocumentWriter.FormatTableColumn ftcColumn = FormatTableColumn;
            // Sub columns use a copy of the format with StripeFirst off. Header cells use the
            // format unchanged.
            ftcColumn.StripeFirst = false;

            // The loop runs once per header column, and its inner loop draws that column's sub
            // columns side by side under it. With Columns empty, nothing is drawn and the returned
            // height stays one row.
            for (int iColumn = 0; iColumn < Columns.Count; iColumn++)
            {
                int xColumnWidth = Column2Sub[iColumn] * ColumnWidth;
                // The last header column is stretched to the right edge to take up rounding
                // remainders. For example, four columns of 242 plus three gaps of 10 reach 998 of
                // 1000, so the last one gains 2 px.
                if (iColumn == Columns.Count - 1)
                	xColumnWidth = DocumentWriter.PageClientRectangle.Right - xLeft;
                System.Drawing.Rectangle rcColumn = DocumentWriter.DrawTableColumn(new System.Drawing.Point(xLeft, yBody), new System.Drawing.Size(xColumnWidth, HeightOutter), FormatTableColumn, new string[] { Columns[iColumn] });
                // The first header cell's bottom is the top of all sub columns, so every header
                // cell is assumed to have the same height.
                if (iColumn == 0) yColumn = rcColumn.Bottom;

                int xTop = xLeft;
                for (int iSub = 0; iSub < Column2Sub[iColumn]; iSub++)
                {
                    // The last sub column of the last column is widened to the client's right
                    // edge. This changes ColumnWidth, which is safe only because it is the final
                    // iteration.
                    if (iColumn == Columns.Count - 1 && iSub == Column2Sub[iColumn] - 1)
                    	ColumnWidth = DocumentWriter.PageClientRectangle.Right - xTop;
                    System.Drawing.Rectangle rcSub = DocumentWriter.DrawTableColumn(new System.Drawing.Point(xTop, yColumn), new System.Drawing.Size(ColumnWidth, HeightOutter), ftcColumn, SubColumns[ySubColumn]);
                    // ySubColumn walks SubColumns in order across all columns. SubColumns must
                    // therefore be grouped by header column and have exactly as many entries as
                    // the sum of Column2Sub.
                    ySubColumn++;
                    xTop += ColumnWidth;
                }

                xLeft += xColumnWidth + DocumentWriter.dX;
            }

            return new System.Drawing.Rectangle(DocumentWriter.PageClientRectangle.Left, yBody, DocumentWriter.PageClientRectangle.Width, HeightUsed.ToIntMax());
        }

        /// <summary>
        /// Draws an optional full-width header row, then a grid of ImagesPerRow images per row,
        /// each with a caption row of RowHeight below it. It returns the rectangle from y_Top to
        /// the bottom of the last caption. Footer needs at least as many entries as bm_Image, and
        /// ImagesPerRow must be positive. KeepAspectRatio is not read.
        /// </summary>
        public static Rectangle ImageBlock(
                    DocumentWriter DocumentWriter,
                    string Header, System.Drawing.Bitmap[] bm_Image, string[] Footer, bool KeepAspectRatio,
                    int ImagesPerRow, int ImageHeight, int RowHeight,
                    DocumentWriter.FormatTableColumn FormatTableColumn,
                    int y_Top)
        {
            Rectangle rectGraph_All = DocumentWriter.PageClientRectangle;
            int y = y_Top;

            if (!Header.IsNullOrTrimmedEmpty())
            {
                Rectangle rectHeader = DocumentWriter.DrawTableColumn(new System.Drawing.Point(rectGraph_All.Left, y_Top), new System.Drawing.Size(rectGraph_All.Width, RowHeight), FormatTableColumn, new string[] { Header });
                y = rectHeader.Bottom;
            }

            // With no images, only the header's height is returned, or zero height when there is
            // no header either.
            if (bm_Image.IsNullOrEmpty()) return new System.Drawing.Rectangle(rectGraph_All.Left, y_Top, rectGraph_All.Width, y - y_Top);

            y += DocumentWriter.dY;

            // Cell width is the client width minus the gaps, shared evenly. For example, 1000 px,
            // dX 10 and 3 per row give (1000 - 20) / 3 = 326. The height is taken as given.
            System.Drawing.Size szImageTarget = new System.Drawing.Size((rectGraph_All.Width - (ImagesPerRow - 1) * DocumentWriter.dX) / ImagesPerRow, ImageHeight);

            int x;
            // Runs until every image is placed. The inner break stops a partly filled last row,
            // and the outer break ends the loop after that row's y advance.
            for (int i = 0; ; )
            {
                x = rectGraph_All.Left;

                for (int iRowImage = 0; iRowImage < ImagesPerRow; iRowImage++)
                {
                    // Create passes null entries as placeholders for cluster statistics. Their
                    // caption is still drawn here, and the table is drawn into the same cell later
                    // by ImageBlockRectangle and TableBlock.
                    DocumentWriter.DrawImage(bm_Image[i], new System.Drawing.Rectangle(new System.Drawing.Point(x, y), szImageTarget));
                    DocumentWriter.DrawTableColumn(new Point(x, y + szImageTarget.Height), new Size(szImageTarget.Width, RowHeight), FormatTableColumn, new string[] { Footer[i] });

                    i++;
                    x += szImageTarget.Width + DocumentWriter.dX;
                    if (i >= bm_Image.Length) break;
                }

                // Each row takes the image height plus the caption row plus one dY gap.
                y += szImageTarget.Height + RowHeight + DocumentWriter.dY;

                if (i >= bm_Image.Length) break;
            }

            // The gap after the last row is removed, so the returned height ends exactly at the
            // last caption.
            y -= DocumentWriter.dY;

            return new System.Drawing.Rectangle(rectGraph_All.Left, y_Top, rectGraph_All.Width, y - y_Top);
        }

        /// <summary>
        /// Repeats ImageBlock's layout arithmetic without drawing images and returns the cell
        /// rectangle of ImageIndex. Any change to ImageBlock's geometry must be mirrored here. The
        /// header row is drawn again through DrawTableColumn, and dY is added even without images.
        /// Footer and KeepAspectRatio are not read.
        /// </summary>
        public static Rectangle ImageBlockRectangle(
            DocumentWriter DocumentWriter,
            string Header, int ImageIndex, string[] Footer, bool KeepAspectRatio,
            int ImagesPerRow, int ImageHeight, int RowHeight,
            DocumentWriter.FormatTableColumn FormatTableColumn,
            int y_Top)
        {
            const int nImagesMax = 100;
            // Only indexes 0 to 99 can give a cell. Index 100 passes this check, but the loop
            // stops once i reaches 100 and returns Empty, as it does for negative or larger
            // indexes.
            if (ImageIndex < 0 || ImageIndex > nImagesMax) return System.Drawing.Rectangle.Empty;

            Rectangle rectGraph_All = DocumentWriter.PageClientRectangle;

            int y = y_Top;

            if (!Header.IsNullOrTrimmedEmpty())
            {
                Rectangle rectHeader = DocumentWriter.DrawTableColumn(new System.Drawing.Point(rectGraph_All.Left, y_Top), new System.Drawing.Size(rectGraph_All.Width, RowHeight), FormatTableColumn, new string[] { Header });
                y = rectHeader.Bottom;
            }

            y += DocumentWriter.dY;

            System.Drawing.Size szImageTarget = new System.Drawing.Size((rectGraph_All.Width - (ImagesPerRow - 1) * DocumentWriter.dX) / ImagesPerRow, ImageHeight);

            int x;
            for (int i = 0; ; )
            {
                x = rectGraph_All.Left;

                for (int iRowImage = 0; iRowImage < ImagesPerRow; iRowImage++)
                {
                    // Rows fill left to right. For example, with 3 per row, index 4 is the second
                    // cell of the second row: x = left + (width + dX) and y = start + (height +
                    // RowHeight + dY).
                    if (i == ImageIndex) return new System.Drawing.Rectangle(new System.Drawing.Point(x, y), szImageTarget);

                    i++;
                    x += szImageTarget.Width + DocumentWriter.dX;
                    if (i >= nImagesMax) break;
                }

                y += szImageTarget.Height + RowHeight + DocumentWriter.dY;

                if (i >= nImagesMax) break;
            }

            return System.Drawing.Rectangle.Empty;
        }

        /// <summary>
        /// Draws a column-major table: each inner array of TableText is one column's cells. Cells
        /// are sized by dividing the rectangle by the column count and by the longest column, and
        /// the height is capped to font size plus 2. It returns the area actually covered.
        /// TableText needs at least one column with at least one row, since both counts are used as
        /// divisors.
        /// </summary>
        public static Rectangle TableBlock(
                    DocumentWriter DocumentWriter,
                    string[][] TableText, System.Drawing.Rectangle TableRectangle, DocumentWriter.FormatTableColumn FormatTableColumn)
        {
            int nColumn = TableText.Length;
            int nRowsMax = TableText.Convert(sx => sx.Length).Max();
            System.Drawing.Size szCell = new System.Drawing.Size(TableRectangle.Width / nColumn, TableRectangle.Height / nRowsMax);

            DocumentWriter.FormatTableColumn ftc = FormatTableColumn;

            // The font shrinks to the cell height minus 2, never below 5. For example, a 60 px
            // rectangle with 5 rows gives 12 px cells, and a 12 pt font drops to 10.
            if (szCell.Height < FormatTableColumn.Font.Size + 2)
            	ftc.Font = new System.Drawing.Font(FormatTableColumn.Font.FontFamily, Math.Max(szCell.Height - 2, 5));

            // Rows are packed at font size plus 2 even in tall cells. For example, a 30 px cell
            // with a 12 pt font becomes 14 px, and the returned rectangle uses 14 times the row
            // count.
            szCell = new System.Drawing.Size(szCell.Width, Math.Min((FormatTableColumn.Font.Size + 2).ToIntMax(), szCell.Height));

            System.Drawing.Point ptXY = TableRectangle.TopLeft();
            for (int iColumn = 0; iColumn < nColumn; iColumn++)
            {
                DocumentWriter.DrawTableColumn(ptXY, szCell, ftc, TableText[iColumn]);
                ptXY = ptXY.Add(szCell.Width, 0);
            }

            return new System.Drawing.Rectangle(TableRectangle.TopLeft(), new System.Drawing.Size(szCell.Width * nColumn, szCell.Height * nRowsMax));
        }

        /// <summary>
        /// Upper limit for the font size HeaderBlock sets when its rows must shrink.
        /// </summary>
        private static float FontHeightMin = 5;

        /// <summary>
        /// Serialized histogram control settings. A new array reference drops the cached control so
        /// it is rebuilt from these bytes. Changing the same array in place keeps the stale
        /// control.
        /// </summary>
        private byte[] HistogramOfPixelsWinCtrlMem_;
        public byte[] HistogramOfPixelsWinCtrlMem
        {
            get { return HistogramOfPixelsWinCtrlMem_; }
            set
            {
                if (HistogramOfPixelsWinCtrlMem_ == value) return;
                HistogramOfPixelsWinCtrlMem_ = value;
                HistogramOfPixelsWinCtrl_ = null;
            }
        }

        private HistogramOfPixelsWinCtrl HistogramOfPixelsWinCtrl_;
        /// <summary>
        /// The cached control is dropped when its InvokeNecessary() returns true, and a fresh one
        /// is deserialized from the bytes. The result is null when no bytes are set or they do not
        /// deserialize to this control type. The same pattern is used for each chart control below.
        /// </summary>
        private HistogramOfPixelsWinCtrl HistogramOfPixelsWinCtrl
        {
            get
            {
                if (HistogramOfPixelsWinCtrl_ != null && HistogramOfPixelsWinCtrl_.InvokeNecessary())
                	HistogramOfPixelsWinCtrl_ = null;
                if (HistogramOfPixelsWinCtrl_ == null && HistogramOfPixelsWinCtrlMem != null)
                    HistogramOfPixelsWinCtrl_ = HistogramOfPixelsWinCtrlMem.DeserializeFromMem() as HistogramOfPixelsWinCtrl;
                return HistogramOfPixelsWinCtrl_;
            }
        }

        //-

        private byte[] BitmapContour2DWinCtrlMem_;
        /// <summary>
        /// Serialized isolines control, cached and invalidated in the same way as the histogram
        /// control.
        /// </summary>
        public byte[] BitmapContour2DWinCtrlMem
        {
            get { return BitmapContour2DWinCtrlMem_; }
            set
            {
                if (BitmapContour2DWinCtrlMem_ == value) return;
                BitmapContour2DWinCtrlMem_ = value;
                BitmapContour2DWinCtrl_ = null;
            }
        }

        private BitmapContour2DWinCtrl BitmapContour2DWinCtrl_;
        private BitmapContour2DWinCtrl BitmapContour2DWinCtrl
        {
            get
            {
                if (BitmapContour2DWinCtrl_ != null && BitmapContour2DWinCtrl_.InvokeNecessary())
                	BitmapContour2DWinCtrl_ = null;
                if (BitmapContour2DWinCtrl_ == null && BitmapContour2DWinCtrlMem != null)
                    BitmapContour2DWinCtrl_ = BitmapContour2DWinCtrlMem.DeserializeFromMem() as BitmapContour2DWinCtrl;
                return BitmapContour2DWinCtrl_;
            }
        }

        //-

        private byte[] BitmapIsoMapWinCtrlMem_;
        /// <summary>
        /// Serialized iso map control. Create uses it for both the IsoMap images and the cluster
        /// statistics tables.
        /// </summary>
        public byte[] BitmapIsoMapWinCtrlMem
        {
            get { return BitmapIsoMapWinCtrlMem_; }
            set
            {
                if (BitmapIsoMapWinCtrlMem_ == value) return;
                BitmapIsoMapWinCtrlMem_ = value;
                BitmapIsoMapWinCtrl_ = null;
            }
        }

        private BitmapIsoMapWinCtrl BitmapIsoMapWinCtrl_;
        private BitmapIsoMapWinCtrl BitmapIsoMapWinCtrl
        {
            get
            {
                if (BitmapIsoMapWinCtrl_ != null && BitmapIsoMapWinCtrl_.InvokeNecessary())
                	BitmapIsoMapWinCtrl_ = null;
                if (BitmapIsoMapWinCtrl_ == null && BitmapIsoMapWinCtrlMem != null)
                    BitmapIsoMapWinCtrl_ = BitmapIsoMapWinCtrlMem.DeserializeFromMem() as BitmapIsoMapWinCtrl;
                return BitmapIsoMapWinCtrl_;
            }
        }

        //-

        private byte[] BitmapPathProfileWinCtrlMem_;
        /// <summary>
        /// Serialized profile control, shared by the three profile kinds in Create.
        /// </summary>
        public byte[] BitmapPathProfileWinCtrlMem
        {
            get { return BitmapPathProfileWinCtrlMem_; }
            set
            {
                if (BitmapPathProfileWinCtrlMem_ == value) return;
                BitmapPathProfileWinCtrlMem_ = value;
                BitmapPathProfileWinCtrl_ = null;
            }
        }

        private BitmapPathProfileWinCtrl BitmapPathProfileWinCtrl_;
        private BitmapPathProfileWinCtrl BitmapPathProfileWinCtrl
        {
            get
            {
                if (BitmapPathProfileWinCtrl_ != null && BitmapPathProfileWinCtrl_.InvokeNecessary())
                	BitmapPathProfileWinCtrl_ = null;
                if (BitmapPathProfileWinCtrl_ == null && BitmapPathProfileWinCtrlMem != null)
                    BitmapPathProfileWinCtrl_ = BitmapPathProfileWinCtrlMem.DeserializeFromMem() as BitmapPathProfileWinCtrl;
                return BitmapPathProfileWinCtrl_;
            }
        }

        //-

        private byte[] BitmapPathSelectorMem_;
        /// <summary>
        /// Serialized path selector for the user-defined profile. It is not reset by
        /// ResetToDefault, so it keeps its value across a reset.
        /// </summary>
        public byte[] BitmapPathSelectorMem
        {
            get { return BitmapPathSelectorMem_; }
            set
            {
                if (BitmapPathSelectorMem_ == value) return;
                BitmapPathSelectorMem_ = value;
                BitmapPathSelector_ = null;
            }
        }
        
        private BitmapPathSelector BitmapPathSelector_;
        /// <summary>
        /// Unlike the control getters, this one has no InvokeNecessary check, so the cached
        /// selector is kept until new bytes arrive. Create copies it with CloneSmart rather than
        /// handing the cached instance to the profile control.
        /// </summary>
        private BitmapPathSelector BitmapPathSelector
        {
            get
            {
                if (BitmapPathSelector_ == null && BitmapPathSelectorMem != null)
                    BitmapPathSelector_ = BitmapPathSelectorMem.DeserializeFromMem() as BitmapPathSelector;
                return BitmapPathSelector_;
            }
        }
        
        //-

        private byte[] BitmapSurface3DWinCtrlMem_;
        /// <summary>
        /// Serialized 3D surface control. It is persisted only from class version 2 on.
        /// </summary>
        public byte[] BitmapSurface3DWinCtrlMem
        {
            get { return BitmapSurface3DWinCtrlMem_; }
            set
            {
                if (BitmapSurface3DWinCtrlMem_ == value) return;
                BitmapSurface3DWinCtrlMem_ = value;
                BitmapSurface3DWinCtrl_ = null;
            }
        }

        private BitmapSurface3DWinCtrl BitmapSurface3DWinCtrl_;
        private BitmapSurface3DWinCtrl BitmapSurface3DWinCtrl
        {
            get
            {
                if (BitmapSurface3DWinCtrl_ != null && BitmapSurface3DWinCtrl_.InvokeNecessary())
                	BitmapSurface3DWinCtrl_ = null;
                if (BitmapSurface3DWinCtrl_ == null && BitmapSurface3DWinCtrlMem != null)
                    BitmapSurface3DWinCtrl_ = BitmapSurface3DWinCtrlMem.DeserializeFromMem() as BitmapSurface3DWinCtrl;
                return BitmapSurface3DWinCtrl_;
            }
        }

        /// <summary>
        /// Assigns defaults through the setters, so DataChanged is raised for every value that
        /// differs. DocumentImageKeepAspectRatio is assigned twice, and the later false wins.
        /// BitmapManaged and BitmapPathSelectorMem are left as they are.
        /// </summary>
        public void ResetToDefault()
        {
            PageSize = DocumentWriter.PageSizeDefault;
            PageMargin = DocumentWriter.PageMarginDefault;
            PageForceSingle = false;
            DocumentImageKeepAspectRatio = true;
            FormatTableColumn = DocumentWriter.FormatTableColumnDefault;
            DocumentImages = DocumentImagesDefault;
            Colors = ColorsDefault;
            UnitSystem = Basics.UnitSystem.Default;
            CustomerLogo = BaseControl.IconDefault.ToBitmap(IconSize.s256, false);
            // Each chart control's default state is stored as bytes, and assigning the bytes drops
            // any cached control.
            HistogramOfPixelsWinCtrlMem = new HistogramOfPixelsWinCtrl().SerializeToMem();
            BitmapContour2DWinCtrlMem = new BitmapContour2DWinCtrl().SerializeToMem();
            BitmapIsoMapWinCtrlMem = new BitmapIsoMapWinCtrl().SerializeToMem();
            BitmapSurface3DWinCtrlMem = new BitmapSurface3DWinCtrl().SerializeToMem();
            BitmapPathProfileWinCtrlMem = new BitmapPathProfileWinCtrl().SerializeToMem();
            SuppressChartTitle = true;
            SuppressChartAxisTitle = true;
            DocumentImagesPerPageMax = 6;
            DocumentImagesPerRowMax = 4;
            DocumentImagesPerColumnMax = 5;
            DocumentImageOriginFactor = 3;
            DocumentImageKeepAspectRatio = false;
            // A 2x2 preferred block means four images per page once at least four charts are
            // selected.
            DocumentImageBlockSizePreferred = new System.Drawing.Size(2, 2);
        }

        /// <summary>
        /// Converts each dimension from SI with the unit's format and appends the unit's short
        /// name, e.g. "{W= a, H= b} name".
        /// </summary>
        public static string ToStringConverter_Size(SizeF sz, IUnitCast UnitCast)
        {
            return "{W= " + UnitCast.FromSI(sz.Width).ToString(UnitCast.Format) + ", H= " + UnitCast.FromSI(sz.Height).ToString(UnitCast.Format) + "} " + UnitCast.ShortName;
        }

        public static string ToStringConverter_PointF(PointF ptF, IUnitCast UnitCast)
        {
            return "(X=" + UnitCast.FromSI(ptF.X).ToString(UnitCast.Format) + ", Y=" + UnitCast.FromSI(ptF.Y).ToString(UnitCast.Format) + ") " + UnitCast.ShortName;
        }

        public static string ToStringConverter_Resolution(float Resolution, IUnitCast uc_Resolution)
        {
            return Unit.UnitStringFromSI(Resolution, uc_Resolution, "0");
        }

        /// <summary>
        /// A null unit falls back to the standard resolution unit. Equal X and Y collapse to a
        /// single value. Otherwise both values are shown as "(x,y) = (X, Y) name" with no decimals.
        /// </summary>
        public static string ToStringConverter_Resolution(PointF Resolution, IUnitCast uc_Resolution)
        {
            if (uc_Resolution == null) uc_Resolution = Unit.Resolution.Standard;
            if (Resolution.X == Resolution.Y) return ToStringConverter_Resolution(Resolution.X, uc_Resolution);
            return "(x,y) = (" + uc_Resolution.FromSI(Resolution.X).ToString("0") + ", " + uc_Resolution.FromSI(Resolution.Y).ToString("0") + ") " + uc_Resolution.ShortName;
        }

        /// <summary>
        /// Number of charts a chart kind adds to the page count. Per-channel kinds give the channel
        /// count, and profiles and any other kind give 1. For example, three channels with
        /// Histogram and IsoLines selected give 6.
        /// </summary>
        private static int NumberOfImages(BitmapManagedDocumentImages DocumentImage, ColorsRGB Colors)
        {
            switch (DocumentImage)
            {
                case BitmapManagedDocumentImages.Histogram:
                case BitmapManagedDocumentImages.IsoMap:
                case BitmapManagedDocumentImages.IsoLines:
                case BitmapManagedDocumentImages.Surface3D:
                    return Colors.ToColorChannels().Length;
                case BitmapManagedDocumentImages.ProfileCenterHorizontal:
                case BitmapManagedDocumentImages.ProfileCenterVertical:
                case BitmapManagedDocumentImages.ProfileUserDefined:
                    return 1;
            }
            return 1;
        }

        /// <summary>
        /// Writes the whole report: it checks its inputs, draws the header and footer, works out
        /// the grid and cell size, renders every selected chart into parallel image and caption
        /// lists, and draws page 0. It then replays the header, footer, image and statistics
        /// closures for each further page. It returns false after an ExceptionRequest when the
        /// writer or image is missing.
        /// </summary>
        public bool Create(DocumentWriter DocumentWriter, ProgressEventHandler ProgressEventHandler)
        {
            if (DocumentWriter == null)
            {
                ExceptionRequest(GetType().DisplayName() + ": Writing document terminated, document writer not assigned.");
                return false;
            }

            if (BitmapManaged.IsNullOrEmpty())
            {
                ExceptionRequest(GetType().DisplayName() + ": Writing document terminated, image not assigned.");
                return false;
            }

            // The client rectangle is read once after the margin is set and a page is started, and
            // it is reused for every page because all pages use PageSize.
            DocumentWriter.PageMargin = PageMargin;
            DocumentWriter.NewPage(PageSize);
            System.Drawing.Rectangle PageClientRectangle = DocumentWriter.PageClientRectangle;
            ColorsRGB Colors = this.Colors;
            System.Drawing.PointF Resolution_dpi = BitmapManaged.Resolution;
            if (BitmapManaged.IsNullOrEmpty())
            {
                ExceptionRequest(GetType().DisplayName() + ": Writing document terminated, bitmap not assigned or empty.");
                return false;
            }
            DocumentWriter.Clear();

            DocumentWriter.NewPage(PageSize);
            // The full bitmap rectangle and its centre point set the centred horizontal and
            // vertical profile paths.
            System.Drawing.Rectangle rcBitmap = BitmapManaged.Size.ToRectangle();
            BitmapPointSelector bmpxSelector = new BitmapPointSelector() { Point = (PointF)rcBitmap.MiddleCenter() };

            int iPage = 0;

            System.Drawing.Rectangle rcHeader = System.Drawing.Rectangle.Empty;
            // The header closure reads iPage when it runs, so each later page gets its own page
            // number. It draws CustomerLogo on the left and the bitmap itself on the right, within
            // a quarter of the client height.
            Action aHeader = () => { rcHeader = HeaderBlock(DocumentWriter, UnitSystem, BitmapManaged, CustomerLogo, BitmapManaged.Bitmap, iPage + 1, FormatTableColumn, PageClientRectangle.Top, PageClientRectangle.Height / 4); };
            aHeader();

            System.Drawing.Rectangle rcFooter = Rectangle.Empty;
            // The footer is drawn from the client bottom upward, also within a quarter of the
            // client height, and always with a signature row.
            Action aFooter = () => { rcFooter = FooterBlock(DocumentWriter, UnitSystem, Colors, Resolution_dpi, true, FormatTableColumn, PageClientRectangle.Bottom, PageClientRectangle.Height / 4); };
            aFooter();

            // Charts fill the space between header and footer, with a 2 * dY gap on each side.
            System.Drawing.Rectangle rcImages = DrawingFormsExtensions.ToRectangle(new System.Drawing.Point(PageClientRectangle.Left, rcHeader.Bottom + 2 * DocumentWriter.dY), new System.Drawing.Point(PageClientRectangle.Right, rcFooter.Top - 2 * DocumentWriter.dY));

            // RowHeight is the caption row height. iYImageOffset reserves the chart block's header
            // row and its following gap.
            int RowHeight = FormatTableColumn.HeightMin.ToIntMax();
            int iYImageOffset = RowHeight + DocumentWriter.dY;

            System.Drawing.Size szImageTarget = rcImages.Size;

            // Total chart count over all selected kinds, using NumberOfImages per kind.
            int nImages = System.Linq.Enumerable.Sum(DocumentImages.ToArray(), dix => NumberOfImages(dix, Colors));
            // First page estimate: the number of selected kinds, not charts, divided by the
            // smaller of the preferred block area and the per-page maximum. For example, four
            // kinds with a 2x2 block give 1. Both this value and nImagesPerPage are recomputed
            // from the final grid below.
            int nPages = PageForceSingle 
                ? 1 
                : ((float)((System.Collections.ArrayList)DocumentImages).Count / (float)DocumentImageBlockSizePreferred.Area().Min(DocumentImagesPerPageMax)).ToIntMax();

            int nImagesPerPage = ((float)nImages / (float)nPages).ToIntMax();
            int xImagesPerRow =DocumentImageBlockSizePreferred.Width;
            int yImagesPerColumn = DocumentImageBlockSizePreferred.Height;

            // The single page grid scales the row maximum by how full the maximum grid would be.
            // For example, 10 charts with 4x5 maxima give a fill factor of 0.5, so 2 per row and
            // 10 / 2 = 5 rows.
            if (PageForceSingle)
            {
                int nImagesAvailable = DocumentImagesPerRowMax * DocumentImagesPerColumnMax;
                float FillFactor = (float)nImages / (float)nImagesAvailable;
                xImagesPerRow = (DocumentImagesPerRowMax * FillFactor).ToIntMax();
                yImagesPerColumn = ((float)nImagesPerPage / (float)xImagesPerRow).ToIntMax();
            }
            else
            {
                // With at least a preferred block's worth of charts, the preferred block is used
                // exactly. For example, 6 charts with 2x2 give 4 per page in a 2x2 grid.
                if (nImages >= DocumentImageBlockSizePreferred.Area() && !DocumentImageBlockSizePreferred.IsEmpty)
                {
                    nImagesPerPage = DocumentImageBlockSizePreferred.Area();
                    xImagesPerRow = DocumentImageBlockSizePreferred.Width;
                    yImagesPerColumn = DocumentImageBlockSizePreferred.Height;
                }
                else
                {
                    // Otherwise one grid side is fixed first: per row when AspectRatio() is at
                    // least 1, and rows otherwise. It comes from the preferred block if set, or
                    // else from the square root of the page count scaled by the max row/column
                    // ratio. The other side is then derived. For example, 2 charts with a
                    // preferred width of 2 give 2 per row and 1 row.
                    nImagesPerPage = nImagesPerPage.Min(DocumentImagesPerPageMax);
                    if (rcImages.AspectRatio() >= 1)
                    {
                        xImagesPerRow = DocumentImageBlockSizePreferred.Width > 0 ? DocumentImageBlockSizePreferred.Width : ((Math.Sqrt(nImagesPerPage) * DocumentImagesPerRowMax / DocumentImagesPerColumnMax).ToIntMax().Max(1)).Min(nImagesPerPage);
                        yImagesPerColumn = ((float)nImagesPerPage / (float)xImagesPerRow).ToIntMax();
                    }
                    else
                    {
                        yImagesPerColumn = DocumentImageBlockSizePreferred.Height > 0 ? DocumentImageBlockSizePreferred.Height : ((Math.Sqrt(nImagesPerPage) * DocumentImagesPerColumnMax / DocumentImagesPerRowMax).ToIntMax().Max(1)).Min(nImagesPerPage);
                        xImagesPerRow = ((float)nImagesPerPage / (float)yImagesPerColumn).ToIntMax();
                    }
                }
                // Both grid sides are kept between 1 and the per-page count, so the cell size
                // divisions below never divide by zero on this path.
                xImagesPerRow = xImagesPerRow.Max(1).Min(nImagesPerPage);
                yImagesPerColumn = yImagesPerColumn.Max(1).Min(nImagesPerPage);
            }

            // Cell height subtracts the header row offset and each row's caption and gap, then
            // adds back one dY because no gap follows the last row. For example, an 800 px area,
            // RowHeight 20, dY 5 and 2 rows give (800 - 25 - 50 + 5) / 2 = 365.
            szImageTarget = new System.Drawing.Size((rcImages.Width - (xImagesPerRow - 1) * DocumentWriter.dX) / xImagesPerRow, (rcImages.Height - iYImageOffset - yImagesPerColumn * (DocumentWriter.dY + RowHeight) + DocumentWriter.dY) / yImagesPerColumn);
            // The per-page count and page count are recomputed from the final grid, so page
            // slicing matches exactly what ImageBlock places.
            nImagesPerPage = yImagesPerColumn * xImagesPerRow;
            nPages = ((float)nImages / (float)nImagesPerPage).ToIntMax();

            // Chart controls are sized from szElement, while ImageBlock always draws into
            // szImageTarget cells. A factor above 1 therefore renders larger content that is drawn
            // into the smaller cell.
            System.Drawing.Size szElement = DocumentImageKeepAspectRatio ? szImageTarget : szImageTarget.Stretch(DocumentImageOriginFactor);

            ColorChannel[] cc = Colors.ToColorChannels();
            // Parallel lists: caption i belongs to image i. The order charts are added here is
            // their order across pages: histograms, isolines, iso map and statistics per channel,
            // surfaces, then profiles.
            List<System.Drawing.Bitmap> lssgImages = new List<System.Drawing.Bitmap>();
            List<string> lssText = new List<string>();

            // Each cluster statistics table is paired with the index of its null placeholder in
            // lssgImages, so the table can later be drawn in that cell.
            List<string[][]> lssgClusterStatistics = new List<string[][]>();
            List<int> lssgClusterStatisticsImageIndex = new List<int>();

            string HeaderImages = "Charts '" + (BitmapManaged.BitmapType.DisplayName().CapitalizeFirst()) + "' map";

            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.Histogram))
            {
                // The cached control is changed in place, so the title suppression and size set
                // here stay on it after Create returns.
                HistogramOfPixelsWinCtrl shoHistogram = HistogramOfPixelsWinCtrl;
                shoHistogram.SizeIteratedFromContentSize(szElement);
                if (SuppressChartTitle) shoHistogram.ShowTitleChart = false;
                if (SuppressChartAxisTitle) shoHistogram.ShowAxisTitle = false;

                // One histogram object is reused. For each channel its filter and the chart colour
                // are switched and reassigned before GetContentBitmap captures the chart.
                Histogram_Bitmap64 hst64 = new Histogram_Bitmap64();
                hst64.Value = BitmapManaged.Bitmap64;

                for (int iCc = 0; iCc < cc.Length; iCc++)
                {
                    hst64.ColorFilter = cc[iCc].ToColor64Filter();
                    shoHistogram.HistogramColor = cc[iCc].ToColor();
                    shoHistogram.Histogram = hst64;

                    lssgImages.Add(shoHistogram.GetContentBitmap());
                    // The Tag records which control type produced each image.
                    lssgImages[lssgImages.Count - 1].Tag = shoHistogram.GetType();

                    lssText.Add("histogram " + cc[iCc].DisplayName().CapitalizeFirst()[0].ToString());
                }
            }

            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.IsoLines))
            {
                BitmapContour2DWinCtrl shoIsoLines = BitmapContour2DWinCtrl;
                shoIsoLines.SizeIteratedFromContentSize(szElement);
                if (SuppressChartTitle) shoIsoLines.UnitNumberContour2DWinCtrl.TitleModeChart = UnitNumberContour2DWinCtrl.TitleModes.None;
                if (SuppressChartAxisTitle) shoIsoLines.UnitNumberContour2DWinCtrl.TitleModeAxis = UnitNumberContour2DWinCtrl.TitleModes.None;
                shoIsoLines.FlipVertically = true;

                shoIsoLines.BitmapManaged = BitmapManaged;
                for (int iCc = 0; iCc < cc.Length; iCc++)
                {
                    shoIsoLines.ColorChannel = cc[iCc];

                    lssgImages.Add(shoIsoLines.GetContentBitmap());
                    lssgImages[lssgImages.Count - 1].Tag = shoIsoLines.GetType();

                    lssText.Add("isolines " + shoIsoLines.ColorChannel.DisplayName().CapitalizeFirst()[0].ToString());
                }
            }
            
            // The iso map control runs when either the map or its cluster statistics are selected.
            // UpdateDataNow runs per channel so the statistics read below belong to the current
            // channel.
            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.IsoMap) || ((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.IsoMapClusterStatistics))
            {
                
                BitmapIsoMapWinCtrl shoIsoMap = BitmapIsoMapWinCtrl;
                shoIsoMap.SizeIteratedFromContentSize(szElement);
                shoIsoMap.FlipVertically = true;
                shoIsoMap.BitmapManaged = BitmapManaged;
                for (int iCc = 0; iCc < cc.Length; iCc++)
                {
                    shoIsoMap.ColorChannel = cc[iCc];
                    shoIsoMap.UpdateDataNow();
                    if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.IsoMap))
                    {
                        lssgImages.Add(shoIsoMap.GetContentBitmap());
                        lssgImages[lssgImages.Count - 1].Tag = shoIsoMap.GetType();

                        lssText.Add("isomap " + shoIsoMap.ColorChannel.DisplayName().CapitalizeFirst()[0].ToString());
                    }
                    if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.IsoMapClusterStatistics))
                    {
                        // The null entry keeps a grid cell free for the statistics table and keeps
                        // captions aligned with images.
                        lssgImages.Add(null);

                        lssgClusterStatistics.Add(shoIsoMap.BitmapManaged_Statistics_Unit);
                        lssgClusterStatisticsImageIndex.Add(lssgImages.Count - 1);
                        lssText.Add("cluster statistics " + shoIsoMap.ColorChannel.DisplayName().CapitalizeFirst()[0].ToString());
                    }
                }
            }
            
            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.Surface3D))
            {
                BitmapSurface3DWinCtrl shoSurface3D = BitmapSurface3DWinCtrl;
                // A missing surface control is reported through ExceptionRequest, but the report
                // continues without surface charts.
                if (shoSurface3D != null)
                {
                    shoSurface3D.SizeIteratedFromContentSize(szElement);
                    shoSurface3D.UpdateChartWhenNotLoaded = true;// to be able to create an image of the surface
                    if (SuppressChartTitle) shoSurface3D.UnitNumberChartWinCtrl.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.None;
                    if (SuppressChartAxisTitle) shoSurface3D.UnitNumberChartWinCtrl.TitleModeAxis = UnitNumberChartWinCtrl.TitleModes.None;
                    shoSurface3D.BitmapManaged = BitmapManaged;

                    for (int iCc = 0; iCc < cc.Length; iCc++)
                    {
                        shoSurface3D.ColorChannel = cc[iCc];

                        lssgImages.Add(shoSurface3D.GetContentBitmap());
                        lssgImages[lssgImages.Count - 1].Tag = shoSurface3D.GetType();

                        lssText.Add("isolines " + shoSurface3D.ColorChannel.DisplayName().CapitalizeFirst()[0].ToString());
                    }
                }
                else ExceptionRequest(GetType().Name + ".Create: '" + BitmapManagedDocumentImages.Surface3D.DisplayName() + "' control object not assigned.");
            }

            BitmapPathProfileWinCtrl shoProfile = null;
            string sCcProfile = String.Empty;
            // One profile control serves all three profile kinds. It plots one colour translation
            // per channel in a single chart, so each profile adds one image, captioned with the
            // concatenated first letters of the channel names.
            if (DocumentImages.ContainsOne(BitmapManagedDocumentImages.ProfileUserDefined, BitmapManagedDocumentImages.ProfileCenterHorizontal, BitmapManagedDocumentImages.ProfileCenterVertical))
            {
                sCcProfile = ClassExtensions.ToColorChannels(Colors).Convert(ccx => ccx.DisplayName().CapitalizeFirst()[0].ToString()).Concat();

                shoProfile = BitmapPathProfileWinCtrl;
                shoProfile.SizeIteratedFromContentSize(szElement);
                BitmapPathProfileWinCtrl shoProfileAlias = shoProfile;
                BitmapColorTranslation[] bmpct;
                shoProfileAlias.BitmapColorTranslations = bmpct = ClassExtensions.ToColorChannels(Colors).Convert(ccx => new BitmapColorTranslationFromColorChannel(ccx));
                if (SuppressChartTitle) shoProfile.UnitNumberChartWinCtrl.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.None;
                if (SuppressChartAxisTitle) shoProfile.UnitNumberChartWinCtrl.TitleModeAxis = UnitNumberChartWinCtrl.TitleModes.None;

                // Only a control without a selector gets a clone of the stored selector, or a new
                // one, so the centred profiles below always have a path to overwrite.
                if (shoProfile.BitmapPathSelector == null)
                    shoProfile.BitmapPathSelector = BitmapPathSelector != null ? BitmapPathSelector.CloneSmart() : new BitmapPathSelector();

                shoProfile.BitmapManagedAssign(BitmapManaged);
            }

            // The user-defined profile always gets a fresh clone of the stored selector and must
            // run before the centred profiles, which overwrite the selector's path.
            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.ProfileUserDefined))
            {
                if (BitmapPathSelector != null) shoProfile.BitmapPathSelector = BitmapPathSelector.CloneSmart();
                shoProfile.UpdateDataNow();

                lssgImages.Add(shoProfile.GetContentBitmap());
                lssgImages[lssgImages.Count - 1].Tag = shoProfile.GetType();

                lssText.Add("user defined profile " + sCcProfile + "(" + shoProfile.BitmapPathSelector.Path.Length + " pts)");
            }

            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.ProfileCenterHorizontal))
            {
                // An open two-point path across the full bitmap width at the centre height. It
                // replaces the control's current path, and the change stays on the cached control.
                shoProfile.BitmapPathSelector.Path = new PolygonF(new System.Drawing.PointF[] { new System.Drawing.PointF(rcBitmap.Left, bmpxSelector.Point.Y), new System.Drawing.PointF(rcBitmap.Right, bmpxSelector.Point.Y) }) { Closed = false };
                shoProfile.UpdateDataNow();

                lssgImages.Add(shoProfile.GetContentBitmap());
                lssgImages[lssgImages.Count - 1].Tag = shoProfile.GetType();

                lssText.Add("horizontal profile " + sCcProfile);
            }

            if (((System.Collections.ArrayList)DocumentImages).Contains(BitmapManagedDocumentImages.ProfileCenterVertical))
            {
                // An open two-point path down the full bitmap height at the centre column,
                // replacing the horizontal path.
                shoProfile.BitmapPathSelector.Path = new PolygonF(new System.Drawing.PointF[] { new System.Drawing.PointF(bmpxSelector.Point.X, rcBitmap.Top), new System.Drawing.PointF(bmpxSelector.Point.X, rcBitmap.Bottom) }) { Closed = false };
                shoProfile.UpdateDataNow();

                lssgImages.Add(shoProfile.GetContentBitmap());
                lssgImages[lssgImages.Count - 1].Tag = shoProfile.GetType();

                lssText.Add("vertical profile " + sCcProfile);
            }

            System.Drawing.Rectangle rcImagesUsed = System.Drawing.Rectangle.Empty;
            // Section takes the current page's slice of images and captions. For example, with 4
            // per page, page 1 gets entries 4 to 7. The closure reads iPage when it runs.
            Action aImageBlock = () => { rcImagesUsed = ImageBlock(DocumentWriter, HeaderImages, lssgImages.ToArray().Section(iPage * nImagesPerPage, nImagesPerPage, false), lssText.ToArray().Section(iPage * nImagesPerPage, nImagesPerPage, false), DocumentImageKeepAspectRatio, xImagesPerRow, szImageTarget.Height, RowHeight, FormatTableColumn, rcImages.Top); };
            aImageBlock();

            // For each statistics table whose placeholder falls on the current page, the table is
            // drawn into that cell. For example, placeholder 5 with 4 per page lands on page 1 as
            // relative index 1, the second cell of the first row.
            Action aImageBlockStatistics = () =>
                {
                    int iImageFirst = iPage * nImagesPerPage;
                    int iImageLast = iImageFirst + nImagesPerPage;
                    for (int i = 0; i < lssgClusterStatisticsImageIndex.Count; i++)
                        if (lssgClusterStatisticsImageIndex[i] >= iImageFirst && lssgClusterStatisticsImageIndex[i] < iImageLast)
                        {
                            TableBlock(DocumentWriter, lssgClusterStatistics[i],
                                                        ImageBlockRectangle(DocumentWriter, HeaderImages, lssgClusterStatisticsImageIndex[i] - iImageFirst, lssText.ToArray().Section(iPage * nImagesPerPage, nImagesPerPage, false), DocumentImageKeepAspectRatio, xImagesPerRow, szImageTarget.Height, RowHeight, FormatTableColumn, rcImages.Top)
                                                        , FormatTableColumn);
                        }
                };
            aImageBlockStatistics();

            // Page 0 is already drawn, so the loop starts at 1. It must use the same iPage
            // variable the closures read. Each page gets a new page, then header, footer, charts
            // and statistics tables in that order.
            for (iPage = 1; iPage < nPages; iPage++)
            {
                DocumentWriter.NewPage(PageSize);
                aHeader();
                aFooter();
                aImageBlock();
                aImageBlockStatistics();
            }

            return true;
        }
    }
}
