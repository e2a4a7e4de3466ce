/*
 * Lazily creates and caches one IDicom instance from the type DicomWinCtrl.DicomType reports,
 * throwing if that type is null; later reads return the cached instance.
 */
namespace BasicsWinCtrl
{
	using System;
   
	public static class Dicom
   {
      static IDicom     Accessor_;

      static Type       AccessorType {get => DicomWinCtrl.DicomType;}
      public static IDicom Accessor
      {
         get
         {
            if(Accessor_ == null)
            {
               if(AccessorType == null) throw new Exception("Dicom.Accessor.set: " + nameof(AccessorType) + ".");
               Accessor_ = ClassExtensions.New(AccessorType) as IDicom;
            }
            return Accessor_;
         }
      }
   }
}
