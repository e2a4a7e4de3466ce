/*
 * Corrects column-dependent intensity in 48-bit RGB TIFF images, loaded from disk or scanned over
 * TWAIN, using coefficient files from the Lateral_Correction_Coefficients folder. Choosing a
 * coefficient file enables loading. An image from the browse dialog or from the TWAIN
 * AcquiredImage event becomes imageToCorrect and enables Correct and Save. Saving runs
 * parseCoefficientData, then calculateCorrectionCoefficientsForEntireImage to interpolate a gain
 * and offset per column, then applyCorrectionMatrixToImage and DataToObject to build the corrected
 * image. The static correctImageWithLateralCorretionFactor runs the same chain for callers without
 * the UI.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using Basics;
using System.Drawing.Drawing2D;

namespace BasicsWinCtrl
{
  public class LateralCorrectionToolForm : Form
  {
		/// <summary>
		/// Number of anchor blocks a coefficient file must supply; it sizes the coefficient and
		/// anchor arrays and bounds the interpolation in
		/// calculateCorrectionCoefficientsForEntireImage.
		/// </summary>
		private static int numRequiredNodeImages = 7;

		private static int numColorChannels = 3;
		/// <summary>
		/// Folder searched for *.txt coefficient files; the constructor lists it, so it must exist
		/// when the form is created or GetFiles throws.
		/// </summary>
		public static string pathName=AppDomain.CurrentDomain.BaseDirectory + "Lateral_Correction_Coefficients";

		public const int TwainResolutionDefaultDpi = 72;
		public static string TwainResolutionDefaultFileName = "TwainResolutionDefault.txt"; // in ApplicationDirectory

		private BitmapManaged imageToCorrect;
		private static EnumSet<PixelFormat> _pixelFormatAcceptableDefault;
		/// <summary>
		/// Resolution requested from the TWAIN source in ScanImage; starts at 72 dpi on both axes.
		/// </summary>
		private PointF _twainResolutionDpi = new PointF(TwainResolutionDefaultDpi, TwainResolutionDefaultDpi);
		private ImageInfo.LightPathModes _twainLightPath = ImageInfo.LightPathModes.Transmissive;
		private bool _twainAutoRotate = false;
		private bool Loaded_ = true;
		private static string ApplicationDirectory_;

	private bool _selectSourceOnFailure = true;

		public LateralCorrectionToolForm() {
			InitializeComponent();

			DirectoryInfo d = new DirectoryInfo(pathName);
			FileInfo[] Files = d.GetFiles("*.txt");

			// Name, not ToString(): on Mono ToString() gives the full path (.NET Framework: the name).
			for(int i=0;i<Files.Length;i++) {
				// Each file is listed without its extension, and correctSaveButton_Click appends
				// .txt again to rebuild the path; Replace removes every occurrence of .txt in the
				// name, not only the trailing one.
				scannersListBox.Items.Add(Files[i].Name.Replace(".txt",""));
			}

			// Assigned on every instance although the field is static; PixelFormatAcceptable
			// clones it rather than adding to it.
			_pixelFormatAcceptableDefault = new EnumSet<PixelFormat>(
				PixelFormat.Format48bppRgb,
				PixelFormat.Format1bppIndexed,
				PixelFormat.Format64bppArgb
			);
		}

		private void browseImageButton_Click(object sender, EventArgs e) {
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Title = "Open Image";
				dialog.Filter = "Image files (*.tiff, *.tif) | *.tiff; *.tif";
				if (dialog.ShowDialog() == DialogResult.OK) {
					// The loaded file becomes the image that Correct and Save processes; that
					// button stays disabled until an image exists.
					imageToCorrect = BitmapManaged.New(dialog.FileName,"imageToCorrect");

					previewImageBox.Image = imageToCorrect.Bitmap;
					correctSaveButton.Enabled = true;
				}
			}
		}

		private void scanImageButton_Click(object sender, EventArgs e) {
			ScanImage();
		}

		/// <summary>
		/// Loading and scanning are only enabled once a coefficient file is chosen, so the save
		/// handler can use the selected index.
		/// </summary>
		private void scannerCorrectionCoefficientsListBox_SelectedIndexChanged(object sender, EventArgs e) {
			browseImageButton.Enabled = true;
			scanImageButton.Enabled = true;
		}

		private void correctSaveButton_Click(object sender, EventArgs e) {
			try
			{
				// Rebuilds the file path from the selected entry with a backslash separator; the
				// image's size and horizontal DPI are then stored so a resolution mismatch can
				// rescale the anchors.
				String pathOfCorrectionData =pathName+ "\\" +scannersListBox.Items[scannersListBox.SelectedIndex]+".txt";
				// parseCoefficientData returns null on a read or parse error; the next assignment
				// then throws and the catch below reports it.
				CorrectionInfoBundle coefficientData = parseCoefficientData(pathOfCorrectionData);
				coefficientData.widthOfImageTobeCorrected= imageToCorrect.Width;
				coefficientData.heightOfImageTobeCorrected= imageToCorrect.Height;
				coefficientData.imageDPI = imageToCorrect.Resolution.X.ToInt();
				CorrectionCoefficients[,] correctionCoefficients = calculateCorrectionCoefficientsForEntireImage(coefficientData);
				BitmapManaged correctedBitmapManaged = applyCorrectionMatrixToImage(imageToCorrect, correctionCoefficients);

				System.IO.Stream myStream;
				SaveFileDialog saveDialog = new SaveFileDialog();
				saveDialog.Filter = "Tif Image (.tif)|*.tif|Tiff Image (.tiff)|*.tiff";

				bool fileSavedRight=false;
				if (saveDialog.ShowDialog() == DialogResult.OK)
				{
					// The chosen file is opened and closed once to confirm it can be created
					// before BitmapToFile writes the image under that name.
					if ((myStream = saveDialog.OpenFile()) != null)
					{
						fileSavedRight=true;
						myStream.Close();
					}
				}
				if (fileSavedRight) {
					correctedBitmapManaged.BitmapToFile(saveDialog.FileName);
					MessageBox.Show("Corrected and Saved!\n ", "Lateral Correction", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
				}
			} catch (Exception ex) {
				// Any failure in parsing, interpolation, conversion or saving ends here, with the
				// full exception text shown.
				MessageBox.Show("Something went wrong:\n "+ex.ToString(), "Lateral Correction", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Turns the interleaved sample matrix from applyCorrectionMatrixToImage (first index
		/// x*3+channel, second index row) into a 48-bit RGB image assigned into bitmapManaged.
		/// Returns true on success; any exception is swallowed and yields false, which the caller
		/// turns into an exception.
		/// </summary>
		private static bool DataToObject(BitmapManaged bitmapManaged, double[,] imgInfo) {
			try {
				int rowCount = imgInfo.GetLength(0);
				int colCount = imgInfo.GetLength(1);
				float[][] levels = new float[rowCount][];
				for (int r = 0; r < rowCount; r++) {
					// Row 0 gets one extra trailing element set to 0, and the min/max scan below
					// includes it, so min is never above 0 and max never below 0.
					if (r == 0) {
						levels[0] = new float[colCount+1];
						levels[0][colCount] = (float)0;
					} else {
						levels[r] = new float[colCount];
					}
					for (int c = 0; c < colCount; c++) {
						levels[r][c] = (float)imgInfo[r, c];
					}
				}
				if (levels != null) {
					IBitmapF bitmapF = null;
					// Falls back to the default resolution when the source image's resolution is
					// not regular and non-empty.
					bitmapF = new BitmapFloatRGB(levels.ToColumnRowSwap(0F), bitmapManaged.Resolution.IsRegularAndNonEmpty() ? bitmapManaged.Resolution : BitmapManaged.ResolutionDpiDefault);


					Size size = bitmapF.Size;
					PointF resolution = bitmapF.Resolution;
					ImageInfo imageInfo = null;
					ArrayOfAnyType<ColorChannel, IRangeScalar> imageRange = null;
					// One overall min and max across every channel and pixel give a single range
					// shared by R, G and B.
					float min = float.MaxValue, max = float.MinValue;
					for (int row = 0; row < levels.Length; row++) {
						min = Math.Min(min, levels[row].Min());
						max = Math.Max(max, levels[row].Max());
					}
					IRangeScalar rangeM = new RangeScalar(min, max);
					if (imageInfo == null) {
						imageInfo = new ImageInfo(size, PixelFormat.Format48bppRgb, resolution);
						imageInfo.Range = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
						imageInfo.Range[ColorChannel.R] = rangeM;
						imageInfo.Range[ColorChannel.G] = rangeM;
						imageInfo.Range[ColorChannel.B] = rangeM;
					}
					if (imageRange == null) {
						imageRange = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
						imageRange[ColorChannel.R] = rangeM;
						imageRange[ColorChannel.G] = rangeM;
						imageRange[ColorChannel.B] = rangeM;
					}
					IRangeScalar range0to1 = new RangeScalar(0, 1);
					imageInfo.Range[ColorChannel.R] = range0to1;
					imageInfo.Range[ColorChannel.G] = range0to1;
					imageInfo.Range[ColorChannel.B] = range0to1;
					// For each channel with a color-channel unit, maps the 0..1 info range back
					// onto rangeM: with Min 0 and Width 1, fContract equals rangeM.Width and
					// imageRange becomes [rangeM.Min, rangeM.Min + rangeM.Width], e.g. min 0 and
					// max 60000 give fContract 60000 and range [0, 60000].
					imageInfo.UnitId.ToIndexArray().Iterate(delegate (ColorChannel ccx) {
						if (UnitId.ColorChannel.SameAs(imageInfo.UnitId[ccx])) {
							double fContract = rangeM.Width / imageInfo.Range[ccx].Width;
							imageRange[ccx] = new RangeScalar(rangeM.Min - imageInfo.Range[ccx].Min * fContract, rangeM.Min + (1 - imageInfo.Range[ccx].Min) * fContract);
							imageInfo.Range[ccx] = RangeScalar.Zero2One;
						}
					});
					// imageRange is passed as the source range when the float data is converted to
					// 48-bit samples.
					IBitmap64 bitmap64 = bitmapF.ToBitmap48RGB(imageRange);
					BitmapManaged bitmapManaged2 = BitmapManaged.New(bitmap64.Size, bitmap64.Resolution);
					bitmapManaged2.Bitmap64 = bitmap64;
					bitmapManaged2.ImageContext.ImageInfo = imageInfo;
					// The result is assigned into the caller's object, so returnImage in
					// applyCorrectionMatrixToImage receives the corrected pixels.
					bitmapManaged.AssignFrom(bitmapManaged2);

					return true;
				}
				return false;
			} catch (Exception) {
			}
			return false;
		}


		/// <summary>
		/// Reads a tab-separated coefficient file: an [Info] line (height, width and an optional
		/// DPI that defaults to 72 when absent or unparsable), then blocks of four lines, an
		/// [Anchor] column and [R], [G], [B] lines each holding a then b. Returns null on any read
		/// or parse error, including a line with an unknown first token, which leaves channelIndex
		/// at -1.
		/// </summary>
		private static CorrectionInfoBundle parseCoefficientData(String pathOfCorrectionData) {
			CorrectionInfoBundle b = new CorrectionInfoBundle();
			b.coefficients = new CorrectionCoefficients[numRequiredNodeImages, numColorChannels];
			b.anchorPoints = new int[numRequiredNodeImages];

			b.heightOfImage = 0;
			b.widthOfImage = 0;
			b.correctionDPI = TwainResolutionDefaultDpi;
			b.imageDPI = TwainResolutionDefaultDpi;
			try {
				System.IO.StreamReader readFile = System.IO.File.OpenText(pathOfCorrectionData);
				String s;
				int lineCheck = -1;//each block has 4 lines 

				while ((s = readFile.ReadLine()) != null) {
					string[] tokens = s.Split('\t');
					if (tokens[0].Equals("[Anchor]")) {
						b.anchorPoints[lineCheck / 4] = int.Parse(tokens[1]);
					} else if (tokens[0].Equals("[Info]")) {
						b.heightOfImage = int.Parse(tokens[1]);
						b.widthOfImage = int.Parse(tokens[2]);
						try {
							b.correctionDPI = int.Parse(tokens[3]);
						} catch {
							b.correctionDPI = TwainResolutionDefaultDpi;
						}
					} else {
						int channelIndex = -1;
						if (tokens[0].Equals("[R]")) {channelIndex = 0; } else if (tokens[0].Equals("[G]")) {channelIndex = 1; } else if (tokens[0].Equals("[B]")) {channelIndex = 2; }
						b.coefficients[lineCheck / 4,channelIndex] = new CorrectionCoefficients();
						b.coefficients[lineCheck / 4,channelIndex].a = double.Parse(tokens[1]);
						b.coefficients[lineCheck / 4,channelIndex].b = double.Parse(tokens[2]);

					}
					lineCheck++;
				}
			} catch {
				return null;
			}
			return b;
		}

		/// <summary>
		/// Builds one gain/offset pair per image column and channel by piecewise linear
		/// interpolation between anchor columns, adding the current segment's slope to the previous
		/// column's value. Before the first anchor the first slope is extrapolated back to column
		/// 0, and past the last anchor the last slope continues to the right edge. Anchors must be
		/// strictly increasing; equal neighbours give an infinite or NaN slope.
		/// </summary>
		private static CorrectionCoefficients[,] calculateCorrectionCoefficientsForEntireImage(CorrectionInfoBundle infoBundle) {
			CorrectionCoefficients[,] coefficients = infoBundle.coefficients;
			int[] anchorPoints = infoBundle.anchorPoints;
			int heightOfImage = infoBundle.heightOfImage;
			int widthOfImage = infoBundle.widthOfImage;
			int maximumIndex = 1;//in initial state, first and second anchor points are used 

			// When the image DPI differs from the DPI the coefficients were measured at, each
			// anchor column is scaled by imageDPI/correctionDPI and rounded, e.g. anchor 100 at 72
			// dpi becomes 200 for a 144 dpi image; the bundle's anchor array is changed in place.
			if (infoBundle.imageDPI != infoBundle.correctionDPI) {
				MessageBox.Show("Correction factor has been adjusted for " + infoBundle.imageDPI.ToString() + "dpi, because your lateral correction factor was calculated using " + infoBundle.correctionDPI.ToString() + "dpi images.", "Lateral Correction", MessageBoxButtons.OK, MessageBoxIcon.Information);
				for(int i=0;i<anchorPoints.Length;i++) {
					anchorPoints[i] = (int)Math.Round(infoBundle.imageDPI * anchorPoints[i] / (double)infoBundle.correctionDPI);
				}
				// Only in this branch does the matrix width come from the image; otherwise it is
				// the [Info] width from the file, which applyCorrectionMatrixToImage needs to be
				// at least the image width.
				heightOfImage = infoBundle.heightOfImageTobeCorrected;
				widthOfImage = infoBundle.widthOfImageTobeCorrected;
			}

			CorrectionCoefficients[,] returnMatrix = new CorrectionCoefficients[widthOfImage, numColorChannels];//assemble a matrix for each x value in the image, write these equations for every pixel
			double deltaA1 = 0;//difference between a1 and a2 coefficients
			double deltaA2 = 0;
			double deltaA3 = 0;
			double deltaB1 = 0;
			double deltaB2 = 0;
			double deltaB3 = 0;

			// Per-column slope of each a and b between anchors 0 and 1.
			deltaA1 = (coefficients[maximumIndex, 0].a - coefficients[maximumIndex - 1, 0].a) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);
			deltaA2 = (coefficients[maximumIndex, 1].a - coefficients[maximumIndex - 1, 1].a) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);
			deltaA3 = (coefficients[maximumIndex, 2].a - coefficients[maximumIndex - 1, 2].a) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);
			deltaB1 = (coefficients[maximumIndex, 0].b - coefficients[maximumIndex - 1, 0].b) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);
			deltaB2 = (coefficients[maximumIndex, 1].b - coefficients[maximumIndex - 1, 1].b) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);
			deltaB3 = (coefficients[maximumIndex, 2].b - coefficients[maximumIndex - 1, 2].b) / (anchorPoints[maximumIndex] - anchorPoints[maximumIndex - 1]);

			returnMatrix[0, 0] = new CorrectionCoefficients();
			returnMatrix[0, 1] = new CorrectionCoefficients();
			returnMatrix[0, 2] = new CorrectionCoefficients();
			// Column 0 starts at anchor 0's value minus slope times its column; e.g. anchors 10
			// and 20 with a = 1.0 and 2.0 give slope 0.1 and column 0 a = 0.0, reaching 1.0 at
			// column 10 and 2.0 at column 20.
			returnMatrix[0, 0].a = coefficients[0, 0].a - deltaA1 * anchorPoints[0];//initial a1 color
			returnMatrix[0, 1].a = coefficients[0, 1].a - deltaA2 * anchorPoints[0];//a2 color
			returnMatrix[0, 2].a = coefficients[0, 2].a - deltaA3 * anchorPoints[0];//a3 color
			returnMatrix[0, 0].b = coefficients[0, 0].b - deltaB1 * anchorPoints[0];//b1 color
			returnMatrix[0, 1].b = coefficients[0, 1].b - deltaB2 * anchorPoints[0];//b2 color
			returnMatrix[0, 2].b = coefficients[0, 2].b - deltaB3 * anchorPoints[0];//b3 color


			for (int i = 1; i < widthOfImage; i++) {
				// The slope switches only when i lands exactly on the current upper anchor, so an
				// anchor at 0 or at or beyond widthOfImage is never passed and the segments after
				// it are not used.
				if (i == anchorPoints[maximumIndex] && maximumIndex < numRequiredNodeImages - 1) {//if we pass an anchor and there is another anchor point available
					deltaA1 = (coefficients[maximumIndex + 1, 0].a - coefficients[maximumIndex, 0].a) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					deltaA2 = (coefficients[maximumIndex + 1, 1].a - coefficients[maximumIndex, 1].a) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					deltaA3 = (coefficients[maximumIndex + 1, 2].a - coefficients[maximumIndex, 2].a) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					deltaB1 = (coefficients[maximumIndex + 1, 0].b - coefficients[maximumIndex, 0].b) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					deltaB2 = (coefficients[maximumIndex + 1, 1].b - coefficients[maximumIndex, 1].b) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					deltaB3 = (coefficients[maximumIndex + 1, 2].b - coefficients[maximumIndex, 2].b) / (anchorPoints[maximumIndex + 1] - anchorPoints[maximumIndex]);
					maximumIndex++;//update the maximum index , we are going to use the current and next anchor points from now on
				}
				//assemble the rest
				returnMatrix[i, 0] = new CorrectionCoefficients();
				returnMatrix[i, 1] = new CorrectionCoefficients();
				returnMatrix[i, 2] = new CorrectionCoefficients();
				returnMatrix[i, 0].a = returnMatrix[i - 1, 0].a + deltaA1;//initial a1 color
				returnMatrix[i, 1].a = returnMatrix[i - 1, 1].a + deltaA2;//a2 color
				returnMatrix[i, 2].a = returnMatrix[i - 1, 2].a + deltaA3;//a3 color
				returnMatrix[i, 0].b = returnMatrix[i - 1, 0].b + deltaB1;//b1 color
				returnMatrix[i, 1].b = returnMatrix[i - 1, 1].b + deltaB2;//b2 color
				returnMatrix[i, 2].b = returnMatrix[i - 1, 2].b + deltaB3;//b3 color
			}

			return returnMatrix;
		}
		/// <summary>
		/// Applies output = b * input + a per pixel and channel with that column's coefficients,
		/// capping results only above at 65535, and stores them interleaved at [x*3 + channel, row]
		/// for DataToObject.
		/// </summary>
		private static BitmapManaged applyCorrectionMatrixToImage(BitmapManaged originalImage, CorrectionCoefficients[,] correctionMatrix) {

			int Height = originalImage.Height;
			int Width = originalImage.Width;
			IBitmap64 originalImageBitmap48 = originalImage.Bitmap64Get(new Rectangle(0,0,Width, Height));
			BitmapManaged returnImage = BitmapManaged.New();
			// returnImage is filled from the original by CopyFrom and then overwritten by
			// DataToObject.
			returnImage.CopyFrom(originalImage);
			double[,] dataToConvert = new double[(Width) * 3, Height];
			Rectangle impRect=new Rectangle(0,0,Width,Height);
			for (int i = 0; i < Height; i++) {
				for (int j = 0; j < Width; j++) {
					int[] rgb = originalImageBitmap48[new Point(j, i)].ToArray(ColorsRGB.RGB);
					for (int k = 0; k < 3; k++) {
						double set = correctionMatrix[j, k].b * rgb[k] + correctionMatrix[j, k].a;
						dataToConvert[(j) * 3 + k, i] = set > 65535 ? 65535 : set;
					}
				}
			}
			if (!DataToObject(returnImage, dataToConvert)) {
				throw new Exception("Couldn't convert data to image.");
			}
			return returnImage;
		}

		/// <summary>
		/// Runs the same chain as Correct and Save for callers outside the form; correctionFactor
		/// is a file name in pathName without .txt. Any failure, including a missing file, returns
		/// the input image.
		/// </summary>
		public static BitmapManaged correctImageWithLateralCorretionFactor(BitmapManaged image, string correctionFactor) {
			try {
			String pathOfCorrectionData =pathName+ "\\" +correctionFactor+".txt";
			CorrectionInfoBundle coefficientData = parseCoefficientData(pathOfCorrectionData);
			coefficientData.heightOfImageTobeCorrected= image.Height;
			coefficientData.widthOfImageTobeCorrected= image.Width;
				coefficientData.imageDPI = image.Resolution.X.ToInt();
			CorrectionCoefficients[,] correctionCoefficients = calculateCorrectionCoefficientsForEntireImage(coefficientData);
				return applyCorrectionMatrixToImage(image, correctionCoefficients);
			}catch {
				return image;
			}
		}

		/// <summary>
		/// Requests a 48-bit RGB transmissive scan at _twainResolutionDpi and starts acquisition;
		/// the image arrives through Twain_AcquiredImage. If the source cannot be opened the source
		/// selection dialog is shown instead, and any exception is swallowed.
		/// </summary>
		private void ScanImage() {
			// Repaints the form before the TWAIN source takes over.
			Update();
			ITwain twain = Twain;
			try {
				twain.ImageInfoTarget = new ImageInfo {
					PixelFormat = PixelFormat.Format48bppRgb,
					Resolution = _twainResolutionDpi,
					LightPathMode = _twainLightPath
				};
				// AutoRotate is only set when the device does not detect rotation itself.
				if (!twain.DetectDeviceAutoRotate) {
				    twain.AutoRotate = _twainAutoRotate;
				}
				    if (twain.OpenSource()) {
						twain.Acquire();
				    } else if (_selectSourceOnFailure) {
						twain.SelectSourceDialog();
				    }
			} catch {
			}
		}

		/// <summary>
		/// The getter defaults lazily to the executable's folder, taken from the first command-line
		/// argument. The setter creates a missing directory and keeps the old value if that fails;
		/// null clears the cache so the next get recomputes it.
		/// </summary>
		public static string ApplicationDirectory {
			get {
				if (ApplicationDirectory_ == null)
					ApplicationDirectory_ = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
				return ApplicationDirectory_;
			}
			set {
				if (value != null) {
					if (!Directory.Exists(value)) {
						try {
							Directory.CreateDirectory(value);
						} catch {
							return;
						}
					}
				}
				ApplicationDirectory_ = value;
			}
		}

		private static int[] _twainResolutionDefaultDpiPreDefDefault = new int[] { 36, 48, 60, 72, 96, 144, 192 };
		/// <summary>
		/// Reads extra DPI choices from TwainResolutionDefault.txt in ApplicationDirectory, split
		/// on commas, tabs, newlines, dashes or semicolons into at most 100 parts; non-integers are
		/// dropped, missing built-in values are added and the list is sorted ascending. A missing
		/// file or any error returns the built-in list.
		/// </summary>
		public static int[] TwainResolutionDefaultDpiPreDef {
			get {
				string fileName = Path.Combine(ApplicationDirectory, TwainResolutionDefaultFileName);
				if (File.Exists(fileName)) {
					try {
						return File.ReadAllText(fileName).Split(new string[] { ",", "\t", Environment.NewLine, "\n", "-", ";" }, 100, StringSplitOptions.RemoveEmptyEntries)
							.Collect<string, int>(delegate (string sx) { return int.TryParse(sx, out int rx) ? new int[] { rx } : new int[] { }; })
							.AddIfNotExists(_twainResolutionDefaultDpiPreDefDefault)
							.Sort((i1X, i2X) => i1X.CompareTo(i2X));
					} catch {
					}
				}
				return _twainResolutionDefaultDpiPreDefDefault;
			}
		}
		public bool Loaded => Loaded_;

		/// <summary>
		/// Clones the static default so the optional formats added here never accumulate in it;
		/// Twain_AcquireStarting cancels any transfer whose format is not in the result.
		/// </summary>
		public EnumSet<PixelFormat> PixelFormatAcceptable {
			get {
				EnumSet<PixelFormat> result = _pixelFormatAcceptableDefault.Clone();
				if (BitmapManaged.PixelFormatLoadable_16bppGray) result.Add(PixelFormat.Format16bppGrayScale);
				if (BitmapManaged.PixelFormatLoadable_24bppRgb) {
					result.Add(PixelFormat.Format24bppRgb);
					result.Add(PixelFormat.Format32bppRgb);
					result.Add(PixelFormat.Format32bppArgb);
				}
				return result;
			}
		}

		private ITwain _twain;
		/// <summary>
		/// Created lazily from TwainAcquisitionWinCtrl.TwainType on first access when Loaded is
		/// true; a failed instantiation leaves it null and is retried on the next access.
		/// </summary>
		public ITwain Twain {
			get {
				if (_twain == null) {
					if (Loaded && TwainAcquisitionWinCtrl.TwainType != null) {
						try {
							Twain = RecurType.Instantiate(TwainAcquisitionWinCtrl.TwainType) as ITwain;
						} catch {
						}
					}
				}
				return _twain;
			}
			// Unhooks and unregisters the previous instance before hooking the new one, so a
			// replaced instance stops raising events into this form.
			private set {
				if (_twain != null) {
					TwainConfigurationManager.Remove(_twain);
					_twain.AcquireCancelled -= Twain_AcquireCancelled;
					_twain.AcquireStarting -= Twain_AcquireStarting;
					_twain.AcquiredImage -= Twain_AcquiredImage;
					_twain.AcquireFinished -= Twain_AcquireFinished;
				}
				_twain = value;
				if (_twain != null) {
					_twain.AutoRotate = _twainAutoRotate;
					TwainConfigurationManager.Add(_twain);
					_twain.AcquireCancelled += Twain_AcquireCancelled;
					_twain.AcquireStarting += Twain_AcquireStarting;
					_twain.AcquiredImage += Twain_AcquiredImage;
					_twain.AcquireFinished += Twain_AcquireFinished;
				}
			}
		}

		private bool TwainIsBusy {
			get {
				return Twain != null ? Twain.IsBusy : false;
			}
		}

		/// <summary>
		/// Cancellation and completion both close the source that ScanImage opened.
		/// </summary>
		private void Twain_AcquireCancelled(object sender, EventArgs e) {
			Twain.CloseSource();
		}

		private void Twain_AcquireStarting(object sender, CancelTransferEventArgs e) {
			if (!PixelFormatAcceptable.Contains(e.ImageInfo.PixelFormat)) {
				e.Cancel = true;
			}
		}

		private void Twain_AcquireFinished(object sender, EventArgs e) {
			Twain.CloseSource();
		}

		/// <summary>
		/// A scanned image takes the same role as a browsed file: it becomes imageToCorrect, is
		/// previewed and enables Correct and Save.
		/// </summary>
		private void Twain_AcquiredImage(object sender, ImageTransferEventArgs e) {
			imageToCorrect = BitmapManaged.New("imageToCorrect");
			imageToCorrect.AssignFrom(e.BitmapManaged);

			previewImageBox.Image = imageToCorrect.Bitmap;
			correctSaveButton.Enabled = true;
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LateralCorrectionToolForm));
			this.browseImageButton = new System.Windows.Forms.Button();
			this.scanImageButton = new System.Windows.Forms.Button();
			this.scannersListBox = new System.Windows.Forms.ComboBox();
			this.correctSaveButton = new System.Windows.Forms.Button();
			this.previewImageBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.previewImageBox)).BeginInit();
			this.SuspendLayout();
			// 
			// browseImageButton
			// 
			this.browseImageButton.Enabled = false;
			this.browseImageButton.Location = new System.Drawing.Point(43, 121);
			this.browseImageButton.Name = "browseImageButton";
			this.browseImageButton.Size = new System.Drawing.Size(106, 66);
			this.browseImageButton.TabIndex = 0;
			this.browseImageButton.Text = "Browse Image";
			this.browseImageButton.UseVisualStyleBackColor = true;
			this.browseImageButton.Click += new System.EventHandler(this.browseImageButton_Click);
			// 
			// scanImageButton
			// 
			this.scanImageButton.Enabled = false;
			this.scanImageButton.Location = new System.Drawing.Point(43, 236);
			this.scanImageButton.Name = "scanImageButton";
			this.scanImageButton.Size = new System.Drawing.Size(106, 66);
			this.scanImageButton.TabIndex = 1;
			this.scanImageButton.Text = "Scan";
			this.scanImageButton.UseVisualStyleBackColor = true;
			this.scanImageButton.Click += new System.EventHandler(this.scanImageButton_Click);
			// 
			// scannersListBox
			// 
			this.scannersListBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.scannersListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.scannersListBox.FormattingEnabled = true;
			this.scannersListBox.Location = new System.Drawing.Point(234, 30);
			this.scannersListBox.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
			this.scannersListBox.MaxDropDownItems = 25;
			this.scannersListBox.MaxLength = 500;
			this.scannersListBox.Name = "scannersListBox";
			this.scannersListBox.Size = new System.Drawing.Size(205, 28);
			this.scannersListBox.TabIndex = 2;
			this.scannersListBox.SelectedIndexChanged += new System.EventHandler(this.scannerCorrectionCoefficientsListBox_SelectedIndexChanged);
			// 
			// correctSaveButton
			// 
			this.correctSaveButton.Enabled = false;
			this.correctSaveButton.Location = new System.Drawing.Point(137, 372);
			this.correctSaveButton.Name = "correctSaveButton";
			this.correctSaveButton.Size = new System.Drawing.Size(212, 55);
			this.correctSaveButton.TabIndex = 3;
			this.correctSaveButton.Text = "Correct and Save";
			this.correctSaveButton.UseVisualStyleBackColor = true;
			this.correctSaveButton.Click += new System.EventHandler(this.correctSaveButton_Click);
			// 
			// previewImageBox
			// 
			this.previewImageBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.previewImageBox.Location = new System.Drawing.Point(196, 90);
			this.previewImageBox.Name = "previewImageBox";
			this.previewImageBox.Size = new System.Drawing.Size(268, 258);
			this.previewImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.previewImageBox.TabIndex = 4;
			this.previewImageBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 37);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(211, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Select a Scanner Latreal Correction Factor:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(193, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(122, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Selected Image Preview";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(84, 204);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(23, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "OR";
			// 
			// LateralCorrectionToolForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(227)))), ((int)(((byte)(237)))));
			this.ClientSize = new System.Drawing.Size(484, 439);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.previewImageBox);
			this.Controls.Add(this.correctSaveButton);
			this.Controls.Add(this.scannersListBox);
			this.Controls.Add(this.scanImageButton);
			this.Controls.Add(this.browseImageButton);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "LateralCorrectionToolForm";
			this.Text = "Lateral Correction Tool";
			((System.ComponentModel.ISupportInitialize)(this.previewImageBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button browseImageButton;
		private System.Windows.Forms.Button scanImageButton;
		private System.Windows.Forms.ComboBox scannersListBox;
		private System.Windows.Forms.Button correctSaveButton;
		private System.Windows.Forms.PictureBox previewImageBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
	}

	/// <summary>
	/// Gain b and offset a for one column and channel, applied as b * input + a.
	/// </summary>
	public class CorrectionCoefficients {
		public double a { get; set; }
		public double b { get; set; }

		public CorrectionCoefficients() {
		}
	}

	/// <summary>
	/// Holds what parseCoefficientData reads plus the target image's size and DPI: coefficients is
	/// indexed [anchor block, channel R/G/B], anchorPoints holds one column per block,
	/// heightOfImage and widthOfImage come from the [Info] line, and the ToBeCorrected fields come
	/// from the image.
	/// </summary>
	public class CorrectionInfoBundle {
		public CorrectionCoefficients[,] coefficients;
		public int[] anchorPoints;
		public int heightOfImage;
		public int widthOfImage;
		public int correctionDPI;
		public int imageDPI;
		public int heightOfImageTobeCorrected;
		public int widthOfImageTobeCorrected;
		public CorrectionInfoBundle() { }
	}


}
