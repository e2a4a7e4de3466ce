/*
 * Keeps a batch of sensitivity runs as a map from each batch mode to an array of objects, and lets
 * it be copied, shown as a tool tip and serialized. The copy constructor, used by Clone, builds a
 * new map and fills it from the source's mode list and object-array list, paired by position.
 * GetObjectData writes under the keys prefix_0 to prefix_3: the base data, the class version, the
 * modes as integers and the object arrays. SetObjectData reads the same keys in the same order and
 * rebuilds the map from the last two.
 */
using System;
using System.Drawing;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A batch of sensitivity runs: per batch mode, the objects (comparer mappings, data
    /// generators, filters, interpolation modes, sample numbers) the runs go through.
    /// </summary>
    [DisplayIconName("Sensitivity")]
    public class BitmapManagedComparerSensitivityBatch : UserInterfaceItem, ICloneable
    {
        private const int ClassVersion = 0;

        public BitmapManagedComparerSensitivityBatch()
        {
            BatchData = new ArrayOfAnyType<BitmapManagedComparerSensitivityBatchModes, object[]>();
        }

        public BitmapManagedComparerSensitivityBatch(BitmapManagedComparerSensitivityBatch From) : base(From)
        {
            BatchData = new ArrayOfAnyType<BitmapManagedComparerSensitivityBatchModes, object[]>();
            // The two lists are passed to Assign together, so each mode gets the object array at
            // the same position, in the source's order.
            BatchData.Assign(From.BatchData.ToIndexArray(), From.BatchData.ToObjectArray());
        }

        /// <summary>
        /// Objects of the runs, per batch mode.
        /// </summary>
        public ArrayOfAnyType<BitmapManagedComparerSensitivityBatchModes, object[]> BatchData { get; private set; }

        /// <summary>
        /// The icon of the batch type unless one was assigned.
        /// </summary>
        public override Icon Icon
        {
            get { return base.Icon != null ? base.Icon : GetType().DisplayIcon(); }
            set { base.Icon = value; }
        }

        public override string ToolTipText
        {
            get
            {
                // A tool tip set explicitly takes priority. Otherwise the text is the name plus
                // one line per mode with the count of its objects. For example, a batch holding
                // three filters adds the line "BitmapConvolutionFilterType: 3".
                string t = base.ToolTipText;
                if (!string.IsNullOrEmpty(t)) return t;
                string s = Name;
                foreach (BitmapManagedComparerSensitivityBatchModes m in BatchData.ToIndexArray())
                    s += "\n" + m.ToString() + ": " + BatchData[m].LengthSafe().ToString();
                return s;
            }
            set { base.ToolTipText = value; }
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            // The modes are stored as integers, in step with the object arrays written next, and
            // SetObjectData casts them back to the enum.
            info.AddValue(prefix + 2.ToString(), BatchData.ToIndexArray().Convert(mx => (int)mx));
            info.AddValue(prefix + 3.ToString(), BatchData.ToObjectArray());
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // The stored class version is read and ignored, because version 0 is the only one
            // here.
            info.GetInt32(prefix + 1.ToString());
            int[] Modes = info.GetValue<int[]>(prefix + 2.ToString());
            object[][] Objects = info.GetValue<object[][]>(prefix + 3.ToString());
            // The map is cleared first, so a stream with no modes or no objects leaves the batch
            // empty instead of keeping its earlier contents.
            BatchData.Clear();
            if (Modes != null && Objects != null)
                BatchData.Assign(Modes.Convert(ix => (BitmapManagedComparerSensitivityBatchModes)ix), Objects);
        }

        public virtual object Clone()
        {
            return new BitmapManagedComparerSensitivityBatch(this);
        }
    }
}
