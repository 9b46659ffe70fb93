using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 送信者（教師またはグループリーダー）が「画面共有を開始する」操作を実施したときのイベントです。
    /// 受信側では、「読み込み準備が出来たことを送信者に通知する」操作を実施する必要があります。
    /// </summary>
    public sealed class ScreenSharingEvent : PubSubEvent<string>
    {
    }
}
