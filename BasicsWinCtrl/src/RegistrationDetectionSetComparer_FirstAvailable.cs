/*
 * Gives every set that has at least one fiducial the same score of 0, so any such set is
 * acceptable.
 */
using Basics;
using Numerics;
using System.Windows.Forms;
using System.ComponentModel;

namespace BasicsWinCtrl
{
    [DisplayName("first available")]
    [DisplayIconName("Selection")]
    [Description("Selects the first valid detection set.")]
    public class RegistrationDetectionSetComparer_FirstAvailable : RegistrationDetectionSetComparer
    {
        public override double RegistrationDetectionSetOffset(RegistrationDetectionSet Set)
        {
            int len = Set.Fiducials.LengthSafe();
            if (len == 0) return double.MaxValue;

            // Null entries inside Fiducials are not checked, unlike in the other comparers.
            return 0;
        }
    }
    /// <summary>
    /// Adds nothing to its base class.
    /// </summary>
    internal class DetectionSetComparerType_FirstAvailable : RegistrationDetectionSetComparer_FirstAvailable { }
}
