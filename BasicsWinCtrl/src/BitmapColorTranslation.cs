using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Turns a pixel colour into one value, e.g. for charts and line statistics:
    /// Color64Translation gives the value on the channel scale (0 .. ColorChannelMax),
    /// Color64TranslationRange the same value as a fraction 0 .. 1 of it. Id tells translations
    /// apart (a clone keeps it).
    /// </summary>
    public abstract class BitmapColorTranslation : ICloneable
    {
        public Guid Id = Guid.NewGuid();

        public string Name = string.Empty;

        public abstract double Color64Translation(Color64 Color64);

        public virtual double Color64TranslationRange(Color64 Color64)
        {
            return Color64Translation(Color64) / Color64.ColorChannelMax;
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
