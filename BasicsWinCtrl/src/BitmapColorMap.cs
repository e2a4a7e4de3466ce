using System;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A mapping of pixel colours (ColorF, 0..1) to new colours, applied to a whole image, with a
    /// name, icon and tool tip for the user and a panel to edit its parameters.
    /// </summary>
    public abstract class BitmapColorMap : UserInterfaceItem, IRecurSerializable, ICloneable
    {
        const int ClassVersion = 0;

        protected BitmapColorMap()
        { }

        protected BitmapColorMap(BitmapColorMap From)
            : base(From)
        { }

        /// <summary>
        /// Takes over the name, tool tip and icon of From.
        /// </summary>
        public void CopyFrom(BitmapColorMap From)
        {
            Name = From.Name;
            ToolTipText = From.ToolTipText;
            Icon = From.Icon;
        }

        /// <summary>
        /// True when the parameters allow a mapping.
        /// </summary>
        public abstract bool IsValid();

        /// <summary>
        /// The colour the map turns ColorF into.
        /// </summary>
        public abstract ColorF ColorFMap(ColorF ColorF);

        /// <summary>
        /// Maps every pixel of BitmapF, in place.
        /// </summary>
        public void Map(IBitmapF BitmapF)
        {
            int w = BitmapF.Size.Width, h = BitmapF.Size.Height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    BitmapF[x, y] = ColorFMap(BitmapF[x, y]);
        }

        /// <summary>
        /// Maps every pixel of the image, in place. With AdjustRange the value ranges of the image
        /// info follow the map, so that the pixels keep their physical values: the map is taken
        /// as linear per channel (as a colour range spread is), from the colours it gives for
        /// black and white.
        /// </summary>
        public void Map(BitmapManaged BitmapManaged, bool AdjustRange)
        {
            IBitmapF bf = BitmapManaged.BitmapF;
            Map(bf);
            if (AdjustRange)
            {
                ColorF c0 = ColorFMap(ColorF.FromArgb(1f, 0f, 0f, 0f));
                ColorF c1 = ColorFMap(ColorF.FromArgb(1f, 1f, 1f, 1f));
                ImageInfo ii = BitmapManaged.ImageContext.ImageInfo;
                foreach (ColorChannel ccx in new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
                {
                    IRangeScalar r = ii.Range[ccx];
                    double a = c0.Get(ccx), b = c1.Get(ccx) - c0.Get(ccx);
                    if (r == null || b == 0) continue;
                    // value' = a + b * value, physical = Min + value * Width
                    double w = r.Max - r.Min;
                    ii.Range[ccx] = new RangeScalar(r.Min - a / b * w, r.Min + (1 - a) / b * w);
                }
            }
            BitmapManaged.BitmapF = bf;
        }

        /// <summary>
        /// The panel to edit the parameters, for an image with ImageInfo; null when there are none.
        /// </summary>
        public virtual Control ParameterWinCtrl(ImageInfo ImageInfo)
        {
            return null;
        }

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

        public abstract object Clone();
    }
}
