using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The context of an image: its ImageInfo (meaning of the pixels, frame in the source) and the
    /// SourceInfo of the device it comes from.
    /// </summary>
    public class ImageContext : IRecurSerializable, ICloneable
    {
        const int ClassVersion = 0;

        public ImageContext()
            : this(new ImageInfo(), new SourceInfo())
        { }

        public ImageContext(ImageInfo ImageInfo, SourceInfo SourceInfo)
        {
            this.ImageInfo = ImageInfo ?? new ImageInfo();
            this.SourceInfo = SourceInfo ?? new SourceInfo();
        }

        /// <summary>
        /// The context of the part Frame (in pixels of the image of From) of an image.
        /// </summary>
        public ImageContext(ImageContext From, Rectangle Frame)
            : this(new ImageInfo(From != null ? From.ImageInfo : null, Frame), From != null && From.SourceInfo != null ? From.SourceInfo.Clone() as SourceInfo : null)
        { }

        public ImageInfo ImageInfo;

        public SourceInfo SourceInfo;

        /// <summary>
        /// The full area of the source in source pixels: the source frame (mm) at the image
        /// resolution (dpi). Without a valid source it is the image's own frame.
        /// </summary>
        public Rectangle SourceFullFrame
        {
            get
            {
                if (ImageInfo == null) return Rectangle.Empty;
                if (SourceInfo == null || !SourceInfo.IsValid()) return ImageInfo.Frame;
                return new Rectangle(0, 0,
                    (int)Math.Round(SourceInfo.FrameWidth / 25.4 * ImageInfo.Resolution.X),
                    (int)Math.Round(SourceInfo.FrameHeight / 25.4 * ImageInfo.Resolution.Y));
            }
        }

        public virtual object Clone()
        {
            return new ImageContext(ImageInfo != null ? ImageInfo.Clone() as ImageInfo : null, SourceInfo != null ? SourceInfo.Clone() as SourceInfo : null);
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), ImageInfo);
            info.AddValue(prefix + 2.ToString(), SourceInfo);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            ImageInfo = info.GetValue(prefix + 1.ToString(), typeof(ImageInfo)) as ImageInfo ?? new ImageInfo();
            SourceInfo = info.GetValue(prefix + 2.ToString(), typeof(SourceInfo)) as SourceInfo ?? new SourceInfo();
        }
    }
}
