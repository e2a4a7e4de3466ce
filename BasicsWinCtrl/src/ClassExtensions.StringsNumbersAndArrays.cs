using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        // ---------------- EventDoubleSynchronizerValidationModes (Basics enum; only 003 menus show it)

        /// <summary>Short name of the mode for menus and tool tips.</summary>
        public static string DisplayName(this EventDoubleSynchronizerValidationModes Mode)
        {
            switch (Mode)
            {
                case EventDoubleSynchronizerValidationModes.Manual: return "Manual";
                case EventDoubleSynchronizerValidationModes.AfterLastEdit: return "After last edit";
                case EventDoubleSynchronizerValidationModes.AfterFirstEdit: return "After first edit";
            }
            return Mode.ToString();
        }

        /// <summary>Icon of the mode: refresh for manual validation, a green go for the automatic ones.</summary>
        public static Bitmap ToImage(this EventDoubleSynchronizerValidationModes Mode, IconSize IconSize)
        {
            return (Mode == EventDoubleSynchronizerValidationModes.Manual ? Resources.Icons.PreDef.Refresh : Resources.Icons.PreDef.EditGoGreen).ToBitmap(IconSize);
        }

        // ---------------- strings

        /// <summary>The text with its first character in upper case.</summary>
        public static string CapitalizeFirst(this string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            return char.ToUpper(Text[0]) + Text.Substring(1);
        }

        /// <summary>Each text with its first character in upper case.</summary>
        public static string[] CapitalizeFirst(this string[] Texts) { return Texts.Convert(tx => tx.CapitalizeFirst()); }

        /// <summary>The text with the first character of every word in upper case.</summary>
        public static string CapitalizeAllFirst(this string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            char[] c = Text.ToCharArray();
            for (int i = 0; i < c.Length; i++)
                if (i == 0 || char.IsWhiteSpace(c[i - 1])) c[i] = char.ToUpper(c[i]);
            return new string(c);
        }

        /// <summary>The text with its first character in lower case.</summary>
        public static string LowerFirst(this string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            return char.ToLower(Text[0]) + Text.Substring(1);
        }

        /// <summary>The text, or <paramref name="Default"/> when it is null or empty.</summary>
        public static string DefaultIfEmpty(this string Text, string Default) { return string.IsNullOrEmpty(Text) ? Default : Text; }

        /// <summary>The text shortened to its first <paramref name="Head"/> and last <paramref name="Tail"/> characters joined by "...", when it is longer.</summary>
        public static string Restrict(this string Text, int Head, int Tail)
        {
            if (Text == null || Text.Length <= Head + Tail + 3) return Text;
            return Text.Substring(0, Head) + "..." + Text.Substring(Text.Length - Tail);
        }

        /// <summary>Number of occurrences of the character.</summary>
        public static int Count(this string Text, char Character)
        {
            int n = 0;
            foreach (char c in Text ?? string.Empty) if (c == Character) n++;
            return n;
        }

        /// <summary>A copy sorted ascending (ordinal), see <see cref="Basics.ClassExtensions.Sort(string[], bool)"/>.</summary>
        public static string[] Sort(this string[] Strings) { return Basics.ClassExtensions.Sort(Strings, true); }

        /// <summary>The text when <paramref name="Condition"/> holds, else the empty string.</summary>
        public static string If(this string Text, bool Condition) { return Condition ? Text : string.Empty; }

        // ---------------- numbers

        /// <summary>The value itself, so that float and double values convert alike.</summary>
        public static float ToFloat(this float Value) { return Value; }

        public static float Max(this float Value1, float Value2) { return Math.Max(Value1, Value2); }

        public static float Min(this float Value1, float Value2) { return Math.Min(Value1, Value2); }

        /// <summary>True if |Value| is below 1E-6.</summary>
        public static bool IsNearZero(this float Value) { return Math.Abs(Value) < 1E-6f; }

        /// <summary>True if |Value| is at most <paramref name="Tolerance"/>.</summary>
        public static bool IsNearZero(this float Value, float Tolerance) { return Math.Abs(Value) <= Tolerance; }

        public static int ToSum(this List<int> Values)
        {
            int s = 0;
            foreach (int v in Values ?? new List<int>()) s += v;
            return s;
        }

        public static float ToSum(this float[] Values)
        {
            float s = 0;
            for (int i = 0; i < Values.LengthSafe(); i++) s += Values[i];
            return s;
        }

        /// <summary>The value with its unit, e.g. "1.5 mm" (see <see cref="Unit.UnitStringFromSI(double, IUnitCast)"/>).</summary>
        public static string UnitStringFromSI(this double Value, IUnitCast UnitCast) { return Unit.UnitStringFromSI(Value, UnitCast); }

        /// <summary>The smallest of the value and the others.</summary>
        public static int Min(this int Value, params int[] Others)
        {
            for (int i = 0; i < Others.LengthSafe(); i++) Value = Math.Min(Value, Others[i]);
            return Value;
        }

        /// <summary>The greatest of the value and the others.</summary>
        public static int Max(this int Value, params int[] Others)
        {
            for (int i = 0; i < Others.LengthSafe(); i++) Value = Math.Max(Value, Others[i]);
            return Value;
        }

        public static int Sign(this int Value) { return Math.Sign(Value); }

        public static int Abs(this int Value) { return Math.Abs(Value); }

        /// <summary>True for any count other than one.</summary>
        public static bool IsPlural(this int Value) { return Value != 1; }

        /// <summary>The plural ending for any count other than one, else the empty string.</summary>
        public static string IsPlural(this int Value, string Ending) { return Value != 1 ? Ending : string.Empty; }

        /// <summary>The number with group separators, e.g. 12,345.</summary>
        public static string ToLongString(this int Value) { return Value.ToString("N0", CultureInfo.CurrentCulture); }

        // ---------------- types

        /// <summary>A new instance of the type made by the constructor that takes the arguments.</summary>
        public static object New(this Type Type, params object[] Arguments) { return Activator.CreateInstance(Type, Arguments); }

        /// <summary>A new instance of the type made by its parameterless constructor; on failure the exception goes to the requester and null is returned.</summary>
        public static object New(this Type Type, IExceptionRequester er) { return Type.New(new object[0], er); }

        /// <summary>A new instance of the type made by the constructor that takes the arguments; on failure the exception goes to the requester and null is returned.</summary>
        public static object New(this Type Type, object[] Arguments, IExceptionRequester er)
        {
            try { return Activator.CreateInstance(Type, Arguments); }
            catch (Exception e) { er.ExceptionRequest(e); }
            return null;
        }

        /// <summary>A new instance of the type made by the constructor with the given parameter types.</summary>
        public static object New(this Type Type, Type[] ParameterTypes, object[] Arguments)
        {
            ConstructorInfo ci = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, ParameterTypes, null);
            if (ci == null) throw new MissingMethodException(Type.FullName, ".ctor");
            return ci.Invoke(Arguments);
        }

        /// <summary>True if instances of the type can be made: a class that is not abstract and has a public constructor.</summary>
        public static bool NewInvokable(this Type Type) { return Type != null && Type.IsClass && !Type.IsAbstract && Type.GetConstructors().Length > 0; }

        /// <summary>True if the type (or a base type) carries the attribute T.</summary>
        public static bool AttributeAssigned<T>(this Type Type) where T : Attribute { return Type != null && Type.GetCustomAttributes(typeof(T), true).Length > 0; }

        /// <summary>The attributes T of the type (or a base type); empty if it has none.</summary>
        public static T[] Attribute<T>(this Type Type) where T : Attribute
        {
            if (Type == null) return new T[0];
            object[] a = Type.GetCustomAttributes(typeof(T), true);
            var r = new T[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = (T)a[i];
            return r;
        }

        /// <summary>The display name of the type (see <see cref="Basics.ClassExtensions.DisplayName(Type)"/>).</summary>
        public static string DisplayName(this Type Type) { return Basics.ClassExtensions.DisplayName(Type); }

        /// <summary>The icon named by the type's <see cref="DisplayIconNameAttribute"/>; the empty icon if it has none.</summary>
        public static Icon DisplayIcon(this Type Type) { return Type.DisplayIcon(Resources.Icons.PreDef.Empty); }

        /// <summary>The icon named by the type's <see cref="DisplayIconNameAttribute"/>; <paramref name="IconDefault"/> if it has none.</summary>
        public static Icon DisplayIcon(this Type Type, Icon IconDefault)
        {
            DisplayIconNameAttribute[] dina = Type.Attribute<DisplayIconNameAttribute>();
            return dina.Length == 0 ? IconDefault : Resources.Icons.Get(dina[0].IconName);
        }

        // ---------------- properties of a type (reflection)

        static PropertyInfo[] Properties(Type Type, bool BrowsableOnly)
        {
            var l = new List<PropertyInfo>();
            foreach (PropertyInfo pi in Type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.GetIndexParameters().Length > 0) continue;
                if (BrowsableOnly && pi.GetCustomAttributes(typeof(BrowsableAttribute), true) is object[] ba && ba.Length > 0 && !((BrowsableAttribute)ba[0]).Browsable) continue;
                l.Add(pi);
            }
            return l.ToArray();
        }

        static T PropertyAttribute<T>(Type Type, string PropertyName) where T : Attribute
        {
            PropertyInfo pi = Type.GetProperty(PropertyName);
            if (pi == null) return null;
            object[] a = pi.GetCustomAttributes(typeof(T), true);
            return a.Length > 0 ? (T)a[0] : null;
        }

        /// <summary>Names of the public instance properties; with <paramref name="BrowsableOnly"/> only those not marked [Browsable(false)].</summary>
        public static string[] GetPropertyNames(this Type Type, bool BrowsableOnly) { return Properties(Type, BrowsableOnly).Convert(pi => pi.Name); }

        public static Type[] GetPropertyTypes(this Type Type, string[] PropertyNames) { return PropertyNames.Convert(nx => Type.GetProperty(nx)?.PropertyType); }

        /// <summary>The [DisplayName] of the property, else its name.</summary>
        public static string GetPropertyDisplayName(this Type Type, string PropertyName)
        {
            DisplayNameAttribute dna = PropertyAttribute<DisplayNameAttribute>(Type, PropertyName);
            return dna != null ? dna.DisplayName : PropertyName;
        }

        public static string[] GetPropertyDisplayNames(this Type Type, string[] PropertyNames) { return PropertyNames.Convert(nx => Type.GetPropertyDisplayName(nx)); }

        /// <summary>The property whose display name is given, among <paramref name="PropertyNames"/>; null if none.</summary>
        public static string GetPropertyNameFromDisplayName(this Type Type, string DisplayName, string[] PropertyNames)
        {
            foreach (string nx in PropertyNames ?? new string[0]) if (Type.GetPropertyDisplayName(nx) == DisplayName) return nx;
            return null;
        }

        /// <summary>The [Description] of each property; empty where it has none.</summary>
        public static string[] GetPropertyDescriptions(this Type Type, bool Inherit, string[] PropertyNames)
        {
            return PropertyNames.Convert(nx =>
            {
                PropertyInfo pi = Type.GetProperty(nx);
                object[] a = pi == null ? new object[0] : pi.GetCustomAttributes(typeof(DescriptionAttribute), Inherit);
                return a.Length > 0 ? ((DescriptionAttribute)a[0]).Description : string.Empty;
            });
        }

        /// <summary>True for a property that cannot be written or is marked [ReadOnly(true)].</summary>
        public static bool GetPropertyReadOnlyFlag(this Type Type, bool Inherit, string PropertyName)
        {
            PropertyInfo pi = Type.GetProperty(PropertyName);
            if (pi == null || !pi.CanWrite || pi.GetSetMethod() == null) return true;
            object[] a = pi.GetCustomAttributes(typeof(ReadOnlyAttribute), Inherit);
            return a.Length > 0 && ((ReadOnlyAttribute)a[0]).IsReadOnly;
        }

        public static bool[] GetPropertyReadOnlyFlags(this Type Type, bool Inherit, string[] PropertyNames) { return PropertyNames.Convert(nx => Type.GetPropertyReadOnlyFlag(Inherit, nx)); }

        public static object GetPropertyValue(this Type Type, string PropertyName, object Obj) { return Type.GetProperty(PropertyName)?.GetValue(Obj, null); }

        public static object[] GetPropertyValues(this Type Type, string[] PropertyNames, object Obj) { return PropertyNames.Convert(nx => Type.GetPropertyValue(nx, Obj)); }

        /// <summary>Values indexed [property, object].</summary>
        public static object[,] GetPropertyValues(this Type Type, string[] PropertyNames, object[] Obj)
        {
            var r = new object[PropertyNames.LengthSafe(), Obj.LengthSafe()];
            for (int p = 0; p < PropertyNames.LengthSafe(); p++)
                for (int o = 0; o < Obj.LengthSafe(); o++)
                    r[p, o] = Type.GetPropertyValue(PropertyNames[p], Obj[o]);
            return r;
        }

        /// <summary>Name of the unit given by the property's [Unit]; null if it has none.</summary>
        public static string GetPropertyUnitName(this Type Type, string PropertyName)
        {
            UnitAttribute ua = PropertyAttribute<UnitAttribute>(Type, PropertyName);
            if (ua == null) return null;
            IUnitId id = UnitAttribute.UnitIdPreDef(ua);
            return id != null ? id.Name : ua.UnitName;
        }

        /// <summary>The units of the unit system for the properties with a [Unit].</summary>
        public static IUnit[] GetPropertyUnits(this Type Type, IUnitSystem UnitSystem, bool Inherit, string[] PropertyNames)
        {
            var l = new List<IUnit>();
            foreach (string nx in PropertyNames ?? new string[0])
            {
                UnitAttribute ua = PropertyAttribute<UnitAttribute>(Type, nx);
                IUnitId id = ua == null ? null : UnitAttribute.UnitIdPreDef(ua);
                IUnit u = id == null ? null : UnitSystem[id];
                if (u != null && !l.Contains(u)) l.Add(u);
            }
            return l.ToArray();
        }

        // ---------------- arrays

        /// <summary>A copy keeping the first of the elements that <paramref name="Same"/> calls equal.</summary>
        public static T[] RemoveDoublets<T>(this T[] Array, Func<T, T, bool> Same)
        {
            var l = new List<T>();
            for (int i = 0; i < Array.LengthSafe(); i++)
                if (!l.Exists(x => Same(x, Array[i]))) l.Add(Array[i]);
            return l.ToArray();
        }

        /// <summary>A copy without the elements equal to <paramref name="Value"/>.</summary>
        public static T[] Remove<T>(this T[] Array, T Value) { return Array.Filter(x => !Equals(x, Value)); }

        /// <summary>A copy without the elements contained in <paramref name="Values"/>.</summary>
        public static T[] Remove<T>(this T[] Array, params T[] Values) { return Array.Filter(x => System.Array.IndexOf(Values ?? new T[0], x) < 0); }

        /// <summary>A copy without the elements for which the predicate holds.</summary>
        public static T[] Remove<T>(this T[] Array, Func<T, bool> Predicate) { return Array.Filter(x => !Predicate(x)); }

        /// <summary>For int arrays the integers are indices, as <see cref="Basics.ClassExtensions.Remove{T}(T[], int[])"/>.</summary>
        public static int[] Remove(this int[] Array, params int[] Indices) { return Basics.ClassExtensions.Remove(Array, Indices); }

        /// <summary>True if the array holds at least one element.</summary>
        public static bool IsNotNullOrEmpty<T>(this T[] Array) { return Array != null && Array.Length > 0; }

        /// <summary>The last element; default for a null or empty array.</summary>
        public static T Last<T>(this T[] Array) { return Array.LengthSafe() > 0 ? Array[Array.Length - 1] : default(T); }

        /// <summary>The last element for which the predicate holds; default if none.</summary>
        public static T Last<T>(this T[] Array, Func<T, bool> Predicate) { return Array.Last(1, Predicate); }

        /// <summary>The <paramref name="Number"/>-th element from the end (1 = last) for which the predicate holds; default if none.</summary>
        public static T Last<T>(this T[] Array, int Number, Func<T, bool> Predicate)
        {
            for (int i = Array.LengthSafe() - 1; i >= 0; i--)
                if (Predicate(Array[i]) && --Number <= 0) return Array[i];
            return default(T);
        }

        /// <summary>Folds the elements from the first on with <paramref name="Accumulator"/>; default for a null or empty array.</summary>
        public static T Accumulate<T>(this T[] Array, Func<T, T, T> Accumulator)
        {
            if (Array.LengthSafe() == 0) return default(T);
            T r = Array[0];
            for (int i = 1; i < Array.Length; i++) r = Accumulator(r, Array[i]);
            return r;
        }

        /// <summary>The element at the index; default outside the array.</summary>
        public static T GetSafe<T>(this T[] Array, int Index) { return Index >= 0 && Index < Array.LengthSafe() ? Array[Index] : default(T); }

        /// <summary>Disposes every element.</summary>
        public static void Dispose<T>(this T[] Array) where T : IDisposable
        {
            for (int i = 0; i < Array.LengthSafe(); i++) Array[i]?.Dispose();
        }

        /// <summary>A copy without the element at the index.</summary>
        public static T[] RemoveAt<T>(this T[] Array, int Index)
        {
            var l = new List<T>(Array ?? new T[0]);
            if (Index >= 0 && Index < l.Count) l.RemoveAt(Index);
            return l.ToArray();
        }

        /// <summary>A copy with the elements inserted at the index.</summary>
        public static T[] Insert<T>(this T[] Array, int Index, params T[] Elements)
        {
            var l = new List<T>(Array ?? new T[0]);
            l.InsertRange(Math.Max(0, Math.Min(Index, l.Count)), Elements ?? new T[0]);
            return l.ToArray();
        }

        /// <summary>A copy in reverse order.</summary>
        public static T[] Reverse<T>(this T[] Array)
        {
            if (Array == null) return null;
            var r = (T[])Array.Clone();
            System.Array.Reverse(r);
            return r;
        }

        /// <summary>Indices of the elements for which the predicate holds.</summary>
        public static int[] FilterToIndices<T>(this T[] Array, Func<T, bool> Predicate)
        {
            var l = new List<int>();
            for (int i = 0; i < Array.LengthSafe(); i++) if (Predicate(Array[i])) l.Add(i);
            return l.ToArray();
        }

        /// <summary>The elements that are of type U.</summary>
        public static U[] Filter<T, U>(this T[] Array) where U : class
        {
            var l = new List<U>();
            for (int i = 0; i < Array.LengthSafe(); i++) if (Array[i] is U u) l.Add(u);
            return l.ToArray();
        }

        /// <summary>Number of elements for which the predicate holds.</summary>
        public static int Count<T>(this T[] Array, Func<T, bool> Predicate)
        {
            int n = 0;
            for (int i = 0; i < Array.LengthSafe(); i++) if (Predicate(Array[i])) n++;
            return n;
        }

        /// <summary>The elements from <paramref name="Index"/> to the end.</summary>
        /// <summary>
        /// <paramref name="Length"/> elements from <paramref name="Index"/> on. With <paramref name="Pad"/> the result always has
        /// <paramref name="Length"/> elements, default-filled past the end (as Basics' Section(Index, Length)); without, it stops at the end of the array.
        /// </summary>
        public static T[] Section<T>(this T[] Array, int Index, int Length, bool Pad)
        {
            if (Pad) return Array.Section(Index, Length);
            int n = Math.Max(0, Math.Min(Length, Array.LengthSafe() - Math.Max(0, Index)));
            T[] r = new T[n];
            for (int i = 0; i < n; i++) r[i] = Array[Math.Max(0, Index) + i];
            return r;
        }
        public static T[] Section<T>(this T[] Array, int Index) { return Array.Section(Index, Math.Max(0, Array.LengthSafe() - Index)); }

        /// <summary>The tag of the given name; null if there is none.</summary>
        public static DicomTagData Find(this DicomTagData[] Tags, string Name)
        {
            for (int i = 0; i < Tags.LengthSafe(); i++) if (Tags[i] != null && Tags[i].Name == Name) return Tags[i];
            return null;
        }

        /// <summary>The elements placed by the index map: element i goes to position <paramref name="Index"/>[i].</summary>
        public static T[] SortFromIndexRevers<T>(this T[] Array, int[] Index)
        {
            var r = new T[Array.LengthSafe()];
            for (int i = 0; i < Array.LengthSafe() && i < Index.LengthSafe(); i++)
                if (Index[i] >= 0 && Index[i] < r.Length) r[Index[i]] = Array[i];
            return r;
        }

        /// <summary>The arrays that <paramref name="Collector"/> makes of the elements, joined.</summary>
        public static U[] Collect<T, U>(this T[] Array, Func<T, U[]> Collector)
        {
            var l = new List<U>();
            for (int i = 0; i < Array.LengthSafe(); i++) l.AddRange(Collector(Array[i]) ?? new U[0]);
            return l.ToArray();
        }

        /// <summary>A copy with the values appended that it does not hold yet.</summary>
        public static T[] AddIfNotExists<T>(this T[] Array, params T[] Values)
        {
            var l = new List<T>(Array ?? new T[0]);
            foreach (T v in Values ?? new T[0]) if (!l.Contains(v)) l.Add(v);
            return l.ToArray();
        }

        /// <summary>Number of elements that are not null.</summary>
        public static int CountNoneNull<T>(this T[] Array)
        {
            int n = 0;
            for (int i = 0; i < Array.LengthSafe(); i++) if (Array[i] != null) n++;
            return n;
        }

        /// <summary>Greatest length of the inner arrays.</summary>
        public static int LengthMax<T>(this T[][] Array)
        {
            int n = 0;
            for (int i = 0; i < Array.LengthSafe(); i++) n = Math.Max(n, Array[i].LengthSafe());
            return n;
        }

        /// <summary>Rows and columns exchanged; entries missing in shorter rows become <paramref name="Fill"/>.</summary>
        public static T[][] ToColumnRowSwap<T>(this T[][] Array, T Fill)
        {
            int rows = Array.LengthSafe(), cols = Array.LengthMax();
            var r = new T[cols][];
            for (int c = 0; c < cols; c++)
            {
                r[c] = new T[rows];
                for (int i = 0; i < rows; i++) r[c][i] = c < Array[i].LengthSafe() ? Array[i][c] : Fill;
            }
            return r;
        }

        /// <summary>Rows and columns exchanged (the inner arrays of equal length).</summary>
        public static T[][] ToColumnRowSwap<T>(this T[][] Array)
        {
            int rows = Array.LengthSafe(), cols = Array.LengthMax();
            var r = new T[cols][];
            for (int c = 0; c < cols; c++)
            {
                r[c] = new T[rows];
                for (int i = 0; i < rows; i++) r[c][i] = Array[i].GetSafe(c);
            }
            return r;
        }

        /// <summary>The columns of the matrix: element [j][i] is Matrix[i, j].</summary>
        public static float[][] ToColumnArray(this float[,] Matrix)
        {
            int rows = Matrix.GetLength(0), cols = Matrix.GetLength(1);
            var r = new float[cols][];
            for (int j = 0; j < cols; j++)
            {
                r[j] = new float[rows];
                for (int i = 0; i < rows; i++) r[j][i] = Matrix[i, j];
            }
            return r;
        }

        /// <summary>True if both arrays hold equal elements in the same order (two nulls are the same).</summary>
        public static bool SameAs<T>(this T[] Array1, T[] Array2)
        {
            if (Array1 == null || Array2 == null) return Array1 == Array2;
            if (Array1.Length != Array2.Length) return false;
            for (int i = 0; i < Array1.Length; i++) if (!Equals(Array1[i], Array2[i])) return false;
            return true;
        }

        /// <summary>True if both arrays have the same length and their elements differ by at most <paramref name="Eps"/>.</summary>
        public static bool SameAs(this double[] Array1, double[] Array2, double Eps)
        {
            if (Array1 == null || Array2 == null) return Array1 == Array2;
            if (Array1.Length != Array2.Length) return false;
            for (int i = 0; i < Array1.Length; i++) if (Math.Abs(Array1[i] - Array2[i]) > Eps) return false;
            return true;
        }

        /// <summary>A copy sorted by the comparison.</summary>
        public static T[] Sort<T>(this T[] Array, Comparison<T> Comparison)
        {
            if (Array == null) return null;
            var r = (T[])Array.Clone();
            System.Array.Sort(r, Comparison);
            return r;
        }

        // ---------------- read-only arrays, forwarded to the array methods

        public static bool IsNullOrEmpty<T>(this ArrayReadOnlyScalar<T> Array) { return Array == null || (~Array).IsNullOrEmpty(); }

        public static bool IsNotNullOrEmpty<T>(this ArrayReadOnlyScalar<T> Array) { return !Array.IsNullOrEmpty(); }

        public static int IndexOf<T>(this ArrayReadOnlyScalar<T> Array, T Value) { return (~Array).IndexOf(Value); }

        public static int IndexOfFirst<T>(this ArrayReadOnlyScalar<T> Array, Func<T, bool> Predicate) { return (~Array).IndexOfFirst(Predicate); }

        public static T[] Filter<T>(this ArrayReadOnlyScalar<T> Array, Func<T, bool> Predicate) { return (~Array).Filter(Predicate); }

        public static T[] Append<T>(this ArrayReadOnlyScalar<T> Array, params T[] Items) { return (~Array).Append(Items); }

        public static T[] RemoveDoublets<T>(this ArrayReadOnlyScalar<T> Array) { return (~Array).RemoveDoublets(); }

        /// <summary>True for a system that exists and can be inverted.</summary>
        public static bool IsNotNullAndRegular(this CoordinateSystemF CoordinateSystem) { return CoordinateSystem != null && CoordinateSystem.IsRegular; }

        // ---------------- ranges

        /// <summary>The range as text in the unit (see <see cref="RangeScalar.ToStringConverter(IRangeScalar, IUnitCast)"/>).</summary>
        public static string ToStringConverter(this IRangeScalar Range, IUnitCast UnitCast) { return RangeScalar.ToStringConverter(Range, UnitCast); }

        public static RangeScalar ToRangeScalar(this RangeScalar<float> Range) { return new RangeScalar(Range.Min, Range.Max); }

        public static RangeScalar<float> ToFloat(this IRangeScalar Range) { return new RangeScalar<float>((float)Range.Min, (float)Range.Max); }

        /// <summary>Each relative value (0..1) turned into a value of the range.</summary>
        public static double[] ScaleFrom01(this IRangeScalar Range, double[] Values) { return Values.Convert(vx => Range.ScaleFrom01(vx)); }

        /// <summary>The range with both limits multiplied by <paramref name="Factor"/>.</summary>
        public static IRangeScalar Multiply(this IRangeScalar Range, double Factor) { return new RangeScalar(Range.Min * Factor, Range.Max * Factor); }

        /// <summary><see cref="Basics.ClassExtensions.ScaleTo01(IRangeScalar, double)"/> limited to 0..1.</summary>
        public static double ScaleTo01Truncated(this IRangeScalar Range, double Value) { return Math.Max(0, Math.Min(1, Range.ScaleTo01(Value))); }

        // ---------------- point and region selectors

        /// <summary>The selectors that are not of one of the given point types.</summary>
        public static BitmapPointSelector[] Remove(this BitmapPointSelector[] Selectors, params BitmapPointSelector.PointTypes[] Types)
        {
            return Basics.ClassExtensions.Filter(Selectors, bpsx => bpsx != null && System.Array.IndexOf(Types, bpsx.PointType) < 0);
        }
        /// <summary>The selectors of one of the given point types.</summary>
        public static BitmapPointSelector[] Filter(this BitmapPointSelector[] Selectors, params BitmapPointSelector.PointTypes[] Types)
        {
            return Basics.ClassExtensions.Filter(Selectors, bpsx => bpsx != null && System.Array.IndexOf(Types, bpsx.PointType) >= 0);
        }
        /// <summary>The selectors of one of the point types in the set.</summary>
        public static BitmapPointSelector[] Filter(this BitmapPointSelector[] Selectors, Basics.EnumSet<BitmapPointSelector.PointTypes> Types) { return Selectors.Filter(Types == null ? new BitmapPointSelector.PointTypes[0] : Types.ToArray()); }
        /// <summary>The frames of one of the given region types.</summary>
        public static BitmapRegionSelector[] Filter(this BitmapRegionSelector[] Selectors, params BitmapRegionSelector.RegionTypes[] Types)
        {
            return Basics.ClassExtensions.Filter(Selectors, brsx => brsx != null && System.Array.IndexOf(Types, brsx.RegionType) >= 0);
        }

        // ---------------- instantiation arguments

        /// <summary>True for no argument data or data without an argument.</summary>
        public static bool IsEmpty(this IInstantiationArgument Argument) { return Argument == null || Argument.InstantiationArgument == null; }

        /// <summary>True if the argument is an instance of its argument type.</summary>
        public static bool IsValid(this IInstantiationArgument Argument)
        {
            return Argument != null && Argument.InstantiationArgumentType != null && Argument.InstantiationArgumentType.IsInstanceOfType(Argument.InstantiationArgument);
        }

        // ---------------- serialization



        /// <summary>The object serialized into the bytes.</summary>
        public static object DeserializeFromMem(this byte[] Bytes) { return RecurSerializable.DeserializeFromMem(Bytes); }
    }
}
