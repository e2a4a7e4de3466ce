/*
 * Signature for handlers that receive a sender and its ColorEventArgs colour.
 */
using System;

namespace BasicsWinCtrl
{
    public delegate void ColorEventHandler(object sender, ColorEventArgs args);
}
