using System.Windows.Forms;
using Basics;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// One piece of work of a treatment case (an image, a star shot, a dose comparison, ...): its
    /// data is saved with the case, its control is what the case's tab shows.
    /// </summary>
    public interface ITreatmentObject : IRecurSerializable
    {
        /// <summary>Name shown on the object's tab.</summary>
        string Name { get; }

        /// <summary>The control that shows the object and does its work; made on first access.</summary>
        Control Control { get; }
    }
}
