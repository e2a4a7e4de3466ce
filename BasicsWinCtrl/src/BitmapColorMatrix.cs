using System;
using System.Drawing.Imaging;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A colour matrix (row vector R, G, B, A, 1 times the matrix) as an object of its own.
    /// </summary>
    public class BitmapColorMatrix : ICloneable
    {
        /// <summary>
        /// The matrix that leaves every colour as it is (a new object on each call).
        /// </summary>
        public static BitmapColorMatrix Identity
        {
            get { return new BitmapColorMatrix(); }
        }

        public BitmapColorMatrix()
        { }

        private ColorMatrix ColorMatrix_ = new ColorMatrix();
        public ColorMatrix ColorMatrix
        {
            get { return ColorMatrix_; }
            set { ColorMatrix_ = value ?? new ColorMatrix(); }
        }

        public object Clone()
        {
            ColorMatrix cm = new ColorMatrix();
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    cm[i, j] = ColorMatrix_[i, j];
            return new BitmapColorMatrix { ColorMatrix_ = cm };
        }
    }
}
