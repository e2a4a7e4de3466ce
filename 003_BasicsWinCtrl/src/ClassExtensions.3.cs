using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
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

        /// <summary>The text when <paramref name="Condition"/> holds, else the empty string.</summary>
        public static string If(this string Text, bool Condition) { return Condition ? Text : string.Empty; }

        // ---------------- numbers

        public static float Max(this float Value1, float Value2) { return Math.Max(Value1, Value2); }

        public static float Min(this float Value1, float Value2) { return Math.Min(Value1, Value2); }

        /// <summary>True if |Value| is below 1E-6.</summary>
        public static bool IsNearZero(this float Value) { return Math.Abs(Value) < 1E-6f; }

        public static int Sign(this int Value) { return Math.Sign(Value); }

        public static int Abs(this int Value) { return Math.Abs(Value); }

        /// <summary>True for any count other than one.</summary>
        public static bool IsPlural(this int Value) { return Value != 1; }

        /// <summary>The number with group separators, e.g. 12,345.</summary>
        public static string ToLongString(this int Value) { return Value.ToString("N0", CultureInfo.CurrentCulture); }

        // ---------------- types

        /// <summary>A new instance of the type made by the constructor that takes the arguments.</summary>
        public static object New(this Type Type, params object[] Arguments) { return Activator.CreateInstance(Type, Arguments); }

        /// <summary>A new instance of the type made by the constructor with the given parameter types.</summary>
        public static object New(this Type Type, Type[] ParameterTypes, object[] Arguments)
        {
            ConstructorInfo ci = Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, ParameterTypes, null);
            if (ci == null) throw new MissingMethodException(Type.FullName, ".ctor");
            return ci.Invoke(Arguments);
        }

        /// <summary>True if the type (or a base type) carries the attribute T.</summary>
        public static bool AttributeAssigned<T>(this Type Type) where T : Attribute { return Type != null && Type.GetCustomAttributes(typeof(T), true).Length > 0; }

        /// <summary>The attribute T of the type (or a base type); null if it has none.</summary>
        public static T Attribute<T>(this Type Type) where T : Attribute
        {
            if (Type == null) return null;
            object[] a = Type.GetCustomAttributes(typeof(T), true);
            return a.Length > 0 ? (T)a[0] : null;
        }

        /// <summary>The icon named by the type's <see cref="DisplayIconNameAttribute"/>; the empty icon if it has none.</summary>
        public static Icon DisplayIcon(this Type Type) { return Type.DisplayIcon(Resources.Icons.PreDef.Empty); }

        /// <summary>The icon named by the type's <see cref="DisplayIconNameAttribute"/>; <paramref name="IconDefault"/> if it has none.</summary>
        public static Icon DisplayIcon(this Type Type, Icon IconDefault)
        {
            DisplayIconNameAttribute dina = Type.Attribute<DisplayIconNameAttribute>();
            return dina == null ? IconDefault : Resources.Icons.Get(dina.IconName);
        }

        // ---------------- arrays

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

        /// <summary>Each element as an array of its own (a column).</summary>
        public static T[][] ToColumnArray<T>(this T[] Array) { return Array.Convert(x => new T[] { x }); }

        // ---------------- serialization

        /// <summary>The object serialized into the bytes.</summary>
        public static object DeserializeFromMem(this byte[] Bytes) { return RecurSerializable.DeserializeFromMem(Bytes); }
    }
}
