using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A colour with 16 bits per channel (0 .. ColorChannelMax = 65535). Packed as ulong, A is in
    /// bits 48-63, R in 32-47, G in 16-31 and B in 0-15.
    /// </summary>
    [Serializable]
    public struct Color64
    {
        public const int ColorChannelMax = ushort.MaxValue;

        public static readonly Color64 Empty = new Color64();

        public ushort A;
        public ushort R;
        public ushort G;
        public ushort B;

        /// <summary>
        /// Unless Truncate is set, a channel outside 0 .. ColorChannelMax throws; with Truncate it
        /// is clamped into that range.
        /// </summary>
        public static Color64 FromArgb(int A, int R, int G, int B, bool Truncate)
        {
            return new Color64 { A = ToChannel(A, Truncate), R = ToChannel(R, Truncate), G = ToChannel(G, Truncate), B = ToChannel(B, Truncate) };
        }

        public static Color64 FromArgb(int A, int R, int G, int B) { return FromArgb(A, R, G, B, false); }

        /// <summary>
        /// Opaque colour: alpha is ColorChannelMax.
        /// </summary>
        public static Color64 FromArgb(int R, int G, int B) { return FromArgb(ColorChannelMax, R, G, B, false); }

        public static Color64 FromArgb(ulong Argb)
        {
            return new Color64 { A = (ushort)(Argb >> 48), R = (ushort)(Argb >> 32), G = (ushort)(Argb >> 16), B = (ushort)Argb };
        }

        /// <summary>
        /// The 8-bit channels are spread over the 16-bit range, so 255 becomes 65535.
        /// </summary>
        public static Color64 FromColor32(Color Color)
        {
            return new Color64 { A = (ushort)(Color.A * 257), R = (ushort)(Color.R * 257), G = (ushort)(Color.G * 257), B = (ushort)(Color.B * 257) };
        }

        private static ushort ToChannel(int Value, bool Truncate)
        {
            if (Value < 0 || Value > ColorChannelMax)
            {
                if (!Truncate) throw new ArgumentOutOfRangeException("Color64.FromArgb: channel value = " + Value.ToString() + " outside [0," + ColorChannelMax.ToString() + "].");
                Value = Math.Max(0, Math.Min(ColorChannelMax, Value));
            }
            return (ushort)Value;
        }

        public ulong ToArgb()
        {
            return ((ulong)A << 48) | ((ulong)R << 32) | ((ulong)G << 16) | B;
        }

        /// <summary>
        /// The high byte of each channel.
        /// </summary>
        public Color ToColor32()
        {
            return Color.FromArgb(A >> 8, R >> 8, G >> 8, B >> 8);
        }

        /// <summary>
        /// The value of a channel: A, R, G, B, or their brightness (Gray). Other channels give 0.
        /// </summary>
        public int Get(ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.A: return A;
                case ColorChannel.R: return R;
                case ColorChannel.G: return G;
                case ColorChannel.B: return B;
                case ColorChannel.Gray: return (int)Math.Round(0.299 * R + 0.587 * G + 0.114 * B);
            }
            return 0;
        }

        /// <summary>
        /// The values of the channels of the selection, in the order R, G, B.
        /// </summary>
        public int[] ToArray(ColorsRGB ColorsRGB)
        {
            ColorChannel[] ccs = ColorsRGB.ToColorChannels();
            int[] ret = new int[ccs.Length];
            for (int i = 0; i < ccs.Length; i++) ret[i] = Get(ccs[i]);
            return ret;
        }

        public static explicit operator Color64(Color Color)
        {
            return FromColor32(Color);
        }

        public static bool operator ==(Color64 Color1, Color64 Color2)
        {
            return Color1.A == Color2.A && Color1.R == Color2.R && Color1.G == Color2.G && Color1.B == Color2.B;
        }

        public static bool operator !=(Color64 Color1, Color64 Color2)
        {
            return !(Color1 == Color2);
        }

        public override bool Equals(object obj)
        {
            return obj is Color64 && this == (Color64)obj;
        }

        public override int GetHashCode()
        {
            return ToArgb().GetHashCode();
        }

        public override string ToString()
        {
            return "Color64 [A=" + A.ToString() + ", R=" + R.ToString() + ", G=" + G.ToString() + ", B=" + B.ToString() + "]";
        }
    }
}
