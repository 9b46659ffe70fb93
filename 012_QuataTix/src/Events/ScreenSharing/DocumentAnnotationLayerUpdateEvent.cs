using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 教材上の書き込みレイヤの更新を受信した際のイベントです。
    /// </summary>
    public sealed class DocumentAnnotationLayerUpdateEvent : PubSubEvent<DocumentAttachmentLayerUpdateNotification>
    {
    }
}
