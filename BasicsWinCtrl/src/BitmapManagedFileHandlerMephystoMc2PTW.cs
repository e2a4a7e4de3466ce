using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;


// Mephysto mc2 (PTW) 2-D array measurement, read only

namespace BasicsWinCtrl
{
    /// <summary>
    /// Reads the 2-D measurements of a PTW array written by Mephysto mc2 in its mcc text format
    /// (the format UnitNumberProfileFileHandlerMephystoMcc writes for profiles): each scan
    /// (BEGIN_SCAN .. END_SCAN) is one image row at the off-axis position SCAN_OFFAXIS_CROSSPLANE,
    /// its data lines (BEGIN_DATA .. END_DATA) hold the in-plane position and the value. Positions
    /// are in cm. The values are spread to 0..1; their range and unit (MEAS_UNIT) go to the image
    /// info.
    /// </summary>
    [DisplayName("Mephysto mc2 PTW array - MCC")]
    [FileExtension("mcc")]
    [FileHandlerWriterNotImplemented]
    public class BitmapManagedFileHandlerMephystoMc2PTW : IFileHandler<BitmapManaged>
    {

        // Members

        private const string Ext = ".mcc";

        private const string Key_Scan_Start = "BEGIN_SCAN";
        private const string Key_Scan_End = "END_SCAN";
        private const string Key_Data_Start = "BEGIN_DATA";
        private const string Key_Data_End = "END_DATA";
        private const string Key_Data_Unit = "MEAS_UNIT";
        private const string Key_Row_Position = "SCAN_OFFAXIS_CROSSPLANE";
        private const string Key_Data_Unit_NotAssigned = "A.U.";


        // Properties

        public IPathManager PathManager
        {
            get { return FileDialogs.PathManagerBitmap; }
        }

        public FileReader<BitmapManaged> Reader
        {
            get { return new FileReader<BitmapManaged>(Read); }
        }

        public FileWriter<BitmapManaged> Writer
        {
            get { return null; }
        }


        // Methods

        public BitmapManaged Read(string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            // Row position (cm) -> (column position (cm) -> value)
            SortedDictionary<double, SortedDictionary<double, double>> Rows = new SortedDictionary<double, SortedDictionary<double, double>>();
            string Unit = null;
            double RowPosition = 0;
            SortedDictionary<double, double> Row = null;
            bool InData = false;

            foreach (string lx in File.ReadAllLines(FileName))
            {
                string line = lx.Trim();
                if (line.Length == 0) continue;

                if (line.StartsWith(Key_Scan_End)) { Row = null; InData = false; continue; }
                if (line.StartsWith(Key_Data_Start)) { InData = true; continue; }
                if (line.StartsWith(Key_Data_End)) { InData = false; continue; }
                if (line.StartsWith(Key_Scan_Start) && !line.StartsWith(Key_Scan_Start + "_")) { RowPosition = 0; Row = new SortedDictionary<double, double>(); continue; }

                if (InData)
                {
                    if (Row == null) continue;
                    string[] cells = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    double x, v;
                    if (cells.Length < 2 || !double.TryParse(cells[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !double.TryParse(cells[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) continue;
                    Row[x] = v;
                    // The row is filed under its position once its first value is read, so the
                    // position key may stand anywhere in the scan header.
                    if (!Rows.ContainsKey(RowPosition)) Rows[RowPosition] = Row;
                    continue;
                }

                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string key = line.Substring(0, eq).Trim();
                string val = line.Substring(eq + 1).Trim();
                if (key == Key_Data_Unit) Unit = val;
                else if (key == Key_Row_Position && Row != null)
                    double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out RowPosition);
            }

            if (Rows.Count == 0) throw new Exception(GetType().DisplayName() + ".Read: No scan data found in '" + FileName + "'.");

            double[] ys = Rows.Keys.ToArray();
            double[] xs = Rows.Values.SelectMany(rx => rx.Keys).Distinct().OrderBy(x => x).ToArray();

            // Grid spacing (cm) from the smallest step; one pixel per grid position.
            PointF Resolution = new PointF(ResolutionOf(xs), ResolutionOf(ys));

            double Min = Rows.Values.SelectMany(rx => rx.Values).Min();
            double Max = Rows.Values.SelectMany(rx => rx.Values).Max();
            double Width = Max - Min;

            // Rows are stored with the largest position first, so the image shows the array as
            // seen from the beam; positions without a measurement stay 0.
            float[][] ImageData = new float[ys.Length][];
            for (int yx = 0; yx < ys.Length; yx++)
            {
                var r = Rows[ys[ys.Length - 1 - yx]];
                ImageData[yx] = new float[xs.Length];
                for (int xx = 0; xx < xs.Length; xx++)
                {
                    double v;
                    if (r.TryGetValue(xs[xx], out v)) ImageData[yx][xx] = Width != 0 ? (float)((v - Min) / Width) : 0f;
                }
            }

            IBitmapFGray GrayBitmap = new BitmapFloatGray(ImageData, Resolution, false);
            BitmapManaged bm = BitmapManaged.New(GrayBitmap.Size, GrayBitmap.Resolution);
            bm.BitmapF = new BitmapFloatARGB(GrayBitmap);
            bm.Name = Path.GetFileNameWithoutExtension(FileName);
            bm.Uri = new Uri(Path.GetFullPath(FileName));
            bm.BitmapType = BitmapTypes.Plan;

            IUnitId UnitId = Basics.UnitId.ColorChannel;
            IRangeScalar Range = new RangeScalar(Min, Max);
            IUnitCast uc = UnitCastOf(Unit);
            if (uc != null)
            {
                UnitId = uc.Id;
                Range = new RangeScalar(uc.ToSI(Min), uc.ToSI(Max));
            }

            ImageInfo ImageInfo = bm.ImageContext.ImageInfo;
            ImageInfo.UnitIdSetRGB(UnitId);
            ImageInfo.Range[ColorChannel.R] = Range.CloneSmart();
            ImageInfo.Range[ColorChannel.G] = Range.CloneSmart();
            ImageInfo.Range[ColorChannel.B] = Range.CloneSmart();

            return bm;
        }


        /// <summary>
        /// Dots per inch for positions (cm) on a grid: 2.54 / smallest step; 1 cm steps for a
        /// single position.
        /// </summary>
        private static float ResolutionOf(double[] Positions_cm)
        {
            double step = double.MaxValue;
            for (int i = 1; i < Positions_cm.Length; i++) step = Math.Min(step, Positions_cm[i] - Positions_cm[i - 1]);
            if (step == double.MaxValue || step <= 0) step = 1;
            return (float)(2.54 / step);
        }


        /// <summary>
        /// The unit cast with the short name Unit in the default unit system; null for no or an
        /// unassigned unit.
        /// </summary>
        private static IUnitCast UnitCastOf(string Unit)
        {
            if (Unit.IsNullOrTrimmedEmpty() || Unit.Trim() == Key_Data_Unit_NotAssigned) return null;
            string ShortName = Unit.Trim();
            IUnitCast uc = null;
            foreach (IUnit u in Basics.UnitSystem.Default.Units)
                if ((uc = u.Casts.First(ucx => ucx.ShortName == ShortName)) != null) break;
            return uc;
        }

    }

}
