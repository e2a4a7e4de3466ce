/*
 * Holds a distance for a bitmap comparison parameter, plus a default value with its unit and
 * allowed range, and round-trips them through prefixed key-value serialization. Setters replace
 * NaN or null with the static defaults and ignore equal values; any other value sets DataChanged,
 * so copying or loading marks only real changes. Records carry a -1.0 marker that separates
 * versioned data from records that stored the distance directly. Clone goes through the copy
 * constructor into CopyFrom.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Basics;
namespace BasicsWinCtrl
{
  public class BitmapComparerParameterDistance : BitmapComparerParameter, IRecurSerializable, ICloneable
  {
    #region Constants, enums and flags

    private const int ClassVersion = 1;

    private static IUnitId DefaultValueUnitIdDefault = UnitId.RelativeError;
    private static double DefaultValueDefault = 1.0;
    private static IRangeScalar DefaultValueRangeDefault = new RangeScalar(0.0, 1000.0);

    #endregion // Constants, enums and flags

    #region Data elements

    /// <summary>
    /// Stored in SI metres: ToString multiplies by 1000, so 0.002 prints as "2 mm", and ToolTipText
    /// converts it from SI.
    /// </summary>
    private double Distance_ = 0.002;
    private double DefaultValue_ = DefaultValueDefault;
    private IUnitId DefaultValueUnitId_ = DefaultValueUnitIdDefault;
    private IRangeScalar DefaultValueRange_ = DefaultValueRangeDefault;

    #endregion // Data elements

    #region Construction and destruction

    public BitmapComparerParameterDistance() { }

    public BitmapComparerParameterDistance(BitmapComparerParameterDistance From) : base(From)
    {
      CopyFrom(From);
    }

    public BitmapComparerParameterDistance(BitmapComparerParameter From) : base(From) { }
    #endregion // Construction and destruction

    #region Serialization and stream-IO

    public override void GetObjectData(
      string prefix,
      ISerializationInfo info, IStreamingContext context
    )
    {
      // Keys nest: the base class writes under prefix_0, and this class uses prefix_1 to prefix_4.
      prefix += "_";
      base.GetObjectData(prefix + "0", info, context);
      // A -1.0 marker under key 1 tells SetObjectData that the version and the distance follow
      // under 1a and 1b.
      info.AddValue(prefix + "1", -1.0);
      info.AddValue(prefix + "1" + "a", ClassVersion);
      info.AddValue(prefix + "1" + "b", Distance);
      info.AddValue(prefix + "2", DefaultValue);
      info.AddValue(prefix + "3", DefaultValueUnitId.Guid.ToString());
      info.AddValue(prefix + "4", DefaultValueRange);
    }

    public override void SetObjectData(
      string prefix,
      ISerializationInfo info, IStreamingContext context
    )
    {
      prefix += "_";
      base.SetObjectData(prefix + "0", info, context);
      // This local hides the constant and stays 0 for records without the marker, so the unit and
      // range keys are then not read and keep their current values.
      int ClassVersion = 0;
      double val_1 = info.GetDouble(prefix + "1");
      if (val_1 == -1.0)
      {
        ClassVersion= info.GetInt32(prefix + "1" + "a");
        Distance = info.GetDouble(prefix + "1" + "b");
      }
      else
        Distance = val_1;
      DefaultValue = info.GetDouble(prefix + "2");
      if (ClassVersion >= 1)
      {
        Guid DefaultValueUnitId_Guid = new Guid(info.GetString(prefix + "3"));
        // First throws if no unit in the default system has the stored Guid.
        DefaultValueUnitId = UnitSystem.Default.Ids.First(uix => uix.Guid.CompareTo(DefaultValueUnitId_Guid) == 0);
        // If the stored object is not an IRangeScalar, the as-cast gives null and the setter
        // substitutes the default range of 0 to 1000.
        DefaultValueRange = info.GetValue(prefix + "4", typeof(IRangeScalar)) as IRangeScalar;
      }
    }
    #endregion // Serialization and stream-IO

    #region Data element access

    public double Distance
    {
      get { return Distance_; }
      set
      {
        if (Distance_ == value)
          return;
        Distance_ = value;
        DataChanged= true;
      }
    }

    public double DefaultValue
    {
      get { return DefaultValue_; }
      set
      {
        // Without this, a NaN would never compare equal to the stored value, so it would always be
        // taken as a change.
        if (double.IsNaN(value)) value = DefaultValueDefault;
        if (DefaultValue_ == value)
          return;
        DefaultValue_ = value;
        DataChanged = true;
      }
    }

    public IUnitId DefaultValueUnitId
    {
      get { return DefaultValueUnitId_; }
      set
      {
        if (value == null) value = DefaultValueUnitIdDefault;
        // Compared with SameAs rather than by reference, so an equivalent unit does not set
        // DataChanged.
        if (DefaultValueUnitId_.SameAs(value))
          return;
        DefaultValueUnitId_ = value;
        DataChanged = true;
      }
    }

    public IRangeScalar DefaultValueRange
    {
      get { return DefaultValueRange_; }
      set
      {
        if (value == null) value = DefaultValueRangeDefault;
        if (DefaultValueRange_.SameAs(value))
          return;
        DefaultValueRange_ = value;
        DataChanged= true;
      }
    }

    #endregion // Data element access

    #region ICloneable
    public override void CopyFrom(BitmapComparerParameter From)
    {
      base.CopyFrom(From);
      // For any other parameter type only the base data is copied, and this class's fields keep
      // their values.
      if (From is BitmapComparerParameterDistance)
      {
        BitmapComparerParameterDistance b = From as BitmapComparerParameterDistance;
        Distance = b.Distance;
        DefaultValue = b.DefaultValue;
        DefaultValueUnitId = b.DefaultValueUnitId;
        DefaultValueRange = b.DefaultValueRange.CloneSmart();
        ReferenceMappingRangeCutoffValue = From.ReferenceMappingRangeCutoffValue;
        ReferenceMappingRangeCutoffDefaultValue = From.ReferenceMappingRangeCutoffDefaultValue;
      }
    }

    public override string ToolTipText
    {
      get
      {
        // The distance is shown in the default unit system's small-length unit.
        return base.ToolTipText + " Dis=" + Unit.UnitStringFromSI(Distance, UnitSystem.Default[UnitId.LengthSmall]);
      }
    }


    public override object Clone()
    {
      return new BitmapComparerParameterDistance(this);
    }
    #endregion // ICloneable

    #region ToString

    public override string ToString()
    {
      // For example, Distance 0.002 and DefaultValue 1.0 append ".Distance=2 mm.Default=1 "
      // followed by the unit's short name.
      return base.ToString() + ".Distance=" + (Distance * 1000).ToString("0.# mm")
        + ".Default=" + DefaultValue.ToString("0.## ") + DefaultValueUnitId_.SI.ShortName;
    }
    #endregion // ToString

  }

}
