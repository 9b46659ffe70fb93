using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// 通信タスクの状態をクエリするためのイベントです
    /// </summary>
    public sealed class CommunicationTaskStatusQueryEvent : PubSubEvent<Payload>
    {
    }
}
