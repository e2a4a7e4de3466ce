namespace BasicsWinCtrl
{
    /// <summary>
    /// Handler of a button of a <see cref="DirectionPadWinCtrl"/>.
    /// </summary>
    public delegate void DirectionPadEventHandler(object sender, DirectionPadEventArgs e);
}
