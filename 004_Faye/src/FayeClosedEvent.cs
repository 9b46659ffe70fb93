/*
 * Event object whose EventType always reports Closed.
 */
using DravoNia.Foundation;

namespace Faye
{
    public sealed class FayeClosedEvent : IFayeEvent
    {
        public FayeEventType EventType
        {
            get
            {
                return FayeEventType.Closed;
            }
        }
    }
}
