/*
 * Shows two controls in a SplitContainerWithGrip and maps the logical panels 1 and 2 onto the
 * container's physical panels according to the orientation. The split is kept as a ratio, not a
 * pixel distance. UpdateSplitter turns that ratio into a SplitterDistance whenever sizes change,
 * and the SplitterMoved handler turns user drags back into the ratio. A shared busy flag keeps
 * these two directions from feeding each other. With height auto-adapt the control's own height
 * follows its children, and the orientation and ratio are serialized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Two controls side by side (or one above the other) with a movable splitter between them.
    /// Panel 1 holds the first control, panel 2 the second; <see cref="Orientation"/> tells where panel 1 stands.
    /// </summary>
    public class SplitContainerWinCtrl : BaseControl, IRecurSerializable
    {
        /// <summary>
        /// Arrangement of the panels: the first name is the place of panel 1.
        /// </summary>
        public enum PanelOrientation
        {
            /// <summary>
            /// In RightLeft and BottomTop, panel 1 sits in the container's second panel;
            /// Panel1IsFirst encodes this swap.
            /// </summary>
            LeftRight,
            RightLeft,
            TopBottom,
            BottomTop
        }

        /// <summary>
        /// True if the panels stand one above the other.
        /// </summary>
        public static bool PanelOrientationIsVertical(PanelOrientation Orientation)
        {
            return Orientation == PanelOrientation.TopBottom || Orientation == PanelOrientation.BottomTop;
        }
        /// <summary>
        /// True if the panels stand side by side.
        /// </summary>
        public static bool PanelOrientationIsHorizontal(PanelOrientation Orientation)
        {
            return Orientation == PanelOrientation.LeftRight || Orientation == PanelOrientation.RightLeft;
        }

        /// <summary>
        /// Written as key 0 by GetObjectData; SetObjectData reads it but does not act on it.
        /// </summary>
        private const int ClassVersion = 0;

        #region Construction

        public SplitContainerWinCtrl(Control Control1, Control Control2) : this(PanelOrientation.LeftRight, Control1, Control2)
        {
        }
        public SplitContainerWinCtrl(PanelOrientation Orientation, Control Control1, Control Control2)
        {
            SuspendLayout();
            Control1_ = Control1;
            Control2_ = Control2;
            // The container fills this control, and each child fills its panel.
            SplitContainer_ = new SplitContainerWithGrip() { Dock = DockStyle.Fill };
            Controls_Add(SplitContainer_);
            // Children are registered with this control's exception and progress handling, and the
            // cast passes null when a child is not an IProgressReporter.
            if (Control1_ != null) { Control1_.Dock = DockStyle.Fill; ExceptionInvoker_Add(Control1_); ProgressReporter_Add(Control1_ as IProgressReporter); }
            if (Control2_ != null) { Control2_.Dock = DockStyle.Fill; ExceptionInvoker_Add(Control2_); ProgressReporter_Add(Control2_ as IProgressReporter); }
            Orientation_ = Orientation;
            AssignPanels();
            // Only drags count as user input; moves caused by UpdateSplitter itself are skipped
            // through the flag, so rounding of the pixel distance never drifts the stored ratio.
            SplitContainer_.SplitterMoved += (ss, ee) => { if (!UpdateSplitter_Active) SplitRatio_ = SplitRatioFromSplitter(); };
            SizeChanged += (ss, ee) => UpdateSplitter();
            HeightAutoAdaptChanged += (ss, ee) => UpdateSplitter();
            // With height auto-adapt, a child that changes height resizes this control.
            if (Control1_ != null) Control1_.SizeChanged += (ss, ee) => { if (HeightAutoAdapt) UpdateSplitter(); };
            if (Control2_ != null) Control2_.SizeChanged += (ss, ee) => { if (HeightAutoAdapt) UpdateSplitter(); };
            ResumeLayout();
            // Placed after ResumeLayout so the splitter is set from real sizes.
            UpdateSplitter();
        }

        #endregion

        #region Controls

        private Control Control1_, Control2_;
        private SplitContainerWithGrip SplitContainer_;
        /// <summary>
        /// The split container.
        /// </summary>
        public SplitContainerWithGrip SplitContainer { get { return SplitContainer_; } }
        /// <summary>
        /// Grip of the splitter.
        /// </summary>
        public SplitContainerWithGrip.GripStyles GripStyle { get { return SplitContainer_.GripStyle; } set { SplitContainer_.GripStyle = value; } }

        /// <summary>
        /// True when logical panel 1 is the container's Panel1; Panel1 and Panel2 below resolve the
        /// logical panels through it.
        /// </summary>
        private bool Panel1IsFirst { get { return Orientation_ == PanelOrientation.LeftRight || Orientation_ == PanelOrientation.TopBottom; } }
        private SplitterPanel Panel1 { get { return Panel1IsFirst ? SplitContainer_.Panel1 : SplitContainer_.Panel2; } }
        private SplitterPanel Panel2 { get { return Panel1IsFirst ? SplitContainer_.Panel2 : SplitContainer_.Panel1; } }

        private void AssignPanels()
        {
            SplitContainer_.Panel1.Controls.Clear();
            SplitContainer_.Panel2.Controls.Clear();
            // The WinForms value names the splitter line, so panels stacked top and bottom need
            // Orientation.Horizontal.
            SplitContainer_.Orientation = PanelOrientationIsVertical(Orientation_) ? System.Windows.Forms.Orientation.Horizontal : System.Windows.Forms.Orientation.Vertical;
            if (Control1_ != null) Panel1.Controls.Add(Control1_);
            if (Control2_ != null) Panel2.Controls.Add(Control2_);
            // Collapse and fixed states are kept per logical panel and reapplied here, because a
            // swap moves logical panel 1 to the other physical panel.
            SplitContainer_.Panel1Collapsed = Panel1IsFirst ? HidePanel1_ : HidePanel2_;
            SplitContainer_.Panel2Collapsed = Panel1IsFirst ? HidePanel2_ : HidePanel1_;
            SplitContainer_.FixedPanel = LockPanel1_ ? (Panel1IsFirst ? FixedPanel.Panel1 : FixedPanel.Panel2) : FixedPanel.None;
        }

        #endregion

        #region Properties

        private PanelOrientation Orientation_;
        /// <summary>
        /// Arrangement of the panels.
        /// </summary>
        public PanelOrientation Orientation
        {
            get { return Orientation_; }
            set
            {
                // An unchanged value returns early, with no relayout and no event.
                if (Orientation_ == value) return;
                Orientation_ = value;
                SuspendLayout();
                AssignPanels();
                ResumeLayout();
                UpdateSplitter();
                OrientationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler OrientationChanged;

        private float SplitRatio_ = 0.5f;
        /// <summary>
        /// Share of panel 1 in the width (height if vertical), 0..1.
        /// </summary>
        public float SplitRatio
        {
            get { return SplitRatio_; }
            set
            {
                // Clamped, so 1.3 becomes 1 and -0.2 becomes 0. The splitter is repositioned even
                // when the value is unchanged.
                SplitRatio_ = Math.Max(0f, Math.Min(1f, value));
                UpdateSplitter();
            }
        }

        private bool HidePanel1_ = false, HidePanel2_ = false, LockPanel1_ = false;
        /// <summary>
        /// If true panel 1 is hidden (panel 2 fills the control).
        /// </summary>
        public bool HidePanel1
        {
            get { return HidePanel1_; }
            // Collapses whichever physical panel holds logical panel 1 under the current
            // orientation.
            set { HidePanel1_ = value; if (Panel1IsFirst) SplitContainer_.Panel1Collapsed = value; else SplitContainer_.Panel2Collapsed = value; }
        }
        /// <summary>
        /// If true panel 2 is hidden (panel 1 fills the control).
        /// </summary>
        public bool HidePanel2
        {
            get { return HidePanel2_; }
            set { HidePanel2_ = value; if (Panel1IsFirst) SplitContainer_.Panel2Collapsed = value; else SplitContainer_.Panel1Collapsed = value; }
        }
        /// <summary>
        /// If true panel 1 keeps its size when the control is resized.
        /// </summary>
        public bool LockPanel1
        {
            get { return LockPanel1_; }
            set { LockPanel1_ = value; SplitContainer_.FixedPanel = value ? (Panel1IsFirst ? FixedPanel.Panel1 : FixedPanel.Panel2) : FixedPanel.None; }
        }

        #endregion

        #region Layout

        private int SplitLength { get { return PanelOrientationIsVertical(Orientation_) ? SplitContainer_.Height : SplitContainer_.Width; } }
        private float SplitRatioFromSplitter()
        {
            // Space shared by the two panels. For a width of 405 and a splitter of 5, l is 400; a
            // distance of 100 gives r = 0.25, or a ratio of 0.75 when panel 1 is the second
            // physical panel.
            int l = SplitLength - SplitContainer_.SplitterWidth;
            // A container without size yet keeps the stored ratio rather than dividing by zero or
            // a negative length.
            if (l <= 0) return SplitRatio_;
            float r = (float)SplitContainer_.SplitterDistance / l;
            return Panel1IsFirst ? r : 1f - r;
        }
        private bool UpdateSplitter_Active = false;
        private void UpdateSplitter()
        {
            // Setting Height or SplitterDistance raises SizeChanged or SplitterMoved, which would
            // re-enter here without this guard.
            if (UpdateSplitter_Active || SplitContainer_ == null) return;
            UpdateSplitter_Active = true;
            try
            {
                if (HeightAutoAdapt || SizeAutoAdapt)
                {
                    // Stacked panels need both heights plus the splitter, so 100, 50 and 4 give
                    // 154; side by side need the taller, 100. SizeFromClientSize adds the border.
                    int h1 = Control1_ == null ? 0 : Control1_.Height, h2 = Control2_ == null ? 0 : Control2_.Height;
                    int h = PanelOrientationIsVertical(Orientation_) ? h1 + h2 + SplitContainer_.SplitterWidth : Math.Max(h1, h2);
                    if (h > 0) Height = SizeFromClientSize(new Size(ClientSize.Width, h)).Height;
                }
                int l = SplitLength - SplitContainer_.SplitterWidth;
                // Once loaded, a locked panel 1 keeps its pixel size, so the ratio is not applied.
                if (l <= 0 || LockPanel1_ && Loaded) return;
                float r = Panel1IsFirst ? SplitRatio_ : 1f - SplitRatio_;
                // With l = 400 and r = 0.25 this gives 100, limited to the range Panel1MinSize to
                // l − Panel2MinSize. Distances of 0 or l are then left unset.
                int d = Math.Max(SplitContainer_.Panel1MinSize, Math.Min(l - SplitContainer_.Panel2MinSize, (int)Math.Round(r * l)));
                if (d > 0 && d < l) SplitContainer_.SplitterDistance = d;
            }
            catch (Exception ex) { ExceptionRequest(GetType().Name + ".UpdateSplitter: Exception placing the splitter.", ex); }
            finally { UpdateSplitter_Active = false; }
        }

        #endregion

        #region Serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are prefix_0 to prefix_2, and the ratio is stored as a double.
            info.AddValue(prefix + 0, ClassVersion);
            info.AddValue(prefix + 1, (int)Orientation_);
            info.AddValue(prefix + 2, (double)SplitRatio_);
        }
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            // Assigned through the properties, so the panels are reassigned, OrientationChanged is
            // raised and the ratio is clamped and applied.
            Orientation = (PanelOrientation)info.GetInt32(prefix + 1);
            SplitRatio = (float)info.GetDouble(prefix + 2);
        }

        #endregion
    }
}
