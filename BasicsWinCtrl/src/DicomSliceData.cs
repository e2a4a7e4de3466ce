using Basics;
using System;
using System.Text;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The meta data of a MRI slice.
    /// </summary>
    public class DicomSliceData: ObjectBase, IRecurSerializable
    {
        /// <summary>
        /// The index for the slice amont the Dicoms and the order order of the dicoms in volume.
        /// </summary>
        public int Index;
        /// <summary>
	    /// The z-position in [m] in the Cube3D of the Dicom file.
	    /// </summary>
	    public double BitmapCube3D_Z_m;
        /// <summary>
        /// The top left position in [m]
        /// </summary>
        public PointDbl3D TopLeft_m;
	    /// <summary>
	    /// The horizontal x-axis in [m] of the bitmap.
	    /// </summary>
	    public PointDbl3D BasisX;
        /// <summary>
        /// The vertical y-axis in [m] of the bitmap.
        /// </summary>
        public PointDbl3D BasisY;

        #region IRecurSerializable Members

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Each field key is the prefix plus "_" plus a fixed number; the numbers must match
            // between GetObjectData and SetObjectData.
            prefix += "_";
            TopLeft_m.GetObjectData(prefix + 0.ToString(), info, context);
            BasisX.GetObjectData(prefix + 1.ToString(), info, context);
            BasisY.GetObjectData(prefix + 2.ToString(), info, context);
            // Key 3 is never written; Origin, Index and the z-position sit at keys 4 to 6.
            info.AddValue(prefix + 4.ToString(), Origin);
            info.AddValue(prefix + 5.ToString(), Index);
            info.AddValue(prefix + 6.ToString(), BitmapCube3D_Z_m);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Read in the same order and with the same keys as written, so data saved by
            // GetObjectData restores field for field.
            TopLeft_m.SetObjectData(prefix + 0.ToString(), info, context);
            BasisX.SetObjectData(prefix + 1.ToString(), info, context);
            BasisY.SetObjectData(prefix + 2.ToString(), info, context);
            Origin = info.GetString(prefix + 4.ToString());
            Index = info.GetInt32(prefix + 5.ToString());
            BitmapCube3D_Z_m = info.GetDouble(prefix + 6.ToString());
        }

        #endregion
    }

}
