/*
 * Extension methods that write drawing values (sizes, points, rectangles, pens, colours, fonts,
 * lines and arrays of these) into an ISerializationInfo and read them back, plus helpers that put
 * serialized objects on a Windows Forms IDataObject. Each Add method stores its value under keys
 * built from the caller's prefix, usually the prefix plus "_" and a field number. The matching Get
 * method must rebuild exactly the same keys, so each pair has to be changed together. Composite
 * values reuse the simpler pairs, so their keys nest. Arrays are flattened into one primitive
 * array under the prefix itself, and readers check its length before rebuilding.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Basics;

namespace BasicsWinCtrl
{
    static public class RecurSerializableDrawing
    {
        //
        // Size
        static public void AddSize(this ISerializationInfo info, string prefix, Size sz)
        {
            // Keys are prefix_1 for Width and prefix_2 for Height: for prefix "Sz" that is "Sz_1"
            // and "Sz_2", and GetSize must use the same numbering.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), sz.Width);
            info.AddValue(prefix + 2.ToString(), sz.Height);
        }
        static public Size GetSize(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            // Reads Int32 to match the int fields AddSize wrote. The float and double variants
            // below read with GetSingle and GetDouble, so a value must be read back by the variant
            // that wrote it.
            return new Size(info.GetInt32(prefix + 1.ToString()), info.GetInt32(prefix + 2.ToString()));
        }
        // SizeF
        static public void AddSizeF(this ISerializationInfo info, string prefix, SizeF sz)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), sz.Width);
            info.AddValue(prefix + 2.ToString(), sz.Height);
        }
        static public SizeF GetSizeF(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new SizeF(info.GetSingle(prefix + 1.ToString()), info.GetSingle(prefix + 2.ToString()));
        }
        // SizeDbl
        static public void AddSizeDbl(this ISerializationInfo info, string prefix, SizeDbl sz)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), sz.Width);
            info.AddValue(prefix + 2.ToString(), sz.Height);
        }
        static public SizeDbl GetSizeDbl(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new SizeDbl(info.GetDouble(prefix + 1.ToString()), info.GetDouble(prefix + 2.ToString()));
        }
        //
        // Pen
        static public void AddPen(this ISerializationInfo info, string prefix, Pen pen)
        {
            prefix += "_";
            // AddColor adds no suffix of its own, so the ARGB value sits directly under prefix_1.
            // The dash style is stored as its int value under prefix_2.
            AddColor(info, prefix + 1.ToString(), pen.Color);
            info.AddValue(prefix + 2.ToString(), (int)(pen.DashStyle));
            info.AddValue(prefix + 3.ToString(), pen.Width);
            // The dash pattern is stored as one whole float array under prefix_4.
            info.AddValue(prefix + 4.ToString(), (object)pen.DashPattern);
            info.AddValue(prefix + 5.ToString(), pen.DashOffset);
        }
        static public Pen GetPen(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            // Values are read in the order they were written, but the style is assigned after the
            // pattern: assigning a pattern sets the style to Custom, and the stored style then
            // keeps the pattern only when it is Custom itself.
            Pen pen = new Pen(GetColor(info, prefix + 1.ToString()));
            System.Drawing.Drawing2D.DashStyle DashStyle = (System.Drawing.Drawing2D.DashStyle)(info.GetInt32(prefix + 2.ToString()));
            pen.Width = info.GetSingle(prefix + 3.ToString());
            pen.DashPattern = info.GetValue(prefix + 4.ToString(), typeof(float[])) as float[];
            pen.DashStyle = DashStyle;
            pen.DashOffset = info.GetSingle(prefix + 5.ToString());
            return pen;
        }
        //
        // Point
        static public void AddPoint(this ISerializationInfo info, string prefix, Point pt)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), pt.X);
            info.AddValue(prefix + 2.ToString(), pt.Y);
        }
        static public Point GetPoint(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new Point(info.GetInt32(prefix + 1.ToString()), info.GetInt32(prefix + 2.ToString()));
        }
        // PointF
        static public void AddPointF(this ISerializationInfo info, string prefix, PointF pt)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), pt.X);
            info.AddValue(prefix + 2.ToString(), pt.Y);
        }
        static public PointF GetPointF(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new PointF(info.GetSingle(prefix + 1.ToString()), info.GetSingle(prefix + 2.ToString()));
        }
        // PointDbl
        static public void AddPointDbl(this ISerializationInfo info, string prefix, PointDbl pt)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), pt.X);
            info.AddValue(prefix + 2.ToString(), pt.Y);
        }
        static public PointDbl GetPointDbl(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new PointDbl(info.GetDouble(prefix + 1.ToString()), info.GetDouble(prefix + 2.ToString()));
        }
        // PointWithFloat
        static public void AddPointWithFloat(this ISerializationInfo info, string prefix, PointWithFloat pt)
        {
            // Coordinates take prefix_1 and prefix_2, and the float Value takes prefix_3, the same
            // keys GetPointWithFloat reads.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), pt.Point.X);
            info.AddValue(prefix + 2.ToString(), pt.Point.Y);
            info.AddValue(prefix + 3.ToString(), pt.Value);
        }
        static public PointWithFloat GetPointWithFloat(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new PointWithFloat() {
                Point = new Point(info.GetInt32(prefix + 1.ToString()), info.GetInt32(prefix + 2.ToString())),
                Value = info.GetSingle(prefix + 3.ToString()) };
        }
        //
        // Point array
        static public void AddPointArr(this ISerializationInfo info, string prefix, Point[] pt)
        {
            // Flattens the points into interleaved X, Y pairs, so {(1,2),(3,4)} becomes [1,2,3,4].
            // Unlike the PointF and PointDbl variants, pt is read without a null check, so it must
            // not be null.
            int[] ptarr = new int[2 * pt.Length];
            int ptarraidx = 0;
            for (int i = 0; i < pt.Length; i++)
            {
                ptarr[ptarraidx++] = pt[i].X;
                ptarr[ptarraidx++] = pt[i].Y;
            }
            // The flattened array is stored under the prefix itself, with no "_n" suffix.
            info.AddValue(prefix, (object)ptarr);
        }
        static public Point[] GetPointArr(this ISerializationInfo info, string prefix)
        {
            int[] ptarr = (info.GetValue(prefix, typeof(int[]))) as int[];
            // If the stored value is null or is not an int[], the as cast yields null, and null is
            // returned.
            if (ptarr == null) return null;
            // An odd length cannot be split into X, Y pairs, so it is rejected.
            if ((ptarr.Length) % 2 != 0) throw new Exception("RecurSerializableDrawing.GetPointsFArr: Dimension error, float[].Length = " + ptarr.Length + " is not even.");
            Point[] pt = new Point[ptarr.Length / 2];
            int ptarraidx = 0;
            // Arguments are evaluated left to right, so the first post-increment supplies X and
            // the second supplies Y. The index advances by two per point.
            for (int i = 0; i < pt.Length; i++) pt[i] = new Point(ptarr[ptarraidx++], ptarr[ptarraidx++]);
            return pt;
        }
        //
        // PointF array
        static public void AddPointFArr(this ISerializationInfo info, string prefix, PointF[] pt)
        {
            // A null array is stored as a null value under the same key instead of being
            // flattened.
            if (pt != null)
            {
                float[] ptarr = new float[2 * pt.Length];
                int ptarraidx = 0;
                for (int i = 0; i < pt.Length; i++)
                {
                    ptarr[ptarraidx++] = pt[i].X;
                    ptarr[ptarraidx++] = pt[i].Y;
                }
                info.AddValue(prefix, (object)ptarr);
            }
            else info.AddValue(prefix, (object)null);
        }
        static public PointF[] GetPointFArr(this ISerializationInfo info, string prefix)
        {
            float[] ptarr = (info.GetValue(prefix, typeof(float[]))) as float[];
            if (ptarr == null) return null;
            if ((ptarr.Length) % 2 != 0) throw new Exception("RecurSerializableDrawing.GetPointsFArr: Dimension error, float[].Length = " + ptarr.Length + " is not even.");
            PointF[] pt = new PointF[ptarr.Length / 2];
            int ptarraidx = 0;
            for (int i = 0; i < pt.Length; i++) pt[i] = new PointF(ptarr[ptarraidx++], ptarr[ptarraidx++]);
            return pt;
        }
        //
        // PointDbl array
        static public void AddPointDblArr(this ISerializationInfo info, string prefix, PointDbl[] pt)
        {
            // A null array is stored as a null value, the same as in AddPointFArr, and
            // GetPointDblArr turns it back into null through its as cast.
            if (pt != null)
            {
                double[] ptarr = new double[2 * pt.Length];
                int ptarraidx = 0;
                for (int i = 0; i < pt.Length; i++)
                {
                    ptarr[ptarraidx++] = pt[i].X;
                    ptarr[ptarraidx++] = pt[i].Y;
                }
                info.AddValue(prefix, (object)ptarr);
            }
            else info.AddValue(prefix, (object)null);
        }
        static public PointDbl[] GetPointDblArr(this ISerializationInfo info, string prefix)
        {
            double[] ptarr = (info.GetValue(prefix, typeof(double[]))) as double[];
            if (ptarr == null) return null;
            if ((ptarr.Length) % 2 != 0) throw new Exception("RecurSerializableDrawing.GetPointsDblArr: Dimension error, double[].Length = " + ptarr.Length + " is not even.");
            PointDbl[] pt = new PointDbl[ptarr.Length / 2];
            int ptarraidx = 0;
            for (int i = 0; i < pt.Length; i++) pt[i] = new PointDbl(ptarr[ptarraidx++], ptarr[ptarraidx++]);
            return pt;
        }
        //
        // PointWithFloat array
        static public void AddPointWithFloatArr(this ISerializationInfo info, string prefix, PointWithFloat[] pt)
        {
            // Splits the elements into two parallel arrays: interleaved coordinates (two ints
            // each) and one float Value each. Three elements give ptarr length 6 and Valuearr
            // length 3. pt must not be null.
            int[] ptarr = new int[2 * pt.Length];
            float[] Valuearr = new float[pt.Length];
            int ptarraidx = 0;
            for (int i = 0; i < pt.Length; i++)
            {
                ptarr[ptarraidx++] = pt[i].Point.X;
                ptarr[ptarraidx++] = pt[i].Point.Y;
                Valuearr[i] = pt[i].Value;
            }
            // Only the two stored keys need the suffix: coordinates go under prefix_1 and values
            // under prefix_2.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), (object)ptarr);
            info.AddValue(prefix + 2.ToString(), (object)Valuearr);
        }
        static public PointWithFloat[] GetPointWithFloatArr(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            // The generic GetValue reads the same two keys the writer used.
            int[] ptarr = info.GetValue<int[]>(prefix + 1.ToString());
            if (ptarr == null) return null;
            if ((ptarr.Length) % 2 != 0) throw new Exception("RecurSerializableDrawing.GetPointWithFloatArr: Dimension error, int[].Length = " + ptarr.Length + " is not even.");
            float[] Valuearr = info.GetValue<float[]>(prefix + 2.ToString());
            // A null value array also yields null, even when the coordinates were read.
            if (Valuearr == null) return null;
            // Each point needs exactly one value. A coordinate length of 6 requires a value length
            // of 3, and any other pairing throws.
            if (ptarr.Length / 2 != Valuearr.Length) throw new Exception("RecurSerializableDrawing.GetPointWithFloatArr: Dimension error, float[].Length = " + Valuearr.Length + ", int[].Length = " + ptarr.Length + ".");
            PointWithFloat[] pt = new PointWithFloat[ptarr.Length / 2];
            int ptarraidx = 0;
            for (int i = 0; i < pt.Length; i++)
            {
                pt[i] = new PointWithFloat()
                {
                    Point = new Point(ptarr[ptarraidx++], ptarr[ptarraidx++]),
                    Value = Valuearr[i]
                };
            }
            return pt;
        }
        //
        // Rectangle
        static public void AddRectangle(this ISerializationInfo info, string prefix, Rectangle rc)
        {
            // Nests the point and size schemes. For prefix "R" the keys are "R_1_1" and "R_1_2"
            // for X and Y, then "R_2_1" and "R_2_2" for Width and Height.
            prefix += "_";
            AddPoint(info, prefix + 1.ToString(), rc.Location);
            AddSize(info, prefix + 2.ToString(), rc.Size);
        }
        static public Rectangle GetRectangle(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new Rectangle(GetPoint(info, prefix + 1.ToString()), GetSize(info, prefix + 2.ToString()));
        }
        // RectangleF
        static public void AddRectangleF(this ISerializationInfo info, string prefix, RectangleF rc)
        {
            prefix += "_";
            AddPointF(info, prefix + 1.ToString(), rc.Location);
            AddSizeF(info, prefix + 2.ToString(), rc.Size);
        }
        static public RectangleF GetRectangleF(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new RectangleF(GetPointF(info, prefix + 1.ToString()), GetSizeF(info, prefix + 2.ToString()));
        }
        // RectangleDbl
        static public void AddRectangleDbl(this ISerializationInfo info, string prefix, RectangleDbl rc)
        {
            prefix += "_";
            AddPointDbl(info, prefix + 1.ToString(), rc.Location);
            AddSizeDbl(info, prefix + 2.ToString(), rc.Size);
        }
        static public RectangleDbl GetRectangleDbl(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new RectangleDbl(GetPointDbl(info, prefix + 1.ToString()), GetSizeDbl(info, prefix + 2.ToString()));
        }
        //
        // Padding
        static public void AddPadding(this ISerializationInfo info, string prefix, Padding pd)
        {
            prefix += "_";
            // Stored in Left, Top, Right, Bottom order, the same order the four-argument Padding
            // constructor in GetPadding takes them.
            info.AddValue(prefix + 1.ToString(), pd.Left);
            info.AddValue(prefix + 2.ToString(), pd.Top);
            info.AddValue(prefix + 3.ToString(), pd.Right);
            info.AddValue(prefix + 4.ToString(), pd.Bottom);
        }
        static public Padding GetPadding(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            return new Padding(
                info.GetInt32(prefix + 1.ToString()),
                info.GetInt32(prefix + 2.ToString()),
                info.GetInt32(prefix + 3.ToString()),
                info.GetInt32(prefix + 4.ToString()));
        }
        //
        // Rectangle array
        static public void AddRectangleArr(this ISerializationInfo info, string prefix, Rectangle[] rc)
        {
            // Four ints per rectangle, in X, Y, Width, Height order, so two rectangles give a
            // length-8 array. rc must not be null.
            int[] rcarr = new int[4 * rc.Length];
            int rcarraidx = 0;
            for (int i = 0; i < rc.Length; i++)
            {
                rcarr[rcarraidx++] = rc[i].X;
                rcarr[rcarraidx++] = rc[i].Y;
                rcarr[rcarraidx++] = rc[i].Width;
                rcarr[rcarraidx++] = rc[i].Height;
            }
            info.AddValue(prefix, (object)rcarr);
        }
        static public Rectangle[] GetRectangleArr(this ISerializationInfo info, string prefix)
        {
            int[] rcarr = (info.GetValue(prefix, typeof(int[]))) as int[];
            if (rcarr == null) return null;
            // A length that is not a multiple of 4 cannot form whole rectangles. A length of 10,
            // for example, throws.
            if ((rcarr.Length) % 4 != 0) throw new Exception("RecurSerializableDrawing.GetRectangleArr: Dimension error, int[].Length = " + rcarr.Length + " is not multiple of 4.");
            Rectangle[] rc = new Rectangle[rcarr.Length / 4];
            int rcarraidx = 0;
            // Left-to-right argument evaluation maps the four post-increments to X, Y, Width and
            // Height in the order they were written.
            for (int i = 0; i < rc.Length; i++) rc[i] = new Rectangle(rcarr[rcarraidx++], rcarr[rcarraidx++], rcarr[rcarraidx++], rcarr[rcarraidx++]);
            return rc;
        }
        // RectangleF array
        static public void AddRectangleFArr(this ISerializationInfo info, string prefix, RectangleF[] rc)
        {
            // Same layout as AddRectangleArr with float components. Read it back only with
            // GetRectangleFArr.
            float[] rcarr = new float[4 * rc.Length];
            int rcarraidx = 0;
            for (int i = 0; i < rc.Length; i++)
            {
                rcarr[rcarraidx++] = rc[i].X;
                rcarr[rcarraidx++] = rc[i].Y;
                rcarr[rcarraidx++] = rc[i].Width;
                rcarr[rcarraidx++] = rc[i].Height;
            }
            info.AddValue(prefix, (object)rcarr);
        }
        static public RectangleF[] GetRectangleFArr(this ISerializationInfo info, string prefix)
        {
            float[] rcarr = (info.GetValue(prefix, typeof(float[]))) as float[];
            if (rcarr == null) return null;
            if ((rcarr.Length) % 4 != 0) throw new Exception("RecurSerializableDrawing.GetRectangleArr: Dimension error, float[].Length = " + rcarr.Length + " is not multiple of 4.");
            RectangleF[] rc = new RectangleF[rcarr.Length / 4];
            int rcarraidx = 0;
            for (int i = 0; i < rc.Length; i++) rc[i] = new RectangleF(rcarr[rcarraidx++], rcarr[rcarraidx++], rcarr[rcarraidx++], rcarr[rcarraidx++]);
            return rc;
        }
        //
        // Color
        static public void AddColor(this ISerializationInfo info, string prefix, Color Color)
        {
            // The colour is packed into one 32-bit ARGB int directly under the prefix. It takes a
            // single key and nests into other schemes without a suffix.
            info.AddValue(prefix, Color.ToArgb());
        }
        static public Color GetColor(this ISerializationInfo info, string prefix)
        {
            // Color.FromArgb restores the channels but not a known-colour name. The result
            // therefore compares unequal to a named colour such as Color.Red, even when the
            // channels match.
            return Color.FromArgb(info.GetInt32(prefix));
        }
        //
        // Colors
        static public void AddColors(this ISerializationInfo info, string prefix, Color[] Colors)
        {
            // A null array is written as a null string value under the prefix. GetColors reads it
            // through an as int[] cast, which yields null for anything that is not an int[].
            if (Colors == null) info.AddValue(prefix, (string)null);
            else
            {
                // Each colour becomes its ARGB int, keeping the array order.
                int[] cl_iarr = new int[Colors.Length];
                for (int i = 0; i < cl_iarr.Length; i++) cl_iarr[i] = Colors[i].ToArgb();
                info.AddValue(prefix, (object)(cl_iarr));
            }
        }
        static public Color[] GetColors(this ISerializationInfo info, string prefix)
        {
            int[] cl_iarr = info.GetValue(prefix, typeof(int[])) as int[];
            if (cl_iarr == null) return null;
            Color[] Colors = new Color[cl_iarr.Length];
            for (int i = 0; i < cl_iarr.Length; i++) Colors[i] = Color.FromArgb(cl_iarr[i]);
            return Colors;
        }
        //
        // Font
        static public Font GetFont(this ISerializationInfo info, string prefix)
        {
            // Keys match AddFont: family name at prefix_1, size at prefix_2, style flags at
            // prefix_3.
            prefix += "_";
            // This constructor uses the point unit. The written font's unit is not stored, so a
            // font measured in another unit comes back with its size number read as points.
            return new Font(
                info.GetString(prefix + 1.ToString()),
                info.GetSingle(prefix + 2.ToString()),
                (FontStyle)info.GetInt32(prefix + 3.ToString()));
        }
        static public void AddFont(this ISerializationInfo info, string prefix, Font Font)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Font.FontFamily.Name);
            info.AddValue(prefix + 2.ToString(), Font.Size);
            // Style is stored as its int flag value, so combined styles such as Bold with Italic
            // survive as one number.
            info.AddValue(prefix + 3.ToString(), (int)Font.Style);
        }
        //
        // IRecurSerializable	
        static public IRecurSerializable GetRecurSerializable(this IDataObject dobj, Type ObjType)
        {
            // Looks up the format SetRecurSerializable writes for a Type: the type's full name. A
            // value under that format that is not a byte array is passed on as null, and a result
            // of another kind becomes null through the final cast.
            return RecurSerializable.DeserializeFromMem(dobj.GetData(ObjType.FullName) as byte[]) as IRecurSerializable;
        }
        static public IRecurSerializable GetRecurSerializable(this IDataObject dobj, string Format)
        {
            return RecurSerializable.DeserializeFromMem(dobj.GetData(Format) as byte[]) as IRecurSerializable;
        }
        static public void SetRecurSerializable(this IDataObject dobj, Type ObjType, IRecurSerializable Obj)
        {
            // The Type overload only chooses the format name. Readers must use the same Type, or
            // the same string, to find the data.
            SetRecurSerializable(dobj, ObjType.FullName, Obj);
        }
        static public void SetRecurSerializable(this IDataObject dobj, string Format, IRecurSerializable Obj)
        {
            dobj.SetData(Format, RecurSerializable.SerializeToMem(Obj));
        }
        // IRecurSerializable array
        static public IRecurSerializable[] GetRecurSerializableArray(this IDataObject dobj, Type ObjType)
        {
            // Arrays use the type's full name with "[]" appended. A single object and an array of
            // the same type therefore occupy different formats.
            return RecurSerializable.DeserializeFromMem(dobj.GetData(ObjType.FullName + "[]") as byte[]) as IRecurSerializable[];
        }
        static public IRecurSerializable[] GetRecurSerializableArray(this IDataObject dobj, string Format)
        {
            return RecurSerializable.DeserializeFromMem(dobj.GetData(Format) as byte[]) as IRecurSerializable[];
        }
        static public void SetRecurSerializableArray(this IDataObject dobj, Type ObjType, IRecurSerializable[] Obj)
        {
            SetRecurSerializableArray(dobj, ObjType.FullName + "[]", Obj);
        }
        static public void SetRecurSerializableArray(this IDataObject dobj, string Format, IRecurSerializable[] Obj)
        {
            dobj.SetData(Format, RecurSerializable.SerializeToMem(Obj));
        }
        //
        // Line
        static public void AddLine(this ISerializationInfo info, string prefix, Line ln)
        {
            prefix += "_";
            // The line's points are stored as a point array under prefix_1, so the stored value is
            // a flattened int array.
            AddPointArr(info, prefix + 1.ToString(), ln.ToPoints());
        }
        static public Line GetLine(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            Point[] pt = GetPointArr(info, prefix + 1.ToString());
            // Fewer than two points throws, and any points after the first two are ignored.
            if (pt.LengthSafe() < 2) throw new Exception("RecurSerializableDrawing.GetLine: Array size mismatch, expected length = 2, read = " + pt.LengthSafe().ToString() + ", prefix = " + prefix + ".");
            return new Line(pt[0], pt[1]);
        }
        //
        // LineF
        static public void AddLineF(this ISerializationInfo info, string prefix, LineF ln)
        {
            prefix += "_";
            // The two endpoints are packed into a two-element array so the PointF array scheme can
            // store them.
            PointF[] pt = new PointF[2] { ln.p1, ln.p2 };
            AddPointFArr(info, prefix + 1.ToString(), pt);
        }
        static public LineF GetLineF(this ISerializationInfo info, string prefix)
        {
            prefix += "_";
            PointF[] pt = GetPointFArr(info, prefix + 1.ToString());
            if (pt.LengthSafe() < 2) throw new Exception("RecurSerializableDrawing.GetLineF: Array size mismatch, expected length = 2, read = " + pt.LengthSafe().ToString() + ", prefix = " + prefix + ".");
            return new LineF(new PointF[] { pt[0], pt[1] });
        }
    }
}
