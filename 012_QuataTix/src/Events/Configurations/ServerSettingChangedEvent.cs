using Prism.Events;

namespace QuataTix.Events.Configurations
{
    /// <summary>
    /// 同期サービス登録が行われ、接続先が変更された場合に発生するイベントです。
    /// </summary>
    public sealed class ServerSettingChangedEvent : PubSubEvent<Payload>
    {
    }
}
