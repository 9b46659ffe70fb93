using Prism.Events;
using QuataTix.Models.Remote;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 送信者（教師またはグループリーダー）が画面共有を終了したときのイベントです。
    /// </summary>
    public sealed class ScreenSharingAuthorPresentationEndEvent : PubSubEvent<string>
    {
    }
}
