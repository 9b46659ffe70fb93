using Prism.Events;

namespace QuataTix.Events.Configurations
{
    /// <summary>
    /// 通知設定が行われた場合に発生するイベント
    /// </summary>
    public sealed class NotificationSettingEvent : PubSubEvent<Payload>
    {
    }
}
