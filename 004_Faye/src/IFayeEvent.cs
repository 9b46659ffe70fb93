namespace Faye
{
    /// <summary>
    /// An event of the Faye client; EventType tells which event class carries it.
    /// </summary>
    public interface IFayeEvent
    {
        FayeEventType EventType { get; }
    }
}
