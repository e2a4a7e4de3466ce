/*
 * Preset sensitivity batch that varies the comparer mapping type. The parameterless constructor
 * fills BatchData with every mapping type and gives a fixed name. The other constructor takes the
 * types from the given data blocks and uses the default name for that mode and those blocks.
 */
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
/// <summary>-undocumented-</summary>
   [DisplayIconName("SensitivityBatchBitmapComparerMappingType")]
public class BitmapManagedComparerSensitivityBatch_BitmapComparerMappingType:BitmapManagedComparerSensitivityBatch
   {
   public BitmapManagedComparerSensitivityBatch_BitmapComparerMappingType ()
      {
      // Only the mapping-type entry of BatchData is set here.
      BatchData[BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType] = BitmapManagedComparerSensitivityBatchExtensions.ToBatchObjectsAll (BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType) as object[];

      Name = "All comparer types";
      }

   public BitmapManagedComparerSensitivityBatch_BitmapComparerMappingType (params BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock)
      {
      // Same entry, but limited to what ToBatchObjects derives from the given blocks.
      BatchData[BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType] = BitmapManagedComparerSensitivityBatchExtensions.ToBatchObjects (BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType, BitmapManagedComparerSensitivityDataBlock) as object[];

      Name = BitmapManagedComparerSensitivityBatchExtensions.BatchNameDefault (BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType, BitmapManagedComparerSensitivityDataBlock);
      }
   }
}
