/*
 * Keeps a list of bitmaps, shown in a split control with a selector on top and the editor below.
 * Selecting an entry in the selector loads that bitmap into the editor. When an editor tool
 * replaces the bitmap, the new one is written back into the list at the same index. Scanning or
 * opening files appends bitmaps and selects the first new one. UpdateControl and UpdateEditor do
 * nothing while no control exists, so the list can be loaded or filled before the control is made.
 * Serialization writes the count, then each bitmap under its own key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Images worked on freely: a list of bitmaps to choose from and the bitmap editor with its
    /// tools for the one chosen. Until there is a bitmap the editor offers to scan one or to open
    /// image files.
    /// </summary>
    [DisplayName("Image only")]
    public class TreatmentObject_ImageOnlyMultipleBitmap : TreatmentObject
    {
        private const int ClassVersion = 0;

        /// <summary>
        /// Owns the data; it outlives the control, which can be disposed and made again from it.
        /// </summary>
        private readonly List<BitmapManaged> Bitmaps_ = new List<BitmapManaged>();
        /// <summary>
        /// Null until ControlNew runs, and null again once the split control is disposed.
        /// </summary>
        private BitmapManagedSelectorWinCtrl bms_Bitmaps;
        private BitmapManagedEditorWinCtrl bme_Editor;

        public TreatmentObject_ImageOnlyMultipleBitmap() : this("Image only") { }

        protected TreatmentObject_ImageOnlyMultipleBitmap(string Name) : base(Name) { }

        #region serialization

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Keys are prefix_0 for the base, _1 for the version, _2 for the count and _3_i for
            // each bitmap; with prefix "x", the first bitmap's key is "x_3_0".
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, ClassVersion);
            info.AddValue(prefix + 2, Bitmaps_.Count);
            for (int i = 0; i < Bitmaps_.Count; i++)
                info.AddValue(prefix + 3 + "_" + i, Bitmaps_[i]);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            info.GetInt32(prefix + 1);
            // Any existing bitmaps are replaced, and entries that do not read back as a
            // BitmapManaged are skipped, so the list can end up shorter than n.
            int n = info.GetInt32(prefix + 2);
            Bitmaps_.Clear();
            for (int i = 0; i < n; i++)
            {
                BitmapManaged bm = info.GetValue(prefix + 3 + "_" + i, typeof(BitmapManaged)) as BitmapManaged;
                if (bm != null) Bitmaps_.Add(bm);
            }
            UpdateControl();
        }

        #endregion

        /// <summary>The bitmaps of this object.</summary>
        public BitmapManaged[] Bitmaps { get { return Bitmaps_.ToArray(); } }

        /// <summary>Adds bitmaps to the list; the first one added is shown in the editor.</summary>
        public void AddBitmapManagedArray(BitmapManaged[] BitmapManagedArray)
        {
            if (BitmapManagedArray == null) return;
            // The old count is the index of the first appended bitmap: with 2 bitmaps and 3 added,
            // index 2 is selected. If every new entry was null, the selection stays as it was.
            int n = Bitmaps_.Count;
            Bitmaps_.AddRange(BitmapManagedArray.Where(bmx => bmx != null));
            UpdateControl();
            if (bms_Bitmaps != null && Bitmaps_.Count > n) bms_Bitmaps.BitmapManagedSelectedIndex = n;
        }

        /// <summary>The editor tools this kind of work needs.</summary>
        protected virtual Type[] StandardToolTypes { get { return BitmapManagedEditorWinCtrl.StandardToolTypesDefault; } }

        /// <summary>The tools every image work needs: selecting, coordinates, colours, zoom, undo, rotating, cropping, export and information.</summary>
        protected static readonly Type[] StandardToolTypesBasic = new Type[]
        {
            typeof(BitmapManagedTool_BitmapRegionSelector),
            typeof(BitmapManagedEditorWinCtrl.BitmapManagedTool_CoordinateAndGrid),
            typeof(BitmapManagedTool_ColorsRGB),
            typeof(BitmapManagedTool_StretchFactor),
            typeof(BitmapManagedTool_UndoRedo),
            typeof(BitmapManagedTool_RotateFlip),
            typeof(BitmapManagedTool_Crop),
            typeof(BitmapManagedTool_BitmapExporter),
            typeof(BitmapManagedTool_BitmapInformation),
        };

        protected override Control ControlNew()
        {
            bms_Bitmaps = new BitmapManagedSelectorWinCtrl();
            // StandardToolTypes is virtual, so subclasses decide which tools the editor shows.
            bme_Editor = new BitmapManagedEditorWinCtrl { StandardToolTypes = StandardToolTypes };
            // The empty-state panel is looked up among the editor's labelled controls; if there is
            // none, this setup is skipped.
            EmptyWinCtrl ewc = bme_Editor.BaseControlLabelled.Controls.OfType<EmptyWinCtrl>().FirstOrDefault();
            if (ewc != null)
            {
                ewc.DoseMapMode();
                ewc.UpdateText("image");
            }
            bms_Bitmaps.BitmapManagedSelectedIndexChanged += (ss, ee) => UpdateEditor();
            // tools that replace the bitmap (crop, rotate, filters) replace it in the list too
            bme_Editor.BitmapManagedChanged += (ss, ee) =>
            {
                int i = bms_Bitmaps.BitmapManagedSelectedIndex;
                // Writes back only for a valid selection and a different bitmap object, so
                // unchanged edits do not refresh the selector.
                if (bme_Editor.BitmapManaged != null && i >= 0 && i < Bitmaps_.Count && Bitmaps_[i] != bme_Editor.BitmapManaged)
                {
                    Bitmaps_[i] = bme_Editor.BitmapManaged;
                    bms_Bitmaps.BitmapManagedArray = Bitmaps_.ToArray();
                }
            };
            // The selector takes 15% of the height.
            SplitContainerWinCtrl sc = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.TopBottom, bms_Bitmaps, bme_Editor) { SplitRatio = 0.15f };
            // Clearing the references makes later updates skip the disposed controls, while
            // Bitmaps_ keeps the data.
            sc.Disposed += (ss, ee) => { bms_Bitmaps = null; bme_Editor = null; };
            UpdateControl();
            return sc;
        }

        private void UpdateControl()
        {
            if (bms_Bitmaps == null) return;
            bms_Bitmaps.BitmapManagedArray = Bitmaps_.ToArray();
            // When nothing is selected yet and bitmaps exist, the first one is selected.
            if (bms_Bitmaps.BitmapManagedSelectedIndex < 0 && Bitmaps_.Count > 0) bms_Bitmaps.BitmapManagedSelectedIndex = 0;
            UpdateEditor();
        }

        private void UpdateEditor()
        {
            if (bme_Editor == null) return;
            int i = bms_Bitmaps.BitmapManagedSelectedIndex;
            // An out-of-range or -1 selection gives null, which shows the empty state with its
            // scan and open buttons.
            bme_Editor.BitmapManaged = i >= 0 && i < Bitmaps_.Count ? Bitmaps_[i] : null;
            if (bme_Editor.BitmapManaged == null) bme_Editor.ShowEmptyState();
            else bme_Editor.HideEmptyState();
        }

        /// <summary>
        /// A cancelled dialog returns an empty array, so nothing is added.
        /// </summary>
        protected override void OnFromFile() { AddBitmapManagedArray(BitmapManagedFromFileDialog()); }

        protected override void OnScan() { AddBitmapManagedArray(BitmapManagedFromScanner()); }
    }
}
