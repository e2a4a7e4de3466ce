/*
 * Keeps the process-wide list of handler types that can read or write BitmapManaged, and maps file
 * extensions to those handlers. Extensions come from each type's FileExtension attributes. Lookups
 * compare them without regard to case and return matches in list order, so the first match is the
 * one that gets created. Every change to the list goes through the HandlerTypes setter. The setter
 * drops types that are not IFileHandler<BitmapManaged> and refreshes the extensions of the shared
 * bitmap path manager.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


// Reader line

namespace BasicsWinCtrl
{
    public static class BitmapManagedFileHandlerColl
    {

        /// <summary>
        /// Builds a new array on each call. The order matters, because it decides which handler
        /// wins when two of them claim one extension.
        /// </summary>
        public static Type[] HandlerTypesDefault
        {
            get
            {
                return new  Type[]
                {
                    typeof(BitmapManagedFileHandlerBmp),
                    typeof(BitmapManagedFileHandlerCsv),
                    typeof(BitmapManagedFileHandlerFits),
                    typeof(BitmapManagedFileHandlerGif),
                    typeof(BitmapManagedFileHandlerJpeg),
                    typeof(BitmapManagedFileHandlerBmpMng),
                    typeof(BitmapManagedFileHandlerMapCheck),
                    typeof(BitmapManagedFileHandlerMephystoMc2PTW)
                };
            }
        }


        // Members

        private static Type[] HandlerTypes_ = HandlerTypesDefault.CloneSmart();


        // Properties

        public static ArrayReadOnlyScalar<Type> HandlerTypes
        {
            get { return  HandlerTypes_; }
            set
            {
                // Null is treated as an empty list, so every extension lookup then finds nothing.
                if (value == null) value = new  ArrayReadOnlyScalar<Type>();

                HandlerTypes_ = (~value).Filter(tx => (typeof(IFileHandler<BitmapManaged>)).IsAssignableFrom(tx));
                // Runs after each change, so the file dialogs offer the extensions of the current
                // list.
                FileDialogs.PathManagerBitmapExtsSet(FileDialogs.PathManagerBitmap);
            }
        }


        // Methods

        public static void HandlerTypes_Append(params Type[] HandlerType)
        {
            // Goes through the setter, so appended types are filtered too and the path manager is
            // refreshed.
            HandlerTypes = (ArrayReadOnlyScalar<Type>)((~HandlerTypes).Append(HandlerType));
        }


        public static void HandlerTypes_Insert(int pos, params Type[] HandlerType)
        {
            List<Type> TypeList = new List<Type>(~HandlerTypes);
            // pos must lie between 0 and the current count, or List.InsertRange throws.
            TypeList.InsertRange(pos, HandlerType);
            HandlerTypes = TypeList.ToArray();            
        }


        public static string[] FileExtensionFromType(Type Type)
        {
            // Joins the extensions of all FileExtension attributes on the type and drops
            // duplicates.
            return ((Type).Attribute<FileExtensionAttribute>()).Convert(feax => feax.FileExtension).Merge().RemoveDoublets();
        }


        public static Type[] FileExtensionToType(string FileExtension)
        {
            // Only one leading dot is removed, so ".FIT" is looked up as "FIT", which matches a
            // handler declaring "fit".
            if (FileExtension.StartsWith(".")) FileExtension = FileExtension.Substring(1);

            return HandlerTypes_.Filter(tx => (FileExtensionFromType(tx)).IndexOfFirst(sx => String.Compare(FileExtension, sx, true) == 0) >= 0);
        }


        public static Type[] FileExtensionToType(string FileExtension, bool WithReader, bool WithWriter)
        {
            Type[] Types = FileExtensionToType(FileExtension);
            // Drops types marked as lacking a reader or writer, so a caller that needs to save is
            // never given a read-only handler.
            if (WithReader) Types = Types.Filter(tx => !(tx).AttributeAssigned<FileHandlerReaderNotImplementedAttribute>());
            if (WithWriter) Types = Types.Filter(tx => !(tx).AttributeAssigned<FileHandlerWriterNotImplementedAttribute>());

            return Types;
        }


        public static IFileHandler<BitmapManaged> FileExtensionToFileHandler(string FileExtension, bool WithReader, bool WithWriter)
        {
            Type[] HandlerTypes = FileExtensionToType(FileExtension, WithReader, WithWriter);
            // Returns null when no handler matches, instead of throwing.
            if ((HandlerTypes).LengthSafe() == 0) return null;

            // Creates only the first matching type, in HandlerTypes order.
            return (HandlerTypes[0].New() as IFileHandler<BitmapManaged>);
        }


        public static IFileHandler<BitmapManaged> FileExtensionToFileHandler(string FileExtension)
        {
            // Uses the same lookup with no reader or writer filtering.
            Type[] HandlerTypes = FileExtensionToType(FileExtension, false, false);
            if ((HandlerTypes).LengthSafe() == 0) return null;

            return (HandlerTypes[0].New() as IFileHandler<BitmapManaged>);
        }


        public static string[] FileExtensions(Type[] HandlerTypes)
        {
            return HandlerTypes.Convert(tx => FileExtensionFromType(tx)).Merge().RemoveDoublets();
        }


        public static string[] HandlerTypeFileExtensions
        {
            get { return FileExtensions(HandlerTypes_); }
        }

    }

}
