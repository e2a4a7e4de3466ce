namespace BasicsWinCtrl
{
    public partial class RegistrationTemplateWinCtrl
    {
        /// <summary>
        /// Which test image is shown: as loaded, filtered, or filtered and mapped.
        /// </summary>
        public enum BitmapManagedDisplayModes
        {
            Unchanged,
            Filtered,
            Mapped
        }
    }
}
