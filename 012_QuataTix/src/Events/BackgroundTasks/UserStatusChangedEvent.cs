using Prism.Events;
using QuataTix.Models;

namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// ユーザーデータ更新成功時のペイロードです。
    /// </summary>
    public sealed class UserStatusChangedEvent : PubSubEvent<UserStatusInfo>
    {
    }
}
