using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The image object of the program: 16-bit-per-channel RGB pixels (Bitmap64) with their
    /// ImageContext (meaning of the values, frame in the source, source device), a name, the file
    /// it came from, and the selectors placed on it (frames, fiducials, paths). BitmapF gives the
    /// pixels as floats 0..1; Bitmap a System.Drawing.Bitmap for display.
    /// New() creates an object of TypeDefault (BitmapManagedWin unless set); the derived classes add
    /// the reading and writing of image files.
    /// </summary>
    public abstract class BitmapManaged : ObjectBaseExceptionRequester, IRecurSerializable, ICloneable
    {
        const int ClassVersion = 0;

        #region static

        private static Type TypeDefault_ = typeof(BitmapManagedWin);
        /// <summary>
        /// The type New() creates. Only types derived from BitmapManaged are taken; null gives
        /// BitmapManagedWin.
        /// </summary>
        public static Type TypeDefault
        {
            get { return TypeDefault_; }
            set { TypeDefault_ = (value != null && typeof(BitmapManaged).IsAssignableFrom(value) && !value.IsAbstract) ? value : typeof(BitmapManagedWin); }
        }

        /// <summary>
        /// Resolution (dpi) of an image whose resolution is not known.
        /// </summary>
        public static PointF ResolutionDpiDefault = ImageInfo.Resolution_Default;

        /// <summary>
        /// No limit.
        /// </summary>
        public static readonly PointF ResolutionDpiMaxLoadableDefault = new PointF(float.MaxValue, float.MaxValue);
        /// <summary>
        /// Highest resolution (dpi) pixels given to a bitmap may have; pixels of a higher
        /// resolution are reduced to it (averaging), unless LoadRestrictionsSuspend is set.
        /// </summary>
        public static PointF ResolutionDpiMaxLoadable = ResolutionDpiMaxLoadableDefault;

        /// <summary>
        /// While true, pixels are taken regardless of ResolutionDpiMaxLoadable.
        /// </summary>
        public static bool LoadRestrictionsSuspend = false;

        /// <summary>
        /// Whether 16-bit gray and 24-bit RGB images can be loaded (besides 48-bit RGB).
        /// </summary>
        public static bool PixelFormatLoadable_16bppGray = true;
        public static bool PixelFormatLoadable_24bppRgb = true;

        public static BitmapManaged New()
        {
            return Activator.CreateInstance(TypeDefault, true) as BitmapManaged;
        }

        public static BitmapManaged New(string Name)
        {
            BitmapManaged bm = New();
            bm.Name = Name;
            return bm;
        }

        /// <summary>
        /// Reads the image file FileName into a new object of TypeDefault (through its
        /// constructor taking the file name and a text) and names it Name.
        /// </summary>
        public static BitmapManaged New(string FileName, string Name)
        {
            BitmapManaged bm = Activator.CreateInstance(TypeDefault, new object[] { FileName, Name }) as BitmapManaged;
            bm.Name = Name;
            return bm;
        }

        public static BitmapManaged New(Size Size, PointF Resolution)
        {
            BitmapManaged bm = New();
            bm.Bitmap64 = new Bitmap48bppRGB(Size, Resolution);
            return bm;
        }

        #endregion

        #region construction

        protected BitmapManaged()
        {
            Bitmap64_ = new Bitmap48bppRGB(Size.Empty, ResolutionDpiDefault);
            ImageContext_ = new ImageContext(new ImageInfo(Size.Empty, PixelFormat.Format48bppRgb, ResolutionDpiDefault), new SourceInfo());
        }

        protected BitmapManaged(IBitmap64 Bitmap64, ImageContext ImageContext)
            : this()
        {
            CopyFrom(Bitmap64, ImageContext);
        }

        /// <summary>
        /// Empty pixels of the size and resolution (as New(Size, PointF)).
        /// </summary>
        protected BitmapManaged(Size Size, PointF Resolution)
            : this()
        {
            Bitmap64 = new Bitmap48bppRGB(Size, Resolution);
        }

        #endregion

        #region identity

        private string Name_ = string.Empty;
        public string Name
        {
            get { return Name_; }
            set { Name_ = value ?? string.Empty; }
        }

        /// <summary>
        /// The file the image was read from, null if none.
        /// </summary>
        public Uri Uri { get; set; }

        public BitmapTypes BitmapType { get; set; }

        public bool ReadOnly { get; set; }

        private ArrayOfAnyType<string, object> Tags_ = new ArrayOfAnyType<string, object>();
        /// <summary>
        /// Free data attached to the image, by key (e.g. the noise added to it).
        /// </summary>
        public ArrayOfAnyType<string, object> Tags
        {
            get { return Tags_; }
        }

        /// <summary>
        /// Lock to hold while reading or changing the pixels from another thread.
        /// </summary>
        public readonly object AccessLock = new object();

        public RegistrationTemplate RegistrationTemplate { get; set; }

        public RegistrationDetectionSet RegistrationDetectionSet { get; set; }

        #endregion

        #region context

        private ImageContext ImageContext_;
        public ImageContext ImageContext
        {
            get { return ImageContext_; }
            set
            {
                ImageContext_ = value ?? new ImageContext();
                OnImageContextChanged();
            }
        }
        public event EventHandler ImageContextChanged;
        protected void OnImageContextChanged()
        {
            if (ImageContextChanged != null) ImageContextChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dots per inch; kept in the image info and the pixel data alike.
        /// </summary>
        public virtual PointF Resolution
        {
            get { return ImageContext_.ImageInfo.Resolution; }
            set
            {
                ImageContext_.ImageInfo.Resolution = value;
                if (Bitmap64_ != null) Bitmap64_.Resolution = value;
                OnImageContextChanged();
            }
        }

        /// <summary>
        /// The colour range of the whole image.
        /// </summary>
        public ColorRange ColorRange
        {
            get { return ColorRangeOf((BitmapRegionSelector)null); }
        }

        /// <summary>
        /// The colour range (fractions 0..1) of the pixels inside the selector (the whole image if
        /// null).
        /// </summary>
        public ColorRange ColorRangeOf(BitmapRegionSelector Frame)
        {
            Rectangle rc = Frame == null ? Rectangle : Rectangle.Intersect(Rectangle.Round(Frame.Frame), Rectangle);
            ColorRange cr = new ColorRange();
            if (rc.Width <= 0 || rc.Height <= 0) return cr;
            int minR = int.MaxValue, minG = int.MaxValue, minB = int.MaxValue, maxR = int.MinValue, maxG = int.MinValue, maxB = int.MinValue;
            IBitmap64 b = Bitmap64_;
            for (int y = rc.Top; y < rc.Bottom; y++)
                for (int x = rc.Left; x < rc.Right; x++)
                {
                    if (Frame != null && !Frame.InSelector(new PointF(x + 0.5f, y + 0.5f))) continue;
                    Color64 c = b[x, y];
                    minR = Math.Min(minR, c.R); maxR = Math.Max(maxR, c.R);
                    minG = Math.Min(minG, c.G); maxG = Math.Max(maxG, c.G);
                    minB = Math.Min(minB, c.B); maxB = Math.Max(maxB, c.B);
                }
            if (minR > maxR) return cr;
            double f = 1.0 / Color64.ColorChannelMax;
            cr.RangeR = new RangeScalar(minR * f, maxR * f);
            cr.RangeG = new RangeScalar(minG * f, maxG * f);
            cr.RangeB = new RangeScalar(minB * f, maxB * f);
            return cr;
        }

        /// <summary>
        /// True when the pixel values stand for physical values (a range and unit other than the
        /// plain colour channel on R, G and B).
        /// </summary>
        public bool IsMappedImage()
        {
            ImageInfo ii = ImageContext_.ImageInfo;
            if (!ii.IsValid) return false;
            foreach (ColorChannel cc in new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
                if (!ii.UnitId[cc].Equals(Basics.UnitId.ColorChannel)) return true;
            return false;
        }

        /// <summary>
        /// True for a mapped image whose three channels have the same unit.
        /// </summary>
        public bool IsMappedImageToSingleUnit()
        {
            if (!IsMappedImage()) return false;
            ImageInfo ii = ImageContext_.ImageInfo;
            return ii.UnitId[ColorChannel.R].Equals(ii.UnitId[ColorChannel.G]) && ii.UnitId[ColorChannel.R].Equals(ii.UnitId[ColorChannel.B]);
        }

        #endregion

        #region pixels

        private IBitmap64 Bitmap64_;
        private Bitmap Bitmap_;

        /// <summary>
        /// The pixels. Setting takes the given bitmap (not a copy) and its size and resolution;
        /// pixels above ResolutionDpiMaxLoadable are reduced to it first.
        /// </summary>
        public virtual IBitmap64 Bitmap64
        {
            get { return Bitmap64_; }
            set
            {
                if (value != null && !LoadRestrictionsSuspend && (value.Resolution.X > ResolutionDpiMaxLoadable.X || value.Resolution.Y > ResolutionDpiMaxLoadable.Y))
                    value = Reduced(value, ResolutionDpiMaxLoadable);
                Bitmap64_ = value ?? new Bitmap48bppRGB(Size.Empty, Resolution);
                if (!Bitmap64_.Resolution.IsEmpty) ImageContext_.ImageInfo.Resolution = Bitmap64_.Resolution;
                if (ImageContext_.ImageInfo.Frame.Size != Bitmap64_.Size)
                    ImageContext_.ImageInfo.Frame = new Rectangle(ImageContext_.ImageInfo.Frame.Location, Bitmap64_.Size);
                OnBitmapChanged();
            }
        }

        /// <summary>
        /// Bitmap64 at a resolution no higher than ResolutionMax: each new pixel is the mean of
        /// the old pixels whose centres fall into it.
        /// </summary>
        private static IBitmap64 Reduced(IBitmap64 Bitmap64, PointF ResolutionMax)
        {
            float fx = Math.Min(1f, ResolutionMax.X / Bitmap64.Resolution.X);
            float fy = Math.Min(1f, ResolutionMax.Y / Bitmap64.Resolution.Y);
            Size sz = new Size(Math.Max(1, (int)Math.Round(Bitmap64.Size.Width * fx)), Math.Max(1, (int)Math.Round(Bitmap64.Size.Height * fy)));
            fx = sz.Width / (float)Bitmap64.Size.Width;
            fy = sz.Height / (float)Bitmap64.Size.Height;
            Bitmap48bppRGB b = new Bitmap48bppRGB(sz, new PointF(Bitmap64.Resolution.X * fx, Bitmap64.Resolution.Y * fy));
            long[,,] sum = new long[sz.Width, sz.Height, 3];
            int[,] n = new int[sz.Width, sz.Height];
            for (int y = 0; y < Bitmap64.Size.Height; y++)
            {
                int ty = Math.Min(sz.Height - 1, (int)((y + 0.5f) * fy));
                for (int x = 0; x < Bitmap64.Size.Width; x++)
                {
                    int tx = Math.Min(sz.Width - 1, (int)((x + 0.5f) * fx));
                    Color64 c = Bitmap64[x, y];
                    sum[tx, ty, 0] += c.R; sum[tx, ty, 1] += c.G; sum[tx, ty, 2] += c.B;
                    n[tx, ty]++;
                }
            }
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    if (n[x, y] > 0)
                        b[x, y] = Color64.FromArgb(Color64.ColorChannelMax, (int)(sum[x, y, 0] / n[x, y]), (int)(sum[x, y, 1] / n[x, y]), (int)(sum[x, y, 2] / n[x, y]));
            return b;
        }

        /// <summary>
        /// The pixels as floats 0..1 (A, R, G, B). Setting converts the values, truncated to
        /// 0..1, into the 16-bit pixels.
        /// </summary>
        public virtual IBitmapF BitmapF
        {
            get { return Bitmap64_.ToBitmapF(); }
            set
            {
                if (value == null) { Bitmap64 = null; return; }
                Bitmap48bppRGB b = new Bitmap48bppRGB(value.Size, value.Resolution);
                for (int y = 0; y < b.Size.Height; y++)
                    for (int x = 0; x < b.Size.Width; x++)
                        b[x, y] = value[x, y].ToColor64();
                Bitmap64 = b;
            }
        }

        /// <summary>
        /// BitmapF with each channel mapped from 0..1 to the physical range of the image info.
        /// </summary>
        public IBitmapF BitmapFScaledToSI()
        {
            IBitmapF bf = BitmapF;
            ImageInfo ii = ImageContext_.ImageInfo;
            if (ii.Range == null) return bf;
            return bf.ScaleFrom01(ii.Range);
        }

        /// <summary>
        /// Takes pixels in physical values of the unit UnitId (the reverse of BitmapFScaledToSI):
        /// each channel's value range goes into the image info, the pixels become 0..1 of it.
        /// </summary>
        public void BitmapFScaledFromSI(IBitmapF BitmapFSI, IUnitId UnitId)
        {
            ArrayOfAnyType<ColorChannel, IRangeScalar> range = BitmapFSI.Range();
            BitmapF = BitmapFSI.Normalize(range);
            ImageContext_.ImageInfo.Range = range;
            ImageContext_.ImageInfo.UnitIdSetRGB(UnitId);
        }

        /// <summary>
        /// A System.Drawing copy of the pixels for display (32 bpp), made again after each change.
        /// </summary>
        public virtual Bitmap Bitmap
        {
            get
            {
                if (Bitmap_ == null)
                {
                    Size sz = Size;
                    Bitmap bmp = new Bitmap(Math.Max(1, sz.Width), Math.Max(1, sz.Height), PixelFormat.Format32bppArgb);
                    if (!sz.IsEmpty)
                    {
                        BitmapData bd = bmp.LockBits(new Rectangle(Point.Empty, sz), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                        try
                        {
                            byte[] row = new byte[sz.Width * 4];
                            for (int y = 0; y < sz.Height; y++)
                            {
                                for (int x = 0, i = 0; x < sz.Width; x++)
                                {
                                    Color64 c = Bitmap64_[x, y];
                                    row[i++] = (byte)(c.B >> 8);
                                    row[i++] = (byte)(c.G >> 8);
                                    row[i++] = (byte)(c.R >> 8);
                                    row[i++] = 255;
                                }
                                System.Runtime.InteropServices.Marshal.Copy(row, 0, bd.Scan0 + y * bd.Stride, row.Length);
                            }
                        }
                        finally { bmp.UnlockBits(bd); }
                    }
                    if (Resolution.X > 0 && Resolution.Y > 0) bmp.SetResolution(Resolution.X, Resolution.Y);
                    Bitmap_ = bmp;
                }
                return Bitmap_;
            }
        }

        /// <summary>
        /// The image scaled into Size (aspect ratio kept), e.g. for menu icons.
        /// </summary>
        public Bitmap BitmapUserSize(Size Size)
        {
            Bitmap ret = new Bitmap(Math.Max(1, Size.Width), Math.Max(1, Size.Height), PixelFormat.Format32bppArgb);
            if (IsEmpty) return ret;
            float f = Math.Min(Size.Width / (float)Width, Size.Height / (float)Height);
            SizeF s = new SizeF(Width * f, Height * f);
            using (Graphics g = Graphics.FromImage(ret))
                g.DrawImage(Bitmap, new RectangleF((Size.Width - s.Width) / 2, (Size.Height - s.Height) / 2, s.Width, s.Height));
            return ret;
        }

        public event EventHandler BitmapChanged;
        protected void OnBitmapChanged()
        {
            if (Bitmap_ != null) { Bitmap_.Dispose(); Bitmap_ = null; }
            if (BitmapChanged != null) BitmapChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The region of the source (in source pixels) the image shows.
        /// </summary>
        public Rectangle Frame { get { return ImageContext_.ImageInfo.Frame; } }

        public Size Size { get { return Bitmap64_ != null ? Bitmap64_.Size : Size.Empty; } }
        public int Width { get { return Size.Width; } }
        public int Height { get { return Size.Height; } }
        public Rectangle Rectangle { get { return new Rectangle(Point.Empty, Size); } }
        public SizeF SizeF { get { return Size; } }
        public RectangleF RectangleF { get { return new RectangleF(PointF.Empty, Size); } }
        public bool IsEmpty { get { return Size.Width <= 0 || Size.Height <= 0; } }

        /// <summary>
        /// A copy of the pixels inside Rectangle (clipped to the image).
        /// </summary>
        public IBitmap64 Bitmap64Get(Rectangle Rectangle)
        {
            Rectangle rc = Rectangle.Intersect(Rectangle, this.Rectangle);
            Bitmap48bppRGB b = new Bitmap48bppRGB(rc.Size, Resolution);
            for (int y = 0; y < rc.Height; y++)
                for (int x = 0; x < rc.Width; x++)
                    b[x, y] = Bitmap64_[rc.X + x, rc.Y + y];
            return b;
        }

        /// <summary>
        /// Writes the pixels of Bitmap64 into the image with their top left at Location (clipped to
        /// the image).
        /// </summary>
        public void Bitmap64Set(IBitmap64 Bitmap64, Point Location)
        {
            Rectangle rc = Rectangle.Intersect(new Rectangle(Location, Bitmap64.Size), Rectangle);
            for (int y = rc.Top; y < rc.Bottom; y++)
                for (int x = rc.Left; x < rc.Right; x++)
                    Bitmap64_[x, y] = Bitmap64[x - Location.X, y - Location.Y];
            OnBitmapChanged();
        }

        /// <summary>
        /// Moves the image content by (dX, dY) pixels after turning it by AngleDeg about the image
        /// centre; pixels moved in from outside are white. With Selectors the frames, fiducials
        /// and paths move along (by the shift); with Interpolate the pixels are read bilinearly,
        /// else from the nearest pixel. The change is announced by BitmapUpdate.
        /// </summary>
        public void Translate(float dX, float dY, float AngleDeg, bool Selectors, bool Interpolate)
        {
            Size sz = Size;
            Bitmap48bppRGB b = new Bitmap48bppRGB(sz, Resolution);
            double a = AngleDeg * Math.PI / 180.0, cos = Math.Cos(a), sin = Math.Sin(a);
            double cx = (sz.Width - 1) / 2.0, cy = (sz.Height - 1) / 2.0;
            Color64 white = Color64.FromArgb(Color64.ColorChannelMax, Color64.ColorChannelMax, Color64.ColorChannelMax);
            IBitmapF bf = Interpolate ? BitmapF : null;
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                {
                    // Source point: the target point moved back and turned back about the centre.
                    double ux = x - dX - cx, uy = y - dY - cy;
                    double sx = cos * ux + sin * uy + cx, sy = -sin * ux + cos * uy + cy;
                    if (sx < -0.5 || sy < -0.5 || sx > sz.Width - 0.5 || sy > sz.Height - 0.5) { b[x, y] = white; continue; }
                    if (!Interpolate) { b[x, y] = Bitmap64_[Math.Min(sz.Width - 1, (int)Math.Round(sx)), Math.Min(sz.Height - 1, (int)Math.Round(sy))]; continue; }
                    int x0 = Math.Max(0, Math.Min(sz.Width - 1, (int)Math.Floor(sx))), y0 = Math.Max(0, Math.Min(sz.Height - 1, (int)Math.Floor(sy)));
                    int x1 = Math.Min(sz.Width - 1, x0 + 1), y1 = Math.Min(sz.Height - 1, y0 + 1);
                    float fx = (float)Math.Max(0, Math.Min(1, sx - x0)), fy = (float)Math.Max(0, Math.Min(1, sy - y0));
                    ColorF c00 = bf[x0, y0], c10 = bf[x1, y0], c01 = bf[x0, y1], c11 = bf[x1, y1];
                    Func<float, float, float, float, float> mix = (v00, v10, v01, v11) => (v00 * (1 - fx) + v10 * fx) * (1 - fy) + (v01 * (1 - fx) + v11 * fx) * fy;
                    b[x, y] = ColorF.FromArgb(1f, mix(c00.R, c10.R, c01.R, c11.R), mix(c00.G, c10.G, c01.G, c11.G), mix(c00.B, c10.B, c01.B, c11.B)).ToColor64();
                }
            Bitmap64_ = b;
            if (Selectors)
            {
                PointF d = new PointF(dX, dY);
                foreach (BitmapRegionSelector brsx in ~Frames_) brsx.Frame = new RectangleF(brsx.Frame.X + dX, brsx.Frame.Y + dY, brsx.Frame.Width, brsx.Frame.Height);
                foreach (BitmapPointSelector bpsx in ~Fiducials_) bpsx.Point = new PointF(bpsx.Point.X + dX, bpsx.Point.Y + dY);
                foreach (BitmapPathSelector bpsx in ~Paths_) if (bpsx.Path != null) bpsx.Path = bpsx.Path.MoveBy(d);
            }
        }

        /// <summary>
        /// Renews the display copy of the pixels; with RaiseEvent BitmapChanged is raised.
        /// </summary>
        public void BitmapUpdate(bool RaiseEvent)
        {
            if (Bitmap_ != null) { Bitmap_.Dispose(); Bitmap_ = null; }
            if (RaiseEvent && BitmapChanged != null) BitmapChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new image (of the same type) holding one channel of this one in R, G and B; named
        /// after the channel.
        /// </summary>
        public BitmapManaged BitmapChannel(ColorChannel ColorChannel)
        {
            Bitmap48bppRGB b = new Bitmap48bppRGB(Size, Resolution);
            for (int y = 0; y < b.Size.Height; y++)
                for (int x = 0; x < b.Size.Width; x++)
                {
                    int v = Bitmap64_[x, y].Get(ColorChannel);
                    b[x, y] = Color64.FromArgb(Color64.ColorChannelMax, v, v, v, true);
                }
            ImageContext ic = ImageContext_.Clone() as ImageContext;
            ImageInfo ii = ic.ImageInfo;
            IRangeScalar range = ii.Range != null ? ii.Range[ColorChannel] : null;
            IUnitId unit = ii.UnitId != null ? ii.UnitId[ColorChannel] : null;
            string name = ii.Name != null ? ii.Name[ColorChannel] : null;
            foreach (ColorChannel cc in new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B })
            {
                ii.Range[cc] = range != null ? range.Clone() as IRangeScalar : null;
                ii.UnitId[cc] = unit;
                ii.Name[cc] = name;
            }
            BitmapManaged bm = Activator.CreateInstance(GetType(), true) as BitmapManaged;
            bm.CopyFrom(b, ic);
            bm.Name = Name + " " + ColorChannel.ToString();
            bm.BitmapType = BitmapType;
            return bm;
        }

        #endregion

        #region selectors

        private ArrayReadOnlyScalar<BitmapRegionSelector> Frames_ = new BitmapRegionSelector[0];
        public ArrayReadOnlyScalar<BitmapRegionSelector> Frames
        {
            get { return Frames_; }
            set
            {
                Frames_ = value ?? new BitmapRegionSelector[0];
                if (FramesChanged != null) FramesChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler FramesChanged;

        private int FramesLengthMax_ = int.MaxValue;
        public int FramesLengthMax
        {
            get { return FramesLengthMax_; }
            set
            {
                FramesLengthMax_ = Math.Max(0, value);
                if (FramesLengthMaxChanged != null) FramesLengthMaxChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler FramesLengthMaxChanged;

        private ArrayReadOnlyScalar<BitmapPointSelector> Fiducials_ = new BitmapPointSelector[0];
        public ArrayReadOnlyScalar<BitmapPointSelector> Fiducials
        {
            get { return Fiducials_; }
            set
            {
                Fiducials_ = value ?? new BitmapPointSelector[0];
                if (FiducialsChanged != null) FiducialsChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler FiducialsChanged;

        private ArrayReadOnlyScalar<BitmapPathSelector> Paths_ = new BitmapPathSelector[0];
        public ArrayReadOnlyScalar<BitmapPathSelector> Paths
        {
            get { return Paths_; }
            set
            {
                Paths_ = value ?? new BitmapPathSelector[0];
                if (PathsChanged != null) PathsChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler PathsChanged;

        #endregion

        #region hit test

        /// <summary>
        /// The pixel at ImageLocation; Valid when it lies inside the image.
        /// </summary>
        public ImageHitTestInfo ImageHitTest(Point ImageLocation)
        {
            ImageHitTestInfo hti = new ImageHitTestInfo();
            hti.ImageLocation = ImageLocation;
            hti.Valid = Rectangle.Contains(ImageLocation);
            if (hti.Valid) hti.Color64 = Bitmap64_[ImageLocation.X, ImageLocation.Y];
            return hti;
        }

        #endregion

        #region copy

        /// <summary>
        /// Takes the pixels (not a copy) and a copy of the context.
        /// </summary>
        public virtual void CopyFrom(IBitmap64 Bitmap64, ImageContext ImageContext)
        {
            ImageContext_ = ImageContext != null ? ImageContext.Clone() as ImageContext : new ImageContext();
            this.Bitmap64 = Bitmap64;
            OnImageContextChanged();
        }

        /// <summary>
        /// Makes this image a copy of From (as AssignFrom).
        /// </summary>
        public void CopyFrom(BitmapManaged From)
        {
            AssignFrom(From);
        }

        /// <summary>
        /// Makes this image a copy of From: pixels, context, name, file and selectors.
        /// </summary>
        public virtual void AssignFrom(BitmapManaged From)
        {
            if (From == null) return;
            Name_ = From.Name_;
            Uri = From.Uri;
            Origin = From.Origin;
            BitmapType = From.BitmapType;
            ReadOnly = From.ReadOnly;
            Tags_ = From.Tags_.Clone() as ArrayOfAnyType<string, object>;
            RegistrationTemplate = From.RegistrationTemplate;
            RegistrationDetectionSet = From.RegistrationDetectionSet;
            FramesLengthMax_ = From.FramesLengthMax_;
            Frames_ = (~From.Frames_).Convert(fx => fx.Clone() as BitmapRegionSelector);
            Fiducials_ = (~From.Fiducials_).Convert(fx => fx.Clone() as BitmapPointSelector);
            Paths_ = (~From.Paths_).Convert(px => px.Clone() as BitmapPathSelector);
            CopyFrom(From.Bitmap64_ != null ? From.Bitmap64_.Clone() as IBitmap64 : null, From.ImageContext_);
        }

        public virtual object Clone()
        {
            BitmapManaged bm = Activator.CreateInstance(GetType(), true) as BitmapManaged;
            bm.AssignFrom(this);
            return bm;
        }

        #endregion

        #region files and text

        /// <summary>
        /// Writes the image with the file handler registered for the file's extension.
        /// </summary>
        public virtual void BitmapToFile(string FileName)
        {
            IFileHandler<BitmapManaged> fh = BitmapManagedFileHandlerColl.FileExtensionToFileHandler(Path.GetExtension(FileName), false, true);
            if (fh == null) throw new Exception(GetType().Name + ".BitmapToFile: No file handler for '" + FileName + "'.");
            fh.Writer(this, FileName);
        }

        public void BitmapChannelToFile(string FileName, ColorChannel ColorChannel)
        {
            BitmapManaged bm = BitmapChannel(ColorChannel);
            bm.BitmapToFile(FileName);
            bm.Dispose();
        }

        /// <summary>
        /// The R, G and B values of all pixels as CSV (one image row per line, R,G,B per pixel),
        /// headed by the keys BitmapManagedFileHandlerCsv reads. Without ColorRange the values are
        /// physical (the image info range), with it they are the colour values 0..1; both in the
        /// standard unit of their quantity in UnitSystem (SI when null).
        /// </summary>
        public string ToCSV(bool ColorRange, char Separator, IUnitSystem UnitSystem)
        {
            return ToCSV(new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B }, Rectangle, ColorRange, Separator, UnitSystem);
        }

        public string ToCSV(Rectangle Frame, bool ColorRange, char Separator, IUnitSystem UnitSystem)
        {
            return ToCSV(new[] { ColorChannel.R, ColorChannel.G, ColorChannel.B }, Frame, ColorRange, Separator, UnitSystem);
        }

        public string ToCSV(ColorChannel ColorChannel, bool ColorRange, char Separator, IUnitSystem UnitSystem)
        {
            return ToCSV(new[] { ColorChannel }, Rectangle, ColorRange, Separator, UnitSystem);
        }

        public string ToCSV(ColorChannel ColorChannel, Rectangle Frame, bool ColorRange, char Separator, IUnitSystem UnitSystem)
        {
            return ToCSV(new[] { ColorChannel }, Frame, ColorRange, Separator, UnitSystem);
        }

        private string ToCSV(ColorChannel[] Channels, Rectangle Frame, bool ColorRange, char Separator, IUnitSystem UnitSystem)
        {
            Rectangle rc = Rectangle.Intersect(Frame, Rectangle);
            ImageInfo ii = ImageContext_.ImageInfo;
            CultureInfo ci = CultureInfo.CurrentCulture;
            IUnit[] units = new IUnit[Channels.Length];
            IRangeScalar[] ranges = new IRangeScalar[Channels.Length];
            for (int i = 0; i < Channels.Length; i++)
            {
                IUnitId uid = ColorRange || ii.UnitId == null || ii.UnitId[Channels[i]] == null ? Basics.UnitId.ColorChannel : ii.UnitId[Channels[i]];
                units[i] = UnitSystem != null ? UnitSystem[uid] : null;
                ranges[i] = ColorRange || ii.Range == null ? null : ii.Range[Channels[i]];
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("Bitmap" + Separator + Name_ + "\r\n");
            sb.Append("Color channels" + string.Concat(Array.ConvertAll(Channels, ccx => Separator + ccx.DisplayName())) + "\r\n");
            if (units[0] != null)
            {
                sb.Append("Quantity" + string.Concat(Array.ConvertAll(units, ux => Separator + ux.Id.Name)) + "\r\n");
                sb.Append("Unit" + string.Concat(Array.ConvertAll(units, ux => Separator + ux.Standard.Name)) + "\r\n");
            }
            sb.Append("Size W x - H y" + Separator + rc.Width.ToString(ci) + Separator + rc.Height.ToString(ci) + "\r\n");
            sb.Append("Resolution" + Separator + Resolution.X.ToString(ci) + Separator + Resolution.Y.ToString(ci) + Separator + "dpi\r\n");
            float fac = 1.0f / Color64.ColorChannelMax;
            for (int y = rc.Top; y < rc.Bottom; y++)
            {
                for (int x = rc.Left; x < rc.Right; x++)
                {
                    Color64 c = Bitmap64_[x, y];
                    for (int i = 0; i < Channels.Length; i++)
                    {
                        double v = c.Get(Channels[i]) * fac;
                        if (ranges[i] != null) v = ranges[i].Min + v * (ranges[i].Max - ranges[i].Min);
                        if (units[i] != null) v = units[i].Standard.FromSI(v);
                        if (x > rc.Left || i > 0) sb.Append(Separator);
                        sb.Append(v.ToString(ci));
                    }
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// One value per pixel computed by ValueOf from the colour 0..1, given in Unit (SI when
        /// null), as CSV.
        /// </summary>
        public string ToCSV(Rectangle Frame, Func<ColorF, double> ValueOf, char Separator, IUnit Unit)
        {
            Rectangle rc = Rectangle.Intersect(Frame, Rectangle);
            CultureInfo ci = CultureInfo.CurrentCulture;
            StringBuilder sb = new StringBuilder();
            for (int y = rc.Top; y < rc.Bottom; y++)
            {
                for (int x = rc.Left; x < rc.Right; x++)
                {
                    double v = ValueOf(ColorF.FromColor64(Bitmap64_[x, y]));
                    if (Unit != null) v = Unit.Standard.FromSI(v);
                    if (x > rc.Left) sb.Append(Separator);
                    sb.Append(v.ToString(ci));
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The image for the clipboard: as bitmap and as CSV text.
        /// </summary>
        public DataObject ToDataObject()
        {
            DataObject dob = new DataObject();
            dob.SetData(DataFormats.Bitmap, true, Bitmap.Clone());
            dob.SetText(ToCSV(true, '\t', null), TextDataFormat.Text);
            return dob;
        }

        public override string ToString()
        {
            return GetType().Name + " '" + Name_ + "' " + Size.ToString();
        }

        #endregion

        #region serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Name_);
            info.AddValue(prefix + 2.ToString(), Uri != null ? Uri.ToString() : string.Empty);
            info.AddValue(prefix + 3.ToString(), ImageContext_);
            RecurSerializableDrawing.AddSize(info, prefix + 4.ToString(), Size);
            Size sz = Size;
            for (int y = 0; y < sz.Height; y++)
            {
                ulong[] row = new ulong[sz.Width];
                for (int x = 0; x < sz.Width; x++) row[x] = Bitmap64_[x, y].ToArgb();
                info.AddValue(prefix + 5.ToString() + y.ToString(), row);
            }
            info.AddValue(prefix + 6.ToString(), (int)BitmapType);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion = info.GetInt32(prefix + 0.ToString());
            Name_ = info.GetString(prefix + 1.ToString());
            string uri = info.GetString(prefix + 2.ToString());
            Uri = string.IsNullOrEmpty(uri) ? null : new Uri(uri);
            ImageContext ic = info.GetValue(prefix + 3.ToString(), typeof(ImageContext)) as ImageContext;
            Size sz = RecurSerializableDrawing.GetSize(info, prefix + 4.ToString());
            Bitmap48bppRGB b = new Bitmap48bppRGB(sz, ic != null ? ic.ImageInfo.Resolution : ResolutionDpiDefault);
            for (int y = 0; y < sz.Height; y++)
            {
                ulong[] row = info.GetValue(prefix + 5.ToString() + y.ToString(), typeof(ulong[])) as ulong[];
                for (int x = 0; x < sz.Width; x++) b[x, y] = Color64.FromArgb(row[x]);
            }
            BitmapType = (BitmapTypes)info.GetInt32(prefix + 6.ToString());
            CopyFrom(b, ic);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the display bitmap.
        /// </summary>
        public override void Dispose()
        {
            if (Bitmap_ != null)
            {
                Bitmap_.Dispose();
                Bitmap_ = null;
            }
            base.Dispose();
        }

        #endregion
    }
}
