using Prism.Events;

namespace QuataTix.Events.Reset
{
    /// <summary>
    /// 独自認証からの脱退をタスクとして実行するための呼び出しを行います。
    /// </summary>
    public sealed class GenericSignOutTaskEvent : PubSubEvent<Payload>
    {
    }
}
