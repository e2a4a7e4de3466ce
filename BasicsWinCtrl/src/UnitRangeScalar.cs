/*
 * Pairs the min/max range of RangeScalar with a unit id and carries that unit through
 * construction, serialization, comparison and cloning. Both serialization methods first let the
 * base handle its fields under the same prefix and then handle the unit id under prefix +
 * "_UnitId", so writing and reading must use one prefix.
 */
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// A range of values (in SI) together with the unit they are measured in.
    /// </summary>
    public class UnitRangeScalar : RangeScalar
    {
        public IUnitId UnitId;

        public UnitRangeScalar(double Min, double Max, IUnitId UnitId) : base(Min, Max)
        {
            this.UnitId = UnitId;
        }

        /// <summary>
        /// Copies only Min and Max from the given range; a unit it may carry is replaced by UnitId.
        /// </summary>
        public UnitRangeScalar(IRangeScalar Range, IUnitId UnitId) : this(Range.Min, Range.Max, UnitId)
        {
        }

        /// <summary>For deserialization.</summary>
        public UnitRangeScalar()
        {
        }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            base.GetObjectData(prefix, info, StreamingContext);
            info.AddUnitId(prefix + "_UnitId", UnitId);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            base.SetObjectData(prefix, info, StreamingContext);
            UnitId = info.GetUnitId(prefix + "_UnitId");
        }

        /// <summary>Same range and same unit.</summary>
        public override bool SameAs(IRangeScalar rs)
        {
            // The unit only matters when rs is also a UnitRangeScalar: two null units match, one
            // null unit does not, and otherwise the unit Guids are compared. Any other
            // IRangeScalar with an equal range counts as the same.
            return base.SameAs(rs) && (!(rs is UnitRangeScalar urs) || ReferenceEquals(urs.UnitId, UnitId) || (urs.UnitId != null && UnitId != null && urs.UnitId.Guid == UnitId.Guid));
        }

        /// <summary>
        /// The clone refers to the same UnitId object, not a copy of it.
        /// </summary>
        public override object Clone() { return new UnitRangeScalar(Min, Max, UnitId); }

        public override string ToString() { return base.ToString() + ".UnitId=" + UnitId?.ToString(); }
    }
}
