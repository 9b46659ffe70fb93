namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// Specifies notification task status.
    /// </summary>
    public enum NotificationTaskStatus
    {
        /// <summary>
        /// Cannot connect to notific server.
        /// </summary>
        Disconnected,

        /// <summary>
        /// Now connecting.
        /// </summary>
        Connecting,

        /// <summary>
        /// Connected, but unsubscribe.
        /// </summary>
        Connected,

        /// <summary>
        /// Now subscribing.
        /// </summary>
        Subscribing,

        /// <summary>
        /// Now subscribed.
        /// </summary>
        Subscribed,
    }
}
