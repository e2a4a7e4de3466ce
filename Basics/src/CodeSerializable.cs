/*
 * Formats doubles and code text for generated source. DblToString writes NaN and the infinities as
 * double constants and other values in invariant scientific notation, then left-pads the result
 * with spaces to DblLengthMin. IndentCode indents every line of a block.
 */
using System;
using System.Globalization;

namespace Basics
{
    public static class CodeSerializable
    {
        public static string DblFormat = "0.0#############E-00";
        public static int DblLengthMin
        {
            get
            {
                return DblLengthMin_;
            }
            set
            {
                // Clamps to 0..100, so 150 stores 100 and -3 stores 0.
                DblLengthMin_ = Math.Max(0, Math.Min(100, value));
            }
        }
        private static int DblLengthMin_ = 15;
        public static string NewLine = Environment.NewLine;
        public static string Indent = "  ";

        public static string DblToString(double val)
        {
            string sRaw;
            if (double.IsNaN(val))
                sRaw = @"double.NaN";
            else if (double.IsPositiveInfinity(val))
                sRaw = @"double.PositiveInfinity";
            else if (double.IsNegativeInfinity(val))
                sRaw = @"double.NegativeInfinity";
            else
                sRaw = val.ToString(DblFormat, CultureInfo.InvariantCulture);
            string sDbl;
            // Longer strings are kept whole: with the default of 15, a 20-character value stays 20
            // characters.
            if (sRaw.Length < DblLengthMin)
            {
                sDbl = new string(' ', DblLengthMin - sRaw.Length) + sRaw;
            }
            else
                sDbl = sRaw;
            return sDbl;
        }

        public static string IndentCode(string code)
        {
            // Indent goes before the first line and after each NewLine, so line breaks written in
            // another form are not indented.
            return Indent + code.Replace(NewLine, NewLine + Indent);
        }
    }
}
