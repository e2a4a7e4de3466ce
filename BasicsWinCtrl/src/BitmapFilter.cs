/*
 * A named kernel with an icon, whose setters mark DataChanged when they change something. New
 * filters start with the 1x1 identity kernel, and the copy constructor deep-copies the kernel. The
 * static factories build the identity filter and Gaussian kernels normalized to a sum of 1.
 * Ordering and equality compare the name, then the kernel dimensions, then every weight.
 * Serialization flattens the kernel row by row under keys built from a prefix.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A linear image filter: a kernel Matrix[x, y] of odd width and height whose centre lies on
    /// the filtered pixel; each pixel becomes the kernel-weighted sum of its neighbourhood
    /// (BitmapFiltering.Filter).
    /// </summary>
    public class BitmapFilter : ObjectBaseChangeableModifiable, IRecurSerializable, ICloneable, IComparable
    {
        public BitmapFilter()
        {
            Matrix_ = BitmapFiltering.Matrix11_Identity();
        }

        public BitmapFilter(BitmapFilter From) : base(From)
        {
            Name_ = From.Name_;
            // The kernel array is copied so edits to the copy's weights do not reach the source;
            // the Icon is shared.
            Matrix_ = From.Matrix_ != null ? (float[,])From.Matrix_.Clone() : null;
            Icon_ = From.Icon_;
        }

        private string Name_ = string.Empty;
        public string Name
        {
            get { return Name_; }
            set
            {
                // An unchanged name does not set DataChanged.
                if (Name_ == value) return;
                Name_ = value;
                DataChanged = true;
            }
        }

        private float[,] Matrix_;
        /// <summary>
        /// Kernel, indexed [x, y].
        /// </summary>
        public float[,] Matrix
        {
            get { return Matrix_; }
            set
            {
                // Null becomes the identity kernel, so Matrix_ is never null after this setter;
                // any other array is stored by reference, and each assignment sets DataChanged
                // even if it is the same array.
                if (value == null) value = BitmapFiltering.Matrix11_Identity();
                Matrix_ = value;
                DataChanged = true;
            }
        }

        private Icon Icon_ = Resources.Icons.PreDef.Empty;
        public Icon Icon
        {
            get { return Icon_; }
            set
            {
                if (Icon_ == value) return;
                Icon_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// True when filtering leaves the image unchanged: the centre weight is 1 and all others 0.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                // The centre is [w/2, h/2] with integer division, so it is [1, 1] for a 3x3
                // kernel. Weights are compared exactly, so 0.9999f at the centre is not identity.
                int w = Matrix_.GetLength(0), h = Matrix_.GetLength(1);
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++)
                        if (Matrix_[x, y] != ((x == w / 2 && y == h / 2) ? 1f : 0f))
                            return false;
                return true;
            }
        }

        public static BitmapFilter Identity
        {
            get { return new BitmapFilter { Name = "Identity", Matrix = BitmapFiltering.Matrix11_Identity() }; }
        }

        public static BitmapFilter GaussianBlur33(double Sigma) { return GaussianBlur(3, Sigma); }
        public static BitmapFilter GaussianBlur55(double Sigma) { return GaussianBlur(5, Sigma); }
        public static BitmapFilter GaussianBlur77(double Sigma) { return GaussianBlur(7, Sigma); }
        public static BitmapFilter GaussianBlur99(double Sigma) { return GaussianBlur(9, Sigma); }

        /// <summary>
        /// Gaussian kernel of Length x Length with standard deviation Sigma (pixels), normalized to
        /// a sum of 1.
        /// </summary>
        static BitmapFilter GaussianBlur(int Length, double Sigma)
        {
            // Weights exp(-(dx²+dy²)/(2σ²)) are summed first, and the second pass divides by that
            // sum. For Length 3 and σ 1, the raw weights are 1 at the centre, about 0.607 beside
            // it and 0.368 at the corners; the sum is about 4.90, so the centre becomes about
            // 0.204.
            float[,] m = new float[Length, Length];
            int c = Length / 2;
            double sum = 0;
            for (int x = 0; x < Length; x++)
                for (int y = 0; y < Length; y++)
                    sum += Math.Exp(-((x - c) * (x - c) + (y - c) * (y - c)) / (2 * Sigma * Sigma));
            for (int x = 0; x < Length; x++)
                for (int y = 0; y < Length; y++)
                    m[x, y] = (float)(Math.Exp(-((x - c) * (x - c) + (y - c) * (y - c)) / (2 * Sigma * Sigma)) / sum);
            return new BitmapFilter
            {
                Name = "Gaussian blur " + Length + "x" + Length + " (σ = " + Sigma.ToString("0.0##") + ")",
                Matrix = m,
                Icon = Resources.Icons.PreDef.Empty,
            };
        }

        public virtual object Clone()
        {
            return new BitmapFilter(this);
        }

        public int CompareTo(object obj)
        {
            // Null or any non-BitmapFilter sorts before this filter.
            if (!(obj is BitmapFilter From)) return -1;
            int comp = string.CompareOrdinal(Name_, From.Name_);
            if (comp != 0) return comp;
            // Names compare ordinally first; then width, height and each weight in x-major order.
            comp = Matrix_.GetLength(0).CompareTo(From.Matrix_.GetLength(0));
            if (comp != 0) return comp;
            comp = Matrix_.GetLength(1).CompareTo(From.Matrix_.GetLength(1));
            if (comp != 0) return comp;
            for (int x = 0; x < Matrix_.GetLength(0); x++)
                for (int y = 0; y < Matrix_.GetLength(1); y++)
                {
                    comp = Matrix_[x, y].CompareTo(From.Matrix_[x, y]);
                    if (comp != 0) return comp;
                }
            return 0;
        }

        public override bool Equals(object obj)
        {
            // Filters are equal when their name, size and all weights match.
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // This is consistent with Equals, because equal filters share the name and element
            // count.
            return (Name_ ?? string.Empty).GetHashCode() ^ Matrix_.Length;
        }

        public override string ToString()
        {
            return Name_;
        }

        /// <summary>
        /// The kernel is stored as width, height and its values row by row.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The flat index is y * w + x; for example, entry [2, 1] of a 3x3 kernel goes to index
            // 5.
            int w = Matrix_.GetLength(0), h = Matrix_.GetLength(1);
            float[] m = new float[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    m[y * w + x] = Matrix_[x, y];
            // Keys are prefix_1 for the name, _2 for the width, _3 for the height and _4 for the
            // values; the Icon is not stored.
            info.AddValue(prefix + 1.ToString(), Name_);
            info.AddValue(prefix + 2.ToString(), w);
            info.AddValue(prefix + 3.ToString(), h);
            info.AddValue(prefix + 4.ToString(), m);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Name_ = info.GetString(prefix + 1.ToString());
            int w = info.GetInt32(prefix + 2.ToString()), h = info.GetInt32(prefix + 3.ToString());
            float[] m = info.GetValue(prefix + 4.ToString(), typeof(float[])) as float[];
            // The kernel is rebuilt with the same row-by-row index, so m must hold w * h values.
            Matrix_ = new float[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    Matrix_[x, y] = m[y * w + x];
            DataChanged = true;
        }
    }
}
