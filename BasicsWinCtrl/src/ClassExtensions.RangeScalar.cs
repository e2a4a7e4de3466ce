using Basics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        /// <summary>
        /// Value (a range in the units of Range) as a range relative to Range: Range.Min gives 0,
        /// Range.Max gives 1. A null Range leaves Value as it is; a null Value gives null.
        /// </summary>
        public static IRangeScalar ScaleTo01(this IRangeScalar Range, IRangeScalar Value)
        {
            if (Value == null) return null;
            if (Range == null) return Value;
            return new RangeScalar(Range.ScaleTo01(Value.Min), Range.ScaleTo01(Value.Max));
        }
    }
}
