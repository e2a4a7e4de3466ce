namespace BasicsWinCtrl
{
    public static class ToolStripPropertySelectorExtensions
    {
        /// <summary>
        /// Generator data of a selector offering the colour channel sets: each item shows the icon
        /// and name of its set, the selected set is <paramref name="Selected"/>.
        /// </summary>
        public static ToolStripPropertySelector<ColorsRGB>.GeneratorData ToolStripPropertySelectorData(ColorsRGB[] Values, ColorsRGB Selected, IconSize ImageSize)
        {
            return new ToolStripPropertySelector<ColorsRGB>.GeneratorData()
            {
                PropObjSelected = Selected,
                GetPropObj = () => Values,
                ToImage = crx => crx.ToIcon().ToBitmap(ImageSize),
                ToText = crx => crx.DisplayName(),
                ToToolTip = crx => crx.DisplayName(),
            };
        }
    }
}
