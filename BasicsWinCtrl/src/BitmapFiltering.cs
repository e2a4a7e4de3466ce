using System;
using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Applies BitmapFilter kernels to bitmaps in place. The kernel centre lies on the filtered
    /// pixel: To[x, y] = sum over i, j of Matrix[i, j] * From[x + i - w/2, y + j - h/2]; beyond the
    /// image edge the values come from the edge mode (constant extrapolation unless given).
    /// </summary>
    public static class BitmapFiltering
    {
        /// <summary>
        /// The 1x1 kernel that leaves an image unchanged.
        /// </summary>
        public static float[,] Matrix11_Identity()
        {
            return new float[,] { { 1f } };
        }

        public static void Filter(this IBitmapF BitmapF, BitmapFilter BitmapFilter)
        {
            Filter(BitmapF, BitmapFilter.Matrix, BitmapFilterEdgeMode.ConstExtrapolation);
        }

        public static void Filter(this IBitmapF BitmapF, float[,] Matrix, BitmapFilterEdgeMode EdgeMode)
        {
            Size sz = BitmapF.Size;
            ColorF[,] From = new ColorF[sz.Width, sz.Height];
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    From[x, y] = BitmapF[x, y];
            float[] R = Channel(From, c => c.R), G = Channel(From, c => c.G), B = Channel(From, c => c.B);
            R = Convolve(R, sz, Matrix, EdgeMode);
            G = Convolve(G, sz, Matrix, EdgeMode);
            B = Convolve(B, sz, Matrix, EdgeMode);
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    BitmapF[x, y] = ColorF.FromArgb(From[x, y].A, R[y * sz.Width + x], G[y * sz.Width + x], B[y * sz.Width + x]);
        }

        public static void Filter(this IBitmapFGray BitmapFGray, BitmapFilter BitmapFilter)
        {
            Size sz = BitmapFGray.Size;
            float[] v = new float[sz.Width * sz.Height];
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    v[y * sz.Width + x] = BitmapFGray[x, y];
            v = Convolve(v, sz, BitmapFilter.Matrix, BitmapFilterEdgeMode.ConstExtrapolation);
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    BitmapFGray[x, y] = v[y * sz.Width + x];
        }

        /// <summary>
        /// 16 bit channels: results are rounded and kept within 0 .. Color64.ColorChannelMax.
        /// </summary>
        public static void Filter(this IBitmap64 Bitmap64, BitmapFilter BitmapFilter)
        {
            if (BitmapFilter == null || BitmapFilter.IsIdentity) return;
            Size sz = Bitmap64.Size;
            Color64[,] From = new Color64[sz.Width, sz.Height];
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    From[x, y] = Bitmap64[x, y];
            float[] R = Convolve(Channel(From, c => c.R), sz, BitmapFilter.Matrix, BitmapFilterEdgeMode.ConstExtrapolation);
            float[] G = Convolve(Channel(From, c => c.G), sz, BitmapFilter.Matrix, BitmapFilterEdgeMode.ConstExtrapolation);
            float[] B = Convolve(Channel(From, c => c.B), sz, BitmapFilter.Matrix, BitmapFilterEdgeMode.ConstExtrapolation);
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                {
                    int i = y * sz.Width + x;
                    Bitmap64[x, y] = Color64.FromArgb(From[x, y].A, (int)Math.Round(R[i]), (int)Math.Round(G[i]), (int)Math.Round(B[i]), true);
                }
        }

        static float[] Channel<T>(T[,] Pixels, Func<T, float> Value)
        {
            int w = Pixels.GetLength(0), h = Pixels.GetLength(1);
            float[] v = new float[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    v[y * w + x] = Value(Pixels[x, y]);
            return v;
        }

        /// <summary>
        /// Kernel-weighted sums over the row-major values v of an image of size sz.
        /// </summary>
        public static float[] Convolve(float[] v, Size sz, float[,] Matrix, BitmapFilterEdgeMode EdgeMode)
        {
            int mw = Matrix.GetLength(0), mh = Matrix.GetLength(1);
            int cx = mw / 2, cy = mh / 2;
            float[] r = new float[v.Length];
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                {
                    double s = 0;
                    for (int j = 0; j < mh; j++)
                        for (int i = 0; i < mw; i++)
                        {
                            float m = Matrix[i, j];
                            if (m != 0)
                                s += m * Value(v, sz, x + i - cx, y + j - cy, EdgeMode);
                        }
                    r[y * sz.Width + x] = (float)s;
                }
            return r;
        }

        /// <summary>
        /// Pixel value at (x, y), extrapolated by the edge mode when outside the image: first along
        /// y within the column, then along x.
        /// </summary>
        static float Value(float[] v, Size sz, int x, int y, BitmapFilterEdgeMode EdgeMode)
        {
            return Extrapolate(xx => Extrapolate(yy => v[yy * sz.Width + xx], sz.Height, y, EdgeMode), sz.Width, x, EdgeMode);
        }

        static float Extrapolate(Func<int, float> f, int n, int k, BitmapFilterEdgeMode EdgeMode)
        {
            if (k >= 0 && k < n) return f(k);
            int order = EdgeMode == BitmapFilterEdgeMode.BiQuadratic ? 2 : EdgeMode == BitmapFilterEdgeMode.BiLinear ? 1 : 0;
            order = Math.Min(order, n - 1);
            // Distance t from the edge pixel, counted outwards, and the edge pixels e0, e1, e2
            // going inwards.
            int t = k < 0 ? -k : k - (n - 1);
            Func<int, float> e = i => f(k < 0 ? i : n - 1 - i);
            switch (order)
            {
                case 1: return e(0) + t * (e(0) - e(1));
                case 2:
                    // Quadratic through the edge pixels at -0, -1, -2, evaluated at +t.
                    return e(0) * (t + 1) * (t + 2) / 2f - e(1) * t * (t + 2) + e(2) * t * (t + 1) / 2f;
            }
            return e(0);
        }
    }
}
