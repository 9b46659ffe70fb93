using Prism.Events;

namespace QuataTix.Events.Services
{
    /// <summary>
    /// システム側のネットワークステータスが変化したときの通知を行うイベントです。ペイロードはネットワーク状態が正常である場合に真、異常状態の場合に偽となります。
    /// </summary>
    public sealed class NetworkStatusChangedEvent : PubSubEvent<bool>
    {
    }
}
