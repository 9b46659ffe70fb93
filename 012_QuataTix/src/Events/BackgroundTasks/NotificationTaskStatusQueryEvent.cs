using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// 通知サービスの状態をクエリするためのイベントです
    /// </summary>
    public sealed class NotificationTaskStatusQueryEvent : PubSubEvent<Payload>
    {
    }
}
