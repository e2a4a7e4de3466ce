/*
 * Gives each scaling direction a display name, a description and an icon for the user interface.
 * The generator also uses the display name as its modification short name whenever the direction
 * changes.
 */
namespace BasicsWinCtrl
{
    /// <summary>
    /// Names and texts of the scaling directions.
    /// </summary>
    public static class BitmapManagedComparerSensitivityDataGenerator_ScaledDifferenceExtensions
    {
        public static string DisplayName(this BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections Direction)
        {
            switch (Direction)
            {
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Increase: return "increase";
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Decrease: return "decrease";
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Both: return "increase and decrease";
                // A value outside the three directions falls back to its enum name.
                default: return Direction.ToString();
            }
        }

        public static string Description(this BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections Direction)
        {
            switch (Direction)
            {
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Increase: return "Client values are increased by the relative parameter value.";
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Decrease: return "Client values are decreased by the relative parameter value.";
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Both: return "Client values are alternately increased and decreased by the relative parameter value.";
                default: return Direction.ToString();
            }
        }
    
        public static System.Drawing.Bitmap ToIconBitmap(this BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections Direction, IconSize Size)
        {
            switch (Direction)
            {
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Increase: return Resources.Icons.PreDef.Plus.ToBitmap(Size);
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Decrease: return Resources.Icons.PreDef.Minus.ToBitmap(Size);
                // Both uses the same profile icon that the generator class names as its display
                // icon.
                case BitmapManagedComparerSensitivityDataGenerator_ScaledDifference.ScalingDirections.Both: return Resources.Icons.PreDef.ProfileMinMaxNormalized.ToBitmap(Size);
                // Any other value gets the empty icon.
                default: return Resources.Icons.PreDef.Empty.ToBitmap(Size);
            }
        }
    }
}
