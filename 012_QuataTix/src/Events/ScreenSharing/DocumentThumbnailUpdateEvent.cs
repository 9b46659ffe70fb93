using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 教材のサムネイルイメージの更新を受信した際のイベントです。
    /// </summary>
    public sealed class DocumentThumbnailUpdateEvent : PubSubEvent<DocumentThumbnailUpdateNotificatoin>
    {
    }
}
