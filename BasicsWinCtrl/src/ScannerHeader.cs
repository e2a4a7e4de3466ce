using System;
using System.ComponentModel;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Identifies a scanner by maker and product and gives the size of its full scan frame (SI
    /// length units, like SourceInfo.FrameWidth/FrameHeight). ScannerHeaderColl holds the known ones.
    /// </summary>
    public class ScannerHeader : IRecurSerializable, ICloneable
    {
        /// <summary>
        /// Empty header, used where an editor needs an object instead of null; it is not valid.
        /// </summary>
        public static ScannerHeader Null => new ScannerHeader();

        public ScannerHeader()
        {
        }

        public ScannerHeader(string Manufacturer, string ProductName, float FrameWidth, float FrameHeight)
        {
            this.Manufacturer = Manufacturer;
            this.ProductName = ProductName;
            FullFrame = new SizeF(FrameWidth, FrameHeight);
        }

        /// <summary>
        /// Header of the scanner a TWAIN source describes; the inverse of
        /// ClassExtensions.ToSourceInfo, so the frame is taken over as it is.
        /// </summary>
        public ScannerHeader(SourceInfo SourceInfo)
        {
            if (SourceInfo == null) return;
            Manufacturer = SourceInfo.Manufacturer;
            ProductName = SourceInfo.ProductName;
            FullFrame = new SizeF(SourceInfo.FrameWidth, SourceInfo.FrameHeight);
        }

        [DisplayName("Manufacturer")]
        public string Manufacturer { get; set; }

        [DisplayName("Product name")]
        public string ProductName { get; set; }

        /// <summary>
        /// Width and height of the full scan frame in m.
        /// </summary>
        /// <summary>
        /// Who made the entry, and when.
        /// </summary>
        [DisplayName("Origin")]
        public string Origin { get; set; } = ObjectBase.Origin_Default;

        [DisplayName("Full frame")]
        public SizeF FullFrame { get; set; } = new SizeF(float.NaN, float.NaN);

        /// <summary>
        /// Valid with a product name and a full frame of positive width and height.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ProductName)
                    && FullFrame.Width > 0 && FullFrame.Height > 0;
            }
        }

        /// <summary>
        /// The full frame in pixels at the given resolution (dpi), starting at (0,0).
        /// </summary>
        public Rectangle FramePix(PointF ResolutionDpi)
        {
            const float MetersPerInch = 0.0254f;
            return new Rectangle(0, 0,
                (int)Math.Round(FullFrame.Width / MetersPerInch * ResolutionDpi.X),
                (int)Math.Round(FullFrame.Height / MetersPerInch * ResolutionDpi.Y));
        }

        public object Clone()
        {
            return new ScannerHeader(Manufacturer, ProductName, FullFrame.Width, FullFrame.Height) { Origin = Origin };
        }

        public override string ToString()
        {
            return ProductName + " (" + Manufacturer + ")";
        }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Manufacturer);
            info.AddValue(prefix + 2.ToString(), ProductName);
            info.AddValue(prefix + 3.ToString(), FullFrame.Width);
            info.AddValue(prefix + 4.ToString(), FullFrame.Height);
            info.AddValue(prefix + 5.ToString(), Origin);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            Manufacturer = info.GetString(prefix + 1.ToString());
            ProductName = info.GetString(prefix + 2.ToString());
            FullFrame = new SizeF(info.GetSingle(prefix + 3.ToString()), info.GetSingle(prefix + 4.ToString()));
            Origin = info.GetString(prefix + 5.ToString());
        }
    }
}
