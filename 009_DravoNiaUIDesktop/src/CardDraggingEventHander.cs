/*
 * Declares a void handler taking a sender and CardDraggingEventArgs.
 */
namespace DravoNia.UI.Desktop
{
    public delegate void CardDraggingEventHander(object sender, CardDraggingEventArgs e);
}
