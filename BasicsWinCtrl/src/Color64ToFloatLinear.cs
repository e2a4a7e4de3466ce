/*
 * Maps a colour to the unweighted mean of red, green and blue, as a fraction of the channel
 * maximum; alpha is ignored. It has no settings of its own, so it stores only a version under its
 * prefixed keys and clones through the copy constructor.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
  [DisplayName("Linear RGB mapping")]
  [Description("Mean of red, green and blue.")]
  public class Color64ToFloatLinear : UserInterfaceItem, IColor64ToFloat
  {
  #region Construction
    const int ClassVersion = 0;
    public Color64ToFloatLinear()
    { }
  #endregion // Construction

  #region Copying

    public Color64ToFloatLinear(Color64ToFloatLinear From) : base(From)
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
    /// Mean of red, green and blue. The result is a fraction 0..1 of the channel maximum.
    /// </summary>
    public float Map(Color64 c64)
    {
      // The integer sum is at most 3 × 65535 = 196605, well within int. Dividing by the same value
      // as a float maps white to 1 and, for example, R = 65535 alone to about 0.333.
      return (c64.R + c64.G + c64.B) / (3f * Color64.ColorChannelMax);
    }

  #endregion // Direct Processing

  #region ICloneable Members

    public virtual object Clone()
    {
      return new Color64ToFloatLinear(this);
    }

  #endregion // ICloneable Members
  }
}
