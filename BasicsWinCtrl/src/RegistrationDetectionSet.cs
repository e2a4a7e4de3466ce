using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Result of one detection case of a registration template on an image: the template regions
    /// as placed in the image for that case (rotation/flip, alignment, scaling mode) and the
    /// fiducial found in each of them (null where none was found), plus the orientation markers
    /// found. Fiducials[i] belongs to TemplateFrames[i].
    /// </summary>
    public class RegistrationDetectionSet : IRecurSerializable, ICloneable
    {
        private const int ClassVersion = 0;

        public RegistrationDetectionSet()
        {
        }

        public RegistrationDetectionSet(RegistrationDetectionSet From)
        {
            Fiducials = From.Fiducials.Convert(bpsx => bpsx != null ? new BitmapPointSelector(bpsx) : null);
            Markers = From.Markers.Convert(bpsx => bpsx != null ? new BitmapPointSelector(bpsx) : null);
            TemplateFrames = (Rectangle[])From.TemplateFrames.Clone();
            BitmapRectangle = From.BitmapRectangle;
            RotateFlipCase = From.RotateFlipCase;
            RegionTemplateContentAlignment = From.RegionTemplateContentAlignment;
            RegionTemplateAxisUnitMode = From.RegionTemplateAxisUnitMode;
        }

        /// <summary>
        /// The fiducial found in each template region, in the order of TemplateFrames.
        /// </summary>
        public BitmapPointSelector[] Fiducials { get; set; } = new BitmapPointSelector[0];

        /// <summary>
        /// The orientation markers found.
        /// </summary>
        public BitmapPointSelector[] Markers { get; set; } = new BitmapPointSelector[0];

        /// <summary>
        /// The fiducials found, then the markers found; regions without a find are left out.
        /// </summary>
        public BitmapPointSelector[] FiducialsAndMarkers
        {
            get { return Fiducials.Append(Markers).Filter(bpsx => bpsx != null); }
        }

        /// <summary>
        /// The template regions in image pixels.
        /// </summary>
        public Rectangle[] TemplateFrames { get; set; } = new Rectangle[0];

        /// <summary>
        /// The image searched.
        /// </summary>
        public Rectangle BitmapRectangle { get; set; }

        public RotateFlipType RotateFlipCase { get; set; }

        public ContentAlignment RegionTemplateContentAlignment { get; set; } = ContentAlignment.TopLeft;

        public AxisUnitModes RegionTemplateAxisUnitMode { get; set; }

        public object Clone()
        {
            return new RegistrationDetectionSet(this);
        }

        public override string ToString()
        {
            return GetType().Name + ".Fiducials=" + Fiducials.Length + ".Markers=" + Markers.Length + "." + RotateFlipCase + "." + RegionTemplateContentAlignment;
        }

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
            info.AddValue(prefix + nameof(Fiducials), Fiducials);
            info.AddValue(prefix + nameof(Markers), Markers);
            info.AddValue(prefix + nameof(TemplateFrames) + "_n", TemplateFrames.Length);
            for (int i = 0; i < TemplateFrames.Length; i++)
                info.AddRectangle(prefix + nameof(TemplateFrames) + "_" + i.ToString(), TemplateFrames[i]);
            info.AddRectangle(prefix + nameof(BitmapRectangle), BitmapRectangle);
            info.AddValue(prefix + nameof(RotateFlipCase), (int)RotateFlipCase);
            info.AddValue(prefix + nameof(RegionTemplateContentAlignment), (int)RegionTemplateContentAlignment);
            info.AddValue(prefix + nameof(RegionTemplateAxisUnitMode), (int)RegionTemplateAxisUnitMode);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + nameof(ClassVersion));
            Fiducials = info.GetValue(prefix + nameof(Fiducials), typeof(BitmapPointSelector[])) as BitmapPointSelector[];
            Markers = info.GetValue(prefix + nameof(Markers), typeof(BitmapPointSelector[])) as BitmapPointSelector[];
            Rectangle[] tf = new Rectangle[info.GetInt32(prefix + nameof(TemplateFrames) + "_n")];
            for (int i = 0; i < tf.Length; i++)
                tf[i] = info.GetRectangle(prefix + nameof(TemplateFrames) + "_" + i.ToString());
            TemplateFrames = tf;
            BitmapRectangle = info.GetRectangle(prefix + nameof(BitmapRectangle));
            RotateFlipCase = (RotateFlipType)info.GetInt32(prefix + nameof(RotateFlipCase));
            RegionTemplateContentAlignment = (ContentAlignment)info.GetInt32(prefix + nameof(RegionTemplateContentAlignment));
            RegionTemplateAxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + nameof(RegionTemplateAxisUnitMode));
        }
    }
}
