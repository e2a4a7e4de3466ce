/*
 * Shows the comparison map of the base comparer in an image editor. UpdateData takes the map from
 * BitmapComparerDataMap, keeps it in ComparisonMap, passes the same object to the editor and then
 * raises ComparisonMapChanged. Serialization stores the base state and the editor state under
 * numbered sub-prefixes.
 */
using System;
using System.ComponentModel;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Shows the comparison map of the reference and the registered client in an image editor.
    /// </summary>
    [DisplayName("Comparison map")]
    public class BitmapManagedComparerMapWinCtrl : BitmapManagedComparerBaseWinCtrl
    {
        public BitmapManagedComparerMapWinCtrl()
        {
            BitmapManagedEditorWinCtrl = new BitmapManagedEditorWinCtrl(false);
            Assign(BitmapManagedEditorWinCtrl, BitmapManagedEditorWinCtrl.BaseControlLabelled);
        }

        public BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl { get; private set; }

        /// <summary>
        /// The comparison map as image (null without comparison).
        /// </summary>
        public BitmapManaged ComparisonMap { get; private set; }
        public event EventHandler ComparisonMapChanged;

        protected override void UpdateData()
        {
            BitmapManaged bm = BitmapComparerDataMap();
            ComparisonMap = bm;
            BitmapManagedEditorWinCtrl.BitmapManaged = bm;
            // Raised only after both the property and the editor hold the new map, so handlers
            // read the same image the editor shows.
            ComparisonMapChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "p" the base state goes under "p_0" and the editor state under "p_1".
            // SetObjectData reads the same keys in the same way, so the two methods must stay in
            // step.
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            BitmapManagedEditorWinCtrl.GetObjectData(prefix + 1.ToString(), info, context);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            BitmapManagedEditorWinCtrl.SetObjectData(prefix + 1.ToString(), info, context);
        }
    }
}
