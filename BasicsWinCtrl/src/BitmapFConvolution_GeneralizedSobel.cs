/*
 * Builds a directional derivative kernel as the outer product of an integer difference row and an
 * integer smoothing column, turns it with Modify and scales it, then filters the R, G and B
 * channels of a float bitmap with it. Convolve reads Matrix once and passes each channel through
 * BitmapFiltering.Convolve with the edge mode. Only after that does it write the target, limited
 * to the frames. The four settings raise DataChanged when they change, and they are what
 * CompareTo, Clone and the serialization pair cover.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Generalized Sobel filter: the derivative of the image along x (a difference formula),
    /// smoothed along y (an integration formula), with the kernel rotated by the modification.
    /// The kernel is normalized so that the result is the gradient in image value per pixel; for
    /// example the classic Sobel (trapezoidal, symmetric 2 point) gives 0.5 on both pixels beside a
    /// step of 1.
    /// </summary>
    [DisplayName("Generalized Sobel")]
    [DisplayIconName("ConvolutionFilterEdgeDetectorSobel")]
    [Description("Generalized Sobel filter: directional derivative of the image, smoothed across the direction.")]
    public class BitmapFConvolution_GeneralizedSobel : BitmapConvolution, IBitmapFConvolution
    {
        /// <summary>
        /// Written under key 1 by GetObjectData; SetObjectData reads that key and ignores the
        /// value.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Smoothing weights across the derivative direction.
        /// </summary>
        public enum KernelIntegrationFormulas
        {
            /// <summary>
            /// GetObjectData stores the member values as ints and CompareTo orders by them, so
            /// reordering or inserting members changes how saved data reads back.
            /// </summary>
            Trapezoidal,
            Simpson,
            Boole,
        }

        /// <summary>
        /// Difference formula along the derivative direction.
        /// </summary>
        public enum KernelDifferentiationFormulas
        {
            Symmetric2,
            Right2,
            Symmetric5,
        }

        /// <summary>
        /// Rotation of the kernel, i.e. of the derivative direction.
        /// </summary>
        public enum KernelModifications
        {
            /// <summary>
            /// Rot045, Rot135, Rot225 and Rot315 put the kernel into a larger zero-padded square,
            /// Rot090 and Rot270 swap its sides, and Rot000 and Rot180 keep its size; see Modify.
            /// </summary>
            Rot000,
            Rot045,
            Rot090,
            Rot135,
            Rot180,
            Rot225,
            Rot270,
            Rot315,
        }

        public BitmapFConvolution_GeneralizedSobel()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Used by Clone; the fields are copied directly so no setter fires, and the copy starts
        /// flagged unchanged.
        /// </summary>
        public BitmapFConvolution_GeneralizedSobel(BitmapFConvolution_GeneralizedSobel From) : base(From)
        {
            IntegrationFormula_ = From.IntegrationFormula_;
            DifferentiationFormula_ = From.DifferentiationFormula_;
            Modification_ = From.Modification_;
            EdgeMode_ = From.EdgeMode_;
            DataChanged = false;
        }

        private KernelIntegrationFormulas IntegrationFormula_ = KernelIntegrationFormulas.Trapezoidal;
        public KernelIntegrationFormulas IntegrationFormula
        {
            get { return IntegrationFormula_; }
            // Assigning the current value returns early, so only a real change raises DataChanged;
            // the same pattern holds for the other three settings.
            set { if (IntegrationFormula_ == value) return; IntegrationFormula_ = value; DataChanged = true; }
        }

        private KernelDifferentiationFormulas DifferentiationFormula_ = KernelDifferentiationFormulas.Symmetric2;
        public KernelDifferentiationFormulas DifferentiationFormula
        {
            get { return DifferentiationFormula_; }
            set { if (DifferentiationFormula_ == value) return; DifferentiationFormula_ = value; DataChanged = true; }
        }

        private KernelModifications Modification_ = KernelModifications.Rot000;
        public KernelModifications Modification
        {
            get { return Modification_; }
            set { if (Modification_ == value) return; Modification_ = value; DataChanged = true; }
        }

        private BitmapFilterEdgeMode EdgeMode_ = BitmapFilterEdgeMode.ConstExtrapolation;
        public BitmapFilterEdgeMode EdgeMode
        {
            get { return EdgeMode_; }
            set { if (EdgeMode_ == value) return; EdgeMode_ = value; DataChanged = true; }
        }

        /// <summary>
        /// The column sums 4, 6 and 90 become part of the divisor in Matrix. Any value other than
        /// Simpson or Boole, Trapezoidal included, gets 1, 2, 1.
        /// </summary>
        static int[] IntegrationWeights(KernelIntegrationFormulas Formula)
        {
            switch (Formula)
            {
                case KernelIntegrationFormulas.Simpson: return new[] { 1, 4, 1 };
                case KernelIntegrationFormulas.Boole: return new[] { 7, 32, 12, 32, 7 };
            }
            return new[] { 1, 2, 1 };
        }

        /// <summary>
        /// Each row sums to 0, so flat areas give 0. Dotted with the ramp 0, 1, 2, ... each row
        /// gives exactly Denominator; for Symmetric5 that is -8 + 24 - 4 = 12. Any value other than
        /// Right2 or Symmetric5 gets Symmetric2.
        /// </summary>
        static int[] DifferentiationWeights(KernelDifferentiationFormulas Formula, out int Denominator)
        {
            switch (Formula)
            {
                // The leading 0 keeps the row at three entries, so the difference is taken between
                // the middle entry and the next one rather than around the middle.
                case KernelDifferentiationFormulas.Right2: Denominator = 1; return new[] { 0, -1, 1 };
                case KernelDifferentiationFormulas.Symmetric5: Denominator = 12; return new[] { 1, -8, 0, 8, -1 };
            }
            Denominator = 2;
            return new[] { -1, 0, 1 };
        }

        /// <summary>
        /// The normalized kernel, indexed [x, y].
        /// </summary>
        public float[,] Matrix
        {
            // Rebuilt from the current settings on every read; nothing is cached.
            get
            {
                int[] s = IntegrationWeights(IntegrationFormula_);
                int[] d = DifferentiationWeights(DifferentiationFormula_, out int Denominator);
                // x runs along the difference row and y along the smoothing column, giving 3x3,
                // 3x5, 5x3 or 5x5 before the turn.
                int[,] m = new int[d.Length, s.Length];
                for (int x = 0; x < d.Length; x++)
                    for (int y = 0; y < s.Length; y++)
                        m[x, y] = d[x] * s[y];
                // Turning the integer weights only moves entries, so the divisor below still comes
                // from the unturned s and Denominator.
                m = Modification_.Modify(m);
                int SumS = 0;
                for (int y = 0; y < s.Length; y++) SumS += s[y];
                // Trapezoidal with Symmetric2 gives 1/(4*2) = 1/8, so the entries at y = 1, which
                // are -2, 0 and 2, become -0.25, 0 and 0.25; Boole with Symmetric5 gives 1/(90*12)
                // = 1/1080.
                float Factor = 1f / (SumS * Denominator);
                // Sized from the turned matrix, because a diagonal turn enlarges it and a quarter
                // turn swaps its sides.
                float[,] mf = new float[m.GetLength(0), m.GetLength(1)];
                for (int x = 0; x < mf.GetLength(0); x++)
                    for (int y = 0; y < mf.GetLength(1); y++)
                        mf[x, y] = m[x, y] * Factor;
                return mf;
            }
        }

        /// <summary>
        /// Progress steps 1 to 3 follow the three channel passes and step 4 follows the write pass.
        /// A cancel during the channel passes returns before any pixel of ToBitmapF is written.
        /// </summary>
        public BitmapConvolutionImageInfo Convolve(IBitmapF FromBitmapF, IBitmapF ToBitmapF, BitmapRegionSelector[] Frames, ProgressEventHandler ProgressReport)
        {
            Size sz = FromBitmapF.Size;
            float[,] m = Matrix;
            float[][] Channels = new float[3][];
            for (int c = 0; c < 3; c++)
            {
                // Row-major with index y * Width + x, the same index the write pass reads back.
                // Alpha is not filtered.
                float[] v = new float[sz.Width * sz.Height];
                for (int y = 0; y < sz.Height; y++)
                    for (int x = 0; x < sz.Width; x++)
                    {
                        ColorF cf = FromBitmapF[x, y];
                        v[y * sz.Width + x] = c == 0 ? cf.R : c == 1 ? cf.G : cf.B;
                    }
                Channels[c] = BitmapFiltering.Convolve(v, sz, m, EdgeMode_);
                if (HandleOnProgress(ProgressReport, sz, c + 1, 4)) return BitmapConvolutionImageInfoCanceled();
            }
            // Pixels inside the frames get the filtered R, G and B with the source alpha, and all
            // others are copied from the source. All neighbour reads happened in the channel
            // passes, so this loop reads only the pixel it then writes.
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                {
                    ColorF cf = FromBitmapF[x, y];
                    if (InFrames(Frames, new Point(x, y)))
                    {
                        int i = y * sz.Width + x;
                        // Derivative values can be negative; this method does no clamping.
                        cf = ColorF.FromArgb(cf.A, Channels[0][i], Channels[1][i], Channels[2][i]);
                    }
                    ToBitmapF[x, y] = cf;
                }
            if (HandleOnProgress(ProgressReport, sz, 4, 4)) return BitmapConvolutionImageInfoCanceled();
            return new BitmapConvolutionImageInfo(sz);
        }

        /// <summary>
        /// True without frames, else when one of the frames holds the point.
        /// </summary>
        static bool InFrames(BitmapRegionSelector[] Frames, Point pt)
        {
            if (Frames == null || Frames.Length == 0) return true;
            foreach (var frx in Frames)
            {
                RectangleF Envelope = frx.Frame;
                // The envelope test runs first; a rectangular shape then needs no InSelector call,
                // and one matching frame is enough.
                if (!Envelope.ToRectangle().Contains(pt)) continue;
                if (frx.Shape.IsRectangular() || frx.InSelector(pt, Envelope)) return true;
            }
            return false;
        }

        public override int CompareTo(object obj)
        {
            // An object of any other type gives -1. The settings compare by enum value in the
            // order shown, and inherited state is not compared.
            if (!(obj is BitmapFConvolution_GeneralizedSobel From)) return -1;
            int comp = IntegrationFormula_.CompareTo(From.IntegrationFormula_);
            if (comp != 0) return comp;
            comp = DifferentiationFormula_.CompareTo(From.DifferentiationFormula_);
            if (comp != 0) return comp;
            comp = Modification_.CompareTo(From.Modification_);
            if (comp != 0) return comp;
            return EdgeMode_.CompareTo(From.EdgeMode_);
        }

        public override object Clone()
        {
            return new BitmapFConvolution_GeneralizedSobel(this);
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are prefix_0 for the base, prefix_1 for the version and prefix_2 to prefix_5
            // for the settings as ints; SetObjectData has to read the same numbers.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            info.AddValue(prefix + 2.ToString(), (int)IntegrationFormula_);
            info.AddValue(prefix + 3.ToString(), (int)DifferentiationFormula_);
            info.AddValue(prefix + 4.ToString(), (int)Modification_);
            info.AddValue(prefix + 5.ToString(), (int)EdgeMode_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            info.GetInt32(prefix + 1.ToString());
            // Values are set through the setters, so any value that differs raises DataChanged. An
            // integer outside the members still casts: the weight helpers then use their defaults
            // and Modify returns an all-zero kernel.
            IntegrationFormula = (KernelIntegrationFormulas)info.GetInt32(prefix + 2.ToString());
            DifferentiationFormula = (KernelDifferentiationFormulas)info.GetInt32(prefix + 3.ToString());
            Modification = (KernelModifications)info.GetInt32(prefix + 4.ToString());
            EdgeMode = (BitmapFilterEdgeMode)info.GetInt32(prefix + 5.ToString());
        }
    }
}
