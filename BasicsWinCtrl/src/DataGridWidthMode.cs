namespace BasicsWinCtrl
{
    /// <summary>
    /// Column width mode of a data grid; a positive value is a user defined column width [pixel].
    /// </summary>
    public enum DataGridWidthMode
    {
        /// <summary>Columns fill the width of the control.</summary>
        FitWidth = 0,
        /// <summary>Columns fit their text.</summary>
        TextSize = -1,
        /// <summary>Columns fit their text and header.</summary>
        TextSizeWithHeader = -2
    }
}
