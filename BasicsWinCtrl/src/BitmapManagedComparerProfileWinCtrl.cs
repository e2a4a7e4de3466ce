/*
 * Samples the reference, the registered client, their difference and the comparison map along the
 * path of a BitmapPathSelector, and charts one series per element and colour channel. Path,
 * selector and colour changes, and every setting, rerun UpdateData unless Pause is set. UpdateData
 * calls Profile for each combination; Profile samples with bilinear interpolation and converts
 * positions along the path to the chosen axis unit. Settings are persisted through numbered keys
 * under the given prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Profiles along a path of the reference, the registered client, their difference and the
    /// comparison map, for the selected colour channels.
    /// </summary>
    [DisplayName("Comparison profile")]
    public class BitmapManagedComparerProfileWinCtrl : BitmapManagedComparerBaseWinCtrl, IAxisUnitMode
    {
        private const int ClassVersion = 0;

        public enum ProfileDataElements
        {
            Reference,
            Client,
            ReferenceMinusClient,
            Comparison,
        }

        /// <summary>
        /// Absolute: in the units of the image value ranges; relative: stored values 0..1.
        /// </summary>
        public enum ProfileDataUnitModes
        {
            Absolute,
            Relative,
        }

        private UnitNumberChartWinCtrl unc_Chart;

        public BitmapManagedComparerProfileWinCtrl()
        {
            unc_Chart = new UnitNumberChartWinCtrl();
            BaseControl bc_Panel = new BaseControl();
            bc_Panel.Controls_Add(unc_Chart);
            bc_Panel.SizeChanged += (ss, ee) => unc_Chart.Size = bc_Panel.ClientSize;
            unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Chart_Opening;
            Assign(bc_Panel, unc_Chart.BaseControlLabelledChart);
            // Profiles are computed per channel, so a colour change recomputes them rather than
            // only redrawing.
            ColorsChanged += (ss, ee) => { if (!Pause) UpdateData(); };
            Colors = ColorsRGB.Rxx;
        }

        #region Settings

        private BitmapPathSelector BitmapPathSelector_;
        public BitmapPathSelector BitmapPathSelector
        {
            get { return BitmapPathSelector_; }
            set
            {
                if (BitmapPathSelector_ == value) return;
                // The PathChanged subscription moves from the old selector to the new one, so only
                // the current path drives updates. Assigning the same selector does nothing.
                if (BitmapPathSelector_ != null) BitmapPathSelector_.PathChanged -= BitmapPathSelector_PathChanged;
                BitmapPathSelector_ = value;
                if (BitmapPathSelector_ != null) BitmapPathSelector_.PathChanged += BitmapPathSelector_PathChanged;
                BitmapPathSelectorChanged?.Invoke(this, EventArgs.Empty);
                if (!Pause) UpdateData();
            }
        }
        public event EventHandler BitmapPathSelectorChanged;

        private void BitmapPathSelector_PathChanged(object sender, EventArgs e)
        {
            if (!Pause) UpdateData();
        }

        private ProfileDataElements[] ProfileData_ = new ProfileDataElements[] { ProfileDataElements.Reference, ProfileDataElements.Client };
        /// <summary>
        /// The profiles shown.
        /// </summary>
        public ProfileDataElements[] ProfileData
        {
            get { return ProfileData_; }
            // Null becomes an empty array, so the loops over ProfileData_ never meet null. Every
            // assignment recomputes, even with an equal array.
            set { ProfileData_ = value ?? new ProfileDataElements[0]; if (!Pause) UpdateData(); }
        }

        private ProfileDataUnitModes ProfileDataUnitMode_ = ProfileDataUnitModes.Absolute;
        public ProfileDataUnitModes ProfileDataUnitMode
        {
            get { return ProfileDataUnitMode_; }
            set { if (ProfileDataUnitMode_ == value) return; ProfileDataUnitMode_ = value; if (!Pause) UpdateData(); }
        }

        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            // The event is raised after any recompute, so handlers see the data in the new unit.
            set { if (AxisUnitMode_ == value) return; AxisUnitMode_ = value; if (!Pause) UpdateData(); AxisUnitModeChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler AxisUnitModeChanged;

        #endregion

        #region Profiles

        /// <summary>
        /// Any channel other than G or B reads R.
        /// </summary>
        private static float Channel(ColorF c, ColorChannel cc) => cc == ColorChannel.G ? c.G : cc == ColorChannel.B ? c.B : c.R;

        private static double Sample(IBitmapF b, PointF q, ColorChannel cc)
        {
            Size S = b.Size;
            // Bilinear interpolation. The near neighbour is clamped into the image and the far one
            // to the last row or column, so points on or beyond an edge take edge values. For
            // example, q = (2.25, 3.5) weights the four pixels 0.375, 0.125, 0.375 and 0.125.
            int x0 = Math.Max(0, Math.Min(S.Width - 1, (int)Math.Floor(q.X))), y0 = Math.Max(0, Math.Min(S.Height - 1, (int)Math.Floor(q.Y)));
            int x1 = Math.Min(x0 + 1, S.Width - 1), y1 = Math.Min(y0 + 1, S.Height - 1);
            double fx = Math.Max(0, Math.Min(1, q.X - x0)), fy = Math.Max(0, Math.Min(1, q.Y - y0));
            return (1 - fx) * (1 - fy) * Channel(b[x0, y0], cc) + fx * (1 - fy) * Channel(b[x1, y0], cc) + (1 - fx) * fy * Channel(b[x0, y1], cc) + fx * fy * Channel(b[x1, y1], cc);
        }

        /// <summary>
        /// Positions along the path (in the axis unit) and the profile of Element for channel cc.
        /// </summary>
        public double[][] Profile(ProfileDataElements Element, ColorChannel cc)
        {
            // Null when there is no path or an image is empty; UpdateData then adds no series for
            // this combination.
            if (BitmapPathSelector_ == null || BitmapPathSelector_.Path == null || Reference.IsNullOrEmpty() || ClientRegistered.IsNullOrEmpty()) return null;
            double[] Distance;
            PointF[] Samples = BitmapPathProfileWinCtrl.PathSamples(BitmapPathSelector_.Path.Points, out Distance);
            IRangeScalar rr = Reference.ImageContext.ImageInfo.Range != null ? Reference.ImageContext.ImageInfo.Range[cc] : null;
            IRangeScalar cr = ClientRegistered.ImageContext.ImageInfo.Range != null ? ClientRegistered.ImageContext.ImageInfo.Range[cc] : null;
            bool abs = ProfileDataUnitMode_ == ProfileDataUnitModes.Absolute;
            // Absolute mode maps a stored value v to Min + v × (Max − Min): with a range of 10 to
            // 110, the value 0.5 becomes 60. Without a range, or in relative mode, v is used as
            // stored.
            Func<IRangeScalar, double, double> scale = (r, v) => abs && r != null ? r.Min + v * (r.Max - r.Min) : v;
            double[] y = new double[Samples.Length];
            // The comparison data is fetched only when the map itself is profiled.
            BitmapComparerData d = Element == ProfileDataElements.Comparison ? BitmapComparerData : null;
            // The comparison map covers the compared frame only.
            PointF FrameOffset = Reference_Frame != null ? new PointF((int)Reference_Frame.Frame.Left, (int)Reference_Frame.Frame.Top) : PointF.Empty;
            for (int k = 0; k < Samples.Length; k++)
            {
                PointF q = Samples[k];
                switch (Element)
                {
                    case ProfileDataElements.Reference: y[k] = scale(rr, Sample(Reference.BitmapF, q, cc)); break;
                    case ProfileDataElements.Client: y[k] = scale(cr, Sample(ClientRegistered.BitmapF, q, cc)); break;
                    // Each image is scaled by its own range before subtracting, so in absolute
                    // mode the difference is in value units even when the two ranges differ.
                    case ProfileDataElements.ReferenceMinusClient: y[k] = scale(rr, Sample(Reference.BitmapF, q, cc)) - scale(cr, Sample(ClientRegistered.BitmapF, q, cc)); break;
                    // Map values are not scaled and are read at the path point shifted by the
                    // frame offset. Without comparison data or a map image the value is NaN.
                    default: y[k] = d != null && d.BitmapF != null ? Sample(d.BitmapF, new PointF(q.X - FrameOffset.X, q.Y - FrameOffset.Y), cc) : double.NaN; break;
                }
            }
            PointF res = Reference.BitmapF.Resolution;
            // Length mode treats the reference's horizontal resolution as pixels per inch and
            // multiplies by 0.0254 to give metres, so 300 pixels at a resolution of 300 become
            // 0.0254. Relative mode divides by the last distance, so the path runs from 0 to 1.
            // Each mode falls back to pixels when its divisor is not positive.
            double[] x = Distance.Convert(dx => AxisUnitMode_ == AxisUnitModes.Length && res.X > 0 ? dx / res.X * 0.0254 : AxisUnitMode_ == AxisUnitModes.Relative && Distance.Length > 0 && Distance[Distance.Length - 1] > 0 ? dx / Distance[Distance.Length - 1] : dx);
            return new double[][] { x, y };
        }

        protected override void UpdateData()
        {
            try
            {
                unc_Chart.DataSource_Clear();
                // One series per channel and element; each Profile call samples the path again.
                foreach (ColorChannel cc in ClassExtensions.ToColorChannels(Colors))
                    foreach (ProfileDataElements e in ProfileData_)
                    {
                        double[][] p = Profile(e, cc);
                        if (p != null) unc_Chart.DataSource_Value(e.DisplayName() + " " + cc.DisplayName(), p[0], p[1]);
                    }
                unc_Chart.DataSource_Update();
            }
            catch (Exception ex) { ExceptionRequest(GetType().Name + ".UpdateData: Exception computing profiles.", ex); }
        }

        private void unc_Chart_ContextMenuStrip_Chart_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            int pos = 0;
            foreach (ProfileDataElements pe in Enum.GetValues(typeof(ProfileDataElements)))
            {
                ProfileDataElements px = pe;
                // Whether the element is shown is captured when the menu opens. Clicking removes
                // the element if it was shown and appends it otherwise.
                bool shown = Array.IndexOf(ProfileData_, px) >= 0;
                tsic.Insert(pos++, ToolStripMenuItemNew(px.ToIconBitmap(ToolStripMenuItemIconSize), px.DisplayName(),
                    (ss, ee) => ProfileData = shown ? ProfileData_.Filter(x => x != px) : ProfileData_.Append(px), shown, true, px.Description()));
            }
            foreach (ProfileDataUnitModes m in Enum.GetValues(typeof(ProfileDataUnitModes)))
            {
                ProfileDataUnitModes mx = m;
                tsic.Insert(pos++, ToolStripMenuItemNew(mx.DisplayName(), (ss, ee) => ProfileDataUnitMode = mx, ProfileDataUnitMode == mx, true, mx.Description()));
            }
        }

        #endregion

        #region IRecurSerializable

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            // Elements are stored as an integer array, so their numeric values must stay stable
            // for saved settings to load.
            info.AddValue(prefix + 2.ToString(), ProfileData_.Convert(px => (int)px));
            info.AddValue(prefix + 3.ToString(), (int)ProfileDataUnitMode);
            info.AddValue(prefix + 4.ToString(), (int)AxisUnitMode);
            unc_Chart.GetObjectData(prefix + 5.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            info.GetInt32(prefix + 1.ToString());
            // Restored through the setters, each of which can recompute the profiles unless Pause
            // is set.
            ProfileData = info.GetValue<int[]>(prefix + 2.ToString()).Convert(ix => (ProfileDataElements)ix);
            ProfileDataUnitMode = (ProfileDataUnitModes)info.GetInt32(prefix + 3.ToString());
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 4.ToString());
            unc_Chart.SetObjectData(prefix + 5.ToString(), info, context);
        }

        #endregion
    }
}
