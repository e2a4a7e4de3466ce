using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A colour with one double per channel; 0 .. ColorChannelMax (= 1) is the regular range.
    /// </summary>
    [Serializable]
    public struct ColorDbl
    {
        public const double ColorChannelMax = 1.0;

        public static readonly ColorDbl Empty = new ColorDbl();

        public double A;
        public double R;
        public double G;
        public double B;

        /// <summary>
        /// No range check: values outside 0 .. ColorChannelMax are kept as given.
        /// </summary>
        public static ColorDbl FromArgbUnchecked(double A, double R, double G, double B)
        {
            return new ColorDbl { A = A, R = R, G = G, B = B };
        }

        /// <summary>
        /// With Truncate a channel outside 0 .. ColorChannelMax is clamped into it; without, it is
        /// kept as given.
        /// </summary>
        public static ColorDbl FromArgb(double A, double R, double G, double B, bool Truncate)
        {
            return new ColorDbl { A = ToChannel(A, Truncate, false), R = ToChannel(R, Truncate, false), G = ToChannel(G, Truncate, false), B = ToChannel(B, Truncate, false) };
        }

        public static ColorDbl FromArgb(double A, double R, double G, double B) { return FromArgb(A, R, G, B, false); }

        /// <summary>
        /// Opaque colour (alpha = ColorChannelMax).
        /// </summary>
        public static ColorDbl FromArgb(double R, double G, double B) { return FromArgb(ColorChannelMax, R, G, B, false); }

        /// <summary>
        /// Opaque colour. Truncate clamps to 0 .. ColorChannelMax; otherwise Check decides whether
        /// a value outside that range throws or is kept.
        /// </summary>
        public static ColorDbl FromArgb(double R, double G, double B, bool Truncate, bool Check)
        {
            return new ColorDbl { A = ColorChannelMax, R = ToChannel(R, Truncate, Check), G = ToChannel(G, Truncate, Check), B = ToChannel(B, Truncate, Check) };
        }

        private static double ToChannel(double Value, bool Truncate, bool Check)
        {
            if (Value < 0 || Value > ColorChannelMax)
            {
                if (Truncate) return Math.Max(0, Math.Min(ColorChannelMax, Value));
                if (Check) throw new ArgumentOutOfRangeException("ColorDbl.FromArgb: channel value = " + Value.ToString() + " outside [0," + ColorChannelMax.ToString() + "].");
            }
            return Value;
        }

        public double Get(ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.A: return A;
                case ColorChannel.R: return R;
                case ColorChannel.G: return G;
                case ColorChannel.B: return B;
                case ColorChannel.Gray: return 0.299 * R + 0.587 * G + 0.114 * B;
            }
            return 0;
        }

        public override string ToString()
        {
            return "ColorDbl [A=" + A.ToString() + ", R=" + R.ToString() + ", G=" + G.ToString() + ", B=" + B.ToString() + "]";
        }
    }
}
