using System;

namespace Basics
{
    /// <summary>
    /// Characters of a string, combined character by character.
    /// </summary>
    public struct chars
    {
        /// <summary>
        /// The characters.
        /// </summary>
        private char[] c;
        /// <summary>
        /// Characters of a string.
        /// </summary>
        public static explicit operator chars(string s) { return new chars { c = s == null ? new char[0] : s.ToCharArray() }; }
        /// <summary>
        /// String of the characters.
        /// </summary>
        public static explicit operator string(chars c) { return new string(c.c ?? new char[0]); }
        /// <summary>
        /// Exclusive-or of each character with the character at the same place of the other, the shorter one repeated to the length of the longer one.
        /// </summary>
        public static chars operator ^(chars c1, chars c2)
        {
            char[] a = c1.c ?? new char[0], b = c2.c ?? new char[0];
            if (a.Length == 0 || b.Length == 0) return new chars { c = a.Length == 0 ? b : a };
            char[] r = new char[Math.Max(a.Length, b.Length)];
            for (int i = 0; i < r.Length; i++) r[i] = (char)(a[i % a.Length] ^ b[i % b.Length]);
            return new chars { c = r };
        }
    }
}
