using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;


// MapCheck 2-D diode array measurement (text export), read only

namespace BasicsWinCtrl
{
    /// <summary>
    /// Reads the dose grid of a MapCheck diode array text export: a table whose header line holds
    /// the column positions (cm) after a label cell, followed by one line per grid row holding the
    /// row position (cm) first (optionally a row number next) and the values of the columns last.
    /// Of several tables the one headed "Dose Interpolated" is taken, else the first. The values
    /// are spread to 0..1; their range goes to the image info, in Gy.
    /// </summary>
    [DisplayName("MapCheck diode array - TXT")]
    [FileExtension("txt")]
    [FileHandlerWriterNotImplemented]
    public class BitmapManagedFileHandlerMapCheck : IFileHandler<BitmapManaged>
    {

        // Members

        private const string Ext = ".txt";

        private const string Key_Table_Preferred = "Dose Interpolated";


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

        private static double[] Numbers(string[] Cells)
        {
            List<double> ret = new List<double>();
            foreach (string cx in Cells)
            {
                double v;
                if (double.TryParse(cx.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) ret.Add(v);
            }
            return ret.ToArray();
        }

        private static string[] Cells(string Line)
        {
            return Line.Split(Line.IndexOf('\t') >= 0 ? new[] { '\t' } : new[] { ',' });
        }

        private static bool IsNumber(string Cell)
        {
            double v;
            return double.TryParse(Cell.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        /// <summary>
        /// The table starting at line Start (its column header), or null: the column positions
        /// and the rows (position, values).
        /// </summary>
        private static Tuple<double[], List<Tuple<double, double[]>>> TableAt(string[] Lines, int Start)
        {
            string[] head = Cells(Lines[Start]);
            if (head.Length < 3 || IsNumber(head[0])) return null;
            double[] xs = Numbers(head.Skip(1).ToArray());
            if (xs.Length < 2) return null;
            var rows = new List<Tuple<double, double[]>>();
            for (int lx = Start + 1; lx < Lines.Length; lx++)
            {
                string[] cells = Cells(Lines[lx]);
                if (cells.Length == 0 || !IsNumber(cells[0]))
                {
                    // Further header lines (e.g. the column numbers) may follow the positions.
                    if (rows.Count == 0 && cells.Length > 1) continue;
                    break;
                }
                double[] nums = Numbers(cells);
                if (nums.Length < xs.Length + 1) break;
                rows.Add(Tuple.Create(nums[0], nums.Skip(nums.Length - xs.Length).ToArray()));
            }
            return rows.Count > 0 ? Tuple.Create(xs, rows) : null;
        }

        public BitmapManaged Read(string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            string[] Lines = File.ReadAllLines(FileName);
            Tuple<double[], List<Tuple<double, double[]>>> Table = null;
            bool Preferred = false;
            for (int lx = 0; lx < Lines.Length; lx++)
            {
                if (Lines[lx].Trim().StartsWith(Key_Table_Preferred, StringComparison.OrdinalIgnoreCase)) { Preferred = true; Table = null; continue; }
                if (Table != null) continue;
                Table = TableAt(Lines, lx);
                if (Table != null && Preferred) break;
            }
            if (Table == null) throw new Exception(GetType().DisplayName() + ".Read: No dose table found in '" + FileName + "'.");

            double[] xs = Table.Item1;
            var rows = Table.Item2;
            double Min = rows.SelectMany(rx => rx.Item2).Min();
            double Max = rows.SelectMany(rx => rx.Item2).Max();
            double Width = Max - Min;

            float[][] ImageData = rows.Select(rx => rx.Item2.Select(v => Width != 0 ? (float)((v - Min) / Width) : 0f).ToArray()).ToArray();

            // One pixel per grid position; the spacing (cm) gives the dpi.
            double dx = Math.Abs(xs[1] - xs[0]);
            double dy = rows.Count > 1 ? Math.Abs(rows[1].Item1 - rows[0].Item1) : dx;
            PointF Resolution = new PointF((float)(2.54 / (dx > 0 ? dx : 1)), (float)(2.54 / (dy > 0 ? dy : 1)));

            IBitmapFGray GrayBitmap = new BitmapFloatGray(ImageData, Resolution, false);
            BitmapManaged bm = BitmapManaged.New(GrayBitmap.Size, GrayBitmap.Resolution);
            bm.BitmapF = new BitmapFloatARGB(GrayBitmap);
            bm.Name = Path.GetFileNameWithoutExtension(FileName);
            bm.Uri = new Uri(Path.GetFullPath(FileName));
            bm.BitmapType = BitmapTypes.Plan;

            ImageInfo ImageInfo = bm.ImageContext.ImageInfo;
            ImageInfo.UnitIdSetRGB(Basics.UnitId.RadiationAbsorbedDose);
            ImageInfo.RangeSetRGB(Min, Max);

            return bm;
        }

    }

}
