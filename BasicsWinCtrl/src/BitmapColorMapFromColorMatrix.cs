/*
 * Maps each pixel colour through a 5 by 5 colour matrix held in a BitmapColorMatrix. The property
 * setter and deserialization both keep the matrix non-null. Clones get their own deep copy of the
 * matrix, and it is saved as 25 floats next to the base class data under prefix + "_100".
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Maps each colour through a colour matrix; results are clamped to 0..1.
    /// </summary>
    [DisplayName("Color matrix")]
    public class BitmapColorMapFromColorMatrix : BitmapColorMap
    {
        const int ClassVersion = 0;

        BitmapColorMatrix BitmapColorMatrix_ = BitmapColorMatrix.Identity;

        public BitmapColorMapFromColorMatrix()
        {
            Name = "Color matrix";
            ToolTipText = "Maps the colors by a color matrix.";
        }

        public BitmapColorMapFromColorMatrix(BitmapColorMatrix BitmapColorMatrix)
            : this()
        {
            this.BitmapColorMatrix = BitmapColorMatrix;
        }

        public BitmapColorMapFromColorMatrix(BitmapColorMapFromColorMatrix From)
            : base(From)
        {
            // Clones the matrix, so editing the copy's 25 entries leaves the source map unchanged.
            BitmapColorMatrix_ = From.BitmapColorMatrix_.Clone() as BitmapColorMatrix;
        }

        public BitmapColorMatrix BitmapColorMatrix
        {
            get { return BitmapColorMatrix_; }
            set { BitmapColorMatrix_ = value ?? BitmapColorMatrix.Identity; DataChanged = true; }
        }

        public override bool IsValid()
        {
            return BitmapColorMatrix_ != null;
        }

        public override ColorF ColorFMap(ColorF ColorF)
        {
            return ColorF.Translate(BitmapColorMatrix_.ColorMatrix);
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1, ClassVersion);
            float[] m = new float[25];
            // Flattens row by row: entry i sits at row i / 5 and column i % 5, so i = 7 is row 1,
            // column 2.
            for (int i = 0; i < 25; i++) m[i] = BitmapColorMatrix_.ColorMatrix[i / 5, i % 5];
            info.AddValue(prefix + 2, m);
            base.GetObjectData(prefix + 100, info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int Version = info.GetInt32(prefix + 1);
            float[] m = info.GetValue(prefix + 2, typeof(float[])) as float[];
            // Starts from a fresh identity, so a missing array or one whose length is not 25
            // leaves the map as the identity.
            BitmapColorMatrix_ = BitmapColorMatrix.Identity;
            if (m != null && m.Length == 25)
                for (int i = 0; i < 25; i++) BitmapColorMatrix_.ColorMatrix[i / 5, i % 5] = m[i];
            base.SetObjectData(prefix + 100, info, context);
        }

        public override object Clone()
        {
            return new BitmapColorMapFromColorMatrix(this);
        }
    }
}
