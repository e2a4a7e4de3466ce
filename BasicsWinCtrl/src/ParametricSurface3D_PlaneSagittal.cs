using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A flat surface in the hull Hull_m: the plane y = Depth_m, spanning the hull's X and Z
    /// extent. Surface coordinates (0..1, 0..1) run along X and along Z; (0, 0) is the hull's
    /// minimum corner on the plane.
    /// </summary>
    [DisplayName("Sagittal plane")]
    [Description("Plane perpendicular to the y axis of the hull at a chosen depth.")]
    public class ParametricSurface3D_PlaneSagittal : ObjectBaseChangeableModifiableExceptionRequester, IParametricSurface3D
    {
        const int ClassVersion = 0;

        public ParametricSurface3D_PlaneSagittal() : base()
        {
        }

        public ParametricSurface3D_PlaneSagittal(ParametricSurface3D_PlaneSagittal From) : base(From)
        {
            Hull_m_ = From.Hull_m_;
            HullResolution_dpi_ = From.HullResolution_dpi_;
            Resolution_dpi_ = From.Resolution_dpi_;
            Depth_m_ = From.Depth_m_;
            Name_ = From.Name_;
            ToolTipText_ = From.ToolTipText_;
            Icon_ = From.Icon_;
        }

        public object Clone() { return new ParametricSurface3D_PlaneSagittal(this); }

        public override string ToString() { return GetType().Name + ".Depth_m=" + Depth_m_.ToString() + ".Hull_m=" + Hull_m_.ToString(); }

        #region Geometry

        private CuboidDbl3D Hull_m_ = new CuboidDbl3D(new PointDbl3D(0, 0, 0), new SizeDbl3D(0.1, 0.1, 0.1));
        /// <summary>The box [m] the plane lies in; Depth_m is kept inside its Y extent.</summary>
        public CuboidDbl3D Hull_m
        {
            get { return Hull_m_; }
            set
            {
                Hull_m_ = value;
                Depth_m_ = ClipDepth(Depth_m_);
                Modified();
            }
        }

        /// <summary>The part of the hull the surface uses: the hull flattened to y = Depth_m.</summary>
        public CuboidDbl3D HullUsed_m
        {
            get { return new CuboidDbl3D(new PointDbl3D(Hull_m_.Location.X, Depth_m_, Hull_m_.Location.Z), new SizeDbl3D(Hull_m_.Size.Width, 0, Hull_m_.Size.Depth)); }
        }

        /// <summary>Size of the surface [m]: the hull's width (X) and depth (Z).</summary>
        public SizeDbl Size_m => new SizeDbl(Hull_m_.Size.Width, Hull_m_.Size.Depth);

        private double Depth_m_ = double.NaN;
        /// <summary>Position [m] of the plane along Y; NaN (default) is the middle of the hull.</summary>
        public double Depth_m
        {
            get { return double.IsNaN(Depth_m_) ? Hull_m_.Location.Y + 0.5 * Hull_m_.Size.Height : Depth_m_; }
            set
            {
                value = ClipDepth(value);
                if (Depth_m_.Equals(value)) return;
                Depth_m_ = value;
                Modified();
            }
        }

        double ClipDepth(double Depth)
        {
            if (double.IsNaN(Depth)) return Depth;
            return Math.Max(Hull_m_.Location.Y, Math.Min(Hull_m_.Location.Y + Hull_m_.Size.Height, Depth));
        }

        /// <summary>The point in space [m] of the surface point pt01.</summary>
        public PointDbl3D PointTo3D_m(PointF pt01)
        {
            return new PointDbl3D(Hull_m_.Location.X + pt01.X * Hull_m_.Size.Width, Depth_m, Hull_m_.Location.Z + pt01.Y * Hull_m_.Size.Depth);
        }

        /// <summary>
        /// Where the line ln_m [m] meets the plane, in surface coordinates: the crossing point, or
        /// both end points if the line lies in the plane; empty if it does not reach the plane.
        /// </summary>
        public PointDbl[] Points01AtLine3D(Line3D ln_m)
        {
            double y = Depth_m;
            double d1 = ln_m.p1.Y - y, d2 = ln_m.p2.Y - y;
            const double eps = 1e-12;
            if (Math.Abs(d1) < eps && Math.Abs(d2) < eps) return new[] { To01(ln_m.p1), To01(ln_m.p2) };
            if (d1 * d2 > 0) return new PointDbl[0];
            double t = d1 / (d1 - d2);
            return new[] { To01(ln_m.p1 + t * (ln_m.p2 - ln_m.p1)) };
        }

        PointDbl To01(PointDbl3D p_m)
        {
            double w = Hull_m_.Size.Width, d = Hull_m_.Size.Depth;
            return new PointDbl(w != 0 ? (p_m.X - Hull_m_.Location.X) / w : 0, d != 0 ? (p_m.Z - Hull_m_.Location.Z) / d : 0);
        }

        private PointDbl3D HullResolution_dpi_ = new PointDbl3D(72, 72, 72);
        /// <summary>Resolution [dpi] of the hull's data along X, Y and Z.</summary>
        public PointDbl3D HullResolution_dpi
        {
            get { return HullResolution_dpi_; }
            set { if (HullResolution_dpi_ == value) return; HullResolution_dpi_ = value; Modified(); }
        }

        private PointDbl Resolution_dpi_ = PointDbl.Null;
        /// <summary>Sampling resolution [dpi] of the surface; unset (NaN), the hull's X and Z resolution.</summary>
        public PointDbl Resolution_dpi
        {
            get { return double.IsNaN(Resolution_dpi_.X) ? new PointDbl(HullResolution_dpi_.X, HullResolution_dpi_.Z) : Resolution_dpi_; }
            set { if (Resolution_dpi_ == value) return; Resolution_dpi_ = value; Modified(); }
        }

        void Modified()
        {
            DataChanged = true;
            ParameterModified?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region User interface

        private string Name_;
        public string Name
        {
            get { return Name_ ?? NameDefault; }
            set { if (Name_ == value) return; Name_ = value; NameChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler NameChanged;

        public string NameDefault => "Sagittal plane";

        private string ToolTipText_ = "Plane perpendicular to the y axis at the chosen depth.";
        public string ToolTipText
        {
            get { return ToolTipText_; }
            set { if (ToolTipText_ == value) return; ToolTipText_ = value; ToolTipTextChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler ToolTipTextChanged;

        private Icon Icon_;
        public Icon Icon
        {
            get { return Icon_; }
            set { if (Icon_ == value) return; Icon_ = value; IconChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler IconChanged;

        /// <summary>Raised when the plane's geometry changes.</summary>
        public event EventHandler ParameterModified;

        /// <summary>Slider of the depth.</summary>
        public BaseControlChangeableModifiable ParameterPanel => new ParametricSurface3DParameterWinCtrl_PlaneSagittal(this);
        BaseControl IUserInterfaceItemParameterized.ParameterPanel => ParameterPanel;

        /// <summary>Adds "Depth to hull center"; returns the number of items added.</summary>
        public int AddMenuItems_Options(ToolStripItemCollection tsic)
        {
            var tsmi = new ToolStripMenuItem("Depth to hull center", null, (s, e) => Depth_m = Hull_m_.Location.Y + 0.5 * Hull_m_.Size.Height)
            {
                ToolTipText = "Moves the plane to the middle of the hull's y extent."
            };
            tsic.Add(tsmi);
            return 1;
        }

        #endregion

        #region IRecurSerializable

        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + nameof(ClassVersion), ClassVersion);
            Hull_m_.Location.GetObjectData(prefix + nameof(Hull_m) + "_Location", info, context);
            Hull_m_.Size.GetObjectData(prefix + nameof(Hull_m) + "_Size", info, context);
            HullResolution_dpi_.GetObjectData(prefix + nameof(HullResolution_dpi), info, context);
            Resolution_dpi_.GetObjectData(prefix + nameof(Resolution_dpi), info, context);
            info.AddValue(prefix + nameof(Depth_m), Depth_m_);
            info.AddValue(prefix + nameof(Name), Name_);
        }

        public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int ClassVersion_ = info.GetInt32(prefix + nameof(ClassVersion));
            PointDbl3D location = new PointDbl3D();
            location.SetObjectData(prefix + nameof(Hull_m) + "_Location", info, context);
            SizeDbl3D size = new SizeDbl3D();
            size.SetObjectData(prefix + nameof(Hull_m) + "_Size", info, context);
            Hull_m_ = new CuboidDbl3D(location, size);
            PointDbl3D hr = new PointDbl3D();
            hr.SetObjectData(prefix + nameof(HullResolution_dpi), info, context);
            HullResolution_dpi_ = hr;
            PointDbl r = new PointDbl();
            r.SetObjectData(prefix + nameof(Resolution_dpi), info, context);
            Resolution_dpi_ = r;
            Depth_m_ = info.GetDouble(prefix + nameof(Depth_m));
            Name_ = info.GetString(prefix + nameof(Name));
            Modified();
        }

        #endregion
    }
}
