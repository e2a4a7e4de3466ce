/*
 * Adds Gaussian noise to the red, green and blue channels of each mapped color and keeps alpha as
 * it is. Mean sets the offset and StandardDeviation the spread; one random draw can be shared by
 * all three channels, or each channel can get its own draw. The parameters live in private fields
 * behind properties that set DataChanged and raise their change event only when a value really
 * changes. Constructors, copying and deserialization go through those properties. One settings
 * control per instance is created on request and kept until it is disposed.
 */
namespace BasicsWinCtrl
{
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing;
  using Basics;
  using Numerics;
  using BasicsWinCtrl;

  [DisplayIconName("Noise4")]
  [DisplayName("Gaussian noise")]
  public class BitmapColorMapGaussianNoise : BitmapColorMap, IRecurSerializable, ICloneable
  {
    /// <summary>20% = 0.2.</summary>
    public static float StandardDeviationDefault = 0.01f;
    /// <summary>20% = 0.2.</summary>
    public static float MeanDefault = 0.00f;

    #region static

    /// <summary>
    /// Chooses one of four icons by the size of the deviation: below 0.005 gives Noise1, below 0.01
    /// gives Noise2, below 0.03 gives Noise3, and anything larger gives Noise4. For example, the
    /// default 0.01 is not below 0.01, so it gives Noise3.
    /// </summary>
    static public Icon IconNoise(float StandardDeviation)
    {
      StandardDeviation = Math.Abs(StandardDeviation);

      if (StandardDeviation < 5e-3) return Resources.Icons.PreDef.Noise1;
      else if (StandardDeviation < 1e-2) return Resources.Icons.PreDef.Noise2;
      else if (StandardDeviation < 3e-2) return Resources.Icons.PreDef.Noise3;
      else return Resources.Icons.PreDef.Noise4;
    }

    #endregion

    #region private/protected

    float Mean_ = MeanDefault, StandardDeviation_ = StandardDeviationDefault;
    bool SynchronizeChannels_ = false;
    /// <summary>
    /// All instances share one generator. It is seeded from the clock ticks, and the ticks are
    /// taken modulo int.MaxValue so the seed fits in an int.
    /// </summary>
    static Random Random = new Random((int)(System.DateTime.Now.Ticks % int.MaxValue));
    /// <summary>
    /// Holds the settings control made by ParameterWinCtrl. It is set back to null when that
    /// control is disposed.
    /// </summary>
    BitmapColorMapGaussianNoiseWinCtrl ParameterWinCtrl_;

    #endregion

    #region Constructors

    public BitmapColorMapGaussianNoise() { }

    public BitmapColorMapGaussianNoise(float Mean, float StandardDeviation) : this(Mean, StandardDeviation, false) { }

    /// <summary>
    /// Sets the values through the properties, so a negative deviation is already made positive
    /// before the icon, name and tooltip read it. For example, mean 0.05, deviation -0.02 and
    /// synchronized channels give the name "Gaussian noise 5% ±2% (syn)".
    /// </summary>
    public BitmapColorMapGaussianNoise(float Mean, float StandardDeviation, bool SynchronizeChannels)
    {
      this.Mean = Mean;
      this.StandardDeviation = StandardDeviation;
      this.SynchronizeChannels = SynchronizeChannels;

      Icon = IconNoise(this.StandardDeviation);

      Name = "Gaussian noise " + (Mean != 0 ? Mean.ToString("0.#%") + " " : string.Empty) + 
        "±" + this.StandardDeviation.ToString("0.##%") +
        (SynchronizeChannels ? " (syn)" : string.Empty);

      ToolTipText = "Adds normal distributed noise aka white noise, aka Gaussian noise to the image.\nStandard deviation = " +
       this.StandardDeviation.ToString("0.##%") + (Mean != 0 ? "\nOffset = " + Mean.ToString("0.##%") + " (mean)" : string.Empty) + 
       "\nChannels: " + (SynchronizeChannels ? "synchronized" : "independent");

      // The property setters above have set DataChanged to true, so it is cleared here and a
      // freshly built map does not count as changed.
      DataChanged = false;
    }

    public BitmapColorMapGaussianNoise(BitmapColorMapGaussianNoise From) : base((BitmapColorMap)From)
    {
      Mean = From.Mean;
      StandardDeviation = From.StandardDeviation;
      SynchronizeChannels = From.SynchronizeChannels;
    }

    #endregion

    #region IRecurSerializable Members

