using System;
using System.Drawing;
using System.Drawing.Imaging;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// What the pixels of an image mean and where they come from: per colour channel the name, the
    /// unit and the value range that 0..1 of the pixel value stands for; the resolution; the frame
    /// the image covers in the pixels of its source (e.g. the full scanner area); the pixel format
    /// and the light path of the scan.
    /// </summary>
    public class ImageInfo : IRecurSerializable, ICloneable, IModifiable
    {
        const int ClassVersion = 0;

        /// <summary>
        /// Reflective or transmissive scan. Serialized as int.
        /// </summary>
        public enum LightPathModes
        {
            Undefined,
            Reflective,
            Transmissive
        }

        /// <summary>
        /// Resolution of an image whose resolution is not known: 96 dpi, the resolution the
        /// point-dose scan frames are given in (TwainAcquisitionButton).
        /// </summary>
        public static PointF Resolution_Default = new PointF(96f, 96f);

        public ImageInfo()
        {
            Id = Guid.NewGuid();
            Resolution_ = Resolution_Default;
            Range_ = RangeDefault();
            UnitId_ = UnitIdDefault();
            Name_ = NameDefault();
        }

        public ImageInfo(Size Size, PixelFormat PixelFormat)
            : this()
        {
            Frame_ = new Rectangle(Point.Empty, Size);
            PixelFormat_ = PixelFormat;
        }

        public ImageInfo(Size Size, PixelFormat PixelFormat, PointF Resolution)
            : this(Size, PixelFormat)
        {
            Resolution_ = Resolution;
        }

        /// <summary>
        /// The info of a part of an image: Frame (in pixels of the image described by From) is
        /// taken to source pixels; everything else is copied.
        /// </summary>
        public ImageInfo(ImageInfo From, Rectangle Frame)
            : this()
        {
            if (From != null)
            {
                CopyFrom(From);
                Id = Guid.NewGuid();
                Frame_ = From.RectangleToSource(Frame);
            }
            else
                Frame_ = Frame;
        }

        private static ArrayOfAnyType<ColorChannel, IRangeScalar> RangeDefault()
        {
            var r = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
            r[ColorChannel.R] = new RangeScalar(0, 1);
            r[ColorChannel.G] = new RangeScalar(0, 1);
            r[ColorChannel.B] = new RangeScalar(0, 1);
            return r;
        }

        private static ArrayOfAnyType<ColorChannel, IUnitId> UnitIdDefault()
        {
            var u = new ArrayOfAnyType<ColorChannel, IUnitId>();
            u[ColorChannel.R] = Basics.UnitId.ColorChannel;
            u[ColorChannel.G] = Basics.UnitId.ColorChannel;
            u[ColorChannel.B] = Basics.UnitId.ColorChannel;
            return u;
        }

        private static ArrayOfAnyType<ColorChannel, string> NameDefault()
        {
            var n = new ArrayOfAnyType<ColorChannel, string>();
            n[ColorChannel.R] = "red";
            n[ColorChannel.G] = "green";
            n[ColorChannel.B] = "blue";
            return n;
        }

        /// <summary>
        /// Identifies the image; a clone keeps it, the info of a part gets a new one.
        /// </summary>
        public Guid Id;

        public event EventHandler DataModified;

        private void OnDataModified()
        {
            if (DataModified != null) DataModified(this, EventArgs.Empty);
        }

        private ArrayOfAnyType<ColorChannel, string> Name_;
        public ArrayOfAnyType<ColorChannel, string> Name
        {
            get { return Name_; }
            set { Name_ = value ?? new ArrayOfAnyType<ColorChannel, string>(); OnDataModified(); }
        }

        private ArrayOfAnyType<ColorChannel, IUnitId> UnitId_;
        public ArrayOfAnyType<ColorChannel, IUnitId> UnitId
        {
            get { return UnitId_; }
            set { UnitId_ = value ?? new ArrayOfAnyType<ColorChannel, IUnitId>(); OnDataModified(); }
        }

        private ArrayOfAnyType<ColorChannel, IRangeScalar> Range_;
        /// <summary>
        /// Per channel, the physical values that the pixel values 0 and 1 stand for.
        /// </summary>
        public ArrayOfAnyType<ColorChannel, IRangeScalar> Range
        {
            get { return Range_; }
            set { Range_ = value ?? new ArrayOfAnyType<ColorChannel, IRangeScalar>(); OnDataModified(); }
        }

        public void RangeSetRGB(double Min, double Max)
        {
            Range_[ColorChannel.R] = new RangeScalar(Min, Max);
            Range_[ColorChannel.G] = new RangeScalar(Min, Max);
            Range_[ColorChannel.B] = new RangeScalar(Min, Max);
            OnDataModified();
        }

        public void UnitIdSetRGB(IUnitId UnitId)
        {
            UnitId_[ColorChannel.R] = UnitId;
            UnitId_[ColorChannel.G] = UnitId;
            UnitId_[ColorChannel.B] = UnitId;
            OnDataModified();
        }

        private PointF Resolution_;
        /// <summary>
        /// Dots per inch in x and y (the SI cast of Unit.Resolution).
        /// </summary>
        public PointF Resolution
        {
            get { return Resolution_; }
            set { Resolution_ = value; OnDataModified(); }
        }

        private Rectangle Frame_ = Rectangle.Empty;
        /// <summary>
        /// The region of the source (in source pixels) this image shows.
        /// </summary>
        public Rectangle Frame
        {
            get { return Frame_; }
            set { Frame_ = value; OnDataModified(); }
        }

        /// <summary>
        /// The frame in metres, from the frame in pixels and the resolution (dpi).
        /// </summary>
        public RectangleF FrameAbs
        {
            get
            {
                float mx = 0.0254f / (Resolution_.X != 0 ? Resolution_.X : 1f);
                float my = 0.0254f / (Resolution_.Y != 0 ? Resolution_.Y : 1f);
                return new RectangleF(Frame_.X * mx, Frame_.Y * my, Frame_.Width * mx, Frame_.Height * my);
            }
        }

        private PointF FrameInaccuracy_ = PointF.Empty;
        /// <summary>
        /// How far (in pixels) the frame may be off its true place in the source.
        /// </summary>
        public PointF FrameInaccuracy
        {
            get { return FrameInaccuracy_; }
            set { FrameInaccuracy_ = value; OnDataModified(); }
        }

        private bool SourceSwappedXY_ = false;
        /// <summary>
        /// True when the image x axis is the source y axis (an image turned by 90 degrees).
        /// </summary>
        public bool SourceSwappedXY
        {
            get { return SourceSwappedXY_; }
            set { SourceSwappedXY_ = value; OnDataModified(); }
        }

        private PixelFormat PixelFormat_ = PixelFormat.Format48bppRgb;
        public PixelFormat PixelFormat
        {
            get { return PixelFormat_; }
            set { PixelFormat_ = value; OnDataModified(); }
        }

        public int BitsPerPixel
        {
            get { return Image.GetPixelFormatSize(PixelFormat_); }
        }

        private LightPathModes LightPathMode_ = LightPathModes.Undefined;
        public LightPathModes LightPathMode
        {
            get { return LightPathMode_; }
            set { LightPathMode_ = value; OnDataModified(); }
        }

        /// <summary>
        /// Set on a scan target: the acquisition loads these parameters into the source.
        /// </summary>
        public bool LoadParameters { get; set; }

        private ArrayOfAnyType<string, CoordinateSystemF> CoordinateSystem_ = new ArrayOfAnyType<string, CoordinateSystemF>();
        /// <summary>
        /// Registrations of this image: the coordinate system to each reference image, keyed by
        /// the reference's Id.
        /// </summary>
        public ArrayOfAnyType<string, CoordinateSystemF> CoordinateSystem
        {
            get { return CoordinateSystem_; }
        }

        /// <summary>
        /// Colour palette of an indexed image, null otherwise.
        /// </summary>
        public ColorPalette Palette { get; set; }

        /// <summary>
        /// Image pixel to source pixel.
        /// </summary>
        public Point PointToSource(int X, int Y)
        {
            if (SourceSwappedXY_) return new Point(Frame_.X + Y, Frame_.Y + X);
            return new Point(Frame_.X + X, Frame_.Y + Y);
        }

        public Point PointToSource(Point Point) { return PointToSource(Point.X, Point.Y); }

        /// <summary>
        /// Source pixel to image pixel.
        /// </summary>
        public Point PointToImage(int X, int Y)
        {
            if (SourceSwappedXY_) return new Point(Y - Frame_.Y, X - Frame_.X);
            return new Point(X - Frame_.X, Y - Frame_.Y);
        }

        public Point PointToImage(Point Point) { return PointToImage(Point.X, Point.Y); }

        public Rectangle RectangleToSource(Rectangle Rectangle)
        {
            Point p = PointToSource(Rectangle.Location);
            return SourceSwappedXY_ ? new Rectangle(p, new Size(Rectangle.Height, Rectangle.Width)) : new Rectangle(p, Rectangle.Size);
        }

        public Rectangle RectangleToImage(Rectangle Rectangle)
        {
            Point p = PointToImage(Rectangle.Location);
            return SourceSwappedXY_ ? new Rectangle(p, new Size(Rectangle.Height, Rectangle.Width)) : new Rectangle(p, Rectangle.Size);
        }

        /// <summary>
        /// Valid when the red, green and blue channels each have a range and a unit.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (Range_ == null || UnitId_ == null) return false;
                foreach (ColorChannel cc in new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
                    if (Range_[cc] == null || UnitId_[cc] == null) return false;
                return true;
            }
        }

        public void CopyFrom(ImageInfo From)
        {
            Id = From.Id;
            Name_ = From.Name_ != null ? From.Name_.Clone() as ArrayOfAnyType<ColorChannel, string> : new ArrayOfAnyType<ColorChannel, string>();
            UnitId_ = From.UnitId_ != null ? From.UnitId_.Clone() as ArrayOfAnyType<ColorChannel, IUnitId> : new ArrayOfAnyType<ColorChannel, IUnitId>();
            Range_ = new ArrayOfAnyType<ColorChannel, IRangeScalar>();
            if (From.Range_ != null)
                foreach (ColorChannel cc in From.Range_.ToIndexArray())
                    Range_[cc] = From.Range_[cc] != null ? From.Range_[cc].Clone() as IRangeScalar : null;
            Resolution_ = From.Resolution_;
            Frame_ = From.Frame_;
            FrameInaccuracy_ = From.FrameInaccuracy_;
            SourceSwappedXY_ = From.SourceSwappedXY_;
            PixelFormat_ = From.PixelFormat_;
            LightPathMode_ = From.LightPathMode_;
            Palette = From.Palette;
            CoordinateSystem_ = new ArrayOfAnyType<string, CoordinateSystemF>();
            if (From.CoordinateSystem_ != null)
                foreach (string key in From.CoordinateSystem_.ToIndexArray())
                    CoordinateSystem_[key] = From.CoordinateSystem_[key] != null ? From.CoordinateSystem_[key].Clone() as CoordinateSystemF : null;
            OnDataModified();
        }

        public virtual object Clone()
        {
            ImageInfo ii = new ImageInfo();
            ii.CopyFrom(this);
            return ii;
        }

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // The per-channel values are written as plain arrays (channel numbers and values). The
            // values are read back in the order they are written.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Id.ToString());
            ColorChannel[] cn = Name_.ToIndexArray(), cu = UnitId_.ToIndexArray(), cr = Range_.ToIndexArray();
            info.AddValue(prefix + 2.ToString(), Array.ConvertAll(cn, ccx => (int)ccx));
            info.AddValue(prefix + 3.ToString(), Name_.ToObjectArray(cn));
            info.AddValue(prefix + 4.ToString(), Array.ConvertAll(cu, ccx => (int)ccx));
            info.AddValue(prefix + 5.ToString(), UnitId_.ToObjectArray(cu));
            info.AddValue(prefix + 6.ToString(), Array.ConvertAll(cr, ccx => (int)ccx));
            info.AddValue(prefix + 7.ToString(), Range_.ToObjectArray(cr));
            RecurSerializableDrawing.AddPointF(info, prefix + 8.ToString(), Resolution_);
            RecurSerializableDrawing.AddRectangle(info, prefix + 9.ToString(), Frame_);
            RecurSerializableDrawing.AddPointF(info, prefix + 10.ToString(), FrameInaccuracy_);
            info.AddValue(prefix + 11.ToString(), SourceSwappedXY_);
            info.AddValue(prefix + 12.ToString(), (int)PixelFormat_);
            info.AddValue(prefix + 13.ToString(), (int)LightPathMode_);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            Id = new Guid(info.GetString(prefix + 1.ToString()));
            Name_ = new ArrayOfAnyType<ColorChannel, string>(Channels(info.GetValue(prefix + 2.ToString(), typeof(int[]))), info.GetValue(prefix + 3.ToString(), typeof(string[])) as string[] ?? new string[0]);
            ColorChannel[] cu = Channels(info.GetValue(prefix + 4.ToString(), typeof(int[])));
            IUnitId[] units = info.GetValue(prefix + 5.ToString(), typeof(IUnitId[])) as IUnitId[] ?? new IUnitId[0];
            UnitId_ = new ArrayOfAnyType<ColorChannel, IUnitId>(cu, Array.ConvertAll(units, uix => uix != null ? uix.ToPreDef() : null));
            Range_ = new ArrayOfAnyType<ColorChannel, IRangeScalar>(Channels(info.GetValue(prefix + 6.ToString(), typeof(int[]))), info.GetValue(prefix + 7.ToString(), typeof(IRangeScalar[])) as IRangeScalar[] ?? new IRangeScalar[0]);
            Resolution_ = RecurSerializableDrawing.GetPointF(info, prefix + 8.ToString());
            Frame_ = RecurSerializableDrawing.GetRectangle(info, prefix + 9.ToString());
            FrameInaccuracy_ = RecurSerializableDrawing.GetPointF(info, prefix + 10.ToString());
            SourceSwappedXY_ = info.GetBoolean(prefix + 11.ToString());
            PixelFormat_ = (PixelFormat)info.GetInt32(prefix + 12.ToString());
            LightPathMode_ = (LightPathModes)info.GetInt32(prefix + 13.ToString());
        }

        private static ColorChannel[] Channels(object Numbers)
        {
            int[] n = Numbers as int[] ?? new int[0];
            return Array.ConvertAll(n, ix => (ColorChannel)ix);
        }

        public override string ToString()
        {
            return base.ToString() + "." + Frame_.ToString() + "." + Resolution_.ToString();
        }
    }
}
