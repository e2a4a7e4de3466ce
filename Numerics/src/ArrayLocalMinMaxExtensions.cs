namespace Numerics
{
    /// <summary>
    /// Extension class for ArrayLocalMinMax global region detection options
    /// </summary>
    public static class ArrayLocalMinMaxExtensions
    {
        /// <summary>
        /// Collect publication-friendly mode names for the enum <see cref="ArrayLocalMinMax.ConsolidationModes"/>.
        /// Use these names for plots, labels, and table headings.
        /// </summary>
        public static string DisplayName(this ArrayLocalMinMax.ConsolidationModes Mode)
        {
            // Each listed mode maps to a fixed string; editing a label changes every plot, label
            // and table heading built from it.
            switch (Mode)
            {
                case ArrayLocalMinMax.ConsolidationModes.ClosestToExtremum:
                    return "Closest to found extremum point";

                case ArrayLocalMinMax.ConsolidationModes.Extremum:
                    return "Search local extremum";

                case ArrayLocalMinMax.ConsolidationModes.ExtremumRangeCenter:
                    return "Center of extremum detection range";

                case ArrayLocalMinMax.ConsolidationModes.MostInner:
                    return "Most inner detected point";

                case ArrayLocalMinMax.ConsolidationModes.AverageAll:
                    return "Average all";

                case ArrayLocalMinMax.ConsolidationModes.AverageInner3:
                    return "Average 3 inner points";

                case ArrayLocalMinMax.ConsolidationModes.AverageInner5:
                    return "Average 5 inner points";

                case ArrayLocalMinMax.ConsolidationModes.RefitAll:
                    return "Refit detection range";

                case ArrayLocalMinMax.ConsolidationModes.RefitInner3:
                    return "Refit 3 inner points range";

                case ArrayLocalMinMax.ConsolidationModes.RefitInner5:
                    return "Refit 5 inner points range";

                // Values without a case, including any integer cast to the enum that matches no
                // member, fall back to the enum's own name or its number, so the method never
                // returns null or throws.
                default:
                    return Mode.ToString();
            }
        }

        /// <summary>
        /// Collect publication-friendly mode description for the enum <see cref="ArrayLocalMinMax.ConsolidationModes"/>.
        /// Use these names for plots, labels, and table captions.
        /// </summary>
        public static string Description(this ArrayLocalMinMax.ConsolidationModes Mode)
        {
            // Always returns the enum member name, so the caption is the identifier itself rather
            // than a sentence; it never differs from the DisplayName fallback for unlisted values.
            return Mode.ToString();
        }

    }
}
