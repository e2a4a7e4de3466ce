using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A colour with one float per channel. 0 .. 1 is the displayable range (1 = ColorChannelMax
    /// of a Color64); values outside it are kept, e.g. for physical values.
    /// </summary>
    [Serializable]
    public struct ColorF
    {
        public static readonly ColorF Empty = new ColorF();

        public float A;
        public float R;
        public float G;
        public float B;

        public static ColorF FromArgb(float A, float R, float G, float B)
        {
            return new ColorF { A = A, R = R, G = G, B = B };
        }

        /// <summary>
        /// Opaque colour: alpha is 1.
        /// </summary>
        public static ColorF FromArgb(float R, float G, float B)
        {
            return new ColorF { A = 1f, R = R, G = G, B = B };
        }

        /// <summary>
        /// Opaque colour; with Truncate each channel is clamped to 0 .. 1.
        /// </summary>
        public static ColorF FromArgb(float R, float G, float B, bool Truncate)
        {
            if (Truncate)
            {
                R = Math.Max(0f, Math.Min(1f, R));
                G = Math.Max(0f, Math.Min(1f, G));
                B = Math.Max(0f, Math.Min(1f, B));
            }
            return FromArgb(R, G, B);
        }

        /// <summary>
        /// With Truncate each channel is clamped to 0 .. 1.
        /// </summary>
        public static ColorF FromArgb(float A, float R, float G, float B, bool Truncate)
        {
            if (Truncate)
            {
                A = Math.Max(0f, Math.Min(1f, A));
                R = Math.Max(0f, Math.Min(1f, R));
                G = Math.Max(0f, Math.Min(1f, G));
                B = Math.Max(0f, Math.Min(1f, B));
            }
            return FromArgb(A, R, G, B);
        }

        public static ColorF FromColor64(Color64 Color64)
        {
            float fac = 1.0f / Color64.ColorChannelMax;
            return new ColorF { A = Color64.A * fac, R = Color64.R * fac, G = Color64.G * fac, B = Color64.B * fac };
        }

        /// <summary>
        /// The channels are clamped to 0 .. 1 and scaled to 0 .. ColorChannelMax.
        /// </summary>
        public Color64 ToColor64()
        {
            return Color64.FromArgb(ToChannel64(A), ToChannel64(R), ToChannel64(G), ToChannel64(B));
        }

        private static int ToChannel64(float Value)
        {
            if (float.IsNaN(Value)) return 0;
            return (int)Math.Round(Math.Max(0f, Math.Min(1f, Value)) * Color64.ColorChannelMax);
        }

        /// <summary>
        /// True when R, G or B is not a number.
        /// </summary>
        public bool IsNaN
        {
            get { return float.IsNaN(R) || float.IsNaN(G) || float.IsNaN(B); }
        }

        public float Get(ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.A: return A;
                case ColorChannel.R: return R;
                case ColorChannel.G: return G;
                case ColorChannel.B: return B;
                case ColorChannel.Gray: return GetGray();
            }
            return 0f;
        }

        /// <summary>
        /// The gray value of the colour (luminance weights 0.299, 0.587, 0.114).
        /// </summary>
        public float GetGray()
        {
            return 0.299f * R + 0.587f * G + 0.114f * B;
        }

        /// <summary>
        /// True when R, G and B each differ by at most Tolerance.
        /// </summary>
        public bool SameAs(ColorF ColorF, float Tolerance)
        {
            return Math.Abs(R - ColorF.R) <= Tolerance && Math.Abs(G - ColorF.G) <= Tolerance && Math.Abs(B - ColorF.B) <= Tolerance;
        }

        public override string ToString()
        {
            return "ColorF [A=" + A.ToString() + ", R=" + R.ToString() + ", G=" + G.ToString() + ", B=" + B.ToString() + "]";
        }
    }
}
