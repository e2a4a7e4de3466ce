/*
 * Bundles the class-wide settings of several types into one versioned block. GetObjectData writes
 * a version number under prefix_A, then each type's section under its own letter key.
 * SetObjectData reads the version first and restores only the sections that version already
 * contained. Both methods must keep the same letters and order.
 */
using Basics;

namespace BasicsWinCtrl
{
    // the static serialization info needs to be put at the base of the derived hierarchy
    public class RecurSerializableStatic
    {
        //
        #region SerializationStatic

        const int ClassVersion = 3;
        public static void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + "A", ClassVersion);

            // 0
            ScannerHeaderColl.GetObjectData(prefix + "B", info, context);

            // 1
            BitmapComparerMappingButtonWinCtrl.GetObjectDataStatic(prefix + "C", info, context);

            // 2
            RegistrationFiducialPattern.GetObjectDataStatic(prefix + "D", info, context);

            // 3
            BitmapFConvolutionColl.GetObjectData(prefix + "E", info, context);
        }

        /// <summary>
        /// A stored version of 1 restores sections B and C only. D and E are skipped because data
        /// written at that version lacks their keys.
        /// </summary>
        public static void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            int readVersion = info.GetInt32(prefix + "A");

            // 0
            ScannerHeaderColl.SetObjectData(prefix + "B", info, context);

            // 1
            if (readVersion >= 1) BitmapComparerMappingButtonWinCtrl.SetObjectDataStatic(prefix + "C", info, context);

            // 2
            if (readVersion >= 2) RegistrationFiducialPattern.SetObjectDataStatic(prefix + "D", info, context);

            // 3
            if (readVersion >= 3) BitmapFConvolutionColl.SetObjectData(prefix + "E", info, context);
        }


        #endregion
        //
    }
}
