using Basics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;


// Text numeric image

namespace BasicsWinCtrl
{
    /// <summary>
    /// Reads and writes image or 3 dimensional data in .csv format (comma separated values, comma delimited).
    /// 
    /// The implicit assumption is made that the image is 2 dimensional. Positions rows from up to down and columns from left to right.
    /// The file starts with some header lines, which contain specifications of the file content.
    /// Empty lines are not expected, neither at the beginning, nor in between.
    /// Any active line with numeric information is considered to be part of the numeric image or 3 dimensional data.
    /// 
    /// H00: 'Bitmap,' Bitmap name. ---NOT USED YET
    /// H01: 'Color channels,' [R][G][B]
    /// H02: 'Resolution,' Number [Unit]
    /// H03: 'Quantity,' One string for each color channel. True string which has been used to write the file.
    ///                  Any short or full name which is allowed in the registered units will be accepted.
    /// H04: 'Unit,' One string for each color channel. True unit string which has been used to write the file.
    ///              Any short or full name which is allowed in the registered units will be accepted.
    /// H05: 'Size W x - H y,' Width, Height
    /// H06: Color channel 1 value [Unit]
    /// H07: .... additional color channels [Unit] .... in the sequence of color channels as noted in H01
    /// H08: Color channel 1 value [Unit]
    /// H09: .... additional color channels [Unit] .... in the sequence of color channels as noted in H01
    /// 
    /// The sequence of line from H06 ... can be repeated many times. x = 0 ... x = Width - 1. The dimension following the image width is H = Height.
    /// 
    /// The sequence x = 0, column 0, is followed by x = 1, column 0, etc.
    /// 
    /// </summary>
    [DisplayName("Comma Separated Values - CSV")]
    [FileExtension("csv")]
    public class BitmapManagedFileHandlerCsv : IFileHandler<BitmapManaged>
    {

        // Members

        private const string Ext = ".csv";

        /// <summary>
        /// Field delimiter for both reading and writing, despite its name.
        /// </summary>
        private const char hyphen = ',';

        private const string Key_BitmapName = "Bitmap";
        private const string Key_ColorChannel = "Color channels";
        private const string Key_Resolution = "Resolution";
        private const string Key_Quantity = "Quantity";
        private const string Key_Unit = "Unit";
        private const string Key_Size = "Size W x - H y";


        // Inner classes

        private class KeyData
        {
            public string BitmapName;
            public ColorChannel[] ColorChannel;
            public IUnitId[] Quantity;
            public IUnitCast[] Unit;
            public System.Drawing.Size Size;
            public PointF Resolution;

            public bool IsValid
            {
                get
                {
                    if ((ColorChannel).LengthSafe() == 0) return false;

                    int Ncc = ColorChannel.Length;
                    if (Ncc != ((Quantity)).LengthSafe() || Ncc != ((Unit)).LengthSafe()) return false;

                    for (int cx = 0; cx < Ncc; cx++)
                    {
                        if (Quantity[cx] == null  ||  Unit[cx] == null) return false;
                    }

                    if (Size.IsEmpty) return false;

                    return true;
                }
            }
        }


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
            get { return new FileWriter<BitmapManaged>(Write); }
        }


        // Methods

