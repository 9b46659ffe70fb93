namespace Faye
{
    /// <summary>
    /// Kinds of Faye client events, one for each event class.
    /// </summary>
    public enum FayeEventType
    {
        MessageReceived,
        Error,
        Disconnected,
        Closed,
    }
}
