using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 受信者（児童または生徒）が送信者（教師またはグループリーダー）に対して「読み込み準備が出来たことを通知した」ときのイベントです。
    /// 送信者側では、ScreenSharingEvent 以降で受け取った送信を停止し、この「読み込み準備が出来たことを通知する」操作を第二受信者として受け取るペイロードを Unicast 送信する必要があります。
    /// </summary>
    public sealed class ScreenSharingReadyEvent : PubSubEvent<string>
    {
    }
}
