namespace Faye {
    /// <summary>
    /// Represents a disconnection event.
    /// </summary>
    /// <seealso cref="IFayeEvent"/>
    public sealed class FayeDisconnectEvent : IFayeEvent {
        /// <inheritdoc/>
        public FayeEventType EventType {
            // Always Disconnected; the class carries no other data, so listeners switch on this
            // value alone.
            get { return FayeEventType.Disconnected; }
        }
    }
}
