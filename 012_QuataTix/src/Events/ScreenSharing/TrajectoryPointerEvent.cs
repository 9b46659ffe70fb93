using Prism.Events;
using System.Collections.Generic;
using DravoNia.UI.Lite;

namespace QuataTix.Events.ScreenSharing
{
    /// <summary>
    /// 送信者側で表示されている教材上で指示を行う操作が発生したときのイベントです。
    /// </summary>
    public sealed class TrajectoryPointerEvent : PubSubEvent<IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>>>
    {
    }
}
