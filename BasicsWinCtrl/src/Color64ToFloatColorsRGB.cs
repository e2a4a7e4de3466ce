/*
 * Maps a colour to one float according to a stored ColorsRGB value: either the mean of the chosen
 * channels, or a signed channel difference shifted to centre on 0.5. The selection is the only
 * state; the copy constructor that Clone uses copies it, and serialization writes it as an int.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
  [DisplayName("Color channel selection mapping")]
  [Description("Mean of the selected channels, or half the difference of two channels around 0.5.")]
  public class Color64ToFloatColorsRGB : UserInterfaceItem, IColor64ToFloat
  {
  #region Construction
    const int ClassVersion = 0;
    public Color64ToFloatColorsRGB()
    { }
  #endregion // Construction

  #region Copying

    public Color64ToFloatColorsRGB(Color64ToFloatColorsRGB From) : base(From)
    {
      ColorsRGB_ = From.ColorsRGB_;
    }

  #endregion // Copying

    ColorsRGB ColorsRGB_ = ColorsRGB.RGB;
    /// <summary>
    /// The channels mapped: a selection of R, G and B, or one of the differences dRG, dGB, dBR.
    /// </summary>
    public ColorsRGB ColorsRGB
    {
      get { return ColorsRGB_; }
      set { ColorsRGB_ = value; }
    }

  #region Serialization

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      info.AddValue(prefix + 1, ClassVersion);
      // Stored as the enum's int value, so SetObjectData must read key 2 back and cast it in the
      // same way.
      info.AddValue(prefix + 2, (int)ColorsRGB_);
      base.GetObjectData(prefix + 100, info, context);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      int Version = info.GetInt32(prefix + 1);
      ColorsRGB_ = (ColorsRGB)info.GetInt32(prefix + 2);
      base.SetObjectData(prefix + 100, info, context);
    }

  #endregion // Serialization

  #region Direct Processing

    /// <summary>
    /// A selection of channels gives their mean, a difference gives 0.5 + (first - second) / 2
    /// (as ColorsRGB.ToColorMatrix does), both as fractions 0..1 of the channel maximum. No
    /// channel gives 0.
    /// </summary>
    public float Map(Color64 c64)
    {
      float f = 1f / Color64.ColorChannelMax;
      switch (ColorsRGB_)
      {
        // The three differences are handled before the bit tests below. Example: R = 65535, G = 0
        // gives 0.5 + 0.5 = 1; equal channels give 0.5; R = 0, G = 65535 gives 0.
        case ColorsRGB.dRG: return 0.5f + 0.5f * (c64.R - c64.G) * f;
        case ColorsRGB.dGB: return 0.5f + 0.5f * (c64.G - c64.B) * f;
        case ColorsRGB.dBR: return 0.5f + 0.5f * (c64.B - c64.R) * f;
      }
      // Every other value is read as channel flags. For example, with R and B selected, R = 65535
      // and B = 0 give 65535 / 65535 / 2 = 0.5.
      float sum = 0;
      int n = 0;
      if ((ColorsRGB_ & ColorsRGB.Rxx) != 0) { sum += c64.R; n++; }
      if ((ColorsRGB_ & ColorsRGB.xGx) != 0) { sum += c64.G; n++; }
      if ((ColorsRGB_ & ColorsRGB.xxB) != 0) { sum += c64.B; n++; }
      return n > 0 ? sum * f / n : 0f;
    }

  #endregion // Direct Processing

  #region ICloneable Members

    public virtual object Clone()
    {
      return new Color64ToFloatColorsRGB(this);
    }

  #endregion // ICloneable Members
  }
}
