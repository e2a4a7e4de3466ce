/*
 * A sensitivity parameter holding a spatial shift as a PointF. Its ParameterValue is kept equal to
 * the squared norm of that shift. It serializes a version number, the base data and the shift
 * under keys derived from the given prefix.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
  [Unit("206128F8-F940-4663-B63C-EBB4EA39AA17", "Length")]
  public class BitmapManagedComparerSensitivityDataParameter_SpatialShift : BitmapManagedComparerSensitivityDataParameter, BitmapManagedComparerSensitivityData.IParameter, ICloneable, IRecurSerializable
  {
    private const int ClassVersion = 0;

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys get an "_" separator: with prefix "p", the version goes under "p_0", the base class
      // uses prefix "p_1", and the shift goes under "p_10".
      prefix += "_";

      info.AddValue(prefix + 0.ToString(), ClassVersion);
      base.GetObjectData(prefix + 1.ToString(), info, context);

      RecurSerializableDrawing.AddPointF(info, prefix + 10.ToString(), SpatialShift);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";

      int Version = info.GetInt32(prefix + 0.ToString());
      base.SetObjectData(prefix + 1.ToString(), info, context);

      SpatialShift = RecurSerializableDrawing.GetPointF(info, prefix + 10.ToString());
    }

    /// <summary>
    /// The default shift is PointF.Empty, so ParameterValue starts at 0.
    /// </summary>
    public BitmapManagedComparerSensitivityDataParameter_SpatialShift() : this(PointF.Empty) { }

    private System.Drawing.PointF SpatialShift_;
    public System.Drawing.PointF SpatialShift
    {
      get { return SpatialShift_; }
      // Every assignment recomputes ParameterValue. For example, a shift of (3, 4) gives 25, so
      // the two values never drift apart.
      private set
      {
        SpatialShift_ = value;
        ParameterValue = SpatialShift_.NormSqr();
      }
    }

    public BitmapManagedComparerSensitivityDataParameter_SpatialShift(System.Drawing.PointF SpatialShift) { this.SpatialShift = SpatialShift; }
    /// <summary>
    /// The copy takes the base data from From and then reassigns the shift, which recomputes
    /// ParameterValue.
    /// </summary>
    public BitmapManagedComparerSensitivityDataParameter_SpatialShift(BitmapManagedComparerSensitivityDataParameter_SpatialShift From) : base(From) { this.SpatialShift = From.SpatialShift; }

    public override string ToString() { return GetType().Name + ".ParameterValue=" + ParameterValue.ToString() + ".SpatialShift=" + SpatialShift.ToString(); }
  }
}
