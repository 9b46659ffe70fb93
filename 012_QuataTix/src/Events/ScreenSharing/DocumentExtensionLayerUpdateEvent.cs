using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 教材上の拡張レイヤの更新を受信した際のイベントです。
    /// </summary>
    public sealed class DocumentExtensionLayerUpdateEvent : PubSubEvent<DocumentAttachmentLayerUpdateNotification>
    {
    }
}
