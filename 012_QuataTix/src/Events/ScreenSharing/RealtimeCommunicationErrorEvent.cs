using Prism.Events;
using System;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// おまかせ操作通信、画面共有操作通信のいずれかでエラーを発生されたときのイベントです。
    /// </summary>
    public class RealtimeCommunicationErrorEvent : PubSubEvent<Exception>
    {
    }
}