    public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix_1 for the deviation, prefix_2 for the mean and prefix_3 for the channel
      // synchronization, and the base class nests under prefix_0. SetObjectData must read the
      // same keys.
      prefix += "_";
      info.AddValue(prefix + 1.ToString(), StandardDeviation_);
      info.AddValue(prefix + 2.ToString(), Mean_);
      info.AddValue(prefix + 3.ToString(), SynchronizeChannels_);
      base.GetObjectData(prefix + 0.ToString(), info, context);
    }

    public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      // Reads the values back through the properties, so a stored negative deviation becomes
      // positive and change events fire only for values that differ.
      StandardDeviation = info.GetSingle(prefix + 1.ToString());
      Mean = info.GetSingle(prefix + 2.ToString());
      SynchronizeChannels = info.GetBoolean(prefix + 3.ToString());
      base.SetObjectData(prefix + 0.ToString(), info, context);
    }

    #endregion

    #region public

    public void CopyFrom(BitmapColorMapGaussianNoise From)
    {
      base.CopyFrom(From);
      Mean = From.Mean;
      StandardDeviation = From.StandardDeviation;
      SynchronizeChannels = From.SynchronizeChannels;
    }

    #region override

    /// <summary>
    /// Only rejects a mean or deviation that is NaN or infinite. SynchronizeChannels is not
    /// checked.
    /// </summary>
    public override bool IsValid()
    {
      return !float.IsNaN(Mean_) && !float.IsInfinity(Mean_) && !float.IsNaN(StandardDeviation_) && !float.IsInfinity(StandardDeviation_);
    }

    /// <summary>
    /// With synchronized channels, one sample v is added to R, G and B alike, which shifts
    /// brightness without tinting. For example, mean 0, deviation 0.01 and a draw of 1.5 add 0.015
    /// to each channel. Otherwise each channel gets its own draw.
    /// </summary>
    public override ColorF ColorFMap(ColorF ColorF)
    {
      if (SynchronizeChannels)
      {
        float v = Mean_ + StandardDeviation_ * (float)Random.NextGaussian();
        return ColorF.FromArgb(ColorF.A,
          ColorF.R + v,
          ColorF.G + v,
          ColorF.B + v,
          true);
      }
      else return ColorF.FromArgb(ColorF.A,
        ColorF.R + Mean_ + StandardDeviation_ * (float)Random.NextGaussian(),
        ColorF.G + Mean_ + StandardDeviation_ * (float)Random.NextGaussian(),
        ColorF.B + Mean_ + StandardDeviation_ * (float)Random.NextGaussian(),
        true);
    }

    /// <summary>
    /// Returns the same control for as long as it is alive and passes it the new ImageInfo on every
    /// call. Once it is disposed, the next call builds a new one.
    /// </summary>
    public override Control ParameterWinCtrl(ImageInfo ImageInfo)
    {
      if (ParameterWinCtrl_ == null)
      {
        ParameterWinCtrl_ = new BitmapColorMapGaussianNoiseWinCtrl(this);
        ParameterWinCtrl_.Disposed += delegate { ParameterWinCtrl_ = null; };
      }
      ParameterWinCtrl_.ImageInfo = ImageInfo;
      return ParameterWinCtrl_;
    }

    #endregion

    #region properties

    /// <summary>The color channels are synchronized to form a grey noise.</summary>
    public bool SynchronizeChannels
    {
      get { return SynchronizeChannels_; }
      set
      {
        // Returning early when the value is unchanged keeps DataChanged and the event from firing
        // for no-op assignments.
        if (SynchronizeChannels_ == value) return; SynchronizeChannels_ = value;
        DataChanged = true; if (SynchronizeChannelsChanged != null) SynchronizeChannelsChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler SynchronizeChannelsChanged;

    /// <summary>Value added to all values.</summary>
    public float Mean
    {
      get { return Mean_; }
      set { if (Mean_ == value) return; Mean_ = value; DataChanged = true; if (MeanChanged != null) MeanChanged(this, EventArgs.Empty); }
    }
    public event EventHandler MeanChanged;

    /// <summary>Standard deviation of the noise, always positive.</summary>
    public float StandardDeviation
    {
      get { return StandardDeviation_; }
      set
      {
        // The absolute value is taken before the comparison, so assigning -0.02 while 0.02 is
        // stored changes nothing and raises no event.
        value = Math.Abs(value);
        if (StandardDeviation_ == value) return; StandardDeviation_ = value;
        DataChanged = true; if (StandardDeviationChanged != null) StandardDeviationChanged(this, EventArgs.Empty);
      }
    }
    public event EventHandler StandardDeviationChanged;

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Builds the clone with the copy constructor, which copies the base state first and then the
    /// three noise parameters.
    /// </summary>
    public override object Clone()
    {
      return new BitmapColorMapGaussianNoise(this);
    }

    #endregion

    #endregion
  }
}
