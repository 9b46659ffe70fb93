/*
 * Event data carrying a settable Bounds rectangle for card dragging.
 */
using System;
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    public sealed class CardDraggingEventArgs : EventArgs
    {
        public Rect Bounds { get; set; }
    }
}
