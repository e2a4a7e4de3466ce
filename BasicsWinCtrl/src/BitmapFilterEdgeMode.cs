namespace BasicsWinCtrl
{
    /// <summary>
    /// How a filter kernel reaching beyond the image edge gets pixel values there.
    /// </summary>
    public enum BitmapFilterEdgeMode
    {
        /// <summary>The edge pixel value is repeated.</summary>
        ConstExtrapolation,
        /// <summary>Linear extrapolation of the last two pixels, horizontally and vertically.</summary>
        BiLinear,
        /// <summary>Quadratic extrapolation of the last three pixels, horizontally and vertically.</summary>
        BiQuadratic,
    }
}
