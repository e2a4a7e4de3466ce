/*
 * Declares the handler signature, taking a sender and BitmapManagedToolSelectedEventArgs.
 */
namespace BasicsWinCtrl
{
    public delegate void BitmapManagedToolSelectedEventHandler(object sender, BitmapManagedToolSelectedEventArgs e);
}
