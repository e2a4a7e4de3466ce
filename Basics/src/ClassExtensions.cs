using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Basics
{
    /// <summary>
    /// Extension methods on arrays, strings, numbers, exceptions, ranges and units used throughout the libraries.
    /// </summary>
    public static class ClassExtensions
    {
        /// <summary>
        /// Absolute values below this bound count as zero in <see cref="IsNearZero(double)"/>.
        /// </summary>
        public const double NearZero = 1e-12;

        #region Arrays
        /// <summary>
        /// Length of an array, 0 if the array is null.
        /// </summary>
        public static int LengthSafe<T>(this T[] Array) { return Array == null ? 0 : Array.Length; }
        /// <summary>
        /// Length of a read only array, 0 if it is null.
        /// </summary>
        public static int LengthSafe<T>(this ArrayReadOnlyScalar<T> Array) { return Array == null ? 0 : Array.Length; }
        /// <summary>
        /// True if the array is null or has no elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this T[] Array) { return Array == null || Array.Length == 0; }
        /// <summary>
        /// Returns a new array made of the array followed by the items.
        /// </summary>
        public static T[] Append<T>(this T[] Array, params T[] Items)
        {
            T[] r = new T[Array.LengthSafe() + Items.LengthSafe()];
            if (Array != null) Array.CopyTo(r, 0);
            if (Items != null) Items.CopyTo(r, Array.LengthSafe());
            return r;
        }
        /// <summary>
        /// Returns a new array made of the array followed by all further arrays.
        /// </summary>
        public static T[] Append<T>(this T[] Array, params T[][] Arrays)
        {
            return Basics.Arrays.Merge(new T[][] { Array ?? new T[0] }.Append(Arrays.Convert(ax => ax ?? new T[0])));
        }
        /// <summary>
        /// Returns a new array made of the array followed by the section of length Length of Items starting at Index.
        /// </summary>
        public static T[] Append<T>(this T[] Array, T[] Items, int Index, int Length) { return Array.Append(Items.Section(Index, Length)); }
        /// <summary>
        /// Assigns each element to the value of its index and returns the array.
        /// </summary>
        public static T[] Assign<T>(this T[] Array, Func<int, T> ValueOfIndex)
        {
            for (int i = 0; i < Array.Length; i++) Array[i] = ValueOfIndex(i);
            return Array;
        }
        /// <summary>
        /// Assigns each element to a constant and returns the array.
        /// </summary>
        public static T[] AssignConst<T>(this T[] Array, T Value)
        {
            for (int i = 0; i < Array.Length; i++) Array[i] = Value;
            return Array;
        }
        /// <summary>
        /// Shallow copy of an array, null if the array is null.
        /// </summary>
        public static T[] CloneArray<T>(this T[] Array) { return Array == null ? null : (T[])Array.Clone(); }
        /// <summary>
        /// Copy of a jagged array, each row copied too; null if the array is null.
        /// </summary>
        public static T[][] CloneArray<T>(this T[][] Array) { return Array == null ? null : Array.Convert(ax => ax.CloneArray()); }
        /// <summary>
        /// Converts each element of an array.
        /// </summary>
        public static U[] Convert<T, U>(this T[] Array, Func<T, U> Converter)
        {
            if (Array == null) return null;
            U[] r = new U[Array.Length];
            for (int i = 0; i < r.Length; i++) r[i] = Converter(Array[i]);
            return r;
        }
        /// <summary>
        /// Converts each element of an array by its value and index.
        /// </summary>
        public static U[] Convert<T, U>(this T[] Array, Func<T, int, U> Converter)
        {
            if (Array == null) return null;
            U[] r = new U[Array.Length];
            for (int i = 0; i < r.Length; i++) r[i] = Converter(Array[i], i);
            return r;
        }
        /// <summary>
        /// The elements for which the predicate is true, in their order.
        /// </summary>
        public static T[] Filter<T>(this T[] Array, Func<T, bool> Predicate) { return Array.Filter((ox, ix) => Predicate(ox)); }
        /// <summary>
        /// The elements for which the predicate of value and index is true, in their order.
        /// </summary>
        public static T[] Filter<T>(this T[] Array, Func<T, int, bool> Predicate)
        {
            if (Array == null) return null;
            List<T> r = new List<T>();
            for (int i = 0; i < Array.Length; i++) if (Predicate(Array[i], i)) r.Add(Array[i]);
            return r.ToArray();
        }
        /// <summary>
        /// First element for which the predicate is true, default if there is none.
        /// </summary>
        public static T First<T>(this T[] Array, Func<T, bool> Predicate)
        {
            int i = Array.IndexOfFirst(Predicate);
            return i < 0 ? default(T) : Array[i];
        }
        /// <summary>
        /// First element for which the predicate is true, default if there is none.
        /// </summary>
        public static T First<T>(this ArrayReadOnlyScalar<T> Array, Func<T, bool> Predicate) { return Array == null ? default(T) : (~Array).First(Predicate); }
        /// <summary>
        /// Index of the first element equal to the value, -1 if there is none.
        /// </summary>
        public static int IndexOf<T>(this T[] Array, T Value) { return Array == null ? -1 : System.Array.IndexOf(Array, Value); }
        /// <summary>
        /// Index of the first element for which the predicate is true, -1 if there is none.
        /// </summary>
        public static int IndexOfFirst<T>(this T[] Array, Func<T, bool> Predicate) { return Array.IndexOfFirst(0, Predicate); }
        /// <summary>
        /// Index of the first element from IndexStart on for which the predicate is true, -1 if there is none.
        /// </summary>
        public static int IndexOfFirst<T>(this T[] Array, int IndexStart, Func<T, bool> Predicate)
        {
            for (int i = Math.Max(0, IndexStart); i < Array.LengthSafe(); i++) if (Predicate(Array[i])) return i;
            return -1;
        }
        /// <summary>
        /// Index of the last element for which the predicate is true, -1 if there is none.
        /// </summary>
        public static int IndexOfLast<T>(this T[] Array, Func<T, bool> Predicate)
        {
            for (int i = Array.LengthSafe() - 1; i >= 0; i--) if (Predicate(Array[i])) return i;
            return -1;
        }
        /// <summary>
        /// Calls the action for each element.
        /// </summary>
        public static void Iterate<T>(this T[] Array, Action<T> Action)
        {
            for (int i = 0; i < Array.LengthSafe(); i++) Action(Array[i]);
        }
        /// <summary>
        /// Calls the action for each element and its index.
        /// </summary>
        public static void Iterate<T>(this T[] Array, Action<T, int> Action)
        {
            for (int i = 0; i < Array.LengthSafe(); i++) Action(Array[i], i);
        }
        /// <summary>
        /// One array of all rows one after the other.
        /// </summary>
        public static T[] Merge<T>(this T[][] Arrays) { return Basics.Arrays.Merge(Arrays); }
        /// <summary>
        /// Returns a new array without the elements at the indices.
        /// </summary>
        public static T[] Remove<T>(this T[] Array, params int[] Indices) { return Array.Filter((ox, ix) => Indices.IndexOf(ix) < 0); }
        /// <summary>
        /// Returns a new array holding each value once, in the order of its first appearance.
        /// </summary>
        public static T[] RemoveDoublets<T>(this T[] Array) { return Basics.Arrays.UniqueArray(Array); }
        /// <summary>
        /// Returns a copy of the strings sorted in ordinal order, ascending or descending.
        /// </summary>
        public static string[] Sort(this string[] Strings, bool Ascending)
        {
            string[] r = Strings.CloneArray();
            System.Array.Sort(r, StringComparer.Ordinal);
            if (!Ascending) System.Array.Reverse(r);
            return r;
        }
        /// <summary>
        /// Section of length Length starting at Index; elements beyond the array stay default.
        /// </summary>
        public static T[] Section<T>(this T[] Array, int Index, int Length) { return DigitalSignature.Section(Array, Index, Length); }
        /// <summary>
        /// Segment of length Length starting at Index.
        /// </summary>
        public static T[] Segment<T>(this T[] Array, int Index, int Length) { return Basics.Arrays.Segment(Array, Index, Length); }
        /// <summary>
        /// Splits an array into consecutive parts of the lengths given.
        /// </summary>
        public static T[][] Split<T>(this T[] Array, int[] Lengths)
        {
            int[] idx = new int[Math.Max(0, Lengths.Length - 1)];
            for (int i = 0, j = 0; i < idx.Length; i++) idx[i] = j += Lengths[i];
            return Basics.Arrays.Split(Array, idx);
        }
        /// <summary>
        /// Typed array of the elements of an array list.
        /// </summary>
        public static T[] ToArray<T>(this ArrayList List) { return List.ToArray(typeof(T)) as T[]; }
        /// <summary>
        /// True if both arrays are null or have the same elements.
        /// </summary>
        public static bool SameAs(this byte[] Array1, byte[] Array2)
        {
            if (Array1 == null || Array2 == null) return Array1 == Array2;
            if (Array1.Length != Array2.Length) return false;
            for (int i = 0; i < Array1.Length; i++) if (Array1[i] != Array2[i]) return false;
            return true;
        }
        /// <summary>
        /// True if both arrays are null or have the same elements.
        /// </summary>
        public static bool SameAs(this double[] Array1, double[] Array2)
        {
            if (Array1 == null || Array2 == null) return Array1 == Array2;
            if (Array1.Length != Array2.Length) return false;
            for (int i = 0; i < Array1.Length; i++) if (Array1[i] != Array2[i]) return false;
            return true;
        }
        /// <summary>
        /// Sum of the elements.
        /// </summary>
        public static double ToSum(this double[] Array) { return Array.ToSum(dx => dx); }
        /// <summary>
        /// Sum of the values of the elements.
        /// </summary>
        public static double ToSum<T>(this T[] Array, Func<T, double> Value)
        {
            double s = 0;
            for (int i = 0; i < Array.LengthSafe(); i++) s += Value(Array[i]);
            return s;
        }
        #endregion

        #region Objects
        /// <summary>
        /// Deep copy: arrays element by element, <see cref="ICloneable"/> by Clone, <see cref="IRecurSerializable"/> by serialization; anything else (values, strings) is returned as it is.
        /// </summary>
        public static T CloneSmart<T>(this T Obj)
        {
            object o = Obj;
            if (o == null || o is string) return Obj;
            if (o is Array)
            {
                Array a = (Array)((Array)o).Clone();
                if (!a.GetType().GetElementType().IsValueType && a.Rank == 1)
                    for (int i = 0; i < a.Length; i++) a.SetValue(a.GetValue(i).CloneSmart(), i);
                return (T)(object)a;
            }
            if (o is ICloneable) return (T)((ICloneable)o).Clone();
            if (o is IRecurSerializable) return (T)((IRecurSerializable)o).Clone();
            return Obj;
        }
        /// <summary>
        /// Compares two values where null sorts before any other value.
        /// </summary>
        public static int CompareToSafe<T>(this T Obj1, T Obj2) where T : IComparable { return BufferSorted<T>.Compare(Obj1, Obj2); }
        /// <summary>
        /// The display name of a type: its <see cref="System.ComponentModel.DisplayNameAttribute"/>, else its name.
        /// </summary>
        public static string DisplayName(this Type Type)
        {
            object[] oa = Type.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true);
            return oa.Length > 0 ? (oa[0] as System.ComponentModel.DisplayNameAttribute).DisplayName : Type.Name;
        }
        #endregion

        #region Strings
        /// <summary>
        /// True if the string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string String) { return string.IsNullOrEmpty(String); }
        /// <summary>
        /// True if the string is null or empty after trimming white space.
        /// </summary>
        public static bool IsNullOrTrimmedEmpty(this string String) { return String == null || String.Trim().Length == 0; }
        /// <summary>
        /// The strings joined without separator.
        /// </summary>
        public static string Concat(this string[] Strings) { return Strings.Concat(string.Empty); }
        /// <summary>
        /// The strings joined by a separator.
        /// </summary>
        public static string Concat(this string[] Strings, char Separator) { return Strings.Concat(Separator.ToString()); }
        /// <summary>
        /// The strings joined by a separator.
        /// </summary>
        public static string Concat(this string[] Strings, string Separator) { return Strings == null ? string.Empty : string.Join(Separator, Strings); }
        /// <summary>
        /// Bytes of a text: a byte pattern ("0A-1B-..", white space ignored) or Base64.
        /// </summary>
        public static byte[] ToBytes(this string String, bool IsBytePattern)
        {
            if (!IsBytePattern) return System.Convert.FromBase64String(String);
            StringBuilder sb = new StringBuilder();
            foreach (char c in String) if (!char.IsWhiteSpace(c)) sb.Append(c);
            if (sb.Length == 0) return new byte[0];
            return sb.ToString().Split('-').Convert(sx => DigitalSignature.HexStringToByte(sx));
        }
        /// <summary>
        /// Local path of a file uri, else its absolute path.
        /// </summary>
        public static string AbsoluteOrFilePath(this Uri Uri) { return Uri.IsFile ? Uri.LocalPath : Uri.AbsolutePath; }
        #endregion

        #region Numbers
        /// <summary>
        /// The low byte.
        /// </summary>
        public static byte ByteLow(this ushort Value) { return (byte)(Value & 0xFF); }
        /// <summary>
        /// The high byte.
        /// </summary>
        public static byte ByteHigh(this ushort Value) { return (byte)(Value >> 8); }
        /// <summary>
        /// Reads a little endian ushort at Index.
        /// </summary>
        public static ushort ToUInt16(this byte[] Bytes, int Index) { return (ushort)(Bytes[Index] | (Bytes[Index + 1] << 8)); }
        /// <summary>
        /// Reads Length little endian ushorts starting at Index.
        /// </summary>
        public static ushort[] ToUInt16Array(this byte[] Bytes, int Index, int Length) { return new ushort[Length].Assign(ix => Bytes.ToUInt16(Index + 2 * ix)); }
        /// <summary>
        /// Writes Length ushorts of Values starting at IndexValues little endian into the bytes starting at Index.
        /// </summary>
        public static void FromUInt16Array(this byte[] Bytes, int Index, ushort[] Values, int IndexValues, int Length)
        {
            for (int i = 0; i < Length; i++)
            {
                Bytes[Index + 2 * i] = Values[IndexValues + i].ByteLow();
                Bytes[Index + 2 * i + 1] = Values[IndexValues + i].ByteHigh();
            }
        }
        /// <summary>
        /// Reads a little endian uint at Index.
        /// </summary>
        public static uint ToUInt32(this byte[] Bytes, int Index) { return (uint)Bytes.ToUInt16(Index) | ((uint)Bytes.ToUInt16(Index + 2) << 16); }
        /// <summary>
        /// Writes a uint little endian into the bytes starting at Index.
        /// </summary>
        public static void FromUInt32(this byte[] Bytes, int Index, uint Value) { Bytes.FromUInt16Array(Index, new ushort[] { (ushort)(Value & 0xFFFF), (ushort)(Value >> 16) }, 0, 2); }
        /// <summary>
        /// True if the absolute value is below <see cref="NearZero"/>.
        /// </summary>
        public static bool IsNearZero(this double Value) { return Math.Abs(Value) < NearZero; }
        /// <summary>
        /// The larger value.
        /// </summary>
        public static int Max(this int Value1, int Value2) { return Math.Max(Value1, Value2); }
        /// <summary>
        /// The smaller value.
        /// </summary>
        public static int Min(this int Value1, int Value2) { return Math.Min(Value1, Value2); }
        /// <summary>
        /// The larger value.
        /// </summary>
        public static double Max(this double Value1, double Value2) { return Math.Max(Value1, Value2); }
        /// <summary>
        /// The smaller value.
        /// </summary>
        public static double Min(this double Value1, double Value2) { return Math.Min(Value1, Value2); }
        /// <summary>
        /// The largest of the value and the values.
        /// </summary>
        public static double Max(this double Value, double[] Values)
        {
            for (int i = 0; i < Values.LengthSafe(); i++) Value = Math.Max(Value, Values[i]);
            return Value;
        }
        /// <summary>
        /// The value as float.
        /// </summary>
        public static float ToFloat(this double Value) { return (float)Value; }
        /// <summary>
        /// The value rounded to the nearest int, limited to the int range.
        /// </summary>
        public static int ToInt(this double Value) { return Value >= int.MaxValue ? int.MaxValue : Value <= int.MinValue ? int.MinValue : (int)Math.Round(Value, MidpointRounding.AwayFromZero); }
        /// <summary>
        /// The value limited to the int range.
        /// </summary>
        public static int ToInt(this long Value) { return Value >= int.MaxValue ? int.MaxValue : Value <= int.MinValue ? int.MinValue : (int)Value; }
        #endregion

        #region Ranges
        /// <summary>
        /// The intersection of two ranges.
        /// </summary>
        public static IRangeScalar Min(this IRangeScalar Range1, IRangeScalar Range2) { return new RangeScalar(Math.Max(Range1.Min, Range2.Min), Math.Min(Range1.Max, Range2.Max)); }
        /// <summary>
        /// Maps a value of the range onto 0..1.
        /// </summary>
        public static double ScaleTo01(this IRangeScalar Range, double Value) { return (Value - Range.Min) / Range.Width; }
        /// <summary>
        /// Maps a value of 0..1 onto the range.
        /// </summary>
        public static double ScaleFrom01(this IRangeScalar Range, double Value) { return Range.Min + Value * Range.Width; }
        /// <summary>
        /// Maps each value of the range onto 0..1 in place and returns the values.
        /// </summary>
        public static double[] ScaleTo01(this IRangeScalar Range, double[] Values) { return Values.Assign(ix => Range.ScaleTo01(Values[ix])); }
        /// <summary>
        /// N equidistant nodes from Min to Max.
        /// </summary>
        public static double[] ToNodes(this IRangeScalar Range, int N) { return new double[N].Assign(ix => N == 1 ? Range.Min : Range.Min + ix * Range.Width / (N - 1)); }
        #endregion

        #region Units
        /// <summary>
        /// True if the cast is the SI cast of its unit.
        /// </summary>
        public static bool IsSI(this IUnitCast Cast) { return Cast.SameAs(Cast.Id.SI); }
        /// <summary>
        /// True if both ids are null or have the same Guid.
        /// </summary>
        public static bool SameAs(this IUnitId Id1, IUnitId Id2)
        {
            if (Id1 == null || Id2 == null) return Id1 == Id2;
            return Id1.Guid == Id2.Guid;
        }
        /// <summary>
        /// The predefined id with the same Guid (<see cref="UnitId.PreDef"/>), else the id itself.
        /// </summary>
        public static IUnitId ToPreDef(this IUnitId Id) { return Id.ToPreDef(false); }
        /// <summary>
        /// The predefined id with the same Guid (<see cref="UnitId.PreDef"/>); if there is none, null or the id itself.
        /// </summary>
        public static IUnitId ToPreDef(this IUnitId Id, bool NullIfNotPreDef)
        {
            if (Id == null) return null;
            IUnitId p = UnitId.PreDef.First(uix => uix != null && uix.Guid == Id.Guid);
            return p ?? (NullIfNotPreDef ? null : Id);
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Messages of an exception and its inner exceptions up to LevelDepth levels, one a line, optionally with the stack traces.
        /// </summary>
        public static string ToString(this Exception Exception, string Line, int LevelDepth, bool ShowTrace)
        {
            StringBuilder sb = new StringBuilder();
            for (int k = 0; Exception != null && k < LevelDepth; k++, Exception = Exception.InnerException)
            {
                sb.Append(new string(' ', 2 * k) + Exception.GetType().Name + ": " + Exception.Message + Line);
                if (ShowTrace && Exception.StackTrace != null) sb.Append(Exception.StackTrace + Line);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Message of an exception cut to at most LengthMax characters.
        /// </summary>
        public static string ToString(this Exception Exception, int LengthMax)
        {
            string s = Exception.Message;
            return s.Length <= LengthMax ? s : s.Substring(0, LengthMax);
        }
        /// <summary>
        /// The messages of the exceptions (with their inner exceptions) joined by a separator.
        /// </summary>
        public static string ToString(this Exception[] Exceptions, string Separator) { return Exceptions.Convert(ex => ex.ToStringValue()).Concat(Separator); }
        /// <summary>
        /// Message of an exception followed by the messages of its inner exceptions.
        /// </summary>
        public static string ToStringValue(this Exception Exception) { return Exception.ToString("\n", int.MaxValue, false); }
        /// <summary>
        /// The messages of the exceptions (with their inner exceptions), one after the other.
        /// </summary>
        public static string ToStringValue(this Exception[] Exceptions) { return Exceptions.ToString("\n"); }
        #endregion
    }
}
