using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// ネットワークタスクの状態をクエリするためのイベントです
    /// </summary>
    public sealed class NetworkTaskStatusQueryEvent : PubSubEvent<Payload>
    {
    }
}
