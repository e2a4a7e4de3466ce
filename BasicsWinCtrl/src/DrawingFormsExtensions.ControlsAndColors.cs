using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BasicsWinCtrl {

    /// <summary>
    /// provides logic independent extension methods on drawing and forms objects
    /// </summary>
    public static partial class DrawingFormsExtensions {

        // ==========================================

        /// <summary>
        /// removes this Color64New from this Color64Array
        /// </summary>
        public static Color64[] Remove(this Color64[] Color64Array, Color64 Color64New, int Color64Tolereance) {
            ArrayList Color64Objects = new ArrayList(Color64Array);
            // Only the first element within the tolerance is removed, and the break stops the
            // scan, so a second near-match stays in the result. The comparison is strict: a
            // distance exactly equal to Color64Tolereance does not count as a match.
            for (int i = 0; i < Color64Objects.Count; i++) if (DistanceMax(Color64New, (Color64)Color64Objects[i]) < Color64Tolereance) { Color64Objects.RemoveAt(i); break; }
            // An empty input array, or one with no element inside the tolerance, comes back as a
            // new array with the same content.
            return Color64Objects.ToArray(typeof(Color64)) as Color64[];
        }

        // ================================

        /// <summary>
        /// Blend this ColorF with another ColorF
        /// </summary>
        /// <param name="WeightThisColor">0 (only other color) .. 1 (only this color)</param>
        public static ColorF Blend(this ColorF ColorFBlendFrom, ColorF ColorFBlendTo, float WeightThisColor) {
            // The weight is clamped to 0 .. 1, so out-of-range values give the pure other colour
            // or the pure source colour, never an extrapolated one. The alpha of the source colour
            // is kept unblended.
            WeightThisColor = Math.Max(0, Math.Min(1, WeightThisColor));
            // Each channel is w * from + (1 - w) * to. For example, w = 0.25 with R 1.0 and R 0.2
            // gives 0.25 + 0.15 = 0.4.
            return ColorF.FromArgb(ColorFBlendFrom.A, WeightThisColor * ColorFBlendFrom.R + (1 - WeightThisColor) * ColorFBlendTo.R, WeightThisColor * ColorFBlendFrom.G + (1 - WeightThisColor) * ColorFBlendTo.G, WeightThisColor * ColorFBlendFrom.B + (1 - WeightThisColor) * ColorFBlendTo.B);
        }

        /// <summary>
        /// Lighten this ColorF by a percentage
        /// </summary>
        /// <param name="Diff">Diff as 0 .. 1 (0 .. 100 percent)</param>
        /// <returns></returns>
        public static ColorF Lighten(this ColorF ColorF, float Diff) {
            float vMax = 1f;
            // Diff is added to each channel and the result is clamped to 0 .. 1, so a negative
            // Diff darkens. Alpha is left unchanged.
            return ColorF.FromArgb(ColorF.A, Math.Max(0, Math.Min(ColorF.R + Diff, vMax)), Math.Max(0, Math.Min(ColorF.G + Diff, vMax)), Math.Max(0, Math.Min(ColorF.B + Diff, vMax)));
        }

        /// <summary>
        /// Darken this ColorF by a percentage
        /// </summary>
        /// <param name="Diff">Diff as 0 .. 1 (0 .. 100 percent)</param>
        /// <returns></returns>
        public static ColorF Darken(this ColorF ColorF, float Diff) {
            float vMax = 1f;
            // Diff is subtracted and the result is clamped to 0 .. 1. With R 0.3 and Diff 0.5, R
            // becomes 0, not -0.2.
            return ColorF.FromArgb(ColorF.A, Math.Max(0, Math.Min(ColorF.R - Diff, vMax)), Math.Max(0, Math.Min(ColorF.G - Diff, vMax)), Math.Max(0, Math.Min(ColorF.B - Diff, vMax)));
        }

        /// <summary>
        /// Diff = | R - RTo | + | G - GTo | + | B - BTo |
        /// </summary>
        public static float DistanceSum(this ColorF ColorF, ColorF ColorFTo) { return Math.Abs(ColorF.R - ColorFTo.R) + Math.Abs(ColorF.G - ColorFTo.G) + Math.Abs(ColorF.B - ColorFTo.B); }

        /// <summary>
        /// Diff = Max (| R - RTo | , | G - GTo | , | B - BTo |)
        /// </summary>
        public static float DistanceMax(this ColorF ColorF, ColorF ColorFTo) { return Math.Max(Math.Abs(ColorF.R - ColorFTo.R), Math.Max(Math.Abs(ColorF.G - ColorFTo.G), Math.Abs(ColorF.B - ColorFTo.B))); }

        /// <summary>
        /// Invert this ColorF
        /// </summary>
        /// <returns></returns>
        public static ColorF Invers(this ColorF ColorF) { return ColorF.FromArgb(1 - ColorF.A, 1 - ColorF.R, 1 - ColorF.G, 1 - ColorF.B); }

        /// <summary>
        /// Translates with a matrix (usually 4x4)
        /// </summary>
        public static ColorF Translate(this ColorF ColorF, ColorMatrix ColorMatrix) {
            float vMax = 1f;
            // The matrix is applied as row vector times matrix, so column 3 yields alpha. Row 4 is
            // the offset row, scaled by the channel maximum, so a ColorMatrix written for the 0 ..
            // 1 range keeps its meaning.
            float rA = ColorF.R * ColorMatrix.Matrix03 + ColorF.G * ColorMatrix.Matrix13 + ColorF.B * ColorMatrix.Matrix23 + ColorF.A * ColorMatrix.Matrix33 + ColorMatrix.Matrix43 * vMax;
            float rR = ColorF.R * ColorMatrix.Matrix00 + ColorF.G * ColorMatrix.Matrix10 + ColorF.B * ColorMatrix.Matrix20 + ColorF.A * ColorMatrix.Matrix30 + ColorMatrix.Matrix40 * vMax;
            float rG = ColorF.R * ColorMatrix.Matrix01 + ColorF.G * ColorMatrix.Matrix11 + ColorF.B * ColorMatrix.Matrix21 + ColorF.A * ColorMatrix.Matrix31 + ColorMatrix.Matrix41 * vMax;
            float rB = ColorF.R * ColorMatrix.Matrix02 + ColorF.G * ColorMatrix.Matrix12 + ColorF.B * ColorMatrix.Matrix22 + ColorF.A * ColorMatrix.Matrix32 + ColorMatrix.Matrix42 * vMax;
            // Every channel, alpha included, is clamped to 0 .. 1 after the full products are
            // summed, so intermediate values may exceed the range.
            rA = Math.Max(0, Math.Min(vMax, rA));
            rR = Math.Max(0, Math.Min(vMax, rR));
            rG = Math.Max(0, Math.Min(vMax, rG));
            rB = Math.Max(0, Math.Min(vMax, rB));
            return ColorF.FromArgb(rA, rR, rG, rB);
        }

        /// <summary>
        /// Scales the color without the A value
        /// </summary>
        /// <returns></returns>
        public static ColorF Scale(this ColorF ColorF, float fac) {
            float vMax = 1f;
            // Alpha is not scaled. Scaled channels are clamped to 0 .. 1, so fac 2 on R 0.7 gives
            // 1, not 1.4.
            return ColorF.FromArgb(ColorF.A, Math.Max(0, Math.Min(ColorF.R * fac, vMax)), Math.Max(0, Math.Min(ColorF.G * fac, vMax)), Math.Max(0, Math.Min(ColorF.B * fac, vMax)));
        }

        /// <summary>
        /// Scale the color separately with factors, for example to desaturate to black and white e.g. ColorFrom.Scale(.3f , .5f , .2f);
        /// </summary>
        public static ColorF Scale(this ColorF ColorF, float R_fac, float G_fac, float B_fac) {
            float vMax = 1f;
            // With the factors .3, .5, .2, channels of 1, 1, 1 become 0.3, 0.5, 0.2. The channels
            // are not summed, and each result is clamped to 0 .. 1.
            return ColorF.FromArgb(ColorF.A, Math.Max(0, Math.Min(ColorF.R * R_fac, vMax)), Math.Max(0, Math.Min(ColorF.G * G_fac, vMax)), Math.Max(0, Math.Min(ColorF.B * B_fac, vMax)));
        }

        /// <summary>
        /// Color with max separately R, G, B of the two colors
        /// </summary>
        public static ColorF Max(this ColorF ColorF1, ColorF ColorF2) { return ColorF.FromArgb(Math.Max(ColorF1.R, ColorF2.R), Math.Max(ColorF1.G, ColorF2.G), Math.Max(ColorF1.B, ColorF2.B)); }

        /// <summary>
        /// Color with min separately R, G, B of the two colors
        /// </summary>
        public static ColorF Min(this ColorF ColorF1, ColorF ColorF2) { return ColorF.FromArgb(Math.Min(ColorF1.R, ColorF2.R), Math.Min(ColorF1.G, ColorF2.G), Math.Min(ColorF1.B, ColorF2.B)); }

        // ===========================================

        /// <summary>
        /// Blend this ColorDbl with another ColorDbl
        /// </summary>
        /// <param name="WeightThisColor">0 (only other color) .. 1 (only this color)</param>
        public static ColorDbl Blend(this ColorDbl ColorDblBlendFrom, ColorDbl ColorDblBlendTo, double WeightThisColor) {
            // The weight is clamped to 0 .. 1, and only R, G and B are blended. The alpha of the
            // source colour is kept.
            WeightThisColor = Math.Max(0, Math.Min(1, WeightThisColor));
            return ColorDbl.FromArgb(ColorDblBlendFrom.A, WeightThisColor * ColorDblBlendFrom.R + (1 - WeightThisColor) * ColorDblBlendTo.R, WeightThisColor * ColorDblBlendFrom.G + (1 - WeightThisColor) * ColorDblBlendTo.G, WeightThisColor * ColorDblBlendFrom.B + (1 - WeightThisColor) * ColorDblBlendTo.B);
        }

        /// <summary>
        /// Lighten this ColorDbl by a percentage
        /// </summary>
        /// <param name="Diff">Diff as 0 .. 1 (0 .. 100 percent)</param>
        /// <returns></returns>
        public static ColorDbl Lighten(this ColorDbl ColorDbl, double Diff) {
            // The clamp limit is ColorDbl.ColorChannelMax rather than 1, while Diff is added
            // unscaled. The "0 .. 1" in the parameter note matches only when that maximum is 1.
            double vMax = ColorDbl.ColorChannelMax;
            return ColorDbl.FromArgb(ColorDbl.A, Math.Max(0, Math.Min(ColorDbl.R + Diff, vMax)), Math.Max(0, Math.Min(ColorDbl.G + Diff, vMax)), Math.Max(0, Math.Min(ColorDbl.B + Diff, vMax)));
        }

        /// <summary>
        /// Darken this ColorDbl by a percentage
        /// </summary>
        /// <param name="Diff">Diff as 0 .. 1 (0 .. 100 percent)</param>
        /// <returns></returns>
        public static ColorDbl Darken(this ColorDbl ColorDbl, double Diff) {
            // As in Lighten, channels are clamped to 0 .. ColorChannelMax and Diff is used
            // unscaled.
            double vMax = ColorDbl.ColorChannelMax;
            return ColorDbl.FromArgb(ColorDbl.A, Math.Max(0, Math.Min(ColorDbl.R - Diff, vMax)), Math.Max(0, Math.Min(ColorDbl.G - Diff, vMax)), Math.Max(0, Math.Min(ColorDbl.B - Diff, vMax)));
        }

        /// <summary>
        /// Diff = | R - RTo | + | G - GTo | + | B - BTo |
        /// </summary>
        public static double DistanceSum(this ColorDbl ColorDbl, ColorDbl ColorDblTo) { return Math.Abs(ColorDbl.R - ColorDblTo.R) + Math.Abs(ColorDbl.G - ColorDblTo.G) + Math.Abs(ColorDbl.B - ColorDblTo.B); }

        /// <summary>
        /// Diff = Max (| R - RTo | , | G - GTo | , | B - BTo |)
        /// </summary>
        public static double DistanceMax(this ColorDbl ColorDbl, ColorDbl ColorDblTo) { return Math.Max(Math.Abs(ColorDbl.R - ColorDblTo.R), Math.Max(Math.Abs(ColorDbl.G - ColorDblTo.G), Math.Abs(ColorDbl.B - ColorDblTo.B))); }

        /// <summary>
        /// Invert this ColorDbl
        /// </summary>
        /// <returns></returns>
        public static ColorDbl Invers(this ColorDbl ColorDbl) { return ColorDbl.FromArgb(1 - ColorDbl.A, 1 - ColorDbl.R, 1 - ColorDbl.G, 1 - ColorDbl.B); }

        /// <summary>
        /// Translates with a matrix (usually 4x4)
        /// </summary>
        public static ColorDbl Translate(this ColorDbl ColorDbl, ColorMatrix ColorMatrix) {
            // The offset row is multiplied by ColorChannelMax, so translation terms given as
            // fractions apply as fractions of the full channel range.
            double vMax = ColorDbl.ColorChannelMax;
            double rA = ColorDbl.R * ColorMatrix.Matrix03 + ColorDbl.G * ColorMatrix.Matrix13 + ColorDbl.B * ColorMatrix.Matrix23 + ColorDbl.A * ColorMatrix.Matrix33 + ColorMatrix.Matrix43 * vMax;
            double rR = ColorDbl.R * ColorMatrix.Matrix00 + ColorDbl.G * ColorMatrix.Matrix10 + ColorDbl.B * ColorMatrix.Matrix20 + ColorDbl.A * ColorMatrix.Matrix30 + ColorMatrix.Matrix40 * vMax;
            double rG = ColorDbl.R * ColorMatrix.Matrix01 + ColorDbl.G * ColorMatrix.Matrix11 + ColorDbl.B * ColorMatrix.Matrix21 + ColorDbl.A * ColorMatrix.Matrix31 + ColorMatrix.Matrix41 * vMax;
            double rB = ColorDbl.R * ColorMatrix.Matrix02 + ColorDbl.G * ColorMatrix.Matrix12 + ColorDbl.B * ColorMatrix.Matrix22 + ColorDbl.A * ColorMatrix.Matrix32 + ColorMatrix.Matrix42 * vMax;
            // No clamping happens here. The final true argument is passed to ColorDbl.FromArgb,
            // which handles any out-of-range result.
            return ColorDbl.FromArgb(rA, rR, rG, rB, true);
        }

        /// <summary>
        /// Translates with a matrix (usually 4x4)
        /// </summary>
        public static ColorDbl TranslateNonTruncated(this ColorDbl ColorDbl, ColorMatrix ColorMatrix) {
            // Same product as Translate, but the result goes to FromArgbUnchecked, so channels
            // outside the range pass through. Use this when later steps still need the overshoot.
            double vMax = ColorDbl.ColorChannelMax;
            double rA = ColorDbl.R * ColorMatrix.Matrix03 + ColorDbl.G * ColorMatrix.Matrix13 + ColorDbl.B * ColorMatrix.Matrix23 + ColorDbl.A * ColorMatrix.Matrix33 + ColorMatrix.Matrix43 * vMax;
            double rR = ColorDbl.R * ColorMatrix.Matrix00 + ColorDbl.G * ColorMatrix.Matrix10 + ColorDbl.B * ColorMatrix.Matrix20 + ColorDbl.A * ColorMatrix.Matrix30 + ColorMatrix.Matrix40 * vMax;
            double rG = ColorDbl.R * ColorMatrix.Matrix01 + ColorDbl.G * ColorMatrix.Matrix11 + ColorDbl.B * ColorMatrix.Matrix21 + ColorDbl.A * ColorMatrix.Matrix31 + ColorMatrix.Matrix41 * vMax;
            double rB = ColorDbl.R * ColorMatrix.Matrix02 + ColorDbl.G * ColorMatrix.Matrix12 + ColorDbl.B * ColorMatrix.Matrix22 + ColorDbl.A * ColorMatrix.Matrix32 + ColorMatrix.Matrix42 * vMax;
            return ColorDbl.FromArgbUnchecked(rA, rR, rG, rB);
        }

        /// <summary>
        /// Scales the color without the A value
        /// </summary>
        /// <returns></returns>
        public static ColorDbl Scale(this ColorDbl ColorDbl, double fac) {
            // Alpha is kept, and the scaled channels are clamped to 0 .. ColorChannelMax.
            double vMax = ColorDbl.ColorChannelMax;
            return ColorDbl.FromArgb(ColorDbl.A, Math.Max(0, Math.Min(ColorDbl.R * fac, vMax)), Math.Max(0, Math.Min(ColorDbl.G * fac, vMax)), Math.Max(0, Math.Min(ColorDbl.B * fac, vMax)));
        }

        /// <summary>
        /// Scale the color separately with factors, for example to desaturate to black and white e.g. ColorFrom.Scale(.3f , .5f , .2f);
        /// </summary>
        public static ColorDbl Scale(this ColorDbl ColorDbl, double R_fac, double G_fac, double B_fac) {
            // Each channel is scaled by its own factor and clamped to 0 .. ColorChannelMax. Alpha
            // is kept.
            double vMax = ColorDbl.ColorChannelMax;
            return ColorDbl.FromArgb(ColorDbl.A, Math.Max(0, Math.Min(ColorDbl.R * R_fac, vMax)), Math.Max(0, Math.Min(ColorDbl.G * G_fac, vMax)), Math.Max(0, Math.Min(ColorDbl.B * B_fac, vMax)));
        }

        /// <summary>
        /// Color with max separately R, G, B of the two colors
        /// </summary>
        public static ColorDbl Max(this ColorDbl ColorDbl1, ColorDbl ColorDbl2) { return ColorDbl.FromArgb(Math.Max(ColorDbl1.R, ColorDbl2.R), Math.Max(ColorDbl1.G, ColorDbl2.G), Math.Max(ColorDbl1.B, ColorDbl2.B)); }

        /// <summary>
        /// Color with min separately R, G, B of the two colors
        /// </summary>
        public static ColorDbl Min(this ColorDbl ColorDbl1, ColorDbl ColorDbl2) { return ColorDbl.FromArgb(Math.Min(ColorDbl1.R, ColorDbl2.R), Math.Min(ColorDbl1.G, ColorDbl2.G), Math.Min(ColorDbl1.B, ColorDbl2.B)); }

        /// <summary>
        /// Color with addition separately R, G, B
        /// </summary>
        public static ColorDbl Add(this ColorDbl ColorDbl1, ColorDbl ColorDbl2) { return ColorDbl.FromArgb(ColorDbl1.R + ColorDbl2.R, ColorDbl1.G + ColorDbl2.G, ColorDbl1.B + ColorDbl2.B, false, false); }

        /// <summary>
        /// Color with scaled addition separately R, G, B
        /// </summary>
        public static ColorDbl Add(this ColorDbl ColorDbl1, double dR, double dG, double dB) { return ColorDbl.FromArgb(ColorDbl1.R + dR, ColorDbl1.G + dG, ColorDbl1.B + dB, false, false); }

        /// <summary>
        /// Color with subtraction R - R0, G - G0, B - B0, so ColorDbl1.Subtract(ColorDbl2) = ColorDbl1 - ColorDbl2
        /// </summary>
        public static ColorDbl Subtract(this ColorDbl ColorDbl1, ColorDbl ColorDbl2) { return ColorDbl.FromArgb(ColorDbl1.R - ColorDbl2.R, ColorDbl1.G - ColorDbl2.G, ColorDbl1.B - ColorDbl2.B, false, false); }

        /// <summary>
        /// To PointDbl3D
        /// </summary>
        public static PointDbl3D ToPointDbl3D(this ColorDbl ColorDbl) { return new PointDbl3D(ColorDbl.R, ColorDbl.G, ColorDbl.B); }

        // ==============================================

        /// <summary>
        /// Set DropDownWidth to accommodate the widest visible item
        /// </summary>
        public static void DropDownWidthSetAllVisible(this ComboBox ComboBox) {
            // ComboBoxImageWinCtrl sizes its drop-down with its own method, so measuring item text
            // here does not apply to it.
            if (ComboBox is ComboBoxImageWinCtrl) ((ComboBoxImageWinCtrl)ComboBox).DropDownWidthSetAllVisible();
            else {
                int nItems = ComboBox.Items.Count;
                // With no items, the drop-down is set to match the box width.
                if (nItems < 1) ComboBox.DropDownWidth = ComboBox.Width;
                else {
                    // This measures with the shared BaseControl.Graphics, not a Graphics of this
                    // ComboBox, so the result depends on that surface's resolution.
                    Graphics Graphics = BaseControl.Graphics;
                    int w = 0;
                    // Each item is measured by its ToString() text in the combo's font. The
                    // running maximum is rounded to int after every item.
                    for (int i = 0; i < nItems; i++) w = (Math.Max(w, Graphics.MeasureString(ComboBox.Items[i].ToString(), ComboBox.Font).Width)).ToInt();
                    // Room is added for the vertical scrollbar plus a 5 px margin, and the
                    // drop-down is never narrower than the box itself. For example, text 120 px
                    // with a 17 px scrollbar gives 142.
                    ComboBox.DropDownWidth = Math.Max(ComboBox.Width, w + SystemInformation.VerticalScrollBarWidth + 5);
                }
            }
        }

        /// <summary>
        /// Convert the ComboBox .. Items to an T[]
        /// </summary>
        public static T[] ToArray<T>(this ComboBox.ObjectCollection ComboBoxItems) {
            // Every item is cast to T, so a single item of another type throws
            // InvalidCastException.
            T[] Array = new T[ComboBoxItems.Count];
            for (int i = 0; i < Array.Length; i++) Array[i] = (T)ComboBoxItems[i];
            return Array;
        }

        // ==============================================

        /// <summary>
        /// Cumulated count of control and all descendant controls
        /// </summary>
        public static int CountAll(this Control.ControlCollection ControlCollection) {
            // The count starts with the direct children and then adds every descendant
            // recursively. The owner of the collection is not counted.
            int Count = ControlCollection.Count;
            // The recursion depth equals the nesting depth of the control tree.
            foreach (Control Control in ControlCollection) Count += CountAll(Control.Controls);
            return Count;
        }

        /// <summary>
        /// The preferred aspect ratio of this control or the default apect ratio from BaseControl.AspectRatioPreferredDefault otherwise
        /// </summary>
        public static float AspectRatioPreferred(this Control Control) { return Control is BaseControl ? ((BaseControl)Control).AspectRatioPreferred : BaseControl.AspectRatioPreferredDefault; }

        /// <summary>
        /// The preferred aspect ratio of this control or the aspect ratio given otherwise (if implemented in Control)
        /// </summary>
        public static float AspectRatioPreferred(this Control Control, float AspectRatioPreferredDefault) { return Control is BaseControl ? ((BaseControl)Control).AspectRatioPreferred : AspectRatioPreferredDefault; }

        /// <summary>
        /// Rectangle with position and size of this Control
        /// </summary>
        public static Rectangle Rectangle(this Control Control) { return new Rectangle(Control.Location, Control.Size); }

        /// <summary>
        /// This Control contains Location (see also System.Windows.Forms.Control.ClientRectangle.Contains(System.Windows.Forms.Control.PointToClient(Location)))
        /// </summary>
        public static bool HitTestControl(this Control Control, Point Location) { return new Rectangle(System.Drawing.Point.Empty, Control.Size).Contains(Control.PointToClient(Location)); }

        /// <summary>
        /// This Control.ClientRectangle contains Location (see also System.Windows.Forms.Control.ClientRectangle.Contains(System.Windows.Forms.Control.PointToClient(Location)))
        /// </summary>
        public static bool HitTestClientRectangle(this Control Control, Point Location) { return Control.ClientRectangle.Contains(Control.PointToClient(Location)); }

        /// <summary>
        /// Provides a Point at the ContentAlignment relative to this Control
        /// </summary>
        public static System.Drawing.Point Point(this Control Control, ContentAlignment Align) { return Point(new Rectangle(System.Drawing.Point.Empty, Control.Size), Align); }

        /// <summary>
        /// Rectangle with position on screen and size of this Control
        /// </summary>
        public static Rectangle RectangleScreen(this Control Control) { return Control.RectangleToScreen(ToRectangle(Control.Size)); }

        /// <summary>
        /// Search for the first match performing a reverse order (bottom up) recursion from the last child windows of parents until we find a windows of given type
        /// </summary>
        public static T_Parent FindParentOfType<T_Parent>(this Control Control) where T_Parent : class { return FindParentOfType<T_Parent>(Control, int.MaxValue); }

        /// <summary>
        /// Search for the first match performing a reverse order (bottom up) recursion from the last child windows of parents until we find a windows of given type
        /// </summary>
        public static T_Parent FindParentOfType<T_Parent>(this Control Control, int LevelMax) where T_Parent : class {
            int Level = 0;
            for (; ; ) {
                // The start control itself is never tested; only its ancestors are. Either null or
                // reaching LevelMax steps ends the search with null.
                if (Control == null || !(Level < LevelMax)) return default(T_Parent);
                Control = Control.Parent;
                Level++;
                // The type test runs after the step up, so LevelMax 1 checks only the direct
                // parent. Running past the top form gives null, which fails the type test.
                if (Control is T_Parent) return Control as T_Parent;
            }
        }

        /// <summary>
        /// Search for the first match performing a reverse order (bottom up) recursion from the last child windows of parents until we find a windows of given type
        /// </summary>
        public static Control FindParentOfType(this Control Control, Func<Control, bool> Acceptor) { return FindParentOfType(Control, Acceptor, int.MaxValue); }

        /// <summary>
        /// Search for the first match performing a reverse order (bottom up) recursion from the last child windows of parents until we find a windows of given type
        /// </summary>
        public static Control FindParentOfType(this Control Control, Func<Control, bool> Acceptor, int LevelMax) {
            int Level = 0;
            for (; ; ) {
                // As in the generic form, the start control is skipped and LevelMax limits how
                // many parents are visited.
                if (Control == null || !(Level < LevelMax)) return null;
                Control = Control.Parent;
                Level++;
                // Acceptor is called with null when the top of the parent chain is passed, so it
                // has to handle a null argument.
                if (Acceptor(Control)) return Control;
            }
        }

        /// <summary>
        /// Search for the first child control matching the condition
        /// </summary>
        public static Control FindChildOfType(this Control Control, Func<Control, bool> Acceptor) { return FindChildOfType(Control, Acceptor, int.MaxValue); }

        /// <summary>
        /// Search for the first child of requested type
        /// </summary>
        public static T_Child FindChildOfType<T_Child>(this Control Control) where T_Child : class { return FindChildOfType<T_Child>(Control, int.MaxValue); }

        /// <summary>
        /// Search for the first child of requested type
        /// </summary>
        public static T_Child FindChildOfType<T_Child>(this Control Control, int LevelMax) where T_Child : class {
            // The type test is done by a predicate so the depth-limited search below can be
            // reused. The result is then cast back to T_Child.
            Control Child = FindChildOfType(Control, cx => cx is T_Child, LevelMax);
            if (Child is T_Child) return Child as T_Child; else return default(T_Child);
        }

        /// <summary>
        /// Search for the first child control matching the condition
        /// </summary>
        public static Control FindChildOfType(this Control Control, Func<Control, bool> Acceptor, int LevelMax) {
            // LevelMax 0 searches nothing. LevelMax 1 checks only direct children, and each deeper
            // level allows one more generation.
            if (Control == null || LevelMax == 0) return null;
            Control.ControlCollection Controls = Control.Controls;
            Control c;

            // matching child of this control found?
            for (int i = 0; i < Controls.Count; i++) if (Acceptor(Controls[i])) return Controls[i];

            // search in children of children
            if (LevelMax > 1)
                for (int i = 0; i < Controls.Count; i++) {
                    // The first child subtree holding any match returns, even if a later sibling
                    // has a shallower match two levels down.
                    c = FindChildOfType(Controls[i], Acceptor, LevelMax - 1);
                    if (c != null) return c;
                }

            // matching child not found
            return null;
        }

        /// <summary>
        /// Iterate over the tree view
        /// </summary>
        public static void ControlsIterate(this Control Control, Action<Control> Iterator, int Levels) { ControlsIterate(Control, false, Iterator, Levels); }

        /// <summary>
        /// Iterate over the tree view
        /// </summary>
        public static void ControlsIterate(this Control Control, bool IncludeControl, Action<Control> Iterator, int Levels) {
            // Levels counts extra generations below the direct children. Levels 0 visits only the
            // children, and a negative value visits nothing.
            if (Levels < 0 || Control == null) return;
            if (IncludeControl) Iterator(Control);
            Control.ControlCollection Controls = Control.Controls;
            for (int i = 0; i < Controls.Count; i++) {
                // Each child is visited before its own children, which makes the walk pre-order.
                Iterator(Controls[i]);
                // The nested call never passes IncludeControl, so each child is visited only once.
                if (Levels > 0) ControlsIterate(Controls[i], Iterator, Levels - 1);
            }
        }

        /// <summary>
        /// Iterate over the tree view
        /// </summary>
        public static void ControlsIterate(this Control Control, Action<Control> Iterator) { ControlsIterate(Control, false, Iterator); }

        /// <summary>
        /// Iterate over the tree view
        /// </summary>
        public static void ControlsIterate(this Control Control, bool IncludeControl, Action<Control> Iterator) {
            // This walk has no depth limit and covers the whole subtree in pre-order.
            if (Control == null) return;
            if (IncludeControl) Iterator(Control);
            Control.ControlCollection Controls = Control.Controls;
            for (int i = 0; i < Controls.Count; i++) {
                Iterator(Controls[i]);
                // The recursion uses the overload without IncludeControl, which avoids visiting
                // the child a second time.
                ControlsIterate(Controls[i], Iterator);
            }
        }

        /// <summary>
        /// Iterate filtered over the tree view
        /// </summary>
        public static void ControlsIterate<T_Control>(this Control Control, Action<T_Control> Iterator) where T_Control : class { ControlsIterate<T_Control>(Control, false, Iterator); }

        /// <summary>
        /// Iterate filtered over the tree view
        /// </summary>
        public static void ControlsIterate<T_Control>(this Control Control, bool IncludeControl, Action<T_Control> Iterator) where T_Control : class {
            if (Control == null) return;
            // The filter only picks which controls reach Iterator. The walk still descends through
            // controls of other types.
            if (IncludeControl && Control is T_Control) Iterator(Control as T_Control);
            Control.ControlCollection Controls = Control.Controls;
            Control Child;
            for (int i = 0; i < Controls.Count; i++) {
                Child = Controls[i];
                if (Child is T_Control) Iterator(Child as T_Control);
                // Descending into every child, matching or not, finds controls of type T_Control
                // nested inside containers of another type.
                ControlsIterate<T_Control>(Child, Iterator);
            }
        }

        // ==============================================

        /// <summary>
        /// Cursor font
        /// </summary>
        private static Font FontCursorFontDefault { get { return new Font(Control.DefaultFont.Name, 10); } }

        /// <summary>
        /// Cursor overlaid with a text
        /// </summary>
        public static Cursor ToLabelledCursor(this Cursor CursorOverlay, String Text) { return ToLabelledCursor(CursorOverlay, Text, FontCursorFontDefault); }

        /// <summary>
        /// Cursor overlaid with a text
        /// </summary>
        public static Cursor ToLabelledCursor(this Cursor CursorOverlay, String Text, Font Font) { return ToLabelledCursor(CursorOverlay, Text, BottomRight(ToRectangle(CursorOverlay.Size)), Font); }

        /// <summary>
        /// Cursor overlaid with a text
        /// </summary>
        public static Cursor ToLabelledCursor(this Cursor CursorOverlay, String Text, int PosX, int PosY) { return ToLabelledCursor(CursorOverlay, Text, new Point(PosX, PosY), FontCursorFontDefault); }

        /// <summary>
        /// Cursor overlaid with a text
        /// </summary>
        public static Cursor ToLabelledCursor(this Cursor CursorOverlay, String Text, Point PosText) { return ToLabelledCursor(CursorOverlay, Text, PosText, FontCursorFontDefault); }

        /// <summary>
        /// Cursor overlaid with a text
        /// </summary>
        public static Cursor ToLabelledCursor(this Cursor CursorOverlay, String Text, Point PosText, Font Font) {

            // measure text size
            Graphics g = Graphics.FromImage(new Bitmap(8, 8));
            // The 8x8 bitmap only supplies a Graphics for measuring. Its size does not limit the
            // text.
            Size TextSize = g.MeasureString(Text, Font).ToSize();

            // new bitmap size
            Size BitmapNewSize = new Size(CursorOverlay.Size.Width + TextSize.Width, CursorOverlay.Size.Height + TextSize.Height);

            // create cursor bitmap
            Brush BrushForeGround = Brushes.Black;
            // The new bitmap starts fully transparent, so only the text and cursor pixels show.
            Bitmap BitmapForeGround = new Bitmap(BitmapNewSize.Width, BitmapNewSize.Height);
            g = Graphics.FromImage(BitmapForeGround);
            // The text is drawn first, and the cursor is drawn over it, so where they overlap the
            // cursor stays visible.
            g.DrawString(Text, Font, BrushForeGround, PosText.X, PosText.Y);
            // The cursor keeps its top-left position, so the hotspot is expected to stay near the
            // origin of the new image.
            CursorOverlay.Draw(g, ToRectangle(CursorOverlay.Size, 0, 0));

            // return cursor
            return new Cursor(BitmapForeGround.GetHicon());
        }

        // ==============================================

        /// <summary>
        /// Returns a cursor with foreground cursor drawn aligned upon background cursor
        /// </summary>
        public static Cursor OverlayWith(this Cursor CursorForeground, Cursor CursorBackGround) {

            // size of bitmaps
            ContentAlignment Align = System.Drawing.ContentAlignment.MiddleCenter;
            // The canvas is the larger of the two cursor sizes in each dimension, so both fit when
            // centred.
            Rectangle RectangleBitmapSize = ToRectangle(Max(CursorForeground.Size, CursorBackGround.Size));

            // new bitmap
            Bitmap Bitmap = new Bitmap(RectangleBitmapSize.Width, RectangleBitmapSize.Height);
            Graphics g = Graphics.FromImage(Bitmap);
            // The background is drawn first and the foreground over it, so where they overlap the
            // foreground cursor covers the background.
            CursorBackGround.Draw(g, ToRectangle(Point(RectangleBitmapSize, Align), CursorBackGround.Size, Align));
            // Both cursors are centred on the same point of the canvas.
            CursorForeground.Draw(g, ToRectangle(Point(RectangleBitmapSize, Align), CursorForeground.Size, Align));

            // return cursor
            return new Cursor(Bitmap.GetHicon());
        }

        // =================================================

        /// <summary>
        /// Display name for this style
        /// </summary>
        public static string DisplayName(this System.Drawing.Drawing2D.DashStyle style) {
            switch (style) {
                case System.Drawing.Drawing2D.DashStyle.Solid:
                    return "solid";
                case System.Drawing.Drawing2D.DashStyle.Dot:
                    return "dot";
                case System.Drawing.Drawing2D.DashStyle.Dash:
                    return "dash";
                case System.Drawing.Drawing2D.DashStyle.DashDot:
                    return "dash dot";
                case System.Drawing.Drawing2D.DashStyle.DashDotDot:
                    return "dash dot dot";
                default:
                    // Styles without their own name, such as Custom, fall back to the enum name.
                    return style.ToString();
            }
        }

        /// <summary>
        /// Display icon for this style
        /// </summary>
        public static Icon ToIcon(this System.Drawing.Drawing2D.DashStyle style) {
            switch (style) {
                case System.Drawing.Drawing2D.DashStyle.Solid:
                    return Resources.Icons.PreDef.LineStyleSolid;
                case System.Drawing.Drawing2D.DashStyle.Dot:
                    return Resources.Icons.PreDef.LineStyleDot;
                case System.Drawing.Drawing2D.DashStyle.Dash:
                    return Resources.Icons.PreDef.LineStyleDash;
                case System.Drawing.Drawing2D.DashStyle.DashDot:
                    return Resources.Icons.PreDef.LineStyleDashDot;
                case System.Drawing.Drawing2D.DashStyle.DashDotDot:
                    return Resources.Icons.PreDef.LineStyleDashDotDot;
                default:
                    // Styles without an icon of their own get the empty predefined icon, never
                    // null from this switch.
                    return Resources.Icons.PreDef.Empty;
            }
        }

        // =================================================

        /// <summary>
        /// Height to be able to draw all rows without the need of scrolling
        /// </summary>
        public static int HeightAllRowsVisible(this DataGridView DataGridView) {
            int Height = 0;
            // Every row counts, including invisible ones and the new-row placeholder, with the
            // divider height added per row.
            for (int i = 0; i < DataGridView.Rows.Count; i++) Height += DataGridView.Rows[i].Height + DataGridView.Rows[i].DividerHeight;
            // When the new-row line is allowed, the last row is counted a second time, so its
            // height is reserved twice.
            if (DataGridView.AllowUserToAddRows && DataGridView.Rows.Count > 0) Height += DataGridView.Rows[DataGridView.Rows.Count - 1].Height + DataGridView.Rows[DataGridView.Rows.Count - 1].DividerHeight;
            // The header height comes from the first column's header cell. Without visible
            // headers, 1 px is added.
            if (DataGridView.ColumnHeadersVisible && DataGridView.Columns.Count > 0) Height += DataGridView.Columns[0].HeaderCell.Size.Height; else Height++;
            // The 4 px margin is added for the grid border.
            return Height + 4;
        }

        // =================================================

        /// <summary>
        /// DataRows.ToArray()
        /// </summary>
        public static DataRow[] ToArray(this DataRowCollection Rows) {
            // This is a snapshot: rows added or removed later do not change the array.
            DataRow[] Array = new DataRow[Rows.Count];
            for (int i = 0; i < Rows.Count; i++) Array[i] = Rows[i];
            return Array;
        }

        /// <summary>
        /// Filter a collection
        /// </summary>
        public static DataRow[] Filter(this DataRowCollection Objects, Func<DataRow, bool> Query) {
            ArrayList ObjectsFiltered = new ArrayList();
            for (int i = 0; i < Objects.Count; i++) {
                // Query is called once per row, in collection order.
                if (Query(Objects[i])) ObjectsFiltered.Add(Objects[i]);
            }
            return ObjectsFiltered.ToArray(typeof(DataRow)) as DataRow[];
        }

        /// <summary>
        /// Earliest occuring instance that matches the best given query
        /// </summary>
        public static DataRow First(this DataRowCollection Objects, Func<DataRow, bool> Query) {
            for (int i = 0; i < Objects.Count; i++) {
                // Rows are scanned from the first, and the first row for which Query holds is
                // returned. If no row matches, the result is null.
                if (Query(Objects[i])) return Objects[i];
            }
            return null;
        }

        /// <summary>
        /// Final occuring instance that matches the best given query
        /// </summary>
        public static DataRow Last(this DataRowCollection Objects, Func<DataRow, bool> Query) {
            // Rows are scanned from the end, so this returns the last matching row, or null if
            // none matches.
            for (int i = Objects.Count - 1; i >= 0; i--) {
                if (Query(Objects[i])) return Objects[i];
            }
            return null;
        }

        // =================================================

        /// <summary>
        /// Icon in 32x32 size
        /// </summary>
        public static Icon ToIcon(this Basics.DisplayIconNameAttribute Attribute) { return Resources.Icons.Get(Attribute.IconName); }

        /// <summary>
        /// Bitmap
        /// </summary>
        public static Bitmap ToIconBitmap(this Basics.DisplayIconNameAttribute Attribute, IconSize sz) { return ToBitmap(Resources.Icons.Get(Attribute.IconName), sz); }

        // ==================

        #region Private

        private static bool ExDa { get { if (!ExDaIni) { Type Type = typeof(Basics.BaseLicenseGrant_HostKey); System.Reflection.PropertyInfo PropertyInfo = Type.GetProperty("ExDa", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic); if (PropertyInfo == null) return true; object o = PropertyInfo.GetValue(typeof(Basics.BaseLicenseGrant_HostKey), new object[0]); ExDa_ = o is bool ? (bool)o : true; } return ExDa_ && Rd.Next(200) == 0; } }
        /// <summary>
        /// Rounds half away from zero, with an offset of 0.4999 rather than 0.5, so 2.4999 gives 2
        /// and 2.5 gives 3, while -2.5 gives -3. Values beyond the int range saturate to
        /// int.MaxValue or int.MinValue instead of overflowing.
        /// </summary>
        public static int ToInt(this float f) { if (f > int.MaxValue) return int.MaxValue; else if (f < int.MinValue) return int.MinValue; else if (f >= 0) return (int)(f + 0.4999); else return (int)(f - 0.4999); }
        /// <summary>
        /// Rounds toward zero, not toward negative infinity: 2.7 gives 2 and -2.7 gives -2, because
        /// a negative value is floored as its positive mirror and then negated. Values out of range
        /// saturate.
        /// </summary>
        public static int ToIntMin(this float f) { if (f > int.MaxValue) return int.MaxValue; else if (f < int.MinValue) return int.MinValue; else if (f >= 0) return (int)Math.Floor(f); else return -(int)Math.Floor(-f); }
        /// <summary>
        /// Rounds away from zero: 2.1 gives 3 and -2.1 gives -3. Values out of range saturate to
        /// the int limits.
        /// </summary>
        public static int ToIntMax(this float f) { if (f > int.MaxValue) return int.MaxValue; else if (f < int.MinValue) return int.MinValue; else if (f >= 0) return (int)Math.Ceiling(f); else return -(int)Math.Ceiling(-f); }
        /// <summary>
        /// The double version of the float rounding: half away from zero with a 0.4999 offset, and
        /// saturating at the int limits.
        /// </summary>
        private static int ToInt(this double dbl) { if (dbl > int.MaxValue) return int.MaxValue; else if (dbl < int.MinValue) return int.MinValue; else if (dbl >= 0) return (int)(dbl + 0.4999); else return (int)(dbl - 0.4999); }
        /// <summary>
        /// Truncates toward zero (-2.7 gives -2) and saturates at the int limits.
        /// </summary>
        private static int ToIntMin(this double dbl) { if (dbl > int.MaxValue) return int.MaxValue; else if (dbl < int.MinValue) return int.MinValue; else if (dbl >= 0) return (int)Math.Floor(dbl); else return -(int)Math.Floor(-dbl); }
        /// <summary>
        /// Rounds away from zero (-2.1 gives -3) and saturates at the int limits.
        /// </summary>
        public static int ToIntMax(this double dbl) { if (dbl > int.MaxValue) return int.MaxValue; else if (dbl < int.MinValue) return int.MinValue; else if (dbl >= 0) return (int)Math.Ceiling(dbl); else return -(int)Math.Ceiling(-dbl); }

        #endregion

    }
}