        private static float[] ToFloat (string[] s)
        {
            if (s.IsNullOrEmpty()) return null;
            
            List<float> value_List = new List<float>(s.Length);

            float value;
            for (int sx = 0; sx < s.Length; sx++)
            {
                if (!Single.TryParse(s[sx], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    // A non-numeric field is tolerated only in last position, which allows a
                    // trailing delimiter or text; anywhere else the line is treated as
                    // non-numeric.
                    if (sx < s.Length - 1) return null;
                    break;
                }

                value_List.Add(value);
            }

            return value_List.Count > 0  ?  value_List.ToArray() : null;
        }


        public BitmapManaged Read(string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            ColorChannel[]   cc_Allowed   = ClassExtensions.ToColorChannels(ColorsRGB.RGB);
            IUnitSystem      UnitSystem_Default = Basics.UnitSystem.Default;
            IUnitId[] UnitIds               = UnitSystem_Default.Units.Convert(ux => ux.Id);

            KeyData   KeyData= new KeyData();

            string line;
            List<float[]> ImageData_List = new List<float[]>();
            string[] line_a;
            float[] value_a;
            int binary_List_First = -1;
            int line_Cur = 0;

            StreamReader FileStream = new StreamReader(FileName, true);
            try
            {
            while ((line = FileStream.ReadLine()) != null)
            {
                line_Cur++;

                line_a = line.Trim().Split(hyphen);

                // The key is compared without trimming the first field, so a leading space on the
                // key turns a header line into a data candidate.
                switch (line_a[0])
                {
                    case Key_BitmapName:  KeyData.BitmapName = line_a.Length > 1  ?  line_a[1] : null; break;

                    case Key_ColorChannel:

                        // First throws if a channel name is neither a display name nor a short
                        // name of R, G or B.
                        KeyData.ColorChannel = line_a.Section(1).Convert(sx => cc_Allowed.First(ccx =>
                                                                                                sx.Trim() == ccx.DisplayName() ||
                                                                                                sx.Trim() == ccx.DisplayShortName()));

                        break;

                    case Key_Quantity:

                        KeyData.Quantity = line_a.Section(1).Convert(sx => UnitIds.First(uix => sx.Trim() == uix.Name || sx.Trim() == uix.ShortName));
                        break;

                    case Key_Unit:

                        // Quantity must come before Unit in the file, with at least as many
                        // entries, because each unit is resolved within its quantity by index.
                        if (KeyData.Quantity.LengthSafe() < line_a.Length - 1) throw new Exception(GetType().DisplayName() +
                                                                                                   ".Read: No quantities defined to identify units, corrupted key '" + Key_Quantity + "'.");

                        KeyData.Unit = line_a.Section(1).Convert((sx, ix) => UnitSystem_Default[KeyData.Quantity[ix]][sx.Trim()]);
                        break;

                    case Key_Size: // Size W x - H y

                        if (line_a.Length < 3) throw new Exception(GetType().DisplayName() + ".Read: Size definition incomplete, missing data for key '" +
                                                                                                                                                Key_Size + "'.");
                        int W, H;
                        if (!Int32.TryParse(line_a[1], out W)) throw new Exception(GetType().DisplayName() + ".Read: Size definition incomplete, width = '" + line_a[1] + "' not valid.");
                        if (!Int32.TryParse(line_a[2], out H)) throw new Exception(GetType().DisplayName() + ".Read: Size definition incomplete, height = '" + line_a[2] + "' not valid.");

                        KeyData.Size = new System.Drawing.Size(W, H);
                        break;

                    case Key_Resolution: // Resolution X, Y [Unit]

                        if (line_a.Length < 3) throw new Exception(GetType().DisplayName() + ".Read: Resolution definition incomplete, missing data for key '" +
                                                                                                                                        Key_Resolution + "'.");
                        float X, Y;
                        if (!Single.TryParse(line_a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out X)  ||  !Single.TryParse(line_a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Y)) throw new Exception(GetType().DisplayName() +
                                                                                                                                                 ".Read: Resolution definition corrupted, resolution X = '" + line_a[1] + "',  Y = '" + line_a[2] + "'  not valid.");

                        // The unit field is optional; without it the values are taken as SI.
                        IUnitCast Unit = line_a.Length > 3  ?  Basics.Unit.Resolution[line_a[3].Trim()] : null;

                        // Resolution is stored in SI, so a value given per inch is converted
                        // before use.
                        KeyData.Resolution = Unit != null  ?  new PointF(Unit.ToSI(X).ToFloat(), Unit.ToSI(Y).ToFloat()) : new PointF(X, Y);
                        break;

                    default: // Image data

                        if ((value_a = ToFloat(line_a)) == null)
                        {
                            // Once numeric rows have begun, non-numeric lines are skipped; before
                            // that they are skipped as well, so both branches ignore them.
                            if (binary_List_First >= 0) break;
                        }
                        else // Value OK
                        {                            
                            binary_List_First = line_Cur;
                            ImageData_List.Add(value_a);
                        }

                        break;                
                }

                if (FileStream.EndOfStream) break;
            }
            }
            finally
            {
                FileStream.Close();
            }


            if (ImageData_List.Count == 0) throw new Exception(GetType().DisplayName() + ".Read: No image values found.");


            // Construct image

            float[][] ImageData = ImageData_List.ToArray();
            int maxLength = ImageData.LengthMax();
            IBitmapF Bitmap = null;

            // Without a complete header (channels, matching quantities and units, non-empty size)
            // the data is read as gray at the default resolution.
            if (KeyData.IsValid)
            {
                switch (KeyData.ColorChannel.Length)
                { 
                    case 1:
                        
                        IUnitCast Unit1 = KeyData.Unit[0];

                        if (!Unit1.IsSI())
                        {
                            foreach (float[] value in ImageData)
                            {
                                for (int vx = 0; vx < value.Length; vx++) value[vx] = Unit1.ToSI(value[vx]).ToFloat();
                            }
                        }

                        IBitmapFGray GrayBitmap = new BitmapFloatGray(ImageData, KeyData.Resolution, false);
                        Bitmap = new BitmapFloatRGB(GrayBitmap);
                        break;
                        
                    case 3:
                        
                        IUnitCast Unit_R = KeyData.Unit[KeyData.ColorChannel.IndexOf(ColorChannel.R)];
                        IUnitCast Unit_G = KeyData.Unit[KeyData.ColorChannel.IndexOf(ColorChannel.G)];
                        IUnitCast Unit_B = KeyData.Unit[KeyData.ColorChannel.IndexOf(ColorChannel.B)];

                        if (!Unit_R.IsSI()  ||  !Unit_G.IsSI()  ||  !Unit_B.IsSI())
                        {
                            foreach (float[] value in ImageData)
                            {
                                // Values are interleaved R,G,B per pixel; the bound keeps a whole
                                // triple inside the row, so a row of 7 values converts only
                                // indices 0 to 5.
                                for (int vx = 0; vx < value.Length - 2; vx++)
                                {
                                    value[vx] = Unit_R.ToSI(value[vx]).ToFloat();
                                    vx++;
                                    value[vx] = Unit_G.ToSI(value[vx]).ToFloat();
                                    vx++;
                                    value[vx] = Unit_B.ToSI(value[vx]).ToFloat();
                                }
                            }
                        }

                        Bitmap = new BitmapFloatRGB(ImageData, KeyData.Resolution);
                        break;

                    default: throw new Exception(GetType().DisplayName() + ".Read: Unmanaged number of color channels " + KeyData.ColorChannel.Length.ToString() + ".");
                }
            }
            else
            {
                IBitmapFGray GrayBitmap = new BitmapFloatGray(ImageData, BitmapManaged.ResolutionDpiDefault, false);
                Bitmap = new BitmapFloatRGB(GrayBitmap);
            }


            // Construct BitmapManaged

            BitmapManaged bm = BitmapManaged.New(Bitmap.SizeSafe(), Bitmap.Resolution);

            ArrayOfAnyType<ColorChannel, IRangeScalar> ImageRangeOrg = Bitmap.Range();
            // Pixel values are normalized for display, while the original range is kept in
            // ImageInfo so physical values can be recovered.
            Bitmap = Bitmap.Normalize(ImageRangeOrg); // Normalize resulting image
            bm.BitmapF = Bitmap;

            ImageInfo ImageInfo = bm.ImageContext.ImageInfo;
            ImageInfo.Range = ImageRangeOrg;

            if (KeyData.IsValid)
            {
                ImageInfo.UnitId = new  ArrayOfAnyType<ColorChannel, IUnitId>();

                switch (KeyData.ColorChannel.Length)
                {
                    case 1:

                        // A single channel file reports the same unit for all three RGB channels,
                        // matching the gray-to-RGB expansion above.
                        ImageInfo.UnitId[ColorChannel.R] = KeyData.Unit[0].Id;
                        ImageInfo.UnitId[ColorChannel.G] = KeyData.Unit[0].Id;
                        ImageInfo.UnitId[ColorChannel.B] = KeyData.Unit[0].Id;
                        break;

                    case 3:

                        for (int cx = 0; cx < KeyData.ColorChannel.Length; cx++)
                        {
                            ImageInfo.UnitId[KeyData.ColorChannel[cx]] = KeyData.Unit[cx].Id;
                        }

                        break;
                }
            }


            // Done

            return bm;
        }


        public void Write(BitmapManaged BitmapManaged, string FileName)
        {
            if (Path.GetExtension(FileName).ToLower() != Ext) FileName += Ext;

            string content = BitmapManaged.ToCSV(false, hyphen, UnitSystem.Default);

            StreamWriter FileStream = new StreamWriter(FileName, false);
            FileStream.Write(content); // No subsequent empty lines
            FileStream.Close();
            FileStream.Dispose();
        }

    }

}
