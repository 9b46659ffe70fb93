using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// バックグラウンドタスクの状態を通知するイベントです。
    /// </summary>
    public sealed class BackgroundTaskEvent : PubSubEvent<IBackgroundTaskEventData>
    {
    }
}
