/*
 * Holds bitmap comparer parameters that add an Absolute flag to the base settings. The flag tracks
 * changes, is stored under prefixed keys, and is copied from base or derived instances. Cloning
 * goes through the copy constructor.
 */
using System;

namespace BasicsWinCtrl
{
    public class BitmapComparerParameterAbsolute: BitmapComparerParameter        
        , Basics.IRecurSerializable, System.ICloneable
    {
        bool Absolute_ = true;
        public bool Absolute
        {
            get { return Absolute_; }
            set {
                // Returns early when the value is unchanged, so DataChanged is set only by a real
                // change.
                if (Absolute == value) return;
                Absolute_ = value;
                DataChanged = true;
            }
        }
        public BitmapComparerParameterAbsolute() { }
        public BitmapComparerParameterAbsolute(BitmapComparerParameterAbsolute From) : base(From) 
        {
            // After the base constructor has taken From, CopyFrom copies the flag and the
            // reference mapping range values.
            CopyFrom(From);
        }
        /// <summary>
        /// Built from a plain base parameter, Absolute keeps its default of true.
        /// </summary>
        public BitmapComparerParameterAbsolute(BitmapComparerParameter From)
            : base(From)
        {
        }

        public override void GetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            // With prefix "P", the base values nest under "P_0" and the flag is stored under
            // "P_1".
            prefix = prefix + "_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), Absolute);
        }
        public override void SetObjectData(string prefix, Basics.ISerializationInfo info, Basics.IStreamingContext context)
        {
            prefix = prefix + "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // Assigning through the property sets DataChanged when the loaded flag differs from
            // the current one.
            Absolute = info.GetBoolean(prefix + 1.ToString());
        }


        public override void CopyFrom(BitmapComparerParameter From)
        {
            base.CopyFrom(From);
            // Only an Absolute instance gives the extra members; any other From copies just the
            // base members.
            if (From is BitmapComparerParameterAbsolute)
            {
                var From2 = From as BitmapComparerParameterAbsolute;
                this.Absolute = From2.Absolute;
                this.ReferenceMappingRangeAbsolute = From2.ReferenceMappingRangeAbsolute;
                this.ReferenceMappingRangeCutoffDefaultValue = From2.ReferenceMappingRangeCutoffDefaultValue;
                this.ReferenceMappingRangeCutoffValue = From.ReferenceMappingRangeCutoffValue;
                this.ReferenceMappingRangeCutoffDefaultValue = From.ReferenceMappingRangeCutoffDefaultValue;
                this.ShowReferenceMappingRangeRelativeMax = From.ShowReferenceMappingRangeRelativeMax;
            }
        }

        public override object Clone()
        {
            return new BitmapComparerParameterAbsolute(this);
        }
        public override string ToString() => 
            base.ToString() + ".Absolute=" + Absolute
                + ".RangeCutoffValue=" + ReferenceMappingRangeCutoffValue
                + ".RangeCutoffDefaultValue=" + ReferenceMappingRangeCutoffDefaultValue;
    }
}
