using Prism.Events;

namespace QuataTix.Services 
{
    /// <summary>
    /// Represents <see cref="PrismUnityApplication.Container"/> based event manager.
    /// </summary>
    public interface IEventService
    {
        /// <summary>
        /// Gets or registers and gets requested event.
        /// </summary>
        /// <typeparam name="TEventType">Event type.</typeparam>
        /// <returns>Event.</returns>
        TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new()
        ;
    }
}
