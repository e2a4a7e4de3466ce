using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// An object holding a list of BitmapManaged of which one or several can be selected.
    /// </summary>
    public interface IBitmapManagedArrayRef
    {
        ArrayReadOnlyScalar<BitmapManaged> BitmapManagedArray { get; set; }
        event EventHandler BitmapManagedArrayChange;

        int BitmapManagedSelectedIndex { get; set; }

        bool BitmapManagedMultiSelection { get; set; }
        event EventHandler BitmapManagedMultiSelectionChanged;

        ArrayReadOnlyScalar<int> BitmapManagedSelectedIndices { get; set; }
    }
}
