/*
 * Maps a floating-point color to one float, the Euclidean length of its red, green and blue parts,
 * and supports copying, cloning, comparison and prefixed key-value serialization.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
  [DisplayName("Square root RGB mapping")]
  [DisplayIconName("ColorMapSquareRGB")]
  [Description("Square root of sum of squares.")]
  public class ColorFToFloatSquare : UserInterfaceItem, IColorFToFloat
  {
  #region Construction
    const int ClassVersion = 0;
    public ColorFToFloatSquare()
    { }
  #endregion // Construction

  #region Copying

  public ColorFToFloatSquare(ColorFToFloatSquare From) : base(From)
    { }

  #endregion // Copying

  #region Serialization

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      // With prefix "m", the version goes under key "m_1" and base data under prefix "m_100";
      // SetObjectData reads the same keys.
      info.AddValue(prefix + 1, 0);
      base.GetObjectData(prefix+100, info, context);
    }
    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      int Version = info.GetInt32(prefix + 1);
      base.SetObjectData(prefix+100, info, context);
    }
    #endregion // Serialization

    #region Direct Processing

    public float Map(ColorF cF)
    {
      // Summed in double precision, then converted: R=0.6, G=0.8, B=0 gives sqrt(0.36+0.64) = 1.0.
      return Math.Sqrt(cF.R * cF.R + cF.G * cF.G + cF.B * cF.B).ToFloat();
    }

    #endregion // Direct Processing

    #region ICloneable Members

    public virtual object Clone()
    {
      return new ColorFToFloatSquare(this);
    }

    #endregion // ICloneable Members

    #region IEqualContentComparer Members

    public bool SameAs(IColorFToFloat Object)
    {
      // No fields of its own, so any instance of this class matches; null or another mapping type
      // does not.
      ColorFToFloatSquare O = Object as ColorFToFloatSquare;
      if (O == null)
        return false;
      return true;
    }

    #endregion
  }
}
