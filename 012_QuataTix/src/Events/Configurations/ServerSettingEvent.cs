using Prism.Events;

namespace QuataTix.Events.Configurations
{
    /// <summary>
    /// 本アプリケーションの設定クリック時に発生するイベントです
    /// </summary>
    public sealed class ServerSettingEvent : PubSubEvent<Payload>
    {
    }
}
