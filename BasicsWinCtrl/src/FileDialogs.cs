/*
 * Builds one path manager per file kind and hands out file dialogs set up from them. Each dialog
 * is created on first access, with its filter and start folder, and is then cached by name. Later
 * accesses return the same instance, so it keeps the folder it was last used in. The filters
 * follow the Windows Forms format of description and pattern pairs joined by "|". The bitmap
 * filters come from the registered image file handlers rather than from a fixed list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// The path managers of the file kinds the controls read and write, and one shared file
    /// dialog per kind, so that each dialog opens where it was used last.
    /// </summary>
    public static class FileDialogs
    {
        /// <summary>Whether the dialogs remember the folder of the file chosen last.</summary>
        public static bool OpenFileDialogRememberLast = true;

        /// <summary>
        /// The settings key drops the spaces from the name, so "Sensitivity batches" gives
        /// "SensitivitybatchesPath". A null Ext adds no alternative extension.
        /// </summary>
        static PathManager NewPathManager(string Name, string Ext, string ExtDescription)
        {
            var pm = new PathManager(Name, Name.Replace(" ", "") + "Path", Name, null);
            if (Ext != null) pm.ExtAlternativeAdd(Ext, ExtDescription);
            return pm;
        }

        /// <summary>
        /// Starts with no extension and takes its extensions from the image file handlers
        /// registered when the class is initialized.
        /// </summary>
        public static readonly IPathManager PathManagerBitmap = PathManagerBitmapExtsSet(NewPathManager("Bitmaps", null, null));
        public static readonly IPathManager PathManagerAssemblies = NewPathManager("Assemblies", ".dll", "Assembly");
        public static readonly IPathManager PathManagerFiducialColl = NewPathManager("Fiducials", ".fid", "Fiducial pattern collection");
        public static readonly IPathManager PathManagerUnitNumberProfile = NewPathManager("Profiles", null, null);
        public static readonly IPathManager PathManagerScannerHeaderColl = NewPathManager("Scanners", ".scn", "Scanner header collection");
        public static readonly IPathManager PathManagerSensitivityBatch = NewPathManager("Sensitivity batches", ".sbt", "Sensitivity batch list");
        public static readonly IPathManager PathManagerDicom = NewPathManager("Dicom", ".dcm", "Dicom file");

        /// <summary>File name of the scanner header collection when none is known.</summary>
        public static string ScannerHeaderCollFileNameDefault = "ScannerHeaderColl";

        /// <summary>
        /// Builds one "description (*.ext)|*.ext" pair for the main extension, then one for each
        /// alternative, and always ends with an all-files entry. The description falls back to the
        /// extension itself when none is found.
        /// </summary>
        static string Filter(IPathManager PathManager)
        {
            var parts = new List<string>();
            // A path manager with an empty main extension gets only the all-files entry.
            if (PathManager.Ext.Length > 0)
            {
                var pm = PathManager as PathManager;
                foreach (var ext in new[] { PathManager.Ext }.Append(PathManager.ExtAlternative))
                {
                    string description = pm?.Description(ext) ?? ext;
                    parts.Add(description + " (*" + ext + ")|*" + ext);
                }
            }
            parts.Add("All files (*.*)|*.*");
            return string.Join("|", parts);
        }

        /// <summary>Gives the bitmap path manager the extensions (with their dot) of the registered image file handlers.</summary>
        internal static IPathManager PathManagerBitmapExtsSet(IPathManager PathManager)
        {
            (PathManager as PathManager).ExtAlternativeClear();
            // The handlers give extensions without the dot, so the dot is added here.
            foreach (Type tx in BitmapManagedFileHandlerColl.HandlerTypes.ToArray())
                foreach (string ext in BitmapManagedFileHandlerColl.FileExtensionFromType(tx) ?? new string[0])
                    PathManager.ExtAlternativeAdd("." + ext, tx.DisplayName());
            return PathManager;
        }

        /// <summary>Filter of the image file types, read or written by the registered file handlers.</summary>
        static string FilterBitmap(bool WithReader, bool WithWriter)
        {
            var parts = new List<string>();
            foreach (Type tx in BitmapManagedFileHandlerColl.HandlerTypes.ToArray())
            {
                // Only extensions with a handler that has the requested reader or writer are kept.
                // An extension "png" gives "Name (*.png)|*.png".
                foreach (string ext in BitmapManagedFileHandlerColl.FileExtensionFromType(tx) ?? new string[0])
                    if (BitmapManagedFileHandlerColl.FileExtensionToType(ext, WithReader, WithWriter).LengthSafe() > 0)
                        parts.Add(tx.DisplayName() + " (*." + ext + ")|*." + ext);
            }
            parts.Add("All files (*.*)|*.*");
            return string.Join("|", parts);
        }

        /// <summary>
        /// Keyed by the property name, so each property gets its own dialog, even where two
        /// properties share a path manager.
        /// </summary>
        static readonly Dictionary<string, FileDialog> Dialogs_ = new Dictionary<string, FileDialog>();

        /// <summary>
        /// The filter is passed as a function so it is built only when the dialog is first created.
        /// Filter, start folder and RestoreDirectory are fixed at that moment. Later changes to the
        /// handlers, the path manager or OpenFileDialogRememberLast do not reach a dialog that
        /// already exists.
        /// </summary>
        static T Dialog<T>(string Key, IPathManager PathManager, Func<string> Filter) where T : FileDialog, new()
        {
            if (!Dialogs_.TryGetValue(Key, out FileDialog fd))
            {
                fd = new T() { Filter = Filter(), InitialDirectory = PathManager.Directory, RestoreDirectory = !OpenFileDialogRememberLast };
                Dialogs_[Key] = fd;
            }
            return (T)fd;
        }

        /// <summary>
        /// The filter lists only the image types that a registered handler can write.
        /// </summary>
        public static SaveFileDialog BitmapFileSaveDialog => Dialog<SaveFileDialog>(nameof(BitmapFileSaveDialog), PathManagerBitmap, () => FilterBitmap(false, true));

        public static OpenFileDialog DicomFileSelectionDialog => Dialog<OpenFileDialog>(nameof(DicomFileSelectionDialog), PathManagerDicom, () => Filter(PathManagerDicom));

        public static OpenFileDialog FiducialCollFileSelectionDialog => Dialog<OpenFileDialog>(nameof(FiducialCollFileSelectionDialog), PathManagerFiducialColl, () => Filter(PathManagerFiducialColl));

        public static SaveFileDialog FiducialCollFileSaveDialog => Dialog<SaveFileDialog>(nameof(FiducialCollFileSaveDialog), PathManagerFiducialColl, () => Filter(PathManagerFiducialColl));

        public static OpenFileDialog AssembliesFileSelectionDialog => Dialog<OpenFileDialog>(nameof(AssembliesFileSelectionDialog), PathManagerAssemblies, () => Filter(PathManagerAssemblies));

        public static OpenFileDialog SensitivityBatchFileSelectionDialog => Dialog<OpenFileDialog>(nameof(SensitivityBatchFileSelectionDialog), PathManagerSensitivityBatch, () => Filter(PathManagerSensitivityBatch));

        public static SaveFileDialog SensitivityBatchFileSaveDialog => Dialog<SaveFileDialog>(nameof(SensitivityBatchFileSaveDialog), PathManagerSensitivityBatch, () => Filter(PathManagerSensitivityBatch));

        public static OpenFileDialog ScannerHeaderCollFileSelectionDialog => Dialog<OpenFileDialog>(nameof(ScannerHeaderCollFileSelectionDialog), PathManagerScannerHeaderColl, () => Filter(PathManagerScannerHeaderColl));

        public static SaveFileDialog ScannerHeaderCollFileSaveDialog => Dialog<SaveFileDialog>(nameof(ScannerHeaderCollFileSaveDialog), PathManagerScannerHeaderColl, () => Filter(PathManagerScannerHeaderColl));
    }
}
