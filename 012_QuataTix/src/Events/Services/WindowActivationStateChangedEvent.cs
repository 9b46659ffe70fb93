using Prism.Events;

namespace QuataTix.Events.Services
{
    /// <summary>
    /// ウィンドウのアクティブ状態が変更されたとき
    /// </summary>
    public sealed class WindowActivationStateChangedEvent : PubSubEvent<bool>
    {
    }
}
