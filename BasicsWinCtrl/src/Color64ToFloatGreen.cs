/*
 * Maps a colour to a float using its green channel alone and ignores R, B and alpha. It has no
 * state, so it serializes only a version number and clones through its copy constructor.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
  [DisplayName("Green mapping")]
  [Description("Green channel.")]
  public class Color64ToFloatGreen : UserInterfaceItem, IColor64ToFloat
  {
  #region Construction
    const int ClassVersion = 0;
    public Color64ToFloatGreen()
    { }
  #endregion // Construction

  #region Copying

    public Color64ToFloatGreen(Color64ToFloatGreen From) : base(From)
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
    /// Green channel. The result is a fraction 0..1 of the channel maximum.
    /// </summary>
    public float Map(Color64 c64)
    {
      // Dividing by the channel maximum as a float keeps the fraction: G = 65535 gives 1 and G =
      // 32768 gives about 0.5, whereas integer division would give 0 for every value below the
      // maximum.
      return c64.G / (float)Color64.ColorChannelMax;
    }

  #endregion // Direct Processing

  #region ICloneable Members

    public virtual object Clone()
    {
      return new Color64ToFloatGreen(this);
    }

  #endregion // ICloneable Members
  }
}
