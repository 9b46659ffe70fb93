using Prism.Events;

namespace QuataTix.Events.Reset
{
    /// <summary>
    /// 端末のリセット処理をタスクとして実行するための呼び出しを行います。
    /// </summary>
    public sealed class ResetTaskEvent : PubSubEvent<Payload>
    {
    }
}
