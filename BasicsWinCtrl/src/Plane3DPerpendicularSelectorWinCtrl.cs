using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
  /// <summary>
  /// Cuts a plane perpendicular to one of the axes out of a stack of slices (a cube: slice i lies
  /// at height BitmapCube3D_Z_m[i]) and shows the interpolated image in an editor. The control
  /// block on top selects the plane (Cube3DPlanes: X-Y is parallel to the slices, X-Z and Y-Z
  /// stand upright) and its position along the remaining axis. Between two slices, and along the
  /// slice axes, values are interpolated linearly. The upright planes are sampled along Z with
  /// BitmapInterpolationResolutionDpi.Y, or with the slice resolution if
  /// BitmapInterpolationResolutionEnforceIsotropy is set.
  /// </summary>
  public class Plane3DPerpendicularSelectorWinCtrl : BaseControl, IRecurSerializable, IPausable
  {
    const int ClassVersion = 0;

    private ComboBox cb_Plane;
    private UnitNumberTrackBarWinCtrl unt_Position;
    private BitmapManagedEditorWinCtrl bme_ResultImage;
    private bool UpdateActive;
    private bool InterpolationPending;

    public Plane3DPerpendicularSelectorWinCtrl()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      cb_Plane = new ComboBox();
      unt_Position = new UnitNumberTrackBarWinCtrl();
      bme_ResultImage = new BitmapManagedEditorWinCtrl();
      SuspendLayout();
      //
      // cb_Plane
      //
      cb_Plane.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Plane.Name = "cb_Plane";
      foreach (Cube3DPlanes p in new[] { Cube3DPlanes.XY, Cube3DPlanes.XZ, Cube3DPlanes.YZ }) cb_Plane.Items.Add(p.DisplayName());
      cb_Plane.SelectedIndex = 0;
      cb_Plane.SelectedIndexChanged += cb_Plane_SelectedIndexChanged;
      //
      // unt_Position
      //
      unt_Position.Name = "unt_Position";
      unt_Position.TextX = "Position";
      unt_Position.UnitId = UnitId.Length;
      unt_Position.ValueEntered += unt_Position_ValueEntered;
      //
      // bme_ResultImage
      //
      bme_ResultImage.Name = "bme_ResultImage";
      //
      // Plane3DPerpendicularSelectorWinCtrl
      //
      Controls.Add(cb_Plane);
      Controls.Add(unt_Position);
      Controls.Add(bme_ResultImage);
      Name = "Plane3DPerpendicularSelectorWinCtrl";
      Size = new Size(300, 300);
      Load += (s, e) => UpdateLayout();
      SizeChanged += (s, e) => UpdateLayout();
      ResumeLayout(false);
    }

    void UpdateLayout()
    {
      Size b = SizeControlBlock;
      cb_Plane.Bounds = new Rectangle(0, 0, Math.Min(120, ClientSize.Width / 3), cb_Plane.PreferredSize.Height);
      unt_Position.Bounds = new Rectangle(cb_Plane.Right + 3, 0, Math.Max(0, ClientSize.Width - cb_Plane.Right - 3), b.Height);
      bme_ResultImage.Bounds = new Rectangle(0, b.Height + 3, ClientSize.Width, Math.Max(0, ClientSize.Height - b.Height - 3));
    }

    /// <summary>Size of the control block (plane and position) above the image.</summary>
    public Size SizeControlBlock
    {
      get { return new Size(ClientSize.Width, Math.Max(cb_Plane.PreferredSize.Height, 2 * cb_Plane.PreferredSize.Height + 6)); }
    }

    #region Display

    /// <summary>Shows the axis label of the position slider.</summary>
    public bool ShowAxisLabel
    {
      get { return unt_Position.ShowAxisLabel; }
      set { unt_Position.ShowAxisLabel = value; }
    }

    /// <summary>Shows the tick labels of the position slider.</summary>
    public bool ShowTickLabel
    {
      get { return unt_Position.ShowTickLabel; }
      set { unt_Position.ShowTickLabel = value; }
    }

    /// <summary>The editor showing the interpolated plane.</summary>
    public BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl_ResultImage => bme_ResultImage;

    #endregion

    #region Cube

    /// <summary>The slices (all of the same size and resolution), bottom to top.</summary>
    public IBitmapF[] BitmapCube3D { get; private set; }
    /// <summary>Height of each slice [m].</summary>
    public float[] BitmapCube3D_Z_m { get; private set; }
    /// <summary>Direction of the slices' x axis in space.</summary>
    public PointDbl3D BitmapCube3D_X { get; private set; }
    /// <summary>Direction of the slices' y axis in space.</summary>
    public PointDbl3D BitmapCube3D_Y { get; private set; }
    /// <summary>Isocenter in the cube [m]: x, y on the slices (from their origin), z as BitmapCube3D_Z_m.</summary>
    public PointDbl3D IsoCenter { get; private set; }
    /// <summary>Unit of the slice values.</summary>
    public IUnitId BitmapCube3DUnitId { get; private set; }
    /// <summary>Is invoked when a new cube has been assigned or the cube cleared.</summary>
    public event EventHandler BitmapCube3DChanged;

    /// <summary>Assigns slices with the constant distance BitmapCube3DDistance_m, the first at height 0.</summary>
    public void Assign(IBitmapF[] BitmapCube3D, double BitmapCube3DDistance_m, PointDbl3D BitmapCube3D_X, PointDbl3D BitmapCube3D_Y, PointF InterpolationResolutionDpi, PointDbl3D IsoCenter, IUnitId BitmapCube3DUnitId)
    {
      float[] z = new float[BitmapCube3D != null ? BitmapCube3D.Length : 0];
      for (int i = 0; i < z.Length; i++) z[i] = (float)(i * BitmapCube3DDistance_m);
      Assign(BitmapCube3D, z, BitmapCube3D_X, BitmapCube3D_Y, InterpolationResolutionDpi, IsoCenter, BitmapCube3DUnitId);
    }

    /// <summary>Assigns slices at the heights BitmapCube3D_Z_m [m] (ascending).</summary>
    public void Assign(IBitmapF[] BitmapCube3D, float[] BitmapCube3D_Z_m, PointDbl3D BitmapCube3D_X, PointDbl3D BitmapCube3D_Y, PointF InterpolationResolutionDpi, PointDbl3D IsoCenter, IUnitId BitmapCube3DUnitId)
    {
      if (BitmapCube3D == null || BitmapCube3D_Z_m == null || BitmapCube3D.Length != BitmapCube3D_Z_m.Length)
        throw new ArgumentException(GetType().Name + ".Assign: each slice needs one height.");
      this.BitmapCube3D = BitmapCube3D;
      this.BitmapCube3D_Z_m = BitmapCube3D_Z_m;
      this.BitmapCube3D_X = BitmapCube3D_X;
      this.BitmapCube3D_Y = BitmapCube3D_Y;
      this.IsoCenter = IsoCenter;
      this.BitmapCube3DUnitId = BitmapCube3DUnitId;
      if (InterpolationResolutionDpi.IsRegularAndNonEmpty()) BitmapInterpolationResolutionDpi_ = InterpolationResolutionDpi;
      UpdatePositionRange(true);
      BitmapCube3DChanged?.Invoke(this, EventArgs.Empty);
      InvalidateInterpolation();
    }

    /// <summary>Removes the cube and the result image.</summary>
    public void Clear()
    {
      BitmapCube3D = null;
      BitmapCube3D_Z_m = null;
      BitmapInterpolated_ = null;
      bme_ResultImage.BitmapManaged = null;
      BitmapCube3DChanged?.Invoke(this, EventArgs.Empty);
      BitmapInterpolatedChanged?.Invoke(this, EventArgs.Empty);
    }

    bool CubeValid => BitmapCube3D != null && BitmapCube3D.Length > 0 && BitmapCube3D[0] != null;

    static float PitchM(float Dpi) { return Dpi > 0 ? 0.0254f / Dpi : 0.0254f / 72f; }

    #endregion

    #region Plane and position

    /// <summary>The selected plane.</summary>
    public Cube3DPlanes Plane
    {
      get { return (Cube3DPlanes)Math.Max(0, cb_Plane.SelectedIndex); }
      set { cb_Plane.SelectedIndex = (int)value; }
    }

    /// <summary>Position of the plane [m] along the axis perpendicular to it.</summary>
    public double Position_m
    {
      get { return unt_Position.Value; }
      set { unt_Position.Value = value; InvalidateInterpolation(); }
    }

    void cb_Plane_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (UpdateActive) return;
      UpdatePositionRange(true);
      InvalidateInterpolation();
    }

    void unt_Position_ValueEntered(object sender, EventArgs e)
    {
      InvalidateInterpolation();
    }

    /// <summary>Sets the slider range to the extent of the cube along the plane's normal; with Center the position goes to the isocenter (or the middle).</summary>
    void UpdatePositionRange(bool Center)
    {
      if (!CubeValid) return;
      IBitmapF s = BitmapCube3D[0];
      double min, max, iso;
      switch (Plane)
      {
        case Cube3DPlanes.XZ:
          min = 0; max = (s.Size.Height - 1) * PitchM(s.Resolution.Y); iso = IsoCenter.Y; break;
        case Cube3DPlanes.YZ:
          min = 0; max = (s.Size.Width - 1) * PitchM(s.Resolution.X); iso = IsoCenter.X; break;
        default:
          min = BitmapCube3D_Z_m[0]; max = BitmapCube3D_Z_m[BitmapCube3D_Z_m.Length - 1]; iso = IsoCenter.Z; break;
      }
      UpdateActive = true;
      try
      {
        unt_Position.ValueEnvelope = new RangeScalar(min, Math.Max(min, max));
        if (Center || unt_Position.Value < min || unt_Position.Value > max)
          unt_Position.Value = (min <= iso && iso <= max) ? iso : 0.5 * (min + max);
      }
      finally { UpdateActive = false; }
    }

    #endregion

    #region Interpolation

    private PointF BitmapInterpolationResolutionDpi_ = PointF.Empty;
    /// <summary>Resolution [dpi] of the interpolated image; Y is the resolution along Z of the upright planes. Empty: the slice resolution.</summary>
    public PointF BitmapInterpolationResolutionDpi
    {
      get { return BitmapInterpolationResolutionDpi_; }
      set { if (BitmapInterpolationResolutionDpi_ == value) return; BitmapInterpolationResolutionDpi_ = value; InvalidateInterpolation(); }
    }

    private bool BitmapInterpolationResolutionEnforceIsotropy_;
    /// <summary>Samples Z with the slice resolution, so upright planes show undistorted.</summary>
    public bool BitmapInterpolationResolutionEnforceIsotropy
    {
      get { return BitmapInterpolationResolutionEnforceIsotropy_; }
      set { if (BitmapInterpolationResolutionEnforceIsotropy_ == value) return; BitmapInterpolationResolutionEnforceIsotropy_ = value; InvalidateInterpolation(); }
    }

    private BitmapManaged BitmapInterpolated_;
    /// <summary>The interpolated plane (null without cube).</summary>
    public BitmapManaged BitmapInterpolated => BitmapInterpolated_;
    /// <summary>Is invoked after a new plane has been interpolated.</summary>
    public event EventHandler BitmapInterpolatedChanged;

    void InvalidateInterpolation()
    {
      if (UpdateActive) return;
      if (Pause) { InterpolationPending = true; return; }
      InterpolationPending = false;
      if (!CubeValid) return;
      IBitmapF bf = Interpolate(Plane, Position_m);
      BitmapManaged bm = BitmapManaged.New(bf.Size, bf.Resolution);
      // The slices hold values of the cube's unit (dose in Gy when dose scaling is given); the
      // plane keeps them as 0..1 of their range, as the slices were read.
      bm.BitmapFScaledFromSI(bf, BitmapCube3DUnitId);
      bm.Name = Plane.DisplayName() + " at " + (1000 * Position_m).ToString("0.#") + " mm";
      BitmapInterpolated_ = bm;
      bme_ResultImage.BitmapManaged = bm;
      BitmapInterpolatedChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Value of slice s at the fractional pixel (x, y), linear in both directions, clamped at the border.</summary>
    static ColorF Sample(IBitmapF s, double x, double y)
    {
      int w = s.Size.Width, h = s.Size.Height;
      x = Math.Max(0, Math.Min(w - 1, x)); y = Math.Max(0, Math.Min(h - 1, y));
      int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
      int x1 = Math.Min(w - 1, x0 + 1), y1 = Math.Min(h - 1, y0 + 1);
      float fx = (float)(x - x0), fy = (float)(y - y0);
      return Mix(Mix(s[x0, y0], s[x1, y0], fx), Mix(s[x0, y1], s[x1, y1], fx), fy);
    }

    static ColorF Mix(ColorF a, ColorF b, float f)
    {
      return ColorF.FromArgb(a.A + f * (b.A - a.A), a.R + f * (b.R - a.R), a.G + f * (b.G - a.G), a.B + f * (b.B - a.B));
    }

    /// <summary>The two slices around height z_m and the weight of the upper one.</summary>
    void SliceIndex(double z_m, out int i0, out int i1, out float f)
    {
      float[] z = BitmapCube3D_Z_m;
      if (z.Length == 1 || z_m <= z[0]) { i0 = i1 = 0; f = 0; return; }
      if (z_m >= z[z.Length - 1]) { i0 = i1 = z.Length - 1; f = 0; return; }
      int i = 0;
      while (i + 1 < z.Length && z[i + 1] < z_m) i++;
      i0 = i; i1 = i + 1;
      double d = z[i1] - z[i0];
      f = d > 0 ? (float)((z_m - z[i0]) / d) : 0;
    }

    /// <summary>Interpolates the plane Plane at Position_m [m].</summary>
    public IBitmapF Interpolate(Cube3DPlanes Plane, double Position_m)
    {
      IBitmapF s = BitmapCube3D[0];
      PointF dpi = BitmapInterpolationResolutionDpi_.IsRegularAndNonEmpty() ? BitmapInterpolationResolutionDpi_ : s.Resolution;
      if (Plane == Cube3DPlanes.XY)
      {
        SliceIndex(Position_m, out int i0, out int i1, out float f);
        IBitmapF a = BitmapCube3D[i0], b = BitmapCube3D[i1];
        float px = PitchM(dpi.X), py = PitchM(dpi.Y), sx = PitchM(s.Resolution.X), sy = PitchM(s.Resolution.Y);
        Size size = new Size(Math.Max(1, (int)Math.Round((s.Size.Width - 1) * sx / px) + 1), Math.Max(1, (int)Math.Round((s.Size.Height - 1) * sy / py) + 1));
        var r = new BitmapFloatARGB(size, dpi);
        for (int y = 0; y < size.Height; y++)
          for (int x = 0; x < size.Width; x++)
          {
            double xs = x * px / sx, ys = y * py / sy;
            r[x, y] = Mix(Sample(a, xs, ys), Sample(b, xs, ys), f);
          }
        return r;
      }
      // Upright plane: image x runs along the slice axis lying in the plane, image y along Z
      // from the top slice down.
      bool xz = Plane == Cube3DPlanes.XZ;
      float pitchAlong = xz ? PitchM(s.Resolution.X) : PitchM(s.Resolution.Y);
      int lengthAlong = xz ? s.Size.Width : s.Size.Height;
      float pitchZ = BitmapInterpolationResolutionEnforceIsotropy_ ? pitchAlong : PitchM(dpi.Y);
      float zMin = BitmapCube3D_Z_m[0], zMax = BitmapCube3D_Z_m[BitmapCube3D_Z_m.Length - 1];
      int lengthZ = Math.Max(1, (int)Math.Round((zMax - zMin) / pitchZ) + 1);
      double fixedPix = Position_m / (xz ? PitchM(s.Resolution.Y) : PitchM(s.Resolution.X));
      var u = new BitmapFloatARGB(new Size(lengthAlong, lengthZ), new PointF(0.0254f / pitchAlong, 0.0254f / pitchZ));
      for (int yz = 0; yz < lengthZ; yz++)
      {
        SliceIndex(zMax - yz * pitchZ, out int i0, out int i1, out float f);
        IBitmapF a = BitmapCube3D[i0], b = BitmapCube3D[i1];
        for (int x = 0; x < lengthAlong; x++)
        {
          ColorF ca = xz ? Sample(a, x, fixedPix) : Sample(a, fixedPix, x);
          ColorF cb = xz ? Sample(b, x, fixedPix) : Sample(b, fixedPix, x);
          u[x, yz] = Mix(ca, cb, f);
        }
      }
      return u;
    }

    #endregion

    #region IPausable

    private bool Pause_;
    /// <summary>While paused no plane is interpolated; a change meanwhile is done on resume.</summary>
    public bool Pause
    {
      get { return Pause_; }
      set
      {
        if (Pause_ == value) return;
        Pause_ = value;
        PauseChanged?.Invoke(this, EventArgs.Empty);
        if (!Pause_ && InterpolationPending) InvalidateInterpolation();
      }
    }
    public event EventHandler PauseChanged;

    #endregion

    #region IRecurSerializable

    /// <summary>Stores plane, resolution, isotropy and the editor settings.</summary>
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
      info.AddValue(prefix + nameof(Plane), (int)Plane);
      info.AddValue(prefix + nameof(BitmapInterpolationResolutionDpi), BitmapInterpolationResolutionDpi_);
      info.AddValue(prefix + nameof(BitmapInterpolationResolutionEnforceIsotropy), BitmapInterpolationResolutionEnforceIsotropy_);
      bme_ResultImage.GetObjectData(prefix + nameof(bme_ResultImage), info, context);
    }

    /// <summary>Restores what GetObjectData stored.</summary>
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix += "_";
      int ClassVersion_ = info.GetInt32(prefix + nameof(ClassVersion));
      UpdateActive = true;
      try
      {
        Plane = (Cube3DPlanes)info.GetInt32(prefix + nameof(Plane));
        BitmapInterpolationResolutionDpi_ = (PointF)info.GetValue(prefix + nameof(BitmapInterpolationResolutionDpi), typeof(PointF));
        BitmapInterpolationResolutionEnforceIsotropy_ = info.GetBoolean(prefix + nameof(BitmapInterpolationResolutionEnforceIsotropy));
      }
      finally { UpdateActive = false; }
      bme_ResultImage.SetObjectData(prefix + nameof(bme_ResultImage), info, context);
      UpdatePositionRange(false);
      InvalidateInterpolation();
    }

    #endregion
  }
}
