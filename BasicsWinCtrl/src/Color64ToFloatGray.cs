/*
 * Maps a colour to its gray value as a float fraction of the channel maximum, using the weights
 * 0.299, 0.587 and 0.114. There are no settings, so serialization carries only a version entry
 * under the prefixed keys, and Clone uses the copy constructor.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
  [DisplayName("Gray mapping")]
  [Description("Gray value: 0.299 R + 0.587 G + 0.114 B.")]
  public class Color64ToFloatGray : UserInterfaceItem, IColor64ToFloat
  {
  #region Construction
    const int ClassVersion = 0;
    public Color64ToFloatGray()
    { }
  #endregion // Construction

  #region Copying

    public Color64ToFloatGray(Color64ToFloatGray From) : base(From)
    { }

  #endregion // Copying

  #region Serialization

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      info.AddValue(prefix + 1, ClassVersion);
      base.GetObjectData(prefix + 100, info, context);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      int Version = info.GetInt32(prefix + 1);
      base.SetObjectData(prefix + 100, info, context);
    }

  #endregion // Serialization

  #region Direct Processing

    /// <summary>
    /// Gray value: 0.299 R + 0.587 G + 0.114 B. The result is a fraction 0..1 of the channel maximum.
    /// </summary>
    public float Map(Color64 c64)
    {
      // The weights add up to 1, so white (all three channels 65535) gives 1 up to float rounding.
      // Unlike Color64.Get(Gray), the value is not rounded to an integer.
      return (0.299f * c64.R + 0.587f * c64.G + 0.114f * c64.B) / Color64.ColorChannelMax;
    }

  #endregion // Direct Processing

  #region ICloneable Members

    public virtual object Clone()
    {
      return new Color64ToFloatGray(this);
    }

  #endregion // ICloneable Members
  }
}
