using System;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The value of one colour channel of the pixel.
    /// </summary>
    public class BitmapColorTranslationFromColorChannel : BitmapColorTranslation
    {
        public readonly ColorChannel ColorChannel;

        public BitmapColorTranslationFromColorChannel(ColorChannel ColorChannel)
        {
            this.ColorChannel = ColorChannel;
            Name = ColorChannel.DisplayName();
        }

        public override double Color64Translation(Color64 Color64)
        {
            return Color64.Get(ColorChannel);
        }
    }
}
