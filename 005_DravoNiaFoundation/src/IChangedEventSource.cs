/*
 * Contract for objects that expose NotifyChanged, a call that raises a change notification.
 */
namespace DravoNia.Foundation
{
    public interface IChangedEventSource
    {
        void NotifyChanged();
    }
}
